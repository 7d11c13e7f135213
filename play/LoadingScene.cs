using game;
using UnityEngine;

namespace Play
{
    /// <summary>The loading screen: a filling bar whose child 0 is the "press a key" line, and a hint.</summary>
    public static class LoadingScene
    {
        public static void BuildLoading()
        {
            Build.Camera();
            var canvas = Build.Canvas("LoadingCanvas");
            Build.Image("Background", canvas.transform, "loading_bg");
            var bar = Build.Image("ProgressBar", canvas.transform, "progress_bar", new Vector2(0, -400));
            bar.fillAmount = 0;
            Build.Text("PressKey", bar.transform, "Press any key to continue", new Vector2(0, -40)).gameObject.SetActive(false);
            var loading = canvas.gameObject.AddComponent<CLoadingScene>();
            loading.ProgressBar = bar;
            loading.HintText = Build.Text("Hint", canvas.transform, "", new Vector2(0, -300));
        }
    }
}
