/*
 * Checks the end-of-game gallery cinematic and a sculpture cinematic by starting saved or default
 * games and asserting on state flags, active objects and the player position. AllFound chains
 * three cheatCodes calls that mark trees, drawings and sculptures found. The tests then wait in
 * steps to observe each phase: before the start, during the cinematic, and after it ends.
 */
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>End of game (G14) and sculpture cinematics (G15); places in example/GameSceneCinematics.cs.</summary>
public class CinematicTests
{
    /// <summary>
    /// These are sent after Load, once the game is running.
    /// </summary>
    static readonly string[] AllFound = { "send cheatCodes discoverAllTrees", "send cheatCodes discoverAllDessins", "send cheatCodes discoverAllSculpt" };
    /// <summary>
    /// Read afresh on each use, so every assertion sees the capsule's current position.
    /// </summary>
    static Vector3 Player => Game.Obj("PlayerCapsule").transform.position;

    [Fact]
    public void AllFoundPlaysTheGalleryCinematicThenItsTeleporterAndMapButton()
    {
        using var g = new Game();
        // North of the gallery's teleporter (x 147..153, z 47..53), facing south.
        g.Save(0, "{\"playerPosition\":{\"x\":150,\"y\":3.2,\"z\":58},\"playerRotation\":{\"x\":0,\"y\":1,\"z\":0,\"w\":0}}");
        // At 4.8 s nothing has started yet. One more second shows the cinematic running, with
        // pause on, the cinematic camera shown and the player screen hidden.
        g.Start(commands: Load.Concat(AllFound).Append("wait 4.8").ToArray());
        Assert.False(GM.cinematiqueIxrilix || On("galerieIxrilix"));
        g.Do("wait 1");
        Assert.True(GM.cinematiqueIxrilix && GM.isPause && On("cameraCinematique") && !On("playerScreen"));
        Assert.True(GM.ixrilixAnim.IsPlaying("ixrilix_show"));
        g.Do("wait 6.5");
        Assert.True(GM.ixrilixShow && !GM.cinematiqueIxrilix && !GM.isPause && !GM.fader);
        Assert.True(On("galerieIxrilix") && !On("cameraCinematique") && Game.Find<FirstPersonController>().enabled);
        // The map button stays non-interactable right after the cinematic and only becomes usable
        // after the save and reload at the end.
        Assert.False(GM.btnIxrilixIntoMap.GetComponent<Button>().interactable);

        // The point is where the player first walks in; going out and in 2 m east keeps it.
        g.Do("walk 0 1 1.5");
        // The point is recorded at the first entry, between z 53 and 54, just past the
        // teleporter's north edge at 53.
        Vector3 tp = GM.ixrilixTP;
        Assert.InRange(tp.z, 53f, 54f);
        g.Do("walk 0 -1 1.5", "walk -1 0 0.6", "walk 0 1 1.5");
        Assert.True(Player.x - tp.x > 1.5 && Player.x < 153 && Player.z < 53);
        Assert.Equal(tp, GM.ixrilixTP);

        g.Do("key escape", "wait 1", "click btnIxrilixIntoMap");
        Assert.Equal("Se téléporter à la galerie ?", Game.Obj("confirmBoxText").GetComponent<Text>().text);
        g.Do("click confirmOui", "wait 1");
        // Teleporting puts the player within 0.1 of the recorded point, facing the gallery within
        // 1° on the horizontal plane.
        Assert.True(Vector3.Distance(tp, Player) < 0.1f && !GM.isPause);
        Vector3 toGallery = GM.ixrilixAnim.transform.position - Player;
        toGallery.y = 0;
        Assert.True(Vector3.Angle(Game.Obj("PlayerCapsule").transform.forward, toGallery) < 1f);

        // Walking in, the outside ambience goes and the gallery's sound rises; nothing failed on the way.
        g.Do("walk 0 1 3", "wait 1");
        Assert.True(Game.Find<triggerIntoGallery>().isInside && GM.volumeAmbiantMaster == 0);
        Assert.Equal(0.75f * 0.75f, Game.Obj("ambianceGalerie").GetComponent<AudioSource>().volume, 3);
        Assert.DoesNotContain("Exception", g.Out.ToString());

        // After a save and a fresh Load, the shown flag persists, no cinematic replays, and the
        // map button is interactable.
        g.Do("key escape", "wait 1", "click btnSave");
        g.Start(commands: Load);
        Assert.True(GM.ixrilixShow && !GM.cinematiqueIxrilix && On("galerieIxrilix") && GM.btnIxrilixIntoMap.GetComponent<Button>().interactable);
    }

    [Fact]
    public void TheCounterIsHeldInsideADeadZoneAndRunsAgainOutside()
    {
        // Walking -1 -1 for 2 first puts the player in a dead zone, so after 6 s the counter is
        // stopped at 0. Once outside, no cinematic has started by 2.5 s but one has by 4 s.
        using var g = new Game().Start(commands: Load.Append("walk -1 -1 2").Concat(AllFound).Append("wait 6").ToArray());
        Assert.True(GM.stopCounter && GM.ixrilixCounter == 0 && !GM.cinematiqueIxrilix);
        g.Do("walk 1 1 2", "wait 2.5");
        Assert.False(GM.stopCounter || GM.cinematiqueIxrilix);
        g.Do("wait 1.5");
        Assert.True(GM.cinematiqueIxrilix);
    }

    [Fact]
    public void ASculptureCinematicHoldsThePlayerThroughItsEvents()
    {
        using var g = new Game().Start(commands: Load);
        Assert.True(On("lanterneAccueil"));
        // Walking into the trigger starts the sculpture cinematic. Escape and walking are then
        // ignored, and the player stays held at (118, 2, 106).
        g.Do("walk 2 1 3");
        Assert.True(GM.cinematiqueSculpture && GM.isPause && GM.fader && !On("declencheurCinematique"));
        g.Do("key escape", "walk 0 1 0.5");
        Assert.False(On("CanvasPause"));
        Assert.True(Vector3.Distance(new Vector3(118, 2, 106), Player) < 0.01f);
        g.Do("wait 1");
        Assert.True(!GM.fader && Game.Obj("ailes").GetComponent<Animation>().IsPlaying("guetteur_eveil"));
        // The bell plays as a one-shot source, found by name and clip among all AudioSources.
        Assert.Contains(Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None), s => s.name == "One shot audio" && s.clip.name == "cloche" && s.isPlaying);
        g.Do("wait 2.5");
        Assert.InRange(Player.x, 122.5f, 123f);
        Assert.True(GM.cinematiqueSculpture && GM.fader);
        g.Do("wait 1");
        // At the end the counter is left stopped and the player faces between 5° and 20°. The walk
        // back proves control has returned.
        Assert.True(!GM.cinematiqueSculpture && !GM.isPause && !GM.fader && GM.stopCounter);
        Assert.InRange(Game.Find<FirstPersonController>().transform.eulerAngles.y, 5f, 20f);
        g.Do("walk 0 -1 0.5");
        Assert.True(Player.z < 105.5f);
    }
}
