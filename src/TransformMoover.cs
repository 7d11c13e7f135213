/*
 * Starts a parabolic or straight coroutine toward where the target is now at Speed, so later moves
 * of the target are not followed.
 */
using UnityEngine;

public class TransformMoover : MonoBehaviour 
{
	public float Speed = 5f;
	public void JumpTo(Transform target)
	{
		StartCoroutine(game.MoveCurves.Parabola(this.transform, target.position, Speed));
	}
	public void MoveTo(Transform target)
	{
		StartCoroutine(game.MoveCurves.Line(this.transform, target.position, Speed));
	}
}
