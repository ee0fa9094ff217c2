/*
 * Platform subclass that adds nothing to NorvitiaPlatformMonobehaviour's inherited behaviour.
 */
using UnityEngine;

public class PlatformAmazonBehaviour : NorvitiaPlatformMonobehaviour {

}
