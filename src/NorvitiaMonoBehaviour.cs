/*
 * Base component that caches its Transform and offers empty virtual pause and unpause hooks for
 * subclasses.
 */
using UnityEngine;

public class NorvitiaMonoBehaviour : MonoBehaviour
{
	private Transform _trans;

	public Transform trans
	{
		get
		{
			if (_trans == null)
			{
				_trans = transform;
			}
			return _trans;
		}
	}
	
	public virtual void OnGamePaused()
	{
		
	}
	
	public virtual void OnGameUnpaused()
	{
		
	}
	
}
