/*
 * Runs a tile-matching board: it reads a layout of tile positions from a text resource, deals tile
 * types in pairs so the board can be cleared, and handles taps, drags and pinches to select and
 * match free tiles. Matched pairs fly into a scrollable undo list, and UndoTo sends them back;
 * Hint, Shuffle, the timer and star scoring build on the same state. BoardTiles, BoardList,
 * MatchableList and UndoList are shared by every method, and CheckTileLocks must refresh the lock
 * lists and MatchableList before CheckMatchesLeft or Hint read them. Progress is written to and
 * restored from the savegame under keys starting with "s.s.".
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

/// <summary>
/// Owns the current board's tiles, undo list and input handling, and calls into SceneMain.Instance
/// for panels, sounds, time text and the tutorial.
/// </summary>
public class Board : NorvitiaMonoBehaviour
{
	public Transform TransformTiles;
	public Transform TransformUndoList;
	public Transform TransformBackground;
	public BoxCollider ColliderUndoList;
	public Transform PrefabTile;
	public Transform PrefabParticleMatch;
	/// <summary>
	/// Seconds of play so far. UpdatePlaying adds to it only once StartedTime is set and while no
	/// right panel is open, so the clock can pause.
	/// </summary>
	public float BoardTime = 0;
	/// <summary>
	/// Set by the first CreateMatch, so the clock starts at the first match rather than when the
	/// board appears; CreateBoard and Load clear it.
	/// </summary>
	public bool StartedTime = false;
	/// <summary>
	/// Whole seconds last written to the time text; SetTimeText reads it, and UpdatePlaying
	/// rewrites the text only when (int)BoardTime moves past it.
	/// </summary>
	private int LastSetTime = 0;
	public bool HasUsedHint = false;
	public bool HasUsedShuffle = false;
	/// <summary>
	/// Time limit in seconds for the third star. -1 means unset: StartBoard then fills it from
	/// CalculateStarTime, which is how CreateBoard gets a fresh limit for each board.
	/// </summary>
	public int StarTime;
	public int NumShufflesUsed = 0;
	public int NumHintsUsed = 0;
	/// <summary>
	/// Board and background scales from the first fit of this board, or from the savegame. Save
	/// writes them, and when ResetScale is set StartBoard restores them instead of using a new fit.
	/// </summary>
	private float OriginalBoardScale;
	private float OriginalBackgroundScale;
	/// <summary>
	/// Set by Shuffle so that the following StartBoard reuses the stored fit; without it the board,
	/// smaller after matched pairs are removed, would be fitted to a different scale.
	/// </summary>
	private bool ResetScale = false;

	/// <summary>
	/// Only PLAYING runs UpdatePlaying; COMPLETED makes tap, drag and pinch return early. Save
	/// stores only whether the state is PLAYING.
	/// </summary>
	public enum BOARD_STATE
	{
		NONE = 0,
		PLAYING = 1,
		COMPLETED = 2
	}
	public BOARD_STATE BoardState = BOARD_STATE.NONE;

	/// <summary>
	/// Stored as an int under "s.s.boardlist"; the numbering starts at 1, which matches the default
	/// of 1 that Load passes.
	/// </summary>
	public enum LIST_TYPE
	{
		ALL = 1,
		FINISHED = 2,
		UNFINISHED = 3
	}

	/// <summary>
	/// Grid size in cells. LoadBoard reads NUM_ROWS row lines of NUM_COLUMNS characters per layer,
	/// and CanTileBeMoved looks two columns to each side and one row up and down for neighbours.
	/// </summary>
	public const int NUM_LAYERS = 9;
	public const int NUM_ROWS = 16;
	public const int NUM_COLUMNS = 36;
	/// <summary>
	/// Number of completed boards after which FinishedGenerating may show the change-background
	/// reminder.
	/// </summary>
	public const int NUM_RATEBOARDS = 10;

	/// <summary>
	/// LoadBoard splits board files on this exact sequence.
	/// </summary>
	public const string NEWLINE = "\r\n";
	/// <summary>
	/// These z offsets are added to TransformUndoList.position.z during a match flight, so flying
	/// tiles stay at a fixed depth from the undo list.
	/// </summary>
	public const float MATCH_FLY_Z = -1.0f;
	public const float MATCH_PARTICLE_Z = -3.75f;
	/// <summary>
	/// Used twice: as the sideways swing of each tile in phase one of CreateMatch and as the width
	/// of the undo-list collider.
	/// </summary>
	public const float UNDO_SPACE_WIDTH = 80;
	/// <summary>
	/// Horizontal distance of each tile from the undo list's centre line: the left tile of a pair
	/// sits at -16, the right at +16.
	/// </summary>
	public const float UNDO_TILE_OFFSET = 16;
	public const float UNDO_FLY_Z = -5.0f;
	/// <summary>
	/// Durations in seconds of the two match-flight phases; PlaySoundTileMatch2 is invoked 0.1 s
	/// before phase one ends.
	/// </summary>
	public const float MATCH_TIME_PHASE1 = 0.7f;
	public const float MATCH_TIME_PHASE2 = 0.6f;
	/// <summary>
	/// Minimum size of the undo background sprite; scrolling the list grows its height by the
	/// scroll distance, never below 54.
	/// </summary>
	public const float UNDO_BACKGROUND_WIDTH = 72;
	public const float UNDO_BACKGROUND_HEIGHT = 54;
	/// <summary>
	/// Pinch limits on the board's scale. StartBoard replaces MaxZoomOut with the fit scale, so the
	/// player cannot zoom out past the fitted board, and ClampBoardPosition allows panning only as
	/// far as the zoom exceeds it.
	/// </summary>
	private float MaxZoomOut = 1.0f;
	private float MaxZoomIn = 2.0f;

	/// <summary>
	/// Indexed [layer, row, column], each tile at its current Layer, Row and Column; null cells are
	/// empty. Matched tiles stay in their cells until Shuffle, and IsTileInPlay is what stops them
	/// from blocking neighbours.
	/// </summary>
	public Tile[,,] BoardTiles = new Tile[NUM_LAYERS, NUM_ROWS, NUM_COLUMNS];
	/// <summary>
	/// Every tile of the board, matched or not, in the order LoadBoard or Load created them. That
	/// order sets the intro stagger and the saved string, and Shuffle removes matched pairs from
	/// it.
	/// </summary>
	public List<Tile> BoardList = new List<Tile>();
	/// <summary>
	/// Rebuilt by every CheckTileLocks from the tiles whose IsMatchable returns true;
	/// CheckMatchesLeft and Hint read only this list.
	/// </summary>
	public List<Tile> MatchableList = new List<Tile>();
	/// <summary>
	/// Tiles spawned for this board; GenerateBoard deals one pair per two of them,
	/// CalculateStarTime scales with it, and Shuffle subtracts two for each pair it removes.
	/// </summary>
	public int NumTilesInBoard = 0;
	/// <summary>
	/// Number of tile types with at least two matchable tiles, not the number of pairs: three
	/// matchable tiles of one type count as 1.
	/// </summary>
	public int NumMatches = 0;
	public tk2dSpriteCollectionData SpriteCollectionDataMain;
	/// <summary>
	/// True from the start of GenerateBoard until FinishedGenerating runs after the intro
	/// animation; a non-forced Shuffle refuses while it is set.
	/// </summary>
	public bool isGenerating = false;
	/// <summary>
	/// Bounding box of every tile's OriginalPosition, recomputed in StartBoard and used for the fit
	/// scale and for centring.
	/// </summary>
	public Rect BoardSize = new Rect(0, 0, 0, 0);
	
	/// <summary>
	/// Toggled by PlayTileHitSound so consecutive hits alternate between two sounds.
	/// </summary>
	public bool hitSound;
	
	/// <summary>
	/// Matched pairs, oldest first and newest last. UpdateUndoList draws the newest at the top, and
	/// UndoTo undoes from the end backwards.
	/// </summary>
	public List<UndoMatch> UndoList = new List<UndoMatch>();
	/// <summary>
	/// Pairs whose match or undo flight is still tweening. Tap checks no tiles while an undo flight
	/// runs, and CreateBoard and a non-forced Shuffle refuse while either list is non-empty.
	/// </summary>
	public List<TilePairAnimation> ListAnimationTileMatch = new List<TilePairAnimation>();
	public List<TilePairAnimation> ListAnimationTileUndo = new List<TilePairAnimation>();
	/// <summary>
	/// Scroll range of the undo list's local Y. UpdateUndoList recomputes the end from the entry
	/// count, and drag and fling clamp to this range.
	/// </summary>
	public float UndoListPositionStartY;
	public float UndoListPositionEndY;
	/// <summary>
	/// Set once a drag lands on the undo list; until the gesture ends the board is not panned, even
	/// if the finger leaves the list.
	/// </summary>
	public bool IsDraggingUndoList = false;
	/// <summary>
	/// At most one spring tween at a time: CleanSpringUndoList destroys the old one before a drag
	/// or a new spring.
	/// </summary>
	public GoTween TweenUndoSpring = null;
	/// <summary>
	/// Fling speed taken from the last drag delta; UpdatePlaying moves the list by it and lets it
	/// decay to zero.
	/// </summary>
	public float UndoListVelocity = 0;

	public tk2dSlicedSprite SpriteUndoBackground;

	/// <summary>
	/// First tile of a pending pair, in SELECTED state, or null.
	/// </summary>
	public Tile SelectedTile;
	/// <summary>
	/// True while a pinch is in progress; Tap and board panning are ignored meanwhile.
	/// </summary>
	public bool IsZooming = false;
	/// <summary>
	/// UpdatePlaying's own tap detection from mouse button 0: LastTapTime is refreshed on every
	/// frame the button is held, DidTap marks a press, and DidOtherGesture, set by any drag, turns
	/// the release into a non-tap.
	/// </summary>
	public float LastTapTime = 0;
	public bool DidTap = false;
	public bool DidOtherGesture = false;

	public void Show()
	{
		trans.gameObject.SetActive(true);
		SceneMain.Instance.GoUndoList.SetActive(true);
		SceneMain.Instance.GoButtonMenu.SetActive(true);
	}

	/// <summary>
	/// Hides only while a right panel is open; otherwise the call does nothing.
	/// </summary>
	public void Hide()
	{
		if(SceneMain.Instance.CurrentRightPanel != null)
		{
			trans.gameObject.SetActive(false);
			SceneMain.Instance.GoUndoList.SetActive(false);
			SceneMain.Instance.GoButtonMenu.SetActive(false);
		}
	}

	/// <summary>
	/// Restores a board in progress from the savegame. Returns at once when checkIcloud is set,
	/// when no board was saved as playing, or when the saved board is the tutorial. Tiles are
	/// rebuilt from "s.s.tiles" and pairs from "s.s.undos"; nothing is dealt, so the saved types
	/// stand as they are.
	/// </summary>
	public void Load(bool checkIcloud)
	{		
		if(checkIcloud)
		{
			return;
		}
		
		// Save writes true here only while the board is PLAYING.
		bool loadBoard = Globals.TheSavegame.save.GetBool("s.s.state");

		if(loadBoard)
		{
			string boardFile = Globals.TheSavegame.save.GetString("s.s.board");
			
			if(boardFile == "standard/tutorial")
			{
				return;
			}

			// ClearBoard runs before any tile is spawned, so the grid, BoardList and UndoList
			// start empty.
			BoardState = BOARD_STATE.PLAYING;
			ClearBoard();
			
			StartedTime = false;
			BoardTime = Globals.TheSavegame.save.GetFloat("s.s.time", 0.0f);
			// Whole seconds are set first so SetTimeText shows the restored time at once; 125.7 s
			// shows 02:05.
			LastSetTime = (int)BoardTime;
			SetTimeText();
			HasUsedHint = Globals.TheSavegame.save.GetBool("s.s.usedhint");
			HasUsedShuffle = Globals.TheSavegame.save.GetBool("s.s.usedshuffle");
			// If this reads -1, StartBoard later computes a fresh limit from the tile count.
			StarTime = Globals.TheSavegame.save.GetInt("s.s.startime",-1, false, true, false);
			NumShufflesUsed = Globals.TheSavegame.save.GetInt("s.s.numshufflesused");
			NumHintsUsed = Globals.TheSavegame.save.GetInt("s.s.numhintsused");
			int boardlist = Globals.TheSavegame.save.GetInt("s.s.boardlist", 1, false, false, false);
			SceneMain.Instance.TheBoardList.ListType = (LIST_TYPE)boardlist;
			SceneMain.Instance.TheBoardList.ShowList(SceneMain.Instance.TheBoardList.ListType);
			SceneMain.Instance.TheBoardList.SetCurrentBoard(boardFile);

			SpawnPool PoolMain = PoolManager.Pools["PoolMain"];

			string tilesString = Globals.TheSavegame.save.GetString("s.s.tiles");
			// Each entry is "layer-row-column-type-state" as written by Save, joined by "|"; empty
			// entries are dropped. Example: "0-7-16-5-1" puts a type 5 tile at layer 0, row 7,
			// column 16 with state value 1.
			string[] tilesList = tilesString.Split(new string[] {"|"}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < tilesList.Length; i++)
			{
				string[] singleTile = tilesList[i].Split(new string[] {"-"}, StringSplitOptions.None);

				int layer = int.Parse(singleTile[0]);
				int row = int.Parse(singleTile[1]);
				int column = int.Parse(singleTile[2]);
				int type = int.Parse(singleTile[3]);
				int state = int.Parse(singleTile[4]);

				Transform theTileTransform = PoolMain.Spawn(PrefabTile);
				theTileTransform.parent = TransformTiles;
				// Names use the same zero-padded format as LoadBoard, e.g. "Tile 00-07-16".
				theTileTransform.name = string.Format("Tile {0:D2}-{1:D2}-{2:D2}", layer, row, column);
				BoardTiles[layer, row, column] = theTileTransform.GetComponent<Tile>();
				BoardTiles[layer, row, column].Setup(layer, row, column);
				++NumTilesInBoard;
				BoardTiles[layer, row, column].TileType = type;
				// The saved current type also becomes OriginalTileType, since Save stores TileType
				// only.
				BoardTiles[layer, row, column].OriginalTileType = type;
				BoardTiles[layer, row, column].SetupSprite(false);
				// State values are the integer casts of Tile.TILE_STATE that Save wrote.
				BoardTiles[layer, row, column].SetState((Tile.TILE_STATE)state);				
				BoardList.Add (BoardTiles[layer, row, column]);
			}
			
			string undosString = Globals.TheSavegame.save.GetString("s.s.undos");
			// Each entry is "layerA-rowA-columnA-layerB-rowB-columnB", the original cells of the
			// two tiles; both must already be in BoardTiles from the loop above.
			string[] undosList = undosString.Split(new string[] {"|"}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < undosList.Length; i++)
			{
				string[] undoMatch = undosList[i].Split(new string[] {"-"}, StringSplitOptions.None);
				
				int layerOne = int.Parse(undoMatch[0]);
				int rowOne = int.Parse(undoMatch[1]);
				int columnOne = int.Parse(undoMatch[2]);
				int layerTwo = int.Parse(undoMatch[3]);
				int rowTwo = int.Parse(undoMatch[4]);
				int columnTwo = int.Parse(undoMatch[5]);
				
				UndoMatch theUndoMatch = new UndoMatch();
				theUndoMatch.TileA = BoardTiles[layerOne, rowOne, columnOne];
				theUndoMatch.TileB = BoardTiles[layerTwo, rowTwo, columnTwo];
				theUndoMatch.TileA.UndoMatch = theUndoMatch;
				theUndoMatch.TileB.UndoMatch = theUndoMatch;
				theUndoMatch.TimeMatched = -1.0f; // Load matches have no time matched
				UndoList.Add(theUndoMatch);
			}

			// Recomputes undo layout, locks, MatchableList and the remaining matches for the
			// restored tiles.
			UpdateBoard();

			// Parks the tile container; StartBoard, reached through ShowLoadedBoard, sets
			// TransformTiles.localPosition again.
			TransformTiles.SetY(5000.0f);
		}
	}

	/// <summary>
	/// Shows a board restored by Load. When ResetScale is clear, StartBoard fits the board and
	/// records that fit as the stored scales, and the saved scales then replace them, with the
	/// fresh fit as the default. The saved values are not applied to the transforms here; they take
	/// effect the next time a Shuffle sets ResetScale.
	/// </summary>
	public void ShowLoadedBoard()
	{
		StartBoard();

		OriginalBoardScale = Globals.TheSavegame.save.GetFloat("s.s.boardscale", OriginalBoardScale);
		OriginalBackgroundScale = Globals.TheSavegame.save.GetFloat("s.s.backgroundscale", OriginalBackgroundScale);
	}

	/// <summary>
	/// Writes the running board to the savegame. When not PLAYING it stores only the false flag and
	/// leaves the other keys as they were.
	/// </summary>
	public void Save()
	{
		Globals.TheSavegame.save.SetBool("s.s.state", BoardState == BOARD_STATE.PLAYING);

		if(BoardState == BOARD_STATE.PLAYING)
		{
			Globals.TheSavegame.save.SetInt("s.s.boardlist", (int)SceneMain.Instance.TheBoardList.ListType);

			if(SceneMain.Instance.TheBoardList.CurrentBoardItem != null)
			{
				Globals.TheSavegame.save.SetString("s.s.board", SceneMain.Instance.TheBoardList.CurrentBoardItem.BoardFile);
			}

			Globals.TheSavegame.save.SetFloat("s.s.time", BoardTime);
			Globals.TheSavegame.save.SetBool("s.s.usedhint", HasUsedHint);
			Globals.TheSavegame.save.SetBool("s.s.usedshuffle", HasUsedShuffle);
			Globals.TheSavegame.save.SetInt("s.s.startime", StarTime);
			Globals.TheSavegame.save.SetInt("s.s.numshufflesused", NumShufflesUsed);
			Globals.TheSavegame.save.SetInt("s.s.numhintsused", NumHintsUsed);
			Globals.TheSavegame.save.SetFloat("s.s.boardscale", OriginalBoardScale);
			Globals.TheSavegame.save.SetFloat("s.s.backgroundscale", OriginalBackgroundScale);

			// Deselecting here changes the live board as well as the saved copy.
			if(SelectedTile != null)
			{
				SelectedTile.SetState(Tile.TILE_STATE.OPEN); // Close the tile again, so that we don't save it in a selected state.
				SelectedTile = null;
			}

			if(BoardList != null)
			{
				// Positions are written from the Original fields, which Load then uses as the
				// tiles' cells. A null tile is skipped together with its separator.
				System.Text.StringBuilder boardString = new System.Text.StringBuilder();
				for (int i = 0; i < BoardList.Count; i++)
				{
					Tile currentTile = BoardList[i];
					if(currentTile != null)
					{
						boardString.AppendFormat("{0}-{1}-{2}-{3}-{4}", currentTile.OriginalLayer, currentTile.OriginalRow, currentTile.OriginalColumn, currentTile.TileType, (int)currentTile.State);
						if(i != BoardList.Count - 1)
						{
							boardString.Append("|");
						}
					}
				}
				Globals.TheSavegame.save.SetString("s.s.tiles", boardString.ToString());
			}
			
			if(UndoList != null)
			{
				// Only the two tiles' original cells are stored; Load rebuilds the UndoMatch
				// objects with TimeMatched -1.
				System.Text.StringBuilder undoString = new System.Text.StringBuilder();
				for (int i = 0; i < UndoList.Count; i++)
				{
					UndoMatch currentUndoMatch = UndoList[i];
					if(currentUndoMatch != null)
					{
						undoString.AppendFormat("{0}-{1}-{2}-{3}-{4}-{5}", currentUndoMatch.TileA.OriginalLayer, currentUndoMatch.TileA.OriginalRow, currentUndoMatch.TileA.OriginalColumn, currentUndoMatch.TileB.OriginalLayer, currentUndoMatch.TileB.OriginalRow, currentUndoMatch.TileB.OriginalColumn);
						if(i != UndoList.Count - 1)
						{
							undoString.Append("|");
						}
					}
				}
				Globals.TheSavegame.save.SetString("s.s.undos", undoString.ToString());
			}			
		}
	}

	public void OnTap(TapGesture gesture)
	{
		Tap(gesture.Position);	
	}

	/// <summary>
	/// Converts a screen position to world space and tries to hit a tile. Taps are dropped while a
	/// tutorial touch message shows, the board is completed, a right panel is open or a pinch is
	/// running. Clearing DidTap first cancels any release tap UpdatePlaying has pending.
	/// </summary>
	public void Tap(Vector2 pos)
	{
		LastTapTime = Time.time;
		DidTap = false;

		if(SceneMain.Instance.TheTutorial.TutorialTouchMessage)
		{
			return;
		}

		if(BoardState == BOARD_STATE.COMPLETED)
		{
			return;
		}

		if(SceneMain.Instance.CurrentRightPanel != null)
		{
			return;
		}

		if(IsZooming)
		{
			return;
		}

		Vector3 position = new Vector3(pos.x, pos.y, 0.0f);
		Vector3 wPos = SceneMain.Instance.CameraGame.ScreenToWorldPoint(position);

		// Tiles flying back from the undo list are still MATCHED and mid-tween, so taps are
		// ignored until TweenCompletedTileUndo empties the list.
		if(ListAnimationTileUndo.Count == 0)
		{
			CheckTileHitColliders(wPos);
		}
	}

	/// <summary>
	/// A drag over the undo list scrolls it; any other drag pans the board. tk2dRatio turns screen
	/// pixels into tk2d units: extents 768 high on a 1536-pixel camera give 0.5, so a 10-pixel drag
	/// moves 5 units.
	/// </summary>
	public void OnDrag(DragGesture gesture)
	{		
		Rect tk2dRect = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
		var tk2dRatio = tk2dRect.height / SceneMain.Instance.CameraGame.pixelHeight;

		if(SceneMain.Instance.TheTutorial.TutorialTouchMessage)
		{
			return;
		}

		if(BoardState == BOARD_STATE.COMPLETED)
		{
			return;
		}

		if(SceneMain.Instance.CurrentRightPanel != null)
		{
			return;
		}

		if(!IsZooming)
		{
			Vector3 position = new Vector3(gesture.Position.x, gesture.Position.y, 0.0f);
			Vector3 wPos = SceneMain.Instance.CameraGame.ScreenToWorldPoint(position);
			// The nearest collider along +Z from the touch decides which of the two the drag
			// moves.
			Collider onCollider = CheckDragHitColliders(wPos);

			if(onCollider == ColliderUndoList)
			{
				// A running spring or fling would work against the finger, so both are stopped
				// first.
				CleanSpringUndoList();
				UndoListVelocity = 0;

				float tempDragUndoY = TransformUndoList.localPosition.y + gesture.DeltaMove.y * tk2dRatio;
				tempDragUndoY = Mathf.Clamp(tempDragUndoY, UndoListPositionStartY, UndoListPositionEndY);
				TransformUndoList.localPosition = new Vector3(TransformUndoList.localPosition.x, tempDragUndoY, TransformUndoList.localPosition.z);
				IsDraggingUndoList = true;
				DidOtherGesture = true;
				
				// The background stretches with the scroll: 20 units past the start gives 54 + 20
				// = 74, and it never shrinks below 54.
				float tempBackgroundUndoHeight = UNDO_BACKGROUND_HEIGHT + (tempDragUndoY - UndoListPositionStartY);
				SpriteUndoBackground.dimensions = new Vector2(UNDO_BACKGROUND_WIDTH, tempBackgroundUndoHeight < UNDO_BACKGROUND_HEIGHT ? UNDO_BACKGROUND_HEIGHT : tempBackgroundUndoHeight);

				SceneMain.Instance.HidePanelNoMoreMatches(false);
			}
			else if(!IsDraggingUndoList)
			{
				// Pans by the drag delta, then ClampBoardPosition pulls the board back inside the
				// range the current zoom allows.
				trans.localPosition = trans.localPosition + new Vector3(gesture.DeltaMove.x * tk2dRatio, gesture.DeltaMove.y * tk2dRatio, 0);
				ClampBoardPosition(trans.localPosition);
				DidOtherGesture = true;
			}
		}

		// This block runs even while zooming, so IsDraggingUndoList never stays set after a
		// gesture. The last frame's delta becomes the fling speed that UpdatePlaying decays.
		if(gesture.State == GestureRecognitionState.Ended)
		{
			if(IsDraggingUndoList)
			{
				UndoListVelocity = gesture.DeltaMove.y * tk2dRatio;
			}

			IsDraggingUndoList = false;
		}
	}

	/// <summary>
	/// Scales the board uniformly by the pinch delta, 0.01 per unit on PC builds and 0.0025
	/// otherwise, clamped to MaxZoomOut..MaxZoomIn. Example off PC: scale 1.0 with delta 80 gives
	/// 1.2. The Started phase is skipped, and IsZooming stays true only while InProgress, so it
	/// clears on the frame the pinch ends.
	/// </summary>
	public void OnPinch(PinchGesture gesture)
	{
		if(SceneMain.Instance.TheTutorial.TutorialTouchMessage)
		{
			return;
		}

		if(BoardState == BOARD_STATE.COMPLETED)
		{
			return;
		}

		if(gesture.State == GestureRecognitionState.Started)
		{
			return;
		}

		if(SceneMain.Instance.CurrentRightPanel != null)
		{
			return;
		}
		
		float newZoom = trans.localScale.x + gesture.Delta * (Globals.IsPcBuild() ? 0.01f : 0.0025f);
		newZoom = Mathf.Clamp(newZoom, MaxZoomOut, MaxZoomIn);
		trans.localScale = new Vector3(newZoom, newZoom, newZoom);

		// After zooming out, the old position may lie outside the smaller pan range, so it is
		// clamped again.
		ClampBoardPosition(trans.localPosition);
		IsZooming = gesture.State == GestureRecognitionState.InProgress;
	}

	/// <summary>
	/// Allows panning by half of the zoom beyond MaxZoomOut times the screen extents, times the
	/// background scale. Example: width 1024, scale 1.5, MaxZoomOut 1.0, background scale 1 give
	/// 512, so x stays within -256..256. At MaxZoomOut the range is zero and X and Y snap to 0.
	/// Values are cast to int, which truncates toward zero.
	/// </summary>
	private void ClampBoardPosition(Vector3 newPos)
	{
		var tk2dRect = SceneMain.Instance.tk2dCameraGame.ScreenExtents;
		var boardScale = trans.localScale.x - MaxZoomOut;
		var boardWidth = tk2dRect.width * boardScale * TransformBackground.localScale.x;
		var boardHeight = tk2dRect.height * boardScale * TransformBackground.localScale.y;

		Rect boardRectangle = new Rect(-(boardWidth / 2), -(boardHeight / 2), boardWidth, boardHeight);
		newPos = new Vector3((int)Mathf.Clamp(newPos.x, boardRectangle.xMin, boardRectangle.xMax), (int)Mathf.Clamp(newPos.y, boardRectangle.yMin, boardRectangle.yMax), newPos.z);
		
		trans.localPosition = newPos; // Clamp board to MaxZoomOut
	}

	/// <summary>
	/// Returns the nearest collider straight along +Z from the world point, or null.
	/// </summary>
	private Collider CheckDragHitColliders(Vector3 position)
	{
		RaycastHit hit;

		if(Physics.Raycast(position, Vector3.forward, out hit))
		{
			return hit.collider;
		}

		return null;
	}

	/// <summary>
	/// Turns a tap at a world point into a select, match, undo or shake. Every hit is sorted so the
	/// best candidate comes first, and the walk stops at the first action it can take; a tile of a
	/// different type only replaces the selection if no match turns up further down.
	/// </summary>
	private void CheckTileHitColliders(Vector3 position)
	{
		RaycastHit hit;
		// Check if we're hitting a button first. If we are then don't bother checking for tile hits
		if (Physics.Raycast(position, Vector3.forward, out hit, Mathf.Infinity, 1 << Globals.UNITY_LAYER_GUI))
		{
			// The menu and hint buttons do not block tile hits; any other GUI collider ends the
			// tap here, skipping the left-panel step at the end too.
			if(hit.collider.name != SceneMain.Instance.GoButtonMenu.name && hit.collider.name != SceneMain.Instance.GoButtonHint.name)		
			{
				return;
			}
		}
		
		// No layer mask is given, so non-tile objects come back too; the tag check below filters
		// them out.
		RaycastHit[] allHits = Physics.RaycastAll(position, Vector3.forward);
		
		if(allHits != null && allHits.Length != 0)
		{
			Tile nextSelectedTile = null;
			Tile lockedTile = null;
			bool foundMatch = false;
			bool foundLockedTile = false;
			bool hasTileToSelect = false;
			bool touchedTile = false;
			
			// Make sure we're checking the top layers first, as the Raycasts are returned in no order it seems.
			List<RaycastHit> allHitsList = new List<RaycastHit>(allHits);
			// Hits without a Tile component sort to the front and are skipped later by the tag
			// check. Tiles score layer + 1 + 1/distance when not locked and layer + 1/distance
			// when locked, highest first, with distance in 2D from the tap to the collider's
			// centre. Example: an open tile on layer 2 at distance 10 scores 3.1, a locked one on
			// layer 3 at distance 5 scores 3.2, so the locked tile is checked first.
			allHitsList.Sort(delegate(RaycastHit x, RaycastHit y)
			{
				var firstTile = x.transform.GetComponent<Tile>();
				var secondTile = y.transform.GetComponent<Tile>();

				if(firstTile == null)
				{
					return -1;
				}

				if(secondTile == null)
				{
					return 1;
				}

				float firstNum = 0;
				float secondNum = 0;

				switch(firstTile.State)
				{
					case Tile.TILE_STATE.LOCKED:
					{
						firstNum = firstTile.Layer + (1 / Vector2.Distance(position, x.collider.bounds.center));
					}
					break;
					
					case Tile.TILE_STATE.MATCHED:
					{
						firstNum = firstTile.Layer + 1 + (1 / Vector2.Distance(position, x.collider.bounds.center));
					}
					break;
					
					default:
					{
						firstNum = firstTile.Layer + 1 + (1 / Vector2.Distance(position, x.collider.bounds.center));
					}
					break;
				}

				switch (secondTile.State)
				{
					case Tile.TILE_STATE.LOCKED:
					{
						secondNum = secondTile.Layer + (1 /Vector2.Distance(position, y.collider.bounds.center));
					}
					break;
					
					case Tile.TILE_STATE.MATCHED:
					{
						secondNum = secondTile.Layer + 1 + (1 / Vector2.Distance(position, y.collider.bounds.center));
					}
					break;
					
					default:
					{
						secondNum = secondTile.Layer + 1 + (1 / Vector2.Distance(position, y.collider.bounds.center));
					}
					break;
				}

				return secondNum.CompareTo(firstNum);
			});
			
			for (int i = 0; i < allHitsList.Count; i++)
			{
				var currentHit = allHitsList[i];
				
				if(currentHit.collider.tag == Globals.UNITY_TAG_TILE)
				{
					Tile currentTile = currentHit.collider.gameObject.GetComponent<Tile>();
					if(currentTile != null && currentTile.MatchAnimation == null) // Do not let first press on tiles that are matching
					{
						// Locked tiles count as touched too, so any tap on a settled tile springs
						// the undo list home.
						touchedTile = true;
						
						// Only the first locked tile is kept, for the shake below; the walk goes
						// on looking for a free tile beneath it.
						if(currentTile.State == Tile.TILE_STATE.LOCKED)
						{
							if(lockedTile == null)
							{
								lockedTile = currentTile;
							}
							foundLockedTile = true;
							continue;
						}
						
						hasTileToSelect = true;
						
						// Tapping a tile in the undo list undoes back to and including its pair.
						// In-flight match animations are cleared first by
						// StopAllTileMatchAnimations, then UndoTo walks the list.
						if(currentTile.State == Tile.TILE_STATE.MATCHED)
						{
							StopAllTileMatchAnimations();	
							UndoTo(currentTile.UndoMatch);			
							break;
						}
						
						// With nothing selected, the top free tile becomes the selection.
						if(SelectedTile == null)
						{
							SelectedTile = currentTile;
							SelectedTile.SetState(Tile.TILE_STATE.SELECTED);
							
							PlayTileHitSound();
							break;
						}
						
						// Tapping the selected tile again leaves it selected and lets the walk go
						// on to hits underneath. A same-type tile completes a match; a
						// different-type tile is only remembered, so a matching tile further down
						// still wins.
						if(SelectedTile != currentTile)
						{
							if(SelectedTile.TileType == currentTile.TileType)
							{
								CreateMatch(SelectedTile, currentTile);
								SelectedTile = null;
								UpdateBoard();
								foundMatch = true;
								break;
							}
							else
							{
								if(nextSelectedTile == null)
								{
									nextSelectedTile = currentTile;
								}
							}
						}
					}
				}
			}

			// This shakes only when every tile under the tap was locked. lockedTile is always set
			// whenever foundLockedTile is true.
			if(foundLockedTile && !hasTileToSelect) // Shake all tiles that were locking the lockedTile
			{
				for (int i = 0; i < lockedTile.ListBeingLockedBy.Count; i++)
				{
					Tile currentTile = lockedTile.ListBeingLockedBy[i];
					if(currentTile != null)
					{
						currentTile.CreateTweenShake();
					}
				}

				lockedTile.CreateTweenShake();
			}

			if(touchedTile)
			{
				// The integer casts let a fractional offset of under one unit count as already
				// home.
				if((int)TransformUndoList.localPosition.y != (int)UndoListPositionStartY)
				{
					SpringUndoListTo(UndoListPositionStartY);
				}
			}
			
			if(!foundMatch)
			{
				// We did not match any tiles, and have selected a different tile
				// Let's get rid of our original tile, and select the new tile
				if(nextSelectedTile != null)
				{
					// nextSelectedTile is only set while SelectedTile is non-null, so the old
					// selection can be reopened here.
					SelectedTile.SetState(Tile.TILE_STATE.OPEN);
					SelectedTile = null;
					SelectedTile = nextSelectedTile;
					SelectedTile.SetState(Tile.TILE_STATE.SELECTED);
					PlayTileHitSound();
				}
			}
		}
		
		// Runs for every tap that passes the GUI check, even one that hit nothing, and calls
		// Activate on the left panel unless the no-more-matches panel is showing.
		if(SceneMain.Instance.CurrentLeftPanel != null)
		{
			if(!SceneMain.Instance.TransformPanelNoMoreMatches.gameObject.activeSelf)
			{
				SceneMain.Instance.CurrentLeftPanel.Activate();
			}
		}
	}

	/// <summary>
	/// Calls SetState on each tile with the state it already has, so anything SetState derives from
	/// the state is redone.
	/// </summary>
	public void UpdateTilesetStates()
	{
		for(int i = 0; i < BoardList.Count; i++)
		{
			Tile tempTile = BoardList[i];
			if(tempTile != null)
			{
				tempTile.SetState(tempTile.State);
			}
		}
	}

	/// <summary>
	/// Re-maps every tile's type from OriginalTileType onto the current tileset, then sets its
	/// sprite and recomputes OriginalPosition. Example with NumTiles 34: original 36 gives (35 %
	/// 34) + 1 = 2, and original 0 gives -1 % 34 = -1, plus 1 = 0, which is then forced to 1.
	/// </summary>
	public void SetTileset(tk2dSpriteCollectionData data)
	{
		for(int i = 0; i < BoardList.Count; i++)
		{
			Tile tempTile = BoardList[i];
			if(tempTile != null)
			{
				// Original types (from 1) are wrapped onto smaller tilesets, and 0 is mapped to 1
				// because types start at 1. Types that wrap onto each other stay matchable together.
				tempTile.TileType = (tempTile.OriginalTileType - 1) % SceneMain.Instance.TheTileset.NumTiles + 1;
				if(tempTile.TileType == 0)
				{
					tempTile.TileType = 1;
				}

				tempTile.SetupSprite(data);
				tempTile.CalculateOriginalPosition();
			}
		}
	}

	private void PlayTileHitSound()
	{
		SceneMain.Instance.PlaySoundClip(hitSound ? SceneMain.Instance.TheSoundCore.SoundTileHit1 : SceneMain.Instance.TheSoundCore.SoundTileHit2);
		hitSound = !(hitSound);
	}

	/// <summary>
	/// Waits 0.65 s, just before phase one's 0.7 s ends, then spawns the match particles from the
	/// pool at the pair's midpoint. Stop, Clear and Play with children restart a pooled system from
	/// the beginning rather than continuing an earlier burst.
	/// </summary>
	IEnumerator CreateParticleMatch(Vector3 pos)
	{
		yield return new WaitForSeconds(0.65f);

		Vector3 spawnPos = pos;
		spawnPos.z = MATCH_PARTICLE_Z;
		SpawnPool PoolMain = PoolManager.Pools["PoolMain"];
		
		ParticleSystem particle = PoolMain.Spawn(PrefabParticleMatch.gameObject.GetComponent<ParticleSystem>(), spawnPos, Quaternion.identity);
		particle.Stop(true);
		particle.Clear(true);
		particle.Play(true);
	}

	/// <summary>
	/// Starts the match flight for a and b, marks both MATCHED, and appends their UndoMatch at once
	/// with IsFlying set, so UpdateUndoList leaves them in place until TweenCompletedTileMatch
	/// clears it. Phase one, 0.7 s, swings each tile outward along a spline to meet near the
	/// midpoint; phase two, 0.6 s, glides into the top undo slot.
	/// </summary>
	public void CreateMatch(Tile a, Tile b)
	{
		if(!StartedTime)
		{
			StartedTime = true;
		}
		
		TilePairAnimation match = new TilePairAnimation();
		match.TileA = a;
		match.TileB = b;
		// Reparenting first makes phase two's localPosition target relative to the undo list.
		match.TileA.trans.parent = TransformUndoList;
		match.TileB.trans.parent = TransformUndoList;
		match.TileA.trans.SetZ(TransformUndoList.position.z + MATCH_FLY_Z);
		match.TileB.trans.SetZ(TransformUndoList.position.z + MATCH_FLY_Z);
		match.TweenTileA = new TweenSequence(match.TileA.trans, TweenCompletedTileMatch);
		match.TweenTileB = new TweenSequence(match.TileB.trans, TweenCompletedTileMatch);				

		float tempOffset = SceneMain.Instance.TheTileset.MatchOffset;
		Vector3 startA = match.TileA.trans.position;
		Vector3 startB = match.TileB.trans.position;
		Vector3 midA = Vector3.zero;
		Vector3 midB = Vector3.zero;
		Vector3 anchorA = Vector3.zero;
		Vector3 anchorB = Vector3.zero;
		float anchorOffsetA = 0;
		float anchorOffsetB = 0;
		float zIndexA = 0;
		float zIndexB = 0;
		
		// The left tile swings further left and the right one further right, then both curve in.
		// Example: A at x 100, B at 300, MatchOffset 20 give midA 20, midB 380 and anchors 180 and
		// 220 around the midpoint 200, at the midpoint's Y. The right tile gets the extra 0.01 z,
		// so the two never share a depth.
		if(startA.x < startB.x) // a - | \
		{
			midA.x = startA.x - UNDO_SPACE_WIDTH;
			midB.x = startB.x + UNDO_SPACE_WIDTH;
			anchorOffsetA = -tempOffset;
			anchorOffsetB = tempOffset;
			zIndexA = 0;
			zIndexB = 0.01f;
		}
		else // a - / |
		{
			midA.x = startA.x + UNDO_SPACE_WIDTH;
			midB.x = startB.x - UNDO_SPACE_WIDTH;
			anchorOffsetA = tempOffset;
			anchorOffsetB = -tempOffset;
			zIndexA = 0.01f;
			zIndexB = 0;
		}
		
		anchorA = Vector2.Lerp(startA, startB, 0.5f);
		anchorB = anchorA;
		anchorA.x += anchorOffsetA;
		anchorB.x += anchorOffsetB;
		
		midA.y = anchorA.y;
		midB.y = anchorB.y;
		
		startA.z = TransformUndoList.position.z + MATCH_FLY_Z + zIndexA;
		startB.z = TransformUndoList.position.z + MATCH_FLY_Z + zIndexB;
		midA.z = TransformUndoList.position.z + MATCH_FLY_Z + zIndexA;
		midB.z = TransformUndoList.position.z + MATCH_FLY_Z + zIndexB;
		anchorA.z = TransformUndoList.position.z + MATCH_FLY_Z + zIndexA;
		anchorB.z = TransformUndoList.position.z + MATCH_FLY_Z + zIndexB;
		
		// Tiles shrink to the tileset's undo size during phase one.
		Vector3 mScale = new Vector3(SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale);
		
		GoSpline aSpline = new GoSpline(new Vector3[]{startA, midA, anchorA});
		GoSpline bSpline = new GoSpline(new Vector3[]{startB, midB, anchorB});
		
		match.TweenTileA.Add(MATCH_TIME_PHASE1, new GoTweenConfig().positionPath(aSpline).scale(mScale).setEaseType(GoEaseType.QuadIn));
		match.TweenTileB.Add(MATCH_TIME_PHASE1, new GoTweenConfig().positionPath(bSpline).scale(mScale).setEaseType(GoEaseType.QuadIn));
		
		TweenItem tempItem = new TweenItem();
		tempItem.tweenItemType = TweenItem.TWEENITEM_TYPE.POSITION;
		tempItem.positionTarget = anchorA;
		match.TweenTileA.AddCustom(tempItem);
		
		tempItem = new TweenItem();
		tempItem.positionTarget = anchorB;
		tempItem.tweenItemType = TweenItem.TWEENITEM_TYPE.POSITION;
		match.TweenTileB.AddCustom(tempItem);
		
		// Add particle effect
		StartCoroutine(CreateParticleMatch(Vector2.Lerp(startA, startB, 0.5f)));
		
		// Setup next set of tweens
		if(startA.x < startB.x) // a - | \
		{
			anchorOffsetA = -UNDO_TILE_OFFSET;
			anchorOffsetB = UNDO_TILE_OFFSET;
		}
		else // a / |
		{
			anchorOffsetA = UNDO_TILE_OFFSET;
			anchorOffsetB = -UNDO_TILE_OFFSET;
		}				
		
		// Phase two lands at x -16 or +16 and y 0 in undo-list space, where UpdateUndoList puts
		// the newest entry, so nothing jumps when the pair is snapped into its slot.
		match.TweenTileA.Add(MATCH_TIME_PHASE2, new GoTweenConfig().localPosition(new Vector3(anchorOffsetA, 0.0f, MATCH_FLY_Z + zIndexA)).setEaseType(GoEaseType.SineInOut));
		match.TweenTileB.Add(MATCH_TIME_PHASE2, new GoTweenConfig().localPosition(new Vector3(anchorOffsetB, 0.0f, MATCH_FLY_Z + zIndexB)).setEaseType(GoEaseType.SineInOut));
		
		match.TweenTileA.Play();
		match.TweenTileB.Play();
		
		ListAnimationTileMatch.Add(match);		
		// A set MatchAnimation makes Tap skip these tiles until the flight ends or
		// StopAllTileMatchAnimations clears it.
		a.MatchAnimation = match;
		b.MatchAnimation = match;
		a.SetState(Tile.TILE_STATE.MATCHED);
		b.SetState(Tile.TILE_STATE.MATCHED);
		
		// Create the undo match, but don't draw it yet, until tween has complete
		UndoMatch undoMatch = new UndoMatch();
		undoMatch.TileA = match.TileA;
		undoMatch.TileB = match.TileB;
		undoMatch.TileA.UndoMatch = undoMatch;
		undoMatch.TileB.UndoMatch = undoMatch;
		undoMatch.IsFlying = true;
		undoMatch.TimeMatched = Time.time;
		UndoList.Add(undoMatch);
		
		// The new entry is the newest, so the older ones move down a slot now while this one is
		// still flying in.
		UpdateUndoList();
		
		// The goal manager is not told about tutorial matches.
		if(SceneMain.Instance.TheBoardList.CurrentBoardItem != SceneMain.Instance.TheBoardList.TutorialBoardItem)
		{
			Globals.TheGoalManager.SetMatchedTile(UndoList);
		}

		if(SceneMain.Instance.CurrentLeftPanel == null)
		{
			SceneMain.Instance.ShowUndoList();
		}

		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundTileMatch);
		Invoke("PlaySoundTileMatch2", MATCH_TIME_PHASE1 - 0.1f);

		if(SceneMain.Instance.TheTutorial.TutorialMatchMessage)
		{
			SceneMain.Instance.TheTutorial.Match();
		}

		if(SceneMain.Instance.TheTutorial.TutorialLastMessage)
		{
			SceneMain.Instance.TheTutorial.LastMatch();
		}
	}

	public void PlaySoundTileMatch2()
	{
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundTileMatch2);
	}

	/// <summary>
	/// Clears MatchAnimation on every in-flight pair so its tiles can be tapped again, appends a
	/// new UndoMatch per pair with TimeMatched -1 and binds both tiles to it, then empties
	/// ListAnimationTileMatch.
	/// </summary>
	public void StopAllTileMatchAnimations()
	{
		for(int i = 0; i < ListAnimationTileMatch.Count; i++)
		{
			TilePairAnimation temp = ListAnimationTileMatch[i];
			if(temp != null)
			{
				temp.TileA.MatchAnimation = null;
				temp.TileB.MatchAnimation = null;

				UndoMatch undoMatch = new UndoMatch();
				undoMatch.TileA = temp.TileA;
				undoMatch.TileB = temp.TileB;
				undoMatch.TileA.UndoMatch = undoMatch;
				undoMatch.TileB.UndoMatch = undoMatch;
				undoMatch.TimeMatched = -1.0f; // Animation stopped, not matched
				UndoList.Add(undoMatch);
			}
		}

		ListAnimationTileMatch.Clear();
	}	

	/// <summary>
	/// Called as each undo tween finishes. A pair is settled only once both of its tweens are
	/// complete: reopened, put back under TransformTiles at OriginalPosition with scale 1, and
	/// unlinked from its UndoMatch. Settled pairs are collected and removed after the scan so the
	/// list is not changed while it is walked. Once no undo flight remains, UpdateBoard recomputes
	/// locks for the returned tiles.
	/// </summary>
	public void TweenCompletedTileUndo()
	{
		List<TilePairAnimation> finishedUndo = new List<TilePairAnimation>();

		for(int i = 0; i < ListAnimationTileUndo.Count; i++)
		{
			TilePairAnimation temp = ListAnimationTileUndo[i];
			if(temp != null)
			{
				if(temp.TweenTileA.isComplete && temp.TweenTileB.isComplete)
				{
					finishedUndo.Add(temp);
										
					temp.TileA.SetState(Tile.TILE_STATE.OPEN);
					temp.TileB.SetState(Tile.TILE_STATE.OPEN);
					temp.TileA.trans.parent = TransformTiles;
					temp.TileB.trans.parent = TransformTiles;
					temp.TileA.trans.localPosition = temp.TileA.OriginalPosition;
					temp.TileB.trans.localPosition = temp.TileB.OriginalPosition;
					temp.TileA.trans.localScale = Vector3.one;
					temp.TileB.trans.localScale = Vector3.one;
					temp.TileA.UndoMatch = null;
					temp.TileB.UndoMatch = null;
				}
			}
		}
		
		for (int i = 0; i < finishedUndo.Count; i++)
		{
			ListAnimationTileUndo.Remove(finishedUndo[i]);
		}
		
		if(ListAnimationTileUndo.Count == 0)
		{
			UpdateBoard();
		}
	}

	/// <summary>
	/// Same scheme for match flights: complete pairs lose their MatchAnimation and their UndoMatch
	/// stops flying, so UpdateUndoList now snaps them into their slots. The undo list is hidden
	/// again only when no left panel is open, no flight is left and the no-more-matches panel is
	/// not showing.
	/// </summary>
	public void TweenCompletedTileMatch()
	{
		List<TilePairAnimation> finished = new List<TilePairAnimation>();

		for(int i = 0; i < ListAnimationTileMatch.Count; i++)
		{
			TilePairAnimation temp = ListAnimationTileMatch[i];
			if(temp != null)
			{
				if(temp.TweenTileA.isComplete && temp.TweenTileB.isComplete)
				{
					finished.Add(temp);
					temp.TileA.MatchAnimation = null;
					temp.TileB.MatchAnimation = null;
					temp.TileA.UndoMatch.IsFlying = false; // It's no longer flying
				}
			}
		}
		
		for (int i = 0; i < finished.Count; i++)
		{
			ListAnimationTileMatch.Remove(finished[i]);
		}

		UpdateUndoList();

		if(SceneMain.Instance.CurrentLeftPanel == null && ListAnimationTileMatch.Count == 0 && !SceneMain.Instance.TransformPanelNoMoreMatches.gameObject.activeSelf)
		{
			SceneMain.Instance.HideUndoList();
		}
	}
	
	/// <summary>
	/// Order matters: CheckTileLocks rebuilds lock lists and MatchableList, which CheckMatchesLeft
	/// reads to decide whether play goes on, the board is rearranged, or it is finished.
	/// </summary>
	public void UpdateBoard()
	{
		UpdateUndoList();
		List<Tile> openTiles = CheckTileLocks(BoardList);
		CheckMatchesLeft(openTiles); // Check if there are any matches left on the board
	}

	/// <summary>
	/// Destroys the spring tween if one is running and does nothing otherwise.
	/// </summary>
	public void CleanSpringUndoList()
	{
		if(TweenUndoSpring != null)
		{
			TweenUndoSpring.destroy();
			TweenUndoSpring = null;
		}
	}

	/// <summary>
	/// Eases the undo list's local Y to the target over 1 s, replacing any spring in progress.
	/// </summary>
	public void SpringUndoListTo(float toPositionY)
	{
		CleanSpringUndoList();
		TweenUndoSpring = Go.to(TransformUndoList, 1, new GoTweenConfig().localPosition(new Vector3(TransformUndoList.localPosition.x, toPositionY, TransformUndoList.localPosition.z), false).setEaseType(GoEaseType.SineOut));
	}

	/// <summary>
	/// Undoes matches from the newest back to toUndoMatch inclusive, so every later match is undone
	/// with it. Example: UndoList [m1, m2, m3] and UndoTo(m2) send m3 and m2 home and keep m1. If
	/// toUndoMatch is not in the list, every entry is undone. Entries are removed only after the
	/// walk, and the tiles stay MATCHED until TweenCompletedTileUndo reopens them.
	/// </summary>
	public void UndoTo(UndoMatch toUndoMatch)
	{
		List<UndoMatch> removeList = new List<UndoMatch>();

		for(int i = UndoList.Count - 1; i >= 0; i--)
		{
			UndoMatch temp = UndoList[i];
			removeList.Add(temp);
			
			// A tile whose current cell differs from its original one goes back into its original
			// BoardTiles cell, with its position recomputed, before flying home.
			if(temp.TileA.Layer != temp.TileA.OriginalLayer || temp.TileA.Row != temp.TileA.OriginalRow  || temp.TileA.Column != temp.TileA.OriginalColumn)
			{
				// Replace originals if necessary
				temp.TileA.Layer = temp.TileA.OriginalLayer;
				temp.TileA.Row = temp.TileA.OriginalRow;
				temp.TileA.Column = temp.TileA.OriginalColumn;
				temp.TileA.CalculateOriginalPosition();
				BoardTiles[temp.TileA.Layer, temp.TileA.Row, temp.TileA.Column] = temp.TileA;
			}
			
			if(temp.TileB.Layer != temp.TileB.OriginalLayer || temp.TileB.Row != temp.TileB.OriginalRow  || temp.TileB.Column != temp.TileB.OriginalColumn)
			{
				// Replace originals if necessary
				temp.TileB.Layer = temp.TileB.OriginalLayer;
				temp.TileB.Row = temp.TileB.OriginalRow;
				temp.TileB.Column = temp.TileB.OriginalColumn;
				temp.TileB.CalculateOriginalPosition();
				BoardTiles[temp.TileB.Layer, temp.TileB.Row, temp.TileB.Column] = temp.TileB;
			}
			
			TilePairAnimation animated = new TilePairAnimation();
			animated.TileA = temp.TileA;
			animated.TileB = temp.TileB;
			// Reparented to TransformTiles so the tween target OriginalPosition is in board space;
			// z is set to MATCH_FLY_Z * 5 = -5 for the flight.
			animated.TileA.trans.parent = TransformTiles;
			animated.TileB.trans.parent = TransformTiles;
			animated.TileA.trans.SetZ(MATCH_FLY_Z * 5);
			animated.TileB.trans.SetZ(MATCH_FLY_Z * 5);
			animated.TweenTileA = new TweenSequence(animated.TileA.trans, TweenCompletedTileUndo);
			animated.TweenTileB = new TweenSequence(animated.TileB.trans, TweenCompletedTileUndo);

			// A one-second SineInOut flight to the original X and Y at UNDO_FLY_Z, back to scale
			// 1; TweenCompletedTileUndo then sets the exact OriginalPosition, z included.
			animated.TweenTileA.Add(1.0f, new GoTweenConfig().localPosition(new Vector3(animated.TileA.OriginalPosition.x, animated.TileA.OriginalPosition.y, UNDO_FLY_Z)).scale(1.0f).setEaseType(GoEaseType.SineInOut));
			animated.TweenTileB.Add(1.0f, new GoTweenConfig().localPosition(new Vector3(animated.TileB.OriginalPosition.x, animated.TileB.OriginalPosition.y, UNDO_FLY_Z)).scale(1.0f).setEaseType(GoEaseType.SineInOut));
			
			animated.TweenTileA.Play();
			animated.TweenTileB.Play();
			ListAnimationTileUndo.Add(animated);

			if(temp == toUndoMatch)
			{
				break;
			}
		}

		for (int i = 0; i < removeList.Count; i++)
		{
			UndoList.Remove(removeList[i]);
		}

		UpdateUndoList();

		if(SceneMain.Instance.TheTutorial.TutorialUndoMessage)
		{
			SceneMain.Instance.TheTutorial.Undoed();
		}
	}
	
	/// <summary>
	/// Lays out UndoList with the newest at local Y 0 and each older entry one UndoListHeight
	/// lower, and sizes the collider and scroll range to match. Example with height 40 and 3
	/// entries: collider 80 by 140 centred at Y -40, entries at 0, -40 and -80, end Y = start + 80.
	/// Flying entries keep their slot but are not moved, so their tween is left alone.
	/// </summary>
	public void UpdateUndoList()
	{
		float heightUpdate = 0;
		
		ColliderUndoList.size = new Vector3(UNDO_SPACE_WIDTH, (UndoList.Count * SceneMain.Instance.TheTileset.UndoListHeight) + (UndoList.Count == 0 ? 0.0f : 20.0f), 1.0f);
		ColliderUndoList.center = new Vector3(0.0f, UndoList.Count == 0 ? 0.0f : -((SceneMain.Instance.TheTileset.UndoListHeight / 2) * (UndoList.Count - 1)), -2.0f);

		// With one entry there is nothing to scroll, so the end equals the start.
		UndoListPositionEndY = UndoList.Count == 1 ? UndoListPositionStartY : UndoListPositionStartY + SceneMain.Instance.TheTileset.UndoListHeight * (UndoList.Count - 1);

		Vector3 theUndoScale = new Vector3(SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale, SceneMain.Instance.TheTileset.UndoScale);
		for(int i = UndoList.Count - 1; i >= 0; i--)
		{
			UndoMatch temp = UndoList[i];

			if(!temp.IsFlying)
			{
				temp.TileA.trans.parent = TransformUndoList;
				temp.TileA.trans.localPosition = new Vector3(-UNDO_TILE_OFFSET, heightUpdate, 0);
				temp.TileA.trans.localScale = theUndoScale;
				temp.TileB.trans.parent = TransformUndoList;
				temp.TileB.trans.localPosition = new Vector3(UNDO_TILE_OFFSET, heightUpdate, 0);
				temp.TileB.trans.localScale = theUndoScale;
			}

			heightUpdate -= SceneMain.Instance.TheTileset.UndoListHeight;
		}
	}

	/// <summary>
	/// Counts matchable tiles per type, with index 0 unused because types start at 1. If any type
	/// has two, play goes on and the no-more-matches panel is hidden. Otherwise it chooses between
	/// rearranging and reshuffling a stuck board, finishing a board with no unmatched tile, and
	/// showing the no-more-matches panel.
	/// </summary>
	public void CheckMatchesLeft(List<Tile> openTiles)
	{
		int[] tileCount = new int[SceneMain.Instance.TheTileset.NumTiles + 1];
		bool found = false;
		
		for(int i = 0; i < MatchableList.Count; i++)
		{
			tileCount[MatchableList[i].TileType]++;
		}

		NumMatches = 0;
		for(int i = 0; i < SceneMain.Instance.TheTileset.NumTiles + 1; i++)
		{
			if(tileCount[i] >= 2)
			{
				found = true;
				++NumMatches;
			}
		}
				
		if(!found) // We didn't find a match
		{
			var unmatchedTiles = new List<Tile>();
			int[] firstCell = null;
			int[] secondCell = null;
			bool allMatched = true;
			bool allInTwoCells = true;
			
			// If no tiles can be change, and they aren't matched, then the board is unsolvable
			for(int i = 0; i < BoardList.Count; i++)
			{
				var currentTileBoardList = BoardList[i];
				if(currentTileBoardList != null && currentTileBoardList.State != Tile.TILE_STATE.MATCHED)
				{
					allMatched = false;
					unmatchedTiles.Add(currentTileBoardList);

					// The first two distinct grid cells (row and column, any layer) among the
					// unmatched tiles are recorded, and each counter counts further tiles in that
					// same cell. allInTwoCells drops to false as soon as a tile lies outside those
					// two cells.
					if(firstCell == null)
					{
						firstCell = new int[] { currentTileBoardList.OriginalRow, currentTileBoardList.OriginalColumn, 0 };
					}
					else if(secondCell == null)
					{
						secondCell = new int[] { currentTileBoardList.OriginalRow, currentTileBoardList.OriginalColumn, 0 };
					}
					else
					{
						if(firstCell[0] == currentTileBoardList.OriginalRow && firstCell[1] == currentTileBoardList.OriginalColumn)
						{
							firstCell[2]++;
						}
						else if(secondCell[0] == currentTileBoardList.OriginalRow && secondCell[1] == currentTileBoardList.OriginalColumn)
						{
							secondCell[2]++;
						}
						else
						{
							allInTwoCells = false;
						}
					}

				}
			}
			
			// Rearranged when exactly two tiles are left, or when all unmatched tiles sit in two
			// row/column cells whose counts beyond their first tile differ. Example in BoardList
			// order A, B, A, A: counts 2 and 0, so rearranged. A, B, A, B gives 1 and 1, so the
			// panel shows instead.
			if(unmatchedTiles.Count == 2 || (firstCell != null && secondCell != null && allInTwoCells && firstCell[2] != secondCell[2]))
			{
				for(int i = 0; i < unmatchedTiles.Count; i++)
				{
					var tile = unmatchedTiles[i];
					BoardTiles[tile.Layer, tile.Row, tile.Column] = null; // Fix position in BoardTiles array
					// Unmatched tiles are laid out on layer 0, row 7, two columns apart around
					// column 17, e.g. four tiles at columns 15, 17, 19 and 21, with their original
					// cells moved too, so undo and save keep the new cells.
					tile.Layer = 0;
					tile.Row = 7;
					tile.Column = 17 - (unmatchedTiles.Count / 2) + (i * 2);

					tile.OriginalLayer = tile.Layer;
					tile.OriginalRow = tile.Row;
					tile.OriginalColumn = tile.Column;
					tile.CalculateOriginalPosition();
					BoardTiles[tile.Layer, tile.Row, tile.Column] = tile;
				}

				Shuffle(true); // Generate a new board, because this one is unsolvable
				SceneMain.Instance.ThePopupMessageBehaviour.Show(Globals.TextManager.GetText("message unsolvable"), "slider-thumb", false, false, null);
			}
			else if(allMatched)
			{
				FinishedBoard();
			}
			else
			{								
				SceneMain.Instance.ShowPanelNoMoreMatches();
			}
		}
		else
		{
			SceneMain.Instance.HidePanelNoMoreMatches(true);
		}
	}

	/// <summary>
	/// 1.85 s per tile, truncated: 144 tiles give 266.
	/// </summary>
	public int CalculateStarTime()
	{
		return (int)(NumTilesInBoard * 1.85f);
	}

	/// <summary>
	/// Records the completion on the current board item, awards stars not earned before, shows the
	/// finished panel, reports to goals, rating, leaderboards and analytics, then saves.
	/// CompletedTime keeps the best whole-second time, with -1 meaning none yet.
	/// </summary>
	public void FinishedBoard()
	{
		SceneMain.Instance.TheBoardList.CurrentBoardItem.Completed = true;
		
		if((int)BoardTime < SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedTime || SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedTime == -1)
		{
			SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedTime = (int)BoardTime;
		}
		
		// Star one for finishing, star two for no hint and no player shuffle (the automatic
		// shuffle of a stuck board does not set HasUsedShuffle), star three for no hint and a time
		// under StarTime.
		bool[] gotStar = new bool[] { true, !HasUsedHint && !HasUsedShuffle, !HasUsedHint && (int)BoardTime < StarTime };

		if(SceneMain.Instance.CurrentLeftPanel != null)
		{
			SceneMain.Instance.CurrentLeftPanel.Hide(true); // Make sure to close the undo panel, and no more panel	
		}

		// addStars holds only stars earned now for the first time, and the finished panel gets
		// that list; completeStars merges them into the item afterwards.
		bool[] addStars = new bool[] { !SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[0] && gotStar[0], !SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[1] && gotStar[1], !SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[2] && gotStar[2] };
		if(addStars[0])
		{
			SceneMain.Instance.TheStarsBehaviour.AddStars(1);
		}
		if(addStars[1])
		{
			SceneMain.Instance.TheStarsBehaviour.AddStars(1);
		}
		if(addStars[2])
		{
			SceneMain.Instance.TheStarsBehaviour.AddStars(1);
		}
		SceneMain.Instance.TheStarsBehaviour.Show(true);
		
		bool[] completeStars = new bool[] { SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[0] || gotStar[0], SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[1] || gotStar[1], SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[2] || gotStar[2] };
		
		BoardState = BOARD_STATE.COMPLETED;
		SceneMain.Instance.ShowPanelFinished(addStars);
		SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars = completeStars;

		if(SceneMain.Instance.TheBoardList.CurrentBoardItem != SceneMain.Instance.TheBoardList.TutorialBoardItem)
		{
			Globals.TheGoalManager.SetCompletedBoard(SceneMain.Instance.TheBoardList.CurrentBoardItem);
		}

		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundBoardFinished);
		SceneMain.Instance.TheTutorial.CloseTutorial();

		// Ratings
		NorvitiaNetwork.Instance.AskRate(true);

		// Login to game center to post
		SceneMain.Instance.TheStarsBehaviour.CheckLeaderboards();

		// Submit to flurry
		Dictionary<string, string> dict = new Dictionary<string, string>();
		// Time is reported as the upper edge of its 15 s bucket: 47.3 s gives 3 * 15 + 15 = 60.
		dict.Add("Time", ((int)(BoardTime / 15) * 15 + 15).ToString());
		dict.Add("Shuffles", NumShufflesUsed.ToString());
		dict.Add("Hints", NumHintsUsed.ToString());
		SceneMain.Instance.FlurryLogEventWithParameters("Completed Board - " + SceneMain.Instance.TheBoardList.CurrentBoardItem.BoardFile, dict);
		
		Globals.TheSavegame.Save(true);
	}

	/// <summary>
	/// Resets every tile still in the 9 x 16 x 36 grid, returns the active ones to the pool, and
	/// empties the grid, BoardList and UndoList. Matched tiles are still in their grid cells, so
	/// they are reset too; the animation lists and MatchableList are not touched.
	/// </summary>
	public void ClearBoard()
	{
		SpawnPool PoolMain = PoolManager.Pools["PoolMain"];
		NumTilesInBoard = 0;
		BoardList.Clear();
		
		for (int layer = 0; layer < NUM_LAYERS; layer++)
		{
			for (int row = 0; row < NUM_ROWS; row++)
			{
				for (int column = 0; column < NUM_COLUMNS; column++)
				{
					if(BoardTiles[layer, row, column] != null)
					{
						BoardTiles[layer, row, column].Reset();
						if(BoardTiles[layer, row, column].trans.gameObject.activeInHierarchy)
						{
							PoolMain.Despawn(BoardTiles[layer, row, column].trans);
						}
						BoardTiles[layer, row, column] = null;	
					}
				}
			}
		}
				
		UndoList.Clear();
	}
	
	// Shuffle, gets the board ready for a new setup
	public bool Shuffle(bool force = false)
	{
		// An empty board returns false. Unless forced, it also refuses during generation or any
		// match or undo flight.
		if(BoardList.Count == 0)
		{
			return false;
		}
		
		if(!force)
		{
			if(isGenerating)
			{
				return false;
			}
			
			if(ListAnimationTileUndo.Count != 0)
			{
				return false;
			}
			
			if(ListAnimationTileMatch.Count != 0)
			{
				return false;
			}
		}

		SelectedTile = null;

		SpawnPool PoolMain = PoolManager.Pools["PoolMain"];
		
		// Clear up undo
		for(int i = UndoList.Count - 1; i >= 0; i--)
		{
			// Matched pairs leave the board for good: they are despawned, dropped from BoardTiles
			// and BoardList, and NumTilesInBoard falls by two for each, so only unmatched tiles
			// are dealt again.
			UndoMatch temp = UndoList[i];

			// Remove tiles from the board
			BoardTiles[temp.TileA.Layer, temp.TileA.Row, temp.TileA.Column] = null;
			BoardTiles[temp.TileB.Layer, temp.TileB.Row, temp.TileB.Column] = null;

			// Remove tiles from the undo transform
			PoolMain.Despawn(temp.TileA.trans);
			PoolMain.Despawn(temp.TileB.trans);

			// Remove tiles from the board sprite collection
			BoardList.Remove(temp.TileA);
			BoardList.Remove(temp.TileB);

			temp.TileA.Reset();
			temp.TileB.Reset();
			temp.TileA = null;
			temp.TileB = null;
			NumTilesInBoard -= 2;
		}
		UndoList.Clear();
		UpdateUndoList();
		
		// Clear up tiles
		for(int i = 0; i < BoardList.Count; i++)
		{
			Tile tempTile = BoardList[i];
			tempTile.ResetForShuffle();
		}

		// GenerateBoard ends in StartBoard, where ResetScale keeps the stored fit instead of
		// fitting the smaller board. StopAllCoroutines also drops any queued match particle.
		ResetScale = true;
		StopAllCoroutines();
		StartCoroutine(GenerateBoard());
		
		// A forced shuffle, used for a stuck board, does not cost the no-shuffle star but still
		// counts in NumShufflesUsed.
		if(!force)
		{
			HasUsedShuffle = true;
		}

		++NumShufflesUsed;		
		return true;
	}
	
	/// <summary>
	/// Scores a candidate pair by counting locked tiles in either tile's ListTilesLocked that would
	/// be movable once the pair is gone. The pair is marked MATCHED by assigning State directly, so
	/// IsTileInPlay ignores it, and restored afterwards; addToLockedList is false, so no lock list
	/// changes. A tile locked by both tiles of the pair is counted twice.
	/// </summary>
	public int CalculateHowManyTilesWillBeUnlocked(Tile[] match)
	{
		int count = 0;
		Tile.TILE_STATE oldStateA = match[0].State;
		Tile.TILE_STATE oldStateB = match[1].State;
		match[0].State = Tile.TILE_STATE.MATCHED;
		match[1].State = Tile.TILE_STATE.MATCHED;

		for(int j = 0; j < match[0].ListTilesLocked.Count; j++)
		{
			if(match[0].ListTilesLocked[j].State == Tile.TILE_STATE.LOCKED)
			{
				if(CanTileBeMoved(match[0].ListTilesLocked[j], false, false))
				{
					count++;
				}				
			}
		}

		for(int j = 0; j < match[1].ListTilesLocked.Count; j++)
		{
			if(match[1].ListTilesLocked[j].State == Tile.TILE_STATE.LOCKED)
			{
				if(CanTileBeMoved(match[1].ListTilesLocked[j], false, false))
				{
					count++;
				}				
			}
		}

		match[0].State = oldStateA;
		match[1].State = oldStateB;
		
		return count;
	}

	/// <summary>
	/// True when the unordered pair of tileA and tileB is already in listMatches, so (a, b) and (b,
	/// a) count as one.
	/// </summary>
	public bool HintCheck(List<Tile[]> listMatches, Tile tileA, Tile tileB)
	{
		for(int i = 0; i < listMatches.Count; i++)
		{
			var match = listMatches[i];
			
			if((match[0] == tileA && match[1] == tileB) || (match[1] == tileA && match[0] == tileB))
			{
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Builds every unordered same-type pair from MatchableList, picks the one whose removal frees
	/// the most locked tiles, and highlights it. Ties go to the pair found first, because only a
	/// strictly larger count replaces it. HasUsedHint and NumHintsUsed change only when a pair is
	/// shown.
	/// </summary>
	public void Hint()
	{
		if(NumMatches <= 0)
		{
			SceneMain.Instance.ShowPanelNoMoreMatches();
			return;
		}
		
		List<Tile[]> listMatches = new List<Tile[]>();
		
		for(int i = 0; i < MatchableList.Count; i++)
		{
			Tile iTile = MatchableList[i];
			
			for(int j = 0; j < MatchableList.Count; j++)
			{
				Tile jTile = MatchableList[j];
				
				if(iTile == jTile)
				{
					continue;
				}
				
				if(iTile.TileType == jTile.TileType)
				{
					if(!HintCheck(listMatches, iTile, jTile))
					{
						listMatches.Add(new Tile[] { iTile, jTile });
					}
				}
			}
		}		
		
		// Loop through listMatches, and calculate which one unlocks the most tiles
		Tile[] bestMatch = null;
		int bestValue = 0;
		
		for(int i = 0; i < listMatches.Count; i++)
		{
			Tile[] match = listMatches[i];
			int tempCount = 0;
			if(bestMatch == null)
			{
				bestMatch = match;
				bestValue = CalculateHowManyTilesWillBeUnlocked(match);
			}
			
			tempCount = CalculateHowManyTilesWillBeUnlocked(match);
			
			if(tempCount > bestValue)
			{
				bestMatch = match;
				bestValue = tempCount;
			}
		}
		
		if(bestMatch != null)
		{
			bestMatch[0].SpriteTile.color = new Color(0, 1, 1, 1);
			bestMatch[1].SpriteTile.color = new Color(0, 1, 1, 1);
			bestMatch[0].CreateTweenHint();
			bestMatch[1].CreateTweenHint();

			HasUsedHint = true;
			++NumHintsUsed;

			SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundHint);

			if(SceneMain.Instance.TheTutorial.TutorialHintMessage)
			{
				SceneMain.Instance.TheTutorial.Hinted();
			}			
		}
	}
	
	/// <summary>
	/// Creates untyped tiles from the text resource at "boards/" plus fileName. Lines are split on
	/// CRLF and the first line is skipped; each line starting with "Layer" is followed by 16 row
	/// lines whose first 36 characters mark a tile with '1'. Layers are numbered in the order their
	/// headers appear, and GenerateBoard deals the types later.
	/// </summary>
	public void LoadBoard(string fileName)
	{
		ClearBoard();
		
		Globals.Log("Loading board: " + fileName);
		string[] fileRows = null;
		string currentString = string.Empty;
		int i = 0;
		int layer = 0;
		
		SpawnPool PoolMain = PoolManager.Pools["PoolMain"];

		TextAsset text = (TextAsset)Resources.Load("boards/" + fileName);
		
		fileRows = text.text.Split(new string[] {NEWLINE}, StringSplitOptions.None);
		++i;
		// GetUpperBound(0) is the last index, so the final line is never read as a header.
		for(; i < fileRows.GetUpperBound(0); i++) // Loop through each line
		{
			currentString = fileRows[i];

			if(currentString.StartsWith("Layer"))
			{
				for(int r = 0; r < NUM_ROWS; r++) // Loop through each row in a layer
				{
					++i;
					currentString = fileRows[i];
					for (int t = 0; t < NUM_COLUMNS; t++) // Loop through each tile in a row
					{
						// Any character other than '1' leaves the cell empty.
						if(currentString[t] == '1')
						{
							Transform theTileTransform = PoolMain.Spawn(PrefabTile);
							theTileTransform.parent = TransformTiles;
							theTileTransform.name = string.Format("Tile {0:D2}-{1:D2}-{2:D2}", layer, r, t);
							BoardTiles[layer, r, t] = theTileTransform.GetComponent<Tile>();
							BoardTiles[layer, r, t].Setup(layer, r, t);
							++NumTilesInBoard;
							BoardList.Add (BoardTiles[layer, r, t]);
						}
						else // No tile present
						{
							BoardTiles[layer, r, t] = null;
						}
					}
				}

				++layer;	
			}
		}	
	}
	
	/// <summary>
	/// Starts a new board unless a match or undo flight is running. GenerateBoard has no yield
	/// before its end, so StartCoroutine runs the whole generation, StartBoard included, before the
	/// lines after it; StarTime must therefore be -1 beforehand for StartBoard to compute it.
	/// </summary>
	public void CreateBoard(string board, bool screenshot = false)
	{
		if(ListAnimationTileUndo.Count != 0)
		{
			return;
		}
		
		if(ListAnimationTileMatch.Count != 0)
		{
			return;
		}
				
		LoadBoard(board);
		StarTime = -1;

		StopAllCoroutines();		
		StartCoroutine(GenerateBoard(screenshot));

		SceneMain.Instance.HidePanelFinished();
		
		// Timer, hint and shuffle flags are reset after generation, and the clock stays stopped
		// until the first match.
		StartedTime = false;
		BoardTime = 0;
		LastSetTime = 0;
		HasUsedHint = false;
		HasUsedShuffle = false;
		NumShufflesUsed = 0;
		NumHintsUsed = 0;
		BoardState = BOARD_STATE.PLAYING;
		SceneMain.Instance.TextTime.text = "00:00"; // Reset time to default
		SceneMain.Instance.TextTime.Commit();
		SceneMain.Instance.TextTimeShadow.text = "00:00"; // Reset time to default
		SceneMain.Instance.TextTimeShadow.Commit();	
		SceneMain.Instance.TheTutorial.CloseTutorial();
	}

	/// <summary>
	/// Deals tile types in pairs by working backwards: each round picks two tiles that are free
	/// among those not yet dealt, gives them one type and marks them MATCHED so they stop blocking
	/// the rest. Each pair was free while every later pair was still on the board, so matching
	/// pairs in dealing order clears it. If fewer than two tiles are free, everything is reset and
	/// dealing starts over.
	/// </summary>
	IEnumerator GenerateBoard(bool screenshot = false)
	{		
		Globals.Log("Starting Generation...");
		isGenerating = true;
		// Each slot stands for one pair of type slot % NumTiles + 1 and is used at most once.
		// Example: 144 tiles and 36 types give 36 * (144 / 72 + 1) = 108 slots, so each type can
		// be dealt up to three times for the 72 pairs needed.
		bool[] tilesUsed = new bool[SceneMain.Instance.TheTileset.NumTiles * ((NumTilesInBoard / (SceneMain.Instance.TheTileset.NumTiles * 2)) + 1)]; // We account for set tile sets, but make sizeable list to account for expanding tiles in tilesets
		List<Tile> GenerateList = new List<Tile>(BoardList);
		int failedGeneration = 0;

		for(int i = 0; i < NumTilesInBoard; i = i + 2)
		{
			// Get new random tile type
			int tileType = -1;
			while(tileType == -1)
			{
				// Draws until an unused slot comes up; slots outnumber the pairs needed, so one is
				// always left.
				int temp = kTools.Random(0, tilesUsed.Length - 1);
				if(!tilesUsed[temp])
				{
					tilesUsed[temp] = true;
					tileType = (temp % SceneMain.Instance.TheTileset.NumTiles) + 1;
				}				
			}

			// Create a matching pair
			List<Tile> openTiles = CheckTileLocks(GenerateList);
			// Locks are checked only against tiles not yet dealt; dealt tiles are MATCHED and no
			// longer block.
			if(openTiles.Count < 2)
			{								
				// We have too many locks. Restart generation.
				failedGeneration++;
				GenerateList = new List<Tile>(BoardList);
				tilesUsed = new bool[SceneMain.Instance.TheTileset.NumTiles * ((NumTilesInBoard / (SceneMain.Instance.TheTileset.NumTiles * 2)) + 1)];
				// Reset all current tiles
				ResetTileStates(Tile.TILE_STATE.NONE);
				ResetTileTypes(-1);
				i = -1; // We can use -1, because the for loop is going to add 2 to the index after executing this statement. if we don't do this the loop will break.				
			}
			else
			{
				Tile tileOne = null;
				Tile tileTwo = null;
				
				// Choose and remove pair from open tiles
				tileOne = openTiles[kTools.Random(0, openTiles.Count - 1)];
				// The first pick is removed before the second is drawn, so the pair is two
				// different tiles.
				openTiles.Remove(tileOne);
				tileTwo = openTiles[kTools.Random(0, openTiles.Count - 1)];
				openTiles.Remove(tileTwo);
				
				// Match them
				tileOne.TileType = tileType;
				tileTwo.TileType = tileType;
				tileOne.OriginalTileType = tileType;
				tileTwo.OriginalTileType = tileType;
				tileOne.State = Tile.TILE_STATE.MATCHED;
				tileTwo.State = Tile.TILE_STATE.MATCHED;
				tileOne.SetupSprite(screenshot);
				tileTwo.SetupSprite(screenshot);
				
				// Remove them from generation (this increases performance over looping each time to find locks)
				GenerateList.Remove(tileOne);
				GenerateList.Remove(tileTwo);
			}
		}
		
		// All tiles go back to OPEN, and UpdateBoard then sets the real locks for play.
		ResetTileStates(Tile.TILE_STATE.OPEN);
		UpdateBoard();
		StartBoard(screenshot);

		Globals.Log("Finished Generation!" + (failedGeneration > 0 ? " Failed " + failedGeneration + " times" : string.Empty));
		yield return null;
	}

	/// <summary>
	/// Fits and centres the board on screen and plays the intro. Unmatched tiles drop from 470
	/// units above their OriginalPosition over 0.8 s, tile i delayed by i / count s, so the last
	/// starts just under 1 s in. In screenshot mode the drop takes 0.1 s with no delay.
	/// </summary>
	public void StartBoard(bool screenshot = false)
	{
		if(BoardList.Count == 0)
		{
			return;
		}
		
		// Calculate board size. This could be replaced by LOAD, but since I don't have a proper reader (going to make one sooner or later), I have no way of saving the board's size
		if(BoardList[0] != null)
		{
			BoardSize.yMax = BoardList[0].OriginalPosition.y;
			BoardSize.yMin = BoardList[0].OriginalPosition.y;
			BoardSize.xMax = BoardList[0].OriginalPosition.x;
			BoardSize.xMin = BoardList[0].OriginalPosition.x;			
		}
		
		float updateSpeed = screenshot ? 0.1f : 0.8f;
		
		for(int i = 0; i < BoardList.Count; i++)
		{
			if(BoardList[i] != null)
			{
				if(BoardList[i].OriginalPosition.y < BoardSize.yMin)
				{
					BoardSize.yMin = BoardList[i].OriginalPosition.y;
				}
				
				if(BoardList[i].OriginalPosition.y > BoardSize.yMax)
				{
					BoardSize.yMax = BoardList[i].OriginalPosition.y;
				}
				
				if(BoardList[i].OriginalPosition.x < BoardSize.xMin)
				{
					BoardSize.xMin = BoardList[i].OriginalPosition.x;
				}
				
				if(BoardList[i].OriginalPosition.x > BoardSize.xMax)
				{
					BoardSize.xMax = BoardList[i].OriginalPosition.x;
				}
				
				// Do not animate matched tiles
				if(BoardList[i].State == Tile.TILE_STATE.MATCHED)
				{
					continue;
				}
				
				BoardList[i].trans.localPosition = BoardList[i].OriginalPosition - new Vector3(0.0f, -470.0f, 0.0f); // Move them off screen
				// Create the intro animation
				Go.to(BoardList[i].trans, updateSpeed, new GoTweenConfig().localPosition(BoardList[i].OriginalPosition, false).setEaseType(GoEaseType.CubicOut).setDelay(screenshot ? 0 : i * (1.0f / BoardList.Count)));
			}
		}
		
		float verticalScreen = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		float bottomOffset = 0.0f; // 32 was of button sprites
		// Scale that fits the board plus one tile margin on each side, less 0.01, capped at 1.0
		// (1.2 when Is4x). Example: screen 1024 by 768, board 900 by 500, tiles 60 by 80: width
		// 1024 / 1020 - 0.01 = 0.99, height 768 / 660 - 0.01 = 1.15 capped to 1.0, so 0.99 is
		// used.
		float fillWidth = SceneMain.Instance.tk2dCameraGame.ScreenExtents.width / (BoardSize.width + (SceneMain.Instance.TheTileset.TileWidth * 2)) - 0.01f;
		float fillHeight = verticalScreen / (BoardSize.height + (SceneMain.Instance.TheTileset.TileHeight * 2)) - 0.01f; // Generation offsets created boards by 32px, so we adjust it
		float fillSize = 1.0f;

		float maxBoardZoomOut = 1.0f;
		if(Globals.Is4x)
			maxBoardZoomOut = 1.2f;

		if(fillHeight > maxBoardZoomOut)
			fillHeight = maxBoardZoomOut;
		if(fillWidth > maxBoardZoomOut)
			fillWidth = maxBoardZoomOut;

		fillSize = fillWidth < fillHeight ? fillWidth : fillHeight;
		
		trans.localScale = new Vector3(fillSize, fillSize, fillSize);
		// Shifts the tiles by the negative centre of BoardSize, -(xMin + xMax) / 2 and -(yMin +
		// yMax) / 2 truncated to int, so the board's middle sits at the container origin.
		TransformTiles.localPosition = new Vector3((int)(-((BoardSize.width + BoardSize.x * 2.0f) / 2.0f)), (int)((BoardSize.height / 2.0f) - (BoardSize.height + BoardSize.y) + (bottomOffset * fillSize)), 0.0f);
		trans.localPosition = Vector3.zero;

		// The background is scaled by the inverse so it keeps its screen size as the board scales.
		float adjustBackground = 1.0f / fillSize;
		TransformBackground.localScale = new Vector3(adjustBackground, adjustBackground, adjustBackground);

		MaxZoomOut = fillSize;
		
		if(StarTime == -1)
		{
			StarTime = CalculateStarTime();
		}

		// After a shuffle the stored scales win; on any other start this fit becomes the stored
		// one.
		if(ResetScale)
		{
			ResetScale = false;
			trans.localScale = new Vector3(OriginalBoardScale, OriginalBoardScale, OriginalBoardScale);
			TransformBackground.localScale = new Vector3(OriginalBackgroundScale, OriginalBackgroundScale, OriginalBackgroundScale);
			MaxZoomOut = OriginalBoardScale;
		}
		else
		{
			OriginalBoardScale = fillSize;
			OriginalBackgroundScale = adjustBackground;
		}
		
		// Fires after 0.8 + count * (1 / count) = 1.8 s, once the last tile's drop has ended; in
		// screenshot mode after 0.1 s.
		Invoke("FinishedGenerating", updateSpeed + (screenshot ? 0 : BoardList.Count * (1.0f / BoardList.Count)));
	}

	/// <summary>
	/// Clears isGenerating and may show one of two one-time reminders, setting its flag before
	/// showing it. The background reminder is only considered when the outer HD conditions fail; if
	/// they hold but the build or board rules out the HD message, neither shows.
	/// </summary>
	private void FinishedGenerating()
	{
		isGenerating = false;

		if(!Globals.TheOptions.ShownMessageHdAvailable && Globals.IsHdDevice() && !Globals.Is4x && Globals.TheGoalManager.NumCompletedBoards >= 1 && Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
		{
			// Remind players to download HD updates 
			if(!Globals.IsStandalonePcBuild() && SceneMain.Instance.TheBoardList.CurrentBoardItem != SceneMain.Instance.TheBoardList.TutorialBoardItem)
			{
				Globals.TheOptions.ShownMessageHdAvailable = true;
				SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("MESSAGE REMINDER HD").Replace("#", Globals.GAMENAME), Globals.TextManager.GetText("Yes", string.Empty), Globals.TextManager.GetText("No", string.Empty), string.Empty, MessageBoxHdAvailableReply);
			}
		}
		else if(!Globals.TheOptions.HasChangedBackgroundTileset && !Globals.TheOptions.ShownReminderChangeBackground && Globals.TheGoalManager.NumCompletedBoards >= NUM_RATEBOARDS)
		{
			Globals.TheOptions.ShownReminderChangeBackground = true;
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("MESSAGE REMINDER BACKGROUND"), Globals.TextManager.GetText("Yes", string.Empty), Globals.TextManager.GetText("No", string.Empty), string.Empty, MessageBoxBackgroundChangeReply);
		}
	}

	public void MessageBoxHdAvailableReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			SceneMain.Instance.TheOptionsBehaviour.ButtonDownloadHD();
		}
	}

	/// <summary>
	/// On confirm, the game menu is activated first if it is hiding, then its options are opened.
	/// </summary>
	public void MessageBoxBackgroundChangeReply(MessageBoxBehaviour.MSGBOX_RESULT result)
	{
		if(result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM)
		{
			if(SceneMain.Instance.TheGameMenuBehaviour.PanelState == NorvitiaPanel.PANEL_STATE.HIDING)
			{
				SceneMain.Instance.TheGameMenuBehaviour.Activate();
			}

			SceneMain.Instance.TheGameMenuBehaviour.ButtonOptions();
		}
	}

	/// <summary>
	/// Uses SetState, unlike the direct State writes in GenerateBoard's dealing loop.
	/// </summary>
	private void ResetTileStates(Tile.TILE_STATE theState)
	{
		for(int i = 0; i < BoardList.Count; i++)
		{
			BoardList[i].SetState(theState);
		}
	}

	/// <summary>
	/// -1 marks a tile as not dealt yet; both the current and the original type are cleared.
	/// </summary>
	private void ResetTileTypes(int theType)
	{
		for(int i = 0; i < BoardList.Count; i++)
		{
			BoardList[i].TileType = theType;
			BoardList[i].OriginalTileType = theType;
		}
	}
	
	/// <summary>
	/// CheckTileLocks appends to these lists, so they must be emptied first or every call would add
	/// the same locks again.
	/// </summary>
	private void ResetListTilesLocked()
	{
		for(int i = 0; i < BoardList.Count; i++)
		{
			BoardList[i].ListTilesLocked.Clear();
			BoardList[i].ListBeingLockedBy.Clear();
		}
	}
	
	// Check locks is called when board is being generated, and after every shuffle/undo occurs
	private List<Tile> CheckTileLocks(List<Tile> checkList)
	{
		List<Tile> openTiles = new List<Tile>();
		MatchableList.Clear();
		ResetListTilesLocked();
		
		// To save on performance, we have a "GenerateList" - which is a set of boardtiles that have not been matched
		// This list is then sent to the CheckTileLocks which checks if the tiles are locked. Those tiles that aren't are placed in an "openTiles" list which is returned to the calling function.
		for(int i = 0; i < checkList.Count; i++)
		{
			Tile currentTile = checkList[i];
			
			// Tiles switch only between LOCKED and OPEN here; SELECTED and MATCHED tiles that can
			// move keep their state. openTiles gets every tile not locked, and MatchableList every
			// tile IsMatchable accepts.
			if(!CanTileBeMoved(currentTile, false, true))
			{
				currentTile.SetState(Tile.TILE_STATE.LOCKED);
			}
			else
			{
				if(currentTile.State == Tile.TILE_STATE.LOCKED)
				{
					currentTile.SetState(Tile.TILE_STATE.OPEN);
				}
			}
			
			if(currentTile.State != Tile.TILE_STATE.LOCKED)
			{
				openTiles.Add(currentTile);
			}
			
			if(currentTile.IsMatchable())
			{
				MatchableList.Add(currentTile);
			}
		}
		
		
		return openTiles;
	}
	
	/// <summary>
	/// Null cells and matched tiles do not block anything.
	/// </summary>
	public bool IsTileInPlay(Tile theTile)
	{
		if(theTile == null)
		{
			return false;
		}
		
		if(theTile.State == Tile.TILE_STATE.MATCHED)
		{
			return false;
		}

		return true;
	}
	
	/// <summary>
	/// A tile is free unless a tile in play lies on it or it is blocked on both sides. Side
	/// neighbours are two columns away on rows r-1..r+1 of the same layer, and the right side is
	/// checked only once the left is blocked. Tiles on the layer above in columns c-1..c+1 and rows
	/// r-1..r+1 lock it. Example for layer 0, row 4, column 10: left column 8, right column 12,
	/// above layer 1 columns 9 to 11, rows 3 to 5. customCheck skips the side test.
	/// </summary>
	public bool CanTileBeMoved(Tile tile, bool customCheck, bool addToLockedList)
	{
		// Save performance by storing variables locally, rather than global
		int theLayer = tile.Layer;
		int theRow = tile.Row;
		int theColumn = tile.Column;
		
		bool checkOne = false;
		bool canBeMoved = true;
		
		if(!customCheck)			
		{
			// Check one
			if(theColumn > 1)
			{
				// At columns 0 and 1 there is no left neighbour column, so the left side counts as
				// free.
				if(CanTileBeMovedCheck(addToLockedList, tile, theLayer, theRow - 1, theColumn - 2) || CanTileBeMovedCheck(addToLockedList, tile, theLayer, theRow, theColumn - 2) || CanTileBeMovedCheck(addToLockedList, tile, theLayer, theRow + 1, theColumn - 2))
				{
					checkOne = true;
				}
			}
			
			// Check two
			if(checkOne)
			{
				checkOne = false;
				// At column 33 or higher the right side counts as free.
				if(theColumn < NUM_COLUMNS - 3) 
				{
					if(CanTileBeMovedCheck(addToLockedList, tile, theLayer, theRow - 1, theColumn + 2) || CanTileBeMovedCheck(addToLockedList, tile, theLayer, theRow, theColumn + 2) || CanTileBeMovedCheck(addToLockedList, tile, theLayer, theRow + 1, theColumn + 2))
					{
						canBeMoved = false;
					}
				}
			}
		}
		
		// Check three
		if(theLayer < NUM_LAYERS - 1)
		{
			if(theColumn > 0)
			{
				// || stops at the first blocker of each group, so only that one is recorded in the
				// lock lists.
				if(CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow - 1, theColumn - 1) || CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow, theColumn - 1) || CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow + 1, theColumn - 1))
				{
					canBeMoved = false;
				}
			}
			if(theColumn < NUM_COLUMNS - 2)
			{
				if(CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow - 1, theColumn + 1) || CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow, theColumn + 1) || CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow + 1, theColumn + 1))
				{
					canBeMoved = false;
				}
			}
			if(CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow - 1, theColumn) || CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow, theColumn) || CanTileBeMovedCheck(addToLockedList, tile, theLayer + 1, theRow + 1, theColumn))
			{
				canBeMoved = false;
			}
		}
		
		return canBeMoved;
	}
	
	/// <summary>
	/// True when the cell holds a tile in play; negative rows count as empty. With doAdd, the lock
	/// is recorded both ways: the blocker's ListTilesLocked gets sourceTile and sourceTile's
	/// ListBeingLockedBy gets the blocker. Left-side blockers are recorded even when the tile ends
	/// up free, so readers of ListTilesLocked check for LOCKED themselves.
	/// </summary>
	public bool CanTileBeMovedCheck(bool doAdd, Tile sourceTile, int theLayer, int theRow, int theColumn)
	{
		if(theRow >= 0 && IsTileInPlay(BoardTiles[theLayer, theRow, theColumn]))
		{
			if(doAdd)
			{
				BoardTiles[theLayer, theRow, theColumn].ListTilesLocked.Add(sourceTile);
				sourceTile.ListBeingLockedBy.Add(BoardTiles[theLayer, theRow, theColumn]);
			}
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Formats LastSetTime as minutes and seconds without wrapping at an hour: 3725 s gives 62:05.
	/// The shadow text copies it.
	/// </summary>
	public void SetTimeText()
	{
		SceneMain.Instance.TextTime.text = string.Format("{0:00}:{1:00}", (LastSetTime / 60), LastSetTime % 60);
		SceneMain.Instance.TextTime.Commit();
		SceneMain.Instance.TextTimeShadow.text = SceneMain.Instance.TextTime.text;
		SceneMain.Instance.TextTimeShadow.Commit();
	}

	/// <summary>
	/// Play logic runs only while PLAYING.
	/// </summary>
	public void Update()
	{
		switch (BoardState)
		{
			case BOARD_STATE.PLAYING:
			{
				UpdatePlaying();
			}
			break;
		}
	}

	/// <summary>
	/// Per-frame tap detection from the mouse, the board clock and the undo-list fling.
	/// </summary>
	public void UpdatePlaying()
	{
		if(Input.GetMouseButton(0))
		{				
			LastTapTime = Time.time;
			DidTap = true;
		}
		else
		{
			// A release counts as a tap only if no drag set DidOtherGesture; LastTapTime is
			// refreshed on every held frame, so the 0.5 s test measures from the last held frame.
			if(DidTap)
			{
				if(DidTap && (Time.time - LastTapTime) < 0.5f && !DidOtherGesture)
				{
					Tap(Input.mousePosition);
				}
				
				DidTap = false;
				DidOtherGesture = false;
			}
		}

		// The clock pauses while a right panel is open.
		if(StartedTime && !IsShowingRightPanel())
		{			
			BoardTime += Time.deltaTime;
			if((int)BoardTime != LastSetTime)
			{
				LastSetTime = (int)BoardTime;			
				SetTimeText();
			}
		}

		if(UndoListVelocity != 0)
		{
			// The fling moves by velocity * deltaTime * 50 and decays toward 0 by a factor of
			// deltaTime * 5 each frame, using tk2dUITime for the time step.
			float tempDragUndoY = TransformUndoList.localPosition.y + UndoListVelocity * tk2dUITime.deltaTime * 50.0f;
			tempDragUndoY = Mathf.Clamp(tempDragUndoY, UndoListPositionStartY, UndoListPositionEndY);
			TransformUndoList.localPosition = new Vector3(TransformUndoList.localPosition.x, tempDragUndoY, TransformUndoList.localPosition.z);

			// Stop (we round it off here)
			if(UndoListVelocity > 0.1f || UndoListVelocity < -0.1f)
			{
				UndoListVelocity = Mathf.Lerp(UndoListVelocity, 0, tk2dUITime.deltaTime * 5.0f);
			}
			else
			{
				UndoListVelocity = 0;

				// Once the speed is within 0.1 it stops and Y is rounded to a whole unit, e.g.
				// 12.6 to 13 and 12.4 to 12.
				tempDragUndoY = (tempDragUndoY % 1.0f) >= 0.5f ? (int)(tempDragUndoY) + 1 : (int)(tempDragUndoY);
				TransformUndoList.localPosition = new Vector3(TransformUndoList.localPosition.x, tempDragUndoY, TransformUndoList.localPosition.z);
			}

			// The background follows the list the same way as during a drag.
			float tempBackgroundUndoHeight = UNDO_BACKGROUND_HEIGHT + (tempDragUndoY - UndoListPositionStartY);
			SpriteUndoBackground.dimensions = new Vector2(UNDO_BACKGROUND_WIDTH, tempBackgroundUndoHeight < UNDO_BACKGROUND_HEIGHT ? UNDO_BACKGROUND_HEIGHT : tempBackgroundUndoHeight);
		}
	}

	public bool IsShowingRightPanel()
	{
		return SceneMain.Instance.CurrentRightPanel != null;
	}
}
