/*
 * Exposes parameterless public methods that each forward one fixed award, or one collectable
 * increment, to the awards controller. The controller is fetched once in Awake from the
 * GameController singleton, so that singleton must exist before this component wakes.
 */
using UnityEngine;

namespace game
{
	public class AwardsInterface : MonoBehaviour
	{
		private CAwardsController _awardsController;

		private void Awake()
		{
			// The controller is cached once here, so any call made before Awake would reach a null
			// controller.
			_awardsController = GameController.Instance.GetAwardsController();
		}
		
		public void AddTraderExchangeCollectable()
		{
			// Each call reports a progress increment of 1 for the trader-exchange collectable.
			_awardsController.AddAwardCollectableProgress(AwardCollectableType.TRADER_EXCHANGE, 1);
		}
		
		public void ReceiveIglooAward()
		{
			// The Receive methods differ only in the AwardType they pass. What repeated calls for
			// the same award do is decided by the controller.
			_awardsController.ReceiveAward(AwardType.IGLOO);
		}
		public void ReceiveNartAward()
		{
			_awardsController.ReceiveAward(AwardType.NART);
		}
		public void ReceiveTreeAward()
		{
			_awardsController.ReceiveAward(AwardType.TREE);
		}
		public void ReceiveStarAward()
		{
			_awardsController.ReceiveAward(AwardType.STAR);
		}
		public void ReceiveVelundAward()
		{
			_awardsController.ReceiveAward(AwardType.VELUND);
		}
		public void ReceiveWingsAward()
		{
			_awardsController.ReceiveAward(AwardType.WINGS);
		}
		public void ReceiveEagleAward()
		{
			_awardsController.ReceiveAward(AwardType.EAGLE);
		}
		public void ReceiveHornAward()
		{
			_awardsController.ReceiveAward(AwardType.HORN);
		}
		public void ReceiveSource1Award()
		{
			_awardsController.ReceiveAward(AwardType.SOURCE_1);
		}
		public void ReceiveSource2Award()
		{
			_awardsController.ReceiveAward(AwardType.SOURCE_2);
		}
		public void ReceiveSource3Award()
		{
			_awardsController.ReceiveAward(AwardType.SOURCE_3);
		}
		public void ReceiveGulveidAward()
		{
			_awardsController.ReceiveAward(AwardType.GULVEID);
		}
		public void ReceivePotionAward()
		{
			_awardsController.ReceiveAward(AwardType.POTION);
		}
		public void ReceiveTreeSaveAward()
		{
			_awardsController.ReceiveAward(AwardType.TREE_SAVE);
		}
		public void ReceiveRatatoskAward()
		{
			_awardsController.ReceiveAward(AwardType.RATATOSK);
		}
		public void ReceiveSaveDwellersAward()
		{
			_awardsController.ReceiveAward(AwardType.SAVE_DWELLERS);
		}
		public void ReceiveAvalancheAward()
		{
			_awardsController.ReceiveAward(AwardType.AVALANCHE);
		}
		public void ReceiveNanukAward()
		{
			_awardsController.ReceiveAward(AwardType.NANUK);
		}
	}
}
