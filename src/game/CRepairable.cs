/*
 * Single-stage repair target. Reset fills in one stage that needs a worker playing "hammer" for 3
 * seconds.
 */
using System.Collections.Generic;
using UnityEngine;

namespace game
{
    /// <summary>
    /// One stage interactable, play default vfx and stop being danger
    /// </summary>
    public class CRepairable : CInteractableObject
    {
        private void Reset()
        {
            stages = new List<Stage>
            {
                new Stage
                {
                    RequiredWorkers = new List<RequiredWorker>()
                    {
                        new RequiredWorker
                        {
                            workerType = E_PEOPLE_TYPE.E_WORKER,
                            Animation = "hammer",
                        }
                    },
                    WorkTime = 3f
                }
            };
        }

        /// <summary>
        /// The object stays active. Interaction is turned off, and setting DangerWeight to 0 makes
        /// the level controller recompute danger.
        /// </summary>
        protected override void OnObjectStagesComplete()
        {
            CreateDefaultVfx();
            
            InteractionDisabled = true;
            DangerWeight = 0;
        }
    }
}
