// ZALVATIAFacebookManager.cs

using System;
using System.Collections;
using System.IO;

using Facebook.MiniJSON;
using System.Collections.Generic;

using UnityEngine;

using Facebook;

public sealed class ZALVATIAFacebookManager : MonoSingletonAuto<ZALVATIAFacebookManager>
{
	static Texture2D 	lastResponseTexture;

	private static MonoBehaviour 	_mb;


#region =-=-=-=-=-=-=-=-=-=-= MAIN INTERFACE (INIT) =-=-=-=-=-=-=-=-=-=-=

	private static Action<bool> sessionCallback;
	private static void OnInitComplete()
	{
		isInit = true;

		if( FB.IsLoggedIn)
		{
			MonoSingletonAuto<ZALVATIAFacebookManager>.Instance.StartCoroutine(LeaderboardPictureDownload(30f, null));
		}
	}

	private static void OnHideUnity(bool isGameShown)
	{
	}

	private static FacebookDelegate resultDelegate;
	private static void Callback(FBResult result)
	{
		lastResponseTexture = null;

		if( result.Error != null)
		{
			lastResponse = "Error Response:\n" + result.Error;
		}
		else if( !ApiQuery.Contains("/picture"))
		{
			lastResponse = "Success Response:\n" + result.Text;
		}
		else
		{
			lastResponseTexture = result.Texture;
			lastResponse = "Success Response:\n";
		}
	}

	void Start()
	{
	}

	public static void Init()
	{
		FB.Init( OnInitComplete, OnHideUnity );
	}

	private static void Post(string message, FacebookDelegate resultCallback = null)
	{
		FacebookDelegate perform = (resultCallback != null) ? resultCallback : Callback;

		FB.Feed(	toId: "", 
					link: "https://www.facebook.com/examplegame", 
					linkName: message, 
					linkCaption: "Get Scuba Dupa", 
					picture: "http://www.game.example/icon.png",
					callback: perform
		);
	}


	private static bool leaderboardReady = true;

	private static void EstablishFacebookSession(Action<bool> callback)
	{
		if( ! FB.IsLoggedIn)
		{
			FB.Login( "basic_info,publish_actions", (FBResult result) => {
				callback( FB.IsLoggedIn);
			});
		}
		else
		{
			callback( true);
		}
	}

	public static bool Login(FacebookDelegate resultCallback = null)
	{
		if( ! FB.IsLoggedIn)
		{
			FB.Login("basic_info,publish_actions", resultCallback);
			return true;
		}

		return false;
	}

	public static void Logout()
	{
		if( FB.IsLoggedIn )
		{
			FB.Logout();
		}
	}

	public static bool PostImage(string message, string filename, FacebookDelegate resultCallback = null)
	{
		bool retval = false;
		
		EstablishFacebookSession((bool isLoggedIn) => {
			if( isLoggedIn)
			{
				byte[] 	pngData = File.ReadAllBytes( filename );

				FB.Login("publish_actions", (FBResult loginResult) => {
					WWWForm	wwwForm = new WWWForm();

					wwwForm.AddField("message", message );
					wwwForm.AddBinaryData("image", pngData, "screenshot.png");
				
					if( resultCallback != null)
					{
						FB.API("me/photos", Facebook.HttpMethod.POST, resultCallback, wwwForm);
					}
					else
					{
						FB.API("me/photos", Facebook.HttpMethod.POST, Callback, wwwForm);
					}
				});
			
				retval = true;
			}
		});
		
		return retval;
	}


	public static bool PostMessage(string message, FacebookDelegate resultCallback = null)
	{
		bool retval = false;

		EstablishFacebookSession((bool isLoggedIn) => {
			if( isLoggedIn)
			{
				FbDebug.Log("ZALVATIAFacebookManager: Post: Facebook Logged in. ID: " + FB.UserId);

				Post(message, resultCallback);
		
				retval = true;
			}
			else
			{
			}
		
			
		});

		return retval;
	}

