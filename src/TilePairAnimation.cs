/*
 * Pairs two matched tiles with the tween sequence playing on each.
 */
using UnityEngine;

public class TilePairAnimation
{
	public	TweenSequence			TweenTileA;
	public	TweenSequence			TweenTileB;
	public	Tile					TileA;
	public	Tile					TileB;
}
