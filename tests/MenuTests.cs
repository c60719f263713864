/*
 * Tests of the scores and settings screens, both reached by voice from the start or the game
 * screen. ScoreTests seed the leaderboard with Scores and check delete, export and import, where
 * export and import share LeaderboardManager.EXPORT_FILE in the test's own data folder.
 * SettingsTests check that each setting changes both what the screen shows and the value the game
 * reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ScoreTests : SceneTest
{
    /// <summary>
    /// Scores(7, 5) gives P7 with 7, then P5 with 5, in argument order.
    /// </summary>
    static List<Score> Scores(params int[] values)
    {
        return values.Select(v => new Score("P" + v, v)).ToList();
    }

    [Fact]
    public void ViewScoresPausesAndCloseScoresGoesBack()
    {
        Assert.Contains("== scores screen", Say("READY", "VIEW SCORES"));
        // Opening the scores screen during a game pauses the game.
        Assert.True(Find<TetrominoManager>().isPaused);
        Assert.Contains("IMPORT MODE", Commands());
        Assert.Contains("== game screen", Say("CLOSE SCORES"));
        Assert.Contains("TURN RIGHT", Commands());
    }

    [Fact]
    public void DeleteScoresAsksAndYesClearsThem()
    {
        Find<LeaderboardManager>().SaveLeaderboard(Scores(5));
        // CANCEL leaves the single score in place.
        Say("VIEW SCORES", "DELETE SCORES", "CANCEL");
        Assert.Single(Find<LeaderboardManager>().GetLeaderboard());
        Assert.DoesNotContain("Name1", Say("DELETE SCORES", "YES"));
        Assert.Empty(Find<LeaderboardManager>().GetLeaderboard());
    }

    [Fact]
    public void ExportWritesTheScoresToTheExportFile()
    {
        Find<LeaderboardManager>().SaveLeaderboard(Scores(7, 5));
        Say("VIEW SCORES", "EXPORT SCORES", "EXPORT");
        // One line per score holds the name, a tab and the value, in leaderboard order, joined by
        // a newline with no newline after the last line.
        Assert.Equal("P7\t7\nP5\t5", File.ReadAllText(Path.Combine(this.data, LeaderboardManager.EXPORT_FILE)));
    }

    [Fact]
    public void ImportMergesTheBestTenWithoutDuplicatesOrReplaces()
    {
        LeaderboardManager lm = Find<LeaderboardManager>();
        lm.SaveLeaderboard(Scores(1, 2, 3, 4, 5, 6));
        // The file now holds the scores 1 to 6.
        Say("VIEW SCORES", "EXPORT SCORES", "EXPORT");
        lm.SaveLeaderboard(Scores(7, 8, 9, 10, 11, 6));
        // Merging 7 to 11 and 6 with 1 to 6 keeps one 6 and gives eleven scores; the best ten run
        // from 11 down to 2, so 1 drops out.
        Assert.Contains("Name1: P11", Say("IMPORT SCORES", "IMPORT"));
        Assert.Equal(Scores(11, 10, 9, 8, 7, 6, 5, 4, 3, 2), lm.GetLeaderboard());

        Say("IMPORT SCORES", "IMPORT MODE");
        // IMPORT MODE switches the mode from merge to replace.
        Assert.Contains("OptionText: MODE: REPLACE", Scene.Draw());
        Assert.Contains("== scores screen", Say("IMPORT"));
        // Replace mode drops the old board for the file's six scores, highest first.
        Assert.Equal(Scores(6, 5, 4, 3, 2, 1), lm.GetLeaderboard());
    }

    [Fact]
    public void ImportWithNoFileOrNoScoresChangesNothingAndStaysOpen()
    {
        Find<LeaderboardManager>().SaveLeaderboard(Scores(5));
        // This IMPORT runs before any export file has been written.
        Say("VIEW SCORES", "IMPORT SCORES", "IMPORT");
        // CreateDirectory does nothing if the folder already exists.
        Directory.CreateDirectory(this.data);
        File.WriteAllText(Path.Combine(this.data, LeaderboardManager.EXPORT_FILE), "no score here\n");
        // A file with no score line leaves the prompt open, even in replace mode, and the board
        // unchanged.
        Assert.Contains("== prompt screen", Say("IMPORT MODE", "IMPORT"));
        Assert.Equal(Scores(5), Find<LeaderboardManager>().GetLeaderboard());
    }
}

public class SettingsTests : SceneTest
{
    [Fact]
    public void SettingsPausesAndCloseSettingsGoesBack()
    {
        // MEDIUM sensitivity is on by default.
        Assert.Contains("SensToggleMEDIUM: on", Say("READY", "SETTINGS"));
        Assert.True(Find<TetrominoManager>().isPaused);
        Assert.Contains("== game screen", Say("CLOSE SETTINGS"));
    }

    [Fact]
    public void PlayerNameIsTypedShownAndCarriedByLaterScoresUnlessEmptyOrCancelled()
    {
        Assert.Contains("PlayerNameText: BO", Say("SETTINGS", "PLAYER NAME", "BO"));
        // A name of only a space does not replace BO.
        Say("PLAYER NAME", " ");
        Say("PLAYER NAME");
        // The open keyboard is cancelled, and one frame runs to handle it.
        TouchScreenKeyboard.active.status = TouchScreenKeyboard.Status.Canceled;
        Assert.Contains("PlayerNameText: BO", Say("wait 0"));
        // The next recorded score carries the name BO.
        Find<ScoreManager>().onGameOver();
        Assert.Equal("BO", Find<LeaderboardManager>().GetLeaderboard()[0].name);
    }

    [Fact]
    public void SensitivityTurnsItsToggleOnAndWidensTheColumn()
    {
        string frame = Say("SETTINGS", "SENSITIVITY LOW");
        Assert.Contains("SensToggleLOW: on", frame);
        Assert.Contains("SensToggleMEDIUM: off", frame);
        // LOW sensitivity sets ANGLE_DELTA_MAX to 9 and stores the choice under the key
        // "sensitivity".
        Assert.Equal(9f, Find<TetrominoManager>().ANGLE_DELTA_MAX, 3);
        Assert.Equal("LOW", PlayerPrefs.GetString("sensitivity"));
    }

    [Fact]
    public void ScrollDirectionSwapsTheWayAHeadTurnMoves()
    {
        Say("SETTINGS", "SCROLL DIRECTION", "CLOSE SETTINGS", "READY", "look 9");
        // With the direction swapped, a look of 9 moves the piece one column left of 4.
        Assert.Equal(3f, Piece().transform.position.x);
    }

    [Fact]
    public void SoundEffectsOffPlaysNoneWhenRowsClear()
    {
        Say("SETTINGS", "SOUND EFFECTS");
        Find<ScoreManager>().OnRowsCleared(1);
        Assert.False(Find<ScoreManager>().GetComponent<AudioSource>().isPlaying);
    }

    [Fact]
    public void MusicMutesAndUnmutesAtOnce()
    {
        // In settings the game is paused, so the music shows as paused and muted; a second MUSIC
        // unmutes it at once.
        Assert.Contains("sound TetrominoManager: paused, muted", Say("READY", "SETTINGS", "MUSIC"));
        Assert.DoesNotContain("muted", Say("MUSIC"));
    }
}
