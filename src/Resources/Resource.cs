/*
 * Tracks an integer amount with an optional max, where a negative max means none, and reports each
 * change through awaitable callbacks. Gain, Lose and SetAmount build a ResourceChangeRecord that
 * clamps the result, store the clamped amount, then run the matching events in a fixed order, so
 * handlers read the amount after the change. The max methods change the cap first, pull the amount
 * into line according to ResourceMaxBehaviour, and raise onChangeMax last.
 */
using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Assertions;

namespace BeastBreaker.Resources
{
    public class Resource
    {
        public int startAmount { get; private set; }
        public int amount { get; private set; }
        public int max { get; private set; }
        public bool canGoPastMax { get; set; }
        public bool canGoNegative { get; set; }

        public bool isAtMax => hasMax && amount == max;
        public bool isEmpty => amount == 0;
        public bool hasMax => max >= 0;
        /// <summary>
        /// Not clamped, so it exceeds 1 when canGoPastMax lets amount pass max.
        /// </summary>
        public float percent => (float)amount / max;

        /// <summary>
        /// Raised only by Gain, when the amount was zero before the gain.
        /// </summary>
        public AsyncCallback<ResourceChangeRecord> onFirstGain = new AsyncCallback<ResourceChangeRecord>();
        public AsyncCallback<ResourceChangeRecord> onGain = new AsyncCallback<ResourceChangeRecord>();
        public AsyncCallback<ResourceChangeRecord> onLose = new AsyncCallback<ResourceChangeRecord>();
        public AsyncCallback<ResourceChangeRecord> onChangeAmount = new AsyncCallback<ResourceChangeRecord>();

        public AsyncCallback<ResourceChangeRecord> onBecomeMax = new AsyncCallback<ResourceChangeRecord>();
        public AsyncCallback<ResourceChangeRecord> onBecomeZero = new AsyncCallback<ResourceChangeRecord>();
        /// <summary>
        /// The pushed events mean a change asked for more than the limit allows, even when none of
        /// it applied.
        /// </summary>
        public AsyncCallback<ResourceChangeRecord> onPushedMax = new AsyncCallback<ResourceChangeRecord>();
        public AsyncCallback<ResourceChangeRecord> onPushedZero = new AsyncCallback<ResourceChangeRecord>();

        public AsyncCallback<int, int> onChangeMax = new AsyncCallback<int, int>();

        public Resource(int startAmount = 0, int max = -1, bool canGoPastMax = false)
        {
            this.startAmount = startAmount;
            this.amount = startAmount;
            this.max = max;
            this.canGoPastMax = canGoPastMax;
        }

        /// <summary>
        /// Sets an absolute amount, clamped like other changes. Example: amount 3, max 5,
        /// SetAmount(8) clamps to 5, a change of +2, so onGain and onBecomeMax run.
        /// </summary>
        public async Task SetAmount(int newAmount)
        {
            if (amount == newAmount)
                return;
            ResourceChangeRecord record = new ResourceChangeRecord(this, amount);
            record.resultAmount = newAmount;
            // Clamps first and then derives changeAmount from the clamped result, so handlers see
            // the change that actually applied.
            record.CalculateChangeAmount();
            amount = record.resultAmount; // Clamped
            onChangeAmount?.Invoke(record);
            if (record.changeAmount > 0)
                await onGain?.Invoke(record);
            if (record.changeAmount < 0)
                await onLose?.Invoke(record);
            if (record.didBecomeMax)
                await onBecomeMax?.Invoke(record);
            if (record.didPushMax)
                await onPushedMax?.Invoke(record);
            if (record.didBecomeZero)
                await onBecomeZero?.Invoke(record);
            if (record.didPushZero)
                await onPushedZero?.Invoke(record);
        }

        /// <summary>
        /// Returns false when clamping leaves the amount unchanged. Example: at 5 of max 5, Gain(2)
        /// changes nothing, raises only onPushedMax and returns false; at 4, Gain(3) stores 5 and
        /// raises both onBecomeMax and onPushedMax because 4 + 3 exceeds 5.
        /// </summary>
        public async Task<bool> Gain(int addAmount = 1)
        {
            Assert.IsFalse(addAmount < 0, "Cannot gain a negative amount");

            ResourceChangeRecord record = new ResourceChangeRecord(this, amount, addAmount);
            if (record.startAmount == record.resultAmount)
            {
                if (record.didPushMax)
                    await onPushedMax?.Invoke(record);

                return false;
            }

            // Read before the amount is stored, so onFirstGain marks the step up from zero.
            bool hadNothing = amount == 0;

            // Stored before any handler runs, so handlers read the new amount.
            amount = record.resultAmount;
            if (hadNothing)
                await onFirstGain?.Invoke(record);
            await onGain?.Invoke(record);
            await onChangeAmount?.Invoke(record);
            if (record.didBecomeMax)
                await onBecomeMax?.Invoke(record);
            if (record.didPushMax)
                await onPushedMax?.Invoke(record);
            return true;
        }

