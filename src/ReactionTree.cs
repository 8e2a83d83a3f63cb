/*
 * Runs queued callbacks one at a time as a tree. Each Add enqueues under whichever reaction is
 * running, or under the root when none is, so callbacks added while a reaction runs become its
 * children and finish before its later siblings. Resolve starts one background run over the root,
 * and later callers await that same task instead of starting another. The run walks the tree
 * depth-first and logs each description indented by depth. Clear cancels the run and swaps in a
 * fresh root, and failures either go to HandleException or reject the caller's promise and
 * rethrow.
 */
using RSG;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityAsync;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace BeastBreaker
{
    public class ReactionTree
    {
        /// <summary>
        /// Invoked from HandleException before the error is logged.
        /// </summary>
        public Action<Exception> onException = null;

        Task resolveTask = null;
        CancellationTokenSource resolveTaskCancellationSource = null;
        public bool isResolving => resolveTask != null && !resolveTask.IsCompleted;

        /// <summary>
        /// The root is only a container: its queue holds the top-level reactions, and Clear
        /// replaces it wholesale.
        /// </summary>
        Reaction root = new BlankReaction();
        /// <summary>
        /// During a run this is the reaction now running, which is where Add enqueues; null outside
        /// a run sends Add to the root.
        /// </summary>
        Reaction currentReaction = null;
        /// <summary>
        /// Starts at -1 for the root, so top-level reactions log with no indent.
        /// </summary>
        int depth = -1;

        StringBuilder logStringBuilder = new StringBuilder();

        public async Task Resolve(bool handleExceptions = false, Promise promise = null)
        {
            bool kickedOffResolveTask = false;
            // A new run starts only when none is in flight and the root has work; otherwise this
            // call joins the existing run or, with nothing queued, falls straight through to
            // resolving the promise.
            if (!isResolving && root.reactions.Count > 0)
            {
                // Each run gets its own token source so Clear can cancel exactly this run.
                resolveTaskCancellationSource = new CancellationTokenSource();
                var token = resolveTaskCancellationSource.Token;
                resolveTask = ResolveAllRemainingReactions(token);
                kickedOffResolveTask = true;
            }

            // Allow multiple callers to await the resolve task
            if (kickedOffResolveTask || isResolving)
            {
                try
                {
                    await resolveTask;
                }
                catch (Exception exception)
                {
                    // A failed run stops on the reaction that threw; unless a new run has started,
                    // later reactions queue on the root again.
                    if (!isResolving) currentReaction = null;
                    // With handleExceptions the error is swallowed and the promise below is still
                    // resolved; without it the promise is rejected and the rethrow skips the
                    // resolve.
                    if (handleExceptions)
                        await HandleException(exception);
                    else
                    {
                        if (promise != null) promise.Reject(exception);
                        throw exception;
                    }
                }
                finally
                {
                    if (resolveTaskCancellationSource != null)
                    {
                        resolveTaskCancellationSource.Dispose();
                        resolveTaskCancellationSource = null;
                    }
                }
            }

            if (promise != null)
                promise.Resolve();
        }

        public IPromise ResolveAsPromise()
        {
            // Routes rejections to HandleException, which logs them instead of throwing.
            return ResolveAsPromise(HandleException);
        }

        public IPromise ResolveAsPromise(Func<Exception, Task> exceptionHandler)
        {
            var promise = new Promise();
            // Resolve runs synchronously up to its first await, so the run is already started when
            // the promise is returned.
            var task = Resolve(false, promise);
            // Rejections from Resolve reach the handler here; callers observe completion through
            // the returned promise.
            return promise.Catch(async exception =>
            {
                await exceptionHandler(exception);
            });
        }

        #region Adders
        // Sync
        public void Add(Action callback, string description, UnityEngine.Object context = null)
        {
            Add(callback, 0, description, context);
        }

        public void Add(Action callback, float waitSeconds, string description, UnityEngine.Object context = null)
        {
            // Enqueueing under the running reaction is what nests work: while A runs, anything
            // added becomes A's child and runs right after A, before A's queued siblings.
            Reaction parent = currentReaction == null ? root : currentReaction;
            parent.reactions.Enqueue(new SynchronousReaction(callback, waitSeconds, parent, description, context));
        }

        // Async
        public void Add(Func<Task> callback, string description, UnityEngine.Object context = null)
        {
            Add(callback, 0, description, context);
        }

        public void Add(Func<Task> callback, float waitSeconds, string description, UnityEngine.Object context = null)
        {
            Reaction parent = currentReaction == null ? root : currentReaction;
            parent.reactions.Enqueue(new AsynchronousReaction(callback, waitSeconds, parent, description, context));
        }

        // Promise
        public void Add(Func<IPromise> callback, string description, UnityEngine.Object context = null)
        {
            Add(callback, 0, description, context);
        }

        public void Add(Func<IPromise> callback, float waitSeconds, string description, UnityEngine.Object context = null)
        {
            Reaction parent = currentReaction == null ? root : currentReaction;
            parent.reactions.Enqueue(new PromiseReaction(callback, waitSeconds, parent, description, context));
        }
        #endregion

        public async Task Clear()
        {
            // Cancellation only stops the walk between descents, so this await waits for the
            // reaction in progress and the rest of its current line of descent.
            if (isResolving && resolveTaskCancellationSource != null)
            {
                resolveTaskCancellationSource.Cancel();
                if (resolveTask != null)
                {
                    await resolveTask;
                }
            }
            if (resolveTaskCancellationSource != null)
            {
                resolveTaskCancellationSource.Dispose();
                resolveTaskCancellationSource = null;
            }
            currentReaction = null;
            // Dropping the old root discards every reaction still queued.
            root = new BlankReaction();
            resolveTask = null;
            depth = -1;
        }

        /// <summary>
        /// Depth-first walk. Example: the root holds A and B, and A adds A1 while running. A is
        /// dequeued at depth 0, A1 at depth 1; A1 is empty, so the walk climbs to A (0) and then
        /// the root (-1), which still holds B, so B runs at depth 0. The order is A, A1, B.
        /// </summary>
        async Task ResolveAllRemainingReactions(CancellationToken token)
        {
            currentReaction = root;
            depth = -1;
            // The token is checked only here, after a descent has reached a reaction with no
            // queued children and the climb has finished.
            while (currentReaction != null && !token.IsCancellationRequested)
            {
                // Take the first reaction off the queue and run it
                while (currentReaction.reactions.Count > 0)
                {
                    depth += 1;
                    // Assigned before Resolve so this reaction is the parent for any Add calls
                    // made while it runs.
                    currentReaction = currentReaction.reactions.Dequeue();
                    Log(currentReaction.description, currentReaction.context);
                    await currentReaction.Resolve();
                }

                // Climb out of resolved parents
                while (currentReaction != null && currentReaction.reactions.Count == 0)
                {
                    // Keeps depth in step with the climb; the walk ends once the climb reaches a
                    // null parent.
                    depth -= 1;
                    currentReaction = currentReaction.parent;
                }
            }
        }

        void Log(string text, UnityEngine.Object context = null)
        {
            logStringBuilder.Clear();
            // Four spaces per level; depth -1 or 0 gives no indent.
            for (int i = 0; i < depth; i++)
            {
                logStringBuilder.Append("    ");
            }
            logStringBuilder.Append("┖ ");
            logStringBuilder.Append(text);
            logStringBuilder.Append("\nCPAPI:{\"cmd\":\"Filter\" \"name\":\"ReactionTree\"}");
            Debug.Log(logStringBuilder.ToString(), context);
        }

        public async Task HandleException(Exception exception)
        {
            // Can be used to close down any visible UI that is locking the player
            if (onException != null)
                onException(exception);

            // When called from Resolve's catch the failed run has already completed, so the plain
            // log is used unless another run has started.
            if (isResolving && currentReaction != null)
                Debug.LogError($"(In Reaction Tree: {currentReaction.description})\n{exception}");
            else
                Debug.LogError(exception);
        }
    }
}
