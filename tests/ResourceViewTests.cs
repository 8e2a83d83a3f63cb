/*
 * Builds resource views on bare game objects and checks how each one follows a Resource. Bars
 * animate a percent and a colour along curves, labels and text views format text, and the animator
 * sets parameters. Helpers wire up the text or image each view writes to, so assertions read those
 * components directly. Views are expected to stop following a resource when it is cleared or
 * replaced, or when the view is disabled or destroyed.
 */
using BeastBreaker.Resources;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace BeastBreaker.Tests;

public class ResourceViewTests
{
    static readonly Color black = new Color(0, 0, 0);

    static ResourceBarView Bar(out Image image)
    {
        var go = new GameObject("Bar", typeof(RectTransform));
        var bar = go.AddComponent<ResourceBarView>();
        bar.percentBar = (RectTransform)go.transform;
        image = go.AddComponent<Image>();
        bar.colorTargets = new[] { image };
        // The gain colour runs from black at the start to white at the end, so the red channel
        // shows how far the colour animation has gone.
        bar.gainAnimation.colorCurve.SetKeys(
            new[] { new GradientColorKey(black, 0), new GradientColorKey(Color.white, 1) },
            new[] { new GradientAlphaKey(1, 0) });
        return bar;
    }

    static T View<T>() where T : ResourceView
    {
        var go = new GameObject(typeof(T).Name);
        var view = go.AddComponent<T>();
        var text = go.AddComponent<TMP_Text>();
        if (view is ResourceLabelView label)
            label.label = text;
        else if (view is ResourceTextView textView)
            textView.label = text;
        return view;
    }

    static string Text(ResourceView view) => view.GetComponent<TMP_Text>().text;

    [Fact]
    public void BarAnimatesAGainAlongItsCurvesAndClampsThePercent()
    {
        var bar = Bar(out var image);
        var resource = new Resource(2, 10, canGoPastMax: true);
        bar.SetResource(resource);
        Assert.Equal(0.2f, bar.percent);

        Engine.Step(0.25f);
        resource.Gain(6).Wait();
        // The animation has already moved right after the gain: the percent has covered 0.15625 of
        // the 0.6 change, and the colour is a quarter of the way to white.
        Assert.Equal(0.2f + 0.6f * 0.15625f, bar.percent, 4);
        Assert.Equal(0.25f, image.color.r, 4);
        Host.Steps(3);
        Assert.Equal(0.8f, bar.percent, 4);
        Assert.Equal(Color.white, image.color);

        resource.Gain(10).Wait();
        Host.Steps(4);
        // The resource may hold 18 of 10, but the bar percent is clamped to 1.
        Assert.Equal(1f, bar.percent);
    }

    [Fact]
    public void ANewerBarAnimationStopsTheOlderOne()
    {
        var bar = Bar(out _);
        bar.gainAnimation.duration = 2;
        bar.loseAnimation.duration = 0.25f;
        var resource = new Resource(0, 10);
        bar.SetResource(resource);

        Engine.Step(0.25f);
        resource.Gain(10).Wait();
        Engine.Step(0.25f);
        resource.Lose(5).Wait();
        Host.Steps(10);

        // The 0.25 s lose animation ends at 5/10 and the bar stays there, so the unfinished 2 s
        // gain animation must have been stopped rather than left to push the bar back to full.
        Assert.Equal(0.5f, bar.percent);
    }

    [Fact]
    public void BarSnapsWhenInactiveSharesItsResourceWithItsLabelAndLetsGo()
    {
        var bar = Bar(out _);
        bar.label = View<ResourceLabelView>();
        bar.gameObject.SetActive(false);
        var resource = new Resource(1, 4);
        bar.SetResource(resource);
        Assert.Same(resource, bar.label.resource);

        var errors = Host.Logs(LogType.Error, () => resource.Gain(1).Wait());
        Assert.Empty(errors);
        // While inactive, the bar jumps straight to 2/4 = 0.5 and logs no errors.
        Assert.Equal(0.5f, bar.percent);

        bar.ClearResource();
        resource.Gain(2).Wait();
        Assert.Null(bar.label.resource);
        // After ClearResource neither the bar nor its label follows the resource, so the further
        // gain leaves the bar at 0.5.
        Assert.Equal(0.5f, bar.percent);
        // The bar needs a max, so a resource without one logs a single error.
        Assert.Single(Host.Logs(LogType.Error, () => bar.SetResource(new Resource(3))));
    }

    [Fact]
    public void BarFlashColoursWithoutMoving()
    {
        var bar = Bar(out var image);
        bar.flashAnimation.colorCurve.SetKeys(new[] { new GradientColorKey(black, 0) }, new[] { new GradientAlphaKey(1, 0) });
        bar.SetResource(new Resource(3, 4));

        bar.Flash();

        Assert.Equal(black, image.color);
        // Flash only changes the colour, and the percent stays at 3/4.
        Assert.Equal(0.75f, bar.percent);
    }

