// The start: builds the Game scene on the engine stand-in, runs it and reads typed commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public const string Help = "Commands: show, tap NAME [N], wait SECONDS, back, share, rate, quit";

    public static void Main(string[] args)
    {
        string data = Path.Combine(AppContext.BaseDirectory, "data");
        string[] screen = { "1080", "1920" };
        // Options come in pairs, so a trailing option with no value is ignored; --screen 720x1280
        // splits into 720 and 1280, and a malformed size makes int.Parse throw.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--data") data = args[i + 1];
            if (args[i] == "--screen") screen = args[i + 1].Split('x');
        }
        Start(data, int.Parse(screen[0]), int.Parse(screen[1]));
        Console.WriteLine("Game scene started. " + Help);
        string line;
        // Stops on a quit request from the engine, at end of input, or on the line quit; every
        // other line goes to Run.
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            Console.Write(Run(line));
        }
    }

    /// <summary>Loads the Game scene on fresh engine state, with the saved data in dataPath.</summary>
    public static GameObject Start(string dataPath, int width = 1080, int height = 1920)
    {
        // The engine state is reset first so Build registers into an empty state; one frame runs
        // after building, before the scene is returned.
        Engine.Reset(dataPath);
        Screen.SetResolution(width, height, true);
        GameObject scene = GameScene.Build();
        Engine.Frame();
        return scene;
    }

    public static string Run(string line)
    {
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        switch (words.FirstOrDefault())
        {
            case "show":
                var tree = new StringBuilder();
                foreach (GameObject root in Engine.Roots) Show(root.transform, 0, tree);
                return tree.ToString();
            // A final number is read as the occurrence only when a name comes before it: tap Next
            // 2 picks the second Next, tap 25 looks for 25 itself, and a label ending in a number,
            // such as Key 100, needs tap Key 100 1.
            case "tap" when words.Length > 1:
                bool numbered = int.TryParse(words[^1], out int n) && words.Length > 2;
                string name = string.Join(" ", words.Skip(1).Take(words.Length - (numbered ? 2 : 1)));
                GameObject target = Find(name, numbered ? n : 1);
                return (target == null ? "no active object " + name : Engine.Tap(target)) + "\n";
            case "wait" when words.Length > 1:
                // Invariant culture, so 0.5 parses the same in every locale.
                Engine.Run(float.Parse(words[1], CultureInfo.InvariantCulture));
                return "";
            case "back":
                Engine.PressKey(KeyCode.Escape);
                return "";
            case "share":
                SocialUtils.Instance.ShareApp();
                return "";
            case "rate":
                SocialUtils.Instance.RateApp();
                return "";
            default:
                return Help + "\n";
        }
    }

    /// <summary>The Nth active object, in the scene's order, whose name or text is name.</summary>
    public static GameObject Find(string name, int n = 1)
    {
        // Walks each root depth first, parents before children; an n past the matches, or an n of
        // zero or less, gives null.
        return Engine.Roots.SelectMany(root => root.GetComponentsInChildren<Transform>()).Select(t => t.gameObject)
            .Where(o => o.activeInHierarchy && (o.name == name || o.GetComponent<Text>()?.text == name)).ElementAtOrDefault(n - 1);
    }

    static void Show(Transform transform, int depth, StringBuilder tree)
    {
        // An inactive object hides its whole subtree because the recursion stops there; multiline
        // text is joined with slashes so each object stays on one line.
        if (!transform.gameObject.activeSelf) return;
        var text = transform.GetComponent<Text>();
        var button = transform.GetComponent<Button>();
        tree.Append(' ', depth * 2).Append(transform.name);
        if (text != null) tree.Append(" \"").Append(text.text.Replace("\n", " / ")).Append('"');
        if (button != null && !button.interactable) tree.Append(" [not interactable]");
        tree.AppendLine();
        for (int i = 0; i < transform.childCount; i++) Show(transform.GetChild(i), depth + 1, tree);
    }
}
