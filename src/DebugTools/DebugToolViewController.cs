/*
 * Builds one DebugToolView per tool, runs tools when their views are clicked, and shows value and
 * choice popups at the mouse position. A click calls the tool's Execute. For a toggle tool it also
 * makes that tool active, and the active tool's Update then runs every frame. When a toggle turns
 * on, the other views are switched off without events, and the active tool is cleared if it
 * belonged to one of them. Turning the active tool's own toggle off also clears it, so one toggle
 * tool stays active at a time.
 */
using System.Collections.Generic;
using UnityEngine;
using RSG;
using UnityEngine.Serialization;

namespace BeastBreaker.DebugTools
{
    public class DebugToolViewController : MonoBehaviour
    {
        [SerializeField] private DebugToolView buttonPrefab;
        [SerializeField] private RectTransform buttonParent;
        [SerializeField] private DebugToolValuePopup valuePopup;
        [SerializeField] private DebugToolChoicePopup choicePopup;

        private readonly List<DebugToolView> toolViews = new List<DebugToolView>();
        private Canvas canvas;
        private DebugTool activeTool;

        private void Awake()
        {
            canvas = GetComponent<Canvas>();
            buttonPrefab.gameObject.SetActive(false);
            // Hiding here makes both popups start closed; with no promise yet, nothing is
            // rejected.
            valuePopup.Hide();
            choicePopup.Hide();
        }

        /// <summary>
        /// Drops the handlers added in Initialize so the views no longer call into this destroyed
        /// controller.
        /// </summary>
        private void OnDestroy()
        {
            foreach (DebugToolView toolView in toolViews)
            {
                toolView.onClicked -= OnToolViewClicked;
                toolView.onToggled -= OnToolViewToggled;
            }
        }

        private void Update()
        {
            activeTool?.Update();
        }

        /// <summary>
        /// Each call appends views; earlier ones are kept, so calling it twice lists the tools
        /// twice.
        /// </summary>
        public void Initialize(IEnumerable<DebugTool> tools)
        {
            foreach (DebugTool tool in tools)
            {
                DebugToolView newView = Instantiate(buttonPrefab, buttonParent, false);
                newView.Initialize(tool);
                newView.gameObject.SetActive(true);

                newView.onClicked += OnToolViewClicked;
                newView.onToggled += OnToolViewToggled;

                toolViews.Add(newView);
            }
        }

        public Promise<int> ShowValuePopup()
        {
            // Maps the mouse to an offset from the screen centre. A click at (1440, 540) on
            // 1920x1080 gives (0.25, 0), which scales to (480, 0) on a 1920x1080 canvas. That
            // point goes through the popup's TransformPoint before becoming the window position.
            Vector2 normalizedMousePosition = new Vector2(
                Input.mousePosition.x / Screen.width,
                Input.mousePosition.y / Screen.height) - new Vector2(.5f, .5f);
            Vector2 canvasSize = (canvas.transform as RectTransform).sizeDelta;
            return valuePopup.Show(valuePopup.transform.TransformPoint(Vector2.Scale(normalizedMousePosition, canvasSize)));
        }

        public Promise<int> ShowChoicePopup(string[] choices)
        {
            Vector2 normalizedMousePosition = new Vector2(
                Input.mousePosition.x / Screen.width,
                Input.mousePosition.y / Screen.height) - new Vector2(.5f, .5f);
            Vector2 canvasSize = (canvas.transform as RectTransform).sizeDelta;
            return choicePopup.Show(choicePopup.transform.TransformPoint(Vector2.Scale(normalizedMousePosition, canvasSize)), choices);
        }

        private void OnToolViewClicked(DebugToolView toolView)
        {
            // Execute runs before the tool becomes active, so the tool's first Update comes on the
            // next frame.
            toolView.tool.Execute();

            if (toolView.tool.isToggle)
            {
                activeTool = toolView.tool;
            }
        }

        private void OnToolViewToggled(DebugToolView toolView, bool isOn)
        {
            if (isOn)
            {
                // Disable the other switches that are on
                foreach (DebugToolView otherToolView in toolViews)
                {
                    if (otherToolView == toolView)
                        continue;
                    
                    // Switched off silently so the other views do not raise onToggled back into
                    // this method.
                    otherToolView.SetIsOn(false, false);

                    if (otherToolView.tool == activeTool)
                    {
                        activeTool = null;
                    }
                }
            }
            else if (toolView.tool == activeTool)
            {
                activeTool = null;
            }
        }
    }
}