	public static void PostScore(int score, FacebookDelegate resultCallback = null)
	{
		EstablishFacebookSession((bool isLoggedIn) => {
			if( isLoggedIn)
			{
				FbDebug.Log("ZALVATIAFacebookManager: PostScore: Facebook Logged in. ID: " + FB.UserId);

				var scoreData = new Dictionary<string, string>();
				scoreData["score"] = score.ToString();

				FB.API( "/me/scores", Facebook.HttpMethod.POST, resultCallback != null ? resultCallback : Callback, scoreData);
			}
			else
			{
			}
		
			
		});
	}

	public static bool GetScore(FacebookDelegate resultCallback = null)
	{
		bool retval = false;

		EstablishFacebookSession((bool isLoggedIn) => {
			if( isLoggedIn)
			{
				FbDebug.Log("ZALVATIAFacebookManager: GetScore: Facebook Logged in. ID: " + FB.UserId);

				// BUILD THE REQUEST PARAMETERS
				var scoreData = new Dictionary<string, string>();

				FB.API( "/me/scores", Facebook.HttpMethod.GET, resultCallback != null ? resultCallback : Callback, scoreData);
				retval = true;
			}
			else
			{
			}
		
			
		});

		return retval;
	}


	private static List<LeaderboardEntry>	leaderboard = null;

	public static List<LeaderboardEntry> GetLeaderboard()
	{
		return leaderboard;
	}


	public static bool LeaderBoardReady()
	{
		return leaderboardReady;
	}

	/** Deserializes the scores response. */
	private static List<object> DeserializeScores(string response)
	{
		var result = Facebook.MiniJSON.Json.Deserialize(response) as Dictionary<string, object>;

		object scores;
		var scoresList = new List<object>();
		if (result.TryGetValue("data", out scores))
		{
			scoresList = (List<object>)scores;
		}

		return scoresList;
	}
	
	/** Adds a leaderboard entry. */
	private static void AddLeaderboardEntry(object scoreEntry)
	{
		var scoreEntryDict = (Dictionary<string, object>)scoreEntry;
		var userDict = (Dictionary<string, object>)scoreEntryDict["user"];
		var name = (string)userDict["name"];
		var id = Convert.ToInt64(userDict["id"]);
		var score = Convert.ToInt32(scoreEntryDict["score"]);
		leaderboard.Add(new LeaderboardEntry(name, id, score));

	}

	public static void GetScores()
	{
		// return if in the process of getting the game leaderboard
		if (!leaderboardReady)
			return;
		leaderboardReady = false;

		EstablishFacebookSession((bool isLoggedIn) => {
			if( isLoggedIn)
			{
				FbDebug.Log("ZALVATIAFacebookManager: GetScores: Facebook Logged in. ID: " + FB.UserId);

				// BUILD THE REQUEST PARAMETERS
				var scoreData = new Dictionary<string, string>();

				FB.API( "/YOUR_FACEBOOK_APP_ID/scores", Facebook.HttpMethod.GET, (FBResult r) => {

					if( r.Error == null && !string.IsNullOrEmpty(r.Text))
					{
						leaderboard = new List<LeaderboardEntry>();

						try
						{
							var scoresList = DeserializeScores(r.Text);

							foreach( var score in scoresList)
							{
								AddLeaderboardEntry(score);
							}
						}
						catch (Exception e)
						{
							leaderboard = null;
						}
					}
					else
					{
						leaderboard = null;
					}
					leaderboardReady = true;
					
				}, scoreData);
			}
			else
			{
				leaderboardReady = true;
			}		
		});
	}


	// PROFILE PICTURE RELATED

	private static string GetPictureURLQuery(string facebookID, int? width = null, int? height = null, string type=null)
	{
		string q = string.Format("/{0}/picture", facebookID);
		
		string query = width != null ? "&width=" + width.ToString() : String.Empty;
		query += height != null ? "&height=" + height.ToString() : String.Empty;
		query += type != null ? "&type=" + type : String.Empty;
		query += "&redirect=false";  // ALWAYS DO
		
		if (query != String.Empty)
		{
			q = q + ("?g" + query);
		}
		
		return q;
	}
	
