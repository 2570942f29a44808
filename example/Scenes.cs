using UnityEngine;

/// <summary>
/// The game's scenes in build order (as SCENE_ENUM numbers them), each the list of the objects it
/// holds, made from the prefab files under src/Resources.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Host.AddScene("StartUp",
            "StartUp/LogoAnimation",
            "StartUp/FlurryAnalytics");
        Host.AddScene("GameAndUI",
            "GameAndUI/UiManager",
            "GameAndUI/User",
            "GameAndUI/ItemManager",
            "GameAndUI/GemProductManager",
            "GameAndUI/Achievement",
            "GameAndUI/MusicTrackManager",
            "GameAndUI/MountManager",
            "GameAndUI/ErChunkManager",
            "GameAndUI/Chartbooster",
            "GameAndUI/DebugUI");
        Host.AddScene("InGame",
            "InGame/Main Camera",
            "InGame/ErWorldBender",
            "InGame/Chunks",
            "InGame/SkyboxSaturation",
            "InGame/ErChaser",
            "InGame/DebugDisplay",
            "InGame/CutsceneManager");
        Host.AddScene("Transition",
            "Transition/EmptySceneGui");
    }
}
