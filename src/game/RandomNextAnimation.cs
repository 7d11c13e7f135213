/*
 * On entering a state, picks a weighted random index from probabilities and writes that index plus
 * one to the Animator's transitionIndex integer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	public class RandomNextAnimation : StateMachineBehaviour
	{
		public List<float> probabilities = new List<float>();

		private float[] _probabilitiesSum;
		private int _count;

		private void Awake()
		{
			_count = probabilities.Count;
			if (_count <= 0) return;
			_probabilitiesSum = new float[_count];
			_probabilitiesSum[0] = probabilities[0];
			for (var i = 1; i < _count; i++)
			{
				// Running totals. Weights 1 and 3 give sums 1 and 4, so a roll in [0,1) picks
				// index 0 and one in [1,4) picks index 1, written as 1 or 2.
				_probabilitiesSum[i] = _probabilitiesSum[i - 1] + probabilities[i];
			}
		}

		public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
		{
			OnState(animator);
		}
	
		private void OnState(Animator animator)
		{
			if (_count <= 0) return;
			var r = Random.Range(0, _probabilitiesSum[_count - 1]);
			var currentAnimationNumber = 0;
			for (var i = 0; i < _count; i++)
			{
				if (r < _probabilitiesSum[i])
				{
					currentAnimationNumber = i;
					break;
				}
			}
			animator.SetInteger("transitionIndex", currentAnimationNumber + 1);
		}
	}
}
