using System;
using UnityEngine;
using Xunit;

// The engine's state is shared, so the tests run one at a time, each from a clean start.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class EngineTest : IDisposable
{
    protected EngineTest()
    {
        Host.Reset();
    }

    public void Dispose() => Host.Reset();

    // Loads one of the game's scenes (0 menu, 1 level one, 2 ski level) as the player would reach it.
    protected static void Load(int scene)
    {
        Scenes.Register();
        Host.LoadScene(scene);
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
}
