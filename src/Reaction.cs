/*
 * Defines steps that can be awaited in turn. Each Reaction wraps one piece of work, either a plain
 * action, a Task-returning function or an RSG promise factory, plus a delay to hold after it.
 * Resolve runs the work and then, when waitSeconds is positive, waits that long through
 * UnityAsync. Every reaction also records a parent, a queue of child reactions that starts empty,
 * a description and a Unity object for context; none of these are read by any Resolve here.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;

namespace BeastBreaker
{
    public abstract class Reaction
    {
        /// <summary>
        /// Completes once the step and its trailing delay are done; an exception from the step
        /// faults the returned task.
        /// </summary>
        public abstract Task Resolve();

        public Reaction parent { get; private set; }
        public Queue<Reaction> reactions { get; private set; }
        public string description { get; private set; }
        public UnityEngine.Object context { get; private set; }

        public float waitSeconds { get; private set; }

        public Reaction(float waitSeconds, Reaction parent, string description, UnityEngine.Object context)
        {
            this.parent = parent;
            this.reactions = new Queue<Reaction>();
            this.description = description;
            this.context = context;

            this.waitSeconds = waitSeconds;
        }
    }

    public class BlankReaction : Reaction
    {
        public BlankReaction() : base(0f, null, null, null) { }

        /// <summary>
        /// Finishes at once; with no work and zero delay, it serves as an empty step.
        /// </summary>
        public async override Task Resolve()
        {
        }
    }

    public class SynchronousReaction : Reaction
    {
        private Action callback;

        public SynchronousReaction(Action callback, float waitSeconds, Reaction parent, string description, UnityEngine.Object context) : base(waitSeconds, parent, description, context)
        {
            this.callback = callback;
        }

        public async override Task Resolve()
        {
            callback();

            // A waitSeconds of zero or less skips the delay entirely.
            if (waitSeconds > 0)
            {
                await UnityAsync.Await.Seconds(waitSeconds);
            }
        }
    }

    public class AsynchronousReaction : Reaction
    {
        private Func<Task> callback;

        public AsynchronousReaction(Func<Task> callback, float waitSeconds, Reaction parent, string description, UnityEngine.Object context) : base(waitSeconds, parent, description, context)
        {
            this.callback = callback;
        }

        public async override Task Resolve()
        {
            // The delay starts only after the callback's task completes; a fault here skips the
            // delay.
            await callback();

            if (waitSeconds > 0)
            {
                await UnityAsync.Await.Seconds(waitSeconds);
            }
        }
    }

    public class PromiseReaction : Reaction
    {
        private Func<RSG.IPromise> callback;

        public PromiseReaction(Func<RSG.IPromise> callback, float waitSeconds, Reaction parent, string description, UnityEngine.Object context) : base(waitSeconds, parent, description, context)
        {
            this.callback = callback;
        }

        public async override Task Resolve()
        {
            bool promiseIsResolved = false;
            Exception exceptionFromPromise = null;

            RSG.IPromise promise = callback();
            // Resolution sets a flag and rejection stores the exception, turning the
            // callback-style promise into state that the await below can poll.
            promise.Then(() => { promiseIsResolved = true; })
                .Catch(delegate (Exception exception) { exceptionFromPromise = exception; });

            // UnityAsync checks this until either outcome is recorded; a promise that never
            // settles keeps this await pending.
            await Await.Until(() => { return (promiseIsResolved || exceptionFromPromise != null); });

            // Rethrows the rejection so the returned task faults and the later delay is skipped.
            if (exceptionFromPromise != null)
                throw exceptionFromPromise;

            if (waitSeconds > 0)
            {
                await UnityAsync.Await.Seconds(waitSeconds);
            }
        }
    }

}
