// Stand-in for UnityEngine.Camera: orthographic and perspective projection between screen, viewport and world.
using System;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Maps points between screen pixels, viewport fractions and world space for orthographic and
	/// perspective cameras, and lists the enabled cameras, with main being the one tagged
	/// MainCamera.
	/// </summary>
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public int cullingMask { get; set; } = -1;
		public float depth { get; set; }
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Texture targetTexture { get; set; }
		float? aspectSet;
		public float aspect { get => aspectSet ?? (pixelHeight > 0 ? pixelWidth / pixelHeight : 1f); set => aspectSet = value; }
		public void ResetAspect() => aspectSet = null;
		public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
		public float pixelWidth => pixelRect.width;
		public float pixelHeight => pixelRect.height;

		static Camera[] Enabled() => Engine.LiveComponents(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToArray();
		public static Camera main => Enabled().FirstOrDefault(c => c.CompareTag("MainCamera"));
		public static Camera[] allCameras => Enabled();
		public static int allCamerasCount => Enabled().Length;
		/// <summary>
		/// This is always main here, while in Unity it is the camera rendering at that moment and
		/// null outside rendering.
		/// </summary>
		public static Camera current => main;

		float TanHalf => (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		Vector3 Cam(Vector3 local) => transform.position + transform.rotation * local;

		// viewport (0..1, z = カメラからの距離) <-> ワールド
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float nx = v.x * 2 - 1, ny = v.y * 2 - 1;
			return orthographic ? Cam(new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, v.z))
				: Cam(new Vector3(nx * TanHalf * aspect * v.z, ny * TanHalf * v.z, v.z));
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			var l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float nx, ny;
			if (orthographic) { nx = l.x / (orthographicSize * aspect); ny = l.y / orthographicSize; }
			else { float z = Math.Abs(l.z) < 1e-6f ? 1e-6f : l.z; nx = l.x / (z * TanHalf * aspect); ny = l.y / (z * TanHalf); }
			return new Vector3((nx + 1) * 0.5f, (ny + 1) * 0.5f, l.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { var r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { var r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
		public Vector3 WorldToScreenPoint(Vector3 w) => ViewportToScreenPoint(WorldToViewportPoint(w));
		public Ray ViewportPointToRay(Vector3 v)
		{
			var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return orthographic ? new Ray(near, transform.forward) : new Ray(near, near - transform.position);
		}
		public Ray ScreenPointToRay(Vector3 s) => ViewportPointToRay(ScreenToViewportPoint(s));
		/// <summary>
		/// Draws nothing, unlike Unity, which renders the camera when this is called.
		/// </summary>
		public void Render() { }
	}
}
