using UnityEngine;

/// <summary>
/// Platform subclass without members, running on NorvitiaPlatformMonobehaviour's inherited
/// behaviour alone.
/// </summary>
public class PlatformWebBehaviour : NorvitiaPlatformMonobehaviour {

}
