// The example host: does the engine's part (scenes, frames, typed input) for the game's scripts.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Static driver for the engine: Start builds the first scene, and Command turns one typed line
/// into held inputs, direct UI calls or a Look report, with every step advancing the game only
/// through Run.
/// </summary>
public static class Host
{
    /// <summary>Starts the game as the engine would: data folder, start-up methods, scenes, the title.</summary>
    public static void Start(string dataPath)
    {
        // Reset comes first so that a second Start begins with no objects, no registered scenes,
        // zero time and released input. Register must come before LoadScene because a scene's
        // builder is looked up by name when the load happens.
        Engine.Reset();
        Application.dataPath = dataPath;
        Scenes.Register();
        // Static start-up methods marked BeforeSceneLoad in the game's assembly run here, after
        // dataPath is set and before any scene object exists.
        Engine.RunBeforeSceneLoad(typeof(SaveManager).Assembly);
        SceneManager.LoadScene("Mellazo_TitleScene");
        // LoadScene only records the name. The first frame builds the title at its end and wakes
        // its scripts, and the second frame gives them Start, so two frames are the fewest that
        // leave a running title.
        Run(2);
    }

    public static void Run(int frames)
    {
        // Each Engine.Frame advances time by 0.02 s times timeScale. The loop stops early once
        // Application.Quit has been called, so frames is an upper bound.
        for (int i = 0; i < frames && !Application.quitRequested; i++) Engine.Frame();
    }

    /// <summary>Holds the inputs for a number of frames, then lets go of them.</summary>
    public static void Hold(IEnumerable<string> inputs, int frames)
    {
        // Copied to a list because the inputs are walked twice, and the callers pass lazy
        // Skip/Take sequences.
        var list = inputs.ToList();
        foreach (var input in list) Set(input, true);
        Run(frames);
        // The inputs are released only after the frames, so every frame sees them held. A key-down
        // reads true only in the first frame, because each frame ends by remembering what was
        // held.
        foreach (var input in list) Set(input, false);
    }

    static void Set(string input, bool down)
    {
        // An input is read as an axis "Name=value" (held at the value, released to 0), as "MouseN"
        // for mouse button N, as a KeyCode name, or else as a named button. For example,
        // "Horizontal=-1" holds that axis at -1, "Mouse0" holds button 0 and "Space" holds the
        // key.
        var axis = input.Split('=');
        if (axis.Length == 2) Input.SetAxis(axis[0], down ? float.Parse(axis[1], CultureInfo.InvariantCulture) : 0);
        else if (input.StartsWith("Mouse") && int.TryParse(input.Substring(5), out int button)) Input.SetMouseButton(button, down);
        else if (Enum.TryParse(input, out KeyCode key)) Input.SetKey(key, down);
        else Input.SetButton(input, down);
    }

    /// <summary>
    /// Only objects active in the hierarchy count; with several of the same name, the earliest
    /// created wins.
    /// </summary>
    public static GameObject Find(string name) => Engine.Live().FirstOrDefault(g => g.activeInHierarchy && g.name == name);

    /// <summary>Runs one typed line; an unknown command or name says so.</summary>
    public static void Command(string line)
    {
        // Splits on spaces but keeps double-quoted text as one word without its quotes, so a
        // quoted name containing spaces reaches Find whole.
        var words = Regex.Matches(line, "\"[^\"]*\"|\\S+").Select(m => m.Value.Trim('"')).ToList();
        // Empty lines and lines starting with # do nothing, so a command script can carry notes.
        if (words.Count == 0 || words[0].StartsWith("#")) return;
        // A trailing integer is the count, otherwise 1: "wait 50" runs 50 frames and "wait" runs
        // one.
        int n = words.Count > 1 && int.TryParse(words[^1], out int v) ? v : 1;
        switch (words[0])
        {
            // hold takes the words between the command and the count: "hold D Space 30" holds D
            // and Space for 30 frames.
            case "hold": Hold(words.Skip(1).Take(words.Count - 2), n); break;
            // press holds for one frame, then runs one more with the inputs released, so a
            // following press of the same input is seen as new.
            case "press": Hold(words.Skip(1), 1); Run(1); break;
            case "wait": Run(n); break;
            case "click":
                var button = Find(words[1])?.GetComponent<Button>();
                if (button == null) { Console.WriteLine("no button " + words[1]); return; }
                // The listeners are called directly, with no input or selection involved, and one
                // frame then lets their effects run.
                button.onClick.Invoke();
                Run(1);
                break;
            case "slider":
                var slider = Find(words[1])?.GetComponent<Slider>();
                if (slider == null) { Console.WriteLine("no slider " + words[1]); return; }
                // The value is parsed with the invariant culture, so the decimal separator is "."
                // whatever the machine's locale.
                slider.value = float.Parse(words[2], CultureInfo.InvariantCulture);
                Run(1);
                break;
            case "look": Console.Write(Look()); break;
            default: Console.WriteLine("unknown command " + words[0]); break;
        }
    }

