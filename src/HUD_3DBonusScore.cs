/*
 * Pooled object that, each time it is taken from the pool, writes the current score into every
 * UITextBlockCustom beneath it.
 */
using UnityEngine;

public sealed class HUD_3DBonusScore : GamePoolObject {

    public string textString;

    private UITextBlockCustom[] textList;

	void Awake()
	{
		// Passing true includes inactive children, so text blocks that are hidden at Awake are
		// still updated.
		textList = gameObject.GetComponentsInChildren<UITextBlockCustom>(true);
	}
	
    public override void PoolActivate()
    {
		textString = string.Format("{0}",MonoSingleton<GameController>.Instance.Stats.score);
		
		foreach(UITextBlockCustom curText in textList)
		{
			curText.Text = textString;
			
			curText.Refresh();
		}
    }
}
