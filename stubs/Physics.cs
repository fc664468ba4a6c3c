// Stand-in for Unity's Physics2D raycasts against BoxCollider2D: boxes are offset and size scaled
// by lossy scale and turned by the transform's z rotation; hits are sorted by distance; a ray that
// starts inside a box hits it at fraction 0 with normal = -direction. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public Vector2 offset;
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
	}

	public struct RaycastHit2D
	{
		public Collider2D collider { get; internal set; }
		public Vector2 normal { get; internal set; }
		public float distance { get; internal set; }
		public float fraction { get; internal set; }
	}

	public static class Physics2D
	{
		/// <summary>
		/// Each box's pose is read from its transform at the moment of the call. Unity queries its
		/// physics world, which sees transform changes only once they have been synced to it.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -5)
		{
			RaycastHit2D[] all = RaycastAll(origin, direction, distance, layerMask);
			return all.Length > 0 ? all[0] : new RaycastHit2D();
		}

		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = -5)
		{
			Vector2 dir = direction.normalized;
			var hits = new List<RaycastHit2D>();
			foreach (GameObject g in Engine.gameObjects.ToList())
			{
				if (g.destroyed || !g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (Component c in g.components)
				{
					BoxCollider2D b = c as BoxCollider2D;
					if (b == null || b.destroyed || !b.enabled) continue;
					float t;
					Vector2 n;
					if (Hit(b, origin, dir, distance, out t, out n))
						hits.Add(new RaycastHit2D { collider = b, distance = t, normal = n, fraction = float.IsInfinity(distance) ? 0 : t / distance });
				}
			}
			return hits.OrderBy(h => h.distance).ToArray();
		}

		static bool Hit(BoxCollider2D b, Vector2 origin, Vector2 dir, float length, out float t, out Vector2 normal)
		{
			t = 0;
			normal = -dir;
			Transform tf = b.transform;
			Vector3 s = tf.lossyScale;
			Quaternion rot = Quaternion.Euler(0, 0, tf.eulerAngles.z), inv = Quaternion.Inverse(rot);
			Vector2 center = (Vector2)tf.position + (Vector2)(rot * new Vector3(b.offset.x * s.x, b.offset.y * s.y, 0));
			float[] half = { Math.Abs(b.size.x * s.x) / 2, Math.Abs(b.size.y * s.y) / 2 };
			Vector2 lo = inv * (Vector3)(origin - center), ld = inv * (Vector3)dir;
			float[] o = { lo.x, lo.y }, d = { ld.x, ld.y };
			if (Math.Abs(o[0]) <= half[0] && Math.Abs(o[1]) <= half[1]) return true;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector2 n = Vector2.zero;
			for (int i = 0; i < 2; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (Math.Abs(o[i]) > half[i]) return false;
					continue;
				}
				float t1 = (-half[i] - o[i]) / d[i], t2 = (half[i] - o[i]) / d[i];
				float near = Math.Min(t1, t2), far = Math.Max(t1, t2);
				if (near > tmin)
				{
					tmin = near;
					n = i == 0 ? new Vector2(d[i] > 0 ? -1 : 1, 0) : new Vector2(0, d[i] > 0 ? -1 : 1);
				}
				tmax = Math.Min(tmax, far);
			}
			if (tmin > tmax || tmin < 0 || tmin > length) return false;
			t = tmin;
			normal = rot * (Vector3)n;
			return true;
		}
	}
}
