/*
 * Checks input handling: mobile sticks, gamepad selection in the menus, handing control back to
 * mouse and keys, cheat and platform lighting calls, and small scene helpers. Each test starts a
 * fresh game with InGame, which waits, clicks the quick-start button and waits again. It then
 * sends inputs as commands and inspects the EventSystem's selection, component values and the
 * logged or shown text.
 */
using StarterAssets;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using Xunit;

public class ControlsTests
{
    static readonly string[] InGame = { "wait 1", "click rapidStart", "wait 3" };

    static GameObject Selected => EventSystem.current.currentSelectedGameObject;
    /// <summary>
    /// Looks only at a direct child named selectorForHover(Clone). A missing child gives null
    /// through ?., which == true turns into false.
    /// </summary>
    static bool SelectorShown(string name) => Game.Obj(name).transform.Find("selectorForHover(Clone)")?.gameObject.activeSelf == true;

    [Fact]
    public void MobileSticksDriveThePlayerAndAreReleasedInPause()
    {
        using var g = new Game();
        // The mobile start picks the Mobile quality level and doubles the scale of the map
        // buttons.
        g.Start(mobile: true, commands: InGame);
        Assert.Equal("Mobile", QualitySettings.names[QualitySettings.GetQualityLevel()]);
        Assert.Equal(2f, Game.Obj("buttonScluptForMap(Clone)").transform.localScale.x);
        Assert.Equal(2f, Game.Obj("btnIxrilixIntoMap").transform.localScale.x);

        g.Do("turn 315 0", "key e", "wait 0.2");
        Assert.Equal("Chêne", Game.Obj("arbreNom").GetComponent<Text>().text);
        // The tree view renders into a 300 px wide RenderTexture, and the RawImage and the tree
        // camera share that same texture.
        var view = (RenderTexture)Game.Obj("RenderTree").GetComponent<RawImage>().texture;
        Assert.Equal(300, view.width);
        Assert.Same(view, Game.Obj("treeCamera").GetComponent<Camera>().targetTexture);
        g.Do("key escape", "wait 0.5", "turn 0 0");

        GameObject move = Game.Obj("UiMobile/UI_Virtual_Joystick_Move");
        Assert.True(move.activeInHierarchy);
        var input = Game.Find<StarterAssetsInputs>();
        Vector3 before = input.transform.position;
        // Holding the move stick up with sprint for 0.5 s must carry the player more than 1.5 m.
        g.Do("drag UI_Virtual_Joystick_Move 0 30", "drag UI_Virtual_Button_Sprint 0 0", "wait 0.5");
        Assert.True(Vector3.Distance(before, input.transform.position) > 1.5f);

        // Pausing hides the sticks and zeroes move, sprint and the knob's position, so no input
        // stays held when play resumes.
        g.Do("key escape", "wait 0.5");
        Assert.False(move.activeInHierarchy);
        Assert.Equal(Vector2.zero, input.move);
        Assert.False(input.sprint);
        Assert.Equal(Vector2.zero, ((RectTransform)move.transform.GetChild(0)).anchoredPosition);
        g.Do("key escape", "wait 0.5");
        Assert.True(move.activeInHierarchy);
    }

    [Fact]
    public void GamepadMenusSelectTheirFirstButtonWithTheSelector()
    {
        using var g = new Game();
        g.Start(commands: InGame);
        // Scrolled to 300 first, so the later check at 20 shows that selecting the first tree
        // scrolled the list.
        Game.Obj("contentForTrees").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 300);
        // The start button, made in Init's last frame, has not started on the first opening.
        g.Do("pad start", "wait 0.5", "pad start", "wait 0.5", "pad start", "wait 0.5");
        Assert.True(Game.Find<GameManager>().isControllerMaster);
        // The first selection in the opened menu is the fourth map button, index #3, and it
        // carries the selector.
        Assert.Same(Game.Obj("buttonScluptForMap(Clone)#3"), Selected);
        Assert.True(SelectorShown("buttonScluptForMap(Clone)#3"));

        // Selecting another button moves the selector, leaving only the new one showing it.
        g.Do("select btnSave");
        Assert.False(SelectorShown("buttonScluptForMap(Clone)#3"));
        Assert.True(SelectorShown("btnSave"));

        // The first tree button is selected and its list scrolled so it shows whole.
        g.Do("click btnTree");
        Assert.Same(Game.Obj("treeBtnPrefab(Clone)"), Selected);
        Assert.Equal(20f, Game.Obj("contentForTrees").GetComponent<RectTransform>().anchoredPosition.y, 3);
        // The drawings' viewport is shorter than their row: the last one, 15 px below it, is scrolled up.
        g.Do("click btnDessin");
        var drawings = Game.Obj("contentForDessins").GetComponent<RectTransform>();
        drawings.anchoredPosition = Vector2.zero;
        g.Do("select dessinBtnPrefab(Clone)#3");
        Assert.Equal(15f, drawings.anchoredPosition.y, 3);

