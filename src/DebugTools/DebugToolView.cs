/*
 * A clickable entry for one DebugTool that shows the tool's name and, for toggle tools, an on
 * indicator. A click flips a toggle's state and raises onToggled. It then raises onClicked for
 * plain tools, or for a toggle that has just turned on. Turning a toggle off raises only
 * onToggled.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BeastBreaker.DebugTools
{
    public class DebugToolView : Selectable, IPointerClickHandler
    {
        [SerializeField] private Text nameLabel;
        [SerializeField] private Graphic toggleOnGraphic;

        public DebugTool tool { get; private set; }

        private bool isOn = false;

        public void Initialize(DebugTool tool)
        {
            this.tool = tool;
            toggleOnGraphic.enabled = false;
            nameLabel.text = tool.name;
        }

        /// <summary>
        /// Passing raiseEvent false changes the state and graphic silently, which lets a listener
        /// switch other views off without re-entering its own handler.
        /// </summary>
        public void SetIsOn(bool isOn, bool raiseEvent = true)
        {
            this.isOn = isOn;
            toggleOnGraphic.enabled = isOn;

            if (raiseEvent)
            {
                onToggled?.Invoke(this, isOn);
            }
        }

        public void OnClicked()
        {
            if (tool.isToggle)
            {
                SetIsOn(!isOn);
            }

            // Runs after the flip, so isOn here is the new state.
            if (!tool.isToggle || isOn)
            {
                onClicked?.Invoke(this);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            OnClicked();
        }

        public event Action<DebugToolView, bool> onToggled;
        public event Action<DebugToolView> onClicked;
    }
}
