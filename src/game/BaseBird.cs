/*
 * Places the bird at a random point on the border of a fixed rectangle before the base animal
 * start-up runs.
 */
using UnityEngine;

namespace game
{
	public class BaseBird : BaseAnimal
	{
		private void Start()
		{
			transform.localPosition = getRandomPoint(GetRect());
			base.Start();
		}
		protected override Rect GetRect()
		{
			return new Rect(-10f, -5.6f, 20f, 11.2f);
		}
		protected override Vector3 getRandomPoint(Rect rectangle)
		{
			// param walks the top, right, bottom and left edges in turn. For example, with width
			// 20 and height 11.2, param 25 passes the top edge (25-20=5) and lands on the right
			// edge at (10, -0.6).
			float param = Random.Range(0f, (rectangle.width + rectangle.height) * 2);
			if (param < rectangle.width)
				return new Vector3(rectangle.xMin + param, rectangle.yMax);
			param -= rectangle.width;
			if (param < rectangle.height)
				return new Vector3(rectangle.xMax, rectangle.yMin + param);
			param -= rectangle.height;
			if (param < rectangle.width)
				return new Vector3(rectangle.xMin + param, rectangle.yMin);
			param -= rectangle.width;
			return new Vector3(rectangle.xMin, rectangle.yMin + param);
		}
	}
}