	public static void GetPictureURL(long id, int width, int height, Action<long, string> callback)
	{
		EstablishFacebookSession((bool isLoggedIn) => {
			if( isLoggedIn)
			{
				string	fbQuery = GetPictureURLQuery(id.ToString(), width, height);

				FB.API(fbQuery, Facebook.HttpMethod.GET, (FBResult r) => {
				
					try
					{
						// DeserializeJSONProfilePicture parsing the returned url for the picture:
						var pictureResult = Json.Deserialize(r.Text) as Dictionary<string, object>;
						var data = (Dictionary<string, object>)pictureResult["data"];
						
						string url;
						object urlH = null;
						if (data.TryGetValue("url", out urlH))
							url = (string)urlH;
						else
							url = string.Empty;
						
						if( callback != null)
						{
							callback(id, url);
						}
					}
					catch (Exception)
					{
						if( callback != null)
						{
							callback(id, string.Empty);
						}
					}
				}, (Dictionary<string, string>)null);
			}
			else
			{
			}
		});
	}

	public static void PostInvite(string message)
	{
		EstablishFacebookSession( (bool isLoggedIn) => 
		{
			if( isLoggedIn)
			{
				string 			title = "Select friends to invite";

				FB.AppRequest(message, null, null, null, null, string.Empty, title, 
							delegate(FBResult result) 
							{
								if( result != null)
								{
									var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
									object obj = 0;

									if( dict.TryGetValue("cancelled", out obj))
									{
									}
									else if( dict.TryGetValue("request", out obj))
									{
									}
								}
							}
				);
			}
			else
			{
			}
			
		});
	}

	public static bool PostInvite(string message, FacebookDelegate resultCallback = null)
	{
		EstablishFacebookSession( (bool isLoggedIn) => 
		{
			if( isLoggedIn)
			{
				FB.AppRequest(message, null, null, null, null, string.Empty, "Select friends to invite", resultCallback != null ? resultCallback : Callback);
			}
			else
			{
			}
		});

		return true;
	}

	public static void StartPostScreenshotCoroutine()
	{
		_mb = (MonoBehaviour)UnityEngine.Object.FindObjectOfType(typeof(MonoBehaviour));

		if( _mb != null)
		{
			_mb.StartCoroutine( PostScreenshotCoroutine());
		}
		else
		{
		}
	}
	
	public static IEnumerator PostScreenshotCoroutine()
	{
		yield return new WaitForEndOfFrame();

		var width = Screen.width;
		var height = Screen.height;
		var tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		// Read screen contents into the texture
		tex.ReadPixels( new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		byte[] screenshot = tex.EncodeToPNG();
		UnityEngine.Object.Destroy(tex);
		
		
		
		var wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "screenshot.png");

		FB.API("me/photos", Facebook.HttpMethod.POST, Callback, wwwForm);
	}

	public static void PostScreenshot()
	{
		StartPostScreenshotCoroutine();
	}

	public static bool IsFacebookAppInstalled() 
	{
		bool isAppInstalled = false;
		
#if UNITY_ANDROID
		var fb = "com.facebook.katana";
		try 
		{
			using (var up = new AndroidJavaClass("com.unity3d.player.UnityPlayer")) 
			{
				using (var ca = up.GetStatic<AndroidJavaObject>("currentActivity")) 
				{
					using (var pm = ca.Call<AndroidJavaObject>("getPackageManager")) 
					{
						using (var ai = pm.Call<AndroidJavaObject>("getApplicationInfo", fb, 0)) 
						{
							isAppInstalled = true;
						}
					}
				}
			}
		}
		catch (Exception ex) 
		{
		}
#endif
		
		return isAppInstalled;
	}


#endregion

	
	private static bool		isInit = false;
	private static string	lastResponse = string.Empty;
	private static string	ApiQuery = string.Empty;

