// Plays the Unity engine's part: builds the scenes, runs their frames, turns typed lines into
// clicks and key presses, and stands in for the level's play, which loses or wins it.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// The controller of the scene on screen, which Run and Print act on; the loader set in Main
    /// replaces it, so a command that loads a scene switches it partway through Run.
    /// </summary>
    private static MonoBehaviour current;

    public static void Main()
    {
        // Set before the first scene is built, so any LoadScene call made by a controller method
        // replaces current with the newly built scene's controller.
        SceneManager.loader = index => current = BuildScene(index);
        current = BuildScene(0);
        Print();
        string line;
        // Stops at end of input, or once Application.Quit has set quitting during the previous
        // line's commands or frame.
        while (!Application.quitting && (line = Console.ReadLine()) != null)
        {
            Run(line.Trim());
            Print();
        }
    }

    /// <summary>
    /// Index 0 builds the menu; any other index builds the same level scene, and the index only
    /// appears in the root's name.
    /// </summary>
    public static MonoBehaviour BuildScene(int index)
    {
        GameObject root = new GameObject("scene " + index);
        if (index == 0)
        {
            root.AddComponent<AudioSource>();
            MainController menu = root.AddComponent<MainController>();
            menu.mainMenu = Make("main menu", null, true);
            menu.partySelection = Make("party selection", null, false);
            menu.modeSelection = Make("mode selection", null, false);
            menu.levelSelection = Make("level selection", null, false);
            // The rows are children of their selection panels, so they count as shown only while
            // that panel is active.
            menu.modes = Make("modes", menu.modeSelection.transform, true).transform;
            menu.levels = Make("levels", menu.levelSelection.transform, true).transform;
            for (int i = 0; i < 5; i++)
            {
                // Child order is the button number: GetChild(i) in Locked, Buttons and the tests
                // means button i + 1, and each level button's label is its child 0.
                Make("mode " + (i + 1), menu.modes, true).AddComponent<Button>();
                GameObject level = Make("level " + (i + 1), menu.levels, true);
                level.AddComponent<Button>();
                Make("label", level.transform, true).AddComponent<Text>();
            }
            menu.sound = Make("sound", menu.mainMenu.transform, true).AddComponent<Image>();
            menu.music = Make("music", menu.mainMenu.transform, true).AddComponent<Image>();
            // AddComponent has already run Awake with these fields still null, so Start is sent by
            // hand only after every field is filled in.
            menu.SendMessage("Start");
            return menu;
        }
        // The state is static and keeps its value from the previous level, so it is reset before
        // the level's controller is added.
        GUIController.mGameState = GUIController.GameState.RUNNING;
        GUIController gui = root.AddComponent<GUIController>();
        gui.PauseMenu = Make("pause menu", null, false);
        gui.OverMenu = Dialog("game over");
        gui.CompleteMenu = Dialog("level clear");
        // Each message sits at child 0 of its dialog, as Dialog lays it out.
        gui.failText = gui.OverMenu.transform.GetChild(0).GetComponent<Text>();
        gui.winText = gui.CompleteMenu.transform.GetChild(0).GetComponent<Text>();
        return gui;
    }

    private static GameObject Make(string name, Transform parent, bool active)
    {
        GameObject made = new GameObject(name);
        made.transform.SetParent(parent);
        made.SetActive(active);
        return made;
    }

    // Child 0 holds the message, children 1 and 2 the winner's and the loser's face.
    private static GameObject Dialog(string name)
    {
        GameObject dialog = Make(name, null, false);
        Make("message", dialog.transform, true).AddComponent<Text>();
        // Each face Image sits one level below its winner or loser child, which is why Face reads
        // GetChild(child).GetChild(0).
        Make("face", Make("winner", dialog.transform, true).transform, true).AddComponent<Image>();
        Make("face", Make("loser", dialog.transform, true).transform, true).AddComponent<Image>();
        return dialog;
    }

    private static void Run(string line)
    {
        // A line is "Escape", "over" or "clear" in a level, or a method name followed by
        // whole-number arguments. For example, "SelectMode 2" calls SelectMode(2). "SelectMode x"
        // turns x into null and is rejected as unknown, as is a wrong argument count.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // DeclaredOnly limits commands to methods declared on the controller's own class, leaving
        // out those inherited from Component.
        BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly;
        MethodInfo method = words.Length > 0 ? current.GetType().GetMethod(words[0], flags) : null;
        object[] args = words.Skip(1).Select(word => int.TryParse(word, out int n) ? (object)n : null).ToArray();
        if (line == "Escape")
        {
            Input.keyDown = KeyCode.Escape;
        }
        else if (current is GUIController && (line == "over" || line == "clear"))
        {
            // These two lines play the level's own outcome; the Update frame below then reacts to
            // the new state.
            GUIController.mGameState = line == "over" ? GUIController.GameState.OVER : GUIController.GameState.CLEAR;
        }
        else if (method != null && method.GetParameters().Length == args.Length && !args.Contains(null))
        {
            if (Locked(method.Name, args))
            {
                Console.WriteLine("That button is locked.");
            }
            else
            {
                method.Invoke(current, args);
            }
        }
        else
        {
            Console.WriteLine("Unknown line: " + line);
        }
        // A frame runs after every line, even an unknown one; it is the frame in which Escape is
        // seen or an outcome opens its dialog. If the command loaded a scene, this frame runs in
        // the new one. The key is then cleared, so it counts for one frame only.
        current.SendMessage("Update");
        Input.keyDown = KeyCode.None;

        GUIController.GameState state = GUIController.mGameState;
        // Here the host plays the level. NEXT moves to the following level, and RESUME, RESTART
        // and NEXT all go back to RUNNING. For example, Next on level 3 leads Print to show
        // "[level 4] RUNNING".
        if (state == GUIController.GameState.NEXT)
        {
            MainController.mLevel++;
        }
        if (state == GUIController.GameState.RESUME || state == GUIController.GameState.RESTART || state == GUIController.GameState.NEXT)
        {
            GUIController.mGameState = GUIController.GameState.RUNNING;
        }
    }

    // A mode button passes its index, a level button the level across all modes.
    private static bool Locked(string methodName, object[] args)
    {
        MainController menu = current as MainController;
        if (menu == null || (methodName != "SelectMode" && methodName != "SelectLevel"))
        {
            return false;
        }
        Transform row = methodName == "SelectMode" ? menu.modes : menu.levels;
        // The level number becomes a button index by subtracting five per mode. With mMode 1,
        // SelectLevel 7 checks button 2, and SelectLevel 3 gives -2 and is locked. An index
        // outside 0 to 4 or a button that is not interactable refuses the press, as the screen
        // would.
        int button = (int)args[0] - (methodName == "SelectMode" ? 0 : 5 * MainController.mMode);
        return button < 0 || button > 4 || !row.GetChild(button).GetComponent<Button>().interactable;
    }

    private static void Print()
    {
        MainController menu = current as MainController;
        if (menu != null)
        {
            // The menu prints its shown panels, mode buttons by number, level buttons by label
            // with open or locked, the icon sprite names, whether music plays, and the party.
            Console.WriteLine("[menu] shown: " + Shown(menu.mainMenu, menu.partySelection, menu.modeSelection, menu.levelSelection));
            Console.WriteLine("  modes: " + Buttons(menu.modes, false));
            Console.WriteLine("  levels: " + Buttons(menu.levels, true));
            string playing = menu.GetComponent<AudioSource>().isPlaying ? " (playing)" : "";
            Console.WriteLine("  music: " + menu.music.sprite.name + playing + ", sound: " + menu.sound.sprite.name + ", party: " + MainController.mParty);
            return;
        }
        // BuildScene makes only these two controllers, so any scene that is not the menu is a
        // level.
        GUIController gui = (GUIController)current;
        Console.WriteLine("[level " + MainController.mLevel + "] " + GUIController.mGameState + ", shown: " + Shown(gui.PauseMenu, gui.OverMenu, gui.CompleteMenu));
        // Only dialogs that are open print their message and faces.
        foreach (GameObject dialog in new[] { gui.OverMenu, gui.CompleteMenu }.Where(menuOrDialog => menuOrDialog.activeSelf))
        {
            Console.WriteLine("  \"" + dialog.transform.GetChild(0).GetComponent<Text>().text + "\" winner: " + Face(dialog, 1) + ", loser: " + Face(dialog, 2));
        }
    }

    private static string Shown(params GameObject[] panels)
    {
        // activeInHierarchy counts a nested panel only while all its parents are active; with none
        // shown, the result is an empty string.
        return string.Join(", ", panels.Where(panel => panel.activeInHierarchy).Select(panel => panel.name));
    }

    private static string Buttons(Transform row, bool labelled)
    {
        // Reads exactly five children, the count BuildScene gives each row.
        return string.Join(", ", Enumerable.Range(0, 5).Select(i =>
            (labelled ? "'" + row.GetChild(i).GetChild(0).GetComponent<Text>().text + "'" : "" + (i + 1))
            + (row.GetChild(i).GetComponent<Button>().interactable ? " open" : " locked")));
    }

    private static string Face(GameObject dialog, int child)
    {
        Sprite sprite = dialog.transform.GetChild(child).GetChild(0).GetComponent<Image>().sprite;
        // A face has no sprite until the level's controller sets one, so it prints "none".
        return sprite == null ? "none" : sprite.name;
    }
}
