/*
 * Refills the credits panel's labels every time the panel is shown. The version line and localized
 * headings are rebuilt, platform-specific text is trimmed, and the scroll wheel step is set from
 * the content length.
 */
using UnityEngine;

public class CreditsBehaviour : NorvitiaPanel {
	public tk2dTextMesh LabelCreditsVersion = null;
	public tk2dTextMesh LabelCreditsCreated = null;
	public tk2dTextMesh LabelCreditsArt = null;
	public tk2dTextMesh LabelCreditsMusic = null;
	
	public tk2dUIScrollableArea ScrollableArea = null;
	public tk2dUIScrollbar Scrollbar = null;

	public tk2dTextMesh LabelCreditsUrl;
	public tk2dTextMesh LabelCreditsNamesCreated;
	public tk2dTextMesh LabelCreditsNamesArt;
	public tk2dTextMesh LabelCreditsNamesMusic;
	public tk2dTextMesh LabelCreditsMusicExtra;

	public override Transform GetPanelTransform() {
		return SceneMain.Instance.TransformPanelRightCredits;
	}
	
	
	public override PANEL_TYPE GetPanelType() {
		return PANEL_TYPE.RIGHT;
	}

	public override void OnShow() {
		bool showCasualPortal = NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.CasualPortal;
		
		// The version line is the game name, with HD added in 4x builds, followed by the fixed
		// version text. maxChars is matched to the length before Commit so the whole string
		// renders.
		this.LabelCreditsVersion.text = Globals.GAMENAME + (Globals.Is4x ? " HD" : string.Empty) + " v1.01";
		this.LabelCreditsVersion.maxChars = this.LabelCreditsVersion.text.Length;
		this.LabelCreditsVersion.Commit();
		
		this.LabelCreditsCreated.text = Globals.TextManager.GetText("credits created by");
		this.LabelCreditsCreated.maxChars = this.LabelCreditsCreated.text.Length;
		this.LabelCreditsCreated.Commit();
		
		this.LabelCreditsArt.text = Globals.TextManager.GetText("credits art by");
		this.LabelCreditsArt.maxChars = this.LabelCreditsArt.text.Length;
		this.LabelCreditsArt.Commit();
		
		this.LabelCreditsMusic.text = Globals.TextManager.GetText("credits music by");
		this.LabelCreditsMusic.maxChars = this.LabelCreditsMusic.text.Length;
		this.LabelCreditsMusic.Commit();
		
		// On the casual portal platform, the domain text is stripped from the link and name
		// labels. The edits work on the labels' current text, so repeating them on a later show
		// changes nothing.
		if (showCasualPortal) {
			this.LabelCreditsUrl.text = this.LabelCreditsUrl.text.Replace("norvitia.com", string.Empty);
			this.LabelCreditsUrl.Commit();
		
			this.LabelCreditsNamesCreated.text = this.LabelCreditsNamesCreated.text.Replace(".com", string.Empty).Replace(".org", string.Empty);
			this.LabelCreditsNamesCreated.Commit();
			this.LabelCreditsNamesArt.text = this.LabelCreditsNamesArt.text.Replace(".com", string.Empty).Replace(".org", string.Empty);
			this.LabelCreditsNamesArt.Commit();
			this.LabelCreditsNamesMusic.text = this.LabelCreditsNamesMusic.text.Replace(".com", string.Empty).Replace(".org", string.Empty);
			this.LabelCreditsNamesMusic.Commit();
			}

		// Without extra music, the extra music credit line is blanked.
		if (!Globals.HasExtraMusic()) {
			this.LabelCreditsMusicExtra.text = string.Empty;
			this.LabelCreditsMusicExtra.Commit();
		}

		// Turns a fixed 25-unit wheel step into a fraction of the content length; for example, a
		// length of 500 gives 0.05.
		this.Scrollbar.WITHOUT_SCROLLBAR_FIXED_SCROLL_WHEEL_PERCENT = 25.0f / this.ScrollableArea.ContentLength;
	}
}
