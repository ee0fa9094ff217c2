// Stand-in for 2D Toolkit's sprite collection (tk2dSpriteCollectionData): not 2D Toolkit; a blank placeholder collection read from text.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour, IResourceText
{
	public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];
	public Material[] materials = new Material[0];
	// Kept per collection name, as Unity keeps it on the one asset: every copy of a collection (e.g. each Resources.Load) sees it.
	static readonly Dictionary<string, tk2dSpriteCollectionData> platformInsts = new Dictionary<string, tk2dSpriteCollectionData>();

	// The instance for the current platform: the one set here (a downloaded HD collection), else this one.
	public tk2dSpriteCollectionData inst
	{
		get
		{
			tk2dSpriteCollectionData c;
			return platformInsts.TryGetValue(name, out c) && c != null ? c : this;
		}
		set { platformInsts[name] = value; }
	}

	internal tk2dSpriteDefinition GetDefinition(string name)
	{
		foreach (tk2dSpriteDefinition def in spriteDefinitions)
			if (def.name == name) return def;
		return null;
	}

	// Lines "<spriteName> <widthPixels> <heightPixels>"; the type line and blank lines are skipped.
	public void LoadResourceText(string text)
	{
		List<tk2dSpriteDefinition> defs = new List<tk2dSpriteDefinition>();
		foreach (string line in text.Split('\n'))
		{
			string[] parts = line.Trim().Split(' ');
			if (parts.Length != 3) continue;
			defs.Add(new tk2dSpriteDefinition(parts[0], tk2dBaseSprite.AnchoredBounds(tk2dBaseSprite.Anchor.MiddleCenter, int.Parse(parts[1]), int.Parse(parts[2]))));
		}
		SetDefinitions(defs.ToArray());
	}

	internal void SetDefinitions(tk2dSpriteDefinition[] defs)
	{
		spriteDefinitions = defs;
		materials = new Material[] { new Material(Shader.Find("tk2d/BlendVertexColor")) { name = name } };
	}
}
