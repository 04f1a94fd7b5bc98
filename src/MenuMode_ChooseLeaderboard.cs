/*
 * Runs a small dialog that offers two leaderboard choices and a cancel. Begin adds and shows the
 * UI root, binds three buttons by child name and sets a different sprite on the second button's
 * image. End unbinds the same handlers and removes the root. Every choice, Escape included, ends
 * by calling SetDialogMode with prevMenuMode.
 */
using UnityEngine;

public class MenuMode_ChooseLeaderboard : MenuLogicMode
{
	public UIButton uiButtonFB;
	public UIButton uiButtonGC;
	public UIButton uiButtonCancel;

	public override void Begin(int prevMode)
	{
		base.Begin(prevMode);

		this.AddUIRoot(true);
		// Without a UI root no buttons are bound, and End makes the same check, so nothing is
		// unbound either.
		if (uiRoot == null)
			return;

		this.EnableUIRoot(true);

		AddButtonMapping(ref uiButtonFB, "Button1", null, OnButtonFB_Release);
		AddButtonMapping(ref uiButtonGC, "Button2", null, OnButtonGC_Release);
		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonCancel_Release);

		if (uiButtonGC != null)
		{
			UIImage image = Helper.FindInChildren<UIImage>(uiButtonGC, "Image");
			if (image != null)
			{
				image.AtlasSprite = "Button Google Play Services";
			}
		}

		// Update the UI Layout.
		this.UpdateUIRoot();
	}

	public override void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape takes the cancel path and passes null, since no control was pressed.
			OnButtonCancel_Release(null);
		}
	}

	public override void End(int nextMode)
	{
		if (uiRoot == null)
			return;

		RemoveButtonMapping(uiButtonFB, null, OnButtonFB_Release);
		RemoveButtonMapping(uiButtonGC, null, OnButtonGC_Release);
		RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release);

		this.RemoveUIRoot(true);
	}

	private void OnButtonFB_Release(UIControl control)
	{
		MenuController.SetMode(MenuController.MenuMode.Leaderboard);
		MenuController.SetDialogMode(prevMenuMode);
	}

	private void OnButtonGC_Release(UIControl control)
	{
		MonoSingleton<MenuController>.Instance.SocialLeaderboardShow();
		MenuController.SetDialogMode(prevMenuMode);
	}

	private void OnButtonCancel_Release(UIControl control)
	{
		MenuController.SetDialogMode(prevMenuMode);
	}
}
