using game;
using UnityEngine;

namespace Play
{
    /// <summary>The first scene: the splash logos of StreamingAssets/Logos/Logos.xml on one image.</summary>
    public static class LogoScene
    {
        public static void BuildLogo()
        {
            Build.Camera();
            var canvas = Build.Canvas("LogoCanvas");
            Build.Image("Background", canvas.transform, "logo_bg");
            var logo = canvas.gameObject.AddComponent<CLogoScene>();
            logo.mainImage = Build.Image("Logo", canvas.transform);
            logo.timeToHide = 1f;
        }
    }
}
