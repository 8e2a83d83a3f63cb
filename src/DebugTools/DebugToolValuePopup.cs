using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using RSG;

namespace BeastBreaker.DebugTools
{
    public class DebugToolValuePopup : MonoBehaviour
    {
        [SerializeField] private InputField input;
        [SerializeField] private RectTransform window;
        private Promise<int> promise;

        /// <summary>
        /// Returns a promise resolved with the entered integer; hiding first rejects it.
        /// </summary>
        public Promise<int> Show(Vector2 position)
        {
            gameObject.SetActive(true);

            window.anchoredPosition = position;

            input.text = string.Empty;
            input.Select();
            promise = new Promise<int>();
            return promise;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // Cleared before rejecting, so a second Hide does not reject it again.
            var temp = promise;
            promise = null;
            temp?.Reject(new System.Exception());
        }

        public void OnInputEndEdit(string inputString)
        {
            ResolvePromise(inputString);
        }

        public void OnButtonCick()
        {
            ResolvePromise(input.text);
        }

        private void ResolvePromise(string valueString)
        {
            // Empty input is ignored and keeps the popup open.
            if (string.IsNullOrEmpty(valueString))
                return;

            if (int.TryParse(valueString, out int number))
            {
                // Cleared before Hide so Hide does not also reject it, and resolved last so a handler
                // may show the popup again.
                var temp = promise;
                promise = null;

                Hide();
                temp?.Resolve(number);
            }
            else
            {
                // Unparseable text leaves the popup open and the promise pending.
                Debug.LogError($"Failed to parse string \"{valueString}\"!");
            }
        }
    }
}
