/*
 * Shows a message with up to two buttons plus a cancel button, set up by the caller through the
 * public fields before Begin runs. Begin wires the cancel button and three layout buttons to
 * release handlers, applies text, font scale and border alpha, and picks a one-button or
 * two-button layout. Each handler stores result and then calls the matching delegate. The dialog
 * returns to prevMenuMode when the delegate is null or returns true, so a delegate returning false
 * keeps it open. End removes the same mappings and the UI root.
 */
using UnityEngine;

public class MenuMode_GeneralDialog : MenuLogicMode
{
    // Controls
    public UIButton uiButtonCancel;
    public UIButton uiButton11;
    public UIButton uiButton21;
    public UIButton uiButton22;

    // Data
    public string dialogText = string.Empty;

    public string button1Text = string.Empty;
    public string button1Icon = string.Empty;
    public MenuController.DialogButtonPressedDelegate button1PressedDelegate = null;

    public string button2Text = string.Empty;
    public string button2Icon = string.Empty;
    public MenuController.DialogButtonPressedDelegate button2PressedDelegate = null;

    public MenuController.DialogButtonPressedDelegate cancelDelegate = null;

    public float fontScale = 1.0f;
    public float borderAlpha = 1.0f;
    /// <summary>
    /// Escape also gives 0, since Update routes it through the cancel handler.
    /// </summary>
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

        // Button11 and Button21 both map to OnButton1_Release, so button 1 gives result 1 in
        // either layout.
        AddButtonMapping(ref uiButtonCancel, "ButtonCancel", null, OnButtonCancel_Release, true);
        AddButtonMapping(ref uiButton11, "Button11", null, OnButton1_Release, true);
        AddButtonMapping(ref uiButton21, "Button21", null, OnButton1_Release, true);
        AddButtonMapping(ref uiButton22, "Button22", null, OnButton2_Release, true);

		UITextBlock textBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "TextBlock");
		if (textBlock != null)
		{
			textBlock.FontScale = fontScale;
			textBlock.Text = dialogText;
		}
        UIBorder uiBorder = Helper.FindInChildren<UIBorder>(uiRoot, "BorderForeground");
        if (uiBorder != null)
        {
            Color borderColour = uiBorder.Colour;
            // Only alpha is replaced; the border keeps its colour channels.
            borderColour.a = borderAlpha;
            uiBorder.Colour = borderColour;
        }

        // A button counts as visible unless both its text and icon are null. The empty-string
        // defaults count as visible, so leaving both buttons untouched gives the two-button
        // layout.
        bool button1Visible = (button1Text != null || button1Icon != null);
        bool button2Visible = (button2Text != null || button2Icon != null);

        // With two buttons, Button21 and Button22 hold them and Button11 is collapsed. With one or
        // none, Button11 shows button 1 and the other two are collapsed.
        if (button1Visible && button2Visible)
        {
            SetupButtonAppearance(uiButton11, null, null);
            SetupButtonAppearance(uiButton21, button1Text, button1Icon);
            SetupButtonAppearance(uiButton22, button2Text, button2Icon);
        }
        else
        {
            SetupButtonAppearance(uiButton11, button1Text, button1Icon);
            SetupButtonAppearance(uiButton21, null, null);
            SetupButtonAppearance(uiButton22, null, null);
        }
		
		UpdateUIRoot();
	}

    /// <summary>
    /// A null text or icon leaves that child unchanged. The button collapses only when both are
    /// null, which is how unused layout slots are hidden.
    /// </summary>
    public void SetupButtonAppearance(UIButton button, string buttonText, string buttonIcon)
    {
        if (button != null)
        {
            UITextBlock textBlock = Helper.FindInChildren<UITextBlock>(button, "Text");
            UIImage image = Helper.FindInChildren<UIImage>(button, "Image");

            if (textBlock != null && buttonText != null)
            {
                textBlock.Text = buttonText;
            }
            if (image != null && buttonIcon != null)
            {
                image.AtlasSprite = buttonIcon;
            }

            bool visible = (buttonText != null || buttonIcon != null);
            if (visible)
            {
                button.Visibility = UIElement.VisibilityType.Visible;
            }
            else
            {
                button.Visibility = UIElement.VisibilityType.Collapsed;
            }
        }
    }

	public override void Update()
    {
        // Escape acts exactly like the cancel button, including the cancelDelegate returning false
        // to keep the dialog open.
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

        // Mappings are removed with the same handlers they were added with. End skips this when
        // Begin found no UI root.
        RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release, true);
        RemoveButtonMapping(uiButton11, null, OnButton1_Release, true);
        RemoveButtonMapping(uiButton21, null, OnButton1_Release, true);
        RemoveButtonMapping(uiButton22, null, OnButton2_Release, true);
		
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
}
