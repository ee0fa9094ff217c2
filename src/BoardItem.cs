using UnityEngine;

/// <summary>
/// One row in the board list. It holds a board's file path and saved progress, and turns a short
/// tap into a board selection.
/// </summary>
public class BoardItem : NorvitiaMonoBehaviour {
	public const float MOVE_LENGTH = 10.0f;
	
	public tk2dSlicedSprite SpriteBackground = null;
	
	public tk2dTextMesh TextBoardNumber = null;
	public tk2dTextMesh TextBestTime = null;
	public tk2dBaseSprite SpriteBoard = null;
		
	public tk2dBaseSprite SpriteStar1;
	public tk2dBaseSprite SpriteStar2;
	public tk2dBaseSprite SpriteStar3;
	public tk2dBaseSprite SpriteClock;

	public tk2dUIItem uiItem;
	
	private float downTime;	
	private bool didClickThisFrame;
	
	private Vector3 downPosition = Vector3.zero;
	
	public bool Completed = false;
	public bool IsDailyExclusive = false;
	public string BoardFile = string.Empty;
	public bool[] CompletedStars = new bool[3] { false, false, false };
	public int CompletedTime = -1;

	/// <summary>
	/// Handlers are attached on enable and removed on disable, so pooled items that get despawned
	/// and respawned never subscribe twice.
	/// </summary>
	void OnEnable() {
		this.uiItem.OnDownUIItem += this.OnDown;
		this.uiItem.OnReleaseUIItem += this.OnRelease;
		this.uiItem.OnClickUIItem += this.OnClick;
	}
	
	void OnDisable() {		
		this.uiItem.OnDownUIItem -= this.OnDown;
		this.uiItem.OnReleaseUIItem -= this.OnRelease;
		this.uiItem.OnClickUIItem -= this.OnClick;
	}
	
	/// <summary>
	/// The press position and time are recorded here so release and click can tell a tap from a
	/// scroll drag.
	/// </summary>
	void OnDown(tk2dUIItem theUIItem) {
		this.didClickThisFrame = false;
		this.downPosition = theUIItem.transform.position;
		this.downTime = Time.time;
	}	
	
	/// <summary>
	/// A release shorter than 0.5 s counts as a click unless OnClick already fired this frame, so
	/// one tap selects only once.
	/// </summary>
	void OnRelease(tk2dUIItem theUIItem) {
		// have we not clicked this frame, and have we pressed for less than the max click duration?
		if (!this.didClickThisFrame && ((Time.time - this.downTime) < 0.5f)) {
			this.OnClick(theUIItem);
		}
	}	
	
	/// <summary>
	/// The item's own movement since press is compared with MOVE_LENGTH in screen pixels. The scale
	/// is pixels per camera unit, so dividing by it gives the limit in camera units, and a list
	/// scroll does not count as a selection.
	/// </summary>
	void OnClick(tk2dUIItem theUIItem) {
		Vector3 moveVector = theUIItem.transform.position - this.downPosition;
		
		float scale = SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		
		if (Mathf.Abs(moveVector.y) < MOVE_LENGTH / scale) {
			SceneMain.Instance.TheBoardList.SelectedBoard(this, false);
		}

		this.didClickThisFrame = true;
	}
	
	/// <summary>
	/// The save key is "s.b." plus the board path with '/' replaced by '-'. For example,
	/// "standard/001" becomes "s.b.standard-001". A stored -1 means no record and leaves the item
	/// unchanged.
	/// </summary>
	public void Load(bool checkIcloud) {	
		string thePath = this.BoardFile.Replace("/", "-");
			
		int value = Globals.TheSavegame.save.GetInt("s.b." + thePath, -1, checkIcloud, true);
		this.SetSaveInt(value);
	}
	
	/// <summary>
	/// Unfinished boards are never written, so a missing key is what marks them as not played.
	/// </summary>
	public void Save() {		
		if (!this.Completed) {
			return;
		}
		
		string thePath = this.BoardFile.Replace("/", "-");
		Globals.TheSavegame.save.SetInt("s.b." + thePath, this.GetSaveInt());
	}
	
	/// <summary>
	/// Each star sets one decimal digit above the time. All three stars with time 125 give
	/// 111000125. Time is read back only from the last five digits, so it must stay below 100000 to
	/// round-trip.
	/// </summary>
	public int GetSaveInt() {
		return (this.CompletedStars[2] ? 1 : 0) * 100000000 + (this.CompletedStars[1] ? 1 : 0) * 10000000 + (this.CompletedStars[0] ? 1 : 0) * 1000000 + this.CompletedTime;		
	}
	
	/// <summary>
	/// The value is padded to 9 digits so fixed offsets work. 1000125 becomes "001000125", which
	/// gives star 1 on, stars 2 and 3 off, and time 125. The digit at index 3 is never read. A
	/// parse failure leaves the item as it was.
	/// </summary>
	public void SetSaveInt(int theValue) {
		if (theValue == -1) {
			return;
		}

		string value = theValue.ToString().PadLeft(9, '0');
		
		try {
			this.CompletedTime = int.Parse(value.Substring(4));
			this.CompletedStars[2] = int.Parse(value.Substring(0, 1)) == 1;
			this.CompletedStars[1] = int.Parse(value.Substring(1, 1)) == 1;
			this.CompletedStars[0] = int.Parse(value.Substring(2, 1)) == 1;
			this.Completed = true;
		} catch (System.Exception) {
		}
	}
}
