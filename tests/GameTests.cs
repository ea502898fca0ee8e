/*
 * Drives the game scene end to end through the Game harness. Each test starts a host in a fresh
 * save folder and sends typed commands: wait, walk, turn, key, pad, click, slide and send. It then
 * reads engine state directly through GM, Obj, Btn, PlayerPos and the lines printed by Show. Most
 * tests enter through Play, which runs the Load sequence first, so their own commands begin with
 * the player already free. Saves are real files in the temp folder, so a later Start on the same
 * Game reads what an earlier run wrote.
 */
using System.IO;
using System.Linq;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static Game;

public class GameTests
{
    /// <summary>
    /// Reads the player through the MiniMap component on the GameManager, so it tracks whatever
    /// transform the minimap follows.
    /// </summary>
    static Vector3 PlayerPos => GM.GetComponent<MiniMap>().player.position;
    static Button Btn(string name) => Game.Obj(name).GetComponent<Button>();

    [Fact]
    public void LoadingBuildsTheMenusWithTimeFrozenThenFreesThePlayer()
    {
        // Uses a bare Game instead of Play, so the run stops after the click rather than after
        // Play's extra 4 s wait. The loop below can then catch the first frame where scene 1 is
        // active.
        using var g = new Game();
        g.Start(commands: new[] { "wait 1", "click Slot1" });
        while (SceneManager.GetActiveScene().buildIndex != 1) g.Do("wait 0.02");
        // At that first frame time is frozen, and the loader bar sits between 90 and 99.9, not yet
        // at 100.
        Assert.Equal(0, Time.timeScale);
        Assert.InRange(Game.Obj("sliderLoader").GetComponent<Slider>().value, 90f, 99.9f);
        // Walking while timeScale is 0 must leave the player within 1 cm of the spawn.
        g.Do("walk 0 1 0.1");
        Assert.True(Vector3.Distance(GameScene.Spawn, PlayerPos) < 0.01f);
        while (Time.timeScale == 0) g.Do("wait 0.02");
        // Time runs: the menu plays its closing clip with the player held, and Escape waits for the end of loading.
        Assert.True(GM.isPause && GM.CanvasPause.GetComponent<Animation>().IsPlaying("pauseEnd"));
        // Escape during the closing clip must not reopen the menu. After 0.4 s the menu is closed,
        // but isInit still holds.
        g.Do("wait 0.4", "key escape");
        Assert.True(GM.isInit && !GM.isPause && !GM.CanvasPause.activeSelf);
        // One more second clears isInit.
        g.Do("wait 1");
        Assert.False(GM.isInit);
        g.Do("wait 2");
        // Two further seconds hide the loader with the bar at exactly 100.
        Assert.True(!On("loader") && Game.Obj("sliderLoader").GetComponent<Slider>().value == 100);
        // One detector per instance of a known kind: mesh copy for the oak, capsule for the pine.
        var detectors = Object.FindObjectsByType<treeInfo>(FindObjectsSortMode.None);
        // Three kind-0 detectors with a MeshCollider and three kind-1 with a CapsuleCollider make
        // all 6 found, so no other kind gets a detector.
        Assert.Equal(3, detectors.Count(d => d.number == 0 && d.GetComponent<MeshCollider>()));
        Assert.Equal(3, detectors.Count(d => d.number == 1 && d.GetComponent<CapsuleCollider>()));
        Assert.Equal(6, detectors.Length);
        // List buttons per tree kind, sculpture and drawing; the drawings' triggers; the start on the map.
        int Kids(string name) => Game.Obj(name).transform.childCount;
        // Expected: 2 tree kinds, 3 sculptures and 4 drawings, counted as children of each list
        // content.
        Assert.Equal((2, 3, 4), (Kids("contentForTrees"), Kids("contentForSculpt"), Kids("contentForDessins")));
        // Each of the 4 drawings gets one SpriteLODController under the drawings container.
        Assert.Equal(4, GM.dessinsContainer.GetComponentsInChildren<SpriteLODController>().Length);
        Assert.Equal(999, Game.Obj("buttonScluptForMap(Clone)#3").GetComponent<BtnSculpt>().sculptId);
        // Half a second forward carries the player past z 101, so movement works once loading is
        // over.
        g.Do("walk 0 1 0.5");
        Assert.True(PlayerPos.z > 101);
    }

