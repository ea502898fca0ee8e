/*
 * Drives the game through its text-command harness to check the growing plant with its fog and
 * skybox blend, the audio source volumes, the gallery bloom, the video portal, the cloud tree, the
 * drawing's audio player, and the drawings' detail level, facing and shadow. Each test starts its
 * own game, issues commands such as turn, walk, wait, click and slide, and then asserts on scene
 * objects found by name. Do returns the log of what it ran, which Count searches. Options and Cmd
 * build the pipe-joined command strings that Play and Do take as arrays.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static Game;

/// <summary>Growing plant, ambience, drawing audio, drawings in the world (G16-G19); places in GameScene.cs's layout.</summary>
public class AmbienceTests
{
    /// <summary>
    /// Reads only the object's own activeSelf flag, so an object under an inactive parent still
    /// counts as on.
    /// </summary>
    static bool On(string name) => Game.Obj(name).activeSelf;
    static AudioSource Audio(string name) => Game.Obj(name).GetComponent<AudioSource>();
    /// <summary>
    /// For example, Options("sliderVolumeFx", 0) gives "key escape|click btnOptions|slide
    /// sliderVolumeFx 0|key escape|wait 0.4", which becomes five commands once split. The menu is
    /// opened, one slider is moved, and the menu is closed before the next command.
    /// </summary>
    static string Options(string slider, float value) => "key escape|click btnOptions|slide " + slider + " " + value + "|key escape|wait 0.4";
    /// <summary>
    /// Splits every argument on '|' and keeps the order. Cmd(Options(a, x), Options(b, y))
    /// therefore yields ten commands, and a plain command without a pipe passes through as one.
    /// </summary>
    static string[] Cmd(params string[] c) => c.SelectMany(x => x.Split('|')).ToArray();
    /// <summary>
    /// Escapes the searched line so that regex characters in it, such as the '.' ending Seuil,
    /// match literally. Matches are counted without overlap.
    /// </summary>
    static int Count(string log, string line) => Regex.Matches(log, Regex.Escape(line)).Count;
    /// <summary>
    /// The log line whose number of occurrences tells how often the plant's threshold was crossed.
    /// </summary>
    const string Seuil = "Seuil de 70% franchi.";

    [Fact]
    public void NearingThePlantRaisesItAndBlendsTheFogThenTheResetTriggerPutsItBack()
    {
        using var g = Play("turn 345 0");
        Transform plant = Game.Obj("planteComplete").transform, p2d = Game.Obj("plante2D").transform;
        var anim = Game.Find<AnimationParProximite>();
        Material sky = RenderSettings.skybox;
        Color fog = RenderSettings.fogColor;
        Assert.Equal(-3f, plant.position.y, 3);
        // Walking 6 forward raises the plant from y -3 to 2 and takes the progress past 0.7, so
        // this walk's log must hold the threshold line exactly once.
        string log = g.Do("walk 0 1 6");
        Assert.Equal(2f, plant.position.y, 3);
        Assert.InRange(anim.progressionActuelle, 0.7f, 1f);
        // The flower animator's normalized time is expected to equal the progress, so its state
        // follows the progress value.
        Assert.Equal(anim.progressionActuelle, Game.Obj("fleur").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime, 3);
        Assert.NotEqual("plante_0", p2d.GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal(new Color(0.85f, 0.7f, 0.95f, 1f), RenderSettings.fogColor);
        Assert.Equal((1f, 25f), (RenderSettings.fogStartDistance, RenderSettings.fogEndDistance));
        Assert.NotSame(sky, RenderSettings.skybox);
        Assert.Equal(1, Count(log, Seuil));
        Assert.True(On("lueurPlante") && Audio("seisme").isPlaying);
        Assert.Equal(0.75f * 0.75f, Audio("seisme").volume, 3);
        // After 0.4 s the 2D plant is scaled to 5 and sits 1.5 m from the camera. A further 1.2 s
        // brings the "back to start" log line and scale 1.
        g.Do("wait 0.4");
        Assert.Equal(Vector3.one * 5, p2d.localScale);
        Assert.Equal(1.5f, Vector3.Distance(p2d.position, Camera.main.transform.position), 2);
        Assert.Contains("revenu a sa position de depart", g.Do("wait 1.2"));
        Assert.Equal(Vector3.one, p2d.localScale);
        // Stepping out of the zone restores the fog colour and the very skybox material saved at
        // the start (checked by reference), and resets the sprite to plante_0.
        g.Do("walk 0 1 1.5");
        Assert.False(anim.JoueurDansZone);
        Assert.Equal(fog, RenderSettings.fogColor);
        Assert.Same(sky, RenderSettings.skybox);
        Assert.Equal("plante_0", p2d.GetComponent<SpriteRenderer>().sprite.name);
        // The plant sinks back to -3 only after the extra walk and 2 s wait, and is checked to one
        // decimal.
        g.Do("walk 0 1 3", "wait 2");
        Assert.Equal(-3f, plant.position.y, 1);
    }

    [Fact]
    public void TheThresholdEventsFireOncePerCrossingAndTheResetCallsStopTheGrowth()
    {
        using var g = Play("turn 345 0");
        var anim = Game.Find<AnimationParProximite>();
        // One crossing gives one message. Walking back 1 clears lueurPlante without any message,
        // and walking in again gives exactly one more.
        Assert.Equal(1, Count(g.Do("walk 0 1 6", "wait 1"), Seuil));
        Assert.Equal(0, Count(g.Do("walk 0 -1 1"), Seuil));
        Assert.False(On("lueurPlante"));
        Assert.Equal(1, Count(g.Do("walk 0 1 1", "wait 1"), Seuil));
        Assert.True(On("lueurPlante"));
        // The global reset puts the progress itself back to 0, so no threshold is crossed on the way;
        // switching its trigger off and on lets the player, still inside, enter again.
        Assert.Equal(0, Count(g.Do("send reinitialiseurPlante ReinitialiserLaPlante"), Seuil));
        Assert.InRange(anim.progressionActuelle, 0f, 0.01f);
        // A second after the global reset the player, still standing inside, is counted in the
        // zone again. ReinitialiserPousse then leaves the zone flag false, the progress near 0 and
        // the first sprite shown.
        g.Do("wait 1");
        Assert.True(anim.JoueurDansZone);
        g.Do("send declencheurChargePlante ReinitialiserPousse", "wait 1");
        Assert.False(anim.JoueurDansZone);
        Assert.InRange(anim.progressionActuelle, 0f, 0.01f);
        Assert.Equal("plante_0", Game.Obj("plante2D").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void SourcesFollowTheirVolumesAndTheSpecialSourceDimsTheOthersAndBringsItsFog()
    {
        // Ambient is set to 0.4 and FX to 0. The wind is expected at 0.75 × 0.4, the FX source is
        // disabled outright rather than just silent, and the tale clip is unaffected.
        using var g = Play(Cmd(Options("sliderVolumeAmbiant", 0.4f), Options("sliderVolumeFx", 0)));
        Assert.Equal(0.75f * 0.4f, Audio("ambianceVent").volume, 3);
        Assert.False(Audio("fxFontaine").enabled);
        Assert.Equal(0.75f * 0.75f, Audio("clipConte").volume, 3);
        Color fog = RenderSettings.fogColor;
        // Near the special source the ambient master drops to 0 and the wind fades to nearly
        // nothing, while the special source keeps the ambient slider's factor and brings its own
        // fog. Walking 3 back restores a master of 1 and the saved fog.
        g.Do("turn 110 0", "walk 0 1 8.5");
        Assert.Equal(0f, GM.volumeAmbiantMaster);
        Assert.InRange(Audio("ambianceVent").volume, 0f, 0.01f);
        Assert.Equal(0.75f * 0.4f, Audio("sourceSpeciale").volume, 3);
        Assert.Equal(new Color(0.6f, 0.7f, 0.75f, 1f), RenderSettings.fogColor);
        g.Do("walk 0 -1 3");
        Assert.Equal(1f, GM.volumeAmbiantMaster);
        Assert.Equal(0.75f * 0.4f, Audio("ambianceVent").volume, 3);
        Assert.Equal(fog, RenderSettings.fogColor);
    }

    [Fact]
    public void InsideTheGalleryTheOutsideFadesAndBloomAndItsSoundRise()
    {
        // Slot 0 is saved with ixrilixShow set, and the game starts from it. The rotation
        // quaternion (0, 1, 0, 0) is a half turn about y, so the player faces -z.
        using var g = new Game();
        g.Save(0, "{\"playerPosition\":{\"x\":165,\"y\":4.5,\"z\":52},\"playerRotation\":{\"x\":0,\"y\":1,\"z\":0,\"w\":0},\"ixrilixShow\":true}");
        g.Start(commands: Load).Do("walk 0 1 3", "wait 1");
        // The bloom is the first component of the trigger volume's profile. Inside it reads 40,
        // 0.8 and 0.3 with the gallery sound up; outside the intensity is 0.5 and the gallery
        // sound is 0.
        var bloom = (Bloom)Game.Find<triggerIntoGallery>().volume.profile.components[0];
        Assert.Equal((40f, 0.8f, 0.3f), (bloom.intensity.value, bloom.threshold.value, bloom.scatter.value));
        Assert.Equal(0f, GM.volumeAmbiantMaster);
        Assert.False(Audio("ambianceVent").enabled);
        Assert.Equal(0.75f * 0.75f, Audio("ambianceGalerie").volume, 3);
        g.Do("walk 0 -1 3", "wait 1");
        Assert.Equal((0.5f, 0f), (bloom.intensity.value, Audio("ambianceGalerie").volume));
        Assert.Equal(1f, GM.volumeAmbiantMaster);
    }

    [Fact]
    public void ThePortalPlaysWithinRangeAndShowsTheSideFacingTheCamera()
    {
        // At 1.5 m the video is stopped and both faces show. At 3 m it plays with only recto
        // shown. After passing it, only verso shows, since the camera then sees the other side.
        using var g = Play("turn 110 0", "walk 0 1 1.5");
        var vp = Game.Find<VideoPlayer>();
        Assert.False(vp.isPlaying);
        Assert.True(On("recto") && On("verso"));
        g.Do("walk 0 1 1.5");
        Assert.True(vp.isPlaying);
        Assert.True(On("recto") && !On("verso"));
        g.Do("walk 0 1 5");
        Assert.True(vp.isPlaying);
        Assert.True(!On("recto") && On("verso"));
    }

    [Fact]
    public void TheCloudTreeShowsAndFadesOnlyInsideItsTrigger()
    {
        using var g = Play("turn 20 0", "walk 0 1 5");
        // The tree's material alpha is between 0.3 and 0.9 partway in, reaches 1 deeper in, and
        // the tree is inactive again once the player is past the trigger.
        Material mat = Game.Find<transparentDistance>().treeMat;
        Assert.False(On("arbreNuage"));
        g.Do("walk 0 1 1.2");
        Assert.True(On("arbreNuage"));
        Assert.InRange(mat.color.a, 0.3f, 0.9f);
        g.Do("walk 0 1 1.2");
        Assert.Equal(1f, mat.color.a);
        g.Do("walk 0 1 3");
        Assert.False(On("arbreNuage"));
    }

    [Fact]
    public void TheRecordingPlaysPausesFollowsTheTimeAndRestartsFromZeroAfterTheEnd()
    {
        // Clips at 0.5 and global at 0.8 give the expected volume of 0.4. The time text is "00:0"
        // plus the rounded seconds, which holds only under 10 s. The slider is time over 65, the
        // length shown as 01:05 at the end.
        using var g = Play(Cmd(Options("sliderVolumeClips", 0.5f), Options("sliderVolumeGlobal", 0.8f), "walk 0 1 3", "wait 2"));
        AudioSource a = Audio("audioPlayerDessin");
        Text time = Game.Obj("timeText").GetComponent<Text>();
        Slider slider = Game.Obj("sliderAudio").GetComponent<Slider>();
        Assert.True(a.isPlaying && On("imgPause") && !On("imgPlay"));
        Assert.Equal(0.4f, a.volume, 3);
        Assert.Equal("00:0" + Mathf.RoundToInt(a.time), time.text);
        Assert.Equal(a.time / 65f, slider.value, 3);
        g.Do("click btnPlay", "wait 1");
        float paused = a.time;
        Assert.True(!a.isPlaying && On("imgPlay") && !On("imgPause"));
        g.Do("click btnPlay", "wait 1");
        Assert.InRange(a.time - paused, 0.9f, 1.1f);
        // Jumping to 64 s and waiting 2 runs past the end. Playback stops, the end time and play
        // icon show, and clicking play restarts from 00:00 with the slider near 0.
        a.time = 64f; // as after another minute
        g.Do("wait 2");
        Assert.False(a.isPlaying);
        Assert.Equal(("01:05", true), (time.text, On("imgPlay")));
        g.Do("click btnPlay", "wait 0.4");
        Assert.True(a.isPlaying);
        Assert.Equal("00:00", time.text);
        Assert.InRange(slider.value, 0f, 0.01f);
    }

    [Fact]
    public void DrawingsFadeByDistanceAndQualityFaceTheCameraOrSpinAndCastAShadow()
    {
        using var g = Play();
        // Lod finds the trigger clone under dessin i. Value reads _LodValue from the renderer's
        // material property.
        SpriteLODController Lod(int i) => Game.Obj("dessin" + i + "/dessinTrigger(Clone)").GetComponent<SpriteLODController>();
        float Value(int i) => Lod(i).GetComponent<Renderer>().material.GetFloat("_LodValue");
        Assert.Equal((2f, 1f), (Value(0), Value(1)));
        Assert.Equal(45f, Lod(1).transform.eulerAngles.y, 1);
        float yaw = Lod(0).transform.eulerAngles.y;
        g.Do("wait 1");
        // Drawing 0 turns 20° in one second. DeltaAngle keeps the check valid across the 360°
        // wrap.
        Assert.Equal(20f, Mathf.DeltaAngle(yaw, Lod(0).transform.eulerAngles.y), 0);
        Transform shadow = Game.Obj("dessin1/Quad").transform;
        // The shadow quad sits 0.98 below drawing 1 and uses the ombre_dessin material.
        Assert.Equal(Lod(1).transform.position.y - 0.98f, shadow.position.y, 2);
        Assert.Equal("ombre_dessin", shadow.GetComponent<Renderer>().sharedMaterial.name);
        // At quality 4, drawing 3's renderer is off and drawing 1's value lies strictly between 0
        // and 1. Quality 1 turns drawing 3 back on at a value of 1.
        g.Do(Cmd(Options("sliderQuality", 4), "turn 110 0", "walk 0 1 1"));
        Assert.False(Lod(3).GetComponent<Renderer>().enabled);
        Assert.InRange(Value(1), 0.01f, 0.99f);
        g.Do(Cmd(Options("sliderQuality", 1)));
        Assert.True(Lod(3).GetComponent<Renderer>().enabled);
        Assert.Equal(1f, Value(3));
    }
}
