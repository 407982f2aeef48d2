// The host program: plays the engine's part for the game. It registers the scenes, runs the frame loop and turns
// typed commands (from a file named on the command line, or standard input) into input, UI presses and other players.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.CrossPlatformInput;

public static class Host
{
    public static void Main(string[] args)
    {
        Scenes.Register();
        TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
        for (string line; (line = input.ReadLine()) != null;)
            if (line.Trim().Length > 0 && !line.TrimStart().StartsWith("#"))
            {
                Console.WriteLine("> " + line.Trim());
                try { Run(line.Trim()); }
                catch (Exception ex) { Console.WriteLine("error: " + (ex.InnerException ?? ex).Message); }
            }
    }

    /// <summary>Carries out one command.</summary>
    public static void Run(string line)
    {
        string[] w = line.Split(' ', 3);
        string Arg(int i) => w.Length > i ? w[i] : string.Empty;
        string[] rest = line.Split(' ');
        switch (w[0])
        {
            case "scene": Engine.LoadScene(Array.IndexOf(new[] { "menu", "match", "training" }, Arg(1))); break;
            case "wait": Engine.Run(float.Parse(Arg(1))); break;
            case "axis": CrossPlatformInputManager.SetAxis(Arg(1), float.Parse(Arg(2))); break;
            case "type": Named(Arg(1)).GetComponentsInChildren<InputField>().First().text = Arg(2); break;
            case "click": Click(Named(rest[1]), rest[2], rest.Length > 3 ? string.Join(" ", rest.Skip(3)) : null); break;
            case "set": SetField(Named(rest[1]), rest[2], string.Join(" ", rest.Skip(3))); break;
            case "join":
                var p = PhotonNetwork.Join(Arg(1), Arg(2) == "red" ? PunTeams.Team.red : PunTeams.Team.blue, NetworkManager.Instance.RoomProperties());
                if (PhotonNetwork.playerList.Contains(p) && UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex == 1) Scenes.SpawnRemoteCar(p);
                break;
            case "start": PhotonNetwork.LoadLevel(Arg(1), 1); break;
            case "leave": PhotonNetwork.Leave(Arg(1)); break;
            case "ping": PhotonNetwork.latency = int.Parse(Arg(1)); break;
            case "platform": Application.platform = Enum.Parse<RuntimePlatform>(Arg(1)); break;
            case "prefs":
                if (int.TryParse(Arg(2), out int n)) PlayerPrefs.SetInt(Arg(1), n); else PlayerPrefs.SetString(Arg(1), Arg(2));
                break;
            case "show": Console.WriteLine(Show(Named(line.Substring(5)))); break;
            default: throw new ArgumentException("unknown command " + w[0]);
        }
    }

    /// <summary>The object of that name: an active one first.</summary>
    public static GameObject Named(string name) =>
        Engine.objects.Where(g => g && g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault()
        ?? throw new ArgumentException("no object " + name);

    /// <summary>Calls the method with the words as its arguments, or with all of them as its one text argument.</summary>
    static void Click(GameObject go, string method, string arg)
    {
        string[] words = arg == null ? new string[0] : arg.Split(' ');
        foreach (object target in go.GetComponents<Component>().Cast<object>().Append(go))
            foreach (var mi in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.FlattenHierarchy).Where(m => m.Name == method))
            {
                var ps = mi.GetParameters();
                string[] given = ps.Length == 1 && arg != null ? new[] { arg } : words;
                if (ps.Length < given.Length || ps.Skip(given.Length).Any(p => !p.HasDefaultValue)) continue;
                object result = mi.Invoke(mi.IsStatic ? null : target, ps.Select((p, i) => i < given.Length ? Value(given[i], p.ParameterType) : p.DefaultValue).ToArray());
                if (result != null) Console.WriteLine(method + " -> " + result);
                return;
            }
        throw new ArgumentException(go.name + " has no method " + method);
    }

    static void SetField(GameObject go, string field, string value)
    {
        foreach (var c in go.GetComponents<Component>())
            if (c.GetType().GetField(field) is FieldInfo f) { f.SetValue(c, Value(value, f.FieldType)); return; }
        throw new ArgumentException(go.name + " has no field " + field);
    }

    /// <summary>Typed text as a value: numbers, words, and comma-separated numbers for structs such as HSBColor.</summary>
    static object Value(string s, Type t)
    {
        if (t == typeof(string)) return s;
        if (t.IsEnum) return Enum.Parse(t, s);
        if (t.IsPrimitive) return Convert.ChangeType(s, t, System.Globalization.CultureInfo.InvariantCulture);
        var parts = s.Split(',').Select(x => (object)float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
        var ctor = t.GetConstructors().First(c => c.GetParameters().Length >= parts.Length && c.GetParameters().Skip(parts.Length).All(p => p.HasDefaultValue));
        return ctor.Invoke(parts.Concat(ctor.GetParameters().Skip(parts.Length).Select(p => p.DefaultValue)).ToArray());
    }

    /// <summary>Position, active state, the game scripts' public fields and the texts under the object.</summary>
    public static string Show(GameObject go)
    {
        var s = $"{go.name} at {go.transform.position} active {go.activeInHierarchy}" + (go.GetComponent<Rigidbody>() is Rigidbody rb ? $" velocity {rb.velocity}" : "");
        foreach (var c in go.GetComponents<MonoBehaviour>().Where(c => c.GetType().Namespace == null && !(c is PhotonView)))
            s += $"\n  {c.GetType().Name}: " + string.Join(", ", c.GetType().GetFields().Where(f => !f.IsStatic).Select(f => f.Name + "=" + Format(f.GetValue(c))));
        foreach (var t in Tree(go).SelectMany(g => g.GetComponents<Component>()))
        {
            if (t is Text text) s += $"\n  {t.name} text \"{text.text}\"" + (text.font ? " font " + text.font.name : "");
            else if (t is TextMesh mesh) s += $"\n  {t.name} text \"{mesh.text}\"";
            else if (t is LensFlare flare) s += $"\n  {t.name} flare {flare.color} enabled {flare.enabled}";
            else if (t is Image image && (image.sprite || image.fillAmount < 1)) s += $"\n  {t.name} image {Format(image.sprite)} fill {image.fillAmount:F2}";
        }
        return s;
    }

    static IEnumerable<GameObject> Tree(GameObject g) =>
        new[] { g }.Concat(Enumerable.Range(0, g.transform.childCount).SelectMany(i => Tree(g.transform.GetChild(i).gameObject)));

    static string Format(object v) => v is UnityEngine.Object o ? (o ? o.name : "null") : v is ICollection list ? $"[{list.Count}]" : v + string.Empty;
}
