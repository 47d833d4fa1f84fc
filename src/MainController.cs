/*
 * Runs a menu scene with four panels (main menu, party, mode and level selection), switched by
 * activating one GameObject at a time. Unlock progress, the chosen party and the music and sound
 * settings persist in PlayerPrefs. The party, mode and level picked here sit in static fields, so
 * they outlive the scene load in SelectLevel. Awake loads sprites and the audio clip before Start
 * reads the preferences, caches the five mode and level buttons and applies the current unlock
 * state. Escape backs out of any sub-panel, or quits from the main menu.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MainController : MonoBehaviour {

    /// <summary>
    /// Defaults to PML; Start overwrites it only when a saved party of 0 or 1 exists.
    /// </summary>
    public static Party mParty = Party.PML;
    public GameObject mainMenu;
    public GameObject partySelection;
    public GameObject modeSelection;
    public GameObject levelSelection;
    public enum Party { PTI, PML}

    public Transform modes;
    public Transform levels;
    public static int mMode = 0;
    public static int mLevel = 0;
    public static string MODE = "MODE";
    public static string LEVELS = "LEVELS";
    public static string MUSIC = "MUSIC";
    public static string SOUND = "SOUND";

    /// <summary>
    /// The stored value -1 (the default) means no party has been chosen yet; 0 maps to PML and 1 to
    /// PTI.
    /// </summary>
    private string PARTY = "PARTY";

    /// <summary>
    /// Sized 5 to match the loop in Start, which expects modes and levels to have at least five
    /// children each.
    /// </summary>
    private Button[] allModes = new Button[5];
    private Button[] allLevels = new Button[5];
    private Text[] allLevelsText = new Text[5];
    private Sprite[] sounds = new Sprite[2];
    private Sprite[] musics = new Sprite[2];
    public Image sound;
    public Image music;
    AudioClip musicClip;
    AudioSource mMusic;

    void Awake(){
        sounds[0] = Resources.Load<Sprite>("gui/soundoff");
        sounds[1] = Resources.Load<Sprite>("gui/soundon");
        musics[0] = Resources.Load<Sprite>("gui/musicoff");
        musics[1] = Resources.Load<Sprite>("gui/musicon");
        musicClip = Resources.Load<AudioClip>("Music/main");
        mMusic = transform.GetComponent<AudioSource>();
    }

    // Use this for initialization
    void Start () {
        // GetChild throws if either container has fewer than five children.
        for (int i = 0; i < 5; i++)
        {
            allModes[i] = modes.GetChild(i).GetComponent<Button>();
            allLevels[i] = levels.GetChild(i).GetComponent<Button>();
            allLevelsText[i] = levels.GetChild(i).GetChild(0).GetComponent<Text>();
        }

        if(PlayerPrefs.GetInt(SOUND,1) == 1)
        {
            sound.sprite = sounds[1];
        }
        else
        {
            sound.sprite = sounds[0];
        }

        if (PlayerPrefs.GetInt(MUSIC, 1) == 1)
        {
            music.sprite = musics[1];
        }
        else
        {
            music.sprite = musics[0];
        }

        if(PlayerPrefs.GetInt(PARTY,-1) == 0)
        {
            mParty = Party.PML;
        }else if(PlayerPrefs.GetInt(PARTY, -1) == 1)
        {
            mParty = Party.PTI;
        }

        ActivateModes();
        ActivateLevels();
        PlayMusic();
    }

    public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (partySelection.activeInHierarchy)
            {
                partySelection.SetActive(false);
                mainMenu.SetActive(true);
            }
            else if (modeSelection.activeInHierarchy)
            {
                modeSelection.SetActive(false);
                mainMenu.SetActive(true);
            }
            else if (levelSelection.activeInHierarchy)
            {
                levelSelection.SetActive(false);
                mainMenu.SetActive(true);
            }
            else
            {
                Application.Quit();
            }
        }
    }

    public void ActivateModes()
    {
        // MODE holds the highest unlocked mode index; it defaults to 0, so only the first mode
        // starts enabled.
        int unlockedMode = PlayerPrefs.GetInt(MODE, 0);
        for (int i = 0; i < allModes.Length; i++)
        {
            if (i <= unlockedMode)
            {
                allModes[i].interactable = true;
            }
            else
            {
                allModes[i].interactable = false;
            }
        }
    }

    public void ActivateLevels()
    {
        int unlockedLevel = PlayerPrefs.GetInt(LEVELS, 0);
        // LEVELS counts levels across all modes at five per mode, so this turns it into an index
        // within the selected mode. For example, LEVELS = 7 with mMode = 1 gives 2, enabling
        // levels 1–3; with mMode = 0 it gives 7, enabling all five; with mMode = 2 it gives -3,
        // disabling all.
        int level = unlockedLevel - (5 * mMode);
        Debug.Log("" + level);
        for (int i = 0; i < allLevels.Length; i++)
        {
            if (i <= level)
            {
                allLevelsText[i].text = "" + (i+1);
                allLevels[i].interactable = true;
            }
            else
            {
                allLevelsText[i].text = "";
                allLevels[i].interactable = false;
            }
        }
    }

    public void Play()
    {
        AdsManager.ShowInterstitial();
        mainMenu.SetActive(false);
        // The party panel appears only until SelectParty has saved a choice; after that, Play goes
        // straight to mode selection.
        if (PlayerPrefs.GetInt(PARTY,-1) == -1)
        {
            partySelection.SetActive(true);
        }
        else
        {
            modeSelection.SetActive(true);
        }
    }

    public void Rate()
    {
        Application.OpenURL("https://play.google.com/store/apps/details?id=" + Application.bundleIdentifier);
    }

    public void SelectParty(int party)
    {
        PlayerPrefs.SetInt(PARTY, party);
        // Any value other than 0 selects PTI.
        if(party == 0)
        {
            mParty = Party.PML;
        }
        else
        {
            mParty = Party.PTI;
        }
        partySelection.SetActive(false);
        modeSelection.SetActive(true);
    }

    public void SelectMode(int mode)
    {
        mMode = mode;
        // Must run after mMode is set, because ActivateLevels reads mMode to offset the unlock
        // count.
        ActivateLevels();
        modeSelection.SetActive(false);
        levelSelection.SetActive(true);
    }

    public void SelectLevel(int level)
    {
        mLevel = level;
        // Loads the scene at build index 1; mParty, mMode and mLevel are static, so that scene can
        // read the selections made here.
        SceneManager.LoadScene(1);
    }

    public void ToggleMusic()
    {
        // Treated as on when no preference is saved. The preference is written as 0 before
        // StopMusic is called, because StopMusic only stops when it reads 0.
        if(PlayerPrefs.GetInt(MUSIC,1) == 1)
        {
            music.sprite = musics[0];
            PlayerPrefs.SetInt(MUSIC, 0);
            StopMusic();
        }
        else
        {
            music.sprite = musics[1];
            PlayerPrefs.SetInt(MUSIC, 1);
            PlayMusic();
        }
    }

    /// <summary>
    /// Only flips the stored flag and the icon; nothing in this class plays sound effects.
    /// </summary>
    public void ToggleSound()
    {
        if (PlayerPrefs.GetInt(SOUND, 1) == 1)
        {
            sound.sprite = sounds[0];
            PlayerPrefs.SetInt(SOUND, 0);
        }
        else
        {
            sound.sprite = sounds[1];
            PlayerPrefs.SetInt(SOUND, 1);
        }
    }

    /// <summary>
    /// Reassigns the clip and restarts it from the beginning on each call.
    /// </summary>
    public void PlayMusic()
    {
        if(PlayerPrefs.GetInt(MUSIC,1) == 1)
        {
            mMusic.clip = musicClip;
            mMusic.Play();
        }
    }

    public void StopMusic()
    {
        // Reads the stored preference, so it does nothing unless MUSIC is already 0.
        if (PlayerPrefs.GetInt(MUSIC, 1) == 0 && mMusic.isPlaying){
            mMusic.Stop();
        }
    }
}
