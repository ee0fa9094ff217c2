// Stand-in for FingerGestures' mouse tap, drag and pinch recognisers: not FingerGestures; only what the game's scripts call.
using UnityEngine;

public static class FingerGestures
{
	public static float PixelDistanceScale = 1f;
}

public enum GestureRecognitionState { Started, InProgress, Ended }

public class Gesture
{
	public Vector2 Position;
	public GestureRecognitionState State;
}

public class TapGesture : Gesture { }

public class DragGesture : Gesture { public Vector2 DeltaMove; }

public class PinchGesture : Gesture { public float Delta; }

public abstract class GestureRecognizer : MonoBehaviour
{
	protected void Raise(string message, Gesture gesture, GestureRecognitionState state)
	{
		gesture.Position = Input.mousePosition;
		gesture.State = state;
		SendMessage(message, gesture);
	}
}

// Follows one press of mouse button 0: where it started and whether it went past MoveTolerance.
public abstract class PressRecognizer : GestureRecognizer
{
	public float MoveTolerance = 5f;
	private bool pressed;
	protected Vector2 start;

	protected bool MovedPastTolerance()
	{
		return ((Vector2)Input.mousePosition - start).magnitude > MoveTolerance * FingerGestures.PixelDistanceScale;
	}

	protected void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
			pressed = true;
			start = Input.mousePosition;
			PressBegan();
		}
		if (!pressed) return;
		PressHeld();
		if (!Input.GetMouseButtonUp(0)) return;
		pressed = false;
		PressEnded();
	}

	protected virtual void PressBegan() { }
	protected abstract void PressHeld();
	protected abstract void PressEnded();
}

public class TapRecognizer : PressRecognizer
{
	private bool moved;

	protected override void PressBegan() { moved = false; }
	protected override void PressHeld() { moved |= MovedPastTolerance(); }

	protected override void PressEnded()
	{
		if (!moved) Raise("OnTap", new TapGesture(), GestureRecognitionState.Ended);
	}
}

// Started carries the whole move since the press, InProgress the move since the last frame (once more as zero when it stops);
// Ended, on release, keeps the last move.
public class DragRecognizer : PressRecognizer
{
	private DragGesture gesture;
	private Vector2 last;

	protected override void PressBegan() { gesture = null; }

	protected override void PressHeld()
	{
		Vector2 position = Input.mousePosition;
		if (gesture == null)
		{
			if (!MovedPastTolerance()) return;
			gesture = new DragGesture { DeltaMove = position - start };
			Raise("OnDrag", gesture, GestureRecognitionState.Started);
		}
		else if (position != last || (gesture.DeltaMove != Vector2.zero && !Input.GetMouseButtonUp(0)))
		{
			gesture.DeltaMove = position - last;
			Raise("OnDrag", gesture, GestureRecognitionState.InProgress);
		}
		last = position;
	}

	protected override void PressEnded()
	{
		if (gesture != null) Raise("OnDrag", gesture, GestureRecognitionState.Ended);
	}
}

// The mouse wheel pinches: a turn starts a pinch (Started, then InProgress with the wheel's Delta each frame it turns), the first still frame ends it.
public class PinchRecognizer : GestureRecognizer
{
	private const float WheelToPixels = 100f;
	private PinchGesture gesture;

	protected void Update()
	{
		float delta = Input.GetAxis("Mouse ScrollWheel") * WheelToPixels;
		if (delta != 0f)
		{
			if (gesture == null)
			{
				gesture = new PinchGesture();
				Raise("OnPinch", gesture, GestureRecognitionState.Started);
			}
			gesture.Delta = delta;
			Raise("OnPinch", gesture, GestureRecognitionState.InProgress);
		}
		else if (gesture != null)
		{
			gesture.Delta = 0f;
			Raise("OnPinch", gesture, GestureRecognitionState.Ended);
			gesture = null;
		}
	}
}
