using System;
using System.Collections;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Zenlelio.WELVIREL.UI.Windows.Controls;

namespace Zenlelio.WELVIREL.UI.Windows.Helpers
{
    /// <summary>
    /// Static class that provides the necessary methods to carry out the operations
    /// associated to a DropDown UI control.
    /// </summary>
    internal static class DropDownHelper
    {
        #region Static Data Members

        /// <summary>Value to check to open the items</summary>
        private static readonly TimeSpan _LongPressingTime;

        /// <summary>Timer that controls the access to items</summary>
        private static readonly DispatcherTimer _Timer;

        /// <summary>Current combobox where the items opens</summary>
        private static ComboBox _ActualComboBox;

        #endregion

        #region Static Constructors

        /// <summary>
        /// Initializes the data members in the DropDownHelper class.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Maintainability is acceptable in this case")]
        static DropDownHelper()
        {
            // A press held for 400 ms counts as a long press and opens the drop-down.
            _LongPressingTime = TimeSpan.FromMilliseconds(400);
            _Timer = new DispatcherTimer { Interval = _LongPressingTime };
            // The timer is static, so all combo boxes share one long press. A new press restarts
            // tracking for whichever combo box is current.
            _Timer.Tick += TimerOnTick;
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Creates a wrapper fro a <see cref="ICommand"/>.
        /// </summary>
        /// <param name="baseValue">Required. The original <see cref="ICommand"/>.</param>
        /// <returns>A new <see cref="ICommand"/> wrapper.</returns>
        internal static object CoerceCommand(DependencyObject d, object baseValue)
        {
            var wrapper = baseValue as DropDownButtonCommandWrapper;
            // An existing wrapper is kept, so every coerced value becomes a
            // DropDownButtonCommandWrapper, even when the base value is null or another command.
            return wrapper ?? new DropDownButtonCommandWrapper { Command = baseValue as ICommand };
        }

        /// <summary>
        /// Throw the command of a control that is an item of a <see cref="ComboBox"/>.
        /// </summary>
        /// <param name="item">The item which command will be thrown.</param>
        internal static void ThrowItemCommand(IUIDropDownItem item)
        {
            // A command runs only if it exists and CanExecute allows it for the item's parameter.
            if (item != null && item.Command != null && item.Command.CanExecute(item.CommandParameter))
            {
                item.Command.Execute(item.CommandParameter);
            }
        }

        /// <summary>
        /// This methods is called when the mouse button is down and over a <see cref="ComboBox"/>, this combobox will open
        /// only if it isn't open and his list isn't empty.
        /// </summary>
        /// <param name="itemsContainer">The <see cref="ComboBox"/> container of the current action.</param>
        internal static void MouseDown(ComboBox itemsContainer)
        {
            // The timer starts only for a closed, non-empty combo box. If the button is released
            // before 400 ms, MouseUp stops it and the list stays closed.
            if (SetItemsContainer(itemsContainer))
            {
                _Timer.Start();
            }
        }

        /// <summary>
        /// This methods is called when the mouse button is up and over a <see cref="ComboBox"/>, this actions stops a timer.
        /// </summary>
        internal static void MouseUp()
        {
            _Timer.Stop();
        }

        /// <summary>
        /// This methods is called when a key is up and a <see cref="ComboBox"/> is focused, this combobox will open
        /// only if it isn't open and his list isn't empty.
        /// </summary>
        /// <param name="itemsContainer">The <see cref="ComboBox"/> container of the current action.</param>
        internal static void KeyUp(ComboBox itemsContainer)
        {
            if (SetItemsContainer(itemsContainer))
            {
                // Keyboard input opens the list at once, with no long-press delay.
                OpenDropDown();
            }
        }

        /// <summary>
        /// Updates the can execute value for the items contained in a collection.
        /// </summary>
        /// <param name="items">The collection containing the items to update.</param>
        /// <param name="container">The <see cref="ComboBox"/> owner of the <paramref name="items"/>.</param>
        internal static void UpdateItemsCanExecute(IList items, ComboBox container)
        {
            for (int i = 0; i < items.Count; i++)
            {
                // The entry may be the item itself or its generated container. Entries that match
                // neither are skipped.
                var item = items[i] as UIDropDownItem ?? container.ItemContainerGenerator.ContainerFromItem(items[i]) as UIDropDownItem;
                item?.UpdateCanExecute();
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Set the Items container as the current active <see cref="ComboBox"/>, in this case, this item is de combo box focused,
        /// these items can be opened.
        /// </summary>
        /// <param name="itemsContainer">The <see cref="ComboBox"/> focused, which items can be opened.</param>
        /// <returns>If the <paramref name="itemsContainer"/> was acceptable to move on or no.</returns>
        private static bool SetItemsContainer(ComboBox itemsContainer)
        {
            if (itemsContainer != null && itemsContainer.Items.Count > 0 && !itemsContainer.IsDropDownOpen)
            {
                // Only the last accepted combo box is remembered, and that is the one the timer
                // tick opens.
                _ActualComboBox = itemsContainer;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Opens the <see cref="ComboBox"/> items.
        /// </summary>
        private static void OpenDropDown()
        {
            // _ActualComboBox is set before the timer starts or this method is called, so it is
            // never null here.
            if (!_ActualComboBox.IsDropDownOpen)
            {
                _ActualComboBox.IsDropDownOpen = true;
            }
        }

        /// <summary>
        /// Method that's called when a timer initiated in the method <see cref="MouseDown"/> reach the <see cref="_LongPressingTime"/>.
        /// </summary>
        /// <param name="sender">Timer object that request this call</param>
        /// <param name="eventArgs">The event args used in the request.</param>
        private static void TimerOnTick(object sender, EventArgs eventArgs)
        {
            OpenDropDown();
            // The timer is stopped after the first tick so it acts as a one-shot.
            _Timer.Stop();
        }
        #endregion

        /// <summary>
        /// Inner class that acts as a wrapper for ICommands objects.
        /// </summary>
        internal class DropDownButtonCommandWrapper : UIViewModel, ICommand, IDisposable
        {
            private ICommand _Command;

            public event EventHandler CanExecuteChanged;

            /// <summary>
            /// Clears the wrapper and its inner command
            /// </summary>
            public void Dispose()
            {
                Command = null;
            }

            /// <summary>
            /// Executes the wrapped command.
            /// </summary>
            /// <param name="parameter">Value to use in the execution.</param>
            public void Execute(object parameter)
            {
                if (_Command?.CanExecute(parameter) == true)
                {
                    _Command.Execute(parameter);
                }
            }

            /// <summary>
            /// Executes the wrapped can execute.
            /// </summary>
            /// <param name="parameter">Value to use in the execution.</param>
            /// <returns>Always <see langword="True"/>.</returns>
            public bool CanExecute(object parameter)
            {
                // CanExecute always reports true, so the wrapper itself is never disabled. The
                // inner check is made again in Execute.
                _Command?.CanExecute(parameter);
                return true;
            }

            /// <summary>
            /// Propagates the event change of the inner command.
            /// </summary>
            /// <param name="sender">Inner command.</param>
            /// <param name="args">Required, but unused.</param>
            private void OnCanExecuteChanged(object sender, EventArgs args)
            {
                CanExecuteChanged?.Invoke(sender, args);
            }

            /// <summary>
            /// Get or sets the wrapped <see cref="ICommand"/> object.
            /// </summary>
            public ICommand Command
            {
                get => _Command;
                set
                {
                    // The handler is moved from the old command to the new one so that only the
                    // current command raises CanExecuteChanged.
                    if (_Command != value)
                    {
                        if (_Command != null)
                        {
                            _Command.CanExecuteChanged -= OnCanExecuteChanged;
                        }
                        _Command = value;
                        if (_Command != null)
                        {
                            _Command.CanExecuteChanged += OnCanExecuteChanged;
                        }
                        // Listeners are told to re-query even when the new command is null.
                        OnCanExecuteChanged(null, EventArgs.Empty);
                        OnPropertyChanged(nameof(Command));
                    }
                }
            }
        }
    }
}
