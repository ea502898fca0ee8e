using StarterAssets;
using UnityEngine;
using UnityEngine.UI;
using static Build;

/// <summary>
/// G21 and G22 in scene 1: the Starter Assets on-screen controls in UiMobile (UI_Virtual_Joystick_Move
/// bottom left, UI_Virtual_Joystick_Look bottom right, UI_Virtual_Button_Sprint above the look stick),
/// wired through UICanvasControllerInput to the player's StarterAssetsInputs; the tree viewer's
/// VisualizerScaler; the Shadow of the map buttons.
/// </summary>
public static partial class GameScene
{
    static partial void AddControls(GameManager gm, bool vr)
    {
        GameObject ui = gm.UiMobile;
        ui.AddComponent<MobileDisableAutoSwitchControls>();
        var relay = ui.AddComponent<UICanvasControllerInput>();
        relay.starterAssetsInputs = gm.playerScreen.GetComponentInChildren<StarterAssetsInputs>();

        void Stick(string name, float x, string output)
        {
            GameObject stick = Panel(name, ui.transform, "joystick_fond");
            RectTransform rt = Rt(stick);
            rt.anchorMin = rt.anchorMax = new Vector2(x > 0 ? 0 : 1, 0);
            Place(rt, x, 250, 300, 300);
            GameObject handle = Panel("Handle", stick.transform, "joystick_manette");
            Place(Rt(handle), 0, 0, 120, 120);
            var joystick = stick.AddComponent<UIVirtualJoystick>();
            joystick.containerRect = rt;
            joystick.handleRect = Rt(handle);
            joystick.joystickRange = 50f;
            joystick.joystickOutputEvent.AddPersistentListener(relay, output);
            stick.AddComponent<ResettableOnScreenStick>().GM = gm;
        }
        Stick("UI_Virtual_Joystick_Move", 250, "VirtualMoveInput");
        Stick("UI_Virtual_Joystick_Look", -250, "VirtualLookInput");

        GameObject sprint = Panel("UI_Virtual_Button_Sprint", ui.transform, "bouton_course");
        RectTransform sr = Rt(sprint);
        sr.anchorMin = sr.anchorMax = new Vector2(1, 0);
        Place(sr, -250, 500, 140, 140);
        sprint.AddComponent<UIVirtualButton>().buttonStateOutputEvent.AddPersistentListener(relay, "VirtualSprintInput");
        sprint.AddComponent<ResettableOnScreenButton>();

        // The viewer's size is fitted once after Init (half resolution on a phone).
        GameObject view = gm.detailView.transform.Find("RenderTree").gameObject;
        var scaler = view.AddComponent<VisualizerScaler>();
        scaler.GM = gm;
        scaler.treeCamera = gm.treeVisualizer.GetComponentInChildren<Camera>();

        // Map buttons show their shadow only while they can be used.
        gm.buttonScluptForMap.AddComponent<Shadow>();
    }
}
