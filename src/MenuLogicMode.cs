/*
 * Gets the current menu's or dialog's UI root object from MenuController, then shows, refreshes
 * and hides it, and links named child buttons to caller handlers plus its own press feedback.
 * AddUIRoot has to run first, because EnableUIRoot, UpdateUIRoot, RemoveUIRoot and the uiRoot
 * overload of AddButtonMapping all return early while uiRoot is null. A press scales a button to
 * 1.1 and a release scales it back to 1.0, keeping each axis's sign. The sprite-state helpers add
 * or remove a pressed suffix on atlas sprite names.
 */
using UnityEngine;

public class MenuLogicMode : LogicMode
{
    /// <summary>
    /// Set only by AddUIRoot. It stays null when the controller returns no object for the mode, and
    /// then the other UI methods do nothing.
    /// </summary>
    public GameObject uiRoot;
    public MenuController.MenuMode prevMenuMode;

    public override void Begin(int prevMode)
    {
        base.Begin(prevMode);
        // The debug mode is never stored as the previous menu, so prevMenuMode keeps the last menu
        // entered from any other mode.
        if (prevMode != (int)MenuController.MenuMode.Debug)
            prevMenuMode = (MenuController.MenuMode)prevMode;
    }

    public void AddUIRoot(bool dialog = false)
    {
        if (!dialog)
            uiRoot = MonoSingleton<MenuController>.Instance.GetMenuGameObject(MenuController.GetMode());
        else
            uiRoot = MonoSingleton<MenuController>.Instance.GetMenuGameObject(MenuController.GetDialogMode());

        if (uiRoot == null)
            return;

        // Dialog roots are made modal here. RemoveUIRoot clears the flag only when it is also
        // called with dialog true.
        if (dialog)
        {
            UIRoot uiRootComponent = uiRoot.GetComponent<UIRoot>();
            if (uiRootComponent != null)
            {
                uiRootComponent.Modal = true;
            }
        }
    }

    public void EnableUIRoot(bool enable = true)
    {
        if (uiRoot == null)
            return;
        
        // Returning when the state already matches skips both setting UpdateOnEnable again and a
        // redundant SetActive call.
        if (uiRoot.activeSelf == enable)
            return;

        if (enable)
        {
            UIRoot uiRootComponent = uiRoot.GetComponent<UIRoot>();
            if (uiRootComponent != null)
            {
                // The flag is set before SetActive, so it is already in place when the object is
                // activated.
                uiRootComponent.UpdateOnEnable = true;
            }
        }

        uiRoot.SetActive(enable);
    }

    public void UpdateUIRoot()
    {
        if (uiRoot == null)
            return;

        UIRoot uiRootComponent = uiRoot.GetComponent<UIRoot>();
        if (uiRootComponent != null)
        {
            uiRootComponent.InvalidateRecursive();
            uiRootComponent.ForceUpdate();
        }
    }

    public void RemoveUIRoot(bool dialog = false)
    {
        if (uiRoot == null)
            return;

        if (dialog)
        {
            UIRoot uiRootComponent = uiRoot.GetComponent<UIRoot>();
            if (uiRootComponent != null)
            {
                uiRootComponent.Modal = false;
            }
        }
        // This only deactivates the object and keeps the reference, so a later EnableUIRoot can
        // show the same root again.
        uiRoot.SetActive(false);
    }

    public void AddButtonMapping(ref UIButton uiButton, string buttonName, System.Action<UIControl> onClickHandler, System.Action<UIControl> onReleaseHandler, bool hasSound = true)
    {
        if (uiRoot == null)
            return;

        // The caller's reference is overwritten with the lookup result. If the lookup yields null,
        // no handlers are attached.
        uiButton = Helper.FindInChildren<UIButton>(uiRoot, buttonName);
        AddButtonMappingInternal(ref uiButton, buttonName, onClickHandler, onReleaseHandler, hasSound);
    }

    public void AddButtonMapping(GameObject parentObj, ref UIButton uiButton, string buttonName, System.Action<UIControl> onClickHandler, System.Action<UIControl> onReleaseHandler, bool hasSound = true)
    {
        if (parentObj == null)
            return;

        uiButton = Helper.FindInChildren<UIButton>(parentObj, buttonName);
        AddButtonMappingInternal(ref uiButton, buttonName, onClickHandler, onReleaseHandler, hasSound);
    }