    [Fact]
    public void ASaveMadeInOneRunIsRestoredInTheNextThroughTheTitle()
    {
        // Drawing 0 ahead, then back and right to La Vigie; save facing east.
        using var g = Play();
        // Three seconds forward reaches drawing 0. Escape and a 0.5 s wait close the menu. Back
        // 2.2 s and right 3 s reach La Vigie, and turning 90 faces east. Escape then reopens the
        // menu to save. Slot1 writes save_0.
        g.Do("walk 0 1 3", "key escape", "wait 0.5", "walk 0 -1 2.2", "walk 1 0 3", "turn 90 0", "key escape", "click btnSave");
        Vector3 pos = PlayerPos, vigie = GM.m_Sculptures[0].teleporterCollider;
        // Edits the saved JSON so the next run loads with ixrilixShow true. If the exact text is
        // absent, Replace leaves the file as it was and the galerieIxrilix check below fails.
        File.WriteAllText(g.SavePath(0), File.ReadAllText(g.SavePath(0)).Replace("\"ixrilixShow\":false", "\"ixrilixShow\":true"));

        // A new Host over the same folder, entered through Slot1 again, restores from that file.
        g.Start(commands: Load);
        Assert.True(Vector3.Distance(pos, PlayerPos) < 0.01f);
        // The yaw is compared to one decimal place.
        Assert.Equal(90, GM.GetComponent<MiniMap>().player.eulerAngles.y, 1);
        Assert.True(GM.m_Dessins[0].isDiscovered && GM.m_Sculptures[0].isDiscovered);
        // La Vigie's teleport point survives the save unchanged.
        Assert.Equal(vigie, GM.m_Sculptures[0].teleporterCollider);
        // Once drawing 0 is found, its trigger holds no SpriteLODController.
        Assert.Empty(GM.m_Dessins[0].triggerDessin.GetComponentsInChildren<SpriteLODController>());
        // The explored map: the spawn's pixel is revealed, a far corner is not.
        Texture2D fog = GM.GetComponent<MiniMap>().fogTexture;
        Vector2 uv = GM.GetComponent<MiniMap>().WorldToUV(GameScene.Spawn);
        // WorldToUV gives a fraction of the map, so times 128 it is a pixel index; for example uv
        // 0.5 lands on pixel 64. Alpha 255 means revealed, and the unvisited pixel (5, 5) keeps
        // alpha 0.
        Assert.Equal(255, ((Color32)fog.GetPixel((int)(uv.x * 128), (int)(uv.y * 128))).a);
        Assert.Equal(0, ((Color32)fog.GetPixel(5, 5)).a);
        Assert.True(On("galerieIxrilix"));
        g.Do("key escape", "wait 0.4");
        string[] show = g.Show();
        // 2 of 9: the drawing and La Vigie.
        Assert.Contains("slider header/percentSliderForAll: 2/9", show);
        Assert.Contains("text buttonScluptForMap(Clone)/Label: La Vigie", show);
        Assert.Contains("button carte_vide_pour_player/btnIxrilixIntoMap: disabled", show);

        // A map of another resolution is read at the same places.
        g.Start(commands: new[] { "wait 1", "click Slot1", "wait 1" });
        GM.GetComponent<MiniMap>().mapResolution = MiniMap.MapResolution._64;
        g.Do("wait 3");
        fog = GM.GetComponent<MiniMap>().fogTexture;
        // The same uv, scaled by 64 instead of 128, must still land on a revealed pixel.
        Assert.Equal(255, ((Color32)fog.GetPixel((int)(uv.x * 64), (int)(uv.y * 64))).a);
        // Out accumulates across all three runs, so this checks that none of them printed an
        // exception.
        Assert.DoesNotContain("Exception", g.Out.ToString());
    }

