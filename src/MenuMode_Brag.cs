/*
 * Builds a square picture of the player's high score and sends it to a sharing target. Begin sizes
 * the UI root to imageW by imageH on the brag menu camera, fills in the score message and moves a
 * player in Win mode to FrontEnd. On the second Update, CreateBragImage renders the scene and UI
 * cameras into one texture and saves it as a PNG. The dialog mode is then set to None, and the
 * picture and message go to the target in MenuController.bragTarget.
 */
using UnityEngine;
using System.IO;

public class MenuMode_Brag : MenuLogicMode
{
    private int imageW = 480;
    private int imageH = 480;
	
    /// <summary>
    /// Counts Update calls since Begin reset it to 0. The picture is made only when it reads 1, so
    /// it is made once per Begin.
    /// </summary>
    private int updateCounter;

	
	public override void Begin(int prevMode)
    {
        base.Begin(prevMode);

        AddUIRoot(true);
        if (uiRoot == null)
        {
            return;
        }

        // Resize UI root for specific image size
        UIRoot uiRootComponent = uiRoot.GetComponent<UIRoot>();
        if (uiRootComponent != null)
        {
            uiRootComponent.CameraUI = MonoSingleton<MenuController>.Instance.menuCameraBrag;
            uiRootComponent.Width = imageW;
            uiRootComponent.Height = imageH;
            uiRootComponent.MinimumSize = imageW;
        }

		EnableUIRoot(true);

        // Brag message
        UITextBlock uiTextBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "1TextBlock");
        if (uiTextBlock != null)
        {
            PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
            // A score of exactly 1 picks the singular message. The score fills placeholder 0 and
            // an empty string fills placeholder 1.
            if (stats.hiScore == 1)
            {
                uiTextBlock.Text = string.Format(TextManager.Msg("BragMessage_Line1Singular"), stats.hiScore, string.Empty);
            }
            else
            {
                uiTextBlock.Text = string.Format(TextManager.Msg("BragMessage_Line1"), stats.hiScore, string.Empty);
            }
        }
		
		UpdateUIRoot();


        // Put player in Win mode
        MonoSingleton<GameController>.Instance.SetPlayerPositioning(false);
        Player player = MonoSingleton<GameController>.Instance.GetPlayer();
        if (player != null && player.GetMode() == Player.PlayerMode.Win)
        {
            player.SetMode(Player.PlayerMode.FrontEnd);
        }

        updateCounter = 0;
	}

	public override void Update()
    {
        // Render a frame first before trying to read the render texture to a PNG file
        // This is just to make sure the trails all look nice and smooth and none are missing
        if (updateCounter == 1)
        {
            string bragImagePath = CreateBragImage();
            string text = MonoSingleton<MenuController>.Instance.GetNextHiScoreMessage();

            // switch to front end mode
            prevMenuMode = MenuController.MenuMode.None;
            MenuController.SetDialogMode(prevMenuMode);
			
			GameTweaks tweaks = MonoSingleton<GameController>.Instance.Tweaks;

            // Facebook gets a newline and the Facebook URL appended, while Twitter and Share get a
            // space and the game URL. Any other target posts nothing, though the PNG has already
            // been written.
            switch (MonoSingleton<MenuController>.Instance.bragTarget)
            {
                case MenuController.BragTarget.Facebook:
                {
                    text += "\n";
                    text += tweaks.facebookURL;
                    MonoSingleton<MenuController>.Instance.FacebookPostImage(text, bragImagePath);
                } break;
				case MenuController.BragTarget.Twitter:
				{
					text += " ";
					text += tweaks.gameURL;
					MonoSingleton<MenuController>.Instance.TwitterPostImage(text, bragImagePath);
				} break;
				case MenuController.BragTarget.Share:
				{
					text += " ";
					text += tweaks.gameURL;
					MonoSingletonAuto<ZALVATIADiffusion>.Instance.ShareImage(text, bragImagePath);
				} break;
            }
        }

        updateCounter = updateCounter + 1;
    }

	public string CreateBragImage()
    {	
		int width = UIUtility.AdjustForDefinition(imageW);
		int height = UIUtility.AdjustForDefinition(imageH);
		
		RenderTexture renderTexture = new RenderTexture(width, height, 32, RenderTextureFormat.ARGB32);
		renderTexture.antiAliasing= 8;
		renderTexture.Create();
		
		Camera bragCamera = MonoSingleton<CameraController>.Instance.bragCamera;
		Camera menuCameraBrag = MonoSingleton<MenuController>.Instance.menuCameraBrag;
		
		// The scene camera draws first and the brag menu camera second into the same texture, so
		// the UI lands on top of the scene. Each target is cleared right after its render so the
		// camera goes back to drawing to the screen.
		bragCamera.targetTexture = renderTexture;
		bragCamera.Render();
		bragCamera.targetTexture = null;
		
		menuCameraBrag.targetTexture = renderTexture;
		menuCameraBrag.Render();
		menuCameraBrag.targetTexture = null;

		// ReadPixels copies from the active render texture, so it must be set here and reset to
		// null afterwards.
		RenderTexture.active = renderTexture;

		Texture2D texture2D = new Texture2D(width, height, TextureFormat.RGB24, false);
		texture2D.ReadPixels(new Rect(0, 0, width, height), 0, 0);
		texture2D.Apply();

		RenderTexture.active = null;

		if (MonoSingletonAuto<UIManager>.Instance.Definition==UIDefinition.HD)
		{
			TextureScale.Bilinear(texture2D, imageW, imageH);
		}

		string finalFilepath = null;
		byte[] outputImageBytes = texture2D.EncodeToPNG();

		// When encoding gives null, no file is written and the method returns null. Otherwise the
		// same fixed file name in persistentDataPath is overwritten on every call.
		if (outputImageBytes != null)
		{
			finalFilepath = Path.Combine(Application.persistentDataPath, "brag0001.png");
			File.WriteAllBytes(finalFilepath, outputImageBytes);
		}

		renderTexture.Release();
		Object.Destroy(renderTexture);
		Object.Destroy(texture2D);
		return finalFilepath;
	}
	
	public override void End(int nextMode)
    {
        if (uiRoot == null)
        {
            return;
        }

		RemoveUIRoot(true);
	}
}
