/*
 * Scroll viewer that can glide to a horizontal or vertical offset instead of jumping. Each axis
 * has its own storyboard holding one DoubleAnimation, which animates a private offset property
 * whose change callback calls the matching ScrollTo method, so every animation frame moves the
 * view. Duration and easing are dependency properties copied into both animations,
 * IsScrollingAnimated switches animation on or off, and each storyboard's completion is raised as
 * a public event.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Media.Animation;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.Suite.Views;

[ExcludeFromCodeCoverage]
public class UIAnimatedScrollViewer : UIScrollViewer
{
	private readonly Storyboard _HorizontalStoryboard;

	private readonly Storyboard _VerticalStoryboard;

	private readonly DoubleAnimation _HorizontalOffsetAnimation;

	private readonly DoubleAnimation _VerticalOffsetAnimation;

	/// <summary>
	/// Animation targets standing in for HorizontalOffset and VerticalOffset, which ScrollViewer
	/// exposes read-only and which therefore cannot be animated directly.
	/// </summary>
	private static readonly DependencyProperty AnimatedHorizontalOffsetProperty;

	private static readonly DependencyProperty AnimatedVerticalOffsetProperty;

	public static readonly DependencyProperty AnimationDurationProperty;

	public static readonly DependencyProperty AnimationEasingFunctionProperty;

	public static readonly DependencyProperty IsScrollingAnimatedProperty;

	private double AnimatedHorizontalOffset
	{
		get
		{
			return (double)GetValue(AnimatedHorizontalOffsetProperty);
		}
		[param: AllowNull]
		set
		{
			SetValue(AnimatedHorizontalOffsetProperty, value);
		}
	}

	private double AnimatedVerticalOffset
	{
		get
		{
			return (double)GetValue(AnimatedVerticalOffsetProperty);
		}
		[param: AllowNull]
		set
		{
			SetValue(AnimatedVerticalOffsetProperty, value);
		}
	}

	public TimeSpan AnimationDuration
	{
		get
		{
			return (TimeSpan)GetValue(AnimationDurationProperty);
		}
		[param: AllowNull]
		set
		{
			SetValue(AnimationDurationProperty, value);
		}
	}

	public IEasingFunction? AnimationEasingFunction
	{
		get
		{
			return (IEasingFunction)GetValue(AnimationEasingFunctionProperty);
		}
		set
		{
			SetValue(AnimationEasingFunctionProperty, value);
		}
	}

	public bool IsScrollingAnimated
	{
		get
		{
			return (bool)GetValue(IsScrollingAnimatedProperty);
		}
		[param: AllowNull]
		set
		{
			SetValue(IsScrollingAnimatedProperty, value);
		}
	}

	public event EventHandler? ScrollHorizontalCompleted;

	public event EventHandler? ScrollVerticalCompleted;

	static UIAnimatedScrollViewer()
	{
		// Each new value, from an animation frame or a direct set, scrolls the view; when the
		// value does not change, the callback does not run.
		AnimatedHorizontalOffsetProperty = DependencyProperty.Register("AnimatedHorizontalOffset", typeof(double), typeof(UIAnimatedScrollViewer), new PropertyMetadata(0.0, delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			(o as UIAnimatedScrollViewer)?.ScrollToHorizontalOffset((double)args.NewValue);
		}));
		AnimatedVerticalOffsetProperty = DependencyProperty.Register("AnimatedVerticalOffset", typeof(double), typeof(UIAnimatedScrollViewer), new PropertyMetadata(0.0, delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			(o as UIAnimatedScrollViewer)?.ScrollToVerticalOffset((double)args.NewValue);
		}));
		// Defaults to 750 ms; the callback copies a new duration into both animations.
		AnimationDurationProperty = DependencyProperty.Register("AnimationDuration", typeof(TimeSpan), typeof(UIAnimatedScrollViewer), new PropertyMetadata(new TimeSpan(0, 0, 0, 0, 750), delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			((UIAnimatedScrollViewer)o)._HorizontalOffsetAnimation.Duration = (TimeSpan)args.NewValue;
			((UIAnimatedScrollViewer)o)._VerticalOffsetAnimation.Duration = (TimeSpan)args.NewValue;
		}));
		// Defaults to a quartic ease-out, so scrolling starts fast and slows near the target; a
		// new function is copied into both animations.
		AnimationEasingFunctionProperty = DependencyProperty.Register("AnimationEasingFunction", typeof(IEasingFunction), typeof(UIAnimatedScrollViewer), new PropertyMetadata(new QuarticEase
		{
			EasingMode = EasingMode.EaseOut
		}, delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			((UIAnimatedScrollViewer)o)._HorizontalOffsetAnimation.EasingFunction = (IEasingFunction)args.NewValue;
			((UIAnimatedScrollViewer)o)._VerticalOffsetAnimation.EasingFunction = (IEasingFunction)args.NewValue;
		}));
		// Turning this on begins both storyboards again with whatever From and To they last held;
		// turning it off stops them, removing their animated values from the offset properties.
		IsScrollingAnimatedProperty = DependencyProperty.Register("IsScrollingAnimated", typeof(bool), typeof(UIAnimatedScrollViewer), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.AffectsMeasure, delegate(DependencyObject o, DependencyPropertyChangedEventArgs args)
		{
			UIAnimatedScrollViewer scrollViewer = (UIAnimatedScrollViewer)o;
			if ((bool)args.NewValue)
			{
				scrollViewer._HorizontalStoryboard.Begin(scrollViewer, isControllable: true);
				scrollViewer._VerticalStoryboard.Begin(scrollViewer, isControllable: true);
			}
			else
			{
				scrollViewer._HorizontalStoryboard.Stop(scrollViewer);
				scrollViewer._VerticalStoryboard.Stop(scrollViewer);
			}
		}));
		FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(UIAnimatedScrollViewer), new FrameworkPropertyMetadata(typeof(UIAnimatedScrollViewer)));
	}

	public UIAnimatedScrollViewer()
	{
		_HorizontalOffsetAnimation = new DoubleAnimation();
		// The duration and easing callbacks run only when those properties change, so the
		// animations are seeded here with the registered defaults.
		_HorizontalOffsetAnimation.Duration = (TimeSpan)AnimationDurationProperty.DefaultMetadata.DefaultValue;
		_HorizontalOffsetAnimation.EasingFunction = (IEasingFunction)AnimationEasingFunctionProperty.DefaultMetadata.DefaultValue;
		_VerticalOffsetAnimation = new DoubleAnimation();
		_VerticalOffsetAnimation.Duration = (TimeSpan)AnimationDurationProperty.DefaultMetadata.DefaultValue;
		_VerticalOffsetAnimation.EasingFunction = (IEasingFunction)AnimationEasingFunctionProperty.DefaultMetadata.DefaultValue;
		_HorizontalStoryboard = new Storyboard();
		_HorizontalStoryboard.Children.Add(_HorizontalOffsetAnimation);
		_VerticalStoryboard = new Storyboard();
		_VerticalStoryboard.Children.Add(_VerticalOffsetAnimation);
		_HorizontalStoryboard.Completed += OnHorizontalStoryboardCompleted;
		_VerticalStoryboard.Completed += OnVerticalStoryboardCompleted;
		// Both animations drive this control's own private offset properties, not a named element
		// in a template.
		Storyboard.SetTarget(_HorizontalOffsetAnimation, this);
		Storyboard.SetTarget(_VerticalOffsetAnimation, this);
		Storyboard.SetTargetProperty(_HorizontalOffsetAnimation, new PropertyPath(AnimatedHorizontalOffsetProperty));
		Storyboard.SetTargetProperty(_VerticalOffsetAnimation, new PropertyPath(AnimatedVerticalOffsetProperty));
	}

	private void OnVerticalStoryboardCompleted(object? sender, EventArgs e)
	{
		this.ScrollVerticalCompleted?.Invoke(sender, e);
	}

	private void OnHorizontalStoryboardCompleted(object? sender, EventArgs e)
	{
		this.ScrollHorizontalCompleted?.Invoke(sender, e);
	}

	/// <summary>
	/// With animation on, glides from the current HorizontalOffset to the target, for example from
	/// 100 to 400 over 750 ms, each frame scrolling through the offset callback.
	/// </summary>
	public void ScrollToHorizontalOffsetWithAnimation(double targetOffset)
	{
		if (IsScrollingAnimated)
		{
			Animate(_HorizontalStoryboard, _HorizontalOffsetAnimation, base.HorizontalOffset, targetOffset);
		}
		else
		{
			// Keeps the private property equal to the target, but its callback skips unchanged
			// values, such as after a manual scroll away, so the scroll is also called directly.
			AnimatedHorizontalOffset = targetOffset;
			ScrollToHorizontalOffset(targetOffset);
		}
	}

	public void ScrollToVerticalOffsetWithAnimation(double targetOffset)
	{
		if (IsScrollingAnimated)
		{
			Animate(_VerticalStoryboard, _VerticalOffsetAnimation, base.VerticalOffset, targetOffset);
		}
		else
		{
			AnimatedVerticalOffset = targetOffset;
			ScrollToVerticalOffset(targetOffset);
		}
	}

	/// <summary>
	/// Stops any run still going on this storyboard and restarts it from the given start, so a new
	/// request during a scroll continues from the current offset; beginning it as controllable is
	/// what lets the Stop calls here and in the IsScrollingAnimated callback halt it.
	/// </summary>
	private void Animate(Storyboard storyboard, DoubleAnimation animation, double from, double to)
	{
		storyboard.Stop(this);
		animation.From = from;
		animation.To = to;
		storyboard.Begin(this, isControllable: true);
	}
}
