/*
 * A tileset entry in the options list that highlights itself when it is the current tileset, and
 * selects itself on a tap but not on a scroll.
 */
using UnityEngine;

public class TilesetItem : MonoBehaviour
{
	public const float MOVE_LENGTH			= 10.0f;

	public	string				Tileset							= string.Empty;
	
	public	tk2dSlicedSprite	SpriteSelected;
	public	tk2dUIItem			uiItem;
	
	private	Vector3				downPosition					= Vector3.zero;
	private	float				downTime						= 0.0f;
	private	bool				didClickThisFrame				= false;

	void Start()
	{
		bool theSelection								= (Globals.TheOptions.Tileset == this.Tileset);
		if(theSelection)
		{
			SceneMain.Instance.TheOptionsBehaviour.CurrentTilesetItem	= this;
		}
		SpriteSelected.gameObject.SetActive(theSelection);
	}

	void OnEnable()
	{
		uiItem.OnDownUIItem					+= OnDown;
		uiItem.OnReleaseUIItem				+= OnRelease;
		uiItem.OnClickUIItem				+= OnClick;
	}

	void OnDisable()
	{
		uiItem.OnDownUIItem					-= OnDown;
		uiItem.OnReleaseUIItem				-= OnRelease;
		uiItem.OnClickUIItem				-= OnClick;
	}

	private void OnDown(tk2dUIItem theUIItem)
	{
		didClickThisFrame					= false;
		downPosition						= theUIItem.transform.position;
		downTime							= Time.time;
	}
	
	private void OnRelease(tk2dUIItem theUIItem)
	{
		// no click registered yet and the press was short
		if(!didClickThisFrame && (Time.time - downTime < 0.5f))
		{
			OnClick(theUIItem);
		}
	}

	private void OnClick(tk2dUIItem theUIItem)
	{
		// make sure we did not scroll
		Vector3 diff						= theUIItem.transform.position - downPosition;

		// pixelScale divides the camera's pixel height by the screen extents height: 1536 over 768
		// gives 2, so the item must have moved less than 10 / 2 = 5 horizontally for the tap to
		// count.
		float pixelScale						= (SceneMain.Instance.CameraGame.pixelHeight / SceneMain.Instance.tk2dCameraGame.ScreenExtents.height);
		
		if(Mathf.Abs(diff.x) < MOVE_LENGTH / pixelScale)
		{
			Globals.TheOptions.HasChangedBackgroundTileset	= true;
			SceneMain.Instance.TheOptionsBehaviour.SelectedTileset(this);
		}
		
		// Set even when the tap is rejected as a scroll, so the following release does not try
		// again.
		didClickThisFrame						= true;
	}
}
