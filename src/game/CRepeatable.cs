/*
 * Interactable that runs part of its stage list a set number of times. Each time the last stage
 * completes, timesRepeated grows and the object jumps back to repeatFromStageIndex. After
 * repeatTimes passes, afterLastRepeat fires, the default effect plays, interaction is disabled and
 * DangerWeight drops to zero. Its hover bubble also shows the income still to come.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine.Events;

namespace game
{
    /// <summary>
    /// Repeat specified amount of time, each time repeat only part of stages array
    /// Can dispay how many times left and update after each repet
    /// Play default vfx and stop being danger
    /// </summary>
    public class CRepeatable : CInteractableObject
    {
        public int repeatFromStageIndex;
        public int repeatTimes = 1;
        public UnityEvent afterLastRepeat;
        private int timesRepeated = 0;

        protected override void OnObjectStagesComplete()
        {
            timesRepeated++;
            // Example: with 3 stages, repeatFromStageIndex 1 and repeatTimes 3, stages 0, 1 and 2
            // run once, then stages 1 and 2 run twice more; the third completion ends it.
            if (timesRepeated >= repeatTimes)
            {
                afterLastRepeat.Invoke();
                
                CreateDefaultVfx();
                InteractionDisabled = true;
                DangerWeight = 0;

            }
            else
                ResetObject(repeatFromStageIndex);
        }

        protected override void OnMouseEnter()
        {
            // Unlike the base version, this shows no bubble at all when interaction is disabled.
            if (CurrentStage != null && !InteractionDisabled)
            {
                BubbleInfo bubbleInfo = new BubbleInfo(nameTitle, transform.position, CurrentStage.Price.Resources, 
                    CurrentStage.Incom.Resources, 
                    CurrentStage.RequiredWorkers.Select(rw => rw.workerType).ToList(), 
                    CurrentStage.Price.SpecialRequirementsSprite 
                    );

                int timesLeft = repeatTimes - timesRepeated;
                // Income left is shown only while fewer than 100 runs remain. Each resource is
                // multiplied by timesLeft, so 2 wood with 3 runs left shows 6.
                if (timesLeft < 100)
                {
                    ResourceList resourcesLeft = CurrentStage.Incom.Resources.Copy();
                    List<UnityEngine.Sprite> keys = new List<UnityEngine.Sprite>(resourcesLeft.Keys);
                    keys.ForEach(k => resourcesLeft[k] *= timesLeft);
                    
                    bubbleInfo.resourcesLeft = resourcesLeft;
                }

                OnBubbleInfoUpdate.Invoke(bubbleInfo);
                CLevelController.Instance.Bubble.ShowBubble(bubbleInfo);
            }
        }
    }
}
