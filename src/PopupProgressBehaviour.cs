/*
 * Slides a progress panel into view and back to the shared hidden top position with one-second
 * sine tweens, keeping the panel's own z. Show places it at the hidden spot and activates it
 * before tweening in. Hide deactivates it only when its tween completes.
 */
using UnityEngine;

public class PopupProgressBehaviour : NorvitiaMonoBehaviour
{
	public tk2dTextMesh LabelMessage;
	public tk2dUIScrollbar Scrollbar;
	
	public void Show()
	{
		Vector3 stayPosition = new Vector3(0f, 0f, SceneMain.Instance.TransformPanelPopupProgress.localPosition.z);
		trans.SetWithCurrentZ(SceneMain.POSITION_TOP_SMALL_PANEL_HIDE);
		
		SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(true);
		
		Go.to(SceneMain.Instance.TransformPanelPopupProgress, 1f, new GoTweenConfig().
			localPosition( stayPosition, false).
			setEaseType(GoEaseType.SineOut));
	}
	
	public void Hide()
	{
		Vector3 position = SceneMain.POSITION_TOP_SMALL_PANEL_HIDE;
		position.z = SceneMain.Instance.TransformPanelPopupProgress.localPosition.z;
		
		Go.to(SceneMain.Instance.TransformPanelPopupProgress, 1f, new GoTweenConfig().
			localPosition( position, false).
			setEaseType(GoEaseType.SineOut).
			onComplete(OnCompleteHide));
	}
	
	private void OnCompleteHide(AbstractGoTween tween)
	{
		SceneMain.Instance.TransformPanelPopupProgress.gameObject.SetActive(false);
	}
}
