/*
 * Drives the game through Run's text commands (clicks, axis values, pinches, holds, waits) and
 * checks the camera and audio through the printed screen and the components. The camera tests
 * cover orbiting under joystick or tilt input, the pin that freezes the view, the delay after a
 * level starts, pinch zoom bounds and the gyro panel. The sound tests follow theme, ambience and
 * mixer snapshot per screen, one-shot effects, and volume sliders kept in Config across scenes.
 */
using UnityEngine;
using Xunit;

public class CameraSoundTests : Game
{
    static Vector3 Cam { get { return Find<CameraController>().transform.position; } }

    /// <summary>Sets both axes of a kind, lets the camera settle and checks it sits at angles (y, x).</summary>
    void Orbit(string kind, string h, string v, float x, float y)
    {
        Run("axis Horizontal_" + kind + " " + h, "axis Vertical_" + kind + " " + v, "wait 10");
        // The expected spot is the start offset (0, 14, -12) pitched by y about the x axis and
        // then yawed by x about the y axis; within 0.01 counts as settled, and a failure prints
        // the actual position.
        Assert.True((Quaternion.Euler(y, x, 0) * new Vector3(0, 14, -12) - Cam).magnitude < 0.01f, Cam.ToString());
    }

    [Fact]
    public void JoystickOrbitsWithinLimitsPinFixesAndCameraIsOffInLevelSelect()
    {
        Assert.Contains("Camera: off", Run("wait 2", "click Play", "click World1", "wait 3", "show"));
        Assert.Contains("Camera: on, field of view 35, at (0.0, 14.0, -12.0)", Run("click MiddleLevel", "wait 1", "click OK", "show"));
        Find<CameraController>().RangeY = 50;
        // With RangeY at 50 the vertical axis asks for 50 degrees per unit, as 0.2 giving 10
        // shows, so -1 and 1 would mean -50 and 50; the test expects the pitch to stop at -30 and
        // 20. Horizontal 1 gives -25 and -0.5 gives 12.5, opposite in sign.
        Orbit("Joy", "1", "-1", -25, -30);
        Orbit("Joy", "-0.5", "1", 12.5f, 20);
        Orbit("Joy", "0", "0.2", 0, 10);

        Run("click Pin");
        Assert.Equal("PinOn", Find<UIManager>().PinButton.sprite.name);
        Vector3 fixedAt = Cam;
        // While pinned, a full vertical input held for three seconds must leave the camera exactly
        // where it was.
        Run("axis Vertical_Joy -1", "wait 3");
        Assert.Equal(fixedAt, Cam);
        Run("click Pin");
        Assert.Equal("PinOff", Find<UIManager>().PinButton.sprite.name);
        // Once unpinned the same input is followed again, down to the -30 pitch.
        Orbit("Joy", "0", "-1", 0, -30);
    }

    [Fact]
    public void CameraWaitsTwoSecondsAfterTheLevelStarts()
    {
        Run("wait 2", "click Play", "click World1", "wait 3", "axis Horizontal_Joy 1", "click MiddleLevel", "wait 2");
        // The joystick input is already set before the level opens, so an unmoved camera after two
        // seconds and a moved one a second later shows the two-second hold.
        Assert.Equal(new Vector3(0, 14, -12), Cam);
        Run("wait 1");
        Assert.NotEqual(new Vector3(0, 14, -12), Cam);
    }

    [Fact]
    public void PinchZoomsWithinLimitsAndTurnsBackAtOnce()
    {
        PlayFirstLevel();
        // The view starts at 35 and moves by half the pinch, opposite in sign: -20 gives 45, -200
        // stops at 65, 10 then gives 60 at once with no excess kept past the bound, 200 stops at
        // 30 and -10 gives 35.
        Assert.Contains("field of view 45", Run("click OK", "pinch -20", "show"));
        Assert.Contains("field of view 65", Run("pinch -200", "show"));
        Assert.Contains("field of view 60", Run("pinch 10", "show"));
        Assert.Contains("field of view 30", Run("pinch 200", "show"));
        Assert.Contains("field of view 35", Run("pinch -10", "show"));
    }

