/*
 * Platform subclass declaring nothing, so NorvitiaPlatformMonobehaviour behaviour applies as is.
 */
using UnityEngine;

public class PlatformGooglePlayBehaviour : NorvitiaPlatformMonobehaviour {

}
