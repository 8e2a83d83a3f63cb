/*
 * Turns Unity frame timing into RSG promises. Each static helper creates a pending promise and
 * starts a coroutine on a lazily created PromiseClock that survives scene loads; the coroutine
 * resolves the promise when its wait ends. ResolvePromise goes the other way, letting a coroutine
 * yield until a promise is no longer pending.
 */
using RSG;
using System;
using System.Collections;
using UnityEngine;

namespace BeastBreaker
{
    public class PromiseClock : MonoBehaviour
    {
        private static PromiseClock _I;

        public static PromiseClock I
        {
            get
            {
                if (_I == null)
                {
                    var go = new GameObject("PromiseClock");
                    DontDestroyOnLoad(go);
                    _I = go.AddComponent<PromiseClock>();
                }

                return _I;
            }
        }

        /// <summary>
        /// Returns a promise which will be resolved after the given seconds
        /// </summary>
        public static Promise Wait(float seconds)
        {
            var p = new Promise();
            I.StartCoroutine(I.WaitInternal(seconds, p));
            return p;
        }

        protected IEnumerator WaitInternal(float seconds, Promise promise)
        {
            // WaitForSeconds counts scaled game time, so a zero time scale keeps the promise
            // pending.
            yield return new WaitForSeconds(seconds);
            promise.Resolve();
        }

        /// <summary>
        /// Returns a promise which will be resolved next frame
        /// </summary>
        public static Promise WaitOneFrame()
        {
            var p = new Promise();
            I.StartCoroutine(I.WaitOneFrameInternal(p));
            return p;
        }

        protected IEnumerator WaitOneFrameInternal(Promise promise)
        {
            yield return null;
            promise.Resolve();
        }

        public static Promise WaitUntil(Func<bool> conditionCallback)
        {
            var p = new Promise();
            I.StartCoroutine(I.WaitUntilInternal(conditionCallback, p));
            return p;
        }

        protected IEnumerator WaitUntilInternal(Func<bool> conditionCallback, Promise promise)
        {
            // The condition is first checked when StartCoroutine runs, so a condition that is
            // already true resolves the promise before WaitUntil returns; after that it is polled
            // once per frame.
            while (!conditionCallback())
                yield return null;
            promise.Resolve();
        }

        public static IEnumerator ResolvePromise(Promise promise)
        {
            // Stops waiting on resolve or reject alike, and at once for a null promise, since
            // IsPending returns false then.
            while (promise.IsPending())
                yield return null;
        }
    }    
}
