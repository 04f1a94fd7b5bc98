/*
 * Mirrors one string onto every child TextMesh found at Awake. Assigning textString directly is
 * applied on the next Update, since it then differs from textOnMeshes; SetText applies at once.
 * Meshes added after Awake are not updated.
 */
using System.Collections.Generic;
using UnityEngine;

public class HUD_TextBase : MonoBehaviour
{
    List<TextMesh> textMeshes = new List<TextMesh>();

	// Use this for initialization
    private void Awake()
    {
        TextMesh[] meshes = gameObject.GetComponentsInChildren<TextMesh>();
        foreach (TextMesh m in meshes)
        {
            m.text = textString;
            this.textMeshes.Add( m );
        }
    }

    private void Start()
    {
    }

    public string textString = "UNSET";
    private string textOnMeshes = "UNSET";	
	// Update is called once per frame
	private void Update ()
    {
        if( textOnMeshes != textString )
        {
            SetText( textString );
        }
    }

    public void SetText( string newText )
    {
        textString = newText;
        textOnMeshes = newText;

        foreach (TextMesh m in textMeshes)
        {
            m.text = textString;
        }
    }
}
