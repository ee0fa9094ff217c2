// Stand-in for 2D Toolkit's tk2dSpriteFromTexture and tk2dSpriteCollectionSize: not 2D Toolkit; only what the game's scripts call.
using UnityEngine;

[System.Serializable]
public class tk2dSpriteCollectionSize
{
	// World units per texel = 2 * orthoSize / height (the defaults give one unit per texel, as the tk2dCamera does).
	public float orthoSize = 0.5f;
	public float height = 1f;
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
	public tk2dSpriteCollectionSize spriteCollectionSize = new tk2dSpriteCollectionSize();
	public tk2dBaseSprite.Anchor anchor = tk2dBaseSprite.Anchor.MiddleCenter;
	tk2dSpriteCollectionData collection;

	// Builds a one-sprite collection of the texture's size and shows it on this object's sprite.
	public void Create(tk2dSpriteCollectionSize size, Texture texture, tk2dBaseSprite.Anchor anchor)
	{
		spriteCollectionSize = size;
		this.anchor = anchor;
		if (collection != null) Destroy(collection.gameObject);
		float unitsPerTexel = 2f * size.orthoSize / size.height;
		collection = new GameObject("SpriteFromTexture " + texture.name).AddComponent<tk2dSpriteCollectionData>();
		collection.SetDefinitions(new tk2dSpriteDefinition[] { new tk2dSpriteDefinition(texture.name, tk2dBaseSprite.AnchoredBounds(anchor, texture.width * unitsPerTexel, texture.height * unitsPerTexel)) });
		tk2dBaseSprite sprite = GetComponent<tk2dBaseSprite>();
		if (sprite == null) sprite = gameObject.AddComponent<tk2dSprite>();
		sprite.SetSprite(collection, texture.name);
	}

	protected void Awake()
	{
		collection = null;
	}

	protected void OnDestroy()
	{
		if (collection != null) Destroy(collection.gameObject);
	}
}
