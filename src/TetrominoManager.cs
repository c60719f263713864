/*
 * Runs a falling-block game that is steered by head tilt and controlled by voice. It spawns random
 * pieces with a preview of the next one, places each new piece horizontally from the gyroscope's
 * yaw relative to a calibrated center, and handles pause, reset and game over. Voice commands go
 * through a WearHF instance, and the registered set is swapped to match the current screen; each
 * Register method clears the previous set first. ReregisterCommands rebuilds the set from
 * UIManager's camera state and isGameActive, and runs on resume, on focus, and whenever the WearHF
 * count is zero. Menu, prompt and score actions are passed to UIManager, SettingsManager,
 * LeaderboardManager and ScoreManager, which are found in the scene.
 */
using System;
using UnityEngine;
using TMPro;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using WearHFPlugin;


public class TetrominoManager : MonoBehaviour
{
    /// <summary>
    /// Piece prefabs, picked by random index; each one must carry a Tetromino component, which is
    /// read from it after instantiation.
    /// </summary>
    public GameObject[] Tetrominos;
    /// <summary>
    /// Block sprites; one is chosen per piece and applied to both the preview and the spawned copy,
    /// so the two look the same.
    /// </summary>
    public Sprite[] BlockVariants;
    Tetromino currentTetromino;
    /// <summary>
    /// The preview piece's state is written by SetUpNextTetromino and read by SpawnNextTetromino,
    /// which builds the playable copy with the same shape, rotation and sprite.
    /// </summary>
    int nextTetrominoId;
    int nextTetrominoAngle;
    Sprite nextTetrominoSprite;
    GameObject nextTetrominoGo;

    // Tilt
    public float centerGyroAngle = 0f;
    public float FOV_MAX; // half of camera's FOV
    public float ANGLE_DELTA_MAX; // not static, is affected by user setting change.
    /// <summary>
    /// Static endpoints shared with gyro placement. Start takes them from the LeftBorder and
    /// RightBorder objects' x, at this manager's own y.
    /// </summary>
    public static Vector3 LEFT_BOUNDARY;
    public static Vector3 RIGHT_BOUNDARY;
    private AudioSource bgm;
    private GameObject startGameText;

    /// <summary>
    /// isGameActive is true from READY until a reset; isPaused only changes while a game is active.
    /// </summary>
    public bool isGameActive;
    public bool isPaused;
    
    // Voice Commands
    private WearHF whf;
    
    // Start is called before the first frame update
    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // Start needs this WearHF before it registers commands, and Update polls it every frame.
        this.whf = GameObject.Find("WearHFManager").GetComponent<WearHF>();
        this.whf.EnableActionButton = false;
        this.startGameText = GameObject.Find("startGameText");

        RefreshFovValues();
        LEFT_BOUNDARY = new Vector3(GameObject.Find("LeftBorder").transform.position.x, this.transform.position.y, 0f);
        RIGHT_BOUNDARY = new Vector3(GameObject.Find("RightBorder").transform.position.x, this.transform.position.y, 0f);
        Input.gyro.enabled = true;
        isPaused = false;
        isGameActive = false;
        RegisterStartGameCommands();
        bgm = GetComponent<AudioSource>();
        // Mute state follows the saved music setting; playback itself only begins in StartGame.
        bgm.mute = !UnityEngine.Object.FindObjectOfType<SettingsManager>().musicEnabled;

