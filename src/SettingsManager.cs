using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player's settings, read from PlayerPrefs at start and set there on each change, and
/// shows them on the settings screen and the import prompt.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    // Degrees of head turn across the board; the lower the sensitivity, the more turn a column takes.
    static Dictionary<string, float> FOV_BY_SENSITIVITY = new Dictionary<string, float> { { "LOW", 90f }, { "MEDIUM", 60f }, { "HIGH", 40f } };
    public string playerName;
    public float fov;
    public int scrollDirection;
    public bool sfxEnabled;
    public bool musicEnabled;
    public bool ImportMode; // true merges an import into the scores, false replaces them
    Text optionText;

    void Start()
    {
        this.playerName = PlayerPrefs.GetString("playerName", "PLAYER");
        this.scrollDirection = PlayerPrefs.GetInt("scrollDirection", 1);
        this.sfxEnabled = PlayerPrefs.GetInt("sfxEnabled", 1) == 1;
        this.musicEnabled = PlayerPrefs.GetInt("musicEnabled", 1) == 1;
        this.ImportMode = PlayerPrefs.GetInt("importMode", 1) == 1;
        // Found now, since UIManager hides the option button and Find does not see it then.
        this.optionText = GameObject.Find("OptionText").GetComponent<Text>();

        foreach (string sensitivity in FOV_BY_SENSITIVITY.Keys)
        {
            GameObject.Find("SensToggle" + sensitivity).GetComponent<Toggle>().onValueChanged.AddListener(on =>
            {
                if (on)
                {
                    this.fov = FOV_BY_SENSITIVITY[sensitivity];
                    PlayerPrefs.SetString("sensitivity", sensitivity);
                }
            });
        }
        string saved = PlayerPrefs.GetString("sensitivity", "MEDIUM");
        this.fov = FOV_BY_SENSITIVITY[saved];
        GameObject.Find("SensToggle" + saved).GetComponent<Toggle>().isOn = true;
        this.ShowSettings();
    }

    public IEnumerator OpenKeyboard()
    {
        TouchScreenKeyboard keyboard = TouchScreenKeyboard.Open(this.playerName);
        yield return new WaitUntil(() => keyboard.status != TouchScreenKeyboard.Status.Visible);
        // An empty or cancelled entry keeps the old name.
        if (keyboard.status == TouchScreenKeyboard.Status.Done && keyboard.text.Trim().Length > 0)
        {
            this.playerName = keyboard.text.Trim();
            this.SaveSettings();
        }
    }

    public void InvertScrollDirection()
    {
        this.scrollDirection = -this.scrollDirection;
        this.SaveSettings();
    }

    public void ToggleSFX()
    {
        this.sfxEnabled = !this.sfxEnabled;
        this.SaveSettings();
    }

    public void ToggleMusic()
    {
        this.musicEnabled = !this.musicEnabled;
        FindObjectOfType<TetrominoManager>().SetBgmMute(!this.musicEnabled);
        this.SaveSettings();
    }

    public void ToggleImportMode()
    {
        this.ImportMode = !this.ImportMode;
        this.SaveSettings();
    }

    void SaveSettings()
    {
        PlayerPrefs.SetString("playerName", this.playerName);
        PlayerPrefs.SetInt("scrollDirection", this.scrollDirection);
        PlayerPrefs.SetInt("sfxEnabled", this.sfxEnabled ? 1 : 0);
        PlayerPrefs.SetInt("musicEnabled", this.musicEnabled ? 1 : 0);
        PlayerPrefs.SetInt("importMode", this.ImportMode ? 1 : 0);
        this.ShowSettings();
    }

    void ShowSettings()
    {
        GameObject.Find("PlayerNameText").GetComponent<TextMeshProUGUI>().text = this.playerName;
        GameObject.Find("InvertScrollToggle").GetComponent<Toggle>().isOn = this.scrollDirection < 0;
        GameObject.Find("SFXToggle").GetComponent<Toggle>().isOn = this.sfxEnabled;
        GameObject.Find("MusicToggle").GetComponent<Toggle>().isOn = this.musicEnabled;
        this.optionText.text = this.ImportMode ? "MODE: MERGE" : "MODE: REPLACE";
    }
}
