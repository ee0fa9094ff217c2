/*
 * A board tile that keeps its current and original grid slot, tile type and state, plus the tiles
 * it locks and is locked by. Setup records the slot and places the tile at a position computed
 * from the current tileset's dimensions; SetupSprite takes its sprite and collider from that
 * tileset. SetState applies the color for each state, and the shake and hint animations share one
 * wiggle built by CreateShake.
 */
using UnityEngine;
using System.Collections.Generic;


public class Tile : NorvitiaMonoBehaviour
{
	public		tk2dSprite						SpriteTile;
	public		int								Layer					= -1;
	public		int								Row						= -1;
	public		int								Column					= -1;
	public		int								OriginalLayer			= -1;
	public		int								OriginalRow				= -1;
	public		int								OriginalColumn			= -1;
	public		int								TileType				= -1;
	public		int								OriginalTileType		= -1;
	public		List<Tile>						ListTilesLocked			= new List<Tile>();
	public		List<Tile>						ListBeingLockedBy		= new List<Tile>();
	public		Vector3							OriginalPosition		= Vector3.zero;
	public		BoxCollider						TheBoxCollider;

	public		TILE_STATE						State					= TILE_STATE.NONE;
	public		UndoMatch						UndoMatch				= null;
	public		TilePairAnimation				MatchAnimation			= null;
	public		TweenSequence					TweenShake				= null;
	public		TweenSequence					TweenHint				= null;
	
	public static Color ColorNormal				= new Color(1.0f, 1.0f, 1.0f, 1.0f);
	public static Color ColorDarken				= new Color(0.5f, 0.5f, 0.5f, 1.0f);
	public static Color ColorSelected			= new Color(0.0f, 1.0f, 0.0f, 1.0f);

	public bool IsMatchable()
	{
		// Only open or selected tiles can take part in a match.
		return (State == TILE_STATE.OPEN || State == TILE_STATE.SELECTED);
	}
	
	/// <summary>
	/// Leaves the Original fields alone, so the tile's starting slot survives a reset.
	/// </summary>
	public void Reset()
	{
		Layer							= -1;
		Row								= -1;
		Column							= -1;
		TileType						= -1;
		OriginalPosition				= Vector3.zero;
		State							= TILE_STATE.NONE;
	}


	/// <summary>
	/// Clears only type and state, keeping the grid slot and position for a reshuffle.
	/// </summary>
	public void ResetForShuffle()
	{
		TileType						= -1;
		State							= TILE_STATE.NONE;
	}

	public void Setup(int theLayer, int theRow, int theColumn)
	{
		Layer							= theLayer;
		Row								= theRow;
		Column							= theColumn;
		OriginalLayer					= Layer;
		OriginalRow						= Row;
		OriginalColumn					= Column;

		CalculateOriginalPosition();

		trans.localPosition				= OriginalPosition;
		trans.localScale				= Vector3.one;
	}

	public void CalculateOriginalPosition()
	{
		// With widths 40 and 4 and heights 50 and 5, layer 1, row 2, column 3 gives x = 120 + 4 =
		// 124 and y = -(100 - 5) = -95. z drops 0.1 per layer and shifts 0.0001 per row and
		// column, giving -0.0999 here, so layer outweighs row and column while those stay small.
		OriginalPosition				= new Vector3((Column * SceneMain.Instance.TheTileset.TileWidth) + 
												(Layer * SceneMain.Instance.TheTileset.TileLayerWidth),
												-((Row * SceneMain.Instance.TheTileset.TileHeight) - 
												(Layer * SceneMain.Instance.TheTileset.TileLayerHeight)),
												(0 - (Layer * 0.1f) - (Row * 0.0001f) + (Column * 0.0001f)) );
	}

	

