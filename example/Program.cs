using System;
using System.IO;
using System.Linq;
using UnityEngine;

/// <summary>
/// The game as a player starts it: the engine stand-in plays Unity's part, loads the first screen and
/// runs the frame loop; typed commands are the player's input.
///   click NAME   tap the object named NAME
///   key KEY      press a key (a UnityEngine.KeyCode name)
///   wait SECONDS let the game run
///   show         print what is on screen: active labels and sprites
///   quit         end the game (progress is kept in the prefs file)
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        string prefs = args.Length > 0 ? args[0] : Path.Combine(Environment.CurrentDirectory, "player.prefs");
        Engine.Reset();
        PlayerPrefs.UseFile(prefs);
        Engine.RegisterScene(ChapterSelectionScene.Name, ChapterSelectionScene.Build);
        Application.LoadLevel(ChapterSelectionScene.Name);
        Engine.Run(1f);
        Console.WriteLine("Commands: click NAME, key KEY, wait SECONDS, show, quit");

        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0].ToLowerInvariant())
            {
                case "click":
                    GameObject go = GameObject.Find(arg);
                    if (go == null)
                        Console.WriteLine("Nothing called '" + arg + "' is on screen.");
                    else
                        Engine.Tap(go);
                    break;
                case "key":
                    KeyCode key;
                    if (Enum.TryParse(arg, true, out key))
                        Engine.PressKey(key);
                    else
                        Console.WriteLine("Unknown key '" + arg + "'.");
                    break;
                case "wait":
                    float seconds;
                    Engine.Run(float.TryParse(arg, out seconds) ? seconds : 1f);
                    break;
                case "show":
                    Show();
                    break;
                case "quit":
                    Engine.Quit();
                    return;
                case "":
                    break;
                default:
                    Console.WriteLine("Commands: click NAME, key KEY, wait SECONDS, show, quit");
                    break;
            }
        }
        Engine.Quit();
    }

    static void Show()
    {
        Console.WriteLine("Scene: " + Application.loadedLevelName);
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>().Where(l => l.enabled && l.text != ""))
            Console.WriteLine("  label  " + label.name + ": " + label.text);
        foreach (UISprite sprite in UnityEngine.Object.FindObjectsOfType<UISprite>().Where(s => s.enabled))
            Console.WriteLine("  sprite " + sprite.name + ": " + sprite.spriteName + (sprite.color == Color.grey ? " (grey)" : ""));
        foreach (ChapterBook book in UnityEngine.Object.FindObjectsOfType<ChapterBook>())
            Console.WriteLine("  book   " + book.name + ": " + (book.Unlocked ? "unlocked" : "locked"));
    }
}
