/*
 * Shows a ranked list of leaderboard entries once a score card and a leaderboard fetch are ready.
 * Begin either sets the menu up at once, when a score card is already active, or creates one and
 * starts scoreCardTimer so that Update builds the menu when it runs out. SetupMenu maps the back
 * buttons, finds the stack panel, clears old rows, requests the leaderboard and sets
 * leaderboardPending. Update then waits until no dialog mode is set and either fills the panel
 * with one prefab row per entry or returns to prevMenuMode. End tears down the buttons, UI root
 * and rows.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;

public class MenuMode_Leaderboard : MenuLogicMode
{
	// Controls
    public UIButton uiButtonCancel;
    public UIButton uiButtonBack;
    public UIStackPanel uiStackPanel;
    public UIGrid uiGridWaiting;

	// Data
	public float scoreCardTimer;
	/// <summary>
	/// True from SetupMenu until the first Update with no dialog mode set, which handles the result
	/// once and clears it.
	/// </summary>
	public bool leaderboardPending;

	
	public override void Begin(int prevMode)
	{
		leaderboardPending = false;
		
		
	    base.Begin(prevMode);
		
		
		if (MonoSingleton<GameController>.Instance.IsScoreCardActive())
		{
			SetupMenu();
			scoreCardTimer = 0.0f;
		}
		else
		{
			bool createBonus = false;
			
			MonoSingleton<GameController>.Instance.CreateScoreCard(createBonus);
			scoreCardTimer = MonoSingleton<MenuController>.Instance.scorecardWaitTimer;
		}

		
		CameraController.SetMode(CameraController.CameraMode.Leaderboard);

		
		// Put player in Win mode
		MonoSingleton<GameController>.Instance.SetPlayerPositioning(false);
		Player player = MonoSingleton<GameController>.Instance.GetPlayer();
		if (player != null && player.GetMode() == Player.PlayerMode.Win)
		{
			player.SetMode(Player.PlayerMode.FrontEnd);
		}
	}

	
	/// <summary>
	/// Compares b with a so that Sort puts higher scores first; scores 5 and 20 come out as 20, 5.
	/// </summary>
	static int LeaderboardSorter(LeaderboardEntry a, LeaderboardEntry b)
	{
		return b.score.CompareTo(a.score);
	}
	
    public override void Update()
    {
		if (scoreCardTimer > 0.0f)
		{
			// The menu is built once, on the frame the timer first drops to zero or below; later
			// frames skip this block.
			scoreCardTimer -= Time.deltaTime;
			if (scoreCardTimer <= 0.0f)
			{
				SetupMenu();
			}
		}

		if (leaderboardPending)
		{
			// Handling is deferred for as long as any dialog mode is set.
			if (MenuController.GetDialogMode() == MenuController.MenuMode.None)
			{
				// If FB.IsLoggedIn is false, the leaderboard is not ready, or the list is null,
				// the mode returns to prevMenuMode. leaderboardPending is cleared in every case,
				// so this block runs once per SetupMenu.
				if (FB.IsLoggedIn && ZALVATIAFacebookManager.LeaderBoardReady())
				{
					List<LeaderboardEntry> leaderboardEntries = ZALVATIAFacebookManager.GetLeaderboard();
					if (leaderboardEntries != null)
					{
						PopulateLeaderboard(leaderboardEntries);
					}
					else
					{
						MenuController.SetMode(prevMenuMode);
					}
				}
				else
				{
					MenuController.SetMode(prevMenuMode);
				}
				
				leaderboardPending = false;
			}
		}
		
		if (Input.GetKeyDown(KeyCode.Escape))
		{
            MenuController.SetMode(prevMenuMode);
            return;
        }
	}
	
	/// <summary>
	/// Builds 50 entries with id -1. Each name is one of ten fixed strings with its loop index
	/// appended, and a first random draw below 5 picks the smaller score range.
	/// </summary>
	public List<LeaderboardEntry> GetFakeLeaderboard()
	{
		List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
		
		for (int i = 0; i < 50; ++i)
		{
			string name;
			switch (ZALVATIA.Rand.RandomInt(0, 10))
			{
			// default shares case 0, so a draw outside 0 to 9 still yields a name.
			default:
			case 0: name = "french J'ai joué à l'extérieur était très agréable"; break;
			case 1: name = "spanish Tuve una mañana marrón rápido salta"; break;
			case 2: name = "german Ich draußen schön und warm"; break;
			case 3: name = "italian Ciao mamma e papà"; break;
			case 4: name = "symbols !£$%^&*()?"; break;
			case 5: name = "irish Dara Ó Briain"; break;
			case 6: name = "irish Bhí mé i na caisleáin"; break;
			case 7: name = "russian слайд и лазалки"; break;
			case 8: name = "chinese 今天我很高兴在幼儿园"; break;
			case 9: name = "arabic مرحبا ماما وبابا،"; break;
			}
			name += i.ToString();
			
			int score = (ZALVATIA.Rand.RandomInt(0, 10) < 5) ? ZALVATIA.Rand.RandomInt(0, 100) : ZALVATIA.Rand.RandomInt(0, 1000000);
			entries.Add(new LeaderboardEntry(name, -1, score));
		}
		
		return entries;
	}
	
	/// <summary>
	/// Rows are appended to the stack panel without clearing it first; SetupMenu clears it before
	/// the fetch.
	/// </summary>
	public void PopulateLeaderboard(List<LeaderboardEntry> lb)
	{
		if (lb == null)
		{
			return;
		}

		// Sort the leaderboard
		lb.Sort(LeaderboardSorter);
		
		GameObject gridPrefab = MonoSingleton<MenuController>.Instance.leaderboardGridPrefab;
		if (gridPrefab == null)
		{
			return;
		}

		if (uiStackPanel == null)
		{
			return;
		}

		foreach(LeaderboardEntry entry in lb)
		{
			GameObject gridItem = Object.Instantiate(gridPrefab) as GameObject;
			if (gridItem != null)
			{
				gridItem.transform.parent = uiStackPanel.transform;
				
				string name = entry.name.ToUpper();
				string score = entry.score.ToString();
				
				// The upper-cased name is split at its first space, so AB CD EF gives AB and CD EF
				// on the two partial lines. A name with no space uses the single full-name line
				// instead.
				int space = name.IndexOf(' ');
				bool onlySingleName = (space < 0);
				string partialName1 = null;
				string partialName2 = null;
				if (!onlySingleName)
				{
					partialName1 = name.Substring(0, space);
					partialName2 = name.Substring(space + 1, name.Length - (space + 1));
				}
				
				UITextBlock textBlock;

				// FULL NAME
				textBlock = Helper.FindInChildren<UITextBlock>(gridItem, "TextNameFull");
				if (textBlock != null)
				{
					textBlock.Visibility = (onlySingleName ? UIElement.VisibilityType.Visible : UIElement.VisibilityType.Collapsed);
					if (onlySingleName)
					{
						textBlock.Text = name;
					}
				}
				
				// PARTIAL NAME 1
				textBlock = Helper.FindInChildren<UITextBlock>(gridItem, "TextNamePartial1");
				if (textBlock != null)
				{
					textBlock.Visibility = (onlySingleName ? UIElement.VisibilityType.Collapsed : UIElement.VisibilityType.Visible);
					if (!onlySingleName)
					{
						textBlock.Text = partialName1;
					}
				}

				// PARTIAL NAME 2
				textBlock = Helper.FindInChildren<UITextBlock>(gridItem, "TextNamePartial2");
				if (textBlock != null)
				{
					textBlock.Visibility = (onlySingleName ? UIElement.VisibilityType.Collapsed : UIElement.VisibilityType.Visible);
					if (!onlySingleName)
					{
						textBlock.Text = partialName2;
					}
				}
				
				// SCORE
				textBlock = Helper.FindInChildren<UITextBlock>(gridItem, "TextScore");
				if (textBlock != null)
				{
					textBlock.Text = score;
				}
				
				// PICTURE
				UIImage image = Helper.FindInChildren<UIImage>(gridItem, "Image");
				if (image != null)
				{
					// The picture is looked up by entry id; when none is found, the prefab's own
					// material is left in place.
					Material leaderboardPictureMaterial = ZALVATIAFacebookManager.GetLeaderboardPictureMaterial(entry.id);
					if (leaderboardPictureMaterial != null)
					{
						image.ImageMaterial = leaderboardPictureMaterial;
					}
				}
			}
		}
		
		// Invalidated once, after all rows are added, rather than for each row.
		uiStackPanel.InvalidateRecursive(UIElement.InvalidateFlags.DestMask | UIElement.InvalidateFlags.Size | UIElement.InvalidateFlags.Children);
	}
	
	/// <summary>
	/// Decomposes the string to FormD, drops the non-spacing marks and recomposes it, so é becomes
	/// e while characters without marks pass through.
	/// </summary>
	string RemoveDiacritics(string stIn)
	{
		string stFormD = stIn.Normalize(System.Text.NormalizationForm.FormD);
		StringBuilder sb = new StringBuilder();

		for (int ich = 0; ich < stFormD.Length; ich++)
		{
			System.Globalization.UnicodeCategory uc = System.Globalization.CharUnicodeInfo.GetUnicodeCategory(stFormD[ich]);
			if (uc != System.Globalization.UnicodeCategory.NonSpacingMark)
			{
				sb.Append(stFormD[ich]);
			}
		}

		return (sb.ToString().Normalize(System.Text.NormalizationForm.FormC));
	}

	/// <summary>
	/// Goes through UTF-16 bytes and the ASCII encoding, whose default replacement turns each
	/// character outside ASCII into a question mark.
	/// </summary>
	string ConvertUnicodeToASCII(string unicodeString)
	{
		System.Text.Encoding asciiEncoding = System.Text.Encoding.ASCII;
		System.Text.Encoding unicodeEncoding = System.Text.Encoding.Unicode;
		
		// Convert the string into a byte[]
		byte[] unicodeBytes = unicodeEncoding.GetBytes(unicodeString);
		
		// Perform the conversion from one encoding to the other
		byte[] asciiBytes = System.Text.Encoding.Convert(unicodeEncoding, asciiEncoding, unicodeBytes);
		
		// Convert the new byte[] into a char[] and then into a string
		char[] asciiChars = new char[asciiEncoding.GetCharCount(asciiBytes, 0, asciiBytes.Length)];
		asciiEncoding.GetChars(asciiBytes, 0, asciiBytes.Length, asciiChars, 0);
		string asciiString = new string(asciiChars);
		
		return asciiString;
	}
	
	
	public override void End(int nextMode)
    {
		DestroyMenu();
    }
	
	
	public void SetupMenu()
	{
		AddUIRoot(false);
        if (uiRoot == null)
        {
            return;
        }

        // Data
        EnableUIRoot(true);

		// buttons
		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonBack_Release, true);
		AddButtonMapping(ref uiButtonBack, "1ButtonBack", null, OnButtonBack_Release, true);
		
		// UI stuff
		uiStackPanel = Helper.FindInChildren<UIStackPanel>(uiRoot, "StackPanel");
		uiGridWaiting = Helper.FindInChildren<UIGrid>(uiRoot, "GridWaiting");

		// The waiting spinner is hidden and old rows are cleared before the new request, so a
		// second SetupMenu does not duplicate rows.
		SetSpinnerActive(false);
		ClearLeaderboardUIEntries();

		MonoSingleton<MenuController>.Instance.FacebookGetLeaderboard();
		leaderboardPending = true;
				
		UpdateUIRoot();
	}

	public void DestroyMenu()
	{
        // With no UI root this returns before clearing any rows.
        if (uiRoot == null)
        {
            return;
        }
		
        RemoveButtonMapping(uiButtonCancel, null, OnButtonBack_Release, true);
        RemoveButtonMapping(uiButtonBack, null, OnButtonBack_Release, true);
        RemoveUIRoot(false);

		ClearLeaderboardUIEntries();
	}
	
	public void ClearLeaderboardUIEntries()
	{
		if (uiStackPanel != null)
		{
			int childCount = uiStackPanel.transform.childCount;
			// Walks the children from last to first and destroys each row's GameObject.
			for (int i=childCount-1;i >= 0;--i)
			{
				Object.Destroy(uiStackPanel.transform.GetChild(i).gameObject);
			}
		}
	}

    public void SetSpinnerActive(bool active)
    {
        if (uiGridWaiting != null)
        {
            // SetActive is called only when the state actually changes.
            if (uiGridWaiting.gameObject.activeSelf != active)
            {
                uiGridWaiting.gameObject.SetActive(active);
            }
        }
    }
	
	private void OnButtonBack_Release(UIControl control)
    {
        MenuController.SetMode(prevMenuMode);
    }
}
