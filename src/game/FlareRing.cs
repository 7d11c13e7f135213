/*
 * Expands a circular trigger and its particle emitter over Lifetime seconds, breaking each Ice it
 * touches, then deactivates itself.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace game
{
	public class FlareRing : MonoBehaviour
	{
		public float EndRadius = 10f;
		public float Lifetime = 3f;

		private float _timeLived = 0f;
		private float _startRadius;
		private CircleCollider2D _collider;
		private ParticleSystem _particleSystem;
		private ParticleSystem.ShapeModule _particleSystemShape;

		private void Start()
		{
			_collider = GetComponent<CircleCollider2D>();
			_particleSystem = GetComponent<ParticleSystem>();
			_particleSystemShape = _particleSystem.shape;
			_startRadius = _collider.radius;
		}

		private void Update()
		{
			if(_timeLived > Lifetime)
			{
				if (gameObject.activeSelf)
				{
					gameObject.SetActive(false);
				}
				return;
			}
			
			_timeLived += Time.deltaTime;

			// The radius grows linearly from the collider's initial radius by EndRadius: with a
			// start of 1, an EndRadius of 10 and a Lifetime of 3 it is 6 at 1.5 s, and the
			// particle shape radius stays 1.3 times larger.
			var radius = Mathf.Lerp(_startRadius, _startRadius + EndRadius, _timeLived / Lifetime);
			_collider.radius = radius;
			_particleSystemShape.radius = radius * 1.3f;
		}
		
		private void OnTriggerEnter2D(Collider2D col)
		{
			var ice = col.gameObject.GetComponent<Ice>();
			if (ice == null) return;
			ice.Break();
		}
	}
}
