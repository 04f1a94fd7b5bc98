/// <summary>
/// No Twitter account is reachable on the device, so the user is never logged in, and Login and
/// PostImage answer with a failure at once.
/// </summary>
public static class ZALVATIATwitterManager
{
    private const string noAccountError = "No Twitter account";

    public static bool IsLoggedIn()
    {
        return false;
    }

    public static void Login()
    {
        ZALVATIATwitterEventListener.RaiseEvent(ZALVATIATwitterEventListener.TwitterEventType.loginFailed, noAccountError);
    }

    public static void PostImage(string message, string filename)
    {
        ZALVATIATwitterEventListener.RaiseEvent(ZALVATIATwitterEventListener.TwitterEventType.requestFailed, noAccountError);
    }
}
