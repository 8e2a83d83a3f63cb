/*
 * Drives an Animator from the Resource held by the ResourceView on the same object. It sets the
 * Amount integer on every change and fires Gain or Lose when the amount rises or falls. It rebinds
 * whenever the view's resource is assigned, and it listens only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace BeastBreaker.Resources
{
    [RequireComponent(typeof(ResourceView))]
    public class ResourceViewAnimator : MonoBehaviour
    {
        public Animator animator;

        public ResourceView resourceView { get; private set; }
        public Resource resource { get; private set; }

        private void Awake()
        {
            resourceView = GetComponent<ResourceView>();
        }

        private void OnEnable()
        {
            resourceView.onResourceChange += OnResourceChange;
            StartListening();
        }

        private void OnDisable()
        {
            resourceView.onResourceChange -= OnResourceChange;
            StopListening();
        }

        /// <summary>
        /// Stopping first detaches the old resource's handler. If the view now holds null, the
        /// animator stays unbound.
        /// </summary>
        private void OnResourceChange()
        {
            StopListening();
            StartListening();
        }

        private void StartListening()
        {
            if (resourceView.resource == null)
                return;
            resource = resourceView.resource;
            resource.onChangeAmount += OnChangeAmount;
            // Syncs Amount when binding, without firing Gain or Lose.
            animator.SetInteger("Amount", resource.amount);
        }

        private void StopListening()
        {
            if (resource == null)
                return;
            resource.onChangeAmount -= OnChangeAmount;
            resource = null;
        }

        private void OnChangeAmount(ResourceChangeRecord record)
        {
            animator.SetInteger("Amount", record.resultAmount);
            // An unchanged amount only updates the Amount integer; no trigger fires.
            if (record.resultAmount > record.startAmount)
                animator.SetTrigger("Gain");
            else if (record.resultAmount < record.startAmount)
                animator.SetTrigger("Lose");
        }
    }
}
