using UnityEngine;
using System;
using System.Collections.Generic;

public class TwitterMacThreadingHelper : MonoBehaviour
{
	Queue<Action> _actionQueue = new Queue<Action>();


	/// <summary>
	/// Called from worker threads; the lock guards against Update draining the queue at the same
	/// time.
	/// </summary>
	public void addActionToQueue( Action action )
	{
		lock( _actionQueue )
		{
			_actionQueue.Enqueue( action );
		}
	}


	public void disableIfEmpty()
	{
		lock( _actionQueue )
		{
			if( _actionQueue.Count == 0 )
				enabled = false;
		}
	}


	void Update()
	{
		// Actions run while the lock is held, so an action that queues another action inside
		// Update will fail on the modified collection.
		lock( _actionQueue )
		{
			foreach( var action in _actionQueue )
				action();

			_actionQueue.Clear();
		}
	}

}
