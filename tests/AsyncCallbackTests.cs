/*
 * Checks AsyncCallback and its one-, two- and three-argument forms: handlers, sync or async, run
 * in the order they were added, each awaited before the next starts. Removal picks the most recent
 * match, and a throwing handler faults the task that Invoke returns.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xunit;

namespace BeastBreaker.Tests;

public class AsyncCallbackTests
{
    [Fact]
    public void HandlersRunInOrderEachAwaitedBeforeTheNext()
    {
        var log = new List<string>();
        var gate = new TaskCompletionSource<bool>();
        // Starting from null shows that += accepts a null callback.
        AsyncCallback callback = null;
        callback += async () => { log.Add("first"); await gate.Task; log.Add("first done"); };
        callback += () => log.Add("second");

        // Invoke pauses at the first handler's await, so the second handler has not run yet.
        var invoke = Host.Start(() => callback.Invoke());
        Assert.Equal(new[] { "first" }, log);
        gate.SetResult(true);

        // Setting the gate alone finishes Invoke, with no frame stepped.
        Assert.True(invoke.IsCompletedSuccessfully);
        Assert.Equal(new[] { "first", "first done", "second" }, log);
    }

    [Fact]
    public void EveryArityPassesItsValuesToEachHandlerInOrder()
    {
        var log = new List<string>();
        AsyncCallback<int> one = null;
        one += async a => log.Add($"async {a}");
        one += a => log.Add($"sync {a}");
        AsyncCallback<int, string> two = null;
        two += async (a, b) => log.Add($"async {a}{b}");
        two += (a, b) => log.Add($"sync {a}{b}");
        AsyncCallback<int, string, bool> three = null;
        three += async (a, b, c) => log.Add($"async {a}{b}{c}");
        three += (a, b, c) => log.Add($"sync {a}{b}{c}");

        one.Invoke(1).Wait();
        two.Invoke(2, "x").Wait();
        three.Invoke(3, "y", true).Wait();

        Assert.Equal(new[] { "async 1", "sync 1", "async 2x", "sync 2x", "async 3yTrue", "sync 3yTrue" }, log);
    }

    [Fact]
    public void RemoveTakesTheMostRecentMatchOnlyAndSaysFalseWhenNone()
    {
        var log = new List<string>();
        Func<Task> async0 = async () => log.Add("async0");
        Action sync0 = () => log.Add("sync0");
        Action<int> sync1 = a => log.Add("sync1");
        Func<int, int, Task> async2 = async (a, b) => log.Add("async2");
        Func<int, int, int, Task> async3 = async (a, b, c) => log.Add("async3");
        Action<int, int, int> sync3 = (a, b, c) => log.Add("sync3");
        // zero holds async0, sync0, async0; three holds async3, sync3, async3.
        var zero = new AsyncCallback() + async0 + sync0 + async0;
        var one = new AsyncCallback<int>() + sync1;
        var two = new AsyncCallback<int, int>() + async2;
        var three = new AsyncCallback<int, int, int>() + async3 + sync3 + async3;

        // Removing the last async0 leaves async0 then sync0, which the log order shows; removing
        // the first would have logged sync0 first.
        zero -= async0;
        Assert.True(three.Remove(async3));
        Assert.True(three.Remove(sync3));
        Assert.False(three.Remove(sync3));
        // A new lambda with the same body is a different delegate, so nothing matches and sync1
        // stays.
        Assert.False(one.Remove(a => log.Add("sync1")));
        Assert.True(two.Remove(async2));
        Assert.False(two.Remove(async2));
        zero.Invoke().Wait();
        one.Invoke(0).Wait();
        two.Invoke(0, 0).Wait();
        three.Invoke(0, 0, 0).Wait();

        // What remains: async0 and sync0, sync1, nothing in two, and the first async3.
        Assert.Equal(new[] { "async0", "sync0", "sync1", "async3" }, log);
    }

    [Fact]
    public void AThrowingHandlerFaultsInvokeAndStopsTheRest()
    {
        bool ran = false;
        var callback = new AsyncCallback<int, int, int>();
        // The cast picks the synchronous handler type, since a lambda that only throws fits either
        // delegate type.
        callback += (Action<int, int, int>)((a, b, c) => throw new InvalidOperationException("boom"));
        callback += (a, b, c) => ran = true;

        var invoke = callback.Invoke(1, 2, 3);

        // Invoke returns a faulted task instead of throwing; its Exception wraps the original
        // exception.
        Assert.IsType<InvalidOperationException>(invoke.Exception.InnerException);
        Assert.False(ran);
    }
}
