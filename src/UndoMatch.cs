/*
 * Holds one matched tile pair with its match time and list-item transform.
 */
using UnityEngine;


public class UndoMatch
{
	public float TimeMatched;

	public Tile TileA;

	public Tile TileB;

	public Transform TransformUndoListItem;

	public bool IsFlying;
}
