/*
 * Plays the node network in a fresh level with drags and taps, then checks node values, edge
 * counts, charge routing and the log. Nodes are made with Extend and joined with Link. A node's
 * value is the sum of what links feed it, and charges leave a source on a three-second tick.
 * Removing a link or a source also takes the nodes that depended only on it.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>Links, charges, sinks, removals and source lifetimes, played with drags and taps.
/// Node positions are chosen clear of the level's first sink (see StartLevel).</summary>
public class NetworkTests : GameTest
{
    public NetworkTests() => StartLevel();

    [Fact]
    public void DragsMakeNodesAndLinksAddValuesDownstream()
    {
        var a = Extend(Coordinator, 360, 900);
        Assert.NotNull(a.GetComponent<IntermediateNode>());
        Assert.Equal(1, a.value);
        var b = Extend(a, 560, 900);
        var c = Extend(Coordinator, 160, 900);
        Link(c, a);
        // a gets 1 from the coordinator, and c's link adds 1, giving 2; b downstream of a follows
        // to 2, while c stays at 1. The four edges are coordinator→a, a→b, coordinator→c and c→a.
        Assert.Equal(new[] { 2, 2, 1 }, new[] { a.value, b.value, c.value });
        Assert.Equal(4, All<Edge>().Length);
        Assert.True(Logged("[audio] New node") && Logged("[audio] Attach link"));
    }

    [Fact]
    public void RefusedLinksLeaveTheLineEndClearAndMakeNothing()
    {
        var a = Extend(Coordinator, 360, 900);
        var b = Extend(a, 560, 900);
        var c = Extend(b, 560, 1100);
        int edges = All<Edge>().Length, nodes = All<Node>().Length;

        // Into a source, a parallel link, a two-node loop, a longer loop, a sink of another value.
        foreach (var (from, to) in new[] { (a, Coordinator), (Coordinator, a), (b, a), (c, a), (a, FirstSink.GetComponent<Node>()) })
            Link(from, to);
        // None of the five refused links changes the edge count, the node count or any value.
        Assert.Equal(edges, All<Edge>().Length);
        Assert.Equal(nodes, All<Node>().Length);
        Assert.Equal(new[] { 1, 1, 1 }, new[] { a.value, b.value, c.value });

        // Holding the pointer down on b and moving it onto a, which would close a loop, leaves an
        // unfinished edge with no end whose line end turns clear over that target.
        EngineHost.Pointer(Camera.main.WorldToScreenPoint(b.transform.position), true);
        Host.Frames(1);
        EngineHost.Pointer(Camera.main.WorldToScreenPoint(a.transform.position), true);
        Host.Frames(2);
        Assert.Equal(Color.clear, All<Edge>().Single(e => e.end == null).lineRenderer.endColor);
    }

    [Fact]
    public void SourcesSendChargesRoundRobinAndTheTickPlaysTheSpawnSoundAndARing()
    {
        var up = Extend(Coordinator, 360, 900);
        Extend(Coordinator, 360, 400);
        var upward = new List<bool>();
        for (int tick = 0; tick < 4; tick++)
        {
            // next is the coming multiple of 3 s: at Time.time 7.4 it gives 7.4 − 1.4 + 3 = 9.
            // Waiting until 9.3 lets the newest charge leave, and the upward flags must alternate
            // between the two branches.
            float next = Time.time - Time.time % 3f + 3f;
            RunUntil(() => Time.time > next + 0.3f);
            upward.Add(All<ChargeItem>().Last().transform.position.y > Coordinator.transform.position.y);
        }
        Assert.Equal(new[] { upward[0], !upward[0], upward[0], !upward[0] }, upward);
        Assert.True(Logged("[audio] Spawn"));
        Assert.True(Logged("[audio] Charge arrives"));
        var coordinator = Coordinator.transform;
        Assert.Contains(Enumerable.Range(0, coordinator.childCount), i => coordinator.GetChild(i).name == "Ring(Clone)");
        // Charges flowing through a node do not change its value.
        Assert.Equal(1, up.value);
    }

    [Fact]
    public void AChargeOfAnotherValueWaitsAndMergesWithTheNext()
    {
        var a = Extend(Coordinator, 360, 900);
        var b = Extend(Coordinator, 560, 640);
        Link(a, b);
        Extend(b, 560, 900);
        // b sums 1 from the coordinator and 1 from a. A lone charge of 1 waits as b's pendingItem
        // until the next one arrives, and the two leave as a single charge of 2 on a path through
        // b.
        Assert.Equal(2, b.value);
        RunUntil(() => b.pendingItem != null && b.pendingItem.value == 1, 10);
        RunUntil(() => All<ChargeItem>().Any(i => i.value == 2 && i.path.Contains(b)), 10);
    }

    [Fact]
    public void MatchingChargesScoreRefillAndCompleteTheSink()
    {
        var sink = FirstSink;
        // With numItems set to 2 the sink completes after two charges. Energy is sampled just
        // before the first arrival, and 0.5 is 1 of 2 received.
        sink.numItems = 2;
        FeedFirstSink();
        float energy = 0;
        RunUntil(() =>
        {
            if (sink.itemsReceivedCount == 0) energy = sink.sliderEnergyLeft.fillAmount;
            return sink.itemsReceivedCount == 1;
        });
        Run("wait 0.2");
        Assert.Equal("1", Level.scoreText.text);
        Assert.True(sink.sliderEnergyLeft.fillAmount > energy);
        Assert.Equal(0.5f, sink.sliderItemsReceived.fillAmount, 3);
        Assert.True(Logged("[audio] Swallow"));

        RunUntil(() => sink.itemsReceivedCount == 2);
        Run("wait 0.5");
        // The completed sink is destroyed, and Unity's null comparison reports it as gone.
        Assert.True(sink == null);
        Assert.Equal("2", Level.scoreText.text);
        Assert.True(Logged("[audio] Sink complete") && Logged("[audio] Node removal"));
    }

    [Fact]
    public void AClickOnALinkRemovesItAndWhatOnlyItFed()
    {
        var a = Extend(Coordinator, 360, 900);
        var b = Extend(a, 560, 900);
        var c = Extend(Coordinator, 160, 900);
        Link(c, a);
        // The tap at 360,770 lies on the coordinator→a link. While paused it removes nothing, so
        // four edges remain.
        Run("press Pause", "tap 360 770", "press Resume");
        Assert.Equal(4, All<Edge>().Length);

        Run("tap 360 770");
        // After the unpaused tap, a keeps only c's 1 and b follows, and a survives because c still
        // feeds it. The edge disappears only after a second, along with its removal mark.
        Assert.Equal(new[] { 1, 1 }, new[] { a.value, b.value });
        Assert.False(a.isDeleted);
        Assert.Contains(All<SpriteRenderer>(), r => r.name == "Removal mark(Clone)");
        Assert.True(Logged("[audio] Link removal"));
        Run("wait 1");
        Assert.Equal(3, All<Edge>().Length);
        Assert.DoesNotContain(All<SpriteRenderer>(), r => r.name == "Removal mark(Clone)");

        // 260,900 is the midpoint of c→a. With that link gone, nothing feeds a or b, so both are
        // removed.
        Run("tap 260 900", "wait 1");
        Assert.True(a == null && b == null);
    }

    [Fact]
    public void ASourceChangesColourBeforeItsLifetimeEndsThenGoesWithWhatDependsOnIt()
    {
        Supernode.Settings.GetInstance().sourceNode.GetComponent<SourceNode>().lifetime = 20;
        RunTo(30.5f);
        var source = All<SourceNode>().Single(s => !s.isDesignatedGlobalCoordinator);
        // Tries eight offsets around the new source, in columns √2 apart and rows 1.4 apart. It
        // drops any point with a collider within 0.6, which includes the source's own centre, and
        // takes the first one at least 50 pixels inside the screen.
        var screen = Enumerable.Range(0, 8)
            .Select(i => source.transform.position + new Vector3(Mathf.Sqrt(2) * (i % 3 - 1), 1.4f * (i / 3 - 1), 0))
            .Where(q => Physics2D.OverlapCircleAll(q, 0.6f).Length == 0)
            .Select(q => Camera.main.WorldToScreenPoint(q))
            .First(q => q.x > 50 && q.x < Screen.width - 50 && q.y > 50 && q.y < Screen.height - 50);
        var node = Extend(source.GetComponent<Node>(), screen.x, screen.y);
        var white = source.spawnProgressbar.color;
        // With lifetime 20 on the source prefab, the colour holds at 35 s and has changed by 37 s.
        // By 51 s the source and the node it fed are gone, while the coordinator remains.
        RunTo(35);
        Assert.Equal(white, source.spawnProgressbar.color);
        RunTo(37);
        Assert.NotEqual(white, source.spawnProgressbar.color);
        RunTo(51);
        Assert.True(source == null && node == null);
        Assert.False(Coordinator.isDeleted);
    }
}
