// The host's part: registers the scenes, opens the first one, runs frames and passes on the player's typed commands.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static int Main(string[] args)
    {
        Scenes.RegisterAll();
        Host.MoveMouse(new Vector3(UnityEngine.Screen.width / 2f, UnityEngine.Screen.height / 2f, 0f));
        string first = args.Length > 0 ? args[0] : global::MetaGame.SceneName;
        if (!Scenes.Levels.Any(l => l.name == first) && first != global::MetaGame.SceneName)
        {
            Console.WriteLine("No scene " + first + "; the levels are " + string.Join(", ", Scenes.Levels.Select(l => l.name)));
            return 1;
        }
        Host.OpenScene(first);
        Host.Frame();
        string line;
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                Console.WriteLine("Error: " + e.Message);
            }
        }
        if (Host.QuitRequested)
            Console.WriteLine("The game has quit.");
        return 0;
    }

    /// <summary>
    /// Splits at the first space only, so the argument keeps its inner spaces. The wait and look
    /// commands return without running a frame, and so does an unknown command, which prints the
    /// command list. Every other command runs one frame after acting. For example, "type
    /// Registration/EnrollmentForm/FirstName Ann Lee" gives the argument
    /// "Registration/EnrollmentForm/FirstName Ann Lee".
    /// </summary>
    static void Run(string line)
    {
        var words = line.Split(' ', 2);
        string arg = words.Length > 1 ? words[1].Trim() : "";
        switch (words[0])
        {
            // The seconds are parsed with the invariant culture, so "0.5" reads the same whatever
            // the machine's locale is.
            case "wait": Host.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); return;
            case "look": Look(); return;
            // The key name is matched ignoring case, so "space" gives KeyCode.Space; an unknown
            // name throws, and Main prints the error.
            case "key": Host.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
            // Click and hover must reach the object through Shown, while leave takes any object
            // that Find returns.
            case "click": Host.Click(Shown(Find(arg))); break;
            case "hover": Host.Hover(Shown(Find(arg))); break;
            case "leave": Host.Leave(Find(arg)); break;
            case "type":
                // Only the first space splits the path from the text, so the text can hold spaces;
                // with no text given, the field is emptied.
                var pathAndText = arg.Split(' ', 2);
                // The text is set on the InputField without the Shown check, so a field inside a
                // hidden panel can still be filled.
                Find(pathAndText[0]).GetComponent<InputField>().text = pathAndText.Length > 1 ? pathAndText[1] : "";
                break;
            default: Console.WriteLine("Commands: wait S, key NAME, click PATH, hover PATH, leave PATH, type PATH TEXT, look"); return;
        }
        Host.Frame();
    }

    /// <summary>The object at a hierarchy path; "Name#2" picks the second of same-named siblings.</summary>
    static GameObject Find(string path)
    {
        // Host.Find is tried first; the walk below runs only when it returns null, matching one
        // path segment per hierarchy level starting from the scene roots.
        var found = Host.Find(path);
        if (found == null)
        {
            var level = Host.Roots.Select(g => g.transform).ToList();
            foreach (var part in path.Split('/'))
            {
                int hash = part.LastIndexOf('#');
                // An exact name match wins, so an object whose real name contains "#" is still
                // found.
                var named = level.Where(t => t.name == part).ToList();
                // "#n" is read only when no sibling has the whole name and the "#" is not the
                // first character. For example, "Point#3" with no object of that name gives hash 5
                // and n 3, so the first two siblings named "Point" are skipped and the third is
                // taken.
                if (named.Count == 0 && hash > 0 && int.TryParse(part.Substring(hash + 1), out int n))
                    named = level.Where(t => t.name == part.Substring(0, hash)).Skip(n - 1).ToList();
                // When several siblings share a name and no "#n" is given, the first one in child
                // order is used.
                found = named.Select(t => t.gameObject).FirstOrDefault();
                if (found == null)
                    throw new ArgumentException("nothing at " + path);
                // The next segment is searched among the children of the object just found, in
                // their child order.
                level = Enumerable.Range(0, found.transform.childCount).Select(found.transform.GetChild).ToList();
            }
        }
        return found;
    }

    /// <summary>The pointer reaches only what is shown, as the event system's raycasts do: nothing inside a hidden panel.</summary>
    static GameObject Shown(GameObject go)
    {
        // An inactive object, or one under an inactive parent, is refused.
        if (!go.activeInHierarchy)
            throw new ArgumentException(go.name + " is not shown");
        // Walks from the object itself up to the root. Any UI ancestor whose Animator has no
        // Button beside it counts as a panel, which is the same rule Ui uses, and the object is
        // refused if that panel's "Visible" is false.
        for (var t = go.transform; t != null; t = t.parent)
            if (t is RectTransform && t.GetComponent<Animator>() != null && t.GetComponent<Button>() == null && !t.GetComponent<Animator>().GetBool("Visible"))
                throw new ArgumentException(go.name + " is not shown");
        return go;
    }

    #region look

    static void Look()
    {
        // The header gives the game time to two decimals and the names of every loaded scene, in
        // load order.
        Console.WriteLine($"--- {Time.time:0.00}s, scenes: {string.Join(", ", Enumerable.Range(0, UnityEngine.SceneManagement.SceneManager.sceneCount).Select(i => UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name))}");
        // Only active UI roots are printed, from a list taken before the walk starts; world
        // objects such as the board appear only through the circuit lines.
        foreach (var root in Host.Roots.Where(r => r.transform is RectTransform && r.activeSelf).ToList())
            Ui(root.transform, "");
        // For each circuit, its running and fast-forward state is printed, then one line for each
        // child part for which Part returns text.
        foreach (var circuit in UnityEngine.Object.FindObjectsOfType<Circuit>())
        {
            Console.WriteLine($"{circuit.name}: {(circuit.Heartbeats ? "running" : "stopped")}{(circuit.FastForward ? ", fast forward" : "")}");
            foreach (var part in circuit.GetComponentsInChildren<CircuitElement>())
            {
                string state = Part(part);
                if (state != null)
                    Console.WriteLine($"  {part.name}: {state}");
            }
        }
        // The music line is printed only while the "Music" source is playing.
        var music = Host.Find("Music")?.GetComponent<AudioSource>();
        if (music != null && music.isPlaying)
            Console.WriteLine("music: " + music.clip.name);
        if (Cursor.current != null)
            Console.WriteLine("cursor: " + Cursor.current.name);
    }

    /// <summary>Prints a UI object and its children: panels whose animator's "Visible" is off are hidden with their children.</summary>
    static void Ui(Transform t, string indent)
    {
        var go = t.gameObject;
        // An inactive object is skipped together with all of its children.
        if (!go.activeSelf)
            return;
        var animator = go.GetComponent<Animator>();
        // An Animator without a Button marks a panel; an animated button is not a panel and is
        // shown whatever its "Visible" is.
        bool panel = animator != null && go.GetComponent<Button>() == null;
        if (panel && !animator.GetBool("Visible"))
            return;
        string what = Describe(go, animator);
        // An object that is not a panel and has nothing to describe is left out, and its children
        // are printed at the same indent.
        if (panel || what.Length > 0)
        {
            Console.WriteLine(indent + go.name + what);
            indent += "  ";
        }
        for (int i = 0; i < t.childCount; i++)
            if (!(go.GetComponent<Button>() != null && t.GetChild(i).name == "Label"))
                Ui(t.GetChild(i), indent);
    }

    static string Describe(GameObject go, Animator animator)
    {
        // Builds a suffix in this fixed order: text, sprite, button, input, toggle, alpha, fading,
        // solve state. A live Continue button, for example, gives ` "Continue" (button
        // MainUI/MainMenu/Menu/Continue)`.
        string s = "";
        var text = go.GetComponent<Text>();
        if (text != null && text.text.Length > 0)
            s += $" \"{text.text}\"";
        var image = go.GetComponent<Image>();
        // Sprites with an empty name are skipped, so blank art adds nothing.
        if (image != null && image.sprite != null && image.sprite.name.Length > 0)
            s += $" [{image.sprite.name}]";
        var button = go.GetComponent<Button>();
        var label = go.transform.Find("Label")?.GetComponent<Text>();
        if (button != null)
            s += (label != null && label.text.Length > 0 ? $" \"{label.text}\"" : "") + (button.IsInteractable() ? " (button " : " (disabled button ") + Path(go.transform) + ")";
        var field = go.GetComponent<InputField>();
        if (field != null)
            s += $" \"{field.text}\" (input {Path(go.transform)})";
        var toggle = go.GetComponent<Toggle>();
        if (toggle != null)
            s += (toggle.isOn ? " [x]" : " [ ]") + $" (toggle {Path(go.transform)})";
        var canvas = go.GetComponent<CanvasGroup>();
        if (canvas != null)
            s += $" (alpha {canvas.alpha:0.0})";
        if (animator != null && animator.GetBool("Fade"))
            s += " (fading)";
        // Reads the animator passed in; level buttons are built with an Animator beside their
        // LevelSelectImage.
        if (go.GetComponent<LevelSelectImage>() != null)
            s += $" (solve state {animator.GetInteger("SolveState")})";
        return s;
    }

    /// <summary>The path that finds an object, with "#n" where same-named siblings come before it.</summary>
    static string Path(Transform t)
    {
        // The siblings are the scene roots for a root object, otherwise the parent's children in
        // child order.
        var siblings = t.parent == null ? Host.Roots.Select(g => g.transform).ToList() : Enumerable.Range(0, t.parent.childCount).Select(t.parent.GetChild).ToList();
        // n is the object's 1-based position among siblings with the same name; for the third
        // "Point" under one parent it is 3, and the path ends in "Point#3".
        int n = siblings.Where(s => s.name == t.name).ToList().IndexOf(t) + 1;
        // "#n" is added only when n is above 1, so the first of several same-named siblings gets a
        // plain name, which Find resolves to that same first match.
        return (t.parent == null ? "" : Path(t.parent) + "/") + t.name + (n > 1 ? "#" + n : "");
    }

    static string Part(CircuitElement part)
    {
        // Returns null for any part that should not be listed: part types not handled here, and
        // traces that carry no current.
        switch (part)
        {
            case Led led: return led.OutputState ? "on" : "off";
            case Switch sw: return sw.State ? "switched on" : "switched off";
            case Buzzer buzzer: return buzzer.GetComponent<Animator>().GetBool("Buzz") ? "buzzing" : "quiet";
            // A trace is reported as "current flowing" only while its child named
            // SegmentsBuilder.CurrentMeshName is active.
            case Trace trace: return trace.transform.Find(SegmentsBuilder.CurrentMeshName).gameObject.activeSelf ? "current flowing" : null;
            case Timer timer: return $"display {timer.GetComponentInChildren<TextMesh>()?.text}{(timer.IsRunning ? ", counting" : "")}";
            case DetonationBox box: return $"{box.CurrentState}, display {box.GetComponentInChildren<TextMesh>()?.text}";
            case Detonator detonator: return (detonator.Powered ? "powered" : "unpowered") + (detonator.Detonated ? ", DETONATED" : "");
            case Wire wire:
                var cuts = wire.GetComponentsInChildren<LiveWire>();
                // A cuttable wire's hint names the middle LiveWire child; with three of them,
                // cuts.Length / 2 is 1. When the wire has none, the hint is left out.
                return wire.IsCut ? "cut" : !wire.Cutable ? "intact" : "intact, cuttable" + (cuts.Length > 0 ? $" (click {Path(cuts[cuts.Length / 2].transform)})" : "");
            default: return null;
        }
    }

    #endregion
}
