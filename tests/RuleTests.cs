/*
 * These tests call game methods directly or change data and private state, then check the limits
 * that the play-through tests rely on: caps on request counts, wait times and seats, which dot a
 * served bubble removes, bad customers, the straw stack and its cooldown, the edge bands that
 * switch sections, and the stone rate. Helpers pick cup bubbles by rule and read the balloon
 * sprite.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests
{
    /// <summary>
    /// First throws if no cup bubble matches, so tests set spawnRateBubbleToStone high enough for
    /// the kind they need.
    /// </summary>
    static Bubble Cup(System.Func<Bubble, bool> which) =>
        Play.All<Bubble>().First(b => b.envState == Bubble.EnvState.Cup && which(b));
    /// <summary>
    /// Colours from Black upward count as stones.
    /// </summary>
    static bool IsStone(Bubble b) => b.color >= Bubble.Color.Black;
    static string Balloon => Play.Obj("SpeechBalloon(Clone)").GetComponent<SpriteRenderer>().sprite.name;

    [Fact]
    public void StageUpCapsRequestCountsWaitTimesAndCustomersAtTheSeats()
    {
        Play.Start("Main", ("stageLevelUpTimeInterval", 1), ("stageLevelUpRequestCountIncrease", 2),
            ("customerRequestBubbleMaxCount", 5), ("customerWaitMinTimePerBubble", 3), ("customerWaitMaxTimePerBubble", 4),
            ("customerWaitTimeLimitPerBubble", 2.5), ("customerSpawnTimeInterval", 0.2));
        var gm = GameManager.Instance;
        // Reads a private field by name; if the field is renamed, GetField gives null and the test
        // throws.
        float WaitMin() => (float)typeof(GameManager).GetField("customerWaitMinTimePerBubble",
            BindingFlags.Instance | BindingFlags.NonPublic).GetValue(gm);
        Play.Do("wait 1");
        // At each 1 s stage-up both counts rise by 2, and the minimum wait drops to the 2.5 limit.
        Assert.Equal((3, 4), (gm.bubbleRequestMinCount, gm.bubbleRequestMaxCount));
        Assert.Equal(2.5f, WaitMin());
        Play.Do("wait 1");
        Assert.Equal((5, 6), (gm.bubbleRequestMinCount, gm.bubbleRequestMaxCount));
        Play.Do("wait 3");
        // The counts stop at (5, 6) once the minimum reaches customerRequestBubbleMaxCount.
        Assert.Equal((5, 6), (gm.bubbleRequestMinCount, gm.bubbleRequestMaxCount));
        // Customers spawn every 0.2 s, but only 3 are seated.
        Assert.Equal(3, Play.All<Customer>().Length);

        var spawner = Object.FindFirstObjectByType<CustomerSpawner>();
        // With all seats taken, SpawnCustomer returns null and adds no one.
        Assert.Null(spawner.SpawnCustomer(null));
        Assert.Equal(3, spawner.GetCustomerNum());
    }

    [Fact]
    public void ServeBubbleTakesTheFirstUnservedDotOfItsColourElseTheCustomerLeavesAngry()
    {
        // A minimum of 5 dots is meant to give some colour two dots, or the First below throws.
        Play.Start("Main", ("badCustomerRate", -1), ("customerRequestBubbleMinCount", 5), ("spawnRateBubbleToStone", 50));
        var customer = Play.WaitForCustomer();
        var dots = Play.All<SpeechBalloonBubble>().OrderBy(d => d.transform.position.x).ToList();
        var color = dots.GroupBy(d => d.color).First(g => g.Count() > 1).Key;
        var first = dots.First(d => d.color == color);
        customer.ServeBubble(Cup(b => b.color == color));
        Play.Do("wait 0.05");
        // Only the leftmost dot of the served colour goes; another of that colour stays.
        Assert.True(first == null);
        Assert.Equal(dots.Count - 1, Play.All<SpeechBalloonBubble>().Length);
        Assert.Contains(Play.All<SpeechBalloonBubble>(), d => d.color == color);

        var stone = Cup(IsStone);
        // A stone to a good customer destroys the stone, clears every dot, and shows BadBalloon
        // and an angry eye.
        customer.ServeBubble(stone);
        Play.Do("wait 0.05");
        Assert.True(stone == null);
        Assert.Equal("BadBalloon", Balloon);
        Assert.Empty(Play.All<SpeechBalloonBubble>());
        Assert.Contains("AngryEye", Play.Child(customer, "Eye").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void BadCustomerTakesOnlyStonesAndSuccessCountsBeforeTimeout()
    {
        Play.Start("Main", ("badCustomerRate", 100), ("spawnRateBubbleToStone", 50));
        var customer = Play.WaitForCustomer();
        Play.Do("wait 3");
        float life = Play.Life;
        // Serving in the same frame as timeLeft reaches 0 still counts: life gains the full 5.
        customer.timeLeft = 0;
        customer.ServeBubble(Cup(IsStone));
        Play.Do("wait 0.05");
        Assert.Equal(life + 5, Play.Life, 0.1);

        Play.Do("wait 2");
        customer = Play.WaitForCustomer();
        // A bad customer given a plain bubble shows BadBalloon and, 0.9 s later, is upright and
        // below y -1.
        customer.ServeBubble(Cup(b => !IsStone(b)));
        Play.Do("wait 0.3");
        Assert.Equal("BadBalloon", Balloon);
        Play.Do("wait 0.6");
        Assert.Equal(0, customer.transform.eulerAngles.z);
        Assert.True(customer.transform.position.y < -1);
    }

    [Fact]
    public void StrawHoldsSixAndFiringWaitsForTheCooldown()
    {
        Play.Start("Main");
        var straws = Object.FindFirstObjectByType<StrawManager>();
        var bubbles = Play.All<Bubble>().Take(7).ToList();
        foreach (var bubble in bubbles) straws.PushBubble(bubble);
        // The straw takes six bubbles; the seventh stays in the cup.
        Assert.Equal(6, bubbles.Count(b => b.envState == Bubble.EnvState.Straw));
        Assert.Equal(Bubble.EnvState.Cup, bubbles[6].envState);

        // Pop returns the last bubble pushed; a second pop at once gives null until the cooldown
        // ends, and 0.5 s later the next one comes out in the Air.
        Assert.Same(bubbles[5], straws.PopBubble());
        Assert.Null(straws.PopBubble());
        Play.Do("wait 0.5");
        Assert.Same(bubbles[4], straws.PopBubble());
        Assert.Equal(Bubble.EnvState.Air, bubbles[4].envState);
    }

    [Fact]
    public void SectionsSwitchOnlyInTheEdgeBands()
    {
        Play.Start("Main");
        // x 150 keeps the right section and x 99 switches left; x 1815 keeps the left and x 1821
        // switches right.
        Play.Do("mouse 150 540", "wait 1");
        Assert.NotNull(Play.Obj("RightStraw"));
        Play.Do("mouse 99 540", "wait 1");
        Assert.NotNull(Play.Obj("LeftStraw"));
        Assert.Equal(3, Camera.main.transform.position.x, 0.01);
        Play.Do("mouse 1815 540", "wait 1");
        Assert.NotNull(Play.Obj("LeftStraw"));
        Play.Do("mouse 1821 540", "wait 1");
        Assert.NotNull(Play.Obj("RightStraw"));
    }

    [Fact]
    public void CupStonesFollowTheDataRate()
    {
        Play.Start("Main", ("spawnRateBubbleToStone", 0));
        Assert.DoesNotContain(Play.All<Bubble>(), IsStone);
        Play.Start("Main", ("spawnRateBubbleToStone", 100));
        Assert.All(Play.All<Bubble>(), b => Assert.True(IsStone(b)));
        // Rate 0 gives no stones and 100 only stones, and each cup sprite's name starts with its
        // colour.
        Assert.All(Play.All<Bubble>(), b => Assert.StartsWith(b.color.ToString(), b.GetComponent<SpriteRenderer>().sprite.name));
    }
}
