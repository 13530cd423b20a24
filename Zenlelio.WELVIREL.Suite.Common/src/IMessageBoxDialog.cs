using Zenlelio.WELVIREL.UI;

namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// Interface to a message box dialog.
/// </summary>
public interface IMessageBoxDialog : IDisposable
{
    /// <summary>
    /// Displays the message box dialog.
    /// </summary>
    void ShowDialog();

    /// <summary>
    /// Adds a button to present to the user.
    /// </summary>
    /// <param name="button">The button to add.</param>
    void AddButton(IUIMessageBoxButton button);

    #region Properties

    /// <summary>
    /// Gets or sets main instructional text.
    /// </summary>
    string Instruction { set; }

    /// <summary>
    /// Gets or sets supporting text.
    /// </summary>
    string Text { set; }

    /// <summary>
    /// Gets or sets message box's standard icon.
    /// </summary>
    EUIMessageBoxIcon Icon { set; }

    /// <summary>
    /// Gets or sets text below the supporting text, before the radio buttons or check box.
    /// </summary>
    /// <remarks>
    /// The default value is an empty string.
    /// </remarks>
    string QuestionText { set; }

    /// <summary>
    /// Gets the result to return if a user selects a radio button and clicks the button.
    /// </summary>
    EUIMessageBoxResult Result { get; }

    #endregion Properties
}
