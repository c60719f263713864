/*
 * Adds POINTS_PER_ROW for each row that a landing clears, ignoring landings that clear none, and
 * plays its sound when SettingsManager allows effects. The score text and sound are found in
 * Start, which must run before rows are reported. At game over the player's name and score join
 * the stored scores, and only the best are saved.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Counts the score of the game running, shows it, and puts it on the leaderboard at game over.
/// </summary>
public class ScoreManager : MonoBehaviour
{
    public static int POINTS_PER_ROW = 100;
    int score;
    TextMeshProUGUI scoreText;
    AudioSource sfx;

    void Start()
    {
        this.scoreText = GameObject.Find("ScoreText").GetComponent<TextMeshProUGUI>();
        this.sfx = GetComponent<AudioSource>();
        this.ResetScore();
    }

    public void OnRowsCleared(int rows)
    {
        if (rows == 0)
        {
            return;
        }
        this.score += rows * POINTS_PER_ROW;
        // D9 pads to nine digits, so 300 shows as 000000300.
        this.scoreText.text = this.score.ToString("D9");
        if (FindObjectOfType<SettingsManager>().sfxEnabled)
        {
            this.sfx.Play();
        }
    }

    public void ResetScore()
    {
        this.score = 0;
        this.scoreText.text = this.score.ToString("D9");
    }

    public void onGameOver()
    {
        LeaderboardManager lm = FindObjectOfType<LeaderboardManager>();
        List<Score> scores = lm.GetLeaderboard();
        scores.Add(new Score(FindObjectOfType<SettingsManager>().playerName, this.score));
        lm.SaveLeaderboard(LeaderboardManager.Best(scores));
    }
}
