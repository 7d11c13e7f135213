/*
 * Ice block that breaks on a click or when Break is called: listeners run first, then a particle
 * effect is spawned and removed after one second, a sound plays and the block is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace game
{
	public class Ice : MonoBehaviour
	{
		public UnityEvent OnBreak = new UnityEvent();
		
		[SerializeField]
		private GameObject iceParticles;
		
		[SerializeField]
		private AudioClip iceBreakSound;

		private void OnMouseDown()
		{
			Break();
		}
		
		public void Break()
		{
			OnBreak.Invoke();
			
			CreateIceParticles();
			PlayIceBreakSound();
			Destroy(gameObject);
		}

		private void PlayIceBreakSound()
		{
			GameController.Instance.GetSoundManager().PlayOneShotSound(iceBreakSound);
		}

		private void CreateIceParticles()
		{
			var iceParticlesInstance = Instantiate(iceParticles);
			
			iceParticlesInstance.transform.position = transform.position;
			Destroy(iceParticlesInstance, 1f);
		}
	}
}
