// Stand-in for the Unity engine: the camera and the screen, with no display behind them.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;

        // The display's own resolution, whatever the window's size.
        public static Resolution currentResolution => new Resolution { width = 1920, height = 1080 };

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    // Orthographic, 5.4 world units from its position to the top of the screen, the screen's aspect.
    public class Camera : Behaviour
    {
        private const float HalfHeight = 5.4f;

        public static Camera main
        {
            get
            {
                foreach (var go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    var camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                        return camera;
                }
                return null;
            }
        }

        public static void SetupCurrent(Camera cur)
        {
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var p = transform.position;
            var halfWidth = HalfHeight * Screen.width / Screen.height;
            return new Vector3(p.x + (position.x / Screen.width * 2f - 1f) * halfWidth,
                p.y + (position.y / Screen.height * 2f - 1f) * HalfHeight, p.z + position.z);
        }
    }
}
