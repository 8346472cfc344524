using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is static
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class SceneTest : IDisposable
{
    /// <summary>
    /// Clearing on both sides keeps one test's objects, coroutines, tweens and prefs out of the
    /// next.
    /// </summary>
    protected SceneTest() => Engine.Clear();

    public void Dispose() => Engine.Clear();

    // What the engine logs while the action runs
    protected static string Log(Action action)
    {
        var log = new StringWriter();
        var error = Console.Error;
        Console.SetError(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetError(error);
        }
        return log.ToString();
    }
}
