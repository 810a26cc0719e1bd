// Stand-in for Unity's inert parts that keep state: renderers, text mesh, audio, animation, particles, Android Java bridge (the push plugin hands back a device token), Handheld, Random.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public abstract class Renderer : Component
	{
		[NonSerialized] Material mat;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }
		public Material material { get => mat ??= sharedMaterial != null ? new Material(sharedMaterial) : new Material(); set => mat = sharedMaterial = value; }
		public Material[] materials { get => new[] { material }; set => material = value.Length > 0 ? value[0] : null; }
		public Material[] sharedMaterials { get => new[] { sharedMaterial }; set => sharedMaterial = value.Length > 0 ? value[0] : null; }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		/// <summary>
		/// Visibility here depends only on the enabled flag and the object being active, while
		/// Unity reports whether any camera actually sees the renderer.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		/// <summary>
		/// Bounds here is a zero-size box at the transform's position, whereas Unity gives the
		/// world-space box that encloses what the renderer draws.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public class MeshRenderer : Renderer { }
	public class MeshFilter : Component { public Mesh mesh { get; set; } public Mesh sharedMesh { get; set; } }

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class TextMesh : Component
	{
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
		public int fontSize { get; set; }
		public float characterSize { get; set; } = 1f;
		public Font font { get; set; }
		public TextAnchor anchor { get; set; }
		public TextAlignment alignment { get; set; }
	}

	public class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	// 音は出さない: 再生中かどうかだけを持つ (ループしない音は clip.length 秒で終わる)
	public class AudioSource : Behaviour
	{
		bool playing;
		float startedAt;
		public AudioClip clip { get; set; }
		/// <summary>
		/// A clip that does not loop counts as finished once clip.length seconds of unscaled time
		/// have passed, ignoring pitch and any seeking through time.
		/// </summary>
		public bool isPlaying => playing && (loop || clip == null || Time.unscaledTime - startedAt < clip.length);
		public bool loop { get; set; }
		public bool mute { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public float time { get; set; }
		public bool playOnAwake { get; set; } = true;
		public void Play() { playing = true; startedAt = Time.unscaledTime; }
		/// <summary>
		/// The delay argument is ignored, so playback starts at once rather than after the given
		/// number of samples.
		/// </summary>
		public void Play(ulong delay) => Play();
		/// <summary>
		/// One-shot playback does nothing here and leaves isPlaying unchanged.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() => playing = false;
		/// <summary>
		/// Pause acts exactly like Stop here, and there is no UnPause.
		/// </summary>
		public void Pause() => playing = false;
		void OnEnable() { if (playOnAwake && clip != null) Play(); }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

	public class AnimationClip : Object { public float length { get; set; } = 1f; public WrapMode wrapMode { get; set; } }

	public class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		public string playing { get; private set; }
		/// <summary>
		/// Unlike Unity, a started animation stays playing until Stop, whatever the clip's length
		/// or wrap mode; Play with no clip sets an empty name and also reports playing.
		/// </summary>
		public bool isPlaying => playing != null;
		public bool Play() { playing = clip?.name ?? ""; return true; }
		public bool Play(string animation) { playing = animation; return true; }
		public bool Play(PlayMode mode) => Play();
		public bool Play(string animation, PlayMode mode) => Play(animation);
		/// <summary>
		/// Cross-fades switch straight to the new animation, and fade length and play mode are
		/// ignored.
		/// </summary>
		public void CrossFade(string animation) => Play(animation);
		public void CrossFade(string animation, float fadeLength) => Play(animation);
		public void CrossFade(string animation, float fadeLength, PlayMode mode) => Play(animation);
		public void Stop() => playing = null;
		public void Stop(string name) { if (playing == name) playing = null; }
		public bool IsPlaying(string name) => playing == name;
		public int GetClipCount() => clip != null ? 1 : 0;
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
		public string state { get; private set; }
		public float speed { get; set; } = 1f;
		public void Play(string stateName) => state = stateName;
		public void Play(string stateName, int layer) => state = stateName;
		public void Play(string stateName, int layer, float normalizedTime) => state = stateName;
		/// <summary>
		/// Triggers stay set until ResetTrigger, because no state machine consumes them as Unity's
		/// transitions do.
		/// </summary>
		public void SetTrigger(string name) => parameters[name] = true;
		public void ResetTrigger(string name) => parameters.Remove(name);
		public void SetBool(string name, bool value) => parameters[name] = value;
		public bool GetBool(string name) => parameters.TryGetValue(name, out var v) && v is bool b && b;
		public void SetInteger(string name, int value) => parameters[name] = value;
		public int GetInteger(string name) => parameters.TryGetValue(name, out var v) && v is int i ? i : 0;
		public void SetFloat(string name, float value) => parameters[name] = value;
		public float GetFloat(string name) => parameters.TryGetValue(name, out var v) && v is float f ? f : 0f;
	}

	// パーティクルは出さない: 再生状態と設定値だけ (ループしないものは duration + startLifetime 秒で終わる)
	public class ParticleSystem : Component
	{
		bool playing;
		float startedAt;
		void OnEnable() { if (playOnAwake) Play(); }
		/// <summary>
		/// Scaled Time.time is used here, unlike AudioSource, and startDelay and playbackSpeed do
		/// not stretch the lifetime.
		/// </summary>
		bool Alive => playing && (loop || Time.time - startedAt < duration + startLifetime);
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
			public Color32 color { get; set; }
		}
		public bool isPlaying => Alive;
		public bool isStopped => !Alive;
		public bool isPaused { get; private set; }
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;
		public float startDelay { get; set; }
		public float playbackSpeed { get; set; } = 1f;
		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public int particleCount => 0;
		public int maxParticles { get; set; } = 1000;
		public void Play() { playing = true; isPaused = false; startedAt = Time.time; }
		public void Play(bool withChildren) => Play();
		public void Stop() => playing = false;
		public void Stop(bool withChildren) => Stop();
		public void Pause() { playing = false; isPaused = true; }
		public void Pause(bool withChildren) => Pause();
		public void Clear() { }
		public void Clear(bool withChildren) { }
		public void Simulate(float t) { }
		public void Emit(int count) { }
		public bool IsAlive() => Alive;
		public bool IsAlive(bool withChildren) => Alive;
		public int GetParticles(Particle[] particles) => 0;
		public void SetParticles(Particle[] particles, int size) { }
	}

	// Java は無い: 呼び出しを記録して既定値を返す
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string className;
		/// <summary>
		/// No Java object is created and the arguments are dropped, so a class name that does not
		/// exist never throws here.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		static T Result<T>(string cls, string method)
		{
			EngineHost.AndroidCalls.Add(cls + "." + method);
			// Every call is only recorded and returns default, except that a requested
			// AndroidJavaObject is a new stub named after the class and member.
			return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(cls + "." + method) : default;
		}
		public T CallStatic<T>(string methodName, params object[] args) => Result<T>(className, methodName);
		public void CallStatic(string methodName, params object[] args)
		{
			EngineHost.AndroidCalls.Add(className + "." + methodName);
			// 端末のプッシュ通知プラグイン: Publish で端末のトークンを Common へ返す (プラグインの UnitySendMessage の代わり)
			if (className.StartsWith(PushPlugin) && methodName == "Publish") GameObject.Find("Common")?.SendMessage("OnPublishGCMToken", PushToken);
		}
		const string PushPlugin = "jp.zalrotec.obaoke.pn.UnityPlugin";
		public const string PushToken = "device-push-token";
		public T Call<T>(string methodName, params object[] args) => Result<T>(className, methodName);
		public void Call(string methodName, params object[] args) => EngineHost.AndroidCalls.Add(className + "." + methodName);
		public T GetStatic<T>(string fieldName) => Result<T>(className, fieldName);
		public T Get<T>(string fieldName) => Result<T>(className, fieldName);
		public void Dispose() { }
	}
	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}

	public static class Handheld
	{
		public static string lastMovie { get; internal set; }
		public static bool PlayFullScreenMovie(string path) => PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor) => PlayFullScreenMovie(path, bgColor, FullScreenMovieControlMode.Full, FullScreenMovieScalingMode.AspectFit);
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode) => PlayFullScreenMovie(path, bgColor, controlMode, FullScreenMovieScalingMode.AspectFit);
		/// <summary>
		/// Only the path is recorded and logged; nothing plays, the call does not block, and it
		/// always returns true.
		/// </summary>
		public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
		{
			lastMovie = path;
			Debug.Log("PlayFullScreenMovie: " + path);
			return true;
		}
		public static void Vibrate() { }
	}

	public static class Random
	{
		static System.Random rng = new System.Random();
		static int seedValue;
		/// <summary>
		/// Reseeding builds a new System.Random, so the same seed yields a different sequence from
		/// Unity's.
		/// </summary>
		public static int seed { get => seedValue; set { seedValue = value; rng = new System.Random(value); } }
		public static float value => (float)rng.NextDouble();
		public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
		/// <summary>
		/// NextDouble is below 1, so max is never returned, although Unity's float Range includes
		/// it.
		/// </summary>
		public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
		public static Vector2 insideUnitCircle { get { double a = rng.NextDouble() * Math.PI * 2, r = Math.Sqrt(rng.NextDouble()); return new Vector2((float)(Math.Cos(a) * r), (float)(Math.Sin(a) * r)); } }
	}
}