        /// <summary>
        /// Mirrors Gain downward. Example: with canGoNegative off, Lose(5) at 2 stores 0 and raises
        /// onLose, onChangeAmount, onBecomeZero and onPushedZero; at 0, Lose(1) raises only
        /// onPushedZero and returns false. Lose(0) returns false with no events.
        /// </summary>
        public async Task<bool> Lose(int spendAmount = 1)
        {
            Assert.IsFalse(spendAmount < 0, "Cannot lose a negative amount");

            ResourceChangeRecord record = new ResourceChangeRecord(this, amount, -spendAmount);

            if (record.startAmount == record.resultAmount)
            {
                if (record.didPushZero)
                    await onPushedZero?.Invoke(record);
                return false;
            }

            amount = record.resultAmount;
            await onLose?.Invoke(record);
            await onChangeAmount?.Invoke(record);
            if (record.didBecomeZero)
                await onBecomeZero?.Invoke(record);
            if (record.didPushZero)
                await onPushedZero?.Invoke(record);
            return true;
        }
        /// <summary>
        /// Returns false when the amount is already zero.
        /// </summary>
        public async Task<bool> LoseAll()
        {
            return await Lose(amount);
        }

        /// <summary>
        /// Only compares with the current amount; spending is left to Lose.
        /// </summary>
        public bool CanAfford(int checkAmount)
        {
            return amount >= checkAmount;
        }

        public async Task GainMax(int addAmount, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
        {
            Assert.IsFalse(addAmount < 0, "Cannot add a negative amount");
            await SetMax(max + addAmount, changeBehaviour);
        }

        public async Task LoseMax(int loseAmount, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
        {
            Assert.IsFalse(loseAmount < 0, "Cannot lose a negative amount");
            // Floored at 0, so losing max never removes the cap.
            int newMax = Mathf.Max(max - loseAmount, 0);
            await SetMax(newMax, changeBehaviour);
        }

        /// <summary>
        /// Assigns max before adjusting the amount so the clamping in SetAmount and Gain uses the
        /// new cap; onChangeMax is raised after those amount events, and only when the value
        /// changed.
        /// </summary>
        public async Task SetMax(int newMax, ResourceMaxBehaviour changeBehaviour = ResourceMaxBehaviour.NoChange)
        {
            int oldMax = max;
            max = newMax;
            switch (changeBehaviour)
            {
                case ResourceMaxBehaviour.NoChange:
                    if (amount > max && !canGoPastMax)
                        await SetAmount(max);
                    break;
                case ResourceMaxBehaviour.FillToMax:
                    await SetAmount(max);
                    break;
                // Example: max 10 to 12 at amount 7 gains 2 for 9; max 10 to 8 at amount 9 sets
                // the amount to 8.
                case ResourceMaxBehaviour.GainDifference:
                    int difference = newMax - oldMax;
                    if (difference > 0)
                    {
                        await Gain(difference); // These calls already clamp the amounts
                    }
                    else if (amount > max && !canGoPastMax) // Amount got clamped from losing max
                    {
                        await SetAmount(max);
                    }
                    break;
            }

            if (newMax != oldMax)
                await onChangeMax?.Invoke(oldMax, newMax);
        }

        public async Task FillToMax()
        {
            Assert.IsTrue(hasMax, "Cannot fill to max when resource has no max!");

            // Leaves an amount above max alone when going past max is allowed, instead of pulling
            // it down.
            if (canGoPastMax && amount > max) return;

            await SetAmount(max);
        }

        public override string ToString()
        {
            return hasMax ?
                $"({amount}/{max})" :
                $"({amount})";
        }

        /// <summary>
        /// Lets a Resource be used directly where an int is expected, as its amount.
        /// </summary>
        public static implicit operator int(Resource r) => r.amount;
    }
}
