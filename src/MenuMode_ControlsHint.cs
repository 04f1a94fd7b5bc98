/*
 * Shows a hint about the current control scheme and then hands play back. Begin binds Okay and
 * Cancel, reads the control mode from the game settings and picks an icon and a localized message
 * for it. Both buttons and Escape run ReturnToGame. ReturnToGame records that the hint was shown,
 * clears the pause, gives the player an immunity timer and restores prevMenuMode.
 */
using UnityEngine;

public class MenuMode_ControlsHint : MenuLogicMode
{
	public UIButton uiButtonOkay;
	public UIButton uiButtonCancel;

	public override void Begin(int prevMode)
	{
		base.Begin(prevMode);

		this.AddUIRoot(true);
		if (uiRoot == null)
			return;

		this.EnableUIRoot(true);

		AddButtonMapping(ref uiButtonOkay, "ButtonOkay", null, OnButtonOkay_Release);
		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonCancel_Release);

		GameSettings settings = MonoSingleton<GameController>.Instance.Settings;

		UITextBlock textBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "ControlsTextBlock");
		UIImage image = Helper.FindInChildren<UIImage>(uiRoot, "ControlsImage");
		// The text block and the image must both exist; if either is missing, the hint keeps
		// whatever the UI root already shows, and the layout is still updated.
		if (textBlock != null && image != null)
		{
			bool isJoypadAvailable;
			bool isMouseSensitivitySupported;
			bool isMouseConfigurable;
			MonoSingleton<GameController>.Instance.GetJoypadSettings(out isJoypadAvailable, out isMouseSensitivitySupported, out isMouseConfigurable);

			switch (settings.Controls)
			{
				case GameSettings.ControlMode.Tilt:
					image.AtlasSprite = "Icon Tilt To Move";
					textBlock.Text = TextManager.Msg("ControlHint_TiltToMove");
					break;
				case GameSettings.ControlMode.Swipe:
					image.AtlasSprite = "Icon Drag To Move";
					textBlock.Text = TextManager.Msg("ControlHint_Swipe");
					break;
				case GameSettings.ControlMode.Touch:
					image.AtlasSprite = "Icon Two Touch To Move";
					textBlock.Text = TextManager.Msg("ControlHint_TouchToMove");
					break;
				// In controller mode no text is shown: the text block is collapsed and only the
				// sprite remains, which may be empty.
				case GameSettings.ControlMode.Controller:
					if (isMouseConfigurable)
					{
						image.AtlasSprite = "Icon Joypad";
					}
					else
					{
						image.AtlasSprite = string.Empty;
					}
					textBlock.Visibility = UIElement.VisibilityType.Collapsed;
					break;
			}
		}

		// Update the UI Layout.
		this.UpdateUIRoot();
	}

	public override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnButtonCancel_Release(null);
		}
	}

	public override void End(int nextMode)
	{
		if (uiRoot == null)
			return;

		RemoveButtonMapping(uiButtonOkay, null, OnButtonOkay_Release);
		RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release);

		this.RemoveUIRoot(true);
	}

	private void OnButtonOkay_Release(UIControl control)
	{
		ReturnToGame();
	}

	private void OnButtonCancel_Release(UIControl control)
	{
		ReturnToGame();
	}

	private void ReturnToGame()
	{
		PlayerStats stats = MonoSingleton<GameController>.Instance.Stats;
		stats.shownControlsHintDialog = true;

		// The pause flag is cleared only when it is set, so an unpaused game is left as it is.
		if (MonoSingleton<GameController>.Instance.PauseState)
		{
			MonoSingleton<GameController>.Instance.PauseState = false;
		}

		Player player = MonoSingleton<GameController>.Instance.GetPlayer();
		// A player may be absent; in that case only the stats flag, the pause state and the mode
		// change.
		if (player != null)
		{
			player.SetImmunityTimer(2, true);
		}

		MenuController.SetDialogMode(prevMenuMode);
	}
}
