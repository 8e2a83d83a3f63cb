/*
 * Builds a 1920x1080 debug-tool canvas in code, with a toolbar, a number popup and a choice popup,
 * and checks them through DebugToolViewController. Private references are set by reflection while
 * the canvas is inactive, and then it is activated. xUnit constructs the class anew for each test,
 * so each test gets its own canvas. Clicks are simulated by calling OnPointerClick and stepping
 * frames, and the popups give promise-like results read with Then and Catch.
 */
using System;
using System.Reflection;
using BeastBreaker.DebugTools;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace BeastBreaker.Tests;

public class DebugToolTests
{
    /// <summary>
    /// Counts Execute and Update calls so tests can see which tool ran and for how many frames.
    /// </summary>
    class Tool : DebugTool
    {
        public int executed, updates;

        public Tool(string name, bool isToggle) : base(null)
        {
            this.name = name;
            this.isToggle = isToggle;
        }

        public override string name { get; }
        public override bool isToggle { get; }
        public override void Execute() => executed++;
        public override void Update() => updates++;
    }

    static GameObject UI(string name, GameObject parent, float x = 0, float y = 0)
    {
        // Passing RectTransform makes the transform a RectTransform, which the canvas hit test and
        // the casts below need.
        var go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent?.transform, false);
        go.transform.localPosition = new Vector3(x, y);
        return go;
    }

    /// <summary>
    /// Finds only non-public instance fields on the object's own runtime type; a wrong name makes
    /// GetField give null, so SetValue throws.
    /// </summary>
    static void Set(object target, string field, object value)
        => target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    DebugToolViewController controller;
    DebugToolValuePopup valuePopup;
    DebugToolChoicePopup choicePopup;
    InputField input;
    RectTransform toolButtons, choiceButtons, valueWindow;

    /// <summary>
    /// What the scene holds, fields set before the objects are activated.
    /// </summary>
    public DebugToolTests()
    {
        Screen.SetResolution(1920, 1080, false);
        // Placed at the screen centre with a full-screen size, so children's local positions are
        // offsets from the centre.
        var canvas = UI("Canvas", null, 960, 540);
        canvas.SetActive(false);
        canvas.AddComponent<Canvas>();
        ((RectTransform)canvas.transform).sizeDelta = new Vector2(1920, 1080);
        controller = canvas.AddComponent<DebugToolViewController>();
        var toolButton = UI("ToolButton", canvas).AddComponent<DebugToolView>();
        Set(toolButton, "nameLabel", UI("Label", toolButton.gameObject).AddComponent<Text>());
        Set(toolButton, "toggleOnGraphic", UI("On", toolButton.gameObject).AddComponent<Image>());
        toolButtons = (RectTransform)UI("ToolButtons", canvas).transform;

        valuePopup = UI("ValuePopup", canvas).AddComponent<DebugToolValuePopup>();
        input = UI("Input", valuePopup.gameObject).AddComponent<InputField>();
        input.onEndEdit.AddListener(valuePopup.OnInputEndEdit);
        valueWindow = (RectTransform)UI("Window", valuePopup.gameObject).transform;
        Set(valuePopup, "input", input);
        Set(valuePopup, "window", valueWindow);

        choicePopup = UI("ChoicePopup", canvas).AddComponent<DebugToolChoicePopup>();
        choiceButtons = (RectTransform)UI("ChoiceButtons", choicePopup.gameObject).transform;
        var choiceButton = UI("ChoiceButton", choiceButtons.gameObject).AddComponent<Button>();
        UI("Label", choiceButton.gameObject).AddComponent<Text>();
        Set(choicePopup, "buttonPrefab", choiceButton);
        Set(choicePopup, "buttonParent", choiceButtons);
        Set(choicePopup, "window", UI("Window", choicePopup.gameObject).transform);

        Set(controller, "buttonPrefab", toolButton);
        Set(controller, "buttonParent", toolButtons);
        Set(controller, "valuePopup", valuePopup);
        Set(controller, "choicePopup", choicePopup);
        canvas.SetActive(true);
    }

    [Fact]
    public void ToolbarRunsToolsAndKeepsOneToggleToolOn()
    {
        Tool plain = new Tool("Plain", false), first = new Tool("First", true), second = new Tool("Second", true);
        controller.Initialize(new[] { plain, first, second });
        var views = toolButtons.GetComponentsInChildren<DebugToolView>();
        Assert.Equal(new[] { "Plain", "First", "Second" }, Array.ConvertAll(views, view => view.GetComponentInChildren<Text>().text));
        // The only Image under a view is its toggleOnGraphic, so its enabled flag shows whether
        // the toggle is on.
        Func<int, bool> shown = index => views[index].GetComponentInChildren<Image>().enabled;
        Action<int> click = index =>
        {
            views[index].OnPointerClick(new PointerEventData());
            // Two frames per click, so a tool left on gains exactly two Update calls.
            Host.Steps(2);
        };

        click(0);
        click(1);
        // Clicking First runs Execute once and then updates it on each frame.
        Assert.Equal((1, 1, 2, true), (plain.executed, first.executed, first.updates, shown(1)));
        click(2);
        // Turning on Second turns First off: First's count stops at 2 and its graphic hides.
        Assert.Equal((2, false, 2, true), (first.updates, shown(1), second.updates, shown(2)));
        click(2);
        // A second click on Second turns it off without another Execute, and no more updates
        // follow.
        Assert.Equal((1, 2, false), (second.executed, second.updates, shown(2)));
    }

    [Fact]
    public void IsMouseClickedOnlyForALeftPressOnScreenOffTheCanvas()
    {
        var tool = new Tool("Tool", false);
        // Local (-860, 460) from the centre (960, 540) puts the panel at (100, 1000); with size
        // 200 by 100 it covers x 0..200 and y 950..1050.
        var panel = UI("Panel", controller.gameObject, -860, 460);
        ((RectTransform)panel.transform).sizeDelta = new Vector2(200, 100);
        panel.AddComponent<Image>();
        Func<float, float, bool> clicked = (x, y) =>
        {
            Input.mousePosition = new Vector3(x, y);
            Input.SetMouseButtonDown(0);
            bool result = tool.IsMouseClicked();
            Engine.Step(0.25f);
            return result;
        };

        // (960, 300) is on screen and outside the panel, so it counts as a click.
        Assert.True(clicked(960, 300));
        // (150, 1020) falls inside the panel.
        Assert.False(clicked(150, 1020));
        // x -5 is off screen.
        Assert.False(clicked(-5, 300));
        // The press lasts only until the frame step, so no click is seen afterwards.
        Assert.False(tool.IsMouseClicked());
    }

    [Fact]
    public void ValuePopupResolvesANumberAndIgnoresOtherInput()
    {
        // The window is expected at the mouse position, (1440, 540).
        Input.mousePosition = new Vector3(1440, 540);
        int value = 0;
        controller.ShowValuePopup().Then(number => value = number);
        Assert.True(valuePopup.gameObject.activeSelf);
        Assert.Equal(new Vector2(1440, 540), valueWindow.anchoredPosition);

        // An empty entry is ignored without an error, and a non-number logs exactly one error; the
        // popup stays open after both.
        input.onEndEdit.Invoke("");
        Assert.Single(Host.Logs(LogType.Error, () => input.onEndEdit.Invoke("many")));
        Assert.True(valuePopup.gameObject.activeSelf);
        // A number resolves the promise and hides the popup.
        input.onEndEdit.Invoke("42");

        Assert.Equal(42, value);
        Assert.False(valuePopup.gameObject.activeSelf);
        Exception rejected = null;
        controller.ShowValuePopup().Catch(exception => rejected = exception);
        // Hiding a popup that is still pending rejects its promise.
        valuePopup.Hide();
        Assert.NotNull(rejected);
    }

    [Fact]
    public void ChoicePopupResolvesTheChosenIndex()
    {
        int chosen = -1;
        controller.ShowChoicePopup(new[] { "Red", "Green", "Blue" }).Then(index => chosen = index);
        var buttons = choiceButtons.GetComponentsInChildren<Button>();
        Assert.Equal(new[] { "Red", "Green", "Blue" }, Array.ConvertAll(buttons, button => button.GetComponentInChildren<Text>().text));

        buttons[1].OnPointerClick(new PointerEventData());
        Engine.Step(0.25f);

        Assert.Equal(1, chosen);
        Assert.False(choicePopup.gameObject.activeSelf);
        // Only the prefab is left under the button parent, so the spawned buttons are gone after
        // the step.
        Assert.Equal(1, choiceButtons.childCount);
        Exception rejected = null;
        controller.ShowChoicePopup(new[] { "Again" }).Catch(exception => rejected = exception);
        // As with the value popup, hiding while pending rejects.
        choicePopup.Hide();
        Assert.NotNull(rejected);
    }
}
