/*
 * Checks the main menu's instructions panels and the fade into the Gameplay scene. Inside a level
 * it also checks the timed spawning of sinks and sources, the camera flash and zoom-out, the
 * unlocking of negative sources, and timings read from a remote-settings file in the data folder.
 * The constructor starts no level, so each level test calls StartLevel itself.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class MenuAndLevelTests : GameTest
{
    [Fact]
    public void MainMenuStartsTheGameAndShowsTheInstructions()
    {
        // Opening the instructions shows only the first panel, and both Escape and Close hide it
        // again.
        var panels = Object.FindObjectOfType<MenuController>().instructionsPanels;
        Run("press Instructions");
        Assert.True(panels[0].gameObject.activeSelf);
        Assert.False(panels[1].gameObject.activeSelf);
        Run("key Escape", "wait 0.5");
        Assert.False(panels[0].gameObject.activeSelf);
        Run("press Instructions", "wait 0.5", "press Close", "wait 0.5");
        Assert.False(panels[0].gameObject.activeSelf);

        // Half a second after Start, the menu is fading and the gameplay music has started, but
        // the scene only changes within the following second.
        Run("press Start", "wait 0.5");
        Assert.True(Logged("[audio] Gameplay music"));
        Assert.True(Object.FindObjectOfType<MenuController>().menuCanvasGroup.alpha < 1);
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Run("wait 1");
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LevelSpawnsSinksAndSourcesByTheUnlockTables()
    {
        StartLevel();
        Assert.Single(All<SinkNode>());
        Assert.Single(All<SourceNode>());
        float size = Camera.main.orthographicSize;
        // By 30.1 s two more sinks and one more source have spawned and the camera has zoomed out.
        // Sink values stay between 4 and 5 with no two neighbours equal, and every pair of nodes
        // stays more than one world unit apart.
        RunTo(30.1f);
        Assert.Equal(3, All<SinkNode>().Length);
        Assert.Equal(2, All<SourceNode>().Length);
        Assert.True(Camera.main.orthographicSize > size);

        var sinks = All<SinkNode>().Select(s => s.GetComponent<Node>().value).ToList();
        Assert.All(sinks, v => Assert.InRange(v, 4, 5));
        Assert.NotEqual(sinks[0], sinks[1]);
        Assert.NotEqual(sinks[1], sinks[2]);
        Assert.InRange(All<SourceNode>().Last().GetComponent<Node>().value, 1, 2);
        foreach (var a in All<Node>())
            foreach (var b in All<Node>().Where(b => b != a))
                Assert.True(Vector3.Distance(a.transform.position, b.transform.position) > 1f);
        Assert.Equal(1, Count("[audio] New source"));
    }

    [Fact]
    public void SpawnsFlashTheCamera()
    {
        StartLevel();
        // The sink timeout is 15 s, as the remote-settings test confirms, so just past 15 s the
        // background flashes away from its colour and returns within half a second.
        RunTo(14.9f);
        var white = Camera.main.backgroundColor;
        RunTo(15.1f);
        Assert.NotEqual(white, Camera.main.backgroundColor);
        Run("wait 0.5");
        Assert.Equal(white, Camera.main.backgroundColor);
    }

    [Fact]
    public void NegativeSourcesComeOnceUnlockedAndNeverTwiceRunning()
    {
        StartLevel();
        // With probability 1, any spawn after the unlock would be negative, so a positive value
        // marks a spawn that was still locked or blocked.
        Supernode.Settings.GetInstance().negativeSourceProbability = 1f;
        Supernode.Settings.GetInstance().timeOfNegativeSourceUnlocks[1] = 50;
        RunTo(95);
        var values = All<SourceNode>().Where(s => !s.isDesignatedGlobalCoordinator).Select(s => s.GetComponent<Node>().value).ToList();
        // Locked at 30 s, unlocked by 60 s, and not again straight after.
        Assert.Equal(3, values.Count);
        Assert.True(values[0] > 0);
        Assert.Equal(-1, values[1]);
        Assert.True(values[2] > 0);
    }

    [Fact]
    public void RemoteSettingsReplaceTheTimings()
    {
        Directory.CreateDirectory(Data);
        // The file is written before StartLevel so that the level reads it. Only the keys listed
        // change, and sinkSpawnTimeout keeps its 15.
        File.WriteAllText(Path.Combine(Data, "remote-settings.txt"), "sourceSpawnTimeout=5\nmaxCameraSize=5.5\nzoomOutSpeed=1\n");
        StartLevel();
        Assert.Equal(5f, Level.sourceSpawnTimeout);
        Assert.Equal(15f, Level.sinkSpawnTimeout);
        Run("wait 5");
        // The remote limit is scaled like the authored one: 5.5 x this screen's 0.9866.
        Assert.InRange(Camera.main.orthographicSize, 5.42f, 5.5f);
        Assert.True(Logged("[analytics] RemoteSettingsUpdate"));
    }
}
