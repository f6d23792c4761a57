// Stand-in for the Unity engine's renderer, camera, animation and audio components: no drawing
// and no sound, but visibility in the main camera's view, clips by name and playing state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled = true;
		[NonSerialized] private bool wasVisible;

		/// <summary>Enabled, on an active object, and inside the main camera's view.</summary>
		public bool isVisible
		{
			get
			{
				Camera cam = Camera.main;
				return enabled && !destroyed && gameObject.activeInHierarchy && cam != null && cam.Sees(transform.position);
			}
		}

		internal void CheckVisibility()
		{
			bool visible = isVisible;
			if (visible == wasVisible)
				return;
			wasVisible = visible;
			if (gameObject.activeInHierarchy)
				gameObject.SendMessage(visible ? "OnBecameVisible" : "OnBecameInvisible");
		}
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float aspect = 16f / 9f;

		/// <summary>The enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get { return Engine.cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")); }
		}

		internal bool Sees(Vector3 point)
		{
			Vector3 p = transform.InverseTransformPoint(point);
			if (p.z < nearClipPlane || p.z > farClipPlane)
				return false;
			float tanV = (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			return Math.Abs(p.y) <= p.z * tanV && Math.Abs(p.x) <= p.z * tanV * aspect;
		}
	}

	public class AnimationClip : Object
	{
		public float length;
	}

	public class AnimationState
	{
		public string name;
		public float speed = 1f;
		public AnimationClip clip;

		public float length { get { return clip.length; } }
	}

	/// <summary>Clips are enumerated in the order they were added.</summary>
	public class Animation : Behaviour, IEnumerable
	{
		private List<AnimationState> states = new List<AnimationState>();
		private string playing;

		public void AddClip(AnimationClip clip, string newName)
		{
			states.Add(new AnimationState { name = newName, clip = clip });
		}

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public AnimationClip GetClip(string name)
		{
			AnimationState s = this[name];
			return s == null ? null : s.clip;
		}

		public void CrossFade(string name)
		{
			if (this[name] != null)
				playing = name;
		}

		public bool IsPlaying(string name)
		{
			return playing == name;
		}

		/// <summary>The clip last cross-faded to.</summary>
		public string Playing
		{
			get { return playing; }
		}

		public IEnumerator GetEnumerator()
		{
			return states.GetEnumerator();
		}

		internal override void AfterCopy()
		{
			states = states.ConvertAll(s => new AnimationState { name = s.name, speed = s.speed, clip = s.clip });
		}
	}

	public enum AudioRolloffMode
	{
		Logarithmic,
		Linear,
		Custom
	}

	public class AudioClip : Object
	{
		public float length;
	}

	/// <summary>A clip that does not loop stops playing after its length of game time.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1f;
		public bool playOnAwake = true;
		public AudioRolloffMode rolloffMode;
		private bool playing;
		private float startTime;

		public void Play()
		{
			playing = true;
			startTime = Time.time;
		}

		public void Stop()
		{
			playing = false;
		}

		public bool isPlaying
		{
			get { return playing && (loop || clip == null || Time.time - startTime < clip.length); }
		}
	}

	public class Material : Object
	{
	}

	public static class RenderSettings
	{
		public static Material skybox;
	}
}
