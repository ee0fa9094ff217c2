using UnityEngine;

/// <summary>
/// Empty subclass; this platform's behaviour is entirely NorvitiaPlatformMonobehaviour's own.
/// </summary>
public class PlatformPcBehaviour : NorvitiaPlatformMonobehaviour {

}
