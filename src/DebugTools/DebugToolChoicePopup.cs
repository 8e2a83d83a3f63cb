/*
 * Shows a popup at a given position with one button per choice string, and returns a promise that
 * resolves with the index of the clicked button. A click goes through ResolvePromise, which hides
 * the popup first and then resolves. Calling Hide directly instead rejects the pending promise.
 * Hide destroys every child of the button parent except the template prefab, so the next Show
 * starts from an empty list.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using RSG;

namespace BeastBreaker.DebugTools
{
    public class DebugToolChoicePopup : MonoBehaviour
    {
        [SerializeField] private RectTransform buttonParent;
        [SerializeField] private RectTransform window;
        [SerializeField] private Button buttonPrefab;

        private Promise<int> promise;

        public Promise<int> Show(Vector2 position, string[] choices)
        {
            // The template stays inactive; each clone is activated on its own.
            buttonPrefab.gameObject.SetActive(false);

            gameObject.SetActive(true);

            window.anchoredPosition = position;
            for (int i = 0; i < choices.Length; i++)
            {
                Button newButton = Instantiate(buttonPrefab, buttonParent, false);
                newButton.gameObject.SetActive(true);
                newButton.GetComponentInChildren<Text>().text = choices[i];
                // Copies the loop counter so each listener keeps its own index; capturing i itself
                // would give every button the final value, choices.Length.
                int index = i;
                newButton.onClick.AddListener(() => ResolvePromise(index));
            }

            promise = new Promise<int>();
            return promise;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            foreach (Transform child in buttonParent)
                if (child.gameObject != buttonPrefab.gameObject)
                    Destroy(child.gameObject);

            // Cleared before rejecting, so a second Hide does not reject it again.
            var temp = promise;
            promise = null;
            temp?.Reject(new System.Exception());
        }

        private void ResolvePromise(int choice)
        {
            // Cleared before Hide so Hide does not reject it, and resolved only after the popup is
            // already hidden.
            var temp = promise;
            promise = null;

            Hide();

            temp.Resolve(choice);
        }
    }
}
