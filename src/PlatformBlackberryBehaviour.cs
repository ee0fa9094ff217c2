/*
 * Empty platform subclass; all behaviour comes from NorvitiaPlatformMonobehaviour as inherited.
 */
using UnityEngine;

public class PlatformBlackberryBehaviour : NorvitiaPlatformMonobehaviour {

}
