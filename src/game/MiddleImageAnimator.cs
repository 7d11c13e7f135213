/*
 * Animates a sprite every frame. It pulses the alpha and eases the rotation toward one of three
 * tilts. It steps a shader _R value toward one of three targets, corrected for the current tilt.
 * It bobs the sprite in a small circle around its start position and turns its two children to
 * look at the sibling objects Button< and Button|. SetFirstState and SetSecondState choose the
 * tilt and the _R target by index and ignore out-of-range values. The coroutine reads both every
 * frame, so changes apply smoothly.
 */
using System.Collections;
using UnityEngine;

namespace game
{
	public class MiddleImageAnimator : MonoBehaviour
	{
		[SerializeField]
		float RotationSpeed;
		private readonly Quaternion[] firstImageStates = new[]
		{
			Quaternion.Euler(0f, 0f, 45),
			Quaternion.Euler(0f, 0f, 0f),
			Quaternion.Euler(0f, 0f, -45)
		};

		private readonly float[] secondImageStates = new[]
		{
			5.497787f,
			3.926991f,
			2.356194f
		};

		private int firstState = 1;
		private int secondState = 1;

		private void Start()
		{
			StartCoroutine(CircleMove());
		}
		private IEnumerator CircleMove()
		{
			Vector3 centrPosition = transform.position;
			Transform leftChild = transform.GetChild(0);
			Transform rightChild = transform.GetChild(1);
			Vector3 leftDirection = transform.parent.Find("Button<").position;
			leftDirection.z = leftChild.position.z;
			leftDirection.y += 0.8f;
			Vector3 rightDirection = transform.parent.Find("Button|").position;
			rightDirection.z = leftChild.position.z;
			rightDirection.y += 0.8f;
			int rotation = Shader.PropertyToID("_R");
			int color = Shader.PropertyToID("_TintColor");
			Material mat = GetComponent<SpriteRenderer>().material;
			// The start angle in degrees, in the same -180..180 range as rZ below.
			float startR = transform.rotation.eulerAngles.z;
			startR = startR > 180f ? startR - 360f : startR;
			while (true)
			{
				// Triangle wave with a 7-second period. At Time.time 3.5 the fraction is 0.5,
				// giving |0.5*2-1| = 0 and alpha 0.4; at 0 or 7 it gives alpha 1.
				float percent = (Time.time / 7);
				percent -= (int)percent;
				percent *= 2;
				percent--;
				percent = Mathf.Abs(percent);
				mat.SetColor(color, new Color(1, 1, 1, Mathf.Lerp(0.4f, 1f, percent)));
				// Compares only the quaternions' z components. Dividing by that gap makes the lerp
				// fraction grow as the gap closes, and the cap at 1 snaps the rotation into place.
				float deltaF = transform.rotation.z - firstImageStates[firstState].z;
				if (deltaF != 0)
				{
					float step = ((RotationSpeed * Time.deltaTime / Mathf.Abs(deltaF)));
					if (step > 1) step = 1;
					transform.rotation = Quaternion.Lerp(transform.rotation, firstImageStates[firstState], step);
				}
				float rZ = transform.rotation.eulerAngles.z;
				rZ = rZ > 180f ? rZ - 360f : rZ;
				// Tilt change since the start, in radians. It is subtracted from the _R target so
				// the second image offsets the first image's rotation.
				float FirstCorrection = Mathf.Deg2Rad * (rZ - startR);
				float deltaS = ((mat.GetFloat(rotation)) - (secondImageStates[secondState] - FirstCorrection));
				if (deltaS != 0)
				{
					float step = RotationSpeed * Time.deltaTime * 2f;
					if (step < Mathf.Abs(deltaS))
					{
						mat.SetFloat(rotation, mat.GetFloat(rotation) - step * Mathf.Sign(deltaS));
					}
					else
					{
						mat.SetFloat(rotation, secondImageStates[secondState] - FirstCorrection);
					}
				}
				Vector3 offset = new Vector3(Mathf.Sin(Time.time * RotationSpeed), Mathf.Cos(Time.time * RotationSpeed)) / 10;
				transform.position = centrPosition + offset;
				leftChild.LookAt(leftDirection, Vector3.up);
				rightChild.LookAt(rightDirection, Vector3.up);
				yield return null;
			}
		}
		public void SetFirstState(int s)
		{
			if (s < 0)
				return;
			if (s >= firstImageStates.Length)
				return;
			firstState = s;
		}
		public void SetSecondState(int s)
		{
			if (s < 0)
				return;
			if (s >= secondImageStates.Length)
				return;
			secondState = s;
		}
	}
}
