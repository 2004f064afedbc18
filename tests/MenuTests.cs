/*
 * Works from the main menu outward. It checks that orientation and audio choices persist across
 * launches, that music and effect sounds play in both scenes, that the leaderboard button signs
 * in, and that small scene components work: the rotating colours, the button animation, the bloom
 * pulse, the physical-size canvas scaler and the exit request. The constructor starts no level.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Xunit;

/// <summary>Settings, audio, leaderboards and the small components of the two scenes.</summary>
public class MenuTests : GameTest
{
    [Fact]
    public void OrientationAndAudioSettingsAreChosenOnFirstLaunchAndKept()
    {
        // Launch passes 1280x720, yet the first launch reports 720x1280, so the game picks
        // portrait on its own. Pressing Orientation swaps it back to landscape.
        Assert.Equal((720, 1280), (Screen.width, Screen.height));
        Run("press Orientation", "press Audio");
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Assert.Equal(0f, AudioListener.volume);

        // A relaunch on the same data keeps landscape and the muted volume.
        Launch();
        Assert.Equal((1280, 720, 0f), (Screen.width, Screen.height, AudioListener.volume));
        Run("press Audio");
        Assert.Equal(1f, AudioListener.volume);

        // The tablet run uses its own folder, which Dispose also deletes, and its first launch
        // stays landscape.
        Launch(Data + "-tablet", 2560, 1600, 160);
        Assert.Equal((2560, 1600), (Screen.width, Screen.height));
    }

    [Fact]
    public void MusicPlaysInEachSceneFromOneControllerAndAudioOffMutes()
    {
        Assert.True(Logged("[audio] Menu music"));
        Run("press Audio");
        StartLevel();
        Assert.True(Logged("[audio] Gameplay music (muted)"));
        Assert.True(Logged("[audio] New sink (muted)"));
        // Unmuting from the menu leaves a single AudioController across scenes, and in the next
        // level the latest New sink line carries no "(muted)".
        Run("press Pause", "press Main menu", "wait 2", "press Audio");
        Assert.Single(All<AudioController>());
        StartLevel();
        Assert.Equal(1f, AudioListener.volume);
        Assert.Equal("[audio] New sink", Host.Log.Last(l => l.StartsWith("[audio] New sink")));
        RunUntil(() => Logged("[audio] Melody"), 100);
    }

    [Fact]
    public void TheLeaderboardsButtonSignsInAndShowsTheBoard()
    {
        Run("press Leaderboards");
        Assert.True(Social.localUser.authenticated);
        Assert.StartsWith("[social] leaderboard YOUR_LEADERBOARD_ID: best", Host.Log.Last());
    }

    [Fact]
    public void TheSmallComponentsDoTheirPartInEachScene()
    {
        var colours = Object.FindObjectOfType<MenuController>().colorsImage.transform;
        float angle = colours.rotation.eulerAngles.z;
        // The colours image turns within a tenth of a second.
        Run("wait 0.1");
        Assert.NotEqual(angle, colours.rotation.eulerAngles.z);
        Assert.Equal(CanvasScaler.ScaleMode.ConstantPhysicalSize, Object.FindObjectOfType<CanvasScaler>().uiScaleMode);
        Assert.NotNull(Object.FindObjectOfType<MobileSpecificObject>());
        Run("press Privacy policy");
        Assert.True(Logged("[url] https://example.org/privacy"));

        var start = Object.FindObjectOfType<ButtonAnimations>();
        var white = start.GetComponent<Image>().color;
        var bloom = Object.FindObjectOfType<PostProcessingBehaviour>().profile.bloom;
        // Pressing Start scales and tints the button. Bloom intensity dips below 1.2 and is back
        // at exactly 1.2 two seconds later.
        Run("press Start");
        Assert.NotEqual(Vector3.one, start.transform.localScale);
        Assert.NotEqual(white, start.GetComponent<Image>().color);
        Run("wait 0.5");
        Assert.True(bloom.settings.bloom.intensity < 1.2f);
        Run("wait 1.5");
        Assert.Equal(1.2f, bloom.settings.bloom.intensity);
        // After the scene change the Services object survives, and there is still only one
        // AudioController.
        Assert.NotNull(GameObject.Find("Services"));
        Assert.Single(All<AudioController>());

        var collider = Coordinator.GetComponent<CircleCollider2D>();
        Assert.Equal(0.75f, collider.radius);

        // Exit on the main menu only sets EngineHost.QuitRequested.
        Run("press Pause", "press Main menu", "wait 2", "press Exit");
        Assert.True(EngineHost.QuitRequested);
    }
}