	public static IEnumerator GetScoreSequence(float timeout)
	{
		bool fbScoreFinished = false;

		FacebookDelegate scoreResponseDelegate = (FBResult result) => {

			fbScoreFinished = true;
			if( result.Error == null)
			{
				var dict = Json.Deserialize(result.Text) as Dictionary<string, object>;
				object obj = 0;
				
				if( dict.TryGetValue("data", out obj) && obj is List<object>)
				{
					List<object> scores = obj as List<object>;

					foreach( var score in scores)
					{
						if( score != null && score is Dictionary<string, object>)
						{
							var scoreData = score as Dictionary<string, object>;
							object scoreValue = 0;

							if( scoreData.TryGetValue("score", out scoreValue) && scoreValue is long)
							{
								lbHiScoreFound = true;
								lbHiScore = (long)scoreValue;
							}
						}
					}
				}
			}
		};

		if( FB.IsLoggedIn)
		{
			if( GetScore(scoreResponseDelegate))
			{
				float timer = 0.0f;
				while( !fbScoreFinished)
				{
					timer += Time.deltaTime;
					if( timer > timeout) 
					{
						yield break;
					}

					yield return Core.WaitForEndOfFrame;
				}

				//Facebook is LOGGED IN AND USER HAS SCORES
				if( fbScoreFinished && lbHiScoreFound && MonoSingleton<GameController>.ValidInstance() && MonoSingleton<GameController>.Instance.Stats != null)
				{
					PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
					int oldHiScore = (int)stats.hiScore;
					int fbIntHiScore = (int)lbHiScore;

					if( fbIntHiScore > stats.hiScore)
					{
						stats.hiScore = fbIntHiScore;
					}
				}
			}
		}
	}


	private static List<object> _GetListFromDict(Dictionary<string, object> dict, string key)
	{
		object outObj;
		
		if( dict.TryGetValue(key, out outObj) && outObj is List<object>)
		{
			return outObj as List<object>;
		}
		
		return null;
	}

	private static void _DecodeFacebookArray<T>(List<object> list, List<T> array, Func<Dictionary<string,object>, T> fx)
	{
		foreach( var listObject in list)
		{
			var listData = listObject as Dictionary<string, object>;
			
			array.Add( fx(listData));
		}
	}
	
	private static void _DecodeFacebookArray(List<object> list, List<string> array, string key)
	{
		foreach( var listObject in list)
		{
			var listData = listObject as Dictionary<string, object>;
			
			var itemString = _GetStringFromDict( listData, key);
			if( itemString != null)
			{
				array.Add( itemString );
			}
		}
	}
	
	
	private static long _GetLongFromDict( Dictionary<string, object> dict, string key)
	{
		object outObj;
		
		if( dict.TryGetValue(key, out outObj) && outObj is long)
		{
			return (long)outObj;
		}
		
		return -1;
	}

	
	private static string _GetStringFromDict(Dictionary<string, object> dict, string key)
	{
		object outObj;
		
		if( dict.TryGetValue(key, out outObj) && outObj is string)
		{
			return outObj as string;
		}
		
		return null;
	}
	
	private static Dictionary<string, object> _GetDictionaryFromDict(Dictionary<string, object> dict, string key)
	{
		object outObj;
		
		if( dict.TryGetValue(key, out outObj) && outObj is Dictionary<string, object>)
		{
			return outObj as Dictionary<string, object>;
		}
		
		return null;
	}

#region LEADERBOARD RELATED

	// WHOLE LEADERBOARD

	private static bool		lbPictureDownloadActive = false;
	private static bool		lbPictureDownloadSuccess = false;

	private static Dictionary<long, Texture>	lbPictureTextures = new Dictionary<long, Texture>();
	private static Dictionary<long, Material>	lbPictureMaterials = new Dictionary<long, Material>();



	private static bool	lbHiScoreFound = false;
	private static long	lbHiScore = 0;

