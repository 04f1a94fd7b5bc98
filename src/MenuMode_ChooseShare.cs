/*
 * Runs a dialog that picks where a brag is sent. Each target button stores a BragTarget in the
 * bragTarget field of the MenuController instance and then switches to the BragDialog mode.
 * SetDialogMode receives only the mode, so the chosen target travels through that field and must
 * be stored before the switch. Cancel or Escape returns to prevMenuMode instead. Begin binds four
 * buttons by child name, and End unbinds them with the same handlers before removing the UI root.
 */
using UnityEngine;

public class MenuMode_ChooseShare : MenuLogicMode
{
	public UIButton uiButtonFB;
	public UIButton uiButtonTW;
	public UIButton uiButtonShare;
	public UIButton uiButtonCancel;

	public override void Begin(int prevMode)
	{
		base.Begin(prevMode);

		this.AddUIRoot(true);
		// If no UI root was added, the method stops before any mapping, and End returns early on
		// the same check.
		if (uiRoot == null)
			return;

		this.EnableUIRoot(true);

		AddButtonMapping(ref uiButtonFB, "Button1Facebook", null, OnButtonFB_Release);
		AddButtonMapping(ref uiButtonTW, "Button2Twitter", null, OnButtonTW_Release);
		AddButtonMapping(ref uiButtonShare, "Button3Share", null, OnButtonShare_Release);
		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonCancel_Release);

		bool support = false;
		if (uiButtonShare != null)
		{
			uiButtonShare.Visibility = support ? UIControl.VisibilityType.Visible : UIControl.VisibilityType.Collapsed;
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

		RemoveButtonMapping(uiButtonFB, null, OnButtonFB_Release);
		RemoveButtonMapping(uiButtonTW, null, OnButtonTW_Release);
		RemoveButtonMapping(uiButtonShare, null, OnButtonShare_Release);
		RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release);

		this.RemoveUIRoot(true);
	}

	private void OnButtonFB_Release(UIControl control)
	{
		// The field is set before the mode change, so the target is already in place when
		// BragDialog is entered.
		MonoSingleton<MenuController>.Instance.bragTarget = MenuController.BragTarget.Facebook;
		MenuController.SetDialogMode(MenuController.MenuMode.BragDialog);
	}

	private void OnButtonTW_Release(UIControl control)
	{
		MonoSingleton<MenuController>.Instance.bragTarget = MenuController.BragTarget.Twitter;
		MenuController.SetDialogMode(MenuController.MenuMode.BragDialog);
	}

	private void OnButtonShare_Release(UIControl control)
	{
		MonoSingleton<MenuController>.Instance.bragTarget = MenuController.BragTarget.Share;
		MenuController.SetDialogMode(MenuController.MenuMode.BragDialog);
	}

	private void OnButtonCancel_Release(UIControl control)
	{
		MenuController.SetDialogMode(prevMenuMode);
	}
}
