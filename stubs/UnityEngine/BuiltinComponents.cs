// Stand-in for the Unity engine: built-in components and assets. Nothing is drawn, played or animated;
// they keep what they were asked. Rigidbodies move by their velocity and box colliders answer raycasts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private const float verticalFieldOfView = 60f;

		/// <summary>The first enabled camera tagged MainCamera on an active object.</summary>
		public static Camera main
		{
			get
			{
				return EngineHost.LiveComponents().OfType<Camera>()
					.FirstOrDefault(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera");
			}
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			// The vertical field of view is fixed at 60 degrees here because this camera has no
			// fieldOfView, and the ray starts at the camera's position rather than on the near
			// clip plane as in Unity.
			float tan = (float)Math.Tan(verticalFieldOfView * Math.PI / 360.0);
			float halfHeight = Screen.height / 2f;
			var local = new Vector3((position.x - Screen.width / 2f) / halfHeight * tan, (position.y - halfHeight) / halfHeight * tan, 1f);
			return new Ray(transform.position, transform.rotation * local);
		}
	}

	public class AnimationClip : Object
	{
	}

	public class Animation : Behaviour
	{
		public AnimationClip clip;
		public bool isPlaying;

		public void Play()
		{
			isPlaying = clip != null;
		}
	}

	public class Animator : Behaviour
	{
		public string playingState;

		public void Play(string stateName)
		{
			playingState = stateName;
		}
	}

	public class Sprite : Object
	{
	}

	public class SpriteRenderer : Component
	{
		public Sprite sprite;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class AudioClip : Object
	{
	}

	public class AudioSource : Behaviour
	{
		/// <summary>Nothing is played.</summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
		{
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
	}

	public class Collider : Component
	{
		public bool enabled = true;
	}

	/// <summary>An axis-aligned box of the given size around its transform's position.</summary>
	public class BoxCollider : Collider
	{
		public Vector3 size = new Vector3(1, 1, 1);
	}

	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray)
		{
			var hits = new List<RaycastHit>();
			foreach (BoxCollider box in EngineHost.LiveComponents().OfType<BoxCollider>())
			{
				if (!box.enabled || !box.gameObject.activeInHierarchy) continue;
				// Boxes here ignore the transform's rotation and scale, unlike Unity's box
				// colliders, which turn and scale with their object.
				Vector3 min = box.transform.position - box.size / 2f, max = box.transform.position + box.size / 2f;
				if (Intersect(ray, min, max, out float distance, out Vector3 normal))
				{
					hits.Add(new RaycastHit { distance = distance, point = ray.origin + ray.direction * distance, normal = normal, collider = box });
				}
			}
			return hits.ToArray();
		}

		private static bool Intersect(Ray ray, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
		{
			float near = 0, far = float.PositiveInfinity;
			normal = Vector3.zero;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
			for (int axis = 0; axis < 3; axis++)
			{
				if (Math.Abs(d[axis]) < 1e-9f)
				{
					if (o[axis] < lo[axis] || o[axis] > hi[axis]) { distance = 0; return false; }
					continue;
				}
				float t1 = (lo[axis] - o[axis]) / d[axis], t2 = (hi[axis] - o[axis]) / d[axis];
				float entry = Math.Min(t1, t2), exit = Math.Max(t1, t2);
				if (entry > near)
				{
					near = entry;
					float[] n = new float[3];
					n[axis] = d[axis] > 0 ? -1 : 1;
					normal = new Vector3(n[0], n[1], n[2]);
				}
				far = Math.Min(far, exit);
			}
			distance = near;
			return near <= far;
		}
	}
}
