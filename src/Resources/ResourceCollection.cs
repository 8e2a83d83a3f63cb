/*
 * Keeps a list of items that know their collection, with an optional max and a SpendMethod
 * deciding which items Spend takes. Adding and removing notify the item through
 * OnAddedToCollection or OnRemovedFromCollection and then raise plain Action events. Spend and the
 * bulk removals go through Remove one item at a time, so each removed item raises onLose and
 * onChange on its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using Vo;

namespace BeastBreaker.Resources
{
    /// <summary>
    /// Used for storing spendable collections like drawpiles, storage, backup slots
    /// </summary>
    public class ResourceCollection<T> where T : IResourceObject<T>
    {
        public List<T> collection { get; private set; }
        public SpendMethod spendMethod { get; private set; }
        public int max { get; private set; }
        public MonoBehaviour owner { get; private set; }
        public int amount
        {
            get
            {
                return collection.Count;
            }
        }

        public Action onFirstGain;
        public Action<T> onGain;
        public Action<T> onLose;
        public Action onLoseAll;
        public Action onChange;
        public Action onNewMax;
        public Action onPushedMax;
        public Action onShuffle;

        public ResourceCollection(MonoBehaviour owner, List<T> startCollection = null, SpendMethod spendMethod = SpendMethod.RANDOM, int max = -1)
        {
            this.owner = owner;
            // Copies the start list so later changes leave the caller's list alone; these items
            // are not notified and raise no events.
            this.collection = startCollection == null ? new List<T>() : new List<T>(startCollection);
            this.spendMethod = spendMethod;
            this.max = max;
        }

        public bool hasMax => max >= 0;

        public void Add(List<T> list)
        {
            foreach (T item in list)
                Add(item);
        }

        public void Add(T obj)
        {
            Assert.IsFalse(obj == null, "Cannot add a null object!");

            // Only signals; the item is still appended, so amount can exceed max.
            if (hasMax && amount == max)
                onPushedMax?.Invoke();

            bool first = amount == 0;
            collection.Add(obj);
            // The item is notified before any event handler runs.
            obj.OnAddedToCollection(this);

            if (first)
                onFirstGain?.Invoke();
            onGain?.Invoke(obj);
            onChange?.Invoke();
        }

        public T Remove(T obj)
        {
            Assert.IsFalse(!Contains(obj), "Trying to remove an object that we don't have");

            // List.Remove drops only the first equal entry.
            collection.Remove(obj);
            obj.OnRemovedFromCollection(this);
            onLose?.Invoke(obj);
            onChange?.Invoke();

            // Since we don't remove one at at time, check this here
            if (amount == 0)
                onLoseAll?.Invoke();

            return obj;
        }

        public T Remove()
        {
            // On an empty collection Spend returns an empty list, so indexing it throws.
            return Spend(1)[0];
        }

        public List<T> Spend(int spendamount)
        {
            Assert.IsFalse(spendamount < 0, "Cannot spend a negative amount");

            // Asking for more than is held takes everything: Spend(5) on 3 items returns all 3, in
            // removal order.
            spendamount = Mathf.Min(spendamount, amount);

            List<T> returnedlist = new List<T>();
            if (spendamount == 0) return returnedlist;

            spendamount = Mathf.Min(spendamount, amount);
            for (int i = 0; i < spendamount; i++)
            {
                if (amount == 0)
                {
                    break;
                }
                switch (spendMethod)
                {
                    case SpendMethod.FIRST:
                        returnedlist.Add(Remove(collection[0]));
                        break;
                    case SpendMethod.LAST:
                        returnedlist.Add(Remove(collection[collection.Count - 1]));
                        break;
                    // Picks with VoHelp.PickRandom each pass, and the pick is removed, so repeated
                    // picks never return the same entry twice.
                    case SpendMethod.RANDOM:
                        returnedlist.Add(Remove(VoHelp.PickRandom(collection)));
                        break;
                }
            }
            return returnedlist;
        }
        public List<T> SpendAll()
        {
            return Spend(amount);
        }
        public List<T> RemoveAll()
        {
            return SpendAll();
        }

        /// <summary>
        /// Existing items are kept even if they exceed the new max.
        /// </summary>
        public void SetMax(int newMax)
        {
            max = newMax;
            onNewMax?.Invoke();
            onChange?.Invoke();
        }

        public void Shuffle()
        {
            collection.Shuffle();
            // Raises onShuffle but not onChange.
            onShuffle?.Invoke();
        }

        public bool CanAfford(int checkamount)
        {
            return amount >= checkamount;
        }
        public bool Contains(T obj)
        {
            // Uses the list's default equality.
            return collection.Contains(obj);
        }
    }
}
