using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Media.Animation;

namespace Zenlelio.WELVIREL.UI.Windows.Controls
{
    /// <summary>
    /// Defines the base of the animation behaviours which an element can have.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class UIPrimitiveAnimationBehaviours : UIAnimationBehaviours
    {
        /// <summary>
        /// The storyboard.
        /// </summary>
        private Storyboard _Storyboard;

        /// <summary>
        /// The execution state.
        /// </summary>
        private EUIAnimationBehavioursExecutionState _ExecutionState;

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <returns>The target of the animation, otherwise null.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1024:Eigenschaften als Methoden kennzeichnen", Justification = "<Ausstehend>")]
        protected abstract DependencyObject GetTarget();

        /// <summary>
        /// Gets the target property.
        /// </summary>
        /// <returns>The target property of the animation, otherwise null.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1024:Eigenschaften als Methoden kennzeichnen", Justification = "<Ausstehend>")]
        protected abstract PropertyPath GetTargetProperty();

        /// <summary>
        /// Gets the begin time of the progress.
        /// </summary>
        /// <returns>The begin time.</returns>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1024:Eigenschaften als Methoden kennzeichnen", Justification = "<Ausstehend>")]
        [SuppressMessage("Naming", "CA1716:Bezeichner dürfen nicht mit geschützten Sprachelementen übereinstimmen")]
        protected abstract TimeSpan? GetBeginTimeProperty();

        /// <summary>
        /// Creates only an animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1024:Eigenschaften als Methoden kennzeichnen", Justification = "<Ausstehend>")]
        protected abstract AnimationTimeline CreateAnimation();

        /// <summary>
        /// Updates a previously created animation.
        /// </summary>
        /// <param name="animation">The animation to be updated.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [SuppressMessage("Design", "CA1062:Überprüfen Sie Argumente für öffentliche Methoden", Justification = "<Ausstehend>")]
        protected abstract void UpdateAnimation(AnimationTimeline animation);

        /// <summary>
        /// Initializes a new instance of the <see cref="UIPrimitiveAnimationBehaviours"/> class.
        /// </summary>
        /// <param name="element">The element.</param>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected UIPrimitiveAnimationBehaviours(FrameworkElement element)
            : base(element)
        {
        }

        /// <summary>
        /// Start the animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void Start()
        {
            // Any running storyboard is dropped first, so a restart always begins from a newly
            // built storyboard.
            Stop();

            // When locked, no storyboard runs and completion is signalled at once, which resets
            // the execution state to None; the base handler then still skips the callback because
            // the element is locked.
            if (GetIsLocked(_Element))
            {
                OnStoryboardCompleted(null, EventArgs.Empty);
            }
            else
            {
                Update();

                // Update leaves no storyboard when the execution state is None.
                if (!(_Storyboard is null))
                {
                    // The handler is added after Update, which may have stopped an old storyboard,
                    // and is removed again in Stop.
                    _Storyboard.Completed += OnStoryboardCompleted;
                    // A null begin time means the storyboard does not begin.
                    _Storyboard.BeginTime = GetBeginTimeProperty();
                    _Storyboard.Begin();
                }
            }
        }

        /// <summary>
        /// Stops the animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected sealed override void Stop()
        {
            if (!(_Storyboard is null))
            {
                _Storyboard.Completed -= OnStoryboardCompleted;
                _Storyboard.Stop();
                _Storyboard = null;
            }
        }

        /// <summary>
        /// Updates the animation.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void Update()
        {
            // A None state means no animation should be running, so any storyboard is torn down.
            if (ExecutionState == EUIAnimationBehavioursExecutionState.None)
            {
                Stop();
            }
            else
            {
                var isStopBeforeUpdate = false;

                AnimationTimeline animation;

                if (_Storyboard is null)
                {
                    animation = CreateAnimation();

                    // Target and property are read only when the storyboard is created; later
                    // updates reuse them and change only the animation's values.
                    Storyboard.SetTarget(animation, GetTarget());
                    Storyboard.SetTargetProperty(animation, GetTargetProperty());

                    _Storyboard = new Storyboard
                    {
                        Children =
                        {
                            animation
                        }
                    };
                }
                else
                {
                    // Remembers whether the storyboard was active, so that after the values are
                    // updated a running animation can be restarted from the beginning.
                    isStopBeforeUpdate = _Storyboard.GetCurrentState() != ClockState.Stopped;

                    _Storyboard.Stop();

                    // ReSharper disable once PatternAlwaysOfType
                    animation = _Storyboard.Children.First() as AnimationTimeline;
                }

                UpdateAnimation(animation);

                if (isStopBeforeUpdate)
                {
                    Start();
                }
            }
        }

        /// <summary>
        /// Called when storyboard was completed.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected override void OnStoryboardCompleted(object o, EventArgs args)
        {
            // The guard makes completion fire at most once per run and stops reentry through the
            // ExecutionState setter, whose Update then stops the storyboard.
            if (ExecutionState != EUIAnimationBehavioursExecutionState.None)
            {
                ExecutionState = EUIAnimationBehavioursExecutionState.None;

                base.OnStoryboardCompleted(o, args);
            }
        }

        /// <summary>
        /// Gets or sets the execution state.
        /// </summary>
        /// <value>The execution state.</value>
        [EditorBrowsable(EditorBrowsableState.Never)]
        protected virtual EUIAnimationBehavioursExecutionState ExecutionState
        {
            get => _ExecutionState;
            set
            {
                // Assigning the current value again does nothing; any other non-None value
                // restarts the animation from the start.
                if (_ExecutionState != value)
                {
                    _ExecutionState = value;

                    if (_ExecutionState == EUIAnimationBehavioursExecutionState.None)
                        Update();
                    else
                        Start();
                }
            }
        }
    }
}
