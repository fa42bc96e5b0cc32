using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using Common;
using UnityEngine;
using Xunit;

// The engine stand-in is one global world.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example in a clean world and types into it as a player would.
/// </summary>
public abstract class Play
{
    private readonly StringWriter _printed = new StringWriter();

    /// <summary>
    /// Tests run on pool threads; the scripts' Task.Delay timers need a free one while a test
    /// blocks in paced frames.
    /// </summary>
    static Play() => ThreadPool.SetMinThreads(8, 8);

    protected Play()
    {
        Engine.RealTime = false;
        Host.Out = _printed;
        Host.Start();
    }

    protected static void Type(string line) => Host.Run(line);

    protected static void Press(string button)
    {
        Type(button);
        Type("");
    }

    /// <summary>
    /// Frames paced to real time, for the scripts' Task.Delay waits, with what is held.
    /// </summary>
    protected static void Wait(float seconds, string held = "")
    {
        Engine.RealTime = true;
        Type(held + " x" + (int)(seconds / Engine.FrameLength));
        Engine.RealTime = false;
    }

    /// <summary>
    /// What the example printed since the last call.
    /// </summary>
    protected string Printed()
    {
        string text = _printed.ToString();
        _printed.GetStringBuilder().Clear();
        return text;
    }

    /// <summary>
    /// Four joins, then the frames until GameScene has started.
    /// </summary>
    protected void Arena()
    {
        Type("ActionP1");
        Type("ActionP2");
        Type("ActionP3");
        Type("ActionP4");
        Type("x151");
    }

    /// <summary>
    /// Walks the player onto a piece, picks it, and drops it inside the robot's area, count times.
    /// </summary>
    protected static void Deliver(PlayerNum player, int count = 3)
    {
        var scavenger = Scavenger(player).transform;
        string action = CommonFunctions.GetActionAxisNameByPlayer(player);
        for (int i = 0; i < count; i++)
        {
            scavenger.position = Pieces().First().position;
            Press(action);
            scavenger.position = Find("Robot").transform.position;
            Press(action);
        }
    }

    /// <summary>
    /// Players 1 and 2 board the robot (cockpit, then legs) and the cannons take input.
    /// </summary>
    protected static void Board()
    {
        Deliver(PlayerNum.Player1);
        Deliver(PlayerNum.Player2);
        Wait(0.6f);
    }

    protected static GameObject Scavenger(PlayerNum player) => GameplayManager.Instance.GetPlayerById(player).GO;

    protected static List<Transform> Pieces() => Find("PiecesGenerator").transform.Cast<Transform>().ToList();

    protected static GameObject Find(string name) => All(name).First();

    /// <summary>
    /// Every object of that name in the scene, inactive ones too.
    /// </summary>
    protected static List<GameObject> All(string name) => Engine.Roots.ToList().SelectMany(Tree).Where(g => g.name == name).ToList();

    private static IEnumerable<GameObject> Tree(GameObject root) => new[] { root }.Concat(root.transform.Cast<Transform>().SelectMany(child => Tree(child.gameObject)));
}
