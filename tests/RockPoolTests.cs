/*
 * Plays the rock pool minigame from the hub and checks how the magnifying glass finds creatures,
 * how a creature swims between spawn points, and when the rare octopus appears. Tests run
 * kPlaying, then read log lines or reach into the live PoolTreasureHuntMain and its private tile
 * array by reflection. Grid reads that array anew on every access, which lets the octopus test
 * notice a slot being replaced by comparing it with a cloned copy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rock pool: a game from the hub, the hover that finds, a creature's swim, a failed spawn, the rare creature's timing.</summary>
public class RockPoolTests : TestGame
{
    /// <summary>From the start to a running game, a second in.</summary>
    const string kPlaying = "wait 9\ntap MaxChooser(Clone)\nwait 10\ntap Minigame_RockPool\nwait 2\nclick PlayButton\nwait 1\n";

    static PoolTreasureHuntMain Pool { get { return GameObject.Find("RockPool").GetComponent<PoolTreasureHuntMain>(); } }

    static PoolTreasureGround[] Grid
    {
        // The private tile array, read by reflection on each access.
        get { return (PoolTreasureGround[])typeof(PoolTreasureHuntMain).GetField("m_GroundGrid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Pool); }
    }

    static void Step(int frames) { for (int i = 0; i < frames; ++i) EngineHost.Step(); }

    [Fact]
    public void AGlassHeldOverACreatureFindsItAndTheTimeOutEndsTheGame()
    {
        // Drags the glass from the centre onto the shrimp and holds it there, waits past the hover
        // time, taps a corner, then waits out the round.
        string[] lines = Run(kPlaying + "drag 640,360 Shrimp(Clone) 0.3 hold\nwait 1.5\ntap 10,10\nwait 40\nquit\n");

        int[] order =
        {
            Line(lines, "SwitchToGroup : 'Minigame_RockPoolGame'"), Line(lines, "Glass over Shrimp(Clone)"), Line(lines, "Minigame_RockPool score 1"),
            Line(lines, "Discovery: You found a shrimp! (RP_Shrimp)"), Line(lines, "Time bonus: +5 seconds"), Line(lines, "Pool tiles at 0, 12, 24"),
            Line(lines, "Low time warning"), Line(lines, "Sound RockPoolLowTime"), Line(lines, "Sound RockPoolTimeOut"),
            Line(lines, "SwitchToGroup : 'Minigame_RockPoolGameOver'"), Line(lines, "Score panel: 1"),
        };
        for (int i = 1; i < order.Length; ++i)
        {
            Assert.True(order[i - 1] < order[i], "out of order: " + lines[order[i]]);
        }
        // The 30 seconds, the shrimp's 5 and the ending's 2.2.
        Assert.Equal(37.2f, Pool.GameInfo.TimePlayed, 1);
        Assert.Equal(1, Pool.GameInfo.HighScore);
        Assert.Equal(1, PlayerStats.Instance.GetTrackedData("RockPool_Shrimp").value);
        Assert.DoesNotContain(lines, l => l.Contains("Exception"));
    }

    [Fact]
    public void MovingOffACreatureBeforeTheHoverTimeFindsNothing()
    {
        // Twice over half the hover time, with the glass moved off between.
        string[] lines = Run(kPlaying + "drag 640,360 Shrimp(Clone) 0.3 hold\nwait 0.6\ndrag Shrimp(Clone) 10,10 0.1 hold\nwait 0.3\n"
            + "drag 10,10 Shrimp(Clone) 0.1 hold\nwait 0.6\nquit\n");

        // The glass must report nothing before it reports the shrimp for the last time, so it
        // really left the shrimp and came back.
        Assert.True(Line(lines, "Glass over nothing") < Array.FindLastIndex(lines, l => l.Contains("Glass over Shrimp(Clone)")));
        Assert.DoesNotContain(lines, l => l.Contains("score") || l.Contains("Discovery"));
        Assert.Equal(0, Pool.GameInfo.Score);
        // The glass lies under the finger.
        Vector3 glass = Camera.main.WorldToScreenPoint(GameObject.Find("MagnifyingGlass(Clone)").transform.position);
        // The glass must sit under the mouse position the last drag left, to one decimal place.
        Assert.Equal(Input.mousePosition.x, glass.x, 1);
        Assert.Equal(Input.mousePosition.y, glass.y, 1);
    }

    [Fact]
    public void ACreatureSwimsToAFreePointOfItsRunPoints()
    {
        Run(kPlaying + "quit\n");
        PoolTreasureGround ground = Grid[1];
        // The tile's private spawn points, and the set of point indexes its pooled creatures
        // already target.
        var points = (PoolTreasureGround.ObjectSpawnPoint[])typeof(PoolTreasureGround).GetField("m_SpawnPoints", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(ground);
        var taken = new HashSet<int>();
        for (int i = 0; i < ground.m_PooledObjects.size; ++i)
        {
            taken.Add(((PoolTreasureCollectable)ground.m_PooledObjects[i]).targetSpawnPointIdx);
        }
        // A creature with a free point among its run points.
        PoolTreasureCollectable creature = null;
        for (int i = 0; i < ground.m_PooledObjects.size; ++i)
        {
            var c = (PoolTreasureCollectable)ground.m_PooledObjects[i];
            // Keeps the last creature that can take a target and whose current point lists a run
            // point that no creature targets.
            if (c.canReceiveTarget && Array.Exists(points[c.targetSpawnPointIdx].m_RunPoints, r => !taken.Contains(Array.FindIndex(points, p => p.m_Transform == r))))
            {
                creature = c;
            }
        }
        int from = creature.targetSpawnPointIdx;
        int spare = ground.spareSlotCount;

        // The move must mark the creature busy, pick an untaken point among the run points of its
        // old one, and leave the spare slot count unchanged.
        ground.FindNewPosition(creature);
        Assert.False(creature.canReceiveTarget);
        Assert.DoesNotContain(creature.targetSpawnPointIdx, taken);
        Assert.Equal(spare, ground.spareSlotCount);
        Transform to = points[creature.targetSpawnPointIdx].m_Transform;
        Assert.Contains(to, points[from].m_RunPoints);

        // After 200 frames the creature must stand exactly on its new point and accept targets
        // again.
        Step(200);
        Assert.Equal(to.position, creature.transform.position);
        Assert.True(creature.canReceiveTarget);
    }

    [Fact]
    public void ACollectableThatFailedToSpawnIsSkippedAndTakesNoSlot()
    {
        Run(kPlaying + "quit\n");
        int spare = Grid[2].spareSlotCount;
        // A collectable that failed to spawn arrives as null; it is refused and no slot is used.
        Assert.False(Grid[2].AddCollectable(null, Pool));
        Assert.Equal(spare, Grid[2].spareSlotCount);
    }

    [Fact]
    public void TheRareCreatureComesOnceOnTheFirstTileMadeAfterItsTime()
    {
        // Its time is 5 seconds; the first tile is made at about 9.
        Run(kPlaying + "wait 7.5\nquit\n");
        Assert.Null(GameObject.Find("Octopus(Clone)"));
        // A shallow copy of the array: Grid[2] differs from it only once the live slot holds a new
        // tile.
        PoolTreasureGround[] grid = (PoolTreasureGround[])Grid.Clone();

        while (Grid[2] == grid[2])
        {
            Step(1);
        }
        GameObject octopus = GameObject.Find("Octopus(Clone)");
        // The first tile made after the octopus's time must hold the octopus in its pool.
        Assert.True(Grid[2].m_PooledObjects.Contains(octopus.GetComponent<PoolComponent>()));

        grid = (PoolTreasureGround[])Grid.Clone();
        while (Grid[2] == grid[2])
        {
            Step(1);
        }
        // After the next tile replaces it, exactly one octopus may exist.
        Assert.Single(Array.FindAll(UnityEngine.Object.FindObjectsOfType<PoolTreasureCollectable>(), c => c.name == "Octopus(Clone)"));
    }
}
