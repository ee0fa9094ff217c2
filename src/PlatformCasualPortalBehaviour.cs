/*
 * Platform subclass with no members, relying entirely on NorvitiaPlatformMonobehaviour defaults.
 */
using UnityEngine;

public class PlatformCasualPortalBehaviour : NorvitiaPlatformMonobehaviour {


}
