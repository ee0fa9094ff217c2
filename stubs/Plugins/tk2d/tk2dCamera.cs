// Stand-in for 2D Toolkit's tk2dCamera, tk2dCameraResolutionOverride and tk2dSystem: not 2D Toolkit; only what the game's scripts call.
using UnityEngine;

public static class tk2dSystem
{
	public static string CurrentPlatform = "";
}

[System.Serializable]
public class tk2dCameraResolutionOverride
{
	public enum AutoScaleMode { FitHeight, ClosestMultipleOfTwo }

	public AutoScaleMode autoScaleMode = AutoScaleMode.FitHeight;
}

[RequireComponent(typeof(Camera))]
public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraResolutionOverride[] resolutionOverride = new tk2dCameraResolutionOverride[] { new tk2dCameraResolutionOverride() };
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;

	// The screen in world units around the camera; reading it also sets the Camera's orthographicSize to match.
	public Rect ScreenExtents { get { return UpdateCameraMatrix(); } }

	Rect UpdateCameraMatrix()
	{
		Camera cam = GetComponent<Camera>();
		float w = cam.pixelWidth, h = cam.pixelHeight;
		float s = PixelScale(w, h);
		cam.orthographicSize = h / s / 2f;
		return new Rect(-w / s / 2f, -h / s / 2f, w / s, h / s);
	}

	// Screen pixels per world unit.
	float PixelScale(float w, float h)
	{
		if (resolutionOverride[0].autoScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight)
			return h / nativeResolutionHeight;
		// ClosestMultipleOfTwo: the largest power of two (or 1/2, 1/4, ...) at which the native area still fits.
		float fit = Mathf.Min(w / nativeResolutionWidth, h / nativeResolutionHeight), s = 1f;
		while (s * 2f <= fit) s *= 2f;
		while (s > fit && s > 1f / 64f) s /= 2f;
		return s;
	}

	protected void Update()
	{
		UpdateCameraMatrix();
	}
}
