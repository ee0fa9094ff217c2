using System.Collections.Generic;
#if UNITY_MINVERSION_5
#else
#endif

using UnityEngine;

public class FinishedBehaviour : MonoBehaviour {
	
	public tk2dBaseSprite StarCompleted1;
	public tk2dBaseSprite StarCompleted2;
	public tk2dBaseSprite StarCompleted3;
	public tk2dTextMesh LabelTime;
	public tk2dTextMesh LabelLastStar;
	public tk2dTextMesh[] LabelButtons;
	
	private List<tk2dBaseSprite> ListStars = new List<tk2dBaseSprite>();
	
	public void Show(bool[] newStars) {
		
		StarCompleted1.gameObject.SetActive(SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[0]);
		StarCompleted2.gameObject.SetActive(SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[1]);
		StarCompleted3.gameObject.SetActive(SceneMain.Instance.TheBoardList.CurrentBoardItem.CompletedStars[2]);
		
		int time = SceneMain.Instance.TheBoard.StarTime;
		LabelTime.text = Globals.TextManager.GetText("no hint", "") + "\n" + string.Format("{0:00}:{1:00}", time/60, time%60);
		LabelTime.maxChars = LabelTime.text.Length;
		LabelTime.Commit();
		LabelLastStar.text = Globals.TextManager.GetText("no hint", "") + "\n" + Globals.TextManager.GetText("shuffle", "");
		LabelLastStar.maxChars = LabelLastStar.text.Length;
		LabelLastStar.Commit();
		
		ListStars.Clear();
		//Check which star completed
		if (newStars[0]) ListStars.Add(StarCompleted1);
		if (newStars[1]) ListStars.Add(StarCompleted2);
		if (newStars[2]) ListStars.Add(StarCompleted3);
		if (ListStars.Count > 0) {
			Invoke("ProcessStar",1f);				
		}
		
		SetFont();
	}
	
	public void SetFont() {
		tk2dFontData FontType = Globals.GameLanguage==Globals.GAME_LANGUAGE_TYPE.LANGUAGE_ENGLISH ? SceneMain.Instance.FontNormal : SceneMain.Instance.FontNormal26;
		for (int i=0; i<LabelButtons.Length; i++) {
			if (LabelButtons[i]==null) continue;
			if (LabelButtons[i].font!=FontType) {
				LabelButtons[i].font = FontType;
				LabelButtons[i].Commit();
			}
		}
	}
	
	public void ProcessStar() {
		if (ListStars.Count>0) {
			ListStars[0].color = new Color(1,1,1,0);
			ListStars[0].transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
			ListStars[0].gameObject.SetActive(true);
			Go.to(ListStars[0].transform, 0.5f, new GoTweenConfig().scale(Vector3.one).setEaseType(GoEaseType.BackOut).onComplete(TweenComplete));
			Go.to(ListStars[0], 0.5f, new GoTweenConfig().colorProp("color", Color.white).setEaseType(GoEaseType.Linear));			
			ListStars.RemoveAt(0);
		}
	}
	
	public void TweenComplete(AbstractGoTween at) {
		ProcessStar();
		SceneMain.Instance.PlaySoundClip(SceneMain.Instance.TheSoundCore.SoundGotStar, false);
	}
}
