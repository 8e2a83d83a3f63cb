// Stand-in for the UnityAsync package: awaiting an instruction always yields to the frame loop, and
// each Engine.Step runs the continuations of the instructions that have completed, on its own thread.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace UnityAsync
{
    public interface IAwaitInstruction
    {
        bool IsCompleted();
    }

    public readonly struct WaitUntil : IAwaitInstruction
    {
        readonly Func<bool> condition;

        public WaitUntil(Func<bool> condition)
        {
            this.condition = condition;
        }

        public bool IsCompleted() => condition();
    }

    public static class Await
    {
        static readonly List<(Func<bool> isCompleted, Action continuation)> pending = new List<(Func<bool>, Action)>();

        /// <summary>
        /// Completes once that much game time has passed.
        /// </summary>
        public static WaitUntil Seconds(float seconds)
        {
            float end = Time.time + seconds;
            return new WaitUntil(() => Time.time >= end);
        }

        public static WaitUntil Until(Func<bool> condition) => new WaitUntil(condition);

        public static InstructionAwaiter<T> GetAwaiter<T>(this T instruction) where T : struct, IAwaitInstruction
            => new InstructionAwaiter<T>(instruction);

        internal static void Wait(Func<bool> isCompleted, Action continuation) => pending.Add((isCompleted, continuation));

        /// <summary>
        /// Checks every instruction awaited before this frame once.
        /// </summary>
        internal static void Step()
        {
            foreach (var wait in pending.ToArray())
            {
                if (!wait.isCompleted())
                    continue;
                pending.Remove(wait);
                wait.continuation();
            }
        }
    }

    public readonly struct InstructionAwaiter<T> : INotifyCompletion where T : IAwaitInstruction
    {
        readonly T instruction;

        public InstructionAwaiter(T instruction)
        {
            this.instruction = instruction;
        }

        public bool IsCompleted => false;

        public void OnCompleted(Action continuation)
        {
            var instruction = this.instruction;
            Await.Wait(() => instruction.IsCompleted(), continuation);
        }

        public void GetResult() { }
    }
}