    void AddButtonMappingInternal(ref UIButton uiButton, string buttonName, System.Action<UIControl> onClickHandler, System.Action<UIControl> onReleaseHandler, bool hasSound)
    {
        if (uiButton == null)
            return;

        // Caller handlers are subscribed before the built-in ones, so they run first on click and
        // release.
        if (onClickHandler != null)
        {
            uiButton.onClickEvent += onClickHandler;
        }
        
        if (onReleaseHandler != null)
        {
            uiButton.onReleaseEvent += onReleaseHandler;
        }
        
        // Only one of the two scaling handlers is attached. RemoveButtonMapping needs the same
        // hasSound value, or it detaches the wrong handler and the attached one stays.
        if (hasSound)
            uiButton.onClickEvent += OnButton_Click;
        else
            uiButton.onClickEvent += OnButton_ClickNoSound;

        uiButton.onReleaseEvent += OnButton_Release;
    }

    public void RemoveButtonMapping(UIButton uiButton, System.Action<UIControl> onClickHandler, System.Action<UIControl> onReleaseHandler, bool hasSound = true)
    {
        if (uiButton == null)
            return;

        if(hasSound)
            uiButton.onClickEvent -= OnButton_Click;
        else
            uiButton.onClickEvent -= OnButton_ClickNoSound;
        
        uiButton.onReleaseEvent -= OnButton_Release;

        if (onClickHandler != null)
        {
            uiButton.onClickEvent -= onClickHandler;
        }

        if (onReleaseHandler != null)
        {
            uiButton.onReleaseEvent -= onReleaseHandler;
        }
        
    }

    void OnButton_Click(UIControl control)
    {
        OnButton_ClickNoSound(control);
        // The sound is posted after the scaling, and only for mappings made with hasSound true.
        Fabric.EventManager.Instance.PostEvent("Sfx_ButtonPress");
    }

    void OnButton_ClickNoSound(UIControl control)
    {
        // Each axis keeps its sign, so a mirrored control stays mirrored: (-1, 1) becomes (-1.1,
        // 1.1). A zero axis counts as negative and becomes -1.1.
        float xVal = control.Scale.x > 0.0f ? 1.0f : -1.0f;
        float yVal = control.Scale.y > 0.0f ? 1.0f : -1.0f;
        control.Scale = new Vector2(1.10f * xVal, 1.10f * yVal);
    }

    void OnButton_Release(UIControl control)
    {
        float xVal = control.Scale.x > 0.0f ? 1.0f : -1.0f;
        float yVal = control.Scale.y > 0.0f ? 1.0f : -1.0f;
        // Scale returns to magnitude 1, for example (-1.1, 1.1) to (-1, 1). Any earlier non-unit
        // scale is not restored.
        control.Scale = new Vector2(1.0f * xVal, 1.0f * yVal);
    }

    public void UpdateButtonImageSpriteState(UIButton uiButton, bool showAsPressed)
    {
        // Image sprites use " Down" with a capital D, while borders use " down". The EndsWith
        // checks are case-sensitive, so the two must not be swapped.
        string pressedSuffix = " Down";
        if (uiButton == null)
            return;

        UIImage uiImage = uiButton.GetComponentInChildren<UIImage>();
        if (uiImage == null)
            return;

        if (showAsPressed)
        {
            // The suffix is added only once: "Play" becomes "Play Down", and a repeated call
            // leaves it unchanged.
            if (!uiImage.AtlasSprite.EndsWith(pressedSuffix))
            {
                uiImage.AtlasSprite = string.Format("{0}{1}", uiImage.AtlasSprite, pressedSuffix);
            }
        }
        else
        {
            if (uiImage.AtlasSprite.EndsWith(pressedSuffix))
            {
                // Removes exactly the trailing suffix: "Play Down" becomes "Play".
                uiImage.AtlasSprite = uiImage.AtlasSprite.Remove(uiImage.AtlasSprite.Length - pressedSuffix.Length, pressedSuffix.Length);
            }
        }
    }

    public void UpdateButtonBorderSpriteState(UIBorder uiBorder, bool showAsPressed)
    {
        string pressedSuffix = " down";
        if (uiBorder == null)
            return;

        if (showAsPressed)
        {
            if (!uiBorder.AtlasSprite.EndsWith(pressedSuffix))
            {
                uiBorder.AtlasSprite = string.Format("{0}{1}", uiBorder.AtlasSprite, pressedSuffix);
                // The material changes only when the sprite name actually changes, which keeps the
                // two in step across repeated calls.
                uiBorder.SetMaterialPressed(true);
            }
        }
        else
        {
            if (uiBorder.AtlasSprite.EndsWith(pressedSuffix))
            {
                uiBorder.AtlasSprite = uiBorder.AtlasSprite.Remove(uiBorder.AtlasSprite.Length - pressedSuffix.Length, pressedSuffix.Length);
                uiBorder.SetMaterialPressed(false);
            }
        }
    }
}
