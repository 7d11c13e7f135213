using System.Collections;
using UnityEngine;

namespace game
{
	public class MoveCurves : MonoBehaviour
	{	
		public static IEnumerator Parabola(Transform obj, Vector3 endPosition, float speed)
		{
			// Вид кривой задаётся векторами Horizontal и Vertical
			Vector3 horizontal = endPosition - obj.position;//горизонтальное смещение
			// Same arc vector as Moover; its length scales with the horizontal distance.
			Vector3 vertical = new Vector3(0, 0.8120834f, -0.5835414f);
			vertical *= horizontal.magnitude;//вертикальное смещение
											 
			//t - следующая позиция на графике функции, fullTime - время за которое проходиться полный путь
			Vector3 startPosition = obj.position;
			float fullTime = horizontal.magnitude / speed;
			float t = 0;
			// t runs from 0 to 1 over fullTime seconds; the last frame can overshoot, so the end
			// point is set exactly after the loop.
			while (t < 1)
			{
				float y = -(t - 0.5f) * (t - 0.5f) + 0.25f;//f(t)или y
				obj.position = startPosition + horizontal * t + vertical * y;
				yield return null;
				t += Time.deltaTime / fullTime;
			}
			obj.position = startPosition + horizontal;
		}

		public static IEnumerator Line(Transform obj, Vector3 endPosition, float speed)
		{
			Vector3 horizontal = endPosition - obj.position;
			Vector3 startPosition = obj.position;

			float fullTime = horizontal.magnitude / speed;
			float t = 0;
			while (t < 1)
			{
				// t advances before the first write, so the object moves on the very first frame
				// and may pass the end before the exact end point is set.
				t += Time.deltaTime / fullTime;
				obj.position = startPosition + horizontal * t;
				yield return null;
			}
			obj.position = startPosition + horizontal;
		}
	}
}
