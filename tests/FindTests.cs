/*
 * Walks the player from the spawn and checks finding: trees by looking and clicking, drawings by
 * walking into them, and sculptures by entering their triggers. Further tests cover the map's
 * teleports, fog, player icon and ambience, and the step sounds and speeds on each surface.
 * Assertions read the discovery counters and flags after each command. Heard gathers the clip
 * names of the one-shot sources present after each run, so a sound counts only if its source still
 * exists at that moment.
 */
using System.Collections.Generic;
using System.Linq;
using StarterAssets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Game;

/// <summary>Walking and finding (G4, G6-G8, G12, G13), from the spawn (100, 2, 100) facing +z.</summary>
public class FindTests
{
    /// <summary>
    /// Read afresh on each use from the first-person controller's transform.
    /// </summary>
    static Vector3 Player => Game.Find<FirstPersonController>().transform.position;

    /// <summary>The clips of the one-shots heard while the command runs n times.</summary>
    static HashSet<string> Heard(Game g, string command, int n = 1)
    {
        // A set, so a clip heard on several runs counts once, and no order is kept; the step test
        // sorts before comparing.
        var heard = new HashSet<string>();
        for (int i = 0; i < n; i++)
        {
            g.Do(command);
            // Only sources named "One shot audio" are counted, and the scene's own sources are
            // ignored.
            foreach (AudioSource s in Object.FindObjectsByType<AudioSource>(FindObjectsSortMode.None))
                if (s.name == "One shot audio") heard.Add(s.clip.name);
        }
        return heard;
    }

    [Fact]
    public void LookingAtATreeAndClickingFindsIt()
    {
        using var g = Play("turn 315 0");
        // Just looking at an unfound tree shows the new-find zoom, and the game starts out saved.
        Assert.True(On("newZoom") && !On("oldZoom") && GM.isSaved);
        g.Do("mouse left");
        Assert.True(GM.isPause && On("layerArbres") && On("detailView"));
        Assert.Equal("Chêne", Game.Obj("arbreNom").GetComponent<Text>().text);
        Assert.Equal("Jules", Game.Obj("arbreAuteur").GetComponent<Text>().text);
        Assert.Equal("dessin_chene", Game.Obj("arbreDessin").GetComponent<Image>().sprite.name);
        g.Do("wait 0.1");
        // After 0.1 s the loader holds exactly one child, Chene_LOD0. Skip(1) drops the loader's
        // own transform, which GetComponentsInChildren lists first.
        Assert.Equal(new[] { "Chene_LOD0" }, Game.Obj("treeLoader").GetComponentsInChildren<Transform>().Skip(1).Select(t => t.name));
        Assert.Equal(1, GM.discoveredTrees);
        Assert.Equal(1, Game.Obj("percentSliderForTrees").GetComponent<Slider>().value);
        Assert.True(Game.Obj("btnSave").GetComponent<Button>().interactable);
    }

    [Fact]
    public void AFoundTreeShowsItsNameAndCountsOnce()
    {
        // A found tree shows the old zoom with its name, and clicking it again pauses without
        // raising the count. Turning to 135 shows the new zoom again, and 180 shows no zoom.
        using var g = Play("turn 315 0", "mouse left", "key escape", "wait 1");
        Assert.True(!GM.isPause && On("oldZoom") && !On("newZoom"));
        Assert.Equal("Chêne", Game.Obj("titre").GetComponent<Text>().text);
        g.Do("mouse left");
        Assert.True(GM.isPause);
        Assert.Equal(1, GM.discoveredTrees);
        g.Do("key escape", "wait 1", "turn 135 0");
        Assert.True(On("newZoom"));
        g.Do("turn 180 0");
        Assert.False(On("canvasZoom"));
    }

    [Fact]
    public void WalkingIntoADrawingFindsIt()
    {
        using var g = Play("walk 0 1 3");
        Assert.True(GM.isPause && On("layerDessins") && On("detailViewDessin"));
        Assert.Equal("dessin_lucie_hd", Game.Obj("dessinImage").GetComponent<Image>().sprite.name);
        Assert.Equal("Dessiné par : Lucie", Game.Obj("dessinAuteur").GetComponent<Text>().text);
        // The found drawing's world object is hidden, and both its slider and the overall slider
        // read 1.
        Assert.False(Game.Obj("dessin0").activeSelf);
        Assert.Equal(1, GM.discoveredDessins);
        Assert.Equal(1, Game.Obj("percentSliderForDessins").GetComponent<Slider>().value);
        Assert.Equal(1, GM.percentSliderForAll.value);
    }

