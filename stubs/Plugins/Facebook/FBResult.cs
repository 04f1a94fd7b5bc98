// Stand-in for the Facebook SDK's FBResult: the answer handed to a FacebookDelegate.
using UnityEngine;

public class FBResult
{
	private string text;
	private string error;

	public FBResult(string text, string error = null)
	{
		this.text = text;
		this.error = error;
	}

	public string Text
	{
		get { return text; }
	}

	// Null when the call succeeded.
	public string Error
	{
		get { return error; }
	}

	// No picture is ever downloaded.
	public Texture2D Texture
	{
		get { return null; }
	}
}
