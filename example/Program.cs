using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The start: plays the engine's part on the stand-ins of stubs/. It loads MainMenu, then reads
/// standard input a line at a time, each line one frame of held inputs ("ActionP1",
/// "HorizontalP2=1 VerticalP2=-1"), with "xN" to hold it N frames; "menu LABEL" runs an editor
/// context menu entry and "show" prints the scene. Scene loads and audio changes are printed.
/// </summary>
public static class Host
{
    public static TextWriter Out = Console.Out;

    public static void Main()
    {
        Engine.RealTime = true;
        Start();
        for (string line; (line = Console.ReadLine()) != null;)
        {
            Run(line);
        }
    }

    /// <summary>
    /// Tears down whatever ran before and plays MainMenu's first frame.
    /// </summary>
    public static void Start()
    {
        Engine.Reset();
        Scenes.Register();
        Engine.SceneLoaded = name => Out.WriteLine("scene " + name);
        SceneManager.LoadScene("MainMenu");
        Frame(new Dictionary<string, float>());
    }

    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.FirstOrDefault() == "show")
        {
            Engine.Roots.ToList().ForEach(root => Show(root, ""));
            return;
        }
        if (words.FirstOrDefault() == "menu")
        {
            string label = string.Join(" ", words.Skip(1));
            Out.WriteLine($"menu {label}: {Engine.RunContextMenu(label)} run");
            PrintAudio();
            return;
        }
        var held = new Dictionary<string, float>();
        int frames = 1;
        foreach (var word in words)
        {
            var parts = word.Split('=');
            if (word[0] == 'x' && int.TryParse(word.Substring(1), out int count))
            {
                frames = count;
            }
            else
            {
                held[parts[0]] = parts.Length > 1 ? float.Parse(parts[1], CultureInfo.InvariantCulture) : 1;
            }
        }
        for (int i = 0; i < frames; i++)
        {
            Frame(held);
        }
    }

    private static void Frame(Dictionary<string, float> held)
    {
        Engine.Hold(held);
        Engine.Frame();
        PrintAudio();
    }

    private static void PrintAudio()
    {
        RuntimeManager.Log.ForEach(change => Out.WriteLine("audio " + change));
        RuntimeManager.Log.Clear();
    }

    /// <summary>
    /// The screen's stand-in: each active object with what it shows.
    /// </summary>
    private static void Show(GameObject target, string indent)
    {
        if (!target.activeSelf)
        {
            return;
        }
        var line = $"{indent}{target.name} {target.transform.position}";
        var scale = target.transform.localScale;
        if (scale.x != 1 || scale.y != 1 || scale.z != 1)
        {
            line += " scale " + scale;
        }
        if (target.GetComponent<Text>() is Text text)
        {
            line += $" Text \"{text.text}\" {text.color}{(text.enabled ? "" : " disabled")}";
        }
        if (target.GetComponent<Image>() is Image image)
        {
            line += " Image" + (image.enabled ? "" : " disabled");
        }
        if (target.GetComponent<Animator>() is Animator animator)
        {
            line += " Animator " + string.Join(" ", animator.Parameters.Select(p => $"{p.Key}={p.Value}"));
        }
        if (target.GetComponent<ParticleSystem>() is ParticleSystem particles)
        {
            line += " Particles" + (particles.isPlaying ? " playing" : " stopped");
        }
        if (target.GetComponent<LineRenderer>() is LineRenderer ray)
        {
            var positions = new Vector3[8];
            int count = ray.GetPositions(positions);
            line += string.Format(CultureInfo.InvariantCulture, " Line width {0} {1}", ray.widthMultiplier, string.Join(" ", positions.Take(count)));
        }
        Out.WriteLine(line);
        foreach (Transform child in target.transform)
        {
            Show(child.gameObject, indent + "  ");
        }
    }
}
