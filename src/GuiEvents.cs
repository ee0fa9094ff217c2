/*
 * Forwards a click to a named method on another GameObject through SendMessage, only if a target
 * is set.
 */
using UnityEngine;

public class GuiEvents : MonoBehaviour
{
	public GameObject targetToCall;
	public string methodToCall = string.Empty;
	
	void OnClick()
	{
		if (targetToCall)
		{
			targetToCall.SendMessage(methodToCall);
		}
	}
}
