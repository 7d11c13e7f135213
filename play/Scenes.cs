/*
 * Registers each scene name with EngineHost against the static method that builds that scene in
 * code. The cartoon and level scenes are registered by their own classes' Register calls.
 */
using UnityEngine;

namespace Play
{
    /// <summary>Registers a builder for every scene the code loads by name.</summary>
    public static class Scenes
    {
        public static void RegisterAll()
        {
            EngineHost.RegisterScene("LogoScene", LogoScene.BuildLogo);
            EngineHost.RegisterScene("LoadingScene", LoadingScene.BuildLoading);
            EngineHost.RegisterScene("MainMenuScene", MainMenuScene.BuildMainMenu);
            EngineHost.RegisterScene("MapScene", MapScenes.BuildMap);
            EngineHost.RegisterScene("MapSceneCE", MapScenes.BuildMapCE);
            EngineHost.RegisterScene("AllCartoon", CartoonScenes.BuildAllCartoon);
            // CartoonScenes and LevelScenes register their own scene names, so those names do not
            // appear in this list.
            CartoonScenes.Register();
            LevelScenes.Register();
            EngineHost.RegisterScene("Level_2", Level2Scene.BuildLevel2);
            EngineHost.RegisterScene("CollectorsContent", CollectorsScenes.BuildCollectorsContent);
            EngineHost.RegisterScene("ModelViewer", CollectorsScenes.BuildModelViewer);
            // These names match the Level_101 and Level_201 entries in MapScenes.Levels, so the
            // map's buttons for those levels load the mini-games.
            EngineHost.RegisterScene("Level_101", MiniGameScenes.BuildMajong);
            EngineHost.RegisterScene("Level_201", MiniGameScenes.BuildNuts);
        }
    }
}
