/*
 * Main fixes the culture, builds scene 0 and feeds each input line to Commands.Run, which
 * dispatches on the first word. wait, scroll and press advance the game through Engine.Frame.
 * mouse, hold and release only set the Mouse.current and Keyboard.current controls that scripts
 * read. The pointer and physics commands find objects by name and hand them to EventSystem.Pointer
 * or Physics2D, and show prints the active hierarchy. Bad input is reported per line, so the loop
 * goes on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The start: loads the intro, then reads one command a line from standard input until its end or
/// until the game quits.
/// </summary>
public static class Program
{
    public static void Main()
    {
        // Makes formatted output such as {Time.time:F2} and the vectors' ToString use a dot as
        // decimal separator on any machine, in this thread and in new ones.
        CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        Scenes.Start(0);
        Console.WriteLine("Intro loaded. Commands: wait SECONDS, mouse X Y, scroll Y, hold/release/press KEY, " +
            "enter/exit NAME, down/up NAME [right], touch/part A B, trigger A B, show");
        string line;
        // QuitRequested is tested before each read, so a quit during a command stops the loop
        // without consuming another line.
        while (!Application.QuitRequested && (line = Console.ReadLine()) != null)
            Commands.Run(line);
        if (Application.QuitRequested) Console.WriteLine("The game quit.");
    }
}

public static class Commands
{
    public static void Run(string line)
    {
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) return;
        try
        {
            switch (words[0])
            {
                case "wait":
                    // The 1e-4 margin absorbs float rounding: wait 0.5 at time 1 stops once a
                    // frame leaves time at 1.4999 or more. A zero or negative wait runs no frame,
                    // and a quit ends it early.
                    var end = Time.time + Number(words[1]);
                    while (Time.time < end - 1e-4f && !Application.QuitRequested) Engine.Frame();
                    break;
                case "mouse": Mouse.current.position.value = new Vector2(Number(words[1]), Number(words[2])); break;
                case "scroll":
                    // The wheel turns for one frame.
                    Mouse.current.scroll.value = new Vector2(0, Number(words[1]));
                    Engine.Frame();
                    // Reset after the frame so that later frames don't read the same wheel
                    // movement again.
                    Mouse.current.scroll.value = Vector2.zero;
                    break;
                case "hold": Key(words[1]).Hold(); break;
                case "release": Key(words[1]).Release(); break;
                case "press":
                    // The key is down for exactly one frame and is released before the next
                    // command reads input.
                    Key(words[1]).Hold();
                    Engine.Frame();
                    Key(words[1]).Release();
                    break;
                case "enter" or "exit" or "down" or "up":
                    // Find runs first, so an unknown name throws before the mouse button is
                    // touched.
                    var target = Find(words[1]);
                    var right = words.Length > 2 && words[2] == "right";
                    // Only the left button is mirrored on Mouse.current, and it changes even when
                    // the target then proves not hittable.
                    if (!right && words[0] == "down") Mouse.current.leftButton.Hold();
                    if (!right && words[0] == "up") Mouse.current.leftButton.Release();
                    if (!EventSystem.Pointer(words[0], target, right ? PointerEventData.InputButton.Right : PointerEventData.InputButton.Left))
                        Console.WriteLine($"{words[1]} cannot be hit: no enabled collider");
                    break;
                case "touch" or "part":
                    if (!Physics2D.Contact(Find(words[1]), Find(words[2]), words[0] == "touch"))
                        Console.WriteLine("both need an enabled collider");
                    break;
                case "trigger":
                    if (!Physics2D.Trigger(Find(words[1]), Find(words[2])))
                        Console.WriteLine("both need an enabled collider");
                    break;
                case "show": Show(); break;
                default: Console.WriteLine($"unknown command: {words[0]}"); break;
            }
        }
        catch (Exception e) when (e is KeyNotFoundException or IndexOutOfRangeException or FormatException)
        {
            // Messages from Key and Find print as they are, while a missing word or a bad number
            // prints the whole line. The same three exception types thrown from inside
            // Engine.Frame during wait, scroll or press are caught here too.
            Console.WriteLine(e is KeyNotFoundException ? e.Message : $"cannot read: {line}");
        }
    }

    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    static ButtonControl Key(string name)
    {
        var keyboard = Keyboard.current;
        return name switch
        {
            "q" => keyboard.qKey,
            "e" => keyboard.eKey,
            "s" => keyboard.sKey,
            "leftCtrl" => keyboard.leftCtrlKey,
            _ => throw new KeyNotFoundException($"unknown key: {name} (q, e, s, leftCtrl)")
        };
    }

    /// <summary>
    /// The first match in Engine.Objects order wins. Inactive objects are skipped, so EndButton
    /// can't be named until it is activated.
    /// </summary>
    static GameObject Find(string name) =>
        Engine.Objects.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? throw new KeyNotFoundException($"no active object named {name}");

    // Time and frame, then one line an active object, children indented under their parent.
    static void Show()
    {
        Console.WriteLine($"time {Time.time:F2} frame {Time.frameCount}");
        foreach (var root in Engine.Objects.Where(g => g.transform.parent == null)) Show(root, "");
    }

    static void Show(GameObject go, string indent)
    {
        if (!go.activeInHierarchy) return;
        var states = go._components.Select(State).Where(s => s != null);
        Console.WriteLine($"{indent}{go.name} {go.transform.position} {string.Join(" | ", states)}");
        foreach (var child in go.transform._children) Show(child.gameObject, indent + "  ");
    }

    /// <summary>
    /// Arms are tried in order. VideoPlayer and CinemachineCamera derive from MonoBehaviour and go
    /// to Describe, while a Camera, only a Behaviour, gives null and is left off the line.
    /// </summary>
    static string State(Component c) => c switch
    {
        SpriteRenderer s => $"sprite {s.color}",
        Image i => $"image {i.color}",
        Rigidbody2D r => $"velocity {r.linearVelocity} angular {r.angularVelocity:F1} rotation {r.rotation:F1} gravity {r.gravityScale}",
        Collider2D col => col.enabled ? "collider" : "collider disabled",
        AudioSource a => $"audio {a.clip?.name ?? "none"} volume {a.volume:F2} {(a.isPlaying ? "playing" : "stopped")}",
        Animator an => $"animator {an.Clip?.name ?? "none"}",
        ParticleSystem p => p.isPlaying ? "particles playing" : null,
        CanvasGroup g => $"alpha {g.alpha:F2} interactable {g.interactable}",
        MonoBehaviour b => Describe(b),
        _ => null
    };

    // A behaviour's public bool, number and enum fields and properties.
    static string Describe(MonoBehaviour b)
    {
        // DeclaredOnly leaves out members inherited from base classes, and non-public members
        // never show.
        const BindingFlags flags = BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly;
        var type = b.GetType();
        // Values of other types, such as strings or vectors, are dropped. A VideoPlayer prints
        // just its type name, because its one public field, clip, is a VideoClip.
        var values = type.GetFields(flags).Select(f => (f.Name, f.FieldType, Value: f.GetValue(b)))
            .Concat(type.GetProperties(flags).Select(p => (p.Name, p.PropertyType, Value: p.GetValue(b))))
            .Where(v => v.Item2 == typeof(bool) || v.Item2 == typeof(float) || v.Item2 == typeof(int) || v.Item2.IsEnum)
            .Select(v => $" {v.Name}={v.Value}");
        return (b.enabled ? "" : "disabled ") + type.Name + string.Concat(values);
    }
}
