using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

// The engine is static state: one test at a time, each from a freshly loaded scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Drives the game through the start's own scenes and commands, and reads what it printed.
/// </summary>
public abstract class Session
{
    readonly StringWriter _log = new();
    protected Session() => Console.SetOut(_log);
    protected string Log => _log.ToString();
    protected int Count(string text) => Regex.Matches(Log, Regex.Escape(text)).Count;

    protected static void Run(params string[] commands)
    {
        foreach (var command in commands) Commands.Run(command);
    }

    protected static GameObject Find(string name) => Engine.Objects.FirstOrDefault(g => g.name == name);
    protected static GameObject Stone(int number) => Find($"Stone{number}(Clone)");
    protected static T Get<T>(string name) => Find(name).GetComponent<T>();
    protected static void SpawnTwo() => Run("hold leftCtrl", "press s", "press s", "release leftCtrl");
}
