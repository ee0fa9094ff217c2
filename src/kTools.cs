/*
 * Static helpers for inclusive random integers and for rounding vector components to whole
 * numbers.
 */
using UnityEngine;


public static class kTools
{
	/// <summary>
	/// Unity's integer Range excludes its maximum, so adding 1 makes it inclusive: Random(1, 6)
	/// returns 1 to 6.
	/// </summary>
	public static int Random(int minInclusive, int maxInclusive)
	{
		return UnityEngine.Random.Range(minInclusive, maxInclusive + 1);
	}

	/// <summary>
	/// Mathf.RoundToInt rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4.
	/// </summary>
	public static Vector3 RoundToIntVector3(Vector3 org)
	{
		return new Vector3(Mathf.RoundToInt(org.x), Mathf.RoundToInt(org.y), Mathf.RoundToInt(org.z));
	}

	public static Vector4 RoundToIntVector4(Vector4 org)
	{
		return new Vector4(Mathf.RoundToInt(org.x), Mathf.RoundToInt(org.y), Mathf.RoundToInt(org.z), Mathf.RoundToInt(org.w));
	}
}
