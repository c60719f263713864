/*
 * Moves the game camera between three fixed views stacked vertically, with the leaderboard below
 * the game view and settings above it, and swaps to a separate prompt camera for confirmation
 * dialogs. A Move coroutine sets the start and end points and raises isMoving. Update then
 * interpolates the camera over CAMERA_MOVE_TIME seconds, and SetCameraState derives CAMERA_STATE
 * each frame from isMoving and the destination's y. Each Move coroutine waits for its state and
 * then has TetrominoManager register the matching voice commands, so commands change only once the
 * camera has arrived. Leaderboard rows and prompt texts are filled here as well.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    /// <summary>
    /// The views share x and z and differ only in y. SetCameraState and AttemptNavigateBack
    /// identify a view by comparing y with these values, so each y must stay distinct.
    /// </summary>
    public static float CAMERA_POS_X = 6.55f;
    public static float CAMERA_POS_Z = -10;
    public static float CAMERA_POS_GAME_Y = 8;
    public static float CAMERA_POS_LEADERBOARD_Y = -9;
    public static float CAMERA_POS_SETTINGS_Y = 25;
    public static float CAMERA_MOVE_TIME = 1;
    public static int CAMERA_STATE_GAME = 1;
    public static int CAMERA_STATE_LEADERBOARD = 2;
    public static int CAMERA_STATE_SETTINGS = 3;

    /// <summary>
    /// Set every frame by SetCameraState; TetrominoManager.ReregisterCommands waits while it equals
    /// CAMERA_STATE_MOVING.
    /// </summary>
    public int CAMERA_STATE;
    public static int CAMERA_STATE_MOVING;
    /// <summary>
    /// startPos is where the last move began, and AttemptNavigateBack treats it as the view to
    /// return to. endPos decides the state once movement stops.
    /// </summary>
    Vector3 startPos;
    Vector3 endPos;
    bool isMoving;
    float timeElapsed;
    public Camera GameCamera;
    public Camera PromptCamera;
    public bool isPromptActive;
    GameObject OptionButton;
    
    // Start is called before the first frame update
    void Start()
    {
        this.GameCamera = GameObject.Find("GameCamera").GetComponent<Camera>();
        this.PromptCamera = GameObject.Find("PromptCamera").GetComponent<Camera>();
        this.OptionButton = GameObject.Find("OptionButton");
        this.PromptCamera.enabled = false;

        // Before any move, endPos is zero, which matches no view's y, so SetCameraState leaves
        // this initial game state in place.
        CAMERA_STATE = CAMERA_STATE_GAME;
        isPromptActive = false;
        ReinitVars();
    }

    // Update is called once per frame
    void Update()
    {
        // State is derived before this frame's step, so the frame that ends a move still reports
        // moving; the destination state appears on the next frame.
        SetCameraState();
        if (this.isMoving)
        {
            this.timeElapsed += Time.deltaTime;
            // With a 1 second move, 0.5 seconds in puts the camera halfway. Lerp clamps, so
            // running past the time still lands on endPos.
            this.GameCamera.transform.position = Vector3.Lerp(this.startPos, this.endPos, this.timeElapsed / CAMERA_MOVE_TIME);

            if (this.timeElapsed >= CAMERA_MOVE_TIME)
            {
                this.ReinitVars();
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape)) // emulate pressing back button in vr
        {
            this.AttemptNavigateBack();
        }
    }

    public IEnumerator MoveCameraToLeaderboard()
    {
        this.startPos = this.GameCamera.transform.position;
        this.endPos = new Vector3(CAMERA_POS_X, CAMERA_POS_LEADERBOARD_Y, CAMERA_POS_Z);
        this.isMoving = true;
        yield return new WaitUntil(() => CAMERA_STATE == CAMERA_STATE_LEADERBOARD); // wait until the camera is set to leaderboard before enabling leaderboard commands
        FindObjectOfType<TetrominoManager>().RegisterLeaderboardCommands();
    }

    public IEnumerator MoveCameraToGame()
    {
        this.startPos = this.GameCamera.transform.position;
        this.endPos = new Vector3(CAMERA_POS_X, CAMERA_POS_GAME_Y, CAMERA_POS_Z);
        this.isMoving = true;
        yield return new WaitUntil(() => CAMERA_STATE == CAMERA_STATE_GAME);
        // Checked on arrival, so closing a menu during a game restores play commands and otherwise
        // restores the start commands.
        if (FindObjectOfType<TetrominoManager>().isGameActive)
        {
            FindObjectOfType<TetrominoManager>().RegisterGameCommands();
        }
        else
        {
            FindObjectOfType<TetrominoManager>().RegisterStartGameCommands();
        }
        PlayerPrefs.Save(); // save playerprefs whenever going back to game from leaderboard or settings.
    }

    public IEnumerator MoveCameraToSettings()
    {
        this.startPos = this.GameCamera.transform.position;
        this.endPos = new Vector3(CAMERA_POS_X, CAMERA_POS_SETTINGS_Y, CAMERA_POS_Z);
        this.isMoving = true;
        yield return new WaitUntil(() => CAMERA_STATE == CAMERA_STATE_SETTINGS); // wait until the camera is set to settings before enabling settings commands
        FindObjectOfType<TetrominoManager>().RegisterSettingsCommands();
    }

    private void AttemptNavigateBack()
    {
        // An open prompt is closed first, and a move in progress blocks navigation. Otherwise the
        // camera returns to the view its last move started from; for example, after moving from
        // game to settings, Escape goes back to the game.
        if (this.isPromptActive)
        {
            this.SetCameraView("UI");
        }
        else if (isMoving)
        {
            Debug.Log("Can't navigate back while camera is moving!");
        }
        else if (this.startPos.y == CAMERA_POS_GAME_Y)
        {
            StartCoroutine(this.MoveCameraToGame());
        }
        else if (this.startPos.y == CAMERA_POS_LEADERBOARD_Y)
        {
            StartCoroutine(this.MoveCameraToLeaderboard());
        }
        else if (this.startPos.y == CAMERA_POS_SETTINGS_Y)
        {
            StartCoroutine(this.MoveCameraToSettings());
        }
    }

    private void ReinitVars()
    {
        isMoving = false;
        timeElapsed = 0;
    }

    private void SetCameraState()
    {
        if (isMoving)
        {
            CAMERA_STATE = CAMERA_STATE_MOVING; // note that this will affect the re-register voice commands
        }
        else if (endPos.y == CAMERA_POS_GAME_Y)
        {
            CAMERA_STATE = CAMERA_STATE_GAME;
        }
        else if (endPos.y == CAMERA_POS_LEADERBOARD_Y)
        {
            CAMERA_STATE = CAMERA_STATE_LEADERBOARD;
        }
        else if (endPos.y == CAMERA_POS_SETTINGS_Y)
        {
            CAMERA_STATE = CAMERA_STATE_SETTINGS;
        }
    }

    public void SetUpLeaderboard (List<Score> scores)
    {
        int i = 0;
        foreach (Score score in scores)
        {
            // Row i's own text holds the name, and its first child holds the score padded to nine
            // digits, so 1234 shows as 000001234.
            Transform top = GameObject.Find("Leaderboard_UI").transform.GetChild(i++);
            top.gameObject.GetComponent<TextMeshProUGUI>().text = score.name.ToString();
            top.GetChild(0).gameObject.GetComponent<TextMeshProUGUI>().text = score.score.ToString("D9");
        }
        // Unused rows get an empty name and score.
        while (i < LeaderboardManager.MAX_SCORES)
        {
            GameObject.Find("Leaderboard_UI").transform.GetChild(i).GetChild(0).GetComponent<TextMeshProUGUI>().text = string.Empty;
            GameObject.Find("Leaderboard_UI").transform.GetChild(i++).GetComponent<TextMeshProUGUI>().text = string.Empty;
        }
    }

    public void OnDeleteLeaderboard()
    {
        TextMeshProUGUI[] tms = GameObject.Find("Leaderboard_UI").GetComponentsInChildren<TextMeshProUGUI>();
        foreach (TextMeshProUGUI tm in tms)
        {
            // Objects tagged NoDelete keep their text.
            if (tm.gameObject.tag != "NoDelete")
            {
                tm.text = string.Empty;
            }
        }
    }

    public void SetCameraView(string style)  // either "UI" "EXPORT SCORES" or "IMPORT SCORES" or "DELETE SCORES" or "START OVER"
    {
        if (style.CompareTo("UI") == 0)
        {
            this.isPromptActive = false;
            this.GameCamera.enabled = true;
            this.PromptCamera.enabled = false;
        }
        else
        {
            // A prompt is shown by switching to PromptCamera. GameCamera is disabled rather than
            // moved, so CAMERA_STATE is untouched.
            this.isPromptActive = true;
            this.PromptCamera.enabled = true;
            this.GameCamera.enabled = false;

            if (style.CompareTo("IMPORT SCORES") == 0)
            {
                GameObject.Find("PromptText").GetComponent<TextMeshProUGUI>().text = (Resources.Load("importprompt") as TextAsset).text;
                GameObject.Find("PromptYesText").GetComponent<Text>().text = "IMPORT";
                // The option button appears only for import prompts; every other style hides it.
                this.OptionButton.SetActive(true);
            }
            else
            {
                this.OptionButton.SetActive(false);
            }
            if (style.CompareTo("EXPORT SCORES") == 0)
            {
                GameObject.Find("PromptText").GetComponent<TextMeshProUGUI>().text = (Resources.Load("exportprompt") as TextAsset).text;
                GameObject.Find("PromptYesText").GetComponent<Text>().text = "EXPORT";
            }
            if (style.CompareTo("START OVER") == 0)
            {
                GameObject.Find("PromptText").GetComponent<TextMeshProUGUI>().text = (Resources.Load("startoverprompt") as TextAsset).text;
                GameObject.Find("PromptYesText").GetComponent<Text>().text = "YES";
            }
            if (style.CompareTo("DELETE SCORES") == 0)
            {
                GameObject.Find("PromptText").GetComponent<TextMeshProUGUI>().text = (Resources.Load("deleteprompt") as TextAsset).text;
                GameObject.Find("PromptYesText").GetComponent<Text>().text = "YES";
            }
        }
        // Runs for every style, so closing with UI also rebuilds the commands for the screen
        // behind the prompt.
        FindObjectOfType<TetrominoManager>().RegisterPromptCommands(style);
    }
}