    [Fact]
    public void PauseMenuOpensOnTheMapFreezesThePlayerAndClosesAfterItsAnimation()
    {
        using var g = Play();
        g.Do("key escape");
        // Escape opens the pause menu on the map layer, with the map button disabled and options
        // hidden.
        Assert.True(GM.isPause && On("layerMap") && !On("layerOptions") && !Btn("btnMap").interactable);
        Assert.True(GM.CanvasPause.GetComponent<Animation>().IsPlaying("pauseStart"));
        // The cursor is freed while paused.
        Assert.True(Cursor.visible && Cursor.lockState == CursorLockMode.None);
        g.Do("walk 0 1 0.5", "click btnOptions");
        // Walking while paused leaves the player at the spawn.
        Assert.True(Vector3.Distance(GameScene.Spawn, PlayerPos) < 0.01f);
        // Switching to options swaps the layers and re-enables the map button.
        Assert.True(On("layerOptions") && !On("layerMap") && Btn("btnMap").interactable);
        g.Do("key escape");
        // Escape starts pauseEnd with the canvas still active. The canvas deactivates only after
        // the clip, 0.4 s later.
        Assert.True(GM.CanvasPause.activeSelf && GM.CanvasPause.GetComponent<Animation>().IsPlaying("pauseEnd"));
        g.Do("wait 0.4");
        Assert.False(GM.isPause || GM.CanvasPause.activeSelf);
        // Closing the menu relocks the cursor.
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
        // The gamepad start button also opens the menu on the map.
        g.Do("pad start");
        Assert.True(GM.isPause && On("layerMap"));
    }

    [Fact]
    public void FoundItemsOpenTheirDetailAndUnknownOnesAreDisabled()
    {
        using var g = Play();
        g.Do("key escape", "wait 0.4", "click btnTree");
        // An unfound tree is listed as "?" and its button is disabled.
        Assert.Contains("text contentForTrees/treeBtnPrefab(Clone): ?", g.Show());
        Assert.False(Btn("treeBtnPrefab(Clone)#0").interactable);
        // The cheat is sent through the send command. The first tree's detail then shows the oak's
        // name and drawing, and treeLoader holds only the LOD0 model.
        g.Do("send cheatCodes discoverAllTrees", "click treeBtnPrefab(Clone)#0");
        Assert.Equal(("Chêne", "dessin_chene"), (GM.arbreNom.text, GM.arbreDessin.sprite.name));
        Assert.Equal(new[] { "Chene_LOD0" }, GM.treeLoader.transform.Cast<Transform>().Select(t => t.name));
        // While an item's detail is open, the other buttons of that list are not interactable, and
        // the return button restores them. Drawings below follow the same rule.
        Assert.False(Btn("treeBtnPrefab(Clone)#1").interactable);
        g.Do("click btnTreeRetour");
        Assert.False(GM.detailView.activeSelf);
        Assert.True(Btn("treeBtnPrefab(Clone)#1").interactable);

        g.Do("send cheatCodes discoverAllDessins", "click btnDessin", "click dessinBtnPrefab(Clone)#1");
        Assert.Equal(("dessin_hugo_hd", "Dessiné par : Hugo"), (GM.dessinImage.sprite.name, GM.dessinAuteur.text));
        // Drawing 1 has no audio player; drawing 0 does.
        Assert.False(GM.audioPlayerDessin.activeSelf);
        Assert.False(Btn("dessinBtnPrefab(Clone)#0").interactable);
        g.Do("click btnDessinRetour", "click dessinBtnPrefab(Clone)#0");
        Assert.True(GM.audioPlayerDessin.activeSelf);
    }

