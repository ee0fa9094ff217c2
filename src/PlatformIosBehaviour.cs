/*
 * No members here; this platform runs purely on NorvitiaPlatformMonobehaviour's inherited code.
 */
using UnityEngine;

public class PlatformIosBehaviour : NorvitiaPlatformMonobehaviour {

}
