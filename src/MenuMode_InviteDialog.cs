/*
 * Shows an invite message with a cancel button and three fixed choice buttons, each active only
 * when its delegate is set before Begin. Begin maps a button's release handler only for a non-null
 * delegate and gives each button an active or inactive icon. End removes the same mappings by
 * checking the delegates again. A handler stores result and returns to prevMenuMode when its
 * delegate is null or returns true.
 */
using UnityEngine;

public class MenuMode_InviteDialog : MenuLogicMode
{
    // Controls
    public UIButton uiButtonCancel;
    public UIButton uiButton1;
    public UIButton uiButton2;
    public UIButton uiButton3;

    // Data
    public string dialogText = string.Empty;
	
    public MenuController.DialogButtonPressedDelegate button1PressedDelegate = null;
    public MenuController.DialogButtonPressedDelegate button2PressedDelegate = null;
    public MenuController.DialogButtonPressedDelegate button3PressedDelegate = null;

    public MenuController.DialogButtonPressedDelegate cancelDelegate = null;

    public float fontScale = 1.0f;
    public int result = 0; // 0=cancel, 1..n=button

	
	public override void Begin(int prevMode)
    {
        base.Begin(prevMode);

        AddUIRoot(true);
        if (uiRoot == null)
        {
            return;
        }

        EnableUIRoot(true);

		AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonCancel_Release, true);
		// A button with no delegate gets no handler, so pressing it does nothing. The delegates
		// must keep their null state until End, which uses the same tests to undo these mappings.
		if (button1PressedDelegate != null)
		{
		    AddButtonMapping(ref uiButton1, "Button1", null, OnButton1_Release, true);
		}
		if (button2PressedDelegate != null)
		{
		    AddButtonMapping(ref uiButton2, "Button2", null, OnButton2_Release, true);
		}
		if (button3PressedDelegate != null)
		{
		    AddButtonMapping(ref uiButton3, "Button3", null, OnButton3_Release, true);
		}

        // Buttons are looked up here by name rather than through the fields, so a button that got
        // no mapping still receives its inactive icon.
        SetupButtonAppearance("Button1", (button1PressedDelegate != null)? "SocialIcons_Facebook":"SocialIcons_Facebook Inactive");
        SetupButtonAppearance("Button2", (button2PressedDelegate != null)? "Button Email":"Button Email Inactive");
        SetupButtonAppearance("Button3", (button3PressedDelegate != null)? "Button SMS":"Button SMS Inactive");

		UITextBlock textBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "TextBlock");
		if (textBlock != null)
		{
			textBlock.FontScale = fontScale;
			textBlock.Text = dialogText;
		}

        UpdateUIRoot();
	}

    /// <summary>
    /// The icon is assigned even when null, and visibility is left as it is, so all three buttons
    /// stay on screen whether active or not.
    /// </summary>
    public void SetupButtonAppearance(string buttonName, string buttonIcon)
    {
        UIButton button = Helper.FindInChildren<UIButton>(uiRoot, buttonName);
        if (button != null)
        {
            UIImage image = Helper.FindInChildren<UIImage>(button, "Image");
            if (image != null)
            {
                image.AtlasSprite = buttonIcon;
            }
        }
    }

	public override void Update()
    {
        // Escape goes through the cancel handler, so a cancelDelegate returning false keeps the
        // dialog open here too.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnButtonCancel_Release(null);
            return;
        }
    }
	
	public override void End(int nextMode)
    {
        if (uiRoot == null)
        {
            return;
        }

        RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release, true);
        if (button1PressedDelegate != null)
        {
            RemoveButtonMapping(uiButton1, null, OnButton1_Release, true);
        }
        if (button2PressedDelegate != null)
        {
            RemoveButtonMapping(uiButton2, null, OnButton2_Release, true);
        }
        if (button3PressedDelegate != null)
        {
            RemoveButtonMapping(uiButton3, null, OnButton3_Release, true);
        }

		RemoveUIRoot(true);
	}

    private void OnButtonCancel_Release(UIControl control)
    {
        result = 0;
        if (cancelDelegate != null)
        {
            if (cancelDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
        else
        {
            MenuController.SetDialogMode(prevMenuMode);
        }
    }

    private void OnButton1_Release(UIControl control)
    {
        result = 1;
        if (button1PressedDelegate != null)
        {
            if (button1PressedDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
        else
        {
            MenuController.SetDialogMode(prevMenuMode);
        }
    }

    private void OnButton2_Release(UIControl control)
    {
        result = 2;
        if (button2PressedDelegate != null)
        {
            if (button2PressedDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
        else
        {
            MenuController.SetDialogMode(prevMenuMode);
        }
    }

    /// <summary>
    /// Result 3 marks the third button. As with the others, a false return from the delegate keeps
    /// the dialog open.
    /// </summary>
    private void OnButton3_Release(UIControl control)
    {
        result = 3;
        if (button3PressedDelegate != null)
        {
            if (button3PressedDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
        else
        {
            MenuController.SetDialogMode(prevMenuMode);
        }
    }
}
