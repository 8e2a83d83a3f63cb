/*
 * Shows a Resource that has a max as a bar whose fill is the percent bar's anchorMax.x. While it
 * holds a resource it listens to onGain and onLose, and each change starts a coroutine that moves
 * the fill along a curve and tints colorTargets along a gradient. A counter makes each new
 * animation end any older one, so only the latest moves the bar.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Vo;

namespace BeastBreaker.Resources
{
    public class ResourceBarView : ResourceView
    {
        [System.Serializable]
        public class ChangeAnimation
        {
            /// <summary>
            /// Sampled by normalized time, so colors run from the gradient's start to its end over
            /// duration.
            /// </summary>
            public Gradient colorCurve;
            public float duration = 1;
            public AnimationCurve movementCurve = AnimationCurve.EaseInOut(0, 0, 1, 1);
        }

        [Tooltip("PercentBar is controlled by AnchorMax.x")]
        public RectTransform percentBar;
        public ResourceLabelView label;
        public ChangeAnimation gainAnimation;
        public ChangeAnimation loseAnimation;
        public ChangeAnimation flashAnimation;

        public Image[] colorTargets;

        /// <summary>
        /// Incremented per animation; a coroutine that sees a different value after its yield
        /// stops.
        /// </summary>
        int animId = 0;

        public float percent
        {
            get => percentBar.anchorMax.x;
            // Clamped to 0..1, keeping the anchor's y.
            set => percentBar.anchorMax = new Vector2(Mathf.Clamp01(value), percentBar.anchorMax.y);
        }

        private void OnEnable()
        {
            StartListening();
            UpdateInstant();
        }
        private void OnDisable()
        {
            StopListening();
        }

        void StartListening()
        {
            if (resource == null) return;
            // SetResource may already have subscribed while disabled, so OnEnable must not add twice.
            StopListening();
            resource.onGain += OnGainResource;
            resource.onLose += OnLoseResource;
        }

        void StopListening()
        {
            if (resource == null) return;
            resource.onGain -= OnGainResource;
            resource.onLose -= OnLoseResource;
        }

        void OnGainResource(ResourceChangeRecord record)
        {
            // Coroutines cannot start on an inactive object, so the bar snaps to the new value
            // instead.
            if (gameObject.activeInHierarchy)
                StartCoroutine(AnimateChangeCo(percent, resource.percent, gainAnimation));
            else
                percent = resource.percent;
        }
        void OnLoseResource(ResourceChangeRecord record)
        {
            if (gameObject.activeInHierarchy)
                StartCoroutine(AnimateChangeCo(percent, resource.percent, loseAnimation));
            else
                percent = resource.percent;
        }

        void UpdateInstant()
        {
            if (resource == null) return;
            this.percent = resource.percent;
        }

        IEnumerator AnimateChangeCo(float startPercent, float endPercent, ChangeAnimation anim, System.Action onComplete = null)
        {
            animId++;
            int id = animId;
            float t = 0;

            // With a duration of zero or less the loop never runs, so the fill stays put and
            // onComplete still runs.
            while (t < anim.duration)
            {
                t += Time.deltaTime;
                float p = Mathf.Clamp01(t / anim.duration);
                float moveP = anim.movementCurve.Evaluate(p);
                percent = Vo.VoHelp.FreeLerp(startPercent, endPercent, moveP);
                var colorAt = anim.colorCurve.Evaluate(p);
                foreach (var colorTarget in colorTargets) colorTarget.color = colorAt;
                yield return null;
                // Checked right after the yield, so a superseded animation stops before writing
                // another frame.
                if (id != animId)
                {
                    onComplete?.Invoke();
                    yield break;
                }
            }
            onComplete?.Invoke();
        }

        public override void Flash()
        {
            // Start and end are equal, so only the colors animate; it also supersedes any running
            // change, leaving the fill where that change was interrupted.
            StartCoroutine(AnimateChangeCo(percent, percent, flashAnimation));
        }

        public override void SetResource(Resource resource)
        {
            if (!resource.hasMax)
                Debug.LogError("ResourceBarView can only display resources with max values!", this);

            // Unsubscribes from the old resource before the field is replaced, since StopListening
            // acts on whatever the field holds.
            if (this.resource != null)
                StopListening();
            this.resource = resource;
            StartListening();
            UpdateInstant();
            label?.SetResource(resource);
        }

        public override void ClearResource()
        {
            label?.ClearResource();
            // Must run before the field is nulled, because StopListening returns early on null.
            StopListening();
            this.resource = null;
        }
    }
}
