using System;
using UnityEngine;

/// <summary>
/// Extending tk2dUITextInput to only allow Uppercase Chacacters
/// </summary>
public class Keytk2dUITextInput : tk2dUITextInput
{
	public override string Text 
	{  
		get { return text; }
		set
		{
			if (text != value)
			{
				text = value;
				
				text = text.Replace(" ", string.Empty);		// remove all spaces
				text = text.ToUpper();
				
				// The length limit applies after spaces are removed, so it counts only kept
				// characters.
				if (text.Length > maxCharacterLength)
				{
					text = text.Substring(0, maxCharacterLength);
				}
				
				FormatTextForDisplay(text);
				if (isSelected)
					SetCursorPosition();
			}
		}
	}
}
