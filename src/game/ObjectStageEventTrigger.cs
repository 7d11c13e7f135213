/*
 * Fires when the sibling CInteractableObject completes the stage named TargetStage, or any stage
 * when TargetStage is empty.
 */
using UnityEngine;

namespace game
{
    public class ObjectStageEventTrigger : GameEventTrigger
    {
        public string TargetStage;
        
        void Start()
        {
            var interactableObject = GetComponent<CInteractableObject>();
            
            if (interactableObject == null)
            {
                Debug.LogError("Missing CInteractableObject for ObjectStageEventTrigger component");
                return;
            }
            
            interactableObject.onObjectStageCompleted.AddListener(OnObjectStageCompleted);
        }

        private void OnObjectStageCompleted(Stage stage)
        {
            // Later matching completions do nothing, since Trigger fires only once.
            if (TargetStage == string.Empty || stage.StageName == TargetStage)
            {
                Trigger();
            }
        }
    }
}
