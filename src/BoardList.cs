/*
 * Builds, filters and lays out the scrolling list of boards, and routes a selection to the board
 * loader. Setup spawns pooled BoardItem objects in groups into ListAllBoardItems, whose order is
 * the display order. Load runs Setup once if it hasn't run, then lets each item read its saved
 * result. Save hands every item back to its own save. ShowList copies the items matching ListType
 * into ListCurrentBoardItems, stacks them and restores the scroll from LastScrollbarIndex.
 * SelectedBoard, LoadBoard, SetCurrentBoard and SelectNextBoard keep LastScrollbarIndex and
 * CurrentBoardItem up to date.
 */
using UnityEngine;
using System.Collections.Generic;

public class BoardList : NorvitiaPanel {
	public const string BOARD_UPSELL = "upsell";
	/// <summary>
	/// Count of boards in each daily group, and the modulus that picks today's exclusive board.
	/// ShowList also divides completion times by it, so its value 60 doubles as the minute length
	/// there, and changing it changes that formatting.
	/// </summary>
	public const int NUM_DAILY = 60;
	public const int NUM_RATE = 10;
	public const int NUM_PREMIUM = 250;

	public const float ITEM_HEIGHT = 60.0f;
	public const float LIST_OFFSET = 40.0f;
	
	public tk2dSlicedSprite SpriteBackground = null;
	
	public tk2dBaseSprite SpriteButtonListAll = null;
	public tk2dBaseSprite SpriteButtonListFinished = null;
	public tk2dBaseSprite SpriteButtonListUnfinished = null;

	public tk2dBaseSprite SpriteSelectedButtonListAll = null;
	public tk2dBaseSprite SpriteSelectedButtonListFinished = null;
	public tk2dBaseSprite SpriteSelectedButtonListUnfinished = null;
	
	public tk2dUIScrollbar Scrollbar = null;
	
	public tk2dTextMesh[] LabelButtons = null;
	
	public Transform PrefabBoardItem = null;
	public Transform TransformListParent = null;

	public tk2dUIScrollableArea ScrollableArea;

	/// <summary>
	/// Every listable item in display order. The tutorial item is never added, and of the daily
	/// exclusive group only today's item is here.
	/// </summary>
	public List<BoardItem> ListAllBoardItems = new List<BoardItem>();
	/// <summary>
	/// All daily exclusive items, today's and the rest, so an item's position equals its file
	/// number minus one.
	/// </summary>
	public List<BoardItem> ListDailyExclusiveItems = new List<BoardItem>();
	/// <summary>
	/// Filtered view rebuilt by ShowList; its indices drive LastScrollbarIndex and SelectNextBoard.
	/// </summary>
	public List<BoardItem> ListCurrentBoardItems = new List<BoardItem>();

	public static Color ITEM_UNSELECTED_1 = new Color(1.0f, 1.0f, 1.0f, 0.1f);
    public static Color ITEM_UNSELECTED_2 = new Color(1.0f, 1.0f, 1.0f, 0.0f);
	public static Color ITEM_SELECTED = new Color(186.0f / 255.0f, 28.0f / 255.0f, 42.0f / 255.0f, 1.0f);
	public static Color ITEM_DAILY = new Color(57.0f / 255.0f, 121.0f / 255.0f, 142.0f / 255.0f, 1.0f);
	public static Color ITEM_PROMO = new Color(106.0f / 255.0f, 57.0f / 255.0f, 142.0f / 255.0f, 1.0f);
	
	public BoardItem CurrentBoardItem;
	public BoardItem MessageBoxBoardItem;
	public BoardItem UpsellItem;

	public Board.LIST_TYPE ListType = Board.LIST_TYPE.ALL;
		
	/// <summary>
	/// Row to scroll to on the next ShowList. Values of 1 or less keep the list at the top; larger
	/// values put that row two rows below the top.
	/// </summary>
	public int LastScrollbarIndex = 0;
	
