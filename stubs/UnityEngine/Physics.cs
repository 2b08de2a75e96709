// Stand-in for the Unity engine (UnityEngine): physics — Physics, Ray, RaycastHit, LayerMask, colliders, Rigidbody, Gizmos. State only, but for trigger contacts and rays:
// a behaviour with OnTriggerEnter gets it once when its object's collider comes to overlap another active collider,
// and a ray hits the nearest active collider it passes through (spheres of the colliders' radii, or half the box's
// largest side, around their objects' world positions).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		/// <summary>
		/// The setting is discarded in this stub, and neither trigger contacts nor Raycast look at
		/// layers, whereas Unity stops collisions between the two layers.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore) { }
		static readonly HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();
		internal static void Contacts(MonoBehaviour[] bs)
		{
			List<Collider> all = null;
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			foreach (MonoBehaviour b in bs)
			{
				if (b.m_destroyed || !b.isActiveAndEnabled || Engine.Methods(b.GetType(), "OnTriggerEnter").Length == 0) continue;
				Collider mine = b.m_go.Find(typeof(Collider)) as Collider;
				if (mine == null || !mine.enabled) continue;
				if (all == null) { all = new List<Collider>(); foreach (Object o in Engine.SceneObjects(typeof(Collider), false)) all.Add((Collider)o); }
				foreach (Collider c in all)
				{
					if (c == mine || !c.enabled || !c.gameObject.activeInHierarchy || Vector3.Distance(mine.transform.position, c.transform.position) > Radius(mine) + Radius(c)) continue;
					now.Add((mine, c));
					if (!s_touching.Contains((mine, c))) Engine.CallByName(b, "OnTriggerEnter", c, true, false);
				}
			}
			s_touching.Clear();
			s_touching.UnionWith(now);
		}
		static float Radius(Collider c)
		{
			if (c is SphereCollider s) return s.radius;
			if (c is CapsuleCollider k) return k.radius;
			if (c is BoxCollider x) return Math.Max(x.size.x, Math.Max(x.size.y, x.size.z)) / 2;
			return 0.5f;
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo)
		{
			hitInfo = default(RaycastHit);
			float best = float.MaxValue;
			foreach (Object o in Engine.SceneObjects(typeof(Collider), false))
			{
				Collider c = (Collider)o;
				if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
				Vector3 to = c.transform.position - ray.origin;
				float along = Vector3.Dot(to, ray.direction), r = Radius(c), off = to.sqrMagnitude - along * along;
				if (off > r * r) continue;
				float d = along - (float)Math.Sqrt(r * r - off);
				if (d < 0f || d >= best) continue;
				best = d;
				hitInfo = new RaycastHit { collider = c, distance = d, point = ray.origin + ray.direction * d };
			}
			return hitInfo.collider != null;
		}
		/// <summary>
		/// All Linecast overloads return false in this stub, even when a collider lies on the
		/// segment, whereas Unity returns true on a hit.
		/// </summary>
		public static bool Linecast(Vector3 start, Vector3 end) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, int layerMask) { return false; }
		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask) { hitInfo = default(RaycastHit); return false; }
	}

	public struct Ray
	{
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 origin { get; set; }
		public Vector3 direction { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}

	public struct LayerMask
	{
		static readonly List<string> s_names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
		public int value { get; set; }
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		// Known layer names keep Unity's numbers; every other name gets the next free user layer, in order of first use.
		public static int NameToLayer(string layerName)
		{
			// Unity returns -1 for any name not defined in its layer settings, instead of handing
			// out a new layer as this stub does.
			if (string.IsNullOrEmpty(layerName)) return -1;
			lock (s_names)
			{
				int i = s_names.IndexOf(layerName);
				if (i >= 0) return i;
				if (s_names.Count >= 32) return -1;
				s_names.Add(layerName);
				return s_names.Count - 1;
			}
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
	public class BoxCollider : Collider
	{
		public Vector3 size { get; set; } = Vector3.one;
		public Vector3 center { get; set; }
	}
	public class CapsuleCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public float height { get; set; } = 2f;
		public Vector3 center { get; set; }
		public int direction { get; set; } = 1;
	}
	public class SphereCollider : Collider
	{
		public float radius { get; set; } = 0.5f;
		public Vector3 center { get; set; }
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public bool freezeRotation { get; set; }
		/// <summary>
		/// The position changes at once in this stub, whereas Unity moves the body during the next
		/// physics step.
		/// </summary>
		public void MovePosition(Vector3 position) { transform.position = position; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}
