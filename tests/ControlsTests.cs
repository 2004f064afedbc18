/*
 * Drives a started level with key, press, wait and tap commands, then reads Time.timeScale,
 * AudioListener.volume, the pause menu's visibility, the active scene and haptic lines in the host
 * log. The constructor calls StartLevel, so every test begins inside a fresh Gameplay level.
 */
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Pause, game speed and haptics during a level.</summary>
public class ControlsTests : GameTest
{
    public ControlsTests() => StartLevel();

    private static CanvasGroup PauseMenu => Object.FindObjectOfType<PauseController>().pauseMenu;

    [Fact]
    public void EscapeAndThePauseMenuStopAndRestoreTimeAndSound()
    {
        Run("key Escape");
        // Escape pauses time and sound together, both dropping to 0, and a second Escape brings
        // both back to 1.
        Assert.Equal((0f, 0f), (Time.timeScale, AudioListener.volume));
        Assert.True(PauseMenu.gameObject.activeSelf);
        Run("key Escape");
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
        Assert.False(PauseMenu.gameObject.activeSelf);

        // Pausing at x2 and then resuming returns to 2 rather than 1, so the pause keeps the
        // chosen speed while volume goes back to 1.
        Run("press Speed x2", "wait 1", "press Pause");
        Assert.Equal(0f, Time.timeScale);
        Run("press Resume");
        Assert.Equal((2f, 1f), (Time.timeScale, AudioListener.volume));

        var level = Level;
        Run("press Pause", "press Restart", "wait 2");
        // Unity's overloaded == makes a destroyed object compare equal to null, so this shows that
        // Restart replaced the level controller instead of reusing it.
        Assert.True(level == null);
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
        Assert.Equal("Gameplay", SceneManager.GetActiveScene().name);

        Run("wait 1", "press Pause", "press Main menu", "wait 2");
        Assert.Equal("Menu", SceneManager.GetActiveScene().name);
        Assert.Equal((1f, 1f), (Time.timeScale, AudioListener.volume));
    }

    [Fact]
    public void SpeedTogglesDoubleQuadrupleAndRestoreTime()
    {
        Run("press Speed x2", "wait 0.5");
        Assert.Equal(2f, Time.timeScale);
        Run("press Speed x2", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
        Run("press Speed x4", "wait 0.5");
        Assert.Equal(4f, Time.timeScale);
        Run("press Speed normal", "wait 0.5");
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HoversAndRemovalsVibrateFromAndroidSdk26()
    {
        // Below SDK 26, linking and tapping the link's midpoint (460 is halfway between 360 and
        // 560) log no haptic line; from 26 on, the same link logs Selection and the tap logs
        // MediumImpact.
        MMVibrationManager.SDKVersion = 25;
        var a = Extend(Coordinator, 360, 900);
        var b = Extend(Coordinator, 560, 900);
        Link(a, b);
        Run("tap 460 900");
        Assert.False(Logged("[haptic]"));

        MMVibrationManager.SDKVersion = 26;
        Link(a, b);
        Assert.True(Logged("[haptic] Selection"));
        Run("tap 460 900");
        Assert.True(Logged("[haptic] MediumImpact"));
    }
}
