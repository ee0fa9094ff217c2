using UnityEngine;

/// <summary>
/// Platform subclass adding nothing beyond NorvitiaPlatformMonobehaviour's inherited members.
/// </summary>
public class PlatformNookBehaviour : NorvitiaPlatformMonobehaviour {

}
