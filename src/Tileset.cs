/*
 * Per-tileset values read by Tile: the sprite-name prefix, grid and layer offsets for placement,
 * collider size and center, and the sprite collection.
 */
using UnityEngine;

public class Tileset
{
	public	string						ID;
	public	float						TileWidth;
	public	float						TileHeight;
	public	float						TileLayerWidth;
	public	float						TileLayerHeight;
	public	int							NumTiles;
	public	float						UndoScale;
	public	float						MatchOffset;
	public	Vector3						ColliderSize;
	public	Vector3						ColliderCenter;
	public	float						UndoListHeight;
	public	tk2dSpriteCollectionData	SpriteCollectionData;
}
