/*
 * Loads the scene named by the first argument, or "menu", runs one frame, then reads standard
 * input one line at a time and splits each line into words for Execute. A command with too few
 * words, a number that does not parse or an unknown name is reported, and the next line is read.
 * The loop ends at end of input, or before the next read once Application.quitting has fired.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Exemple : charge une scène puis lit des commandes sur l'entrée standard, une par ligne
/// (wait, move, click, key, select, toggle, screen, dump) jusqu'à la fin de l'entrée ou Application.Quit()
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        bool quit = false;
        // The flag is only checked before each read, so a quit raised inside a command ends the
        // loop once that command returns.
        Application.quitting += () => quit = true;

        Scenes.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "menu");
        // Runs one frame after loading, before the first command is read.
        Engine.Frame(Host.FrameTime);

        string line;
        while (!quit && (line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }

            try
            {
                // Only argument, format and index errors are caught; any other exception leaves
                // Main.
                Execute(words);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                Console.WriteLine($"Commande refusée ({line}) : {e.Message}");
            }
        }
    }

    private static void Execute(string[] words)
    {
        switch (words[0])
        {
            case "wait": Host.Wait(Number(words[1])); break;
            case "move": Host.Move(Number(words[1]), Number(words[2])); break;
            case "click": Host.Click(Number(words[1]), Number(words[2])); break;
            case "key": Host.Key(words[1]); break;
            // The index is parsed as a float and then truncated, so "2.9" selects option 2.
            case "select": Host.Select(words[1], (int)Number(words[2])); break;
            case "toggle": Host.Toggle(words[1]); break;
            case "screen": Screen.SetResolution((int)Number(words[1]), (int)Number(words[2]), false); break;
            case "dump": Console.Write(Host.Dump()); break;
            default: throw new ArgumentException("commande inconnue");
        }
    }

    private static float Number(string word)
    {
        // Invariant culture makes the dot the decimal separator whatever the machine's locale.
        return float.Parse(word, CultureInfo.InvariantCulture);
    }
}