	public void SetupSprite(bool screenshot = false)
	{
		if(screenshot)
		{
			SpriteTile.SetSprite(SceneMain.Instance.TheBoard.SpriteCollectionDataMain, "emptytile");
		}
		else
		{
			// Sprite names are the tileset ID, a dash and the type in two digits, so type 7 ends
			// in "-07".
			SpriteTile.SetSprite(SceneMain.Instance.TheTileset.SpriteCollectionData, SceneMain.Instance.TheTileset.ID + "-" + TileType.ToString("D2"));
		}
		TheBoxCollider.size				= SceneMain.Instance.TheTileset.ColliderSize;
		TheBoxCollider.center			= SceneMain.Instance.TheTileset.ColliderCenter;

	}

	public void SetupSprite(tk2dSpriteCollectionData data)
	{
		SpriteTile.SetSprite(data, SceneMain.Instance.TheTileset.ID + "-" + TileType.ToString("D2"));
		TheBoxCollider.size				= SceneMain.Instance.TheTileset.ColliderSize;
		TheBoxCollider.center			= SceneMain.Instance.TheTileset.ColliderCenter;
	}

	public enum TILE_STATE
	{
		NONE,
		LOCKED,
		OPEN,
		MATCHED,
		SELECTED
	}

	public void SetState(TILE_STATE theState)
	{
		State							= theState;
		// Every state enables the collider; only LOCKED can darken, and only when the
		// DarkenLockedTiles option is set.
		switch(State)
		{
			
			case TILE_STATE.LOCKED:
				if(Globals.TheOptions.DarkenLockedTiles)
				{
					SpriteTile.color		= ColorDarken;
				}
				else
				{
					SpriteTile.color		= ColorNormal;
				}
				TheBoxCollider.enabled	= true;
				break;

			case TILE_STATE.NONE:
			case TILE_STATE.OPEN:
				SpriteTile.color		= ColorNormal;
				TheBoxCollider.enabled	= true;
				break;

			case TILE_STATE.MATCHED:
				SpriteTile.color		= ColorNormal;
				TheBoxCollider.enabled	= true;
				break;

			case TILE_STATE.SELECTED:
				SpriteTile.color		= ColorSelected;
				TheBoxCollider.enabled	= true;
				break;
			

		}
	}

	public void CleanupTweenShake()
	{
		if(TweenShake != null)
		{
			// Completes any running shake before a new one replaces it.
			TweenShake.Complete();
			TweenShake					= null;
		}
	}

	public void CleanupTweenHint()
	{
		if(TweenHint != null)
		{
			TweenHint.Complete();
			TweenHint						= null;
		}
	}

	public void CreateTweenShake()
	{
		CleanupTweenShake();
		TweenShake						= CreateShake(TweenShakeCompleted);
	}

	public void CreateTweenHint()
	{
		CleanupTweenHint();
		TweenHint							= CreateShake(TweenHintCompleted);
	}

	/// <summary>
	/// Five 0.1 steps rotate about z to 15, -15, 15, -15 and back to 0, 0.5 in total, then
	/// onComplete runs.
	/// </summary>
	public TweenSequence CreateShake(System.Action onComplete)
	{
		TweenSequence					anAnimation;
		anAnimation						= new TweenSequence(this.trans, onComplete);
		anAnimation.Add(0.1f,	new GoTweenConfig().rotation(new Vector3(0,0,15)) );
		anAnimation.Add(0.1f,	new GoTweenConfig().rotation(new Vector3(0,0,-15)) );
		anAnimation.Add(0.1f,	new GoTweenConfig().rotation(new Vector3(0,0,15)) );
		anAnimation.Add(0.1f,	new GoTweenConfig().rotation(new Vector3(0,0,-15)) );
		anAnimation.Add(0.1f,	new GoTweenConfig().rotation(new Vector3(0,0,0)) );
		anAnimation.Play();
		return anAnimation;
	}

	public void TweenShakeCompleted()
	{
		// Clearing the reference lets CleanupTweenShake skip this finished sequence.
		TweenShake						= null;
		
		trans.eulerAngles				= Vector3.zero;
	}

	public void TweenHintCompleted()
	{
		TweenHint						= null;
		trans.eulerAngles				= Vector3.zero;
	}
}
