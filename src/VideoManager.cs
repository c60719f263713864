/*
 * Plays an intro video on this object, then removes the player and activates the UI canvas, all
 * sprite renderers and the game's manager objects. HandleVideo waits for playback to start and to
 * near its end before it switches over.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Video;

public class VideoManager : MonoBehaviour
{
    VideoPlayer videoPlayer;
    public Canvas UICanvas;

    // Start is called before the first frame update
    void Start()
    {
        this.videoPlayer = this.GetComponent<VideoPlayer>();
        StartCoroutine(HandleVideo());
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public IEnumerator HandleVideo()
    {
        // Waiting for isPlaying first keeps the end check from running before playback has begun.
        yield return new WaitUntil(() => this.videoPlayer.isPlaying);
        // Stops from two frames before the end on, since playback may skip frames or never
        // report the final frame index.
        yield return new WaitUntil(() => this.videoPlayer.frame >= (long) (this.videoPlayer.frameCount - 2));

        // Destroying the player's whole GameObject removes the video from the scene.
        Destroy(this.videoPlayer.gameObject);
        this.UICanvas.gameObject.SetActive(true);
        // Resources.FindObjectsOfTypeAll also returns inactive objects, which the scene find calls
        // skip, so it can reach objects that are currently switched off.
        SpriteRenderer[] sprites = Resources.FindObjectsOfTypeAll<SpriteRenderer>();
        foreach (SpriteRenderer sprite in sprites)
        {
            sprite.gameObject.SetActive(true);
        }

        // re-activate everything else as well
        WearHFPlugin.WearHF[] whfs = Resources.FindObjectsOfTypeAll<WearHFPlugin.WearHF>();
        foreach (WearHFPlugin.WearHF whf in whfs)
        {
            whf.gameObject.SetActive(true);
        }

        UIManager[] ums = Resources.FindObjectsOfTypeAll<UIManager>();
        foreach (UIManager um in ums)
        {
            um.gameObject.SetActive(true);
        }

        SettingsManager[] sms = Resources.FindObjectsOfTypeAll<SettingsManager>();
        foreach (SettingsManager sm in sms)
        {
            sm.gameObject.SetActive(true);
        }

        ScoreManager[] scms = Resources.FindObjectsOfTypeAll<ScoreManager>();
        foreach (ScoreManager scm in scms)
        {
            scm.gameObject.SetActive(true);
        }

        LeaderboardManager[] lms = Resources.FindObjectsOfTypeAll<LeaderboardManager>();
        foreach (LeaderboardManager lm in lms)
        {
            lm.gameObject.SetActive(true);
        }

        // Activating these lets their Start methods run. TetrominoManager's Start finds the other
        // managers with lookups that skip inactive objects, so those objects must be active by
        // then.
        TetrominoManager[] tms = Resources.FindObjectsOfTypeAll<TetrominoManager>();
        foreach (TetrominoManager tm in tms)
        {
            tm.gameObject.SetActive(true);
        }

    }
}
