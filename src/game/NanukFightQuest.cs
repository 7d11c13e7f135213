/*
 * Runs the Nanuk quest. Using the trumpet lowers the power dome, opens the force place and starts
 * a timer. When the timer runs out, the trumpet is reset with TrumpetRepeatPrice, the dome returns
 * and the force place closes. Using the force place pauses the timer and sends Nanuk there; when
 * that interaction ends, Nanuk walks home, and his arrival resumes the timer and resets the force
 * place.
 */
using UnityEngine;

namespace game
{
	public class NanukFightQuest : MonoBehaviour
	{
		public CInteractableObject Trumpet;
		public CInteractableObject ForcePlace;
		public GameObject PowerDome;

		public Nanuk Nanuk;
		
		public CTimeBar NanukTimeBar;

		public ResourceList TrumpetRepeatPrice;
		public float TrumpetTimeout = 40f;
		
		public void OnTrumpetUsed()
		{
			PowerDome.gameObject.SetActive(false);
			ForcePlace.InteractionDisabled = false;
			
			NanukTimeBar.StartFilling(TrumpetTimeout, 0f, () =>
			{
				NanukTimeBar.gameObject.SetActive(false);
				ForcePlace.InteractionDisabled = true;
				Trumpet.ResetObject();
				Trumpet.GetComponent<CSubObjective>().UndoComplete();
				Trumpet.CurrentStage.Price.Resources = TrumpetRepeatPrice;
				PowerDome.gameObject.SetActive(true);
				Nanuk.GetComponent<CInteractableObject>().CancelInteraction();
			});
		}

		public void OnForceplaceUsed()
		{
			NanukTimeBar.Paused = true;
			Nanuk.MoveToForceplace(ForcePlace);
			// The listeners of an earlier use are removed first, so each runs once.
			Nanuk.OnArrivedHomeEvent.RemoveListener(OnNanukArrivedHome);
			Nanuk.OnArrivedHomeEvent.AddListener(OnNanukArrivedHome);
			ForcePlace.CurrentStage.interaction.EndInteraction.RemoveListener(Nanuk.GoHome);
			ForcePlace.CurrentStage.interaction.EndInteraction.AddListener(Nanuk.GoHome);
		}

		public void CompleteQuest()
		{
			NanukTimeBar.gameObject.SetActive(false);
			ForcePlace.InteractionDisabled = true;
			Trumpet.InteractionDisabled = true;
		}

		private void OnNanukArrivedHome()
		{
			NanukTimeBar.Paused = false;
			ForcePlace.ResetObject();
		}

		private void Start()
		{
			// The force place stays closed until the trumpet is used.
			ForcePlace.InteractionDisabled = true;
		}
	}
}
