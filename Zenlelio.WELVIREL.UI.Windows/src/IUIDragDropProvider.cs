using System.Windows;

namespace Zenlelio.WELVIREL.UI.Windows
{
    /// <summary>
    /// A base interface for <see cref="IUIDragSourceProvider"/> and <see cref="IUIDragTargetProvider"/>.
    /// </summary>
    internal interface IUIDragDropProvider
    {
        /// <summary>
        /// Gets the element to which this instance is attached.
        /// </summary>
        /// <value>The element.</value>
        UIElement Element { get; }

        /// <summary>
        /// Gets the drag/drop data format.
        /// </summary>
        /// <value>The data format.</value>
        string DataFormat { get; }

        /// <summary>
        /// Gets the supported drag/drop effects.
        /// </summary>
        /// <value>The supported effects.</value>
        DragDropEffects SupportedEffects { get; }
    }
}
