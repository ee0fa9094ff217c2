// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): not 2D Toolkit; only what the game's scripts call.
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
	Bounds bounds;

	internal tk2dSpriteDefinition(string name, Bounds bounds)
	{
		this.name = name;
		this.bounds = bounds;
	}

	public Bounds GetBounds() { return bounds; }
}

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	tk2dSpriteCollectionData collection;
	string spriteName;
	Color _color = Color.white;
	Vector3 _scale = Vector3.one;
	Mesh mesh;

	/// <summary>
	/// Setting color only stores it; 2D Toolkit also recolours the sprite's mesh.
	/// </summary>
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; Build(); } }

	// The definition is looked up in the collection's current instance, so a platform switch (inst) shows the new art.
	public tk2dSpriteDefinition CurrentSprite { get { return collection == null ? null : collection.inst.GetDefinition(spriteName); } }

	public bool SetSprite(string name) { return SetSprite(collection, name); }

	public bool SetSprite(tk2dSpriteCollectionData newCollection, string name)
	{
		if (newCollection == null || newCollection.inst.GetDefinition(name) == null)
		{
			Debug.LogError("SetSprite - Sprite not found in collection: " + name);
			return false;
		}
		collection = newCollection;
		spriteName = name;
		Build();
		return true;
	}

	protected void Awake()
	{
		mesh = null;
		Build();
	}

	protected virtual Bounds LocalBounds()
	{
		tk2dSpriteDefinition def = CurrentSprite;
		return def == null ? new Bounds() : def.GetBounds();
	}

	/// <summary>
	/// Only the bounds of an empty mesh are set, so nothing is drawn; 2D Toolkit builds the
	/// sprite's vertices, UVs and colours here.
	/// </summary>
	protected void Build()
	{
		Bounds b = LocalBounds();
		Vector3 size = Vector3.Scale(b.size, _scale);
		mesh = SetMeshBounds(gameObject, mesh, new Bounds(Vector3.Scale(b.center, _scale), new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z))));
	}

	internal static Bounds AnchoredBounds(Anchor anchor, float width, float height)
	{
		int column = (int)anchor % 3, row = (int)anchor / 3;
		return new Bounds(new Vector3((1 - column) * width / 2f, (1 - row) * height / 2f, 0f), new Vector3(width, height, 0f));
	}

	// Each object keeps a mesh of its own (a clone's copied reference is dropped in Awake); FixColliderBounds reads its bounds.
	internal static Mesh SetMeshBounds(GameObject go, Mesh own, Bounds bounds)
	{
		MeshFilter filter = go.GetComponent<MeshFilter>();
		if (filter == null) filter = go.AddComponent<MeshFilter>();
		if (own == null || filter.sharedMesh != own)
		{
			own = new Mesh();
			filter.sharedMesh = own;
		}
		own.bounds = bounds;
		return own;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	Vector2 _dimensions = new Vector2(50f, 50f);
	Anchor _anchor = Anchor.LowerLeft;

	public Vector2 dimensions { get { return _dimensions; } set { _dimensions = value; Build(); } }
	public Anchor anchor { get { return _anchor; } set { _anchor = value; Build(); } }

	protected override Bounds LocalBounds() { return AnchoredBounds(_anchor, _dimensions.x, _dimensions.y); }
}
