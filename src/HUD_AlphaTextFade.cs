/*
 * Fades a renderer's _TintColor alpha down over time, while copying the colour channels from
 * LetterColor every frame.
 */
using ZALVATIA;
using UnityEngine;

public sealed class HUD_AlphaTextFade : MonoBehaviour {
	public	Color				LetterColor;
	public	float				AlphaDecay;
	public Color				LetterFade;
	
	// Use this for initialization
	void Start () {
		
	}
	
	void OnEnable()
	{
		Color fader = LetterColor;
		// The fade starts at 1.5 times the base alpha, so 0.4 becomes 0.6. Update then subtracts
		// AlphaDecay per second until it reaches 0.
		fader.a *= 1.5f;
		LetterFade = fader;
		
		renderer.material.SetColor("_TintColor",LetterFade);			
	}
	
	// Update is called once per frame
	void Update () {	
		LetterFade.r = LetterColor.r;
		LetterFade.g = LetterColor.g;
		LetterFade.b = LetterColor.b;
		LetterFade.a = Math.Max(0,LetterFade.a-AlphaDecay*Time.deltaTime);	
		renderer.material.SetColor("_TintColor",LetterFade);			
	}
	
	public void SetTextColor(Color textCol)
	{
		// Alpha is left untouched, so a fade already in progress carries on with the new colour.
		LetterColor.r = textCol.r;
		LetterColor.g = textCol.g;
		LetterColor.b = textCol.b;
	}
	
	public void SetTextAlpha(float a)
	{
		LetterFade.a = a;
	}
}
