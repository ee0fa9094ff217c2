/*
 * Extension methods that replace one or two parts of a Transform's local position and keep the
 * rest. A whole new Vector3 is built and assigned because localPosition returns a struct copy
 * whose fields can't be set in place.
 */
using UnityEngine;

public static class ExtensionTransform
{
	public static void SetWithCurrentZ(this Transform trans, Vector3 position)
	{
		Vector3 v = new Vector3(
			position.x, 
			position.y, 
			trans.localPosition.z);
		trans.localPosition = v;
	}
	
	public static void SetX(this Transform trans, float x)
	{
		Vector3 v = new Vector3(
			x, 
			trans.localPosition.y, 
			trans.localPosition.z);
		trans.localPosition = v;
	}
	public static void SetY(this Transform trans, float y)
	{
		Vector3 v = new Vector3(
			trans.localPosition.x, 
			y, 
			trans.localPosition.z);
		trans.localPosition = v;
	}
	public static void SetZ(this Transform trans, float z)
	{
		Vector3 v = new Vector3(
			trans.localPosition.x, 
			trans.localPosition.y, 
			z);
		trans.localPosition = v;
	}
	
}
