using UnityEngine;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;

public class LanguageInfo
{
	public string		languageName;
	public string		languageCode;
	public string		cultureCode;

	public LanguageInfo(string languageName, string languageCode, string cultureCode)
	{
		this.languageName = languageName;
		this.languageCode = languageCode;
		this.cultureCode = cultureCode;
	}
}

public static class ProjectGlobals
{
	public static readonly string CompanyName	= "ZALVATIA";
	public static readonly string ProjectName	= "ScubaDupa";

	public static CultureInfo cultureInfo { get; private set; }
	public static string countryCode { get; private set; }

	/// <summary>
	/// Create managers in wanted order and pre-load translations.
	/// </summary>
	public static void CreateManagers()
	{
		// scene manager is first to handle loading
		SceneManager.Create();
		// events for static callbacks
		EventManager.Create();
		// asset management and cache
		AssetManager.Create();
		// text management with resource loading
		TextManager.Create();
		TextManager.LoadFromResource();

		// language and culture setup depending on system
		ProjectGlobals.InitLanguage();

		// kick off facebook
		ZALVATIAFacebookManager.Init();

		// initialise our framerate target in editor, has no effect on mobile devices
		Application.targetFrameRate = 60;
	}

	public static LanguageType language;
	public static Dictionary<LanguageType, LanguageInfo> languageInfo;

	/// <summary>
	/// Every LanguageType that the device-locale mapping can pick needs an entry here.
	/// ChangeToLanguage indexes this dictionary directly and throws on a missing key.
	/// </summary>
	public static void InitLanguage()
	{
		// set up our dictionary sorted by our enum values first
		languageInfo = new Dictionary<LanguageType, LanguageInfo>(8);
		languageInfo[LanguageType.English]	= new LanguageInfo("ENGLISH", "en", "en-GB");
		languageInfo[LanguageType.American]	= new LanguageInfo("AMERICAN", "us", "en-US");
		languageInfo[LanguageType.French]	= new LanguageInfo("FRENCH", "fr", "fr-FR");
		languageInfo[LanguageType.Italian]	= new LanguageInfo("ITALIAN", "it", "it-IT");
		languageInfo[LanguageType.German]	= new LanguageInfo("GERMAN", "de", "de-DE");
		languageInfo[LanguageType.Spanish]	= new LanguageInfo("SPANISH", "es", "es-ES");
		languageInfo[LanguageType.Russian]	= new LanguageInfo("RUSSIAN", "ru", "ru-RU");
		languageInfo[LanguageType.Brazilian] = new LanguageInfo("BRAZILIAN", "pt-br", "pt-BR");

		// find out what language and region our device is on
		string lang = "en";
		string country = "GB";

	// Reads the device locale through Android's java.util.Locale. The language is lowercased and
	// the country uppercased so they match the cases below. Elsewhere the defaults above stand.
	if(Application.platform == RuntimePlatform.Android) {
	AndroidJavaClass localeClass = new AndroidJavaClass("java/util/Locale");
	AndroidJavaObject defaultLocal = localeClass.CallStatic<AndroidJavaObject>("getDefault");

	lang = defaultLocal.Call<string>("getLanguage");
	country = defaultLocal.Call<string>("getCountry");
	
	if(lang != null) lang = lang.ToLower();
	if(country != null) country = country.ToUpper();
	}
		
		// work out what language we should use from that
		language = LanguageType.American; // the default

		// If either value is null, or the language is not listed, the language stays American.
		if(lang != null && country != null)
		{
			switch(lang)
			{
			case	"en":
				switch(country)
				{
				case	"US":
					language = LanguageType.American;
					break;
				default:
					language = LanguageType.English;
					break;
				}
				break;
			case	"en-gb":
				language = LanguageType.English;
				break;
			case	"en-us":
				language = LanguageType.American;
				break;
			case	"fr":
				language = LanguageType.French;
				break;
			case	"it":
				language = LanguageType.Italian;
				break;
			case	"de":
				language = LanguageType.German;
				break;
			case	"es":
				language = LanguageType.Spanish;
				break;
			case	"ru":
				language = LanguageType.Russian;
				break;
			// Every Portuguese locale maps to Brazilian, whatever the country.
			case	"pt":
				language = LanguageType.Brazilian;
				break;
			default:
				break;
			}
		}

		// Live strings are not rebuilt here, since the shop and UI may not exist yet during
		// startup.
		ProjectGlobals.ChangeToLanguage(language, false);

		// IAP related
		countryCode = country;
	}


	/// <summary>
	/// Switches the text language and the culture used for number formatting. When
	/// rebuildLiveStrings is true, it also refreshes shop text and every UITextBlock.
	/// </summary>
	public static void ChangeToLanguage(LanguageType languageId, bool rebuildLiveStrings = true)
	{
		language = languageId;
		LanguageInfo info = languageInfo[language];

		// single place to change our language code
		TextManager.SetLanguage(info.languageCode);

		// single place to change our culture info used for numerical format
		ProjectGlobals.cultureInfo = new CultureInfo(info.cultureCode);

		Dictionary<string, object> msgs = TextManager.LocalisedMessages;
		if(msgs != null)
		{
			for(int i = 0; i < msgs.Count; ++i)
			{
				string key = msgs.ElementAt(i).Key;
				string msg = msgs.ElementAt(i).Value as string;

				if(key != null && msg != null)
				{
					// The listed share and advert messages keep their original case, and every
					// other message is uppercased. Uppercasing again on a later language switch
					// leaves the text unchanged.
					switch(key)
					{
					case	"Facebook_HighScoreMessage1":
					case	"Facebook_HighScoreMessage2":
					case	"Facebook_HighScoreMessage3":
					case	"Facebook_HighScoreMessage4":
					case	"InviteMessage_InviteTextFacebook":
					case	"InviteMessage_InviteTextEmail1":
					case	"InviteMessage_InviteTextEmail2":
					case	"InviteMessage_InviteTextSMS":
					case	"MediaBrix_Flex1":
					case	"MediaBrix_Views1":
					case	"MediaBrix_Views2":
					case	"MediaBrix_Views3":
					case	"MediaBrix_Views4":
					case	"MediaBrix_Rewards1":
					case	"MediaBrix_ItemToken":
					case	"MediaBrix_ItemUnknown":
					case	"Facebook_HighScoreMessage1Singular":
					case	"Facebook_HighScoreMessage2Singular":
					case	"Facebook_HighScoreMessage3Singular":
					case	"Facebook_HighScoreMessage4Singular":
						break;
					default:
						msgs[key] = msg.ToUpper( );
						break;
					}
				}
			}
		}

		// set the strings used in the shop
		if(rebuildLiveStrings)
		{
			// Stock items are rebuilt before the shop's tweaks are applied, so the tweaked prices
			// land on the fresh items.
			Shop.Instance.InitialiseStockItems();

			Shop.Instance.ApplyTweaks();

		// rebuild our live UI elements
			UITextBlock[] textBlocks = Resources.FindObjectsOfTypeAll<UITextBlock>();

			foreach(UITextBlock block in textBlocks)
			{
				// Blocks with no message key hold literal text and are left as they are.
				if(block.TextManagerMessage != null && block.TextManagerMessage.Length > 0)
				{
					block.Text = TextManager.Msg(block.TextManagerMessage);
				}
			}
		}
	}
}
