// Stand-in for the RSG promise library: handlers run once a promise settles (at once if it has),
// Then and Catch return a new promise, a rejection passes down the chain to the next Catch, a
// throwing handler rejects the next promise, and settling a promise twice throws.
using System;
using System.Collections.Generic;

namespace RSG
{
    public enum PromiseState { Pending, Rejected, Resolved }

    public interface IPromise
    {
        IPromise Then(Action onResolved);
        IPromise Catch(Action<Exception> onRejected);
    }

    public abstract class PromiseBase
    {
        readonly List<Action> handlers = new List<Action>();
        Exception rejection;

        public PromiseState CurState { get; private set; }

        public void Reject(Exception exception) => Settle(PromiseState.Rejected, exception);

        public IPromise Catch(Action<Exception> onRejected) => Chain(null, onRejected);

        protected void Settle(PromiseState state, Exception exception)
        {
            if (CurState != PromiseState.Pending)
                throw new InvalidOperationException($"A {CurState} promise cannot become {state}.");
            CurState = state;
            rejection = exception;
            foreach (var handler in handlers)
                handler();
            handlers.Clear();
        }

        protected IPromise Chain(Action onResolved, Action<Exception> onRejected)
        {
            var next = new Promise();
            Action handler = () =>
            {
                try
                {
                    if (CurState == PromiseState.Resolved)
                        onResolved?.Invoke();
                    else if (onRejected != null)
                        onRejected(rejection);
                    else
                    {
                        next.Reject(rejection);
                        return;
                    }
                }
                catch (Exception exception)
                {
                    next.Reject(exception);
                    return;
                }
                next.Resolve();
            };
            if (CurState == PromiseState.Pending)
                handlers.Add(handler);
            else
                handler();
            return next;
        }
    }

    public class Promise : PromiseBase, IPromise
    {
        public static IPromise Resolved()
        {
            var promise = new Promise();
            promise.Resolve();
            return promise;
        }

        public void Resolve() => Settle(PromiseState.Resolved, null);

        public IPromise Then(Action onResolved) => Chain(onResolved, null);
    }

    public class Promise<T> : PromiseBase
    {
        T value;

        public void Resolve(T value)
        {
            this.value = value;
            Settle(PromiseState.Resolved, null);
        }

        public IPromise Then(Action<T> onResolved) => Chain(() => onResolved(value), null);
    }
}
