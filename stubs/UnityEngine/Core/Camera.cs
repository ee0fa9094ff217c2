// Stand-in for the Unity engine's Camera: not Unity; an orthographic camera over the whole stand-in Screen, nothing is rendered.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float pixelWidth { get { return Screen.width; } }
		public float pixelHeight { get { return Screen.height; } }

		// World units per pixel: 2 * orthographicSize / pixelHeight; screen (0,0) is the bottom left.
		float UnitsPerPixel { get { return 2f * orthographicSize / pixelHeight; } }

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float u = UnitsPerPixel;
			return transform.position + transform.rotation * new Vector3((p.x - pixelWidth / 2) * u, (p.y - pixelHeight / 2) * u, p.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float u = UnitsPerPixel;
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / u + pixelWidth / 2, local.y / u + pixelHeight / 2, local.z);
		}

		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward); }
	}
}