    [Fact]
    public void EnteringASculptureTriggerFindsIt()
    {
        using var g = Play("walk 1 0 3");
        Assert.Contains("animation nota/sculptureNota: newsculpt", g.Show());
        Assert.True(GM.m_Sculptures[0].isDiscovered && GM.stopCounter);
        Assert.Equal(1, GM.discoveredSculptures);
        // The teleport point recorded on entry has an x between 110 and 112.
        Assert.InRange(GM.m_Sculptures[0].teleporterCollider.x, 110f, 112f);
        g.Do("key escape", "wait 1");
        var map = Game.Obj("buttonScluptForMap(Clone)");
        Assert.True(map.GetComponent<Button>().interactable);
        Assert.Equal("La Vigie", map.GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void ASculptureFoundAgainCountsOnce()
    {
        using var g = Play("walk 1 0 3");
        Vector3 recorded = GM.m_Sculptures[0].teleporterCollider;
        // Leaving the trigger clears stopCounter. Re-entering sets it again without replaying the
        // newsculpt animation, adding a count, or moving the recorded point.
        g.Do("wait 3", "walk -1 0 1.5");
        Assert.False(GM.stopCounter);
        g.Do("walk 1 0 1.5");
        Assert.True(GM.stopCounter && !GM.sculptureNota.IsPlaying("newsculpt"));
        Assert.Equal(1, GM.discoveredSculptures);
        Assert.Equal(recorded, GM.m_Sculptures[0].teleporterCollider);
    }

    [Fact]
    public void TheMapTeleportsToAFoundSculptureAndToTheStart()
    {
        using var g = Play("walk 1 0 3", "walk -1 0 4", "key escape", "wait 1");
        Vector3 away = Player, recorded = GM.m_Sculptures[0].teleporterCollider;
        // Switched off first, so the assertion after confirming shows the teleport turning it on.
        Game.Obj("lumiere").SetActive(false);
        g.Do("click buttonScluptForMap(Clone)#0");
        Assert.Equal("Se téléporter vers La Vigie ?", GM.confirmBoxText.text);
        g.Do("click confirmNon");
        // Cancelling closes the box, keeps the game paused and leaves the player within 1 cm.
        Assert.True(!On("confirmBox") && GM.isPause && Vector3.Distance(away, Player) < 0.01f);
        g.Do("click buttonScluptForMap(Clone)#0", "click confirmOui");
        Assert.True(Game.Obj("lumiere").activeSelf);
        g.Do("wait 1");
        Assert.True(!GM.isPause && Vector3.Distance(recorded, Player) < 0.01f);
        Assert.Equal(90f, Game.Find<FirstPersonController>().transform.eulerAngles.y, 1);
        g.Do("key escape", "wait 1", "click buttonScluptForMap(Clone)#3");
        Assert.Equal("Revenir au point de départ ?", GM.confirmBoxText.text);
        g.Do("click confirmOui", "wait 1");
        Assert.True(Vector3.Distance(GameScene.Spawn, Player) < 0.01f);
    }

    [Fact]
    public void TheMapRevealsThePathFollowsThePlayerAndItsAmbience()
    {
        using var g = Play("wait 0.2");
        MiniMap map = Game.Find<MiniMap>();
        // The pixels run row by row, 128 wide, so (x, y) is index y × 128 + x. At the start, pixel
        // (63, 65) reads 255 and (66, 64) reads 0.
        Color32 Fog(int x, int y) => map.pixels[y * 128 + x];
        Assert.Equal(255, Fog(63, 65).a);
        Assert.Equal(0, Fog(66, 64).a);
        AudioSource Source(string clip) => map.GetComponents<AudioSource>().First(s => s.clip != null && s.clip.name == clip);
        Assert.False(Source("foret").enabled);
        g.Do("turn 270 0", "walk 0 1 4");
        float u = Player.x / 200f;
        // u is the player's x over 200, and px is its column. For example, x 88 gives u 0.44 and
        // px round(55.88) = 56.
        int px = Mathf.RoundToInt(u * 127);
        Assert.True(u < 0.45f && Fog(px - 1, 65).a == 255 && Fog(px, 66).a == 0 && Fog(64, 64).a == 255);
        Assert.Equal(Color.white, map.fogTexture.GetPixel(px, 63));
        // The icon's x is its offset from the map's centre, (u − 0.5) × the rect width. For
        // example, u 0.44 on a width of 400 gives −24.
        Assert.Equal((u - 0.5f) * map.mapRectSize.x, map.playerIcon.anchoredPosition.x, 2);
        Assert.Equal(90f, map.playerIcon.localEulerAngles.z, 1);
        Assert.True(Source("foret").isPlaying && !Source("vagues").enabled);
        Assert.Equal(0.28125f, Source("foret").volume, 3); // blue x ambient x global / 2
        g.Do("turn 180 0", "walk 0 1 5");
        Assert.True(Source("vagues").volume > 0.2f && !Source("foret").enabled);
    }

    [Fact]
    public void StepsSoundTheSurfaceAndWaterSlowsThePlayer()
    {
        using var g = Play("wait 0.2");
        FirstPersonController fps = Game.Find<FirstPersonController>();
        g.Do("jump");
        // After the jump, six 0.2 s waits must hear exactly the landing and jump clips on grass.
        Assert.Equal(new[] { "reception_herbe", "saut_herbe" }, Heard(g, "wait 0.2", 6).OrderBy(c => c));
        Assert.Contains(Heard(g, "walk -1 0 0.3", 10), c => c.StartsWith("pas_bois"));
        Assert.Contains(Heard(g, "walk -1 0 0.3", 7), c => c.StartsWith("pas_pierre"));
        g.Do("turn 0 0", "walk 1 0 2", "turn 180 0");
        Assert.Contains(Heard(g, "walk 0 1 0.3", 10), c => c.StartsWith("pas_sable"));
        // Sand keeps the speed at 4. Shallow water divides it by 1.5, swimming divides it by 3,
        // and swimming also sets the jump height to 0.1.
        Assert.Equal(4f, fps.MoveSpeed);
        Assert.Contains(Heard(g, "walk 0 1 0.3", 6), c => c.StartsWith("pas_splash"));
        Assert.Equal(4f / 1.5f, fps.MoveSpeed, 3);
        Assert.Contains(Heard(g, "walk 0 1 0.3", 6), c => c.StartsWith("pas_nage"));
        Assert.Equal(4f / 3f, fps.MoveSpeed, 3);
        Assert.Equal(0.1f, fps.JumpHeight);
    }
}
