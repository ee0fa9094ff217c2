// Stand-in for Prime31's MonoBehaviourGUI (the column layout of its demo GUIs): not Prime31; only what the scripts call.
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
		protected void beginColumn() { GUILayout.BeginArea(column(10)); }

		protected void endColumn(bool hasSecondColumn = false)
		{
			GUILayout.EndArea();
			if (hasSecondColumn)
				GUILayout.BeginArea(column(Screen.width / 2 + 5));
		}

		static Rect column(float left) { return new Rect(left, 10, Screen.width / 2 - 15, Screen.height - 20); }
	}
}
