using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;

/// <summary>
/// Does Unity's part for the game's scripts: points the engine stand-in at the resources and the data folder,
/// creates the start object, runs frames and shows what the open windows hold.
/// Usage: dotnet run --project host -- [StartObject=GameSetup] [frames=600] [--data DIR] [--server]
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string start = "GameSetup";
        int frames = 600;
        string data = Path.Combine(Environment.CurrentDirectory, "data");
        bool server = false;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--data") data = args[++i];
            else if (args[i] == "--server") server = true;
            else if (int.TryParse(args[i], out int n)) frames = n;
            else start = args[i];
        }
        Directory.CreateDirectory(data);
        Player.ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        Player.DataPath = data;
        Player.Reset();
        if (server)
        {
            Environment.SetEnvironmentVariable("GIFT_SERVER_URL", GameServerStandIn.Server.Start(0, Path.Combine(data, "server.json")));
        }

        Type type = typeof(GameSetup).Assembly.GetTypes().FirstOrDefault(t => t.Name == start || t.FullName == start);
        if (type == null)
        {
            Console.Error.WriteLine("No start object named " + start);
            return 2;
        }
        new GameObject(start).AddComponent(type);
        string last = null;
        for (int f = 1; f <= frames; f++)
        {
            // Frames keep the pace of a 60 fps device, so the server's answers arrive as they would.
            System.Threading.Thread.Sleep(16);
            Player.Frame();
            string shown = Describe(false);
            if (shown != last)
            {
                Console.WriteLine("[frame " + f + "] " + shown);
                last = shown;
            }
        }
        Console.WriteLine("Open windows: " + string.Join(", ", OpenWindows()));
        Console.WriteLine(Describe(true));
        if (server)
        {
            GameServerStandIn.Server.Stop();
        }
        return 0;
    }

    private static HashSet<string> s_ViewNames;

    /// <summary>The open objects that are views: those with a view prefab (the folder is read once).</summary>
    private static string[] OpenWindows()
    {
        if (s_ViewNames == null)
            s_ViewNames = new HashSet<string>(Directory.GetFiles(Path.Combine(Player.ResourcesPath, "Prefabs", "Views"), "*.prefab.json")
                .Select(file => Path.GetFileNameWithoutExtension(Path.GetFileNameWithoutExtension(file))));
        return Player.OpenObjectNames().Where(s_ViewNames.Contains).ToArray();
    }

    /// <summary>The screen as text: each open window with its bars (and, when asked, its texts).</summary>
    private static string Describe(bool texts)
    {
        var parts = OpenWindows().Select(name =>
        {
            GameObject go = GameObject.Find(name);
            string s = name;
            if (go == null) return s;
            foreach (Slider slider in go.GetComponentsInChildren<Slider>())
                s += " [" + slider.name + " " + Math.Round(slider.value * 100 / 10) * 10 + "%]";
            if (texts)
                foreach (Text text in go.GetComponentsInChildren<Text>())
                    if (!string.IsNullOrEmpty(text.text))
                        s += " \"" + text.text + "\"";
            return s;
        });
        return string.Join(" | ", parts);
    }
}
