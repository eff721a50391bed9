/*
 * Plays the game from a terminal: loads a scene, runs a first frame and prints the screen, then
 * reads standard input one line at a time. A line clicks a named active button, waits some frames
 * with no keys, or holds a KeyCode for one or more frames. Each valid line runs its frames through
 * Engine.RunFrame and prints the screen again. Each screen empties Engine.sounds, so it lists only
 * the sounds since the previous screen.
 */
using System;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Does the engine player's part: loads the scene named on the command line ("Menu" when none is),
/// runs frames, takes typed keys and clicks from standard input, and prints the screen.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        // A name that Scenes.Register did not register makes the dictionary lookup in LoadScene
        // throw KeyNotFoundException.
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "Menu");
        Engine.RunFrame(Scenes.Frame);
        Console.Write(Screen());

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // Stays 1 for a bare key name; a failing TryParse below leaves 0, but such a line
            // always ends in the error branch.
            int frames = 1;
            KeyCode key;
            if (words.Length == 2 && words[0] == "click")
            {
                Button button = FindButton(words[1]);
                if (button == null)
                {
                    Console.WriteLine("no active button " + words[1]);
                    continue;
                }
                button.onClick.Invoke();
                Engine.RunFrame(Scenes.Frame);
            }
            else if (words.Length == 2 && words[0] == "wait" && int.TryParse(words[1], out frames))
            {
                // A count of zero or less runs no frame, though the screen is still printed.
                for (int i = 0; i < frames; i++)
                {
                    Engine.RunFrame(Scenes.Frame);
                }
            }
            else if (words.Length >= 1 && words.Length <= 2 && Enum.TryParse(words[0], out key) && Enum.IsDefined(key)
                && (words.Length == 1 || int.TryParse(words[1], out frames)))
            {
                // Enum.TryParse here is case-sensitive and also takes numbers, which IsDefined
                // limits to the four keys. A key held in the frame before is no new press for
                // Input.GetKeyDown, so a wait line between two lines with the same key releases
                // it.
                for (int i = 0; i < frames; i++)
                {
                    Engine.RunFrame(Scenes.Frame, key);
                }
            }
            else
            {
                Console.WriteLine("no command: " + line);
                continue;
            }
            Console.Write(Screen());
        }
    }

    /// <summary>
    /// Returns the first active object of that name with a Button, in ActiveObjects order; an
    /// inactive one, such as BackToMenu as Scenes builds it, is not found.
    /// </summary>
    static Button FindButton(string name)
    {
        foreach (GameObject gameObject in Engine.ActiveObjects())
        {
            if (gameObject.name == name && gameObject.GetComponent<Button>() != null)
            {
                return gameObject.GetComponent<Button>();
            }
        }
        return null;
    }

    /// <summary>
    /// The scene's name, the board drawn from where each block stands (columns 0 to 9 the field,
    /// 10 to 16 the next piece), the active texts and buttons, and the sounds since last time.
    /// </summary>
    static string Screen()
    {
        bool[,] cells = new bool[17, 20];
        StringBuilder texts = new StringBuilder();
        StringBuilder buttons = new StringBuilder("buttons:");
        foreach (GameObject gameObject in Engine.ActiveObjects())
        {
            Transform parent = gameObject.transform.parent;
            // Only blocks whose parent carries a Piece are drawn.
            if (parent != null && parent.gameObject.GetComponent<Piece>() != null)
            {
                // global:: reaches the Main type, since inside Program the plain name Main means
                // the Main method; cells off the 17 by 20 board are dropped.
                Vector2 cell = global::Main.round(gameObject.transform.position);
                int x = (int)cell.x;
                int y = (int)cell.y;
                if (x >= 0 && x < 17 && y >= 0 && y < 20)
                {
                    cells[x, y] = true;
                }
            }
            Text text = gameObject.GetComponent<Text>();
            if (text != null && text.text != "")
            {
                texts.AppendLine(text.text);
            }
            if (gameObject.GetComponent<Button>() != null)
            {
                buttons.Append(' ').Append(gameObject.name);
            }
        }

        StringBuilder screen = new StringBuilder("== " + Engine.sceneName + " ==\n");
        // Row 19 prints first, so row 0 is at the bottom; the '|' before column 10 parts the field
        // from the next-piece area.
        for (int y = 19; y >= 0; y--)
        {
            for (int x = 0; x < 17; x++)
            {
                screen.Append(x == 10 ? "|" : "").Append(cells[x, y] ? '#' : '.');
            }
            screen.Append('\n');
        }
        screen.Append(texts).Append(buttons).Append('\n');
        screen.Append("sounds: " + string.Join(' ', Engine.sounds) + "\n\n");
        Engine.sounds.Clear();
        return screen.ToString();
    }
}
