/*
 * Loads the current language's text resource into a dictionary keyed by upper-cased ID and serves
 * lookups from it. Refresh must run first, since it creates the dictionary that ReadFile fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class TextManager
{
	public const string NEWLINE = "\r\n";
	
	private Dictionary<string, TextCoreItem>	textList;
	
	public TextManager()
	{
		
	}
	
	public void Refresh()
	{
		textList							= new Dictionary<string, TextCoreItem>();
		
		ReadFile();
		
		// update text
		Globals.UpdateAllLocalizedText();
	}
	
	public void ReadFile()
	{
		string[] 			lines 		= null;
		string				theLine		= string.Empty;
		TextAsset 			textAsset 	= (TextAsset)Resources.Load("text/" + Globals.GetLanguageString());
		
		// split into lines
		lines							= textAsset.text.Split( new string[] { NEWLINE } , StringSplitOptions.None);
		
		// Expects an ID line such as "[HELLO]" followed by body lines up to the next line starting
		// with "[" or the end; "[HELLO]", "Hi", "there" give HELLO = "Hi\r\nthere". A repeated ID
		// makes Dictionary.Add throw.
		for(int i = 0; i < (lines.GetUpperBound(0)); )
		{
			TextCoreItem			anItem		= new TextCoreItem();
			
			// get ID
			theLine						= lines[i];
			anItem.ID					= theLine.Substring(1, (theLine.Length - 2)).ToUpper();
			
			// get text
			i++;
			theLine						= lines[i];
			while(!theLine.StartsWith("["))
			{
				if(anItem.text != string.Empty)
				{
					anItem.text			+= NEWLINE;
					
				}
				anItem.text				+= theLine;
				
				i++;
				if( i > (lines.GetUpperBound(0)))
				{
					theLine = string.Empty;
					break;
				}
				theLine					= lines[i];
				
			}
			
			
			// clean up text
			while(anItem.text.EndsWith("\r") || anItem.text.EndsWith("\n"))
			{
				 anItem.text			= anItem.text.Remove(anItem.text.Length - 1);
			}
			
			
			
			textList.Add(anItem.ID, anItem);
		}
		
	}
	
	public string GetText(string ID, string requireLastCharacter = "")
	{
		TextCoreItem	anItem			= null;
		try
		{
			// Lookup ignores case because stored and requested IDs are both upper-cased; a missing
			// ID is logged and yields an empty string.
			anItem						= textList[ID.ToUpper()];
		}
		catch
		{
			Globals.Log("Missing Text ID: " + ID);
		}
		
		if(anItem != null)
		{
			string						theText;
			// Each { becomes ^c and each } is removed, so "a{b}c" gives "a^cbc"; a non-empty
			// requireLastCharacter is appended when absent, as "Done" with "." gives "Done.".
			theText						= anItem.text.Replace("{", "^c").Replace("}", string.Empty);
			
			if(requireLastCharacter != string.Empty && !theText.EndsWith(requireLastCharacter))
			{
				theText					+= requireLastCharacter;
			}
			
			return theText;
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// Edits stored entries in place, so later GetText calls see the change until Refresh reloads
	/// the file.
	/// </summary>
	public void ReplaceOnAll(string find, string replace)
	{
		foreach (KeyValuePair<string, TextCoreItem> entry in textList)
		{
			TextCoreItem 				anItem;
			anItem						= entry.Value;
			
			if(anItem != null)
			{
				anItem.text				= anItem.text.Replace(find, replace);
			}
		}
	}
}

public class TextCoreItem
{
	public	string				ID			= string.Empty;
	public	string				text		= string.Empty;
}
