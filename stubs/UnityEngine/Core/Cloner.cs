// Stand-in for the Unity engine's Instantiate: not Unity; clones a hierarchy and points references into it at the clones.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	static class Cloner
	{
		const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			Component comp = original as Component;
			GameObject source = comp != null ? comp.gameObject : original as GameObject;
			// Throws for any other Object, unlike Unity, whose Instantiate also copies assets such
			// as a ScriptableObject.
			if (source == null)
				throw new ArgumentException("Instantiate: not a GameObject or Component: " + original);
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root;
			EngineHost.suspend++;
			try
			{
				root = Copy(source.transform, null, map, sources);
				foreach (Component c in sources)
					CopyFields(c, map[c], c.GetType(), map);
			}
			finally { EngineHost.suspend--; }
			root.name = source.name + "(Clone)";
			if (position.HasValue) root.transform.localPosition = position.Value;
			if (rotation.HasValue) root.transform.localRotation = rotation.Value;
			EngineHost.SyncTree(root);
			return (Object)map[original];
		}

		static GameObject Copy(Transform source, Transform parent, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject from = source.gameObject, go = new GameObject(from.name);
			go.isActive = from.isActive;
			go.tag = from.tag;
			go.layer = from.layer;
			Transform t = go.transform;
			t.localPosition = source.localPosition;
			t.localRotation = source.localRotation;
			t.localScale = source.localScale;
			if (parent != null) t.Attach(parent);
			map[from] = go;
			map[source] = t;
			foreach (Component c in from.components)
				if (!(c is Transform))
				{
					map[c] = go.AddRaw(c.GetType());
					sources.Add(c);
				}
			foreach (Transform child in source.children)
				Copy(child, t, map, sources);
			return go;
		}

		// Fields up to Component; Behaviour contributes only its enabled flag, not the life-cycle state.
		static void CopyFields(object from, object to, Type type, Dictionary<object, object> map)
		{
			if (from is Behaviour) ((Behaviour)to).isEnabled = ((Behaviour)from).isEnabled;
			// Every instance field is copied, private and non-serialized ones included, unlike
			// Unity, which copies only the fields it serializes.
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(Fields))
					if (!typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, Remap(f.GetValue(from), map));
		}

		static object Remap(object value, Dictionary<object, object> map)
		{
			if (value == null || value is string) return value;
			object mapped;
			if (map.TryGetValue(value, out mapped)) return mapped;
			if (value is Object) return value;
			Type type = value.GetType();
			if (type.IsArray)
			{
				Array a = (Array)value, copy = (Array)a.Clone();
				map[value] = copy;
				if (!type.GetElementType().IsValueType)
				{
					int[] index = new int[a.Rank];
					for (int i = 0; i < a.Length; i++)
					{
						for (int d = a.Rank - 1, r = i; d >= 0; r /= a.GetLength(d), d--)
							index[d] = r % a.GetLength(d);
						copy.SetValue(Remap(a.GetValue(index), map), index);
					}
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
					copy.Add(Remap(item, map));
				return copy;
			}
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !type.FullName.StartsWith("System."))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				CopyFields(value, copy, type, map);
				return copy;
			}
			return value;
		}
	}
}
