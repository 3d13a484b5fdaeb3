/*
 * Base class for the scene tests. Each test instance gets its own temporary database file through
 * FIREBASE_DATABASE_FILE, starts with no held keys and has the scenes registered. Run and Hold
 * advance frames of 0.02 s. Parallel test runs are turned off because the environment variable,
 * Input and Engine are shared by the whole process.
 */
using System;
using System.IO;
using System.Linq;
using Firebase.Database;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Builds scenes as the example does, runs frames of 0.02 s and gives each test its own database file.
/// </summary>
public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// GetTempFileName creates a new empty file, and Dispose deletes it.
    /// </summary>
    readonly string database = Path.GetTempFileName();

    protected SceneTest()
    {
        Environment.SetEnvironmentVariable("FIREBASE_DATABASE_FILE", database);
        Input.heldKeys.Clear();
        Scenes.Register();
    }

    public void Dispose() => File.Delete(database);

    protected static DatabaseReference Root => FirebaseDatabase.DefaultInstance.RootReference;

    protected static object Stored(string path) => Root.Child(path).GetValueAsync().Result.Value;

    protected static void Run(float seconds)
    {
        // Rounding guards against float error: 0.3f / 0.02f may come out just under 15, which
        // truncation would turn into 14 frames.
        for (int frame = 0; frame < Math.Round(seconds / 0.02f); frame++)
            Engine.Frame(0.02f);
    }

    protected static void Hold(string key)
    {
        Input.heldKeys.Add(key);
        Run(0.3f);
        // Clear releases every held key, not only the one added here.
        Input.heldKeys.Clear();
    }

    protected static GameObject Named(string name) => Engine.Objects.First(o => o.name == name);

    /// <summary>
    /// First throws if no object carries a T.
    /// </summary>
    protected static T Find<T>() => Engine.Objects.Select(o => o.GetComponent<T>()).First(c => c != null);

    /// <summary>
    /// Click calls the button's onClick directly, without going through mouse input.
    /// </summary>
    protected static void Click(string button) => Named(button).GetComponent<Button>().onClick();
}