    [Fact]
    public void GyroButtonPanelLongPressToggleAndCentre()
    {
        PlayFirstLevel();
        Run("click OK");
        CanvasGroup joystick = GameObject.Find("Joystick").GetComponent<CanvasGroup>();
        Assert.Equal(1f, joystick.alpha);
        Assert.DoesNotContain("GyroToggle", Run("show"));
        Assert.Contains("[GyroToggle] off", Run("click Gyro", "show"));
        Assert.DoesNotContain("GyroToggle", Run("click Gyro", "show"));
        Assert.Contains("[GyroToggle] off", Run("hold Gyro 1.2", "show"));

        Assert.DoesNotContain("GyroToggle", Run("click GyroToggle", "show"));
        // Clicking GyroToggle is expected to switch the gyro on in Config and the camera, close
        // the panel and hide the joystick.
        Assert.True(Config.instance.GYRO && Find<CameraController>().useGyro);
        Assert.Equal(0f, joystick.alpha);
        // Full joystick input is set before the tilt orbit, so reaching the tilt angles 25 and -10
        // shows joystick input is ignored while the gyro is on.
        Run("axis Horizontal_Joy 1", "axis Vertical_Joy 1");
        Orbit("Tilt", "-1", "-0.4", 25, -10);

        // With the gyro on, a short click on Gyro is expected to store the tilt centre offset in
        // Config rather than open the panel.
        Find<UnityStandardAssets.CrossPlatformInput.TiltInput>().centreAngleOffsetY = 7;
        Assert.DoesNotContain("GyroToggle", Run("click Gyro", "show"));
        Assert.Equal(7f, Config.instance.GyroOffset);

        Assert.Contains("[GyroToggle] on", Run("hold Gyro 1.2", "show"));
        Run("click GyroToggle");
        Assert.False(Config.instance.GYRO || Find<CameraController>().useGyro);
        Assert.Equal(1f, joystick.alpha);
    }

    [Fact]
    public void MusicFollowsMenuLevelSelectPlayPauseAndExit()
    {
        Assert.Contains("Sounds: MenuTheme", Run("wait 2", "show"));
        string levels = Run("click Play", "click World1", "wait 3", "show");
        Assert.Contains("Sounds: World1Theme", levels);
        Assert.Contains("Mixer: Normal", levels);
        string play = Run("click MiddleLevel", "show", "wait 1", "click OK", "show");
        Assert.Contains("UIclick (once)", play);
        Assert.Contains("Sounds: World1Theme, World1Ambience, Water", play);
        Assert.Contains("Mixer: Ambient", play);
        Assert.Contains("Mixer: Pause", Run("click Pause", "show"));
        // After leaving to the level select, the ambience and water sounds must be gone, leaving
        // only the world theme with the Normal snapshot.
        Assert.Matches(@"Sounds: World1Theme\s+Mixer: Normal", Run("click Levels", "wait 1", "show"));
        Assert.Matches(@"Sounds: MenuTheme\s", Run("click Menu", "wait 2", "show"));
    }

    [Fact]
    public void SoundEffectsOfSelectMissScoreComboAndCoins()
    {
        PlayFirstLevel();
        Run("click OK", "show");
        var free = Board.BaseBricks.FindAll(x => Board.isOnTop(x) && Board.isFree(x));
        var a = free[0];
        var c = free.Find(x => x.Type != a.Type);
        Assert.Contains("SoundSelect (once)", Run("click " + a.Brick.name, "show"));
        Assert.Contains("SoundDeselect (once)", Run("click " + c.Brick.name, "show"));
        MatchPair();
        Assert.Contains("SoundScore (once)", Run("show"));
        Assert.Contains("ComboGone (once)", Run("wait 8", "show"));
        // After Put(2, false) on the Bank, the hint click is expected to play CoinTake once.
        Find<Bank>().Put(2, false);
        Assert.Contains("CoinTake (once)", Run("click Hint", "show"));
        Solve();
        Assert.Contains("CoinAdd (once)", Run("wait 2", "show"));
    }

    [Fact]
    public void VolumeSlidersSetMixerAndConfigAndLastAcrossScenes()
    {
        PlayFirstLevel();
        UnityEngine.Audio.AudioMixer mixer = Find<UIManager>().Mixer;
        Assert.Contains("Mixer: Pause, MusicVol -20, SFXVol -10", Run("click OK", "click Pause", "slide MusicVolume -20", "slide SoundVolume -10", "show"));
        Assert.Equal((-20f, -10f), (Config.instance.MusicVOL, Config.instance.SoundVOL));
        Run("click Exit", "wait 2");
        // Clearing the mixer before going back to the level select proves the volumes are set
        // again from Config, not left over in the mixer.
        mixer.values.Clear();
        Assert.Contains("MusicVol -20, SFXVol -10", Run("click Play", "click World1", "wait 3", "show"));
    }
}
