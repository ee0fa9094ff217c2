using UnityEngine;

/// <summary>
/// Declares no members, so NorvitiaPlatformMonobehaviour's inherited defaults apply here unchanged.
/// </summary>
public class PlatformSamsungBehaviour : NorvitiaPlatformMonobehaviour {

}
