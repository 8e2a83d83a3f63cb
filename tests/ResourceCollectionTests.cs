/*
 * Checks ResourceCollection<T>, a pool of objects that calls back into each object when it is
 * removed (and when added through Add) and raises events as the pool changes. WeightedRandom
 * selection is checked as well. A helper builds a collection from a list and a spend method and
 * records every event name in firing order, so the tests compare exact sequences.
 */
using System;
using System.Collections.Generic;
using BeastBreaker.Resources;
using UnityEngine;
using Xunit;

namespace BeastBreaker.Tests;

public class ResourceCollectionTests
{
    class Card : IResourceObject<Card>
    {
        public readonly List<string> calls = new List<string>();
        public void OnAddedToCollection(ResourceCollection<Card> resource) => calls.Add("added");
        public void OnRemovedFromCollection(ResourceCollection<Card> resource) => calls.Add("removed");
    }

    static ResourceCollection<Card> Collection(SpendMethod method, List<string> fired, params Card[] cards)
    {
        // Objects passed to the constructor get no added callback, which the later check that b
        // saw only two removals depends on.
        var collection = new ResourceCollection<Card>(null, new List<Card>(cards), method);
        collection.onFirstGain += () => fired.Add("firstGain");
        collection.onGain += card => fired.Add("gain");
        collection.onLose += card => fired.Add("lose");
        collection.onLoseAll += () => fired.Add("loseAll");
        collection.onChange += () => fired.Add("change");
        collection.onNewMax += () => fired.Add("newMax");
        collection.onPushedMax += () => fired.Add("pushedMax");
        collection.onShuffle += () => fired.Add("shuffle");
        return collection;
    }

    [Fact]
    public void AddTellsTheObjectAndFiresPushedMaxButStillAdds()
    {
        var fired = new List<string>();
        var collection = Collection(SpendMethod.FIRST, fired);
        var first = new Card();
        collection.SetMax(2);
        collection.Add(first);
        collection.Add(new List<Card> { new Card(), new Card() });

        Assert.Equal(3, collection.amount);
        Assert.True(collection.Contains(first));
        Assert.True(collection.CanAfford(3));
        Assert.False(collection.CanAfford(4));
        Assert.Equal(new[] { "added" }, first.calls);
        // SetMax gives newMax and change, and the first Add also fires firstGain. The third object
        // takes the amount to 3, past the max of 2, so it fires pushedMax before its gain but is
        // still added.
        Assert.Equal(new[] { "newMax", "change", "firstGain", "gain", "change", "gain", "change", "pushedMax", "gain", "change" }, fired);
    }

    [Fact]
    public void SpendTakesByItsMethodAndNeverMoreThanHeld()
    {
        var fired = new List<string>();
        Card a = new Card(), b = new Card(), c = new Card();
        Assert.Equal(new[] { a, b }, Collection(SpendMethod.FIRST, fired, a, b, c).Spend(2));
        // LAST spends from the end, so the order is c then b. Each of the two collections removed
        // b once, giving b two removal calls.
        Assert.Equal(new[] { c, b }, Collection(SpendMethod.LAST, fired, a, b, c).Spend(2));
        Assert.Equal(new[] { "removed", "removed" }, b.calls);

        UnityEngine.Random.InitState(7);
        var random = Collection(SpendMethod.RANDOM, fired, a, b, c);
        // Asking for 5 out of 3 returns only the 3 held, each once, and emptying the collection
        // fires loseAll last.
        var spent = random.Spend(5);
        Assert.Equal(3, spent.Count);
        Assert.Equal(new HashSet<Card> { a, b, c }, new HashSet<Card>(spent));
        Assert.Equal("loseAll", fired[fired.Count - 1]);
        Assert.Empty(random.RemoveAll());
        // Remove on an empty collection throws, whereas RemoveAll just returns an empty list and a
        // negative Spend logs one error.
        Assert.Throws<ArgumentOutOfRangeException>(() => random.Remove());
        Assert.Single(Host.Logs(LogType.Error, () => random.Spend(-1)));
    }

    [Fact]
    public void ShuffleKeepsTheObjectsAndFiresOnShuffle()
    {
        var fired = new List<string>();
        var cards = new List<Card>();
        for (int i = 0; i < 20; i++)
            cards.Add(new Card());
        var collection = Collection(SpendMethod.FIRST, fired, cards.ToArray());

        UnityEngine.Random.InitState(3);
        collection.Shuffle();

        Assert.Equal(new[] { "shuffle" }, fired);
        Assert.NotEqual(cards, collection.collection);
        Assert.Equal(new HashSet<Card>(cards), new HashSet<Card>(collection.collection));
        // SpendAll takes from the shuffled order, so the first object spent is the one now at
        // index 0.
        Assert.Equal(new[] { collection.collection[0] }, collection.SpendAll().GetRange(0, 1));
    }
}

public class WeightedRandomTests
{
    [Fact]
    public void SelectPicksByWeight()
    {
        var never = new WeightedRandom<string>();
        never.AddChoice("zero", 0);
        never.AddChoice("five", 5);
        // A choice with weight 0 is never picked in 50 draws.
        Assert.All(never.SelectMultiple(50), value => Assert.Equal("five", value));

        UnityEngine.Random.InitState(11);
        var quarter = new WeightedRandom<string>();
        quarter.AddChoices(new WeightedRandomChoice<string>("one", 1), new WeightedRandomChoice<string>("three", 3));
        int ones = Array.FindAll(quarter.SelectMultiple(4000), value => value == "one").Length;
        // Weights 1 and 3 give "one" a quarter chance, about 1000 of 4000 draws, and the range
        // allows spread around that for the fixed seed.
        Assert.InRange(ones, 850, 1150);
        Assert.Null(new WeightedRandom<string>().Select());
    }
}
