namespace BeastBreaker.Resources
{
    public class ResourceChangeRecord
    {
        public Resource resource;
        public int startAmount;
        public int resultAmount;
        public int changeAmount;

        /// <summary>
        /// Uses the unclamped sum, so a gain capped at max still reports pushing it.
        /// </summary>
        public bool didPushMax => resource.hasMax && startAmount + changeAmount > resource.max;
        /// <summary>
        /// A resource at 1 losing 3 pushes zero and lands on 0.
        /// </summary>
        public bool didPushZero => !resource.canGoNegative && startAmount + changeAmount < 0;
        public bool didBecomeZero => resultAmount == 0;
        public bool didBecomeMax => resource.hasMax && resultAmount == resource.max;

        public ResourceChangeRecord(Resource resource, int startAmount)
        {
            this.resource = resource;
            this.startAmount = startAmount;
            resultAmount = startAmount;
        }

        public ResourceChangeRecord(Resource resource, int startAmount, int changeAmount)
        {
            this.resource = resource;
            this.startAmount = startAmount;
            this.changeAmount = changeAmount;

            resultAmount = startAmount + changeAmount;
            ClampResultAmount();
        }

        /// <summary>
        /// Used in Resource.SetAmount
        /// Sets the real change amount after clamping to handle edge cases
        /// The other constructor clamps internally, which wipes out part of the change
        /// </summary>
        public void CalculateChangeAmount()
        {
            ClampResultAmount();
            changeAmount = resultAmount - startAmount;
        }

        void ClampResultAmount()
        {
            // Keeps change amount clamped
            // Otherwise the callbacks that run refer to the extra change amount, possibly changing the game state in unforseen ways
            // eg: Resource goes from 5 to 8 but max is 5. Clamp to 5
            if (resource.hasMax && !resource.canGoPastMax && resultAmount > resource.max && resultAmount > startAmount)
                resultAmount = resource.max;

            // -1 to 0 for resources that shouldn't go negative
            // Don't check if we're losing, though, because there's the option of gaining anyways
            if (!resource.canGoNegative && resultAmount < 0)
                resultAmount = 0;
        }
    }
}
