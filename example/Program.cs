// The start: does the host's part of Unity for the game's scripts. It registers the scenes, loads
// MainMenu, runs its first frame, then frames of 1/60 s driven by one command a line from the file
// named as the argument or from standard input (see README).
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        Host.Start("MainMenu");
        Host.Frame(); // as Unity's player, the first scene's first frame runs before any input
        var input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        for (string line; !Host.Quit && (line = input.ReadLine()) != null;) Do(line);
    }

    /// <summary>Runs one command as a player would give it.</summary>
    public static void Do(string line)
    {
        var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith('#')) return;
        float F(int i) => float.Parse(w[i], System.Globalization.CultureInfo.InvariantCulture);
        T Find<T>() => Host.Objects.Where(g => g.activeInHierarchy && g.name == w[1]).Select(g => g.GetComponent<T>()).FirstOrDefault(c => c != null);
        switch (w[0])
        {
            case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
            case "wait": Host.Run(F(1)); break;
            case "mouse": Host.MoveMouse(F(1), F(2)); break;
            case "down": Host.SetButton(true); break;
            case "up": Host.SetButton(false); break;
            case "key": Host.PressKey(Enum.Parse<KeyCode>(w[1])); break;
            case "click" when Find<Button>() is { } b: b.onClick.Invoke(); break;
            case "slide" when Find<Slider>() is { } s: s.value = F(2); break;
            case "show": Show(); break;
            default: Host.Out.WriteLine("cannot: " + line); break;
        }
    }

    static void Show()
    {
        foreach (var g in Host.Objects.Where(g => g.activeInHierarchy))
        {
            var shows = string.Concat(g.GetComponent<SpriteRenderer>() is { } r ? $" sprite={r.sprite?.name} color={r.color}" : "",
                g.GetComponent<Image>() is { } i ? $" sprite={i.sprite?.name} fill={i.fillAmount:0.##}" : "",
                g.GetComponent<RawImage>() is { } ri ? $" uvRect={ri.uvRect}" : "",
                g.GetComponent<TextMeshProUGUI>() is { } t ? $" text=\"{t.text}\"" : "",
                g.GetComponent<Slider>() is { } s ? $" value={s.value:0.##}" : "");
            Host.Out.WriteLine($"{g.name} at {g.transform.position}{shows}");
        }
    }
}