        // Quitting asks for confirmation with confirmNon preselected and resume disabled.
        // Cancelling hands the selection back to the quit button.
        g.Do("click btnQuitIntoMenu");
        Assert.Same(Game.Obj("confirmNon"), Selected);
        Assert.False(Game.Obj("btnResumeIntoMenu").GetComponent<Button>().interactable);
        g.Do("click confirmNon");
        Assert.Same(Game.Obj("btnQuitIntoMenu"), Selected);
        // The save message's box preselects confirmOk and shows the selector on it.
        g.Do("send GameManager SaveGame");
        Assert.Same(Game.Obj("confirmOk"), Selected);
        Assert.True(SelectorShown("confirmOk"));
    }

    [Fact]
    public void MouseOrKeysHandTheMenusBackFromTheGamepad()
    {
        using var g = new Game();
        g.Start(commands: InGame);
        var gm = Game.Find<GameManager>();
        // Both the mouse click and the x key must hand control back, turning the controller flag
        // off and showing the cursor. The back string labels a failing case.
        foreach (string back in new[] { "mouse left", "key x" })
        {
            g.Do("pad start", "wait 0.5");
            Assert.True(gm.isControllerMaster);
            Assert.False(Cursor.visible);
            g.Do(back, "wait 0.1");
            Assert.False(gm.isControllerMaster, back);
            Assert.True(Cursor.visible, back);
            // Closes the menu so that the next round's pad start opens it afresh.
            g.Do("key escape", "wait 0.5");
        }
    }

    [Fact]
    public void DebugCallsDiscoverAllAndSetThePlatformLighting()
    {
        using var g = new Game();
        g.Start(commands: InGame);
        Assert.Contains("Switch lighting OK", g.Out.ToString());
        Image shadow = Game.Obj("buttonScluptForMap(Clone)").GetComponent<Image>();
        Assert.False(shadow.enabled);
        // Finding sculptures and trees turns on the map button's image. The overall slider then
        // shows 5/9 in the Show output.
        g.Do("send cheatCodes discoverAllSculpt", "send cheatCodes discoverAllTrees", "key escape", "wait 0.5");
        Assert.True(shadow.enabled);
        Assert.Contains("slider header/percentSliderForAll: 5/9", g.Show());
        Assert.Equal("Pin sylvestre", Game.Obj("treeBtnPrefab(Clone)#1").GetComponent<Text>().text);

        Light realtime = Game.Obj("realtimeLight").GetComponent<Light>();
        Renderer box = Game.Obj("caisse").GetComponent<Renderer>(), circle = Game.Obj("cercle").GetComponent<Renderer>();
        // ApplyMobile sets both lights to 1.3, the realtime light's mask to 2, the box to 2 and
        // the circle to 1. ApplyWindows sets the realtime light to 0.8 with mask -1, which is
        // every bit set, and both renderers to 2.
        Assert.Contains("Rendering Layers mises à jour", g.Do("send platformSettings ApplyMobile"));
        Assert.Equal((1.3f, 1.3f, 2, 2u, 1u), (Game.Obj("bakedLight").GetComponent<Light>().intensity, realtime.intensity, realtime.renderingLayerMask, box.renderingLayerMask, circle.renderingLayerMask));
        g.Do("send platformSettings ApplyWindows");
        Assert.Equal((0.8f, -1, 2u, 2u), (realtime.intensity, realtime.renderingLayerMask, box.renderingLayerMask, circle.renderingLayerMask));
    }

    [Fact]
    public void DebugHelpersInTheSceneDoTheirPart()
    {
        using var g = new Game();
        g.Start(commands: InGame);
        Assert.Contains("text fpsBox/fps: 60", g.Show());
        Assert.Equal(216f, Game.Obj("carre").GetComponent<RectTransform>().rect.width, 3);

        g.Do("walk 1 0 1");
        var brush = Game.Obj("fogPainter").GetComponent<FogPainter>().brushMaterial;
        Vector3 p = Game.Find<StarterAssetsInputs>().transform.position;
        // The brush UV is the player's x and z divided by 200, with z and w at 0. For example, x
        // 100 gives u 0.5.
        Assert.Equal(new Vector4(p.x / 200, p.z / 200, 0, 0), brush.GetVector("_BrushUV"));

        Transform circle = Game.Obj("cercle").transform;
        var line = circle.GetComponent<LineRenderer>();
        // The circle line holds 51 points starting at (1, 0, 0), and the circle's forward points
        // straight away from the camera, giving a dot product of -1.
        Assert.Equal(51, line.positionCount);
        Assert.Equal(new Vector3(1, 0, 0), line.GetPosition(0));
        Vector3 toCamera = (Camera.main.transform.position - circle.position).normalized;
        Assert.Equal(-1f, Vector3.Dot(circle.forward, toCamera), 3);

        // A found drawing's preview takes its sprite's shape (Nathan's is landscape); the gamepad selects its button.
        g.Do("send cheatCodes discoverAllDessins", "pad start", "wait 0.5", "click btnDessin");
        // Previews follow their sprite's shape: 140 × 280 for the first drawing, and the swapped
        // 280 × 140 for #3.
        Assert.Equal(new Vector2(140, 280), Game.Obj("dessinBtnPrefab(Clone)/Apercu/Dessin").GetComponent<RectTransform>().sizeDelta);
        Assert.Equal(new Vector2(280, 140), Game.Obj("dessinBtnPrefab(Clone)/Apercu/Dessin#3").GetComponent<RectTransform>().sizeDelta);
        Transform corner = Game.Obj("dessinBtnPrefab(Clone)/selectorForHover(Clone)/coinBasDroit").transform;
        // The selected button's corner keeps changing scale over 0.2 s while staying between 0.9
        // and 1.3.
        float zoom = corner.localScale.x;
        g.Do("wait 0.2");
        Assert.InRange(corner.localScale.x, 0.9f, 1.3f);
        Assert.NotEqual(zoom, corner.localScale.x);
    }
}
