using UnityEngine;

/// <summary>
/// Base class all hud elements need to apply to.
/// </summary>
public class HUD_ElementBase : MonoBehaviour
{
    /// <summary>
    /// Holds the state last asked for, which can differ from whether the object is active.
    /// </summary>
    public bool isShowing;

    public float delayCount;
    public bool afterDelayShow = true;   //what visible state should the delay end up in? Showing or hiding? (by default Showing)

    protected virtual void Start()
    {
        // Registers elements placed straight in the scene; for ones built by the manager, the name
        // check makes this a no-op.
        HUDManager.AddHUDElement(gameObject);
    }

    public virtual void Show(bool bShow = true)
    {
        isShowing = bShow;
    }

    public virtual void Show(bool bShow, float fDelay)  //all hud elements will have this showORhide with a delay
    {
    }

    public virtual void Hide()
    {
        Show(false);
    }

    public virtual bool Activate(bool bActivate)
    {
        gameObject.SetActive(bActivate);

        // Always true here; overrides can return false to keep the element hidden in Show.
        return true;
    }
}
