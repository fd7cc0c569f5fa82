// The start: runs the game in real time and reads the player's commands, one a line:
//   click OBJECT [METHOD [ARG]]   presses the button on OBJECT, or calls METHOD as its button would
//   tap [X Y]                     touches the screen for one frame
//   input OBJECT TEXT             fills the input field on OBJECT
//   wait SECONDS                  lets that much time pass
//   pause | resume                the app goes to the background and comes back
//   show                          prints the screen
//   quit                          (also at the end of input)
// Options: --prefs FILE (the save file, prefs.json by default), --robot (adds the story robot).
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        string prefs = "prefs.json";
        bool robot = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--prefs" && i + 1 < args.Length) prefs = args[++i];
            else if (args[i] == "--robot") robot = true;
            else { Console.Error.WriteLine("usage: Host [--prefs FILE] [--robot]"); return 2; }
        }

        Engine.afterFrame = Game.PrintChanges;
        Game.Start(prefs, robot);

        BlockingCollection<string> commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.CompleteAdding();
        }) { IsBackground = true }.Start();

        double frame = 1.0 / Application.targetFrameRate;
        while (!Engine.quitRequested)
        {
            if (commands.TryTake(out string command))
            {
                try { Run(command.Trim()); }
                catch (Exception e) { Console.WriteLine("[host] " + e.Message); }
            }
            else if (commands.IsCompleted) break;
            else Engine.Run(frame);
        }
        PlayerPrefs.Save();
        return 0;
    }

    static void Run(string command)
    {
        if (command == string.Empty || command.StartsWith("#")) return;
        string[] words = command.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        switch (words[0])
        {
            case "click":
                GameObject target = Need(words[1]);
                if (words.Length == 2)
                {
                    Button button = target.GetComponent<Button>();
                    if (button == null) throw new Exception(words[1] + " is not a button; name the method");
                    button.onClick.Invoke();
                }
                else
                {
                    string[] call = words[2].Split(' ', 2);
                    target.SendMessage(call[0], call.Length > 1 ? call[1] : null);
                }
                break;
            case "tap":
                Input.Tap(words.Length == 3 ? new Vector2(float.Parse(words[1]), float.Parse(words[2])) : new Vector2(Screen.width / 2f, Screen.height / 2f));
                Engine.Run(1.0 / Application.targetFrameRate);
                break;
            case "input":
                Need(words[1]).GetComponent<InputField>().text = words.Length > 2 ? words[2] : string.Empty;
                break;
            case "wait":
                Engine.Run(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "pause":
                Engine.ApplicationPause(true);
                break;
            case "resume":
                Engine.ApplicationPause(false);
                break;
            case "show":
                Console.WriteLine(Game.Show());
                break;
            case "quit":
                Engine.quitRequested = true;
                break;
            default:
                throw new Exception("unknown command: " + words[0]);
        }
    }

    static GameObject Need(string name)
    {
        GameObject go = Game.Find(name);
        if (go == null) throw new Exception("nothing named " + name + " is on show");
        return go;
    }
}