    [Fact]
    public void SavingWritesTheClickedSlotAndDisablesTheButtonUntilTheNextFind()
    {
        using var g = new Game();
        // Slot3 is index 2, so it writes save_2. Three seconds forward finds drawing 0.
        g.Start(commands: new[] { "wait 1", "click Slot3", "wait 2.5", "walk 0 1 3" });
        Assert.Equal(2, GM.slotSave);
        Assert.Contains("text btnSave/Label: Sauvegarder", g.Show());
        g.Do("click btnSave");
        string json = File.ReadAllText(g.SavePath(2));
        // Only drawing 0 is found.
        Assert.Contains("\"dessins\":[true,false,false,false]", json);
        // The fog texture is stored as a byte array in the JSON.
        Assert.Contains("\"fogTextureBytes\":[137,80,78,71,", json);
        Assert.Equal("Partie sauvegardée !", GM.confirmBoxText.text);
        // A save confirmation shows only the Ok button.
        Assert.True(GM.confirmOk.activeSelf && !GM.confirmOui.activeSelf && !GM.confirmNon.activeSelf);
        g.Do("click confirmOk");
        // After Ok, the save button stays disabled and its label reads Sauvegardé.
        Assert.False(GM.confirmBox.activeSelf || Btn("btnSave").interactable);
        Assert.Contains("text btnSave/Label: Sauvegardé", g.Show());
        // Reaching La Vigie by the same path as the restore test is a new find, which re-enables
        // saving.
        g.Do("key escape", "wait 0.5", "walk 0 -1 2.2", "walk 1 0 3", "key escape", "wait 0.1");
        Assert.True(Btn("btnSave").interactable);
    }

    [Fact]
    public void QuitAsksFirstAndWarnsAfterAFindSinceTheLastSave()
    {
        using var g = Play();
        g.Do("key escape", "wait 0.4", "click btnQuitIntoMenu");
        // A quit with nothing found since the last save asks plainly.
        Assert.Equal("Quitter le jeu ?", GM.confirmBoxText.text);
        g.Do("click confirmNon");
        Assert.False(GM.confirmBox.activeSelf);
        // After finding drawing 0 the question warns about the unsaved find.
        g.Do("key escape", "wait 0.5", "walk 0 1 3", "click btnQuitIntoMenu");
        Assert.Equal("Quitter le jeu sans sauvegarder ?", GM.confirmBoxText.text);
        // Confirming prints QUIT GAME, and the host then reports itself stopped.
        Assert.Contains("QUIT GAME", g.Do("click confirmOui"));
        Assert.True(g.Host.Stopped);
    }

    [Fact]
    public void SettingsSetTheVolumesAndTheQualityReappliesFogAndFrameRate()
    {
        using var g = Play();
        g.Do("key escape", "wait 0.4", "click btnOptions", "slide sliderVolumeGlobal 0.3", "slide sliderVolumeAmbiant 0.2",
            "slide sliderVolumeFx 0.1", "slide sliderVolumeClips 0.4", "slide sliderQuality 4");
        Texture2D herbe = GM.terrain.terrainData.terrainLayers[0].diffuseTexture;
        // Each volume slider sets its own field on the GameManager.
        Assert.Equal(new[] { 0.3f, 0.2f, 0.1f, 0.4f }, new[] { GM.volumeGlobal, GM.volumeAmbiant, GM.volumeFx, GM.volumeClips });
        Assert.Equal(4, QualitySettings.GetQualityLevel());
        // Level 4 draws trees to 120 m: the fog ends there, starting 32 m before, and so does the view.
        Assert.Equal((88f, 120f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.Equal(120, Game.Find<CinemachineVirtualCamera>().m_Lens.FarClipPlane);
        // Level 4 also sets anisotropy 8 on the first terrain layer's texture, a 120 fps target,
        // and the level stored in PlayerPrefs.
        Assert.Equal((8, 120, 4), (herbe.anisoLevel, Application.targetFrameRate, PlayerPrefs.GetInt("QualityLevel")));
        g.Do("slide sliderQuality 0");
        // Level 0 gives fog from 64 to 150, anisotropy 2 and a 60 fps target.
        Assert.Equal((64f, 150f, 2, 60), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance, herbe.anisoLevel, Application.targetFrameRate));
    }
}
