/*
 * WebView hands the URL to Application.OpenURL, which opens it outside the game.
 */
using UnityEngine;

public static class ZALVATIAWebManager
{
    public static void WebView(string url)
    {
        Application.OpenURL(url);
    }
}
