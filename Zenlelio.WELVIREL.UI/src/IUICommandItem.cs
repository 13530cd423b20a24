/*
 * Defines an item that carries an ICommand together with the object parameter to pass to that
 * command.
 */
using System.Windows.Input;
using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.UI
{
    public interface IUICommandItem : IUIItem
    {
        ICommand Command
        {
            get;
        }

        object CommandParameter
        {
            get;
        }

    } // interface IUICommandItem

} // namespace Zenlelio.WELVIREL.UI
