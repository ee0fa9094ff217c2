/*
 * Places a UI object at an edge, corner or center of the tk2d camera's screen extents, and resizes
 * the attached tk2d sprite, collider, mask, scroll parts and text to those extents. Setup picks
 * the UI camera when none is assigned, then UpdateTransform anchors the position and
 * UpdateDimensions sizes the components. UpdateDimensions anchors the position again for text
 * meshes. Because the class runs in edit mode, the same layout also applies in the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[ExecuteInEditMode]
public class GuiAnchor : MonoBehaviour
{
	private Transform __transform;
	
	
	public enum AnchorHorizontal
	{
		Left,
		Center,
		Right,
		None
	};
	public AnchorHorizontal anchorHorizontal = AnchorHorizontal.None;
	
	public enum AnchorVertical
	{
		Upper,
		Middle,
		Lower,
		None
	};
	public AnchorVertical anchorVertical = AnchorVertical.None;
	
	public Camera CameraGame;
	public tk2dCamera tk2dCamera;
	public Vector2 anchorOffset = Vector2.zero;
	/// <summary>
	/// When true, anchorOffset is a fraction of the screen extents rather than units; for example,
	/// 0.1 on a 960-wide screen shifts x by 96.
	/// </summary>
	public bool anchorOffsetUsePercentage = false;
	
	public tk2dSlicedSprite slicedSprite;
	/// <summary>
	/// Amount taken off the screen extents to get the sprite size; -1 on an axis keeps the sprite's
	/// current size on that axis.
	/// </summary>
	public Vector2 slicedSpriteSubtractDimensions;
	public Vector2 slicedSpritePercentageDimensions = Vector2.one;
	
	public BoxCollider boxCollider;
	public Vector2 boxColliderSubtractDimensions;
	/// <summary>
	/// Fractions of the extents used for the collider center; 0 on an axis pins that center axis to
	/// 0 before boxColliderCenterSubtractDimensions is taken off.
	/// </summary>
	public Vector2 boxColliderCenterDimensions;
	public Vector2 boxColliderCenterSubtractDimensions;
	
	public tk2dUIMask tk2dUIMask;
	public Vector2 tk2dUIMaskSubtractDimensions;
	
	public tk2dUIScrollableArea tk2dUIScrollableArea;
	public float tk2dUIScrollableAreaVisibleAreaLengthSubtract;
	
	public tk2dUIScrollbar tk2dUIScrollbar;
	public float tk2dUIScrollbarScrollBarLengthSubtract;
	
	public tk2dTextMesh tk2dTextMesh;
	public bool tk2dTextMeshUseWordWrap;
	public float tk2dTextMeshWordWrapSubtract;
	public float tk2dTextMeshMaxWordWrap;
	public Vector2 tk2dTextMeshPercentageDimensions = Vector2.one;
	/// <summary>
	/// The shift last added to the position for the text mesh's size, kept so the next
	/// UpdateDimensions can take it off first.
	/// </summary>
	private Vector3 tk2dTextMeshOffset;
	
	/// <summary>
	/// Lazily caches the Transform; any exception while reading transform is swallowed and the
	/// cached value, possibly null, is returned, which UpdateTransform checks.
	/// </summary>
	private Transform trans
	{
		get
		{
			try
			{
				if (__transform == null)
				{
					__transform = transform ;
				}
			}
			catch {}
			return __transform;
		}
	}
	
	
	void Awake()
	{
		Globals.ListGuiAnchor.Add(this);
	}

	// Use this for initialization
	void Start ()
	{
		// Setup runs now and again from LateStart after two end-of-frame waits; the stored text
		// offset keeps the second pass from shifting text twice.
		Setup();
		StartCoroutine(LateStart());
	}
	
	private IEnumerator LateStart() {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Setup();
    }
	
	public void Setup()
	{
		if (CameraGame == null)
		{
			CameraGame = tk2dUIManager.Instance.UICamera.GetComponent<Camera>();
		}
		if (tk2dCamera == null)
		{
			tk2dCamera = tk2dUIManager.Instance.UICamera.GetComponent<tk2dCamera>();
		}
		// Position is anchored before sizes are set, because the text mesh step builds its offset
		// on the anchored position.
		UpdateTransform();
		UpdateDimensions();
	}
	
	private void UpdateDimensions()
	{
		if (tk2dCamera == null)
		{
			return;
		}
		
		// slicedSprite
		if (slicedSprite != null)
		{
			Vector2 expectedDimensions = slicedSprite.dimensions;
			Vector2 targetDimensions = Vector2.zero;
			// Example: extents 960 by 640 with subtract (20, -1) give width 940, and the -1 axis
			// keeps the sprite's current height; percentage (0.5, 1) then makes it 470 wide.
			targetDimensions = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - slicedSpriteSubtractDimensions;
			if (slicedSpriteSubtractDimensions.x == -1) 
			{
				targetDimensions.x = expectedDimensions.x;
			}
			if (slicedSpriteSubtractDimensions.y == -1) 
			{
				targetDimensions.y = expectedDimensions.y;
			}
			
			targetDimensions.x *= slicedSpritePercentageDimensions.x;
			targetDimensions.y *= slicedSpritePercentageDimensions.y;
			
			// Make sure we are in whole numbers (so we dont get blurry sprite)
			targetDimensions.x = (int)targetDimensions.x;
			targetDimensions.y = (int)targetDimensions.y;
			
			slicedSprite.dimensions = targetDimensions;
		}
		
		// BoxCollider
		if (boxCollider != null)
		{
			Vector3 expectedSize = boxCollider.size;
			Vector3 targetSize = Vector3.zero;
			
			// size
			targetSize = new Vector3(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height), expectedSize.z) - (Vector3)boxColliderSubtractDimensions;
			if (boxColliderSubtractDimensions.x == -1) 
			{
				targetSize.x = expectedSize.x;
			}
			if (boxColliderSubtractDimensions.y == -1) 
			{
				targetSize.y = expectedSize.y;
			}
			boxCollider.size = targetSize;
			
			// center
			expectedSize = boxCollider.center;
			// For example, width 960, center fraction 0.5 and subtract 20 give x 460, before
			// boxColliderCenterSubtractDimensions is taken off.
			targetSize = new Vector3(
				tk2dCamera.ScreenExtents.width * boxColliderCenterDimensions.x - boxColliderSubtractDimensions.x,
				Mathf.Abs(tk2dCamera.ScreenExtents.height) * boxColliderCenterDimensions.y - boxColliderSubtractDimensions.y,
				expectedSize.z );
			if (boxColliderCenterDimensions.x == 0) 
			{
				targetSize.x = 0;
			}
			if (boxColliderCenterDimensions.y == 0) 
			{
				targetSize.y = 0;
			}
			targetSize.x -= boxColliderCenterSubtractDimensions.x;
			targetSize.y -= boxColliderCenterSubtractDimensions.y;
			boxCollider.center = targetSize;
		}
		
		// tk2dUIMask
		if (tk2dUIMask != null)
		{
			Vector2 expectedMask = tk2dUIMask.size;
			Vector2 targetMask = Vector2.zero;
			targetMask = new Vector2(tk2dCamera.ScreenExtents.width, Mathf.Abs(tk2dCamera.ScreenExtents.height)) - tk2dUIMaskSubtractDimensions;
			if (tk2dUIMaskSubtractDimensions.x == -1) 
			{
				targetMask.x = expectedMask.x;
			}
			if (tk2dUIMaskSubtractDimensions.y == -1) 
			{
				targetMask.y = expectedMask.y;
			}
			tk2dUIMask.size = targetMask;
			// The mask is rebuilt after its size is set so the new size takes effect.
			tk2dUIMask.Build();
		}
		
		// tk2dUIScrollableArea
		if (tk2dUIScrollableArea != null)
		{
			float visibleAreaLength = 0;
			if (tk2dUIScrollableArea.scrollAxes == tk2dUIScrollableArea.Axes.XAxis) 
			{
				visibleAreaLength = tk2dCamera.ScreenExtents.width - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			else
			{
				visibleAreaLength = Mathf.Abs(tk2dCamera.ScreenExtents.height) - tk2dUIScrollableAreaVisibleAreaLengthSubtract;
			}
			tk2dUIScrollableArea.VisibleAreaLength = visibleAreaLength;
		}
		
		// tk2dUIScrollbar
		if (tk2dUIScrollbar != null)
		{
			float scrollBarLength = 0;
			// Unlike the scrollable area, this tests for the Y axis: a vertical bar spans the
			// absolute height, any other the width.
			if (tk2dUIScrollbar.scrollAxes == tk2dUIScrollbar.Axes.YAxis) 
			{
				scrollBarLength = Mathf.Abs(tk2dCamera.ScreenExtents.height) - tk2dUIScrollbarScrollBarLengthSubtract;
			}
			else
			{
				scrollBarLength = Mathf.Abs(tk2dCamera.ScreenExtents.width) - tk2dUIScrollbarScrollBarLengthSubtract;
			}
			tk2dUIScrollbar.scrollBarLength = scrollBarLength;
		}
		
		// tk2dTextMesh
		if (tk2dTextMesh != null)
		{
			// The position moves by a fraction of the text's measured size; for example,
			// percentage (-0.5, 0) with a 200-wide string shifts x by -100.
			Vector2 dimensions = tk2dTextMesh.GetMeshDimensionsForString(tk2dTextMesh.text);
			
			// The offset an earlier Setup added is taken off first, so it is not added again.
			trans.localPosition -= tk2dTextMeshOffset;
			UpdateTransform();
			Vector3 v = trans.localPosition;
			v.x += (int)(dimensions.x * tk2dTextMeshPercentageDimensions.x);
			v.y += (int)( dimensions.y * tk2dTextMeshPercentageDimensions.y);
			// Only the whole-number shift actually added is recorded, ready to be undone on the
			// next pass.
			tk2dTextMeshOffset = v - trans.localPosition;
			trans.localPosition = v;
			
			if (tk2dTextMeshUseWordWrap)
			{
				float wrapWidth = tk2dCamera.ScreenExtents.width - tk2dTextMeshWordWrapSubtract;
				// With the default max of 0, any positive width is cut to 0, so the max needs a
				// value whenever word wrap is on.
				if (wrapWidth > tk2dTextMeshMaxWordWrap)
				{
					wrapWidth = tk2dTextMeshMaxWordWrap;
				}
				tk2dTextMesh.wordWrapWidth = (int)wrapWidth;
				tk2dTextMesh.Commit();
			}
		}
	}
	
	private void UpdateTransform()
	{
		if (tk2dCamera != null && trans != null)
		{
			float currentScreenWidth = tk2dCamera.ScreenExtents.width;
			float currentScreenHeight = tk2dCamera.ScreenExtents.height;
			
            // The height is negative, so yMin is half the height and yMax minus half; for 960 by
            // 640 this gives left -480, right 480, top 320, bottom -320, and center and middle 0.
            Rect screenRect = new Rect(-(currentScreenWidth / 2f), 
				currentScreenHeight / 2f, 
				currentScreenWidth, 
				-currentScreenHeight);
			
            float screenTop = screenRect.yMin;
            float screenBottom = screenRect.yMax;
            float screenMiddle = (screenBottom + screenTop) * 0.5f;

            float screenLeft = screenRect.xMin;
            float screenRight = screenRect.xMax;
            float screenCenter = (screenLeft + screenRight) * 0.5f;

            // Ok, we can apply the conversion.
			Vector3 currentLocal = trans.localPosition;
			Vector3 target = Vector3.zero;
			float x = 0;
			float y = 0;
			
			switch (anchorHorizontal)
			{
			case AnchorHorizontal.Left:
				x = screenLeft;
				break;
			case AnchorHorizontal.Center:
				x = screenCenter;
				break;
			case AnchorHorizontal.Right:
				x = screenRight;
				break;
			case AnchorHorizontal.None:
				x = currentLocal.x;
				break;
			}
			switch (anchorVertical)
			{
			case AnchorVertical.Upper:
				y = screenTop;
				break;
			case AnchorVertical.Middle:
				y = screenMiddle;
				break;
			case AnchorVertical.Lower:
				y = screenBottom;
				break;
			case AnchorVertical.None:
				y = currentLocal.y;
				break;
			}
			target = new Vector3(x, y, currentLocal.z);
			
			Vector3 targetWithOffset = Vector3.zero;
			if (anchorOffsetUsePercentage)
			{
				// Percentage offsets are truncated to whole units; for example, -0.1 of height 640
				// moves the object by -64.
				targetWithOffset = target + new Vector3((int)(anchorOffset.x * currentScreenWidth), (int)(anchorOffset.y * currentScreenHeight), 0);
			}
			else
			{
				targetWithOffset = target + new Vector3(anchorOffset.x, anchorOffset.y, 0);
			}

			
            // Writes only when the position differs, so repeated Setup calls leave an unchanged
            // transform alone.
            if (trans.localPosition != targetWithOffset)
			{
            	trans.localPosition = targetWithOffset;
            }
		}
	}
}