	public bool hasRunSetup = false;
	/// <summary>
	/// Running number shown on each item's label; groups spawned without increaseCounter don't
	/// advance it.
	/// </summary>
	public int numAddedBoards = 0;

	/// <summary>
	/// Set once premium boards have been appended, so ShowList doesn't append them a second time.
	/// </summary>
	public bool addedPremium = false;
	
	/// <summary>
	/// Ten standard boards (NUM_RATE's value) when the build limits standard boards and KulKar is
	/// off; otherwise fifty.
	/// </summary>
	public int NUM_STANDARD {
		get {
			return (Globals.HasLimitedStandardBoards() && !Globals.TheOptions.KulKar) ? NUM_RATE : 50;
		}
	}
		
	public static Color COLOR_ACTIVE = new Color(186.0f / 255.0f, 28.0f / 255.0f, 42.0f / 255.0f, 255.0f / 255.0f);
	public static Color COLOR_NOTACTIVE = new Color(36.0f / 255.0f, 36.0f / 255.0f, 36.0f / 255.0f, 255.0f / 255.0f);	
	
	public BoardItem TutorialBoardItem = null;
	
	public override Transform GetPanelTransform() {
		return SceneMain.Instance.TransformPanelRightBoards;
	}
	
	public override PANEL_TYPE GetPanelType() {
		return PANEL_TYPE.RIGHT;
	}
		
	void Start() {
		this.ShowList(this.ListType);
	}

	public override void OnShow() {
		this.ShowList(this.ListType);
		this.SetFont();
	}
	
	/// <summary>
	/// Calling it again clears both lists and spawns a fresh set of items.
	/// </summary>
	public void Setup() {
		this.SetupLists();
		this.hasRunSetup = true;
	}
	
	/// <summary>
	/// The group order here fixes the display order: leading upsell, daily exclusive group,
	/// standard, premium, regular daily group, rate, trailing upsell. Each group except standard
	/// depends on platform, registration or options.
	/// </summary>
	private void SetupLists() {
		SpawnPool pool = PoolManager.Pools["PoolMain"];
				
		// Clearing only drops references; items already spawned are not despawned here.
		this.ListAllBoardItems.Clear();
		this.ListDailyExclusiveItems.Clear();
		this.numAddedBoards = 0;

		
		// Tutorial Board
		Transform trans = pool.Spawn(this.PrefabBoardItem);
		// The tutorial item is spawned and hidden but kept out of ListAllBoardItems, so the list
		// never shows it and Load and Save never touch it.
		this.TutorialBoardItem = trans.GetComponent<BoardItem>();
		this.TutorialBoardItem.BoardFile = "standard/tutorial";		
		this.TutorialBoardItem.gameObject.SetActive(false);

		// Upsell/Promo Board
		if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo || NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Blackberry) {
			this.AddUpsellItem();
		}
		
		// daily
		if (NorvitiaPlatform.registrationType != NorvitiaPlatform.RegistrationType.Full && !Globals.IsTrialMode()) {
			// In these builds the 60 daily boards form the exclusive group. All go to
			// ListDailyExclusiveItems, only today's joins the main list, and the numbering counter
			// is left unchanged.
			this.SetupListsCode(pool, NUM_DAILY, "daily/daily-", true, false);
		}

		// standard
		this.SetupListsCode(pool, this.NUM_STANDARD, "standard/", false, true);

		// premium
		this.AddPremiumBoards();

