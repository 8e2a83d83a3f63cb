namespace BeastBreaker.DebugTools
{
    /// <summary>
    /// A developer tool shown as a toolbar button; toggle tools stay active and get Update calls
    /// while on.
    /// </summary>
    public abstract class DebugTool
    {
        protected DebugToolViewController viewController;

        public abstract string name { get; }
        public abstract bool isToggle { get; }

        protected DebugTool(DebugToolViewController viewController)
        {
            this.viewController = viewController;
        }

        public virtual void Execute() { }

        public virtual void Update() { }

        /// Check for a left mouse click on the screen that is not over a canvas
        public bool IsMouseClicked()
        {
            // Requires the cursor on screen and not over a canvas, so clicks on the toolbar itself
            // do not count.
            return Vo.VoInput.IsOnScreen(UnityEngine.Input.mousePosition) && !Vo.VoInput.IsOverlappingCanvas(UnityEngine.Input.mousePosition) && UnityEngine.Input.GetMouseButtonDown(0);
        }
    }
}
