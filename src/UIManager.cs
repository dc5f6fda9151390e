using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Audio;

public class UIManager : MonoBehaviour
{
    // this script also contains the buttons on the buttonpanel
    // this script is responsible to open up the ending panel

    [SerializeField]
    private GameObject escapePanel = null;
    [SerializeField]
    private GameObject finishedPanel = null;
    [SerializeField]
    private List<Text> playerScores = null;
    [SerializeField]
    private AudioMixer mixer = null;

    private PlayerManager playerManager;
    private ScoreManager scoreManager;
    private FireEvents fEvents;
    private float mixerLevel;
    /// <summary>
    /// Lets Escape toggle between pausing and resuming.
    /// </summary>
    private bool escapePanelIsActive;

    // Start is called before the first frame update
    void Start()
    {
        playerManager = FindObjectOfType<PlayerManager>();
        scoreManager = FindObjectOfType<ScoreManager>();
        fEvents = FindObjectOfType<FireEvents>();

        // Score lines stay hidden until Finished shows one per player.
        foreach (var item in playerScores)
        {
            item.gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Escape does nothing under the finish panel, which has muted and frozen the game itself.
        if (Input.GetKeyDown(KeyCode.Escape) && !finishedPanel.activeSelf)
        {
            if (escapePanelIsActive == false)
            {
                escapePanelIsActive = true;
                escapePanel.SetActive(true);
                // Update still runs at time scale 0, so Escape keeps working while paused.
                Time.timeScale = 0f;
                // The current level is saved before muting so that resuming can restore it; -80 dB
                // is the mixer's silence floor.
                mixer.GetFloat("volume", out mixerLevel);
                mixer.SetFloat("volume", -80f);
            }
            else if (escapePanelIsActive == true)
            {
                escapePanelIsActive = false;
                escapePanel.SetActive(false);
                Time.timeScale = 1f;
                mixer.SetFloat("volume", mixerLevel);
            }
        }
    }

    /// <summary>Called when the finish event is fired at a checkpoint.  Handles the finish panel and stuff.</summary> 
    // this attached to the finish event - when the player drives over the finish 
    public void Finished()
    {
        var scores = scoreManager.GetScores();

        Time.timeScale = 0f;

        // Needs as many score texts and score entries as there are players.
        for (int i = 0; i < playerManager.GetPlayerCount(); i++)
        {
            playerScores[i].gameObject.SetActive(true); 
            // Players are numbered from 1 for display.
            playerScores[i].text = "Player " + (i+1) + ": " + scores[i];
        }

        mixer.SetFloat("volume", -80f);

        finishedPanel.SetActive(true);
    }

    /// <summary>UI Button event for restart.</summary>
    public void Restart()
    {
        mixer.SetFloat("volume", mixerLevel);
        // Time scale is restored before the start event fires, so the new run isn't frozen.
        Time.timeScale = 1f;

        foreach (var item in playerScores)
        {
            item.gameObject.SetActive(false);
        }

        finishedPanel.SetActive(false);
        fEvents.FireStartEvent();
    }

    /// <summary>UI Button event for continuing the game</summary>
    public void Continue()
    {
        mixer.SetFloat("volume", mixerLevel);
        escapePanel.SetActive(false);
        escapePanelIsActive = false;
        Time.timeScale = 1f;
    }

    /// <summary>UI Button event for loading the menu again</summary>
    public void LoadMenu()
    {
        mixer.SetFloat("volume", mixerLevel);
        Destroy(GameObject.Find("Helper"));
        // Time scale persists across scene loads, so it is reset here before the menu loads.
        Time.timeScale = 1f;
        escapePanel.SetActive(false);
        escapePanelIsActive = false;
        SceneManager.LoadScene("Menu");
    }
}
