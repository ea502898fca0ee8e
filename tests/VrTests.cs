/*
 * Runs the game with the vr flag and checks that the XR rig takes the capsule player's place. The
 * title canvas follows the head, controller aims open and teleport, and the A, B, Y and Menu
 * buttons drive the pause. Saves, teleports and a cinematic move the rig. Aims and single presses
 * go through Host commands. Triggers that must stay held are set directly with SimulatedInput and
 * released after a wait, so one press can span many frames. The local Play writes an optional save
 * into slot 0 before starting, so the run resumes from it.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;
using static Game;

/// <summary>VR (G20, T1-T3 with --vr). The rig stands at (100, 2, 100); the Chêne's mesh detector is at (98, 102), the Pin's capsule at (102, 98).</summary>
public class VrTests
{
    /// <summary>
    /// Chene aims the right controller 4 m above the oak's mesh detector at (98, 102). Sky aims the
    /// left one straight up from the rig, at nothing.
    /// </summary>
    const string Chene = "aim right 98 4 102", Sky = "aim left 100 50 100";

    static Game Play(string save = null)
    {
        var g = new Game();
        if (save != null) g.Save(0, save);
        return g.Start(vr: true, commands: Load);
    }

    static Transform Rig => Game.Obj("XROrigin").transform;

    [Fact]
    public void TitleFollowsTheHeadShowsIsvrAndASlotStartsTheRig()
    {
        using var g = new Game();
        // Turning the head 90 and waiting 3 s lets the title canvas swing to yaw 90.
        g.Start(vr: true, commands: new[] { "wait 1", "turn 90 0", "wait 3" });
        Assert.Contains("text canvasHello/TEST2: ISVR", g.Show());
        Assert.Equal(90f, Game.Obj("canvasHello").transform.eulerAngles.y, 1);
        g.Do("click Slot3", "wait 3");
        Assert.Equal(2, GM.slotSave);
        Assert.True(GM.isVR && On("XROrigin") && !On("PlayerCapsule"));
        Assert.Same(Game.Obj("cameraXR").GetComponent<Camera>(), Camera.main);
        // The first Show line gives the rig standing at (100, 2, 100).
        Assert.StartsWith("player (100.00, 2.00, 100.00)", g.Show()[0]);
    }

    [Fact]
    public void ControllersPointOpenAndTeleportAndButtonsTogglePause()
    {
        using var g = new Game();
        g.Start(vr: true, commands: new[] { "wait 1", "click Slot1", "wait 1" });
        var cc = Rig.GetComponent<CharacterController>();
        // Steps about one 60 Hz frame at a time, for up to 200 frames, until the rig's
        // CharacterController is enabled.
        for (int i = 0; i < 200 && !cc.enabled; i++) g.Do("wait 0.0166");
        Assert.InRange(Rig.position.y, 2.45f, 2.5f); // lifted to safeHeight, then falls
        g.Do("wait 3", Chene, "wait 0.1");
        // Aiming at an unfound tree shows the new-tree icon, the new button and the teleport
        // canvas, and turns the A button model yellow.
        Assert.Contains("image iconUndiscoveredPrefab(Clone)/icone: icone_arbre_nouveau", g.Show());
        Assert.True(On("btnNewRight") && !On("btnOldRight") && On("canvasTPRight"));
        Assert.Equal(Color.yellow, Game.Obj("btnA").GetComponent<Renderer>().material.color);
        g.Do("action buttonA");
        Assert.True(GM.isPause && On("detailView") && GM.m_Arbres[0].isDiscovered);
        // B closes the detail. After 1 s, aiming away and back onto the oak shows its name and the
        // old-tree button.
        g.Do("action buttonB", "wait 1", "aim right 100 50 110", Chene, "wait 0.1");
        Assert.False(GM.isPause);
        Assert.Contains("text iconDiscoveredPrefab(Clone)/nom: Chêne", g.Show());
        Assert.True(On("btnOldRight"));

        // Both triggers held: the teleport ray shows on the free hand only; the release opens the pointed tree.
        g.Do(Sky);
        SimulatedInput.SetAction("triggerSelectLeft", true);
        SimulatedInput.SetAction("triggerSelectRight", true);
        g.Do("wait 0.1");
        Assert.True(On("Left Controller/Teleport Interactor"));
        Assert.False(On("Right Controller/Teleport Interactor"));
        // Both triggers are released 0.1 s later.
        SimulatedInput.SetAction("triggerSelectLeft", false);
        SimulatedInput.SetAction("triggerSelectRight", false);
        g.Do("wait 0.1");
        Assert.True(GM.isPause && On("detailView"));
        Assert.False(On("Left Controller/Teleport Interactor"));

        // Menu closes it; Y opens the menu 1.2 m before the head, facing the way it looks.
        g.Do("action buttonMenu", "wait 1", "turn 90 0", "action buttonY");
        Assert.True(GM.isPause && On("CanvasPause"));
        Transform head = Camera.main.transform, canvas = Game.Obj("CanvasPause").transform;
        // At yaw 90 the head looks along +x, so the canvas must stand 1.2 m along +x from it, to
        // two decimals.
        Assert.Equal(0f, Vector3.Distance(head.position + Vector3.right * 1.2f, canvas.position), 2);
        Assert.Equal(90f, canvas.eulerAngles.y, 1);
    }

    [Fact]
    public void TheRigIsThePlayerForSavesTeleportsAndFinds()
    {
        // Le Phare found with its teleport point inside La Vigie's trigger (115, 100).
        using var g = Play("{\"sculptures\":[{\"discovered\":false},{\"discovered\":true,\"position\":{\"x\":113,\"y\":2,\"z\":100}},{\"discovered\":false}],"
            + "\"playerPosition\":{\"x\":110,\"y\":2,\"z\":96},\"playerRotation\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1}}");
        // The rig starts at the saved player position.
        Assert.Equal(new Vector3(110, 2, 96), Rig.position);
        // Y opens the menu, and the map button for sculpture 1 teleports the rig to its saved
        // point. That point lies in La Vigie's trigger, so landing there finds La Vigie.
        g.Do("action buttonY", "click buttonScluptForMap(Clone)#1", "click confirmOui", "wait 1");
        Assert.Equal(new Vector3(113, 2, 100), Rig.position);
        Assert.True(GM.m_Sculptures[0].isDiscovered);
        // La Vigie's teleport point is set to where the rig landed.
        Assert.Equal(Rig.position, GM.m_Sculptures[0].teleporterCollider);
        g.Do("action buttonY", "click btnSave");
        // The save records the rig's new position.
        Assert.Contains("\"playerPosition\":{\"x\":113,\"y\":2,\"z\":100}", File.ReadAllText(g.SavePath(0)));
    }

    [Fact]
    public void OnlyMeshDetectorsArePointableAndAReleaseAsTheMenuClosesOpensNothing()
    {
        using var g = Play();
        // The pin's capsule detector cannot be pointed. The trigger and A leave treePointedRight
        // at -1, and the menu stays closed.
        g.Do("aim right 102 4 98", "wait 0.1", "action triggerSelectRight", "action buttonA");
        Assert.Equal(-1, GM.treePointedRight);
        Assert.False(GM.isPause);

        // The trigger, held through the menu, is released in the first frame after "pauseEnd", on a tree hovered as it ended.
        g.Do("action buttonB", "wait 0.5", "aim right 100 50 110");
        SimulatedInput.SetAction("triggerSelectRight", true);
        // Counts the frames k at or above 1 whose k times FrameTime is under pauseEnd's length.
        // For a 0.4 s clip and 0.02 s frames that is about 19. Waiting frames-1 of them puts the
        // aim on the oak just before the clip ends.
        float t = Time.time + Host.FrameTime, end = t + Game.Obj("CanvasPause").GetComponent<Animation>().GetClip("pauseEnd").length;
        int frames = 0;
        while ((t += Host.FrameTime) < end) frames++;
        // B starts the closing clip while the right trigger is still held.
        g.Do("action buttonB", "wait " + ((frames - 1) * Host.FrameTime).ToString(CultureInfo.InvariantCulture), Chene);
        Assert.False(GM.isPause);
        // The oak is hovered as the menu finishes closing.
        Assert.Equal(0, GM.treePointedRight);
        SimulatedInput.SetAction("triggerSelectRight", false);
        g.Do("wait 0.1");
        // Releasing the trigger that was held through the close opens nothing and finds nothing.
        Assert.False(GM.isPause || GM.m_Arbres[0].isDiscovered);
        // A fresh press on the still-hovered oak opens and finds it.
        g.Do("action triggerSelectRight");
        Assert.True(GM.isPause && GM.m_Arbres[0].isDiscovered);
    }

    [Fact]
    public void ASculptureCinematicTurnsAndMovesTheRig()
    {
        // Saved inside declencheurCinematique: the cinematic faces the rig to sculptureGuetteur's look point, from each point.
        using var g = Play("{\"playerPosition\":{\"x\":112,\"y\":2,\"z\":106},\"playerRotation\":{\"x\":0,\"y\":0,\"z\":0,\"w\":1}}");
        // Loading inside the cinematic trigger starts the cinematic at once, with pause on and the
        // rig turned to yaw 45.
        Assert.True(GM.cinematiqueSculpture && GM.isPause);
        Assert.Equal(45f, Rig.eulerAngles.y, 0);
        g.Do("wait 3");
        Assert.False(GM.cinematiqueSculpture || GM.isPause);
        // After 3 s the cinematic ends, leaving the rig at an x between 122.5 and 123.
        Assert.InRange(Rig.position.x, 122.5f, 123f);
    }
}
