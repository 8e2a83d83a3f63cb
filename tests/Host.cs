using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BeastBreaker.Tests;

/// <summary>
/// Plays the engine's part for the tests: the frame loop runs on the test's own thread.
/// </summary>
public static class Host
{
    /// <summary>
    /// Starts async work on the engine's context, so its continuations run in Engine.Step.
    /// </summary>
    public static Task Start(Func<Task> start)
    {
        SynchronizationContext.SetSynchronizationContext(Engine.synchronizationContext);
        return start();
    }

    public static void StepUntil(Func<bool> done, float deltaTime = 0.25f)
    {
        for (int frame = 0; !done(); frame++)
        {
            Assert.True(frame < 400, "still waiting after 400 frames");
            Engine.Step(deltaTime);
        }
    }

    /// <summary>
    /// Steps frames until the task completes, then rethrows what faulted it.
    /// </summary>
    public static void Complete(Task task)
    {
        StepUntil(() => task.IsCompleted);
        task.GetAwaiter().GetResult();
    }

    public static void Steps(int frames, float deltaTime = 0.25f)
    {
        for (int i = 0; i < frames; i++)
            Engine.Step(deltaTime);
    }

    /// <summary>
    /// What the action logged with that type.
    /// </summary>
    public static List<string> Logs(LogType type, Action action)
    {
        var logs = new List<string>();
        Application.LogCallback callback = (condition, stackTrace, logType) =>
        {
            if (logType == type)
                logs.Add(condition);
        };
        Application.logMessageReceived += callback;
        try
        {
            action();
        }
        finally
        {
            Application.logMessageReceived -= callback;
        }
        return logs;
    }
}
