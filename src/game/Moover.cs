/*
 * Moves or turns the object toward a target's position in coroutines paced by speed: a parabolic
 * hop with or without a full spin, a straight line, or a turn about z. The Z variants replace the
 * target's z with one derived from its y through CommonIncludes.PlaneAngle, keeping the z offset
 * from that plane that the object has now. Each call starts its own coroutine, so overlapping
 * calls all write the same transform every frame.
 */
using System.Collections;
using UnityEngine;

namespace game
{
	public class Moover : MonoBehaviour
	{
		public float speed;

		/// <summary>
		/// Lift direction of the arc. Each hop scales it by the travel distance, so the arc height
		/// grows with the jump length.
		/// </summary>
		private readonly Vector3 Vertical = new Vector3(0, 0.8120834f, -0.5835414f);

		public void RotationFlyTo(Transform target)
		{
			StartCoroutine(rotationFlyTo(target.position));
		}

		public void RotationFlyToZ(Transform target)
		{
			Vector3 targetPosition = target.position;
			// The object's z projected to y = 0 on a plane where z changes by PlaneAngle per unit
			// of y.
			float headZ = transform.position.z - transform.position.y * CommonIncludes.PlaneAngle;
			targetPosition.z = target.position.y * CommonIncludes.PlaneAngle + headZ;
			StartCoroutine(rotationFlyTo(targetPosition));
		}

		private IEnumerator rotationFlyTo(Vector3 position)
		{
			Transform curentTransform = transform;
			Vector3 Horizontal = position - curentTransform.position;
			float fullTime = Horizontal.magnitude / speed;
			Vector3 curentVertical = Vertical * Horizontal.magnitude;
			Vector3 startPosition = curentTransform.position;
			float t = 0;
			while (t < 1)
			{
				t += Time.deltaTime / fullTime;
				// Parabola that is 0 at both ends and peaks at 0.25 when t is 0.5. At t 0.25 it
				// gives 0.1875 of the lift vector.
				float y = -(t - 0.5f) * (t - 0.5f) + 0.25f;
				curentTransform.position = startPosition + Horizontal * t + curentVertical * y;
				// One full turn over the hop, reset to identity when the hop ends.
				curentTransform.rotation = Quaternion.Euler(0, 0, 360 * t);
				yield return null;
			}
			curentTransform.position = startPosition + Horizontal;
			curentTransform.rotation = Quaternion.identity;
		}

		public void FlyTo(Transform target)
		{
			StartCoroutine(flyTo(target.position));
		}

		public void FlyToZ(Transform target)
		{
			Vector3 targetPosition = target.position;
			float headZ = transform.position.z - transform.position.y * CommonIncludes.PlaneAngle;
			targetPosition.z = target.position.y * CommonIncludes.PlaneAngle + headZ;
			StartCoroutine(flyTo(targetPosition));
		}

		private IEnumerator flyTo(Vector3 position)
		{
			Transform curentTransform = transform;
			Vector3 Horizontal = position - curentTransform.position;
			float fullTime = Horizontal.magnitude / speed;
			Vector3 curentVertical = Vertical * Horizontal.magnitude;
			Vector3 startPosition = curentTransform.position;
			float t = 0;
			while (t < 1)
			{
				float y = -(t - 0.5f) * (t - 0.5f) + 0.25f;
				curentTransform.position = startPosition + Horizontal * t + curentVertical * y;
				// t advances after the position is set, so the first frame places the object at
				// its start.
				t += Time.deltaTime / fullTime;
				yield return null;
			}
			curentTransform.position = startPosition + Horizontal;
		}

		public void MoveTo(Transform target)
		{
			StartCoroutine(moveTo(target.position));
		}

		public void MoveToZ(Transform target)
		{
			Vector3 targetPosition = target.position;
			float headZ = transform.position.z - transform.position.y * CommonIncludes.PlaneAngle;
			targetPosition.z = target.position.y * CommonIncludes.PlaneAngle + headZ;
			StartCoroutine(moveTo(targetPosition));
		}

		private IEnumerator moveTo(Vector3 position)
		{
			Transform curentTransform = transform;
			Vector3 startPosition = curentTransform.position;
			float fullTime = (startPosition - position).magnitude / speed;
			float t = 0;
			while (t < 1)
			{
				curentTransform.position = Vector3.Lerp(startPosition, position, t);
				yield return null;
				t += Time.deltaTime / fullTime;
			}
			curentTransform.position = position;
		}

		public void RotationTo(Transform target)
		{
			Vector3 to = target.position;
			to.z = transform.position.z;
			StartCoroutine(rotationTo(to));
		}

		private IEnumerator rotationTo(Vector3 to)
		{
			Transform curentTransform = transform;
			Quaternion startRotation = curentTransform.localRotation;
			Vector3 delta = to - curentTransform.position;
			float angle = Vector3.Angle(Vector3.up, delta);
			// Angle from world up to the target direction, signed by delta.x so that a target to
			// the right gives a negative z turn. It is applied on top of the current local
			// rotation.
			Quaternion endRotation = curentTransform.localRotation * Quaternion.Euler(0, 0, -angle * Mathf.Sign(delta.x));
			// Here speed acts as degrees per second. Using t*t makes the turn start slowly and
			// speed up.
			float fullTime = angle / speed;
			float t = 0;
			while (t < 1)
			{
				curentTransform.localRotation = Quaternion.Lerp(startRotation, endRotation, t * t);
				yield return null;
				t += Time.deltaTime / fullTime;
			}
			curentTransform.localRotation = endRotation;
		}
	}
}