	public static IEnumerator LeaderboardPictureDownload(float timeout, Action<bool, string> completionCallback)
	{
		lbPictureDownloadActive = true;

		Action<bool, string> myCompletionDelegate = (bool success, string error) =>
		{
			lbPictureDownloadActive = false;
			lbPictureDownloadSuccess = success;

			if( completionCallback != null)
			{
				completionCallback(success, error);
			}
		};

		bool gotLeaderboard = false;
		FacebookDelegate	leaderboardDelegate = (FBResult result) =>
		{
			gotLeaderboard = true;
		};

		bool gotURL = false;
		string	pictureURL = null;
		Action<long, string> pictureURLDelegate =  (long id, string url) =>
		{
			gotURL = true;
			pictureURL = url;
		};


		if( ! FB.IsLoggedIn)
		{
			myCompletionDelegate(false, "not logged in");
			yield break;
		}

		yield return MonoSingletonAuto<ZALVATIAFacebookManager>.Instance.StartCoroutine (GetScoreSequence(timeout));


		if( MonoSingleton<GameController>.ValidInstance() && MonoSingleton<GameController>.Instance.Stats != null)
		{
			int	score = MonoSingleton<GameController>.Instance.Stats.hiScore;

			if( score > 0 && (!lbHiScoreFound || score > lbHiScore))
			{
				PostScore(score, leaderboardDelegate);  // score POST

				float timer = 0.0f;
				while( !gotLeaderboard)
				{
					timer += Time.deltaTime;

					if( timer > timeout) 
					{

						myCompletionDelegate(false, "timeout");
				
						yield break;
					}
					
					yield return Core.WaitForEndOfFrame;
				}
			}
		}


		GetScores();

		{
			float timer = 0.0f;
			while( !LeaderBoardReady())
			{
				timer += Time.deltaTime;

				if( timer > timeout) 
				{
					myCompletionDelegate(false, "timeout");
				
					yield break;
				}
				
				yield return Core.WaitForEndOfFrame;
			}
		}

		if( MonoSingleton<GameController>.ValidInstance() && MonoSingleton<GameController>.Instance.Stats != null)
		{
			int	score = MonoSingleton<GameController>.Instance.Stats.hiScore;
			UpdateMyHiScoreInLeaderboard(score);
		}

		var entries = GetLeaderboard();
		
		if( entries == null)
		{
			myCompletionDelegate(false, "leaderboard not allocated");

			yield break;
		}

		foreach( var entry in entries)
		{
			if( !lbPictureTextures.ContainsKey(entry.id))
			{
				gotURL = false;
				GetPictureURL( entry.id, 128, 128, pictureURLDelegate); 

				float timer = 0.0f;
				while( !gotURL)
				{
					timer += Time.deltaTime;
					if( timer > timeout) 
					{
						myCompletionDelegate(false, "timeout");
					
						yield break;
					}
					
					yield return Core.WaitForEndOfFrame;
				}

				var texCo = new WWW(pictureURL);
				{
					timer = 0.0f;
					while( !texCo.isDone)
					{
						timer += Time.deltaTime;
						if( timer > timeout) 
						{
							texCo.Dispose();
							myCompletionDelegate(false, "timeout");
							yield break;
						}
						
						yield return Core.WaitForEndOfFrame;
					}
				}

				var texture = texCo.texture;
				texCo.Dispose();
				if( texture != null)
				{
					var newMaterial = new Material(Shader.Find("ZALVATIA/GUI/Diffuse"));
					newMaterial.name = entry.id.ToString();
					newMaterial.mainTexture = texture;

					AddLeaderboardPicture( entry.id, texture, newMaterial);
				}
			}
		}

		myCompletionDelegate(true, string.Empty);
	}

	public static bool IsLeaderboardPictureDownloadActive()
	{
		return lbPictureDownloadActive;
	}

	public static bool IsLeaderboardPictureDownloadSuccess()
	{
		return lbPictureDownloadSuccess;
	}

	public static bool GetLeaderboardHighScore(out long hiScore)
	{
		hiScore = lbHiScore;
		return lbHiScoreFound;
	}

	public static void UpdateMyHiScoreInLeaderboard(int hiScore)
	{
		var entries = GetLeaderboard();

		if( entries == null)
		{
			return;
		}
		
		long	myFacebookID = -1;
		
		if( FB.IsLoggedIn)
		{
			try
			{
				myFacebookID = Convert.ToInt64(FB.UserId);
			}
			catch( Exception e)
			{
				myFacebookID = -1;
			}
		}

		if( myFacebookID <= 0)
		{
			return;
		}

		for(int i=0; i<entries.Count; i++)
		{
			if( entries[i].id == myFacebookID)
			{
				entries[i].score = Mathf.Max(entries[i].score, hiScore);
				break;
			}
		}
	}

	public static void AddLeaderboardPicture(long id, Texture tex, Material mat)
	{
		if( lbPictureTextures != null &&tex != null)
			lbPictureTextures.Add( id, tex);

		if( lbPictureMaterials != null && mat != null)
			lbPictureMaterials.Add( id, mat);
	}

	public static Material GetLeaderboardPictureMaterial(long id)
	{
		Material	outMaterial;

		if( lbPictureMaterials != null && lbPictureMaterials.TryGetValue(id, out outMaterial))
		{
			return outMaterial;
		}

		return null;
	}

#endregion
}
