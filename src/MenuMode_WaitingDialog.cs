/*
 * Shows a message with a cancel button and an optional countdown. Update routes Escape to the
 * cancel handler. While timeout is positive, Update counts it down by frame time and calls
 * timeoutDelegate once it goes below zero.
 */
using UnityEngine;

public class MenuMode_WaitingDialog : MenuLogicMode
{
    // Controls
    public UIButton uiButtonCancel;

    // Data
    public string dialogText = string.Empty;
    public MenuController.DialogButtonPressedDelegate timeoutDelegate = null;
    public MenuController.DialogButtonPressedDelegate cancelDelegate = null;
    public float timeout = 0.0f;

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

		UITextBlock textBlock = Helper.FindInChildren<UITextBlock>(uiRoot, "TextBlock");
		if (textBlock != null)
		{
			textBlock.Text = dialogText;
		}
		
		UpdateUIRoot();
	}

	public override void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnButtonCancel_Release(null);
            return;
        }

        if (timeout > 0.0f)
        {
            timeout -= Time.deltaTime;
            // Once below zero the countdown stops, so timeoutDelegate is called at most once; a
            // false return or a null delegate leaves the dialog open.
            if (timeout < 0.0f)
            {
                if (timeoutDelegate != null)
                {
                    if (timeoutDelegate())
                    {
                        MenuController.SetDialogMode(prevMenuMode);
                    }
                }
            }
        }
    }
	
	public override void End(int nextMode)
    {
        if (uiRoot == null)
        {
            return;
        }

        RemoveButtonMapping(uiButtonCancel, null, OnButtonCancel_Release, true);

		RemoveUIRoot(true);
	}

    private void OnButtonCancel_Release(UIControl control)
    {
        // Without a cancelDelegate, neither the button nor Escape closes the dialog; a true return
        // is needed.
        if (cancelDelegate != null)
        {
            if (cancelDelegate())
            {
                MenuController.SetDialogMode(prevMenuMode);
            }
        }
    }
}
