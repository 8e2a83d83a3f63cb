using RSG;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace BeastBreaker
{
    public static class PromiseHelpers
    {
        /// <summary>
        /// Creates a new empty queue for a sequence of promises
        /// </summary>
        public static List<Func<IPromise>> GetNewSequence()
        {
            return new List<Func<IPromise>>();
        }

        /// <summary>
        /// Returns true if the promise is still processing
        /// </summary>
        public static bool IsPending(this Promise p)
        {
            // A null promise counts as not pending, so a caller's wait loop ends rather than
            // spinning.
            if (p == null)
                Debug.LogError("This isn't a real Promise?");
            return p != null && p.CurState == PromiseState.Pending;
        }

        /// <summary>
        /// Wrapper for Debug.Log that returns a resolved promise
        /// </summary>
        public static IPromise Log(string text, UnityEngine.Object context = null)
        {
            Debug.Log(text, context);
            return Promise.Resolved();
        }

        /// <summary>
        /// Wrapper to invoke an action that returns a resolved promise
        /// </summary>
        public static IPromise Invoke(Action action)
        {
            // A null action is skipped and the promise still resolves.
            if (action != null)
                action.Invoke();
            return Promise.Resolved();
        }

        /// <summary>
        /// Wrapper to invoke an action with an argument that returns a resolved promise
        /// </summary>
        public static IPromise Invoke<T>(Action<T> action, T argument)
        {
            if (action != null)
                action.Invoke(argument);
            return Promise.Resolved();
        }
    }
}
