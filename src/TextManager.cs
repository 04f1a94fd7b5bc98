using System.Collections.Generic;
using UnityEngine;
using LitJson;

/// <summary>
/// Looks up display text by key. Resources/Localisation.txt holds one JSON object of key to
/// English text, which every language code shows.
/// </summary>
public sealed class TextManager : MonoSingletonAuto<TextManager>
{
	private static Dictionary<string, object> messages;
	private static string language;

	// The live table; ProjectGlobals rewrites its messages in place.
	public static Dictionary<string, object> LocalisedMessages
	{
		get { return messages; }
	}

	public static void LoadFromResource()
	{
		TextAsset asset = Resources.Load("Localisation") as TextAsset;
		messages = JsonMapper.ToObject<Dictionary<string, object>>(asset.text);
	}

	public static void SetLanguage(string code)
	{
		language = code;
	}

	public static string GetLanguage()
	{
		return language;
	}

	/// <summary>
	/// A missing key gives string.Empty, which UITextBlock takes as "keep the current text".
	/// </summary>
	public static string Msg(string key)
	{
		object msg;
		return messages.TryGetValue(key, out msg) ? (string)msg : string.Empty;
	}
}
