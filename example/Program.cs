// The start: does the engine's part. Builds the scene named on the command line ("Lobby" by
// default), runs about 50 frames a second in real time and takes a line of standard input at a
// time: a button's name clicks it, "click X Y" clicks the mouse there, "look" prints the screen,
// "quit" ends, and any other line is keys, each held in turn for 0.3 s.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Threading;
using finished2;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

Scenes.Register();
var scene = args.FirstOrDefault() ?? "Lobby";
Engine.Load(scene);
Console.WriteLine("scene " + scene);

var lines = new ConcurrentQueue<string>();
new Thread(() =>
{
    string line;
    while ((line = Console.ReadLine()) != null)
        lines.Enqueue(line.Trim());
}) { IsBackground = true }.Start();

var keys = new Queue<string>();
var clock = Stopwatch.StartNew();
double last = 0, heldSince = 0;
while (true)
{
    double now = clock.Elapsed.TotalSeconds;
    if (Input.heldKeys.Count > 0 && now - heldSince >= 0.3)
        Input.heldKeys.Clear();
    if (Input.heldKeys.Count == 0 && keys.Count > 0)
    {
        Input.heldKeys.Add(keys.Dequeue());
        heldSince = now;
    }
    else if (Input.heldKeys.Count == 0 && lines.TryDequeue(out var line))
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var button = Screen.Buttons().FirstOrDefault(b => b.name == line);
        if (line == "quit")
            return;
        else if (line == "look")
            Console.Write(Screen.Look());
        else if (words.Length == 3 && words[0] == "click")
        {
            Input.mousePosition = new Vector3(float.Parse(words[1], CultureInfo.InvariantCulture), float.Parse(words[2], CultureInfo.InvariantCulture), 0);
            Input.mouseButtonPressed = true;
        }
        else if (button != null)
            Screen.Click(button);
        else
            foreach (var key in line.Where(c => c != ' '))
                keys.Enqueue(key.ToString());
    }
    Engine.Frame((float)(now - last));
    last = now;
    Input.mouseButtonPressed = false;
    if (Engine.scene != scene)
        Console.WriteLine("scene " + (scene = Engine.scene));
    Thread.Sleep(Math.Max(0, 20 - (int)((clock.Elapsed.TotalSeconds - now) * 1000)));
}

/// <summary>What a player sees, as plain text.</summary>
public static class Screen
{
    public static IEnumerable<Button> Buttons() => Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Button>()).Where(b => b != null);

    public static void Click(Button button)
    {
        try
        {
            button.onClick();
        }
        catch (Exception e)
        {
            Console.WriteLine($"{e.GetType().Name}: {e.Message}");
        }
    }

    /// <summary>
    /// The scene's name; each active label's text; each active button's name and label; the map's
    /// tiles, a line for each x, with "." for a hidden tile; and the tile each character stands on.
    /// </summary>
    public static string Look()
    {
        var screen = new StringBuilder("scene " + Engine.scene + "\n");
        foreach (var obj in Engine.Objects.Where(o => o.activeInHierarchy))
        {
            var text = obj.GetComponent<Text>()?.text ?? obj.GetComponent<TextMeshProUGUI>()?.text;
            var button = obj.GetComponent<Button>();
            if (button != null)
                screen.AppendLine($"[{obj.name}] {obj.transform.GetChild(0).GetComponent<Text>().text}");
            else if (text != null && obj.transform.parent?.GetComponent<Button>() == null)
                screen.AppendLine(text);
        }
        var map = MapManager.Instance == null ? null : MapManager.Instance.map;
        for (int x = 0; map != null && x < 20; x++)
            screen.AppendLine($"x={x,2}: " + string.Join(" ", Enumerable.Range(0, 20).Select(y => map.TryGetValue(new Vector2Int(x, y), out var tile) ? Shown(tile) : " ")));
        foreach (var character in Engine.Objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<CharacterInfo>()).Where(c => c != null && c.standingOnTile != null))
            screen.AppendLine($"{character.name} on tile ({character.standingOnTile.gridLocation.x}, {character.standingOnTile.gridLocation.y})");
        return screen.ToString();
    }

    static string Shown(OverlayTile tile)
    {
        var renderer = tile.GetComponent<SpriteRenderer>();
        return (renderer.color.a == 0 ? "." : renderer.sprite.name).PadLeft(2);
    }
}
