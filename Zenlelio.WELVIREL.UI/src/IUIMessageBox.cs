using System;
using System.Collections.Generic;

namespace Zenlelio.WELVIREL.UI
{
    /// <summary>
    /// Mutable message box; new members add setters to read-only inherited ones.
    /// </summary>
    public interface IUIMessageBox : IUIQuestion, ICommonDialog
    {
        /// <summary>
        /// Closes the box with the given result, which Result then returns.
        /// </summary>
        void Close(EUIMessageBoxResult result);

        new string Caption { get; set; }

        new string Instruction { get; set; }

        new string Text { get; set; }

        new EUIMessageBoxIcon Icon { get; set; }

        /// <summary>
        /// Can be EUIButtonObjectIcons, EUIButtonUnitIcons or EUIButtonIcons
        /// </summary>
        new System.Enum CustomIcon { get; set; }

        new string QuestionText { get; set; }

        /// <summary>
        /// A list, so buttons can be added before showing.
        /// </summary>
        new IList<IUIMessageBoxButton> Buttons { get; }

        new bool IsDetailsExpanded { get; set; }

        new string DetailsCollapsedLabel { get; set; }

        new string DetailsExpandedLabel { get; set; }

        // Passed as string to enable simpler XAML markup. Do not pass objects that can
        // not be bound in WinRT.
        new IList<string> DetailsExpandedTexts { get; }

        // true: window will be focused automatically again after closing.
        bool ActivateMainWindowOnClose { get; set; }

        EUIMessageBoxResult Result { get; }

        /// <summary>
        /// Dims the owner window while the box is open.
        /// </summary>
        bool IsDimmed { get; set; }

        /// <summary>
        /// Free content besides the text.
        /// </summary>
        object Content { get; set; }

    } // interface IUIMessageBox

} // namespace Zenlelio.WELVIREL.UI
