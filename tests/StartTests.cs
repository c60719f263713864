/*
 * Tests of startup and of moving between screens. Scene.Start is run again on the same data folder
 * to see which settings and scores are read back. Other tests cover the back action, and going to
 * the background and returning.
 */
using UnityEngine;
using Xunit;

public class StartTests : SceneTest
{
    [Fact]
    public void IntroEndsOnTheStartScreenWithTheSavedScoresAndMusicSetting()
    {
        Assert.Contains("startGameText: say READY", Scene.Draw());
        Assert.Equal(new[] { "READY", "SETTINGS", "VIEW SCORES" }, Commands());
        Find<LeaderboardManager>().SaveLeaderboard(new System.Collections.Generic.List<Score> { new Score("AMY", 500) });
        Say("SETTINGS", "MUSIC", "CLOSE SETTINGS");

        // The second start reads the same data folder, so the music stays muted and AMY's score is
        // shown.
        string frame = Scene.Start(this.data);
        Assert.Contains("sound TetrominoManager: stopped, muted", frame);
        Assert.Contains("Name1: AMY", Say("VIEW SCORES"));
        Assert.Contains("Score1: 000000500", Scene.Draw());
    }

    [Fact]
    public void IntroThatEndsPastTheFrameItWaitsForStillStartsTheGame()
    {
        Canvas canvas = Find<Canvas>();
        canvas.gameObject.SetActive(false);
        VideoManager intro = new GameObject("IntroVideo").AddComponent<VideoManager>();
        // The intro video has 20 frames, numbered 0 to 19.
        intro.gameObject.AddComponent<UnityEngine.Video.VideoPlayer>().frameCount = 20;
        intro.UICanvas = canvas;
        Scene.Run(Scene.FRAME_TIME);
        // Frame 20 lies past the last frame, yet the next frame must still show the canvas.
        intro.GetComponent<UnityEngine.Video.VideoPlayer>().frame = 20;
        Scene.Run(Scene.FRAME_TIME);
        Assert.True(canvas.gameObject.activeSelf);
    }

    [Fact]
    public void BackClosesThePromptElseGoesToTheScreenBefore()
    {
        // With a prompt open, back closes only the prompt.
        Say("VIEW SCORES", "DELETE SCORES", "back");
        Assert.Contains("== scores screen", Scene.Draw());
        Assert.Contains("== game screen", Say("back"));
        Assert.Contains("READY", Commands());
    }

    [Fact]
    public void BackgroundPausesTheGameAndReturnRegistersTheCommandsAgain()
    {
        // Going to the background pauses the game, and the voice service drops every command.
        Say("READY", "away");
        Assert.True(Find<TetrominoManager>().isPaused);
        Assert.Empty(Commands());
        Assert.Contains("PauseText: RESUME", Say("return"));
        Assert.Contains("TURN RIGHT", Commands());

        // Commands lost without a pause are registered again by the next frame.
        Find<WearHFPlugin.WearHF>().ClearCommands();
        Scene.Run(Scene.FRAME_TIME);
        Assert.Contains("TURN RIGHT", Commands());
    }

    [Fact]
    public void SettingsAndScoresSavedOnTheWayBackToTheGameAreThereAtTheNextStart()
    {
        Say("SETTINGS", "SOUND EFFECTS", "CLOSE SETTINGS", "SETTINGS", "SCROLL DIRECTION");
        Find<LeaderboardManager>().SaveLeaderboard(new System.Collections.Generic.List<Score> { new Score("AMY", 500) });

        // No close follows the second SETTINGS or the save, so the restart finds no scores; sound
        // effects, turned off before the first close, stay off, and scrollDirection reads 1.
        Scene.Start(this.data);
        Assert.False(Find<SettingsManager>().sfxEnabled);
        Assert.Equal(1, Find<SettingsManager>().scrollDirection);
        Assert.Empty(Find<LeaderboardManager>().GetLeaderboard());
    }
}
