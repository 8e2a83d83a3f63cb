/*
 * Shows a Resource in a TMP label with three text templates chosen by amount, filling the {value},
 * {max} and {remaining} placeholders. It redraws on the resource's amount and max change events.
 * Listening follows OnEnable and OnDisable, and SetResource also subscribes while the view is
 * disabled. StartListening removes the handlers before adding them, so these two paths never
 * double-subscribe.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using BeastBreaker.Resources;

namespace BeastBreaker.Resources
{
    public class ResourceTextView : ResourceView
    {
        [Tooltip("{value} = current value\n{max} = max value\n{remaining} = max-value"), TextArea()]
        public string multipleText = "<b>{value}</b> objects";
        [Tooltip("{value} = current value\n{max} = max value\n{remaining} = max-value"), TextArea()]
        public string singularText = "<b>{value}</b> object";
        [Tooltip("{value} = current value\n{max} = max value\n{remaining} = max-value"), TextArea()]
        public string zeroText = "No objects!";
        public TMP_Text label;

        private void Reset()
        {
            label = GetComponent<TMP_Text>();
        }

        private void OnEnable()
        {
            StartListening();
            UpdateDisplay();
        }

        private void OnDisable()
        {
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

            string newText;

            // Example with the defaults: 0 shows "No objects!", 1 shows "<b>1</b> object", and 5
            // shows "<b>5</b> objects". A negative amount also takes the multiple text.
            if (resource.amount == 0)
                newText = zeroText;
            else if (resource.amount == 1)
                newText = singularText;
            else
                newText = multipleText;

            newText = newText.Replace("{value}", resource.amount.ToString());
            newText = newText.Replace("{max}", resource.max.ToString());
            // With no max, "{remaining}" becomes "∞" and is not computed from max.
            newText = newText.Replace("{remaining}", resource.hasMax ? (resource.max - resource.amount).ToString() : "∞");
            label.text = newText;
        }

        /// <summary>
        /// The old resource is unsubscribed before the swap, and the label redraws at once for the
        /// new one.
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
        /// The label keeps its last text; DisplayUnknown replaces it with "?".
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
