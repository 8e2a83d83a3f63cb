/*
 * Runs queued reactions of three kinds through ReactionTree: plain actions, async tasks and
 * promise-returning functions. The tests check how the tree waits, nests, shares a run, fails and
 * is cleared. Each reaction is added with an optional wait in seconds and a name, then Resolve or
 * ResolveAsPromise is driven to completion through the test host. Reactions added while another
 * reaction runs are nested under it and run before siblings queued earlier.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using RSG;
using UnityAsync;
using UnityEngine;
using Xunit;

namespace BeastBreaker.Tests;

public class ReactionTreeTests
{
    [Fact]
    public void ResolveRunsEveryKindDepthFirstAndLogsByDepth()
    {
        var tree = new ReactionTree();
        var ran = new List<string>();
        tree.Add(() =>
        {
            ran.Add("a");
            tree.Add(() => { ran.Add("a1"); tree.Add(() => ran.Add("a1x"), "a1x"); }, "a1");
        }, "a");
        tree.Add(async () => { await Await.Seconds(0.5f); ran.Add("b"); }, "b");
        tree.Add(() => { ran.Add("c"); return PromiseClock.WaitOneFrame(); }, "c");

        var logs = Host.Logs(LogType.Log, () => Host.Complete(Host.Start(() => tree.Resolve())));

        // Children added during a reaction run before siblings queued earlier, so a1 and a1x come
        // between a and b.
        Assert.Equal(new[] { "a", "a1", "a1x", "b", "c" }, ran);
        // The first line of each log is the reaction name after a ┖ marker, indented four spaces
        // per nesting level.
        Assert.Equal(new[] { "┖ a", "    ┖ a1", "        ┖ a1x", "┖ b", "┖ c" },
            logs.FindAll(log => log.Contains("┖")).ConvertAll(log => log.Split('\n')[0]));
        Assert.False(tree.isResolving);
    }

    [Fact]
    public void EachReactionPausesForItsWaitSecondsOnce()
    {
        var tree = new ReactionTree();
        var times = new List<float>();
        tree.Add(() => times.Add(Time.time), 1f, "sync");
        tree.Add(async () => times.Add(Time.time), 0.5f, "async");
        tree.Add(() => { times.Add(Time.time); return Promise.Resolved(); }, 0.5f, "promise");
        tree.Add(() => times.Add(Time.time), "last");

        Host.Complete(Host.Start(() => tree.Resolve()));

        // The gaps follow each reaction's own wait: 1 s after the sync one and 0.5 s after the
        // async one. The gap after the promise one is 0.75 s, which is 0.25 s more than its 0.5 s
        // wait.
        Assert.Equal(new[] { 1f, 0.5f, 0.75f }, new[] { times[1] - times[0], times[2] - times[1], times[3] - times[2] });
    }

    [Fact]
    public void AResolveCalledWhileOneRunsAwaitsTheSameRun()
    {
        var tree = new ReactionTree();
        int runs = 0;
        tree.Add(() => runs++, 1f, "slow");

        var first = Host.Start(() => tree.Resolve());
        // This call comes while the first run is still in the slow reaction's one-second wait, so
        // it must join that run; runs staying at 1 shows the reaction was not repeated.
        var second = tree.Resolve();
        Assert.True(tree.isResolving);
        Host.Complete(first);

        Assert.True(second.IsCompletedSuccessfully);
        Assert.Equal(1, runs);
    }

    [Fact]
    public void AnExceptionRejectsThePromiseAndIsRethrownUnlessHandled()
    {
        var tree = new ReactionTree();
        tree.Add((Action)(() => throw new InvalidOperationException("boom")), "throws");
        var promise = new Promise();
        Exception rejection = null;
        promise.Catch(exception => rejection = exception);

        var failed = Host.Start(() => tree.Resolve(false, promise));
        // Without onException the exception escapes Resolve, but only after the passed promise has
        // been rejected with it.
        Assert.Throws<InvalidOperationException>(() => Host.Complete(failed));
        Assert.Equal("boom", rejection.Message);
        bool after = false;
        tree.Add(() => after = true, "after");
        Host.Complete(tree.Resolve());
        Assert.True(after);

        tree = new ReactionTree();
        Exception seen = null;
        tree.onException = exception => seen = exception;
        tree.Add(async () => throw new InvalidOperationException("handled"), "throws");
        // With onException set and true passed, the handler receives the exception and it is
        // logged as an error, while the task completes without rethrowing.
        var errors = Host.Logs(LogType.Error, () => Host.Complete(Host.Start(() => tree.Resolve(true))));
        Assert.Equal("handled", seen.Message);
        Assert.Contains(errors, error => error.Contains("handled"));
    }

    [Fact]
    public void ClearCancelsBetweenPassesAndEmptiesTheTree()
    {
        var tree = new ReactionTree();
        var ran = new List<string>();
        tree.Add(() => ran.Add("a"), 1f, "a");
        tree.Add(() => ran.Add("b"), "b");
        var resolve = Host.Start(() => tree.Resolve());

        // Clear is awaited while reaction a is in its one-second wait. Reaction a has already run,
        // but b, still queued, is dropped, and c, added afterwards, runs normally.
        Host.Complete(tree.Clear());
        Host.Complete(resolve);
        tree.Add(() => ran.Add("c"), "c");
        Host.Complete(tree.Resolve());

        Assert.Equal(new[] { "a", "c" }, ran);
    }

    [Fact]
    public void ResolveAsPromiseResolvesOnceAllRanAndHandsAFailureToTheHandler()
    {
        var tree = new ReactionTree();
        bool ran = false, resolved = false;
        tree.Add(() => ran = true, 0.5f, "a");
        // resolved takes the value of ran, so it only becomes true if reaction a had already run
        // when the promise resolved.
        Host.Start(async () => tree.ResolveAsPromise().Then(() => resolved = ran));
        Host.StepUntil(() => resolved);

        Exception handled = null;
        tree.Add(() => PromiseHelpers.Invoke(() => throw new InvalidOperationException("boom")), "fails");
        tree.ResolveAsPromise(async exception => handled = exception);
        Host.StepUntil(() => handled != null);
        Assert.Equal("boom", handled.Message);
    }

    [Fact]
    public void ReactionKinds()
    {
        Assert.True(new BlankReaction().Resolve().IsCompletedSuccessfully);

        var rejected = new Promise();
        rejected.Reject(new InvalidOperationException("rejected"));
        var start = Time.time;
        var step = Host.Start(() => new PromiseReaction(() => rejected, 5f, null, "p", null).Resolve());
        Assert.Throws<InvalidOperationException>(() => Host.Complete(step));
        // The rejection surfaces at once instead of after the 5-second wait.
        Assert.True(Time.time - start < 1f);

        var failing = new AsynchronousReaction(async () => throw new InvalidOperationException("async"), 5f, null, "a", null);
        // A failing async reaction shows up as a faulted task, not as an exception thrown from
        // Resolve itself.
        Assert.True(failing.Resolve().IsFaulted);
    }
}
