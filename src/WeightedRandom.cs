/*
 * Picks values at random in proportion to integer weights, keeping a running total as choices are
 * added.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BeastBreaker
{
    public class WeightedRandomChoice<T>
    {
        public readonly T value;
        public readonly int weight;
        public WeightedRandomChoice(T value, int weight)
        {
            this.value = value;
            this.weight = weight;
        }
    }

    public class WeightedRandom<T>
    {
        readonly List<WeightedRandomChoice<T>> choices = new List<WeightedRandomChoice<T>>();
        int totalWeight = 0;

        public void AddChoice(T value, int weight)
        {
            AddChoice(new WeightedRandomChoice<T>(value, weight));
        }
        public void AddChoice(WeightedRandomChoice<T> choice)
        {
            totalWeight += choice.weight;
            choices.Add(choice);
        }
        public void AddChoices(params WeightedRandomChoice<T>[] choices)
        {
            foreach (var choice in choices)
                AddChoice(choice);
        }

        /// <summary>
        /// Rolls in [0, totalWeight) and returns the first choice whose running weight sum exceeds
        /// the roll. Example: weights 3 and 1 give total 4; rolls 0 to 2 pick the first, roll 3
        /// picks the second.
        /// </summary>
        public T Select()
        {
            int roll = UnityEngine.Random.Range(0, totalWeight);
            int compareWeight = 0;
            for (int i = 0; i < choices.Count; i++)
            {
                compareWeight += choices[i].weight;
                if (compareWeight > roll)
                    return choices[i].value;
            }

            // Reached when there are no choices.
            return default;
        }
        /// <summary>
        /// Each draw is independent, so a value can repeat.
        /// </summary>
        public T[] SelectMultiple(int amount)
        {
            T[] values = new T[amount];
            for (int i = 0; i < amount; i++)
            {
                values[i] = Select();
            }
            return values;
        }
    }
}
