using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine's state is static: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from the example's scene, loaded afresh, with nothing saved.</summary>
public abstract class SceneTest
{
    protected readonly StringWriter log = new StringWriter();

    protected SceneTest()
    {
        Console.SetOut(log);
        PlayerPrefs.DeleteAll();
        Scene.Load();
        Host.Run(0.3f);
    }

    protected static MainUI UI => MainUI.m_ui;
    protected static Game G => Game.game;
    protected static string Gauge => UI.text.text;

    /// <summary>Taps each card in turn, with time for its flight and any flip to end.</summary>
    protected static void Tap(params string[] cards)
    {
        foreach (string card in cards)
        {
            Scene.Tap(card);
            Host.Run(0.6f);
        }
    }

    protected static void Press(string path)
    {
        Scene.Press(path);
        Host.Run(0.3f);
    }

    protected static GameObject Find(string path) => GameObject.Find(path);
    protected static bool Open(int panel) => UI.Panel[panel].activeSelf;
    protected static bool FaceDown(string card) => G.lockdict.Values.Any(l => l.Contains(Scene.Card(card)));
    protected static int Stars => new[] { 1, 2, 3 }.Single(s => UI.slider.transform.Find("Sliding Area/Handle/" + s).gameObject.activeSelf);
    protected static string Text(GameObject panel, string path) => panel.transform.Find(path).GetComponent<Text>().text;
}
