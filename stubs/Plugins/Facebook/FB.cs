// Stand-in for the Facebook SDK's FB: a device offline with no account, never logged in unless a
// test logs it in. Every call that takes a callback answers it at once, with an error; a test may
// set the text of API's answer.
using System.Collections.Generic;
using Facebook;
using UnityEngine;

public static class FB
{
	private const string NoNetwork = "no network";

	public static bool IsLoggedIn { get; set; }

	public static string ApiText { get; set; } = "{}";

	public static string UserId
	{
		get { return string.Empty; }
	}

	public static void Init(InitDelegate onInitComplete, HideUnityDelegate onHideUnity = null, string authResponse = null)
	{
		if (onInitComplete != null) onInitComplete();
	}

	public static void Login(string scope = "", FacebookDelegate callback = null)
	{
		Answer(callback, "{\"is_logged_in\":false}", "not logged in: " + NoNetwork);
	}

	public static void Logout()
	{
	}

	public static void AppRequest(string message, string[] to = null, List<object> filters = null, string[] excludeIds = null,
		int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
	{
		Answer(callback, "{}", NoNetwork);
	}

	public static void Feed(string toId = "", string link = "", string linkName = "", string linkCaption = "",
		string linkDescription = "", string picture = "", string mediaSource = "", string actionName = "",
		string actionLink = "", string reference = "", Dictionary<string, string[]> properties = null,
		FacebookDelegate callback = null)
	{
		Answer(callback, "{}", NoNetwork);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback = null, Dictionary<string, string> formData = null)
	{
		Answer(callback, ApiText, NoNetwork);
	}

	public static void API(string query, HttpMethod method, FacebookDelegate callback, WWWForm formData)
	{
		Answer(callback, ApiText, NoNetwork);
	}

	private static void Answer(FacebookDelegate callback, string text, string error)
	{
		if (callback != null) callback(new FBResult(text, error));
	}
}
