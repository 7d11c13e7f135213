/*
 * Starts a dialog with this object's sprites and text key, waiting while the time scale is zero.
 * Each StartInGameDialog overload either starts the dialog at once or sets a flag that Update
 * checks each frame until time resumes.
 */
using game;
using UnityEngine;

namespace game
{
    public class InGameDialog : MonoBehaviour
    {
        public Sprite[] DialogSprites;
        public string DialogKey;

        private bool _isDelaedStart;
        private CDialog _dialog;

        public void StartInGameDialog()
        {
            // The level's dialog panel is used when none is passed in.
            _dialog = CLevelController.Instance.GetDialogPanel();

            if (Time.timeScale == 0)
            {
                _isDelaedStart = true;
            }
            else
            {
                _dialog.MainStart(DialogSprites, DialogKey, true);
            }
        }

        public void StartInGameDialog(CDialog dialog)
        {
            _dialog = dialog;

            if (Time.timeScale == 0)
            {
                _isDelaedStart = true;
            }
            else
            {
                _dialog.MainStart(DialogSprites, DialogKey, true);
            }
        }

        void Update()
        {
            if(!_isDelaedStart || Time.timeScale == 0)
                return;
            _isDelaedStart = false;
            _dialog.MainStart(DialogSprites, DialogKey, true);
        }
    }
}
