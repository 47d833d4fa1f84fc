/*
 * Tests the main menu controller built as scene 0 by Program.BuildScene: panels, button rows,
 * saved settings and the music source. The constructor clears saved values and resets the static
 * party, mode, key and quit flag, because these outlive each test. The assembly attribute runs
 * every test one at a time, so the statics shared by both test classes do not mix. Open reads
 * whether each of a row's five buttons is interactable.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class MenuTests
{
    public MenuTests()
    {
        PlayerPrefs.DeleteAll();
        MainController.mParty = MainController.Party.PML;
        MainController.mMode = 0;
        Input.keyDown = KeyCode.None;
        Application.quitting = false;
    }

    private static MainController Menu()
    {
        return (MainController)Program.BuildScene(0);
    }

    private static bool[] Open(Transform row)
    {
        return Enumerable.Range(0, 5).Select(i => row.GetChild(i).GetComponent<Button>().interactable).ToArray();
    }

    [Fact]
    public void StartShowsTheSavedSettingsPartyAndProgress()
    {
        // Sound saved as 0 gives the off icon, and music left unsaved counts as on and plays.
        // Party 1 is PTI. Mode 1 opens the first two modes. Levels 2 opens the first three levels,
        // whose third button is labelled "3".
        PlayerPrefs.SetInt(MainController.SOUND, 0);
        PlayerPrefs.SetInt("PARTY", 1);
        PlayerPrefs.SetInt(MainController.MODE, 1);
        PlayerPrefs.SetInt(MainController.LEVELS, 2);
        MainController menu = Menu();
        Assert.Equal("gui/soundoff", menu.sound.sprite.name);
        Assert.Equal("gui/musicon", menu.music.sprite.name);
        Assert.Equal(MainController.Party.PTI, MainController.mParty);
        Assert.Equal(new[] { true, true, false, false, false }, Open(menu.modes));
        Assert.Equal(new[] { true, true, true, false, false }, Open(menu.levels));
        Assert.Equal("3", menu.levels.GetChild(2).GetChild(0).GetComponent<Text>().text);
        AudioSource source = menu.GetComponent<AudioSource>();
        Assert.True(source.isPlaying);
        Assert.Equal("Music/main", source.clip.name);
    }

    [Fact]
    public void PlayAsksForThePartyOnlyUntilOneIsSaved()
    {
        // With no party saved, Play opens party selection, and choosing one goes on to modes. A
        // second menu then skips straight to modes because the choice was saved.
        MainController menu = Menu();
        menu.Play();
        Assert.False(menu.mainMenu.activeSelf);
        Assert.True(menu.partySelection.activeSelf);
        menu.SelectParty(1);
        Assert.Equal(MainController.Party.PTI, MainController.mParty);
        Assert.False(menu.partySelection.activeSelf);
        Assert.True(menu.modeSelection.activeSelf);

        menu = Menu();
        menu.Play();
        Assert.False(menu.partySelection.activeSelf);
        Assert.True(menu.modeSelection.activeSelf);
    }

    [Fact]
    public void SelectModeOffsetsTheLevelsAndSelectLevelLoadsTheLevel()
    {
        // With levels saved up to 7, mode 2 covers levels 10 to 14, so every button is locked.
        // Mode 1 covers 5 to 9, so only its first three buttons are open. SelectLevel then records
        // level 7 and loads scene 1.
        PlayerPrefs.SetInt(MainController.MODE, 2);
        PlayerPrefs.SetInt(MainController.LEVELS, 7);
        MainController menu = Menu();
        menu.SelectMode(2);
        Assert.Equal(new bool[5], Open(menu.levels));
        menu.SelectMode(1);
        Assert.False(menu.modeSelection.activeSelf);
        Assert.True(menu.levelSelection.activeSelf);
        Assert.Equal(new[] { true, true, true, false, false }, Open(menu.levels));

        int loaded = -1;
        SceneManager.loader = index => loaded = index;
        menu.SelectLevel(7);
        Assert.Equal(7, MainController.mLevel);
        Assert.Equal(1, loaded);
    }

    [Fact]
    public void TogglesSaveTheSettingSwitchTheIconAndTheMusic()
    {
        MainController menu = Menu();
        // Each toggle saves 0 or 1, swaps its icon, and for music stops or restarts the source.
        AudioSource source = menu.GetComponent<AudioSource>();
        menu.ToggleMusic();
        Assert.Equal(0, PlayerPrefs.GetInt(MainController.MUSIC, 1));
        Assert.Equal("gui/musicoff", menu.music.sprite.name);
        Assert.False(source.isPlaying);
        menu.ToggleMusic();
        Assert.Equal("gui/musicon", menu.music.sprite.name);
        Assert.True(source.isPlaying);

        menu.ToggleSound();
        Assert.Equal(0, PlayerPrefs.GetInt(MainController.SOUND, 1));
        Assert.Equal("gui/soundoff", menu.sound.sprite.name);
        menu.ToggleSound();
        Assert.Equal("gui/soundon", menu.sound.sprite.name);
    }

    [Fact]
    public void BackClosesTheOpenSubMenuAndQuitsFromTheMainMenu()
    {
        MainController menu = Menu();
        // Escape stays down for every Update here. Each Back checks that one frame closes the open
        // sub-menu and shows the main menu; a further Escape from the main menu quits.
        Input.keyDown = KeyCode.Escape;
        void Back(GameObject panel)
        {
            Assert.True(panel.activeSelf);
            menu.Update();
            Assert.False(panel.activeSelf);
            Assert.True(menu.mainMenu.activeSelf);
        }
        menu.Play();
        Back(menu.partySelection);
        menu.Play();
        menu.SelectParty(0);
        Back(menu.modeSelection);
        menu.Play();
        menu.SelectMode(0);
        Back(menu.levelSelection);
        Assert.False(Application.quitting);
        menu.Update();
        Assert.True(Application.quitting);
    }

    [Fact]
    public void RateOpensTheStorePageOfThisApp()
    {
        // Application.OpenURL writes the address to the console here, so the output is captured
        // and Console.Out restored before the assertion.
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        Menu().Rate();
        Console.SetOut(console);
        Assert.Contains("details?id=" + Application.bundleIdentifier, output.ToString());
    }
}
