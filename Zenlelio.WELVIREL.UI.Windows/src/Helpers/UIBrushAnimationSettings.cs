/*
 * Plain holder for a brush animation's settings: which dependency property to animate, for how
 * long and with what easing.
 */
using System;
using System.Windows;
using System.Windows.Media.Animation;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    internal class UIBrushAnimationSettings
    {
        public DependencyProperty PropertyToAnimate { get; set; }

        public TimeSpan AnimationDuration { get; set; }

        public IEasingFunction AnimationEasingFunction { get; set; }
    }
}
