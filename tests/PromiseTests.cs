/*
 * Drives simulated game time to check when each promise and tween wait stops being pending or lets
 * its caller resume. PromiseClock waits are checked step by step. PromiseHelpers are checked
 * synchronously. WaitForTween is checked through tasks the test host awaits, so each assertion is
 * timed against the step that should finish its wait.
 */
using System.Collections;
using System.Threading.Tasks;
using DG.Tweening;
using RSG;
using UnityAsync;
using UnityEngine;
using Xunit;

namespace BeastBreaker.Tests;

public class PromiseTests
{
    [Fact]
    public void PromiseClockWaitResolvesOnceThatMuchGameTimePassed()
    {
        float start = Time.time;
        var wait = PromiseClock.Wait(1f);
        Host.StepUntil(() => !wait.IsPending());
        Assert.Equal(1f, Time.time - start, 3);
    }

    [Fact]
    public void PromiseClockWaitsAFrameOrForACondition()
    {
        var frame = PromiseClock.WaitOneFrame();
        Assert.True(frame.IsPending());
        Engine.Step(0.25f);
        Assert.False(frame.IsPending());

        Assert.False(PromiseClock.WaitUntil(() => true).IsPending());
        bool ready = false;
        var until = PromiseClock.WaitUntil(() => ready);
        Engine.Step(0.25f);
        // Setting the flag between steps is not enough, because the condition is only checked
        // again on the next step, so the promise stays pending until then.
        ready = true;
        Assert.True(until.IsPending());
        Engine.Step(0.25f);
        Assert.False(until.IsPending());
    }

    [Fact]
    public void ResolvePromiseYieldsWhileThePromiseIsPending()
    {
        var promise = new Promise();
        bool done = false;
        IEnumerator Wait()
        {
            yield return PromiseClock.ResolvePromise(promise);
            done = true;
        }
        PromiseClock.I.StartCoroutine(Wait());
        Host.Steps(3);
        Assert.False(done);

        promise.Resolve();
        Engine.Step(0.25f);
        Assert.True(done);
    }

    [Fact]
    public void PromiseHelpers()
    {
        Assert.Empty(BeastBreaker.PromiseHelpers.GetNewSequence());
        Assert.True(new Promise().IsPending());
        // IsPending on a null promise is expected to return false and log exactly one error
        // instead of throwing.
        Assert.Single(Host.Logs(LogType.Error, () => Assert.False(((Promise)null).IsPending())));
        Assert.Equal(new[] { "hello" }, Host.Logs(LogType.Log, () => BeastBreaker.PromiseHelpers.Log("hello")));

        int calls = 0;
        bool resolved = false;
        BeastBreaker.PromiseHelpers.Invoke(() => calls++).Then(() => resolved = true);
        BeastBreaker.PromiseHelpers.Invoke<int>(value => calls += value, 10);
        // One call from the parameterless Invoke plus the value 10 passed to the generic Invoke
        // gives 1 + 10 = 11.
        Assert.Equal(11, calls);
        Assert.True(resolved);
        resolved = false;
        BeastBreaker.PromiseHelpers.Invoke(null).Then(() => resolved = true);
        Assert.True(resolved);
    }

    [Fact]
    public void WaitForTweenContinuesInTheFrameTheTweenCompletes()
    {
        float value = 0, start = Time.time, continued = -1;
        var tween = DOTween.To(() => value, x => value = x, 1f, 1f);
        Host.Start(async () => { await new WaitForTween(tween); continued = Time.time; });

        Host.StepUntil(() => continued >= 0);

        Assert.Equal(1f, value);
        // The continuation must record the time of the frame in which the one-second tween ends,
        // not a later frame.
        Assert.Equal(1f, continued - start, 3);
    }

    [Fact]
    public void WaitForTweenDoesNotWaitForANullOrKilledTween()
    {
        var killed = DOTween.To(() => 0, x => { }, 1f, 100f);
        killed.Kill();
        int resumed = 0;
        Host.Start(async () => { await new WaitForTween(null); resumed++; });
        Host.Start(async () => { await new WaitForTween(killed); resumed++; });

        // One step is enough for both awaits to resume, since neither the null tween nor the
        // killed 100-second tween is waited on.
        Engine.Step(0.25f);

        Assert.Equal(2, resumed);
    }
}
