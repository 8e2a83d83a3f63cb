// The host: does the engine's part. It builds a Canvas with a Resource shown by a ResourceLabelView
// and a ResourceBarView, changes the Resource, steps frames and prints what the views show.
using System;
using System.Threading;
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;

namespace Example
{
    public static class Program
    {
        public static void Main()
        {
            // Set before any Resource change, so code that awaits afterwards on this thread
            // captures Engine.synchronizationContext as its context.
            SynchronizationContext.SetSynchronizationContext(Engine.synchronizationContext);
            // Every Unity log message is printed as "[type] message", so errors from the
            // components appear among the frame lines.
            Application.logMessageReceived += (condition, stackTrace, type) => Console.WriteLine($"[{type}] {condition}");

            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            var labelObject = new GameObject("Label", typeof(RectTransform));
            labelObject.transform.SetParent(canvas.transform);
            var label = labelObject.AddComponent<ResourceLabelView>();
            // Show prints this component's text, so the label view must be given it before
            // anything is shown.
            label.label = labelObject.AddComponent<TMP_Text>();

            var barObject = new GameObject("Bar", typeof(RectTransform));
            barObject.transform.SetParent(canvas.transform);
            var percentBar = new GameObject("Fill", typeof(RectTransform));
            percentBar.transform.SetParent(barObject.transform);
            var bar = barObject.AddComponent<ResourceBarView>();
            bar.percentBar = (RectTransform)percentBar.transform;
            // The bar is given the same label view whose text Show prints.
            bar.label = label;

            var health = new Resource(4, 10);
            bar.SetResource(health);
            Show("start", label, bar);

            Change("gain 5", health.Gain(5), label, bar);
            Change("lose 7", health.Lose(7), label, bar);
            Change("gain 20", health.Gain(20), label, bar);
        }

        static void Change(string what, System.Threading.Tasks.Task change, ResourceLabelView label, ResourceBarView bar)
        {
            // Wait blocks until the Task from Gain or Lose finishes; only then are the frames
            // stepped.
            change.Wait();
            // Five frames of 0.25 each cover 1.25 of game time after every change, printing a line
            // after each frame.
            for (int frame = 0; frame < 5; frame++)
            {
                Engine.Step(0.25f);
                Show(what, label, bar);
            }
        }

        /// <summary>
        /// The name is padded to 8 characters, time has two decimals, the label text is padded to
        /// 6, and percent 0.4 prints as "40%".
        /// </summary>
        static void Show(string what, ResourceLabelView label, ResourceBarView bar)
            => Console.WriteLine($"{what,-8} t={Time.time:F2}s  label: {label.label.text,-6} bar: {bar.percent * 100:F0}%");
    }
}
