// Test helpers: a fresh engine, host commands, and lookups into the running scene.
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Shared by every test class through "using static"; all helpers act on one global engine, which
/// is why parallel test runs are turned off.
/// </summary>
static class Play
{
    public static void Fresh()
    {
        // Resets the engine and registers the scenes, then sets the helper's static activity to
        // null so a value from an earlier device test does not carry over.
        Engine.Reset();
        Scenes.Register();
        typeof(AndroidHelper).GetField("m_unityActivity", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>
    /// Runs the lines one at a time, in order.
    /// </summary>
    public static void Run(params string[] lines) { foreach (var line in lines) Host.Run(line); }
    public static GameObject Find(string name) => Host.Named(name);
    public static T Get<T>(string name) => Find(name).GetComponent<T>();
    public static string Text(string name) => Get<Text>(name).text;
    /// <summary>
    /// First throws when no player has that name.
    /// </summary>
    public static PhotonPlayer Other(string name) => PhotonNetwork.playerList.First(p => p.name == name);
    /// <summary>
    /// Matches any log line that contains the text, not only whole lines.
    /// </summary>
    public static bool Logged(string part) => Debug.lines.Any(l => l.Contains(part));
    public static T Field<T>(object target, string field)
    {
        // Walks up the base types with DeclaredOnly so that private fields of base classes are
        // found; returns default when none match.
        for (var t = target.GetType(); t != null; t = t.BaseType)
            if (t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return (T)f.GetValue(target);
        return default;
    }

    /// <summary>Menu, quick play, the others join, the master starts: the match is at its countdown.</summary>
    public static void Match(params string[] others)
    {
        Fresh();
        Run("scene menu", "wait 0.1", "click NetworkManager QuickPlay");
        foreach (var other in others) Run("join " + other);
        // The others join before StartMatch, so they are in the room when the match begins.
        Run("click NetworkManager StartMatch", "wait 0.1");
    }

    /// <summary>The match until the ball is released after GO.</summary>
    public static void Kickoff(params string[] others) { Match(others); Run(others.Length > 0 ? "wait 8" : "wait 5"); }

    public static void Place(GameObject go, float x, float y, float z)
    {
        // With velocity zeroed, the object falls or rests from the given point.
        go.transform.position = new Vector3(x, y, z);
        go.GetComponent<Rigidbody>().velocity = Vector3.zero;
    }
}
