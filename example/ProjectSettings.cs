/*
 * Fills the engine's global settings before any scene is built: version, mobile flag, a 1920×1080
 * screen, layer names, six quality levels and the scene list with its builders.
 */
using UnityEngine;

/// <summary>The project settings the engine would read: version, layers, quality levels, scene list.</summary>
public static class ProjectSettings
{
    public static void Apply(bool vr, bool mobile)
    {
        Application.version = "1.2.0";
        Application.isMobilePlatform = mobile;
        Screen.width = 1920;
        Screen.height = 1080;
        LayerMask.Names = new string[32];
        string[] layers = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", "Player", "TreeInfo", "Terrain", null, null, "XR Controller" };
        // Names gets 32 empty slots and the list is copied from index 0, so a name's position is
        // its layer number: "UI" is 5, "Terrain" 8 and "XR Controller" 11. The null entries and
        // slots 12 to 31 stay unnamed.
        layers.CopyTo(LayerMask.Names, 0);
        QualitySettings.Levels = new[]
        {
            Level("Low", 0.5f, 150, 40, 30),
            Level("Medium", 0.75f, 200, 50, 40),
            Level("High", 1f, 300, 60, 50),
            Level("Ultra", 1.5f, 400, 80, 60),
            Level("Mobile", 0.5f, 120, 30, 20),
            Level("MetaXR", 0.5f, 120, 30, 20),
        };
        Engine.SceneNames = new[] { "Title", "Game" };
        // The builders capture vr and follow SceneNames by index, so LoadScene(0) in Host.Start
        // runs TitleScene.Build.
        Engine.SceneBuilders = new System.Action[] { () => TitleScene.Build(vr), () => GameScene.Build(vr) };
    }

    static QualitySettings.Level Level(string name, float lodBias, float trees, float billboards, float details)
        => new QualitySettings.Level { name = name, lodBias = lodBias, terrainTreeDistance = trees, terrainBillboardStart = billboards, terrainDetailDistance = details };
}
