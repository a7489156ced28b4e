using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts the engine stand-in afresh: no objects, empty prefs, time zero.
public abstract class GameTest : IDisposable
{
    protected GameTest()
    {
        // xUnit builds a new instance for every test, so this runs before each one. The engine
        // state is static, which is why parallel runs are turned off for the assembly.
        Engine.Reset();
        Engine.EchoLog = false;
        Journal.Instance = null;
    }

    public virtual void Dispose()
    {
    }

    // A GameObject built inactive, as a scene holds it before it wakes.
    protected static GameObject Make(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        // Components added while inactive do not wake until SetActive(true), so builders can fill
        // their fields first.
        go.SetActive(false);
        if (parent != null)
            go.transform.parent = parent;
        return go;
    }

    // The journal every level holds, awake before the level script loads and saves it with the level's progress.
    protected static Journal LevelJournal()
    {
        GameObject go = Make("Journal");
        var journal = go.AddComponent<Journal>();
        journal.maxEntries = 0;
        journal.entryText = go.AddComponent<UILabel>();
        go.SetActive(true);
        return journal;
    }

    // The party as the scenes hold it: Taltaren and Tlob on the PlayerTeam object.
    protected static PlayerTeam Team()
    {
        GameObject go = Make("PlayerTeam");
        foreach (string name in new[] { "Taltaren", "Tlob" })
        {
            var pc = go.AddComponent<PlayerCharacter>();
            pc.Name = name;
            pc.CombatChallengeData = new CombatChallengeEntityStats();
            pc.Traits = new List<Trait>();
        }
        // PlayerTeam is added after both characters, so they are on the object when it wakes.
        PlayerTeam team = go.AddComponent<PlayerTeam>();
        go.SetActive(true);
        return team;
    }
}
