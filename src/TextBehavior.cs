/*
 * Sets its text mesh to the localized string for TextID at start, and registers itself in
 * Globals.ListLocalizeText for later updates.
 */
using UnityEngine;

public class TextBehavior : MonoBehaviour
{
	public		string				TextID;
	private		tk2dTextMesh		textMesh;
	
	void Awake()
	{
		Globals.ListLocalizeText.Add(this);
		textMesh		= GetComponent<tk2dTextMesh>();
	}

	void Start()
	{
		SetLocalizedText();
	}

	public void SetLocalizedText()
	{
		string theText = Globals.TextManager.GetText(TextID);
		if(textMesh != null)
		{
			textMesh.text				= theText;
			textMesh.maxChars			= textMesh.text.Length;
			textMesh.Commit();
		}
	}
}
