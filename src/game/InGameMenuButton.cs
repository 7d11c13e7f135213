/*
 * Opens the in-game menu on Escape unless it is already open or time is stopped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace game
{
    public class InGameMenuButton : MonoBehaviour
    {
        public Panel InGameMenuPanel;

        void Update()
        {
            if(InGameMenuPanel.gameObject.activeSelf || Math.Abs(Time.timeScale) < float.Epsilon)
                return;

            if (Input.GetKeyDown(KeyCode.Escape))
                InGameMenuPanel.Open();
        }
    }
}