		// daily		
		if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full || Globals.IsTrialMode()) {
			// In full or trial builds the same 60 daily files become ordinary numbered boards
			// instead.
			this.SetupListsCode(pool, NUM_DAILY, "daily/daily-", false, true);
		}
				
		// add rate boards
		this.AddRateBoards(false);

		// Upsell/Promo Board
		if (NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Demo && !Globals.TheOptions.KulKar && NorvitiaPlatform.platformType != NorvitiaPlatform.PlatformType.Blackberry) {
			this.AddUpsellItem();
		}
	}
	
	/// <summary>
	/// The upsell item uses BOARD_UPSELL as its file, which ShowList and SelectedBoard recognize to
	/// color it and to open the upgrade path instead of a board.
	/// </summary>
	public void AddUpsellItem() {
		SpawnPool pool = PoolManager.Pools["PoolMain"];

		Transform trans = pool.Spawn(this.PrefabBoardItem);
		this.UpsellItem = trans.GetComponent<BoardItem>();
		this.UpsellItem.BoardFile = BOARD_UPSELL;
		this.UpsellItem.SpriteBoard.SetSprite(SceneMain.Instance.SpriteCollectionMain, "info");
		this.UpsellItem.TextBoardNumber.text = Globals.TextManager.GetText("BOARD UPSELL");
		// maxChars is matched to the text length before Commit, so the mesh has room for every
		// character.
		this.UpsellItem.TextBoardNumber.maxChars = this.UpsellItem.TextBoardNumber.text.Length;
		this.UpsellItem.TextBoardNumber.Commit();
		this.ListAllBoardItems.Add(this.UpsellItem);
		
		TextBehavior text = this.UpsellItem.TextBoardNumber.gameObject.AddComponent<TextBehavior>();
		text.TextID = "BOARD UPSELL";
		
		this.UpsellItem.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Doesn't check addedPremium itself, so each call whose condition holds appends another 250
	/// items; ShowList guards its call with the flag.
	/// </summary>
	public void AddPremiumBoards() {
		// check if premium boards should be loaded
		if (Globals.TheOptions.KulKar || NorvitiaPlatform.registrationType == NorvitiaPlatform.RegistrationType.Full || Globals.IsTrialMode()) {
			SpawnPool pool = PoolManager.Pools["PoolMain"];

			this.SetupListsCode(pool, NUM_PREMIUM, "premium/premium-", false, true);
			
			// Once premium boards exist, the upsell item leaves the list and returns to the pool.
			// The reference is cleared so later checks see no upsell.
			if (this.UpsellItem != null && this.ListAllBoardItems.Contains(this.UpsellItem)) {
				this.ListAllBoardItems.Remove(this.UpsellItem);
				pool.Despawn(this.UpsellItem.trans);
				this.UpsellItem = null;
			}
						
			this.addedPremium = true;
		}
	}
	
	/// <summary>
	/// When called after setup, the rate boards land after everything already listed. With
	/// ratedJustNow, the upsell item is then moved behind them so it ends up last.
	/// </summary>
	public void AddRateBoards(bool ratedJustNow) {
		if (Globals.TheOptions.DidRate) {
			this.SetupListsCode(PoolManager.Pools["PoolMain"], NUM_RATE, "rate/rate-", false, true);
		}
		
		if (ratedJustNow && this.UpsellItem != null) {
			// move board to last
			this.ListAllBoardItems.Remove(this.UpsellItem);
			this.ListAllBoardItems.Add(this.UpsellItem);
		}
	}
	
	/// <summary>
	/// Spawns count items for files path+001 onward. isDailyExclusive routes them into the
	/// exclusive group, and increaseCounter decides whether each item advances numAddedBoards.
	/// </summary>
	private void SetupListsCode(SpawnPool pool, int count, string path, bool isDailyExclusive, bool increaseCounter) {
		NorvitiaSave save = new NorvitiaSave();
		
		tk2dFontData fontData = (Globals.GameLanguage == Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH) ? SceneMain.Instance.FontNormal : SceneMain.Instance.FontNormal26;
		
		// Today's exclusive index is day of year modulo 60; for example, day 75 gives 15, which is
		// file daily-016.
		int exclusiveDailyBoardIndex = System.DateTime.Now.DayOfYear % NUM_DAILY;
		
		for (int i = 0; i < count; i++) {
			Transform trans = pool.Spawn(this.PrefabBoardItem);
			BoardItem theBoardItem = trans.GetComponent<BoardItem>();
			// File numbers are one-based and padded to three digits; for example, path
			// premium/premium- with i 11 gives premium/premium-012.
			theBoardItem.BoardFile = path + (i + 1).ToString().PadLeft(3, '0');
			// The sprite name is the file with its folder removed and any remaining slash turned
			// into a dash: standard/007 becomes 007, and daily/daily-001 becomes daily-001.
			theBoardItem.SpriteBoard.SetSprite(theBoardItem.BoardFile.Replace("standard/", string.Empty).Replace("premium/", string.Empty).Replace("daily/", string.Empty).Replace("rate/", string.Empty).Replace("/", "-"));
			// The label uses the counter before the increment below, so the first counted board
			// reads 1.
			theBoardItem.TextBoardNumber.text = (this.numAddedBoards + 1).ToString();
			theBoardItem.TextBoardNumber.maxChars = theBoardItem.TextBoardNumber.text.Length;
			theBoardItem.TextBoardNumber.Commit();
			
			theBoardItem.IsDailyExclusive = isDailyExclusive;
			
			if (isDailyExclusive) {
				this.ListDailyExclusiveItems.Add(theBoardItem);
				if (i == exclusiveDailyBoardIndex) {
					this.ListAllBoardItems.Add(theBoardItem);
				}
			} else {
				this.ListAllBoardItems.Add(theBoardItem);
			}
			
			if (increaseCounter) {
				this.numAddedBoards++;
			}
					
			theBoardItem.gameObject.SetActive(false);
			
			// Exclusive items show localized text instead of a number. Nothing is loaded in this
			// method, so ShowList sets this text again from the loaded result.
			if (isDailyExclusive) {
				if (theBoardItem.Completed) {
					theBoardItem.TextBoardNumber.text = Globals.TextManager.GetText("daily exclusive");
				} else {
					theBoardItem.TextBoardNumber.text = Globals.TextManager.GetText("daily exclusive") + "\n" + Globals.TextManager.GetText("only available today");
				}
				
				theBoardItem.TextBoardNumber.font = fontData;
				theBoardItem.TextBoardNumber.maxChars = theBoardItem.TextBoardNumber.text.Length;
				theBoardItem.TextBoardNumber.Commit();
				
				//Daily exclusive boards are removed if not on the current day.
				if (i != exclusiveDailyBoardIndex) {					
					string thePath = theBoardItem.BoardFile.Replace("/", "-");
					save.DeleteKey("s.b." + thePath);				
				}
			}
			
		}
	}

	/// <summary>
	/// Swaps the button label fonts for the current language, committing only labels whose font
	/// actually changed.
	/// </summary>
	public void SetFont() {
		tk2dFontData fontData = (Globals.GameLanguage == Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH) ? SceneMain.Instance.FontNormal : SceneMain.Instance.FontNormal26;
		foreach (tk2dTextMesh label in this.LabelButtons) {
			if (label == null) {
				continue;
			}

			if (label.font != fontData) {
				label.font = fontData;
				label.Commit();
			}
		}
		if (this.UpsellItem != null) {
			this.UpsellItem.TextBoardNumber.font = fontData;
		}
	}
	
	/// <summary>
	/// Compares by reference; the index equals the file number minus one, and -1 means the item is
	/// not exclusive.
	/// </summary>
	public int GetDailyExclusiveBoardIndex(BoardItem theBoard) {
		for (int i = 0; i < this.ListDailyExclusiveItems.Count; i++) {
			if (this.ListDailyExclusiveItems[i] == theBoard) {
				return i;
			}
		}
		return -1;
	}
	
	/// <summary>
	/// Matches the full file path, e.g. daily/daily-005; returns null when no exclusive item has
	/// it.
	/// </summary>
	public BoardItem FindDailyExclusiveBoard(string thePath) {
		for (int i = 0; i < this.ListDailyExclusiveItems.Count; i++) {
			BoardItem boardItem = this.ListDailyExclusiveItems[i];
			if (boardItem.BoardFile == thePath) {
				return boardItem;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Counts only the main list, so of the exclusive group only today's board can count.
	/// </summary>
	public int CountNumAllStarsCompletedBoards() {
		int count = 0;

		for (int j = 0; j < this.ListAllBoardItems.Count; j++) {
			BoardItem theBoardItem = this.ListAllBoardItems[j];
			
			if (theBoardItem.CompletedStars[0] && theBoardItem.CompletedStars[1] && theBoardItem.CompletedStars[2]) {
				count++;
			}
		}
		
		return count;
	}
		
	/// <summary>
	/// The index is into ListAllBoardItems, which matches the shown rows only under the ALL filter.
	/// If no item has the file, CurrentBoardItem stays unchanged and the index equals the list
	/// count. Indices up to 3 reset to 0; index 7 later makes ShowList scroll by 5 rows.
	/// </summary>
	public void SetCurrentBoard(string file) {
		int i = 0;

		for (i = 0; i < this.ListAllBoardItems.Count; i++) {
			BoardItem theBoardItem = this.ListAllBoardItems[i];
			
			if (theBoardItem.BoardFile == file) {
				this.CurrentBoardItem = theBoardItem;
				break;
			}	
		}

		this.MarkSelectedBoard();			
		
		this.LastScrollbarIndex = i;
		if (i <= 3) {
			this.LastScrollbarIndex = 0;
		}
	}
	
	public void Load (bool checkIcloud) {
		if (!this.hasRunSetup) {
			this.Setup();
		}	
	
		for (int j = 0; j < this.ListAllBoardItems.Count; j++) {
			BoardItem theBoardItem = this.ListAllBoardItems[j];
			theBoardItem.Load(checkIcloud);
		}
	}
	
	/// <summary>
	/// Each item writes only when completed, so unfinished boards leave their stored keys
	/// untouched.
	/// </summary>
	public void Save() {
		for (int j = 0; j < this.ListAllBoardItems.Count; j++) {
			BoardItem theBoardItem = this.ListAllBoardItems[j];
			theBoardItem.Save();
		}
	}
	
	public void ShowList(Board.LIST_TYPE theListType) {
		this.ListType = theListType;
		
		// add premium boards if kulkar is in system
		if (!this.addedPremium && Globals.TheOptions.KulKar) {
			this.AddPremiumBoards();
		}
				
		//reset scrollarea
		this.ScrollableArea.StopScrolling();
		
		//marks selected menu item
		this.SpriteButtonListAll.gameObject.SetActive(false);	
		this.SpriteButtonListFinished.gameObject.SetActive(false);
		this.SpriteButtonListUnfinished.gameObject.SetActive(false);

		this.SpriteSelectedButtonListAll.gameObject.SetActive(false);	
		this.SpriteSelectedButtonListFinished.gameObject.SetActive(false);
		this.SpriteSelectedButtonListUnfinished.gameObject.SetActive(false);
		
		// The chosen tab gets its selected sprite and the other two tabs their normal sprites; any
		// other list type leaves all six hidden.
		if (this.ListType == Board.LIST_TYPE.ALL) {
			this.SpriteSelectedButtonListAll.gameObject.SetActive(true);
			this.SpriteButtonListFinished.gameObject.SetActive(true);
			this.SpriteButtonListUnfinished.gameObject.SetActive(true);
		} else if (this.ListType == Board.LIST_TYPE.FINISHED) {
			this.SpriteSelectedButtonListFinished.gameObject.SetActive(true);
			this.SpriteButtonListAll.gameObject.SetActive(true);
			this.SpriteButtonListUnfinished.gameObject.SetActive(true);
		} else if (this.ListType == Board.LIST_TYPE.UNFINISHED) {
			this.SpriteSelectedButtonListUnfinished.gameObject.SetActive(true);
			this.SpriteButtonListAll.gameObject.SetActive(true);
			this.SpriteButtonListFinished.gameObject.SetActive(true);
		}
		
		SpawnPool pool = PoolManager.Pools["PoolMain"];

		this.ListCurrentBoardItems.Clear();
		// Items are reused, not respawned. Filtered-out items are parked under the pool's
		// transform and hidden, keeping their loaded results for the next filter.
		for (int k = 0; k < this.ListAllBoardItems.Count; k++) {
			BoardItem theBoardItem = this.ListAllBoardItems[k];
			
			if (this.ListType == Board.LIST_TYPE.ALL) {
				this.ListCurrentBoardItems.Add(theBoardItem);
			} else if (this.ListType == Board.LIST_TYPE.FINISHED && theBoardItem.Completed) {
				this.ListCurrentBoardItems.Add(theBoardItem);
			} else if (this.ListType == Board.LIST_TYPE.UNFINISHED && !theBoardItem.Completed) {
				this.ListCurrentBoardItems.Add(theBoardItem);
			} else {
				// despawn boards not in the list
				theBoardItem.trans.parent = pool.transform;
				theBoardItem.trans.gameObject.SetActive(false);
			}
		}
		
		tk2dFontData fontData = (Globals.GameLanguage == Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH) ? SceneMain.Instance.FontNormal : SceneMain.Instance.FontNormal26;
		
		// spawn sorted boards
		float theY = 0.0f;

		// Rows stack downward from y 0 in steps of ITEM_HEIGHT, so the fourth row sits at -180 and
		// is named Item-003.
		for (int j = 0; j < this.ListCurrentBoardItems.Count; j++) {
			BoardItem theBoardItem = this.ListCurrentBoardItems[j];

			theBoardItem.trans.parent = this.TransformListParent;
			theBoardItem.trans.name = "Item-" + j.ToString().PadLeft(3, '0');
			theBoardItem.trans.localPosition = new Vector3(0.0f, theY, 0.0f);
			theBoardItem.trans.gameObject.SetActive(true);
			// Even rows show a faint background and odd rows hide theirs. The daily, upsell and
			// selection steps below override this color.
			theBoardItem.SpriteBackground.color = (j % 2 == 0) ? ITEM_UNSELECTED_1 : ITEM_UNSELECTED_2;
			theBoardItem.SpriteBackground.gameObject.SetActive(j % 2 == 0);
						
			// board completed info
			if (theBoardItem.Completed) {
				// CompletedTime is split by NUM_DAILY (60) into two fields; for example, 125 shows
				// 02:05.
				theBoardItem.TextBestTime.text = string.Format("{0:00}:{1:00}", theBoardItem.CompletedTime / NUM_DAILY, theBoardItem.CompletedTime % NUM_DAILY);
				theBoardItem.TextBestTime.maxChars = theBoardItem.TextBestTime.text.Length;
				theBoardItem.TextBestTime.Commit();
				theBoardItem.SpriteClock.gameObject.SetActive(true);
				
				theBoardItem.SpriteStar1.gameObject.SetActive(true);
				theBoardItem.SpriteStar2.gameObject.SetActive(true);
				theBoardItem.SpriteStar3.gameObject.SetActive(true);
				
				// Every completed board shows all three stars, each lit or dim according to its
				// saved flag.
				theBoardItem.SpriteStar1.SetSprite(theBoardItem.CompletedStars[0] ? "star-list-on" : "star-list-off");
				theBoardItem.SpriteStar2.SetSprite(theBoardItem.CompletedStars[1] ? "star-list-on" : "star-list-off");
				theBoardItem.SpriteStar3.SetSprite(theBoardItem.CompletedStars[2] ? "star-list-on" : "star-list-off");
			} else {
				theBoardItem.TextBestTime.text = string.Empty;
				theBoardItem.TextBestTime.maxChars = theBoardItem.TextBestTime.text.Length;
				theBoardItem.TextBestTime.Commit();
				theBoardItem.SpriteClock.gameObject.SetActive(false);
				
				theBoardItem.SpriteStar1.gameObject.SetActive(false);
				theBoardItem.SpriteStar2.gameObject.SetActive(false);
				theBoardItem.SpriteStar3.gameObject.SetActive(false);
			}

			// daily exclusive board info
			if (theBoardItem.IsDailyExclusive) {
				theBoardItem.SpriteBackground.color = ITEM_DAILY;
				theBoardItem.SpriteBackground.gameObject.SetActive(true);
				
				if (theBoardItem.Completed) {
					theBoardItem.TextBoardNumber.text = Globals.TextManager.GetText("daily exclusive");
				} else {
					theBoardItem.TextBoardNumber.text = Globals.TextManager.GetText("daily exclusive") + "\n" + Globals.TextManager.GetText("only available today");
				}
				
				theBoardItem.TextBoardNumber.font = fontData;
				theBoardItem.TextBoardNumber.maxChars = theBoardItem.TextBoardNumber.text.Length;
				theBoardItem.TextBoardNumber.Commit();
				
				// On small 4:3 screens the single-line completed text is scaled to 0.6. Otherwise
				// the scale goes back to one, since a reused item may still carry the smaller
				// scale.
				if (theBoardItem.Completed && Globals.IsAspectRatio43andSmall()) {
					theBoardItem.TextBoardNumber.transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
				} else {
					theBoardItem.TextBoardNumber.transform.localScale = Vector3.one;
				}
			}

			// upsell item
			if (theBoardItem.BoardFile == BoardList.BOARD_UPSELL) {
				theBoardItem.SpriteBackground.color = ITEM_PROMO;
				theBoardItem.SpriteBackground.gameObject.SetActive(true);
			}
			
			theY -= ITEM_HEIGHT;
		}

		// Content length is the rows plus 47 units; for example, 70 items give 4247. The visible
		// length is the screen height minus LIST_OFFSET.
		this.ScrollableArea.ContentLength = ITEM_HEIGHT * this.ListCurrentBoardItems.Count + 47.0f;
		this.ScrollableArea.VisibleAreaLength = SceneMain.Instance.tk2dCameraGame.ScreenExtents.height - BoardList.LIST_OFFSET;

		// Scrolls so the remembered row sits two rows below the top: index 5 gives 3 rows, or 180
		// units, and index 0 or 1 stays at the top.
		ExtensionTransform.SetY(this.ScrollableArea.contentContainer.transform, ITEM_HEIGHT * (this.LastScrollbarIndex <= 1 ? 0 : this.LastScrollbarIndex - 2));

		this.ScrollableArea.UpdateScrollbarPosition();
		// Turns a fixed 25-unit wheel step into a fraction of the content, about 0.0059 for a
		// length of 4247.
		this.Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25 / this.ScrollableArea.ContentLength;

		// Runs last, so the selection color wins over striping and over the daily and upsell
		// colors.
		this.MarkSelectedBoard();
	}
	
	/// <summary>
	/// forceOpen skips the hiding check; SelectNextBoard relies on this. During a timed game the
	/// load waits for a yes/no reply, with the target held in MessageBoxBoardItem for
	/// MessageBoxLoadBoardReply.
	/// </summary>
	public void SelectedBoard(BoardItem boardItem, bool forceOpen) {
		if (!forceOpen && this.PanelState == PANEL_STATE.HIDING) {
			return;
		}

		if (boardItem.BoardFile == BoardList.BOARD_UPSELL) {
			SceneMain.Instance.TheGameMenuBehaviour.ButtonUpgrade();
		} else if (SceneMain.Instance.TheBoard.BoardState == Board.BOARD_STATE.PLAYING && SceneMain.Instance.TheBoard.StartedTime) {
			this.MessageBoxBoardItem = boardItem;
			SceneMain.Instance.TheMessageBoxBehaviour.Show(MessageBoxBehaviour.MSGBOX_TYPE.YES_NO, Globals.TextManager.GetText("message load board"), Globals.TextManager.GetText("Yes"), Globals.TextManager.GetText("No"), string.Empty, this.MessageBoxLoadBoardReply);
		} else {
			this.LoadBoard(boardItem);
		}
	}
	
	private void LoadBoard(BoardItem boardItem) {
		// IndexOf searches the filtered list and gives -1 for an item outside it, which ShowList
		// then treats as the top.
		this.LastScrollbarIndex = this.ListCurrentBoardItems.IndexOf(boardItem);

		this.CurrentBoardItem = boardItem;
		this.MarkSelectedBoard();
		
		SceneMain.Instance.TheBoard.Show();
		SceneMain.Instance.TheBoard.CreateBoard(boardItem.BoardFile, false);
		
		// Closes the list panel after a load only while it is showing, and reactivates a showing
		// left panel.
		if (this.PanelState == PANEL_STATE.SHOWING) {
			this.Hide(true);
			SceneMain.Instance.TheGameMenuBehaviour.DeactivateActiveButton();
			SceneMain.Instance.TheGameMenuBehaviour.ButtonClose();
		}
		
		if (SceneMain.Instance.CurrentLeftPanel != null && SceneMain.Instance.CurrentLeftPanel.PanelState == PANEL_STATE.SHOWING) {
			SceneMain.Instance.CurrentLeftPanel.Activate();
		}
		
		SceneMain.Instance.TransformPanelRightStartup.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Any result other than CONFIRM loads nothing and leaves MessageBoxBoardItem set.
	/// </summary>
	public void MessageBoxLoadBoardReply(MessageBoxBehaviour.MSGBOX_RESULT result) {
		if (result == MessageBoxBehaviour.MSGBOX_RESULT.CONFIRM) {
			this.LoadBoard(this.MessageBoxBoardItem);
			this.MessageBoxBoardItem = null;
		}
	}
	
	/// <summary>
	/// Only paints the new selection; a previous selection keeps its color until the next ShowList
	/// restripes the rows.
	/// </summary>
	public void MarkSelectedBoard() {
		if (this.CurrentBoardItem != null) {
			this.CurrentBoardItem.SpriteBackground.color = ITEM_SELECTED;
			this.CurrentBoardItem.SpriteBackground.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Switches to the ALL filter and restores the current board there first, so "next" follows the
	/// full list order. With nothing current, i stays -1 and nothing is selected.
	/// </summary>
	public void SelectNextBoard() {
		int i = -1;
		
		// list all
		if (this.CurrentBoardItem != null) {
			string boardFile = this.CurrentBoardItem.BoardFile;
			this.ButtonListAll();
			this.SetCurrentBoard(boardFile);
		}
		
		// The tutorial item isn't in the list, so i starts at 0, or at 1 when the upsell item
		// leads, and the increment below picks index 1 or 2.
		if (CurrentBoardItem == this.TutorialBoardItem) {
			i = (this.ListCurrentBoardItems[0] == this.UpsellItem ? 1 : 0);
		} else if (this.CurrentBoardItem != null) {
			i = this.ListCurrentBoardItems.IndexOf(this.CurrentBoardItem);
		}
		
		if (i != -1) {
			i++;
			if (i >= this.ListCurrentBoardItems.Count) {
				i = 0;
			}

			// skip upsell
			if (this.ListCurrentBoardItems[i] != null && this.ListCurrentBoardItems[i].BoardFile == BOARD_UPSELL) {
				i++;
				if (i >= this.ListCurrentBoardItems.Count) {
					i = 0;
				}
			}
			
			this.SelectedBoard(this.ListCurrentBoardItems[i], true);
			
			// Same top-of-list rule as SetCurrentBoard: indices up to 3 reset to 0. This overrides
			// the index LoadBoard stored.
			this.LastScrollbarIndex = i;
			if (i <= 3) {
				this.LastScrollbarIndex = 0;
			}
		}
	}
		
	/// <summary>
	/// Each tab resets the remembered row, so the new filter opens at the top.
	/// </summary>
	public void ButtonListAll() {
		this.LastScrollbarIndex = 0;
		this.ShowList(Board.LIST_TYPE.ALL);
	}
	
	public void ButtonListFinished() {
		this.LastScrollbarIndex = 0;
		this.ShowList(Board.LIST_TYPE.FINISHED);
	}
	
	public void ButtonListUnfinished() {
		this.LastScrollbarIndex = 0;
		this.ShowList(Board.LIST_TYPE.UNFINISHED);
	}
}
