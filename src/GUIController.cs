/*
 * Runs the in-game pause, game-over and level-complete dialogs from one static game state. Awake
 * reads two line-split text assets and sixteen happy and sixteen sad sprites. Update checks the
 * state each frame and opens the matching dialog on OVER or CLEAR. Opening a dialog sets PAUSED.
 * The button handlers hide dialogs, show an interstitial ad and leave RESTART, NEXT or RESUME in
 * the state. Clearing the furthest level reached raises the saved unlock counts in PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GUIController : MonoBehaviour {
    public enum GameState {RUNNING, PAUSED, OVER, CLEAR, RESTART, NEXT, RESUME, FINISHED};
    /// <summary>
    /// Static, so every instance shares it and it keeps its value across scene loads.
    /// </summary>
    public static GameState mGameState = GameState.RUNNING;

    public GameObject PauseMenu;
    public GameObject OverMenu;
    public GameObject CompleteMenu;

    /// <summary>
    /// Index i holds the sprite numbered i + 1.
    /// </summary>
    private Sprite[] sad     = new Sprite[16];
    private Sprite[] happy   = new Sprite[16];
    public Text failText;
    public Text winText;

    private Image winner;
    private Image loser;

    private string[] pti;
    private string[] pml;

    private int failCounter;
    private int winCounter;

    private void Awake()
    {
        Load("Assets/Resources/pti.txt");
        Load("Assets/Resources/pml.txt");

        for (int i = 0; i < 16; i++)
        {
            // Both sets are named with a "000" prefix, so they come out as four-digit names only
            // up to number 9.
            happy[i] = Resources.Load<Sprite>("characters/happy/000" + (i + 1));
            sad[i]   = Resources.Load<Sprite>("characters/sad/000" + (i + 1));
        }
    }

    void Load(string path)
    {
        pml = Resources.Load<TextAsset>("pml").text.Split('\n');

        pti = Resources.Load<TextAsset>("pti").text.Split('\n');
    }

    void Update()
    {
        if (mGameState == GameState.OVER)
            ActivateDialogue(1);
        if (mGameState == GameState.CLEAR)
            ActivateDialogue(2);    
    }

    public void ActivateDialogue(int type)
    {
        // Setting PAUSED first stops Update from reopening the dialog on the next frame, and makes
        // Pause ignore presses while a dialog is open.
        mGameState = GameState.PAUSED;
        
        if (type == 0)
            PauseMenu.SetActive(true);

        if (type == 1)
        {
            winner = OverMenu.transform.GetChild(1).GetChild(0).GetComponent<Image>();
            loser = OverMenu.transform.GetChild(2).GetChild(0).GetComponent<Image>();

            if (MainController.mParty == MainController.Party.PML)
            {
                // Fail messages start at line 16 of each text file, after the win messages;
                // failCounter grows by one per game over and is never reset here, so the messages
                // repeat after 16.
                failText.text = pml[failCounter % 16 + 16];
                // Integer Random.Range excludes its maximum, so one side draws from sprites 0 to 6
                // and the other from 8 to 14. The party decides which face gets which half.
                loser.sprite = sad[UnityEngine.Random.Range(0, 7)];
                winner.sprite = happy[UnityEngine.Random.Range(8, 15)];
            }
            else if (MainController.mParty == MainController.Party.PTI)
            {
                // For example, failCounter 17 gives 17 % 16 + 16 = 17, the second fail message.
                failText.text = pti[failCounter % 16 + 16];
                winner.sprite = happy[UnityEngine.Random.Range(0, 7)];
                loser.sprite = sad[UnityEngine.Random.Range(8, 15)];
            }
                failCounter++;
            OverMenu.SetActive(true);
        }
    
        if (type == 2)
        {
            winner = CompleteMenu.transform.GetChild(1).GetChild(0).GetComponent<Image>();
            loser = CompleteMenu.transform.GetChild(2).GetChild(0).GetComponent<Image>();

            if (MainController.mParty == MainController.Party.PML)
            {
                // Win messages are lines 0 to 15, one per level completed, using winCounter.
                winText.text = pml[0 + winCounter % 16];
                winner.sprite = happy[UnityEngine.Random.Range(0, 7)];
                loser.sprite = sad[UnityEngine.Random.Range(8, 15)];
            }
            else if (MainController.mParty == MainController.Party.PTI)
            {
                winText.text = pti[0 + winCounter % 16];
                loser.sprite = sad[UnityEngine.Random.Range(0, 7)];
                winner.sprite = happy[UnityEngine.Random.Range(8, 15)];
            }
            winCounter++;
            // Progress is saved only when the furthest level reached is cleared below level 24, so
            // replays and the last level add no unlock.
            if (MainController.mLevel < 24 && MainController.mLevel == PlayerPrefs.GetInt(MainController.LEVELS, 0))
            {
                // For example, clearing level 3 with a saved LEVELS of 3 stores 4.
                PlayerPrefs.SetInt(MainController.LEVELS, PlayerPrefs.GetInt(MainController.LEVELS, 0) + 1);
                int lvl = MainController.mLevel + 1;
                // This is the level just unlocked, so MODE grows when levels 4, 9, 14 and 19 are
                // cleared.
                if (lvl == 5 || lvl == 10 || lvl == 15 || lvl == 20)
                    PlayerPrefs.SetInt(MainController.MODE, PlayerPrefs.GetInt(MainController.MODE, 0) + 1);
            }
            CompleteMenu.SetActive(true);
        }
    }

    public void Restart(int type)
    {
        AdsManager.ShowInterstitial();
        // RESTART replaces PAUSED, so this dialog cannot come back through Pause until the state
        // is RUNNING again.
        mGameState = GameState.RESTART;
        if (type == 0)
            PauseMenu.SetActive(false);
        else if (type == 1)
            OverMenu.SetActive(false);
        else if (type == 2)
            CompleteMenu.SetActive(false);
    }

    public void Next()
    {
        AdsManager.ShowInterstitial();
        CompleteMenu.SetActive(false);
        mGameState = GameState.NEXT;
    }

    public void MainMenu()
    {
        AdsManager.ShowInterstitial();
        mGameState = GameState.RESTART;
        // A non-async LoadScene finishes at the end of the frame, so the SetActive calls below
        // still run on this scene's objects.
        SceneManager.LoadScene(0);
        CompleteMenu.SetActive(false);
        OverMenu.SetActive(false);
        PauseMenu.SetActive(false);
    }

    public void Resume()
    {
        PauseMenu.SetActive(false);
        // The state becomes RESUME rather than RUNNING, and Pause does nothing until it is RUNNING
        // again.
        mGameState = GameState.RESUME;
    }

    public void Pause()
    {
        if (mGameState == GameState.RUNNING)
            ActivateDialogue(0);
    }
}
