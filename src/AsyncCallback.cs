/*
 * Holds an ordered list of handlers, each either a plain delegate or one returning a Task, and
 * runs them one after another when raised, waiting for each to finish before starting the next.
 * Four classes repeat the same design for zero to three arguments. Handlers are attached with Add
 * or +=, detached with Remove or -=, and stored in a private struct that turns a plain delegate
 * into an already completed Task, so Invoke can await every handler the same way. Each class owns
 * its own list, and Invoke reads a snapshot of it.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BeastBreaker
{
    /// <summary>
    /// Same as a normal Action but supports awaitable callbacks.
    /// Use this whenever you're implementing an event.
    /// </summary>
    public class AsyncCallback
    {
        /// <summary>
        /// Handlers are kept in the order they were added; duplicates are kept as separate entries,
        /// so a delegate added twice runs twice per Invoke.
        /// </summary>
        private List<Callback> callbacks;

        public AsyncCallback()
        {
            callbacks = new List<Callback>();
        }

        /// <summary>
        /// Runs handlers in insertion order, one at a time, awaiting each returned Task before the
        /// next starts. If a handler throws or its task faults, the await rethrows and the
        /// remaining handlers in this call are skipped. With no handlers, the returned task
        /// completes without running anything.
        /// </summary>
        public async Task Invoke()
        {
            // Make a copy in case the collection is modified while awaiting
            List<Callback> copyOfCallbacks = new List<Callback>(callbacks);

            // Await on each callback
            foreach (Callback callback in copyOfCallbacks)
            {
                // Handlers added during this await wait until the next Invoke; handlers removed
                // during it still run this time, since the loop walks the snapshot.
                await callback.Invoke();
            }
        }

        /// <summary>
        /// Wraps the awaitable handler; nothing checks for an existing equal entry, so repeated
        /// adds stack up.
        /// </summary>
        public void Add(Func<Task> callback)
        {
            callbacks.Add(new Callback(callback));
        }
        public void Add(Action callback)
        {
            callbacks.Add(new Callback(callback));
        }

        /// <summary>
        /// Scans from the end, so the most recently added equal delegate is the one taken out, and
        /// stops after one removal. For example, adding h twice and then removing it once leaves
        /// one h that still runs. Matching uses delegate equality (same method and target) against
        /// async entries only. A lambda written out again elsewhere is a different method and won't
        /// match.
        /// </summary>
        public bool Remove(Func<Task> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].asyncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Uses the same reverse search over entries added as plain delegates; returns false when
        /// none matches, leaving the list unchanged.
        /// </summary>
        public bool Remove(Action callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].syncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }

        // Operator overloads

        public static AsyncCallback operator +(AsyncCallback a, Func<Task> b)
        {
            // A null left operand gets a fresh instance, so evt += handler works on a field that
            // was never constructed; the compound assignment stores the returned object back into
            // the field.
            if (a == null)
            {
                a = new AsyncCallback();
            }

            a.Add(b);

            return a;
        }
        public static AsyncCallback operator +(AsyncCallback a, Action b)
        {
            if (a == null)
            {
                a = new AsyncCallback();
            }

            a.Add(b);

            return a;
        }

        public static AsyncCallback operator -(AsyncCallback a, Func<Task> b)
        {
            // Removing from a null instance does nothing and yields null, and Remove's result is
            // dropped, so -= with a handler that was never added has no effect and reports
            // nothing.
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }
        public static AsyncCallback operator -(AsyncCallback a, Action b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }

        /// <summary>
        /// Pairs the two handler shapes in one list entry; each constructor sets exactly one field
        /// and leaves the other null, and Invoke uses that to pick the call path.
        /// </summary>
        private readonly struct Callback
        {
            public Func<Task> asyncCallback { get; }
            public Action syncCallback { get; }

            public Callback(Func<Task> callback)
            {
                this.asyncCallback = callback;
                this.syncCallback = null;
            }
            public Callback(Action callback)
            {
                this.asyncCallback = null;
                this.syncCallback = callback;
            }

            /// <summary>
            /// An awaitable handler's own Task is returned as is; a plain handler runs right here,
            /// and an exception it throws propagates out of the awaiting Invoke just as a faulted
            /// task would.
            /// </summary>
            public Task Invoke()
            {
                if (this.asyncCallback != null)
                    return this.asyncCallback();
                else
                {
                    this.syncCallback();
                    return Task.CompletedTask;
                }
            }
        }
    }

    /// <summary>
    /// The single value given to Invoke is passed unchanged to every handler in turn.
    /// </summary>
    public class AsyncCallback<T>
    {
        private List<Callback<T>> callbacks;

        public AsyncCallback()
        {
            callbacks = new List<Callback<T>>();
        }

        /// <summary>
        /// Uses the same sequential await as the argument-free version; one val is shared by all
        /// handlers, so a reference-type value changed by an earlier handler is seen changed by
        /// later ones.
        /// </summary>
        public async Task Invoke(T val)
        {
            // Make a copy in case the collection is modified while awaiting
            List<Callback<T>> copyOfCallbacks = new List<Callback<T>>(callbacks);

            // Await on each callback
            foreach (Callback<T> callback in copyOfCallbacks)
            {
                await callback.Invoke(val);
            }
        }

        public void Add(Func<T, Task> callback)
        {
            callbacks.Add(new Callback<T>(callback));
        }
        public void Add(Action<T> callback)
        {
            callbacks.Add(new Callback<T>(callback));
        }

        /// <summary>
        /// Removes at most one entry, the last equal one; false means no awaitable entry matched.
        /// </summary>
        public bool Remove(Func<T, Task> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].asyncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }
        public bool Remove(Action<T> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].syncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }

        // Operator overloads

        public static AsyncCallback<T> operator +(AsyncCallback<T> a, Func<T, Task> b)
        {
            // Creates the instance on the first +=, so a null field needs no explicit
            // construction.
            if (a == null)
            {
                a = new AsyncCallback<T>();
            }

            a.Add(b);

            return a;
        }
        public static AsyncCallback<T> operator +(AsyncCallback<T> a, Action<T> b)
        {
            if (a == null)
            {
                a = new AsyncCallback<T>();
            }

            a.Add(b);

            return a;
        }

        public static AsyncCallback<T> operator -(AsyncCallback<T> a, Func<T, Task> b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }
        public static AsyncCallback<T> operator -(AsyncCallback<T> a, Action<T> b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }

        /// <summary>
        /// Is used with U set to the outer T, so the stored delegates take the same argument type
        /// that Invoke receives.
        /// </summary>
        private readonly struct Callback<U>
        {
            public Func<U, Task> asyncCallback { get; }
            public Action<U> syncCallback { get; }
            
            public Callback(Func<U, Task> callback)
            {
                this.asyncCallback = callback;
                this.syncCallback = null;
            }
            public Callback(Action<U> callback)
            {
                this.asyncCallback = null;
                this.syncCallback = callback;
            }

            /// <summary>
            /// Returns the awaitable handler's task unchanged, or runs the plain one with val and
            /// hands back a completed task.
            /// </summary>
            public Task Invoke(U val)
            {
                if (this.asyncCallback != null)
                    return this.asyncCallback(val);
                else
                {
                    this.syncCallback(val);
                    return Task.CompletedTask;
                }
            }
        }
    }

    public partial class AsyncCallback<T1, T2>
    {
        private List<Callback<T1, T2>> callbacks;

        public AsyncCallback()
        {
            this.callbacks = new List<Callback<T1, T2>>();
        }

        /// <summary>
        /// Passes both values, in the same order, to each handler; awaiting one handler at a time
        /// keeps their side effects ordered.
        /// </summary>
        public async Task Invoke(T1 val1, T2 val2)
        {
            // Make a copy in case the collection is modified while awaiting
            List<Callback<T1, T2>> copyOfCallbacks = new List<Callback<T1, T2>>(this.callbacks);

            // Await on each callback
            foreach (Callback<T1, T2> callback in copyOfCallbacks)
            {
                await callback.Invoke(val1, val2);
            }
        }

        public void Add(Func<T1, T2, Task> callback)
        {
            callbacks.Add(new Callback<T1, T2>(callback));
        }
        public void Add(Action<T1, T2> callback)
        {
            callbacks.Add(new Callback<T1, T2>(callback));
        }

        /// <summary>
        /// Removes only the most recently added matching awaitable handler; false if none.
        /// </summary>
        public bool Remove(Func<T1, T2, Task> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].asyncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Plain-delegate counterpart of the Remove above, with the same last-match, single-removal
        /// rule.
        /// </summary>
        public bool Remove(Action<T1, T2> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].syncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }

        // Operator overloads

        public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> a, Func<T1, T2, Task> b)
        {
            if (a == null)
            {
                a = new AsyncCallback<T1, T2>();
            }

            a.Add(b);

            return a;
        }
        public static AsyncCallback<T1, T2> operator +(AsyncCallback<T1, T2> a, Action<T1, T2> b)
        {
            if (a == null)
            {
                a = new AsyncCallback<T1, T2>();
            }

            a.Add(b);

            return a;
        }

        /// <summary>
        /// A null instance stays null; otherwise the same instance comes back with at most one
        /// matching entry gone.
        /// </summary>
        public static AsyncCallback<T1, T2> operator -(AsyncCallback<T1, T2> a, Func<T1, T2, Task> b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }
        public static AsyncCallback<T1, T2> operator -(AsyncCallback<T1, T2> a, Action<T1, T2> b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }

        private readonly struct Callback<U1, U2>
        {
            public Func<U1, U2, Task> asyncCallback { get; }
            public Action<U1, U2> syncCallback { get; }

            public Callback(Func<U1, U2, Task> callback)
            {
                this.asyncCallback = callback;
                this.syncCallback = null;
            }
            public Callback(Action<U1, U2> callback)
            {
                this.asyncCallback = null;
                this.syncCallback = callback;
            }

            /// <summary>
            /// Exactly one of the two delegates is non-null here, set by whichever constructor
            /// built the entry.
            /// </summary>
            public Task Invoke(U1 val1, U2 val2)
            {
                if (this.asyncCallback != null)
                    return this.asyncCallback(val1, val2);
                else
                {
                    this.syncCallback(val1, val2);
                    return Task.CompletedTask;
                }
            }
        }
    }

    public partial class AsyncCallback<T1, T2, T3>
    {
        /// <summary>
        /// Three-argument variant with the same ordered list and snapshot-on-invoke behavior.
        /// </summary>
        private List<Callback<T1, T2, T3>> callbacks;

        public AsyncCallback()
        {
            this.callbacks = new List<Callback<T1, T2, T3>>();
        }

        /// <summary>
        /// Example: with handlers A (async, awaiting a delay) then B (plain), Invoke(x, y, z)
        /// starts A, waits for its task to finish, then calls B, and the returned task completes
        /// after B returns.
        /// </summary>
        public async Task Invoke(T1 val1, T2 val2, T3 val3)
        {
            // Make a copy in case the collection is modified while awaiting
            List<Callback<T1, T2, T3>> copyOfCallbacks = new List<Callback<T1, T2, T3>>(this.callbacks);

            // Await on each callback
            foreach (Callback<T1, T2, T3> callback in copyOfCallbacks)
            {
                await callback.Invoke(val1, val2, val3);
            }
        }

        public void Add(Func<T1, T2, T3, Task> callback)
        {
            callbacks.Add(new Callback<T1, T2, T3>(callback));
        }
        public void Add(Action<T1, T2, T3> callback)
        {
            callbacks.Add(new Callback<T1, T2, T3>(callback));
        }

        /// <summary>
        /// The search runs from the end of the list; the first hit, which is the newest matching
        /// registration, is removed and the method returns.
        /// </summary>
        public bool Remove(Func<T1, T2, T3, Task> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].asyncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }
        public bool Remove(Action<T1, T2, T3> callback)
        {
            for (int a = callbacks.Count - 1; a >= 0; a--)
            {
                if (callbacks[a].syncCallback == callback)
                {
                    callbacks.RemoveAt(a);
                    return true;
                }
            }
            return false;
        }

        // Operator overloads

        public static AsyncCallback<T1, T2, T3> operator +(AsyncCallback<T1, T2, T3> a, Func<T1, T2, T3, Task> b)
        {
            if (a == null)
            {
                a = new AsyncCallback<T1, T2, T3>();
            }

            a.Add(b);

            return a;
        }
        public static AsyncCallback<T1, T2, T3> operator +(AsyncCallback<T1, T2, T3> a, Action<T1, T2, T3> b)
        {
            if (a == null)
            {
                a = new AsyncCallback<T1, T2, T3>();
            }

            a.Add(b);

            return a;
        }

        public static AsyncCallback<T1, T2, T3> operator -(AsyncCallback<T1, T2, T3> a, Func<T1, T2, T3, Task> b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }
        public static AsyncCallback<T1, T2, T3> operator -(AsyncCallback<T1, T2, T3> a, Action<T1, T2, T3> b)
        {
            if (a != null)
            {
                a.Remove(b);
            }

            return a;
        }

        /// <summary>
        /// Entries are readonly structs copied into the snapshot list by value, which is cheap
        /// because each holds only two delegate references.
        /// </summary>
        private readonly struct Callback<U1, U2, U3>
        {
            public Func<U1, U2, U3, Task> asyncCallback { get; }
            public Action<U1, U2, U3> syncCallback { get; }

            public Callback(Func<U1, U2, U3, Task> callback)
            {
                this.asyncCallback = callback;
                this.syncCallback = null;
            }
            public Callback(Action<U1, U2, U3> callback)
            {
                this.asyncCallback = null;
                this.syncCallback = callback;
            }

            /// <summary>
            /// Arguments are forwarded in declaration order; a plain handler finishes before this
            /// returns.
            /// </summary>
            public Task Invoke(U1 val1, U2 val2, U3 val3)
            {
                if (this.asyncCallback != null)
                    return this.asyncCallback(val1, val2, val3);
                else
                {
                    this.syncCallback(val1, val2, val3);
                    return Task.CompletedTask;
                }
            }
        }
    }
}
