using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// Keeps the best scores in PlayerPrefs and exchanges them with the export file, one score a line
/// as name, tab, score.
/// </summary>
public class LeaderboardManager : MonoBehaviour
{
    public static string EXPORT_FILE = "leaderboard.txt";
    public static int MAX_SCORES = 10;

    public List<Score> GetLeaderboard()
    {
        return Parse(PlayerPrefs.GetString("leaderboard", string.Empty));
    }

    public void SaveLeaderboard(List<Score> scores)
    {
        PlayerPrefs.SetString("leaderboard", string.Join("\n", scores.Select(s => s.name + "\t" + s.score)));
    }

    public void ClearLeaderBoard()
    {
        PlayerPrefs.DeleteKey("leaderboard");
    }

    // Best first, at most MAX_SCORES, as the leaderboard has that many rows.
    public static List<Score> Best(List<Score> scores)
    {
        scores.Sort();
        return scores.Take(MAX_SCORES).ToList();
    }

    public void ExportLeaderboard()
    {
        Directory.CreateDirectory(Application.persistentDataPath);
        File.WriteAllText(ExportPath(), PlayerPrefs.GetString("leaderboard", string.Empty));
    }

    public List<Score> GetImportLeaderboard()
    {
        List<Score> scores = File.Exists(ExportPath()) ? Best(Parse(File.ReadAllText(ExportPath()))) : new List<Score>();
        // TetrominoManager.ImportScores merges only, so the replace mode takes the file's scores here.
        if (scores.Count > 0 && !FindObjectOfType<SettingsManager>().ImportMode)
        {
            this.SaveLeaderboard(scores);
            FindObjectOfType<UIManager>().SetUpLeaderboard(scores);
        }
        return scores;
    }

    static string ExportPath()
    {
        return Path.Combine(Application.persistentDataPath, EXPORT_FILE);
    }

    // Lines that are not a name and a whole score are passed over.
    static List<Score> Parse(string text)
    {
        List<Score> scores = new List<Score>();
        foreach (string line in text.Split('\n'))
        {
            int tab = line.LastIndexOf('\t');
            if (tab >= 0 && int.TryParse(line.Substring(tab + 1), out int score))
            {
                scores.Add(new Score(line.Substring(0, tab), score));
            }
        }
        return scores;
    }
}
