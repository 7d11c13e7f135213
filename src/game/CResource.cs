/*
 * Single-stage resource pickup. Reset fills in one stage that needs a worker playing "search" for
 * 0.6 seconds.
 */
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// One stage interactable, play default vfx and disable
    /// </summary>
    public class CResource : CInteractableObject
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
                            Animation = "search",
                        }
                    },
                    WorkTime = 0.6f
                }
            };
        }
        
        /// <summary>
        /// Plays the default effect and deactivates, which also removes the object from its
        /// waypoint.
        /// </summary>
        protected override void OnObjectStagesComplete()
        {
            CreateDefaultVfx();
            Deactivate();
        }
    }
}