    /// <summary>The screen in words.</summary>
    public static string Look()
    {
        var inv = CultureInfo.InvariantCulture;
        var s = new System.Text.StringBuilder();
        // The first line gives the scene name, the game time, and "paused" when timeScale is 0.
        s.AppendLine(string.Format(inv, "scene {0}, time {1:0.00} s{2}", SceneManager.GetActiveScene().name, Time.time, Time.timeScale == 0 ? ", paused" : ""));
        s.AppendLine(string.Format(inv, "window {0}x{1} {2}, cursor {3}", Screen.width, Screen.height, Screen.fullScreen ? "full screen" : "windowed", Cursor.visible ? "shown" : "hidden"));
        // Then comes one line per active object, in creation order, listing only the parts it has.
        foreach (var go in Engine.Live().Where(g => g.activeInHierarchy))
        {
            var parts = new List<string>();
            var t = go.transform;
            // UI objects (RectTransform) leave out the world position.
            if (!(t is RectTransform)) parts.Add("at " + t.position);
            if (t.localScale != Vector3.one) parts.Add("scale " + t.localScale);
            if (go.GetComponent<Text>() is Text text) parts.Add(string.Format(inv, "text \"{0}\" alpha {1:0.00}", text.text, text.color.a));
            if (go.GetComponent<Image>() is Image image)
                parts.Add(string.Format(inv, "image {0} color {1}", image.sprite?.name ?? "-", image.color) +
                          (image.material != null ? string.Format(inv, " cover {0:0.00}", image.material.GetFloat("_Alpha")) : ""));
            if (go.GetComponent<Slider>() is Slider slider) parts.Add(string.Format(inv, "slider {0:0.00}", slider.value));
            if (go.GetComponent<SpriteRenderer>() is SpriteRenderer sr)
                parts.Add((sr.enabled ? "shows " : "hidden ") + (sr.sprite?.name ?? "-") + (sr.flipX ? " facing right" : "") +
                          (sr.sharedMaterial?.mainTexture != null ? " offset " + sr.material.mainTextureOffset : ""));
            if (go.GetComponent<EventSystem>() is EventSystem es) parts.Add("selected " + (es.currentSelectedGameObject?.name ?? "-"));
            // An Animator is reported only on an object without a SpriteRenderer, or on a canvas,
            // so the player's and enemy's animators give no fade value.
            if (go.GetComponent<Animator>() is Animator anim && (go.GetComponent<SpriteRenderer>() is null || go.GetComponent<Canvas>() != null))
                parts.Add(string.Format(inv, "fade {0:0.00}", anim.GetCurrentAnimatorStateInfo(0).normalizedTime));
            // Only looping, playing sources count as BGM.
            foreach (var a in go.GetComponents<AudioSource>().Where(a => a.loop && a.isPlaying))
                parts.Add(string.Format(inv, "BGM {0} {1:0.00}", a.clip.name, a.volume));
            s.AppendLine("  " + go.name + (parts.Count > 0 ? ": " + string.Join(", ", parts) : ""));
        }
        return s.ToString();
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        // The first argument, made absolute, is the data folder; without one, the working
        // directory is used.
        Host.Start(args.Length > 0 ? Path.GetFullPath(args[0]) : Directory.GetCurrentDirectory());
        // Commands are read until input ends or the game asks to quit.
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) Host.Command(line);
    }
}
