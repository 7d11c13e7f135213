/*
 * Single-stage obstacle. Reset, which Unity calls when the component is added or reset in the
 * editor, fills in one stage that needs a worker playing "work" for 2 seconds.
 */
using System.Collections.Generic;

namespace game
{
    /// <summary>
    /// One stage interactable, play default vfx and disable
    /// </summary>
    public class CObstacle : CInteractableObject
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
                            Animation = "work",
                        }
                    },
                    WorkTime = 2f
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
