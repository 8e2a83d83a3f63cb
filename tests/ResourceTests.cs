/*
 * Checks Resource, a numeric amount with an optional max, by recording the names of its events in
 * firing order. Gain, Lose, SetAmount and the max changes return tasks that are waited on. Gain
 * and Lose results are false when the amount is already at the limit it is pushed against. Lose
 * records carry negative change amounts.
 */
using System.Collections.Generic;
using BeastBreaker.Resources;
using UnityEngine;
using Xunit;

namespace BeastBreaker.Tests;

public class ResourceTests
{
    static List<string> Record(Resource resource)
    {
        var fired = new List<string>();
        resource.onFirstGain += record => fired.Add("firstGain");
        resource.onGain += record => fired.Add($"gain {record.changeAmount}");
        resource.onLose += record => fired.Add($"lose {record.changeAmount}");
        resource.onChangeAmount += record => fired.Add("change");
        resource.onBecomeMax += record => fired.Add("becomeMax");
        resource.onPushedMax += record => fired.Add("pushedMax");
        resource.onBecomeZero += record => fired.Add("becomeZero");
        resource.onPushedZero += record => fired.Add("pushedZero");
        resource.onChangeMax += (oldMax, newMax) => fired.Add($"max {oldMax}->{newMax}");
        return fired;
    }

    [Fact]
    public void GainAddsFiresItsEventsAndClampsAtMax()
    {
        var resource = new Resource(0, 5);
        var fired = Record(resource);

        Assert.True(resource.Gain(3).Result);
        Assert.Equal(new[] { "firstGain", "gain 3", "change" }, fired);
        fired.Clear();
        Assert.True(resource.Gain(4).Result);
        Assert.Equal(5, resource.amount);
        // Gaining 4 from 3 is clamped to 5, yet the gain record reports the requested 4. Reaching
        // the max fires becomeMax, and pushing against it fires pushedMax.
        Assert.Equal(new[] { "gain 4", "change", "becomeMax", "pushedMax" }, fired);
        fired.Clear();
        Assert.False(resource.Gain().Result);
        // At the max a further gain changes nothing, returns false and fires only pushedMax.
        Assert.Equal(new[] { "pushedMax" }, fired);

        var pastMax = new Resource(4, 5, canGoPastMax: true);
        pastMax.Gain(3).Wait();
        Assert.Equal(7, pastMax.amount);
    }

    [Fact]
    public void LoseClampsAtZeroUnlessItCanGoNegative()
    {
        var resource = new Resource(2);
        var fired = Record(resource);

        Assert.True(resource.Lose(3).Result);
        Assert.Equal(0, resource.amount);
        // Losing 3 from 2 stops at 0 but records the requested -3.
        Assert.Equal(new[] { "lose -3", "change", "becomeZero", "pushedZero" }, fired);
        fired.Clear();
        Assert.False(resource.Lose().Result);
        Assert.Equal(new[] { "pushedZero" }, fired);

        var debt = new Resource(1) { canGoNegative = true };
        debt.Lose(3).Wait();
        // With canGoNegative set, 1 - 3 goes to -2 instead of stopping at 0.
        Assert.Equal(-2, debt.amount);
        var full = new Resource(6, 10);
        Assert.True(full.LoseAll().Result);
        Assert.True(full.isEmpty);
    }

    [Fact]
    public void SetAmountClampsAndFiresChangeFirst()
    {
        var resource = new Resource(2, 5);
        var fired = Record(resource);

        resource.SetAmount(9).Wait();
        resource.SetAmount(5).Wait();

        Assert.Equal(5, resource.amount);
        // SetAmount fires change before gain and records the clamped 5 - 2 = 3, not the requested
        // 7. It fires no pushedMax, and setting 5 again fires nothing.
        Assert.Equal(new[] { "change", "gain 3", "becomeMax" }, fired);
    }

    [Fact]
    public void SetMaxAdjustsTheAmountByItsBehaviour()
    {
        var noChange = new Resource(8, 10);
        var fired = Record(noChange);
        noChange.SetMax(6).Wait();
        Assert.Equal(6, noChange.amount);
        // Lowering the max from 10 to 6 pulls the amount of 8 down by 2, and the max change fires
        // last.
        Assert.Equal(new[] { "change", "lose -2", "becomeMax", "max 10->6" }, fired);

        var keptPastMax = new Resource(8, 10, canGoPastMax: true);
        keptPastMax.LoseMax(4).Wait();
        // A resource that can go past its max keeps the amount at 8 when the max is lowered.
        Assert.Equal((8, 6), (keptPastMax.amount, keptPastMax.max));

        var fill = new Resource(2, 10);
        fill.GainMax(2, ResourceMaxBehaviour.FillToMax).Wait();
        // FillToMax behaviour raises both values: 2/10 becomes 12/12.
        Assert.Equal((12, 12), (fill.amount, fill.max));

        var difference = new Resource(3, 10);
        difference.GainMax(5, ResourceMaxBehaviour.GainDifference).Wait();
        // GainDifference adds the same 5 to the amount, so 3/10 becomes 8/15. Lowering the max to
        // 4 then clamps 8 down to 4.
        Assert.Equal((8, 15), (difference.amount, difference.max));
        difference.SetMax(4, ResourceMaxBehaviour.GainDifference).Wait();
        Assert.Equal(4, difference.amount);

        var floored = new Resource(1, 3);
        floored.LoseMax(9).Wait();
        // Losing 9 from a max of 3 floors both the max and the amount at 0.
        Assert.Equal((0, 0), (floored.amount, floored.max));
    }

    [Fact]
    public void FillToMaxCanAffordAndToString()
    {
        var resource = new Resource(3, 10);
        Assert.True(resource.CanAfford(3));
        Assert.False(resource.CanAfford(4));
        Assert.Equal("(3/10)", resource.ToString());
        resource.FillToMax().Wait();
        Assert.True(resource.isAtMax);
        Assert.Equal(0.5f, new Resource(2, 4).percent);
        Assert.Equal("(7)", new Resource(7).ToString());
        Assert.Equal(7, (int)new Resource(7));

        var pastMax = new Resource(12, 10, canGoPastMax: true);
        pastMax.FillToMax().Wait();
        // FillToMax does not pull an amount above the max back down.
        Assert.Equal(12, pastMax.amount);
    }

    [Fact]
    public void ANegativeChangeLogsTheAssertion()
    {
        var resource = new Resource(3, 10);
        var errors = Host.Logs(LogType.Error, () => resource.Gain(-1).Wait());
        Assert.Contains(errors, e => e.Contains("Cannot gain a negative amount"));
        // FillToMax on a resource made without a max logs one error.
        Assert.Single(Host.Logs(LogType.Error, () => new Resource(0).FillToMax()));
    }
}
