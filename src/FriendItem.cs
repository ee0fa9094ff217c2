/*
 * A row in the friends list whose tap asks the friends panel to invite, but only if the row moved
 * under ten screen pixels vertically since the press, so scroll drags don't count. OnRelease fakes
 * a click for presses shorter than half a second when the UI item sent no click itself.
 */
using UnityEngine;

public class FriendItem : MonoBehaviour {
	
	public const float MOVE_LENGTH = 10.0f;
	
	public tk2dBaseSprite SpriteStar;
	public tk2dSlicedSprite SpriteBackground;
	public tk2dSpriteFromTexture SpriteTexture;
	public tk2dTextMesh LabelName;
	public tk2dTextMesh LabelPosition;
	public tk2dTextMesh LabelStars;
	public NorvitiaDownloadTexture DownloadTexture;
	public tk2dUIItem uiItem;
	
	private float downTime;
	/// <summary>
	/// Cleared by OnDown and set by OnClick, so a release after a real click doesn't call OnClick
	/// twice.
	/// </summary>
	private bool didClickThisFrame = false;
	private Vector3 downPosition = Vector3.zero;
	
	void OnEnable() {
		uiItem.OnDownUIItem += OnDown;
		uiItem.OnReleaseUIItem += OnRelease;
		uiItem.OnClickUIItem += OnClick;
	}
	
	void OnDisable() {
		uiItem.OnDownUIItem -= OnDown;
		uiItem.OnReleaseUIItem -= OnRelease;
		uiItem.OnClickUIItem -= OnClick;
	}
	
	void OnDown(tk2dUIItem theUIItem) {
		didClickThisFrame = false;
		downPosition = theUIItem.transform.position;
		downTime = Time.time;
	}
	
	void OnRelease(tk2dUIItem theUIItem) { //fake click
		if (!didClickThisFrame && Time.time - downTime < 0.5f)
        {
            OnClick(theUIItem);
        }
	}
	
	void OnClick(tk2dUIItem theUIItem) {
		Vector3 diff = theUIItem.transform.position - downPosition;
		// Screen pixels per camera unit: dividing by it converts the 10-pixel drag limit to camera
		// units, so it holds at any resolution.
		float pixelScale = SceneMain.Instance.CameraGame.pixelHeight/SceneMain.Instance.tk2dCameraGame.ScreenExtents.height;
		// The row's position is compared, not the pointer's, so this measures how far the list
		// scrolled during the press.
		if (Mathf.Abs(diff.y)<MOVE_LENGTH/pixelScale) {
			SceneMain.Instance.TheFriendsBehaviour.ButtonInviteFriend(this);
		}
		didClickThisFrame = true;
	}
}
