// Stand-in for UnityEngine.Camera: holds its settings and renders nothing; its view gives the mouse's ray.
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float depth;

		/// <summary>The enabled camera on an active object tagged "MainCamera" drawn last (the greatest depth, the first of equals).</summary>
		public static Camera main => FindObjectsOfType<Camera>().Where(c => c.enabled && c.CompareTag("MainCamera")).OrderByDescending(c => c.depth).FirstOrDefault();

		/// <summary>The ray from the camera through a screen point (pixels from the bottom left), by its vertical field of view.</summary>
		internal Ray ScreenPointToRay(Vector3 pos)
		{
			float focal = Screen.height * 0.5f / (float)System.Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			// Starts at the camera; Unity starts it on the near plane.
			return new Ray(transform.position, transform.TransformDirection(new Vector3(pos.x - Screen.width * 0.5f, pos.y - Screen.height * 0.5f, focal)));
		}
	}
}
