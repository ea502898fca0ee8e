/*
 * Checks the title scene. It covers slot labels and progress bars read from save files, and
 * deleting a slot through a confirm box. It also covers starting the game scene from a slot, from
 * the quick start button or from its two-minute timer, and the quality level kept in
 * playerprefs.json. Saves are written into the Game's folder before Start, so the title reads them
 * as it opens. Results are read from Show lines, the active scene index and QualitySettings.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class TitleTests
{
    // 3 of 12 found: one tree, one drawing, one sculpture.
    public const string SaveOf3 = "{\"arbres\":[true,false,false,false],\"dessins\":[false,true,false,false],"
        + "\"sculptures\":[{\"discovered\":true},{\"discovered\":false},{\"discovered\":false},{\"discovered\":false}]}";

    [Fact]
    public void SlotsShowTheDiscoveryPercentageOrANewGame()
    {
        using var g = new Game();
        g.Save(0, SaveOf3);
        g.Start(commands: "wait 1");
        string[] show = g.Show();
        // 3 of 12 found is 25 percent, shown on slot 1's bar as 25/100.
        Assert.Contains("slider Percent/Progress: 25/100", show);
        // The delete button is interactable only for a slot that has a save file.
        Assert.Contains("button SlotHolder1/Slot1Delete: interactable", show);
        Assert.DoesNotContain("button SlotHolder2/Slot2Delete: interactable", show);
        Assert.Contains("text Slot2/Label: Nouvelle partie", show);
        Assert.Contains("text canvasHello/Version: " + Application.version, show);
        // A run without the vr flag shows NOPE here; the VR tests expect ISVR.
        Assert.Contains("text canvasHello/TEST2: NOPE", show);
    }

    [Fact]
    public void AFileThatIsNotJsonShowsAndStartsAsANewGame()
    {
        using var g = new Game();
        // File index 1 belongs to Slot2, which must list as a new game like the empty Slot3.
        g.Save(1, "not json");
        g.Start(commands: "wait 1");
        string[] show = g.Show();
        Assert.Contains("text Slot2/Label: Nouvelle partie", show);
        Assert.Contains("text Slot3/Label: Nouvelle partie", show);
        // Starting from the unreadable slot finishes loading and hides the loader without printing
        // an exception.
        g.Do("click Slot2", "wait 5");
        Assert.True(!Game.GM.isInit && !Game.On("loader"));
        Assert.DoesNotContain("Exception", g.Out.ToString());
    }

    [Fact]
    public void DeletingASlotAsksFirstAndCancelKeepsIt()
    {
        using var g = new Game();
        g.Save(0, SaveOf3);
        g.Start(commands: "wait 1");
        // The cancel button and Escape are each tried, and each must close the box and keep the
        // file.
        foreach (string cancel in new[] { "click cancelButton", "key escape" })
        {
            g.Do("click Slot1Delete");
            Assert.Contains("text confirmBox/confirmText: Supprimer cette sauvegarde ?", g.Show());
            g.Do(cancel);
            Assert.DoesNotContain("text confirmBox/confirmText: Supprimer cette sauvegarde ?", g.Show());
            Assert.True(File.Exists(g.SavePath(0)), cancel);
        }
        // Confirming deletes the file, and after 0.5 s Slot1 reads as a new game again.
        g.Do("click Slot1Delete", "click confirmButton", "wait 0.5");
        Assert.False(File.Exists(g.SavePath(0)));
        Assert.Contains("text Slot1/Label: Nouvelle partie", g.Show());
    }

    [Fact]
    public void ASlotStartsTheGameSceneWithThatSlot()
    {
        using var g = new Game();
        g.Start(commands: new[] { "wait 1", "click Slot2", "wait 0.2" });
        Slider bar = Game.Obj("sliderLoader").GetComponent<Slider>();
        // 0.2 s after the click, the bar has moved but is still below 90.
        Assert.InRange(bar.value, 1f, 90f);
        g.Do("wait 1");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // Slot2 is stored as saveSlot 1.
        Assert.Equal(1, GameSession.saveSlot);
    }

    [Fact]
    public void QuickStartLoadsTheGameSceneOnClickOrAfterTwoMinutes()
    {
        using var g = new Game();
        // Clicking quick start reaches scene 1 within 1.5 s.
        g.Start(commands: new[] { "wait 1", "click rapidStart", "wait 1.5" });
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
        // A fresh run left idle for 119 s stays on the title; 2 s more passes the two-minute mark
        // and loads scene 1.
        g.Start(commands: "wait 119");
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        g.Do("wait 2");
        Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
    }

    [Fact]
    public void QualityIsStoredOnTheFirstRunThenApplied()
    {
        using var g = new Game();
        g.Start(commands: "wait 0.1");
        // The first run applies level 1 and writes it to playerprefs.json.
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.Contains("\"QualityLevel\":1", File.ReadAllText(Path.Combine(g.Dir, "playerprefs.json")));
        // With QualityInitialized set, a stored level 3 is applied as it is.
        File.WriteAllText(Path.Combine(g.Dir, "playerprefs.json"), "{\"QualityLevel\":3,\"QualityInitialized\":1}");
        g.Start(commands: "wait 0.1");
        Assert.Equal(3, QualitySettings.GetQualityLevel());
        // The mobile flag selects the level named Mobile, even with 3 stored.
        g.Start(mobile: true, commands: "wait 0.1");
        Assert.Equal("Mobile", QualitySettings.names[QualitySettings.GetQualityLevel()]);
    }
}