        // Load leaderboard and render it
        UnityEngine.Object.FindObjectOfType<UIManager>().SetUpLeaderboard(UnityEngine.Object.FindObjectOfType<LeaderboardManager>().GetLeaderboard());
    }

    void Update()
    {
        // A zero count means the registered set was lost, so it is rebuilt for the current screen.
        // A new coroutine is started on each frame that the count stays zero.
        if (this.whf.GetCount() == 0)
        {
            StartCoroutine(this.ReregisterCommands());
        }
    }

    void OnApplicationPause(bool pause)
    {
        // Going to the background pauses a running game so the piece and the music stop; coming
        // back rebuilds the command set.
        if (pause)
        {
            if (this.isGameActive)
            {
                this.PauseGame(String.Empty);
            }
        }
        else
        {
            StartCoroutine(this.ReregisterCommands());
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus)
        {
            StartCoroutine(this.ReregisterCommands());
        }
    }
    
    // ============ Voice Command Registering ============
    public void RegisterGameCommands()
    {
        // Clearing first leaves exactly these nine game commands. START OVER opens a confirmation
        // prompt rather than resetting directly.
        this.whf.ClearCommands();
        Debug.Log("Registering Game Commands!");

        this.whf.AddVoiceCommand("TURN RIGHT", this.TurnRight);
        this.whf.AddVoiceCommand("TURN LEFT", this.TurnLeft);
        this.whf.AddVoiceCommand("DROP DOWN", this.DropDown);
        this.whf.AddVoiceCommand("START OVER", this.OpenPrompt);
        this.whf.AddVoiceCommand("PAUSE", this.PauseGame);
        this.whf.AddVoiceCommand("RESUME", this.UnpauseGame);
        this.whf.AddVoiceCommand("CENTER", this.Refresh);
        this.whf.AddVoiceCommand("SETTINGS", this.OpenSettings);
        this.whf.AddVoiceCommand("VIEW SCORES", this.OpenLeaderboard);
    }

    public void RegisterStartGameCommands()
    {
        this.whf.ClearCommands();
        Debug.Log("Registering Start Game Commands!");

        // READY is the only way into a game from the start screen.
        this.whf.AddVoiceCommand("READY", this.StartGame);
        this.whf.AddVoiceCommand("SETTINGS", this.OpenSettings);
        this.whf.AddVoiceCommand("VIEW SCORES", this.OpenLeaderboard);
    }

    public void RegisterLeaderboardCommands()
    {
        this.whf.ClearCommands();
        Debug.Log("Registering Leaderboard Commands!");

        this.whf.AddVoiceCommand("CLOSE SCORES", this.CloseMenu);
        this.whf.AddVoiceCommand("SETTINGS", this.OpenSettings);
        // All three prompt openers receive the spoken phrase itself, which OpenPrompt then uses as
        // the prompt style.
        this.whf.AddVoiceCommand("DELETE SCORES", this.OpenPrompt);
        this.whf.AddVoiceCommand("EXPORT SCORES", this.OpenPrompt);
        this.whf.AddVoiceCommand("IMPORT SCORES", this.OpenPrompt);
        this.whf.AddVoiceCommand("IMPORT MODE", this.ToggleImportMode);
    }

    public void RegisterSettingsCommands()
    {
        whf.ClearCommands();
        Debug.Log("Registering Settings Commands!");

        this.whf.AddVoiceCommand("CLOSE SETTINGS", this.CloseMenu);
        this.whf.AddVoiceCommand("VIEW SCORES", this.OpenLeaderboard);
        this.whf.AddVoiceCommand("PLAYER NAME", this.ChangeName);
        // The three sensitivity phrases share one handler, which reads the level from the phrase.
        this.whf.AddVoiceCommand("SENSITIVITY LOW", this.ChangeSensitivity);
        this.whf.AddVoiceCommand("SENSITIVITY MEDIUM", this.ChangeSensitivity);
        this.whf.AddVoiceCommand("SENSITIVITY HIGH", this.ChangeSensitivity);
        this.whf.AddVoiceCommand("SCROLL DIRECTION", this.InvertScrollDirection);
        this.whf.AddVoiceCommand("SOUND EFFECTS", this.ToggleSFX);
        this.whf.AddVoiceCommand("MUSIC", this.ToggleMusic);
    }

    public void RegisterPromptCommands(String style) // either "UI" "EXPORT SCORES" or "IMPORT SCORES" or "DELETE SCORES" or "START OVER"
    {
        // UI means the prompt has closed, so the set is rebuilt for whichever screen is behind it
        // instead of registering prompt commands.
        if (style.CompareTo("UI") == 0)
        {
            StartCoroutine(ReregisterCommands());
            return;
        }

        Debug.Log("Registering Prompt Commands!");
        this.whf.ClearCommands();
        // Every prompt can be cancelled. A style that matches none of the checks below ends up
        // with CANCEL alone.
        this.whf.AddVoiceCommand("CANCEL", this.CloseMenu);

        if (style.CompareTo("EXPORT SCORES") == 0)
        {
            this.whf.AddVoiceCommand("EXPORT", this.ExportScores);
        }

        if (style.CompareTo("IMPORT SCORES") == 0)
        {
            this.whf.AddVoiceCommand("IMPORT", this.ImportScores);
            this.whf.AddVoiceCommand("IMPORT MODE", this.ToggleImportMode);
        }

        if (style.CompareTo("DELETE SCORES") == 0)
        {
            this.whf.AddVoiceCommand("YES", this.DeleteScores);
        }

        if (style.CompareTo("START OVER") == 0)
        {
            this.whf.AddVoiceCommand("YES", this.ResetGame);
        }
    }

    public IEnumerator ReregisterCommands()
    {
        Debug.Log("Re-Registering Commands!");
        UIManager um = UnityEngine.Object.FindObjectOfType<UIManager>();
        yield return new WaitUntil(() => um.CAMERA_STATE != UIManager.CAMERA_STATE_MOVING); // wait until the camera finishes moving to register commands.

        // The game view chooses between play and start commands by isGameActive. The leaderboard
        // gets its own set, and every other state, including settings, gets the settings set.
        if (um.CAMERA_STATE == UIManager.CAMERA_STATE_GAME)
        {
            if (this.isGameActive)
            {
                this.RegisterGameCommands();
            }
            else
            {
                this.RegisterStartGameCommands();
            }
        }
        else if (um.CAMERA_STATE == UIManager.CAMERA_STATE_LEADERBOARD)
        {
            this.RegisterLeaderboardCommands();
        }
        else
        {
            this.RegisterSettingsCommands();
        }
        Debug.Log("Done Re-Registering!");
    }

    // ============ Voice Commands Logic ============
    private void TurnRight(String voiceCommand) {
        // Piece actions are ignored while paused or when no piece exists, such as before READY or
        // after a reset.
        if (!this.isPaused && this.currentTetromino != null)
        {
            this.currentTetromino.PivotRight();
        }
    }

    private void TurnLeft(String voiceCommand)
    {
        if (!this.isPaused && this.currentTetromino != null)
        {
            this.currentTetromino.PivotLeft();
        }
    }

    private void DropDown(String voiceCommand)
    {
        if (!this.isPaused && this.currentTetromino != null)
        {
            this.currentTetromino.DropDown();
        }
    }

    private void StartGame(String voiceCommand)
    {
        startGameText.SetActive(false);
        isGameActive = true;
        Refresh(voiceCommand); // set the new 0 angle except It also does this where It registers new game/start game commands.
        // SetUpNextTetromino must run first: SpawnNextTetromino reads the preview's id, angle and
        // sprite, then prepares the following preview.
        SetUpNextTetromino();
        SpawnNextTetromino();
        bgm.Play();
    }

    private void PauseGame(String voiceCommand)
    {
        // Does nothing outside a game, so menus opened from the start screen leave isPaused false.
        if (this.isGameActive) {
            isPaused = true;
            if (this.currentTetromino != null)
            {
                this.currentTetromino.PauseTetromino();
            }
            bgm.Pause();
            // The on-screen label switches to the command that undoes this state.
            GameObject.Find("PauseText").GetComponent<TextMeshProUGUI>().text = "RESUME";
        }
    }

    private void UnpauseGame(String voiceCommand)
    {
        if (this.isGameActive) {
            isPaused = false;
            if (this.currentTetromino != null)
            {
                this.currentTetromino.UnpauseTetromino();
            }
            if (this.isGameActive)
            {
                bgm.UnPause();
            }
            GameObject.Find("PauseText").GetComponent<TextMeshProUGUI>().text = "PAUSE";
        }
    }

    private void ResetGame(String voiceCommand)
    {
        // clear gameplay
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Tetromino");
        // Removes every object tagged Tetromino, whether it is falling or has landed.
        foreach (GameObject go in gos)
        {
            Destroy(go);
        }
        // Cleared so the voice piece actions stop until a new piece spawns.
        this.currentTetromino = null;
        // Runs while isGameActive is still true, because UnpauseGame does nothing once it is
        // false. This clears isPaused and restores the label before the game is marked inactive.
        UnpauseGame(voiceCommand);
        bgm.Stop();
        isGameActive = false;
        UnityEngine.Object.FindObjectOfType<ScoreManager>().ResetScore();
        startGameText.SetActive(true);
        // OnGameOver passes GameOver so that the leaderboard it opened stays on screen. A spoken
        // reset instead restores the start commands and returns to the game view.
        if (voiceCommand != "GameOver")
        {
            RegisterStartGameCommands();
            this.CloseMenu(String.Empty);
        }
    }

    private void Refresh(String voiceCommand)
    {
        // The current yaw becomes the new zero, so later offsets measure tilt from wherever the
        // player now faces.
        this.centerGyroAngle = GetCurrentAngleFromGyro();
        RegisterGameCommands(); // bug fix where voice command reregister was "trumping" the register commands after a game is over. Register after determining centerGyroAngle post-reregister.

        if (currentTetromino != null)
        {
            // Only x changes, to this manager's x, which is what GetPositionFromGyro returns at
            // zero offset; the piece keeps its height.
            Vector3 newPosition = new Vector3(this.transform.position.x, currentTetromino.transform.position.y, 0f);
            currentTetromino.SetPosition(newPosition);
        }
    }

    private void OpenSettings(String voiceCommand)
    {
        // Pausing first keeps the piece from falling unseen while the camera shows settings.
        if (!this.isPaused)
        {
            this.PauseGame(voiceCommand);
        }
        StartCoroutine(UnityEngine.Object.FindObjectOfType<UIManager>().MoveCameraToSettings());
    }

    private void ChangeName(String voiceCommand)
    {
        StartCoroutine(UnityEngine.Object.FindObjectOfType<SettingsManager>().OpenKeyboard());
    }

    private void ChangeSensitivity(String voiceCommand)
    {
        // Strips the 12-character prefix made of SENSITIVITY and its space. For example,
        // SENSITIVITY HIGH gives HIGH, so the toggle named SensToggleHIGH is switched on.
        String sensitivity = voiceCommand.Substring(12);
        GameObject.Find("SensToggle" + sensitivity).GetComponent<Toggle>().isOn = true;
        // The FOV values are reloaded so that placement uses the fov SettingsManager holds after
        // the toggle change.
        RefreshFovValues();
    }

    private void InvertScrollDirection(String voiceCommand)
    {
        UnityEngine.Object.FindObjectOfType<SettingsManager>().InvertScrollDirection();
    }

    private void ToggleSFX(String voiceCommand)
    {
        UnityEngine.Object.FindObjectOfType<SettingsManager>().ToggleSFX();
    }

    private void ToggleMusic(String voiceCommand)
    {
        UnityEngine.Object.FindObjectOfType<SettingsManager>().ToggleMusic();
    }

    private void OpenLeaderboard(String voiceCommand)
    {
        // GameEnd comes from OnGameOver, whose piece is already disabled, so no pause is applied
        // for it.
        if (!this.isPaused && voiceCommand.CompareTo("GameEnd") != 0)
        {
            this.PauseGame(voiceCommand);
        }
        StartCoroutine(UnityEngine.Object.FindObjectOfType<UIManager>().MoveCameraToLeaderboard());
    }

    private void CloseMenu(String voiceCommand)
    {
        StartCoroutine(this.MenuClose());
    }

    IEnumerator MenuClose()
    {
        // With a prompt open, only the camera swap is needed; SetCameraView with UI then rebuilds
        // the commands through RegisterPromptCommands.
        if (UnityEngine.Object.FindObjectOfType<UIManager>().isPromptActive)
        {
            UnityEngine.Object.FindObjectOfType<UIManager>().SetCameraView("UI");
        }
        else
        {
            UIManager um = UnityEngine.Object.FindObjectOfType<UIManager>();
            // MoveCameraToGame registers the game or start commands itself when it arrives; this
            // coroutine only waits for that arrival.
            StartCoroutine(um.MoveCameraToGame());
            yield return new WaitUntil(() => um.CAMERA_STATE == UIManager.CAMERA_STATE_GAME);
        }
    }

    private void ExportScores(String voiceCommand)
    {
        UnityEngine.Object.FindObjectOfType<LeaderboardManager>().ExportLeaderboard();
        this.CloseMenu(String.Empty);
    }

    private void OpenPrompt(String voiceCommand) // either "UI" "EXPORT SCORES" or "IMPORT SCORES" or "DELETE SCORES" or "START OVER"
    {
        // PauseGame does nothing outside a game, so prompts from the start screen or the
        // leaderboard leave the state untouched.
        this.PauseGame(String.Empty);
        // The spoken phrase, for example DELETE SCORES, doubles as the prompt style, which also
        // decides the prompt's commands.
        UnityEngine.Object.FindObjectOfType<UIManager>().SetCameraView(voiceCommand);
    }

    private void ImportScores(String voiceCommand)
    {
        List<Score> scores = UnityEngine.Object.FindObjectOfType<LeaderboardManager>().GetImportLeaderboard();
        // An empty import returns early and leaves the prompt open.
        if (scores.Count == 0)
        {
            return;
        }
        // With ImportMode off, this method saves nothing and only closes the prompt.
        if (UnityEngine.Object.FindObjectOfType<SettingsManager>().ImportMode)
        {
            // Imported and stored scores are merged, duplicates are removed by Score equality, the
            // list is ordered by Score's comparison and cut to the first MAX_SCORES, and the
            // result is saved and shown.
            scores.AddRange(UnityEngine.Object.FindObjectOfType<LeaderboardManager>().GetLeaderboard());
            scores = scores.Distinct().ToList();
            scores.Sort();
            if (scores.Count > LeaderboardManager.MAX_SCORES)
            {
                scores = scores.GetRange(0, LeaderboardManager.MAX_SCORES);
            }
            UnityEngine.Object.FindObjectOfType<LeaderboardManager>().SaveLeaderboard(scores);
            UnityEngine.Object.FindObjectOfType<UIManager>().SetUpLeaderboard(scores);
        }
        this.CloseMenu(String.Empty);
    }

    private void DeleteScores(String voiceCommand)
    {
        UnityEngine.Object.FindObjectOfType<LeaderboardManager>().ClearLeaderBoard();
        UnityEngine.Object.FindObjectOfType<UIManager>().OnDeleteLeaderboard();
        this.CloseMenu(String.Empty);
    }

    private void ToggleImportMode(String voiceCommand)
    {
        UnityEngine.Object.FindObjectOfType<SettingsManager>().ToggleImportMode();
    }

    // ============ Other Methods =============

    public void SetUpNextTetromino()
    {
        // Only one preview exists at a time; the old one is removed before the new one is made.
        if (nextTetrominoGo != null)
        {
            Destroy(nextTetrominoGo);
        }

        // The integer Range excludes its upper bound, so the index runs from 0 to Length minus 1.
        nextTetrominoId = UnityEngine.Random.Range(0, Tetrominos.Length);
        nextTetrominoAngle = GetRandomAngleValue(); // angle is 0 to 360;

        nextTetrominoGo = Instantiate(Tetrominos[nextTetrominoId],
            GetPositionForNextTetromino(nextTetrominoId), Quaternion.AngleAxis(nextTetrominoAngle, new Vector3(0, 0, 1)));
        nextTetrominoSprite = BlockVariants[UnityEngine.Random.Range(0, BlockVariants.Length)];
        nextTetrominoGo.GetComponent<Tetromino>().SetTetrominoSprites(nextTetrominoSprite);
        // Disabling the Tetromino component stops the preview's script from receiving per-frame
        // updates.
        nextTetrominoGo.GetComponent<Tetromino>().enabled = false;
    }

    public void SpawnNextTetromino()
    {
        // x comes from the head's yaw, and y is this manager's spawn height.
        Vector3 spawnPosition = this.GetPositionFromGyro();
        spawnPosition.y = this.transform.position.y;
        GameObject tetrominoObj = Instantiate(Tetrominos[nextTetrominoId],
                                            spawnPosition,
                                            Quaternion.AngleAxis(nextTetrominoAngle, new Vector3(0, 0, 1)));
        currentTetromino = tetrominoObj.GetComponent<Tetromino>();
        currentTetromino.SetTetrominoSprites(nextTetrominoSprite);
        SetUpNextTetromino();
    }

    public void RefreshFovValues()    {
        // Tilt runs both left and right of center, so each side gets half the fov; for example,
        // fov 60 gives FOV_MAX 30. ANGLE_DELTA_MAX is the full fov divided by Grid.w.
        FOV_MAX = UnityEngine.Object.FindObjectOfType<SettingsManager>().fov / 2f;
        ANGLE_DELTA_MAX = FOV_MAX * 2f / Grid.w;
    }

    public static float GetCurrentAngleFromGyro()
    {
        // The gyro attitude is turned into a working rotation with fixed quaternions before the
        // heading is extracted.
        Quaternion q = new Quaternion(0.5f, 0.5f, -0.5f, 0.5f) * Input.gyro.attitude * new Quaternion(0, 0, 1, 0);

        // the trick
        q = Quaternion.Inverse(Quaternion.FromToRotation(Vector3.up, q * Vector3.up)) * q;

        // Undoing the rotation that carries up onto the tilted up leaves only a turn about the up
        // axis. Euler y is therefore the heading, from 0 to 360, free of pitch and roll.
        return q.eulerAngles.y;
    }

    public Vector3 GetPositionFromGyro()
    {
        float offsetFromCenter = this.GetOffsetFromCenter();
        float normalized = offsetFromCenter * UnityEngine.Object.FindObjectOfType<SettingsManager>().scrollDirection;

        // The sign picks the side, and a negative scrollDirection flips it. Lerp clamps its factor
        // at 1, so with FOV_MAX 30 an offset of 15 lands halfway to the boundary and an offset of
        // 45 lands on it. A zero offset returns this manager's position.
        return normalized > 0 
                      ? Vector3.Lerp(this.transform.position, RIGHT_BOUNDARY, this.GetLerpFactorFromPosition()) 
                      : Vector3.Lerp(this.transform.position, LEFT_BOUNDARY, this.GetLerpFactorFromPosition());
    }

    public float GetLerpFactorFromPosition()
    {
        return Mathf.Abs(GetOffsetFromCenter()) / FOV_MAX;
    }

    public float GetOffsetFromCenter()
    {
        // DeltaAngle gives the shortest signed difference, between -180 and 180; a center of 350
        // and a reading of 10 give 20, not -340.
        return Mathf.DeltaAngle(centerGyroAngle, GetCurrentAngleFromGyro());
    }

    public Vector3 AlignPositionToGrid(Vector3 pos)
    {
        // Positions with x above one step snap down to a multiple of ANGLE_DELTA_MAX. With a step
        // of 3, x 7.5 becomes 6; x at or below 3, including negatives, is returned unchanged.
        if (pos.x - ANGLE_DELTA_MAX > 0)
        {
            return pos - new Vector3(pos.x % ANGLE_DELTA_MAX, 0);
        }
        else
        {
            return pos;
        }
    }

    private int GetRandomAngleValue()
    {
        // Range(0, 4) yields 0 to 3, so rotations are 0, 90, 180 or 270 degrees.
        int rand = UnityEngine.Random.Range(0, 4);
        return rand * 90;
    }

    public IEnumerator OnGameOver()
    {
        // Needs a current piece; it is set when the first piece spawns and cleared by ResetGame.
        currentTetromino.enabled = false;  // stop the current tetromino from moving anymore. 
        GameObject[] gos = GameObject.FindGameObjectsWithTag("Tetromino");
        List<GameObject> blocks = new List<GameObject>();

        // put all blocks into list
        foreach (GameObject go in gos)
        {
            // Only the child blocks are collected; the parent piece objects remain for ResetGame
            // to destroy.
            foreach (Transform child in go.transform)
            {
                blocks.Add(child.gameObject);
            }
        }

        // delete them all at random times between 0 and 1 second
        foreach (GameObject block in blocks)
        {
            // Staggered delays dissolve the stack block by block within one second, the same
            // length as the wait below.
            float f = UnityEngine.Random.Range(0f, 1f);
            Destroy(block, f);
        }

        yield return new WaitForSeconds(1);

        // Scoring and the leaderboard refresh run once the blocks are gone. The leaderboard opens
        // with GameEnd, so no pause is applied.
        UnityEngine.Object.FindObjectOfType<ScoreManager>().onGameOver();
        UnityEngine.Object.FindObjectOfType<UIManager>().SetUpLeaderboard(UnityEngine.Object.FindObjectOfType<LeaderboardManager>().GetLeaderboard());
        this.OpenLeaderboard("GameEnd");

        yield return new WaitForSeconds(1);  // wait for 1 more second to change scene.
        this.ResetGame("GameOver");  // resets the game without closing overlay
    }

    private Vector3 GetPositionForNextTetromino(int id)
    {
        return new Vector3(-4.4f, 11.4f);
    }

    public void SetBgmMute(bool mute)
    {
        // Changes muting only; whether the music is playing, paused or stopped is left as is.
        this.bgm.mute = mute;
    }
}
