using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the scene that the start sets up, with its own data folder, and drives it as the
// start does.
public abstract class SceneTest : IDisposable
{
    protected string data = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

    protected SceneTest()
    {
        Scene.Start(this.data);
    }

    public void Dispose()
    {
        if (Directory.Exists(this.data))
        {
            Directory.Delete(this.data, true);
        }
    }

    protected static string Say(params string[] lines)
    {
        // Each line in turn: a lazy Select would run only the last.
        return lines.Aggregate(string.Empty, (frame, line) => Scene.Do(line));
    }

    protected static T Find<T>() where T : UnityEngine.Object
    {
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    // The falling piece: the preview and the landed pieces are disabled.
    protected static Tetromino Piece()
    {
        return Resources.FindObjectsOfTypeAll<Tetromino>().Single(t => t.enabled);
    }

    protected static List<Vector3> Blocks(Tetromino piece)
    {
        return piece.GetComponentsInChildren<SpriteRenderer>().Select(s => Grid.RoundVector(s.transform.position)).ToList();
    }

    protected static void Land(int x, int y)
    {
        Grid.grid[x, y] = new GameObject("Landed").transform;
        Grid.grid[x, y].position = new Vector3(x, y);
    }

    protected static string[] Commands()
    {
        return Find<WearHFPlugin.WearHF>().Commands.ToArray();
    }
}
