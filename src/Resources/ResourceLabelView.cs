/*
 * Writes a Resource's amount and max into a TMP label from a format string. It can colour the text
 * by comparing the amount with the resource's start amount, and it can hide the object when the
 * amount is not positive. The label redraws on every amount or max change event. Without
 * autoActivate, listening follows OnEnable and OnDisable. With autoActivate the object may
 * deactivate itself, so listening continues while it is inactive and stops only on destroy or when
 * the resource is cleared or replaced.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BeastBreaker.Resources;

namespace BeastBreaker.Resources
{
    public class ResourceLabelView : ResourceView
    {
        [Tooltip("{value} = current value\n{max} = max value\n{remaining} = max-value")]
        public string format = "{value}/{max}";
        public TMP_Text label;
        public AnimationType animationType;

        [Tooltip("Turn this on to have this GameObject automatically enable/disable if the value is >0")]
        public bool autoActivate;

        public bool changeColor = false;
        [ShowIfBool("changeColor")]
        public Color defaultColor;
        [ShowIfBool("changeColor")]
        public Color aboveStartAmntColor;
        [ShowIfBool("changeColor")]
        public Color belowStartAmntColor;

        public enum AnimationType
        {
            None,
            Speed,
            Lerp,
        }

        private void Reset()
        {
            label = GetComponent<TMP_Text>();
        }

        private void OnEnable()
        {
            // With autoActivate the subscription comes only from SetResource, so enabling the
            // object never adds a handler.
            if (!autoActivate)
                StartListening();
            UpdateDisplay();
        }

        private void OnDisable()
        {
            if (!autoActivate)
                StopListening();
        }

        private void OnDestroy()
        {
            // With autoActivate the listeners outlive OnDisable, so they go here.
            StopListening();
        }

        private void StartListening()
        {
            if (resource == null)
                return;
            // SetResource may already have subscribed while disabled, so OnEnable must not add twice.
            StopListening();
            resource.onChangeAmount += OnChangeAmount;
            resource.onChangeMax += OnChangeMax;
        }

        private void StopListening()
        {
            if (resource == null)
                return;
            resource.onChangeAmount -= OnChangeAmount;
            resource.onChangeMax -= OnChangeMax;
        }

        private void OnChangeMax(int oldMax, int newMax)
        {
            UpdateDisplay();
        }

        private void OnChangeAmount(ResourceChangeRecord record)
        {
            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            if (resource == null)
                return;
            
            // At amount 0 this deactivates the object. Because the handlers stay attached, a later
            // gain calls SetActive(true) again.
            if (autoActivate)
                gameObject.SetActive(resource.amount > 0);

            // Example: with "{value}/{max}", amount 3 and max 10 give "3/10". "{remaining}" gives
            // "7", or "∞" when the resource has no max.
            string newText = format;
            newText = newText.Replace("{value}", resource.amount.ToString());
            newText = newText.Replace("{max}", resource.max.ToString());
            newText = newText.Replace("{remaining}", resource.hasMax ? (resource.max - resource.amount).ToString() : "∞");
            label.text = newText;

            if (changeColor)
            {
                // Example: with startAmount 5, an amount of 7 uses the above colour, 2 the below
                // colour, and 5 the default.
                if (resource.amount > resource.startAmount)
                    label.color = aboveStartAmntColor;
                else if (resource.amount < resource.startAmount)
                    label.color = belowStartAmntColor;
                else
                    label.color = defaultColor;
            }

            if (animationType != AnimationType.None)
                Debug.LogWarning("ResourceLabelView animation type " + animationType + " not implemented!", this);
        }

        /// <summary>
        /// Unsubscribes from the old resource before replacing it. It then subscribes even while
        /// the object is disabled, and redraws at once.
        /// </summary>
        public override void SetResource(Resource resource)
        {
            if (this.resource != null)
                StopListening();

            this.resource = resource;
            StartListening();
            UpdateDisplay();
        }

        /// <summary>
        /// Leaves the label showing whatever it last displayed.
        /// </summary>
        public override void ClearResource()
        {
            StopListening();
            resource = null;
        }

        public override void DisplayUnknown()
        {
            ClearResource();
            label.text = "?";
        }
    }
}
