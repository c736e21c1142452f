// Test helper: starts the game through the example host in a fresh data folder and keeps what it prints.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Play : IDisposable
{
    static readonly TextWriter console = Console.Out;
    readonly StringWriter output = new StringWriter();
    public readonly string Dir;

    public Play(string dir = null)
    {
        Dir = dir ?? Directory.CreateTempSubdirectory("game").FullName;
        Console.SetOut(output);
        Host.Start(Dir);
    }

    /// <summary>Writes a save file as the game writes it, before the start.</summary>
    public static string SaveFile(string json)
    {
        var dir = Directory.CreateTempSubdirectory("game").FullName;
        File.WriteAllText(Path.Combine(dir, "SaveData.json"), Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(json)) + "\n");
        return dir;
    }

    /// <summary>Everything printed so far; Take also forgets it, so the next call sees only what is new.</summary>
    public string Out => output.ToString();
    public string Take() { var s = Out; output.GetStringBuilder().Clear(); return s; }

    public void Do(params string[] lines) { foreach (var l in lines) Host.Command(l); }
    public void Frames(int n) => Host.Run(n);

    public void Stage(int n)
    {
        SceneManager.LoadScene("Stage" + n);
        Host.Run(2);
    }

    public GameObject Obj(string name) => Host.Find(name);
    public T Get<T>(string name) => Host.Find(name).GetComponent<T>();
    public Vector3 Pos(string name) => Host.Find(name).transform.position;
    public string Scene => SceneManager.GetActiveScene().name;

    /// <summary>A script's private field, read as the inspector would show it.</summary>
    public static T Field<T>(object target, string name)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                return (T)f.GetValue(target);
        throw new ArgumentException(name);
    }

    public static void Set(object target, string name, object value)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
            { f.SetValue(target, value); return; }
        throw new ArgumentException(name);
    }

    public static int Count(string text, string part) => Regex.Matches(text, Regex.Escape(part)).Count;

    public void Dispose()
    {
        Console.SetOut(console);
        Engine.Reset();
    }
}
