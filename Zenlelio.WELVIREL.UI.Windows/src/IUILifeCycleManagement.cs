using System.Collections.Generic;
using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// The UI controls lifecycle management interface.
    /// </summary>
    public interface IUILifeCycleManagement
    {
        /// <summary>
        /// Discards the template.
        /// </summary>
        /// <remarks>
        /// <code>
        /// /// <![CDATA[
        /// Only the most derived control or event handler should call this method.
        /// ]]>
        /// DiscardTemplate();
        /// ]]>
        /// </code>
        /// </remarks>
        void DiscardTemplate();

        /// <summary>
        /// Pushes a deferred value to re-apply it later after a template change.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="property">The property.</param>
        /// <param name="newValue">The new value.</param>
        /// <param name="priority">The priority of the new value.</param>
        /// <returns>The old (pushed) value. Note that this does not return the old property value.</returns>
        /// <remarks>
        /// <para>
        /// This method is useful for storing and re-applying property values in instances of <see cref="T:System.Windows.FrameworkElement"/>
        /// and <see cref="T:System.Windows.FrameworkContentElement"/>.
        /// </para>
        /// <para>
        /// Calling this method multiple times with the same property does not push the property again
        /// while it is still pushed. Values will be compared by priority and dependecy.
        /// Use the <c>priority</c> paramter for an appropriate value.
        /// </para>
        /// <para>
        /// It might be useful to call <see cref="M:Zenlelio.WELVIREL.UI.Windows.IUILifeCycleManagement.ApplyAndPopAllDeferredValues"/> from within the
        /// <c>OnApplyTemplate</c> method after calling <c>base.OnApplyTemplate</c>.
        /// </para>
        /// </remarks>
        T PushDeferredValue<T>(DependencyProperty property, T newValue, int priority = -1);

        /// <summary>
        /// Pops the deferred value.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="property">The property.</param>
        /// <param name="value">The value.</param>
        /// <returns><c>true</c> if the property was pushed before, otherwise <c>false</c></returns>
        bool PopDeferredValue<T>(DependencyProperty property, out T value);

        /// <summary>
        /// Applies and pops the deferred value.
        /// </summary>
        /// <param name="property">The property to be applied.</param>
        /// <returns><c>true</c> if the property was pushed before, otherwise <c>false</c></returns>
        bool ApplyAndPopDeferredValue(DependencyProperty property);

        /// <summary>
        /// Applies all deferred values and clears the deferred values storage.
        /// </summary>
        /// <returns><c>true</c> if there was at least 1 deferred property, otherwise <c>false</c></returns>
        bool ApplyAndPopAllDeferredValues();

        /// <summary>
        /// Clears the deferred values without applying them.
        /// </summary>
        void ClearDeferredValues();

        /// <summary>
        /// Gets if the control is in design mode (being hosted in a designer)
        /// </summary>
        /// <value><c>true</c> if this instance is in design mode; otherwise, <c>false</c>.</value>
        bool IsInDesignMode { get; }

        /// <summary>
        /// Gets if the template has been applied.
        /// </summary>
        /// <value><c>true</c> if this instance is template applied; otherwise, <c>false</c>.</value>
        bool IsTemplateApplied { get; }
        /// <summary>
        /// Gets a value indicating whether the control has been initialized (raised the <see cref="E:Zenlelio.WELVIREL.UI.Windows.IUILifeCycleManagement.Initialized"/> event).
        /// </summary>
        /// <value><c>true</c> if this instance is initialized; otherwise, <c>false</c>.</value>
        bool IsInitialized { get; }
        /// <summary>
        /// Gets a value indicating whether the control is initializing. Indicates if the control is currently running event handlers of the <see cref="E:Zenlelio.WELVIREL.UI.Windows.IUILifeCycleManagement.Initialized"/> event.
        /// </summary>
        /// <value><c>true</c> if this instance is initializing; otherwise, <c>false</c>.</value>
        bool IsInitializing { get; }

        /// <summary>
        /// Gets a value indicating whether this control has been released (raised the <see cref="E:Zenlelio.WELVIREL.UI.Windows.IUILifeCycleManagement.Released"/> event).
        /// </summary>
        /// <value><c>true</c> if this instance is released; otherwise, <c>false</c>.</value>
        bool IsReleased { get; }
        /// <summary>
        /// Gets a value indicating whether the control is releasing, means this control is currently running event handlers of the <see cref="E:Zenlelio.WELVIREL.UI.Windows.IUILifeCycleManagement.Released"/> event.
        /// </summary>
        /// <value><c>true</c> if this instance is releasing; otherwise, <c>false</c>.</value>
        bool IsReleasing { get; }

        /// <summary>
        /// Gets the deferred values.
        /// </summary>
        /// <value>The deferred values.</value>
        IReadOnlyList<ITrio<DependencyProperty, object, int>> DeferredValues { get; }
    }
}
