/*
 * Flies a bird along repeated random curved passes that start and end just outside the camera
 * view. Start measures the view edges in world units, widened by saveDistanse. Each pass picks two
 * random points on that border, bends a midpoint sideways and hands the three points to an
 * Interpolation component. Update copies the interpolated position and turns the bird along its
 * velocity. It starts a new pass once the interpolation reports inactive or the bird is more than
 * 20 units out on x or y.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	public class CBird_3D : MonoBehaviour
	{
		public float speed = 10;
		public float saveDistanse = 1;

		private readonly float sqrt2 = Mathf.Sqrt(2);

		private Vector2 screenBorderLeftDown, screenBorderRightUp;
		private Interpolation interpolation;
		private Transform _transform;
		private float stableZ;

		public static List<int> ints;

		private void Awake()
		{
			// The component is added in Awake so that it exists before Start calls
			// GenerateRandomPass.
			interpolation = gameObject.AddComponent<Interpolation>();
		}

		private void Start()
		{
			stableZ = -20;
			_transform = gameObject.transform;
			screenBorderLeftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0));
			screenBorderLeftDown -= new Vector2(saveDistanse, saveDistanse);
			screenBorderRightUp = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height));
			screenBorderRightUp += new Vector2(saveDistanse, saveDistanse);
			GenerateRandomPass();
		}

		private void Update()
		{
			if (!interpolation.isActiv || IsFarFarAway())
			{
				GenerateRandomPass();
				return;
			}
			_transform.position = interpolation.CurentPosition;
			Quaternion rot = Quaternion.FromToRotation(Vector3.left, new Vector3(interpolation.CurentSpeed.x, 0, interpolation.CurentSpeed.y * sqrt2));
			_transform.localRotation = rot;
		}

		private bool IsFarFarAway()
		{
			return Mathf.Abs(_transform.position.x) > 20 || Mathf.Abs(_transform.position.y) > 20;
		}

		private void GenerateRandomPass()
		{
			Vector3 start, end;
			start = RandomOutCamPosition();
			end = RandomOutCamPosition();
			Vector3 deltaStartEnd = (end - start) / 2;
			// Rotates the half-span a quarter turn and scales it by a random 0..1 factor, so the
			// midpoint bows sideways by up to half the start-end distance.
			Vector3 delta = new Vector3(deltaStartEnd.y, -deltaStartEnd.x) * Random.Range(0, 1f);
			Vector3 middle = start + deltaStartEnd - delta;
			start.z = stableZ;
			end.z = stableZ;
			middle.z = stableZ;
			_transform.position = start;
			interpolation.StartInterpolating(new[] { start, middle, end }, new[] { speed, speed });
		}

		private Vector3 RandomOutCamPosition()
		{
			Vector2 sizeScreenBorder = screenBorderRightUp - screenBorderLeftDown;
			float allPerimetr = (sizeScreenBorder.x + sizeScreenBorder.y) * 2;
			float curentPerimert = Random.Range(0, allPerimetr);
			float x = Mathf.Min(curentPerimert, sizeScreenBorder.x);
			curentPerimert -= x;
			float y = Mathf.Min(curentPerimert, sizeScreenBorder.y);
			curentPerimert -= y;
			float backX = Mathf.Min(curentPerimert, sizeScreenBorder.x);
			curentPerimert -= backX;
			float backY = Mathf.Min(curentPerimert, sizeScreenBorder.y);
			return new Vector2(screenBorderLeftDown.x + x - backX, screenBorderLeftDown.y + y - backY);
		}
	}
}
