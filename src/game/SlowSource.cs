/*
 * Each frame, slows every worker inside this object's collider bounds by SlowPercent for
 * SlowDuration seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
	public class SlowSource : MonoBehaviour
	{
		public float SlowDuration = 10f;
		public float SlowPercent = 50f;
		
		private Collider2D _collider;
		private AudioSource _audioSource;

		private void Awake()
		{
			_collider = GetComponent<Collider2D>();
		}

		private void Update() 
		{
			if(_collider != null)
			{
				// The zone is the collider's axis-aligned bounding box, so it can be larger than
				// the collider's actual shape.
				List<CWorker> workers = CUnitController.Instance.GetWorkersInZone(_collider.bounds);
				if (workers.Count > 0)
				{
					workers.ForEach(worker => worker.SlowDownByPercent(SlowPercent, SlowDuration));
					if (_audioSource != null && !_audioSource.isPlaying)
					{
						_audioSource.Play();
					}
				}
			}
		}
	}
}
