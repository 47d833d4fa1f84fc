/*
 * Tests the level scene's controller, built by Program.BuildScene, by setting the static game
 * state by hand and sending one Update, as the host does. The constructor clears saved values and
 * resets the party and level, since these statics outlive each test. Lines reads a party's message
 * file from Assets/Resources. AssertFace checks that a dialog face's sprite comes from the given
 * character folder with a number in a range of seven.
 */
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelTests
{
    public LevelTests()
    {
        PlayerPrefs.DeleteAll();
        MainController.mParty = MainController.Party.PML;
        MainController.mLevel = 0;
    }

    private static GUIController Level()
    {
        return (GUIController)Program.BuildScene(1);
    }

    private static string[] Lines(string file)
    {
        // Split on '\n' only, so file line i is index i, and the expected messages index straight
        // into it.
        return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", file + ".txt")).Split('\n');
    }

    // The level's own play sets the outcome, and the next frame opens its dialog.
    private static void Outcome(GUIController gui, GUIController.GameState state)
    {
        GUIController.mGameState = state;
        gui.SendMessage("Update");
    }

    private static void AssertFace(GameObject dialog, int child, string folder, int first)
    {
        string name = dialog.transform.GetChild(child).GetChild(0).GetComponent<Image>().sprite.name;
        Assert.StartsWith("characters/" + folder + "/000", name);
        // The number after the last slash must lie from first to first + 6; for example, first 1
        // accepts 1 through 7.
        Assert.InRange(int.Parse(name.Substring(name.LastIndexOf('/') + 1)), first, first + 6);
    }

    [Fact]
    public void PauseOpensAndResumeClosesButNotOverADialog()
    {
        GUIController gui = Level();
        gui.Pause();
        Assert.True(gui.PauseMenu.activeSelf);
        Assert.Equal(GUIController.GameState.PAUSED, GUIController.mGameState);
        gui.Resume();
        Assert.False(gui.PauseMenu.activeSelf);
        Assert.Equal(GUIController.GameState.RESUME, GUIController.mGameState);

        Outcome(gui, GUIController.GameState.OVER);
        gui.Pause();
        Assert.False(gui.PauseMenu.activeSelf);
    }

    [Theory]
    [InlineData(MainController.Party.PML, "pml", 9, 1)]
    [InlineData(MainController.Party.PTI, "pti", 1, 9)]
    public void GameOverShowsThePartysNextMessageAndFaces(MainController.Party party, string file, int winner, int loser)
    {
        MainController.mParty = party;
        GUIController gui = Level();
        for (int i = 0; i < 17; i++)
        {
            Outcome(gui, GUIController.GameState.OVER);
            Assert.True(gui.OverMenu.activeSelf);
            Assert.Equal(Lines(file)[16 + i % 16], gui.failText.text);
            AssertFace(gui.OverMenu, 1, "happy", winner);
            AssertFace(gui.OverMenu, 2, "sad", loser);
            gui.Restart(1);
        }
    }

    [Theory]
    [InlineData(MainController.Party.PML, "pml", 1, 9)]
    [InlineData(MainController.Party.PTI, "pti", 9, 1)]
    public void LevelClearShowsThePartysMessageAndSavesTheProgress(MainController.Party party, string file, int winner, int loser)
    {
        MainController.mParty = party;
        PlayerPrefs.SetInt(MainController.LEVELS, 3);
        GUIController gui = Level();
        void Clear(int level, int line, int levels, int modes)
        {
            MainController.mLevel = level;
            Outcome(gui, GUIController.GameState.CLEAR);
            Assert.True(gui.CompleteMenu.activeSelf);
            Assert.Equal(Lines(file)[line], gui.winText.text);
            AssertFace(gui.CompleteMenu, 1, "happy", winner);
            AssertFace(gui.CompleteMenu, 2, "sad", loser);
            Assert.Equal(levels, PlayerPrefs.GetInt(MainController.LEVELS, 0));
            Assert.Equal(modes, PlayerPrefs.GetInt(MainController.MODE, 0));
            gui.Next();
        }
        // Starting from 3 saved levels, clearing level 3 saves 4 with mode 0, and clearing level 4
        // saves 5 with mode 1. Clearing level 4 again, or level 24, leaves 5 and 1. The message
        // line still advances 0, 1, 2, 3 with each clear, whatever the level.
        Clear(3, 0, 4, 0);
        Clear(4, 1, 5, 1);
        Clear(4, 2, 5, 1);
        Clear(24, 3, 5, 1);
    }

    [Fact]
    public void RestartNextAndMainMenuCloseTheirMenuAndHandBackTheirState()
    {
        GUIController gui = Level();
        gui.Pause();
        // Restart's argument picks the menu to close: 0 pause, 1 game over, 2 level clear. Each
        // leaves RESTART for the host to act on.
        gui.Restart(0);
        Assert.False(gui.PauseMenu.activeSelf);
        Assert.Equal(GUIController.GameState.RESTART, GUIController.mGameState);
        Outcome(gui, GUIController.GameState.OVER);
        gui.Restart(1);
        Assert.False(gui.OverMenu.activeSelf);
        Assert.Equal(GUIController.GameState.RESTART, GUIController.mGameState);
        Outcome(gui, GUIController.GameState.CLEAR);
        gui.Restart(2);
        Assert.False(gui.CompleteMenu.activeSelf);
        Assert.Equal(GUIController.GameState.RESTART, GUIController.mGameState);

        Outcome(gui, GUIController.GameState.CLEAR);
        gui.Next();
        Assert.False(gui.CompleteMenu.activeSelf);
        Assert.Equal(GUIController.GameState.NEXT, GUIController.mGameState);

        Outcome(gui, GUIController.GameState.OVER);
        int loaded = -1;
        // Records the requested index instead of building a scene; the static loader stays
        // replaced after this test.
        SceneManager.loader = index => loaded = index;
        gui.MainMenu();
        Assert.Equal(0, loaded);
        Assert.False(gui.OverMenu.activeSelf);
        Assert.Equal(GUIController.GameState.RESTART, GUIController.mGameState);
    }
}
