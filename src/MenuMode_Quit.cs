/*
 * Shows a quit confirmation that freezes the game while it is open: Begin saves Time.timeScale and
 * AudioListener.volume and sets both to 0. Yes quits the application; No restores both values on
 * press, then returns to the previous menu mode on release.
 */
using UnityEngine;

public class MenuMode_Quit : MenuLogicMode
{
	public UIButton		uiButtonQuitYes						= null;
	public UIButton		uiButtonQuitNo						= null;

	public float		oldTimeScale						= 0.0f;
	public float		oldVolume							= 0.0f;

	public override void Begin(int prevMode)
	{
		base.Begin(prevMode);

		AddUIRoot(false);

		if(uiRoot == null) return;

		EnableUIRoot(true);

		AddButtonMapping(ref uiButtonQuitYes,				"2ButtonQuitYes",					null,		OnButtonQuitYes_Release, true);
		AddButtonMapping(ref uiButtonQuitNo,				"3ButtonQuitNo",					OnButtonQuitNo_Click,		OnButtonQuitNo_Release, true);

		// Saved before zeroing so No can put them back; End does not restore them.
		oldTimeScale	= Time.timeScale;
		oldVolume		= AudioListener.volume;

		Time.timeScale		= 0.0f;
		AudioListener.volume= 0.0f;

		UpdateUIRoot();
	}

	public override void Update()
	{
	}

	public override void End(int nextMode)
	{
		if(uiRoot == null) return;

		RemoveButtonMapping(uiButtonQuitYes,				null,	OnButtonQuitYes_Release, true);
		RemoveButtonMapping(uiButtonQuitNo,					null,	OnButtonQuitNo_Release, true);

		RemoveUIRoot(false);
	}

	void OnButtonQuitYes_Release(UIControl control)
	{
		Application.Quit();
	}

	void OnButtonQuitNo_Click(UIControl control)
	{
		Time.timeScale	= oldTimeScale;
		AudioListener.volume= oldVolume;
	}

	void OnButtonQuitNo_Release(UIControl control)
	{
		MenuController.SetMode(prevMenuMode);
	}
}
