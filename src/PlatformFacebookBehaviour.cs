/*
 * Empty platform subclass that keeps every NorvitiaPlatformMonobehaviour default behaviour.
 */
using UnityEngine;

public class PlatformFacebookBehaviour : NorvitiaPlatformMonobehaviour {

}
