/*
 * Right-side help panel that fills its label with localized help text, adding a friends section
 * when that menu button exists.
 */
using UnityEngine;

public class HelpBehaviour : NorvitiaPanel
{
	public tk2dTextMesh LabelStars;
	public tk2dUIScrollableArea ScrollableArea;
	public tk2dUIScrollbar Scrollbar;
	
	
	public override Transform GetPanelTransform ()
	{
		return SceneMain.Instance.TransformPanelRightHelp;
	}
	public override PANEL_TYPE GetPanelType()
	{
		return PANEL_TYPE.RIGHT;
	}
	
	
	public override void OnShow()
	{
		LabelStars.text = Globals.TextManager.GetText("HELP STARS");
		if (SceneMain.Instance.TheGameMenuBehaviour.GoButtonFriends != null)
		{
			LabelStars.text += "\n\n" + Globals.TextManager.GetText("HELP FRIENDS");
		}
		// maxChars is raised to the full text length so none of it is cut off.
		LabelStars.maxChars = LabelStars.text.Length;
		LabelStars.Commit();
		
		// For example, a content length of 500 gives 0.05.
		Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25f / ScrollableArea.ContentLength;
	}
}
