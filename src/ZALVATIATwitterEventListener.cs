/// <summary>
/// Passes the Twitter results on to whoever listens on onTwitterEvent.
/// </summary>
public static class ZALVATIATwitterEventListener
{
    public enum TwitterEventType
    {
        loginSucceeded,
        loginFailed,
        requestDidFinishEvent,
        requestFailed,
    }

    public delegate void TwitterEvent(TwitterEventType eventType, string error);
    public static event TwitterEvent onTwitterEvent;

    public static void RaiseEvent(TwitterEventType eventType, string error)
    {
        if (onTwitterEvent != null)
            onTwitterEvent(eventType, error);
    }
}