    [Fact]
    public void LabelFormatsTheResourceAndFollowsIt()
    {
        var label = View<ResourceLabelView>();
        label.format = "{value}/{max}, {remaining} left";
        var resource = new Resource(3, 10);
        label.SetResource(resource);
        Assert.Equal("3/10, 7 left", Text(label));

        resource.Gain(2).Wait();
        Assert.Equal("5/10, 5 left", Text(label));
        label.SetResource(new Resource(4));
        // Without a max, {max} shows -1 and {remaining} shows ∞.
        Assert.Equal("4/-1, ∞ left", Text(label));
    }

    [Fact]
    public void LabelHidesAtZeroAndShowsAgainOnAGain()
    {
        var label = View<ResourceLabelView>();
        label.autoActivate = true;
        var resource = new Resource(0, 5);
        label.SetResource(resource);
        // With autoActivate, a zero amount hides the label's game object, and a gain shows it
        // again.
        Assert.False(label.gameObject.activeSelf);

        resource.Gain(2).Wait();

        Assert.True(label.gameObject.activeSelf);
        Assert.Equal("2/5", Text(label));
        var text = label.label;
        Object.Destroy(label.gameObject);
        Engine.Step(0.25f);
        resource.Gain().Wait();
        // Once the label's object is destroyed, gains no longer write to the text, which keeps
        // "2/5".
        Assert.Equal("2/5", text.text);
    }

    [Fact]
    public void ViewsSetWhileDisabledLetGoWhenDisabledAgain()
    {
        var resource = new Resource(1, 4);
        ResourceView[] views = { Bar(out _), View<ResourceLabelView>(), View<ResourceTextView>() };
        foreach (var view in views)
        {
            view.enabled = false;
            view.SetResource(resource);
            view.enabled = true;
            // Each view is given the resource while disabled, then enabled and disabled again. The
            // later gain must not reach any of them, so all three still show 1 of 4.
            view.enabled = false;
        }
        resource.Gain().Wait();
        Host.Steps(4);
        Assert.Equal(0.25f, ((ResourceBarView)views[0]).percent);
        Assert.Equal("1/4", Text(views[1]));
        Assert.Equal("<b>1</b> object", Text(views[2]));
    }

    [Fact]
    public void LabelColoursByTheStartAmount()
    {
        var label = View<ResourceLabelView>();
        label.changeColor = true;
        label.defaultColor = Color.white;
        label.aboveStartAmntColor = new Color(0, 1, 0);
        label.belowStartAmntColor = new Color(1, 0, 0);
        var resource = new Resource(3, 10);
        label.SetResource(resource);
        var text = label.GetComponent<TMP_Text>();
        Assert.Equal(Color.white, text.color);

        resource.Gain().Wait();
        // Colours compare against the amount the resource had when it was set, 3: gaining to 4 is
        // above it, and losing to 2 is below it.
        Assert.Equal(label.aboveStartAmntColor, text.color);
        resource.Lose(2).Wait();
        Assert.Equal(label.belowStartAmntColor, text.color);
    }

    [Fact]
    public void LabelDisplayUnknownStopsFollowingAndAnAnimationTypeWarns()
    {
        var label = View<ResourceLabelView>();
        var resource = new Resource(3, 10);
        label.SetResource(resource);

        label.DisplayUnknown();
        resource.Gain().Wait();

        Assert.Equal("?", Text(label));
        label.animationType = ResourceLabelView.AnimationType.Lerp;
        // Setting the Lerp animation type makes SetResource log exactly one warning.
        Assert.Single(Host.Logs(LogType.Warning, () => label.SetResource(resource)));
    }

    [Fact]
    public void TextViewPicksItsTextByTheAmount()
    {
        var view = View<ResourceTextView>();
        view.singularText = "{value} card, {remaining} free";
        var resource = new Resource(0, 3);
        view.SetResource(resource);
        Assert.Equal("No objects!", Text(view));

        // Zero shows the default empty text, 1 uses the singular format with its placeholders
        // filled, and 2 falls back to the default plural text.
        resource.Gain().Wait();
        Assert.Equal("1 card, 2 free", Text(view));
        resource.Gain().Wait();
        Assert.Equal("<b>2</b> objects", Text(view));
    }

    [Fact]
    public void AnimatorFollowsTheResourceItsViewShows()
    {
        var go = new GameObject("Animated");
        go.SetActive(false);
        var view = go.AddComponent<ResourceTextView>();
        view.label = go.AddComponent<TMP_Text>();
        var viewAnimator = go.AddComponent<ResourceViewAnimator>();
        var animator = go.AddComponent<Animator>();
        viewAnimator.animator = animator;
        go.SetActive(true);
        var first = new Resource(2);
        view.SetResource(first);
        Assert.Equal(2, animator.GetInteger("Amount"));

        first.Gain(3).Wait();
        Assert.Equal(5, animator.GetInteger("Amount"));
        Assert.True(animator.GetBool("Gain"));
        Assert.False(animator.GetBool("Lose"));

        var second = new Resource(9);
        view.SetResource(second);
        first.Lose().Wait();
        // After the view switches to a second resource, changes to the first no longer reach the
        // animator. The second resource's loss sets Amount to 8 and sets Lose.
        Assert.Equal(9, animator.GetInteger("Amount"));
        second.Lose().Wait();
        Assert.Equal(8, animator.GetInteger("Amount"));
        Assert.True(animator.GetBool("Lose"));
    }
}
