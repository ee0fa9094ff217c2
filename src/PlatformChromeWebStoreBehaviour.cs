/*
 * Adds no members; uses NorvitiaPlatformMonobehaviour's inherited behaviour unchanged on this
 * platform.
 */
using UnityEngine;

public class PlatformChromeWebStoreBehaviour : NorvitiaPlatformMonobehaviour {


}
