// Stand-in for the Unity engine's ParticleSystem and MeshFilter: not Unity; nothing is drawn.
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }

		public void Play(bool withChildren = true) { ForEach(withChildren, p => p.isPlaying = true); }
		public void Stop(bool withChildren = true) { ForEach(withChildren, p => p.isPlaying = false); }
		/// <summary>
		/// Clear does nothing here, while Unity's ParticleSystem.Clear removes the particles that
		/// are alive.
		/// </summary>
		public void Clear(bool withChildren = true) { }

		void ForEach(bool withChildren, System.Action<ParticleSystem> act)
		{
			if (!withChildren)
				act(this);
			else
				foreach (ParticleSystem p in GetComponentsInChildren<ParticleSystem>(true))
					act(p);
		}
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
	}
}
