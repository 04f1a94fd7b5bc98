/*
 * Static mail helpers: IsEmailAvailable reports true on every call, and ShowComposer opens the
 * Android email composer through EtceteraAndroid with an empty recipient and the given subject and
 * body.
 */
using UnityEngine;

public sealed class ZALVATIAEmailManager : MonoSingletonAuto<ZALVATIAEmailManager>
{
    #region  Monobehaviour overrides ===========================================

    private void Start()
    {
    }
    #endregion

    #region API =================================================================

    public static bool IsEmailAvailable()
    {
        return true;
    }

    public static void ShowComposer(string subject, string body)
    {
        EtceteraAndroid.showEmailComposer(string.Empty, subject, body, true);
    }
    #endregion
}
