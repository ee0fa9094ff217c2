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
		// Actions run while the lock is held; each is taken off the queue before it runs, so an
		// action may queue another, which runs in the same pass.
		lock( _actionQueue )
		{
			while( _actionQueue.Count > 0 )
				_actionQueue.Dequeue()();

			_actionQueue.Clear();
		}
	}

}
