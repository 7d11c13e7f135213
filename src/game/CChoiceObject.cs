/*
 * An interactable object whose stage is picked from outside by index, as the choice menu does,
 * rather than advanced in order. Finishing a stage only raises onObjectStageCompleted, and a few
 * public methods forward hero upgrades to CUnitController.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace game
{
    public class CChoiceObject : CInteractableObject
    {
        public virtual Stage GetChoice(int index)
        {
            // An out-of-range index gives null instead of throwing.
            return stages.ElementAtOrDefault(index);
        }

        public void HandleInteraction(Stage stage)
        {
            // Matched by reference; a stage not in the list gives index -1.
            CurrentStageIndex = stages.FindIndex(s => s == stage);
            HandleInteraction();
        }

        protected override void OnMouseEnter()
        {
            if (!InteractionDisabled)
            {
                // Only the title is set here; listeners on OnBubbleInfoUpdate fill in the rest
                // before the bubble is shown.
                var bi = new BubbleInfo(
                    nameTitle,
                    transform.position,
                    null,
                    null,
                    null,
                    null);

                OnBubbleInfoUpdate.Invoke(bi);
                
                CLevelController.Instance.Bubble.ShowBubble(bi);
            }
            else
            {
                base.OnMouseEnter();
            }
        }
                
        public override void MoveToNextStage()
        {
            // The index is left unchanged, so the same choice stays current.
            onObjectStageCompleted.Invoke(CurrentStage);
        }

        public void AddMagicWorker()
        {
            CUnitController.Instance.AddArtefactWorker();
        }
        
        public void UpgradeEvarand()
        {
            CUnitController.Instance.GetHero(E_PEOPLE_TYPE.E_HERO_BIG).Upgrade();
        }

        public void UpgradeBoromir()
        {
            CUnitController.Instance.GetHero(E_PEOPLE_TYPE.E_HERO_SMALL).Upgrade();
        }
        
        public void UpgradeRatatosk()
        {
            CUnitController.Instance.GetHero(E_PEOPLE_TYPE.E_RATATOSK).Upgrade();
        }
    }
}
