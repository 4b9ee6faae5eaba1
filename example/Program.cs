// The game's start: does the host's part in place of Unity. It loads the scene, runs the frames,
// takes the player's typed commands (one a line, until end of input) and prints the screen.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>The frames run after each command but wait: short enough for fast taps.</summary>
    private const float Step = 0.3f;

    public static void Main()
    {
        Console.WriteLine("commands: tap NAME | drag NAME staging|delete | press PATH | send METHOD [TEXT] | wait SECONDS");
        Scene.Load();
        // One Step of frames runs before the first print, so the first screen shows the scene
        // after that time.
        Host.Run(Step);
        Print();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // A line splits into at most three parts, and the third keeps its spaces: "send
            // sendProp 1 2" gives method sendProp and text "1 2". Repeated spaces between the
            // first words are dropped.
            string[] word = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (word.Length == 0) continue;
            try
            {
                // Every command but wait is followed by Step seconds of frames. wait replaces Step
                // with its own number.
                float seconds = Step;
                switch (word[0])
                {
                    case "tap": Scene.Tap(word[1]); break;
                    case "drag": Scene.Drag(word[1], word[2]); break;
                    case "press": Scene.Press(word[1]); break;
                    case "send": Scene.Send(word[1], word.Length > 2 ? word[2] : null); break;
                    // The invariant culture makes "0.5" parse the same whatever the machine's
                    // locale.
                    case "wait": seconds = float.Parse(word[1], CultureInfo.InvariantCulture); break;
                    default: throw new ArgumentException("unknown command " + word[0]);
                }
                Host.Run(seconds);
            }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException)
            {
                // A missing word ("tap" alone) gives IndexOutOfRangeException, a bad number gives
                // FormatException, and an unknown command, card, target or path gives
                // ArgumentException. The message is printed, no frames run, and the screen is
                // still printed. Any other exception ends the program.
                Console.WriteLine(e.Message);
            }
            Print();
        }
    }

    private static void Print()
    {
        MainUI ui = MainUI.m_ui;
        Game game = Game.game;
        Transform handle = ui.slider.transform.Find("Sliding Area/Handle");
        // The handle shows one of its children 1, 2 or 3. First takes the lowest active one and
        // throws if none is active.
        string stars = new[] { "1", "2", "3" }.First(s => handle.Find(s).gameObject.activeSelf);
        Console.WriteLine($"Level {ui.textLevel.text} | gauge {ui.text.text}, {stars} star(s) | character {ui.character.GetComponent<Image>().sprite?.name} {ui.character.GetComponent<Animator>().state}"
            + $" | min {PowerUp(ui, 0)} max {PowerUp(ui, 1)} del {PowerUp(ui, 2)} | keys b{game.bykey[0]} y{game.bykey[1]}"
            + $" | red packet button {(GameObject.Find("GameUI/Panel_Main/hongbao") ? "shown" : "hidden")}");
        Console.WriteLine("open: " + string.Join(", ", ui.Panel.Where(p => p.activeSelf).Select(Describe)));
        // A card held in any lockdict list is marked (down), and that check wins over (staged),
        // which needs a Staging component.
        Console.WriteLine("cards: " + string.Join(" ", game.gamedict.Values.SelectMany(c => c).Where(c => c.activeSelf)
            .Select(c => c.name + (game.lockdict.Values.Any(l => l.Contains(c)) ? "(down)" : c.GetComponent<Staging>() ? "(staged)" : ""))));
    }

    /// <summary>The count, and [+] while the add button shows.</summary>
    private static string PowerUp(MainUI ui, int i)
    {
        // i follows Print: 0 is min, 1 max, 2 del.
        return ui.daoju[i].transform.Find("Text_MaxNum").GetComponent<Text>().text + (ui.daoju[i].transform.Find("Btn_minadd").gameObject.activeSelf ? "[+]" : "");
    }

    /// <summary>A panel or hand by name, with what shows on it: level text, stars, image, animation.</summary>
    private static string Describe(GameObject panel)
    {
        Transform t = panel.transform;
        // Direct children named like "3star" are listed, but the bare "star" is not. Every Text
        // value gets the prefix "level ", and a missing sprite gives null, which is dropped below.
        var shown = t.GetComponentsInChildren<Text>(false).Select(x => "level " + x.text)
            .Concat(t.Cast<Transform>().Where(x => x.gameObject.activeSelf && x.name.EndsWith("star") && x.name != "star").Select(x => x.name))
            .Concat(t.GetComponentsInChildren<Animator>(false).Select(x => x.state))
            .Concat(t.GetComponentsInChildren<Image>(false).Select(x => x.sprite?.name));
        // This names the active card at exactly the hand's world position, or adds nothing when
        // none matches.
        if (panel.name == "hand") shown = shown.Append("on " + Game.game.gamedict.Values.SelectMany(c => c).FirstOrDefault(c => c.activeSelf && c.transform.position.Equals(t.position))?.name);
        string what = string.Join(" ", shown.Where(s => s != null));
        // A panel with nothing shown prints its bare name.
        return what.Length > 0 ? $"{panel.name}({what})" : panel.name;
    }
}
