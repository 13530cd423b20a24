/*
 * Defines the visual modes and fixed states that button, button bar, drop-down button, check box,
 * expander, button group and bar graph controls can choose. Each member carries a Description
 * attribute, and its text can be read at run time through System.ComponentModel.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    public enum ECheckBoxMode {
        /// <summary>
        /// The fully qualified attribute name and the short Description form used elsewhere refer
        /// to the same type, because System.ComponentModel is imported.
        /// </summary>
        [System.ComponentModel.Description("The default mode")]
        Default,

        [Description("Mode for primary appearance")]
        Primary
    }

    /// <summary>
    /// Member order sets the underlying numbers, from DefaultSmall 0 to PrimarySmall 6; inserting a
    /// member anywhere but the end would shift the numbers of every later member and change the
    /// meaning of any stored number.
    /// </summary>
    public enum EButtonMode {
        [System.ComponentModel.Description("Default button")]
        DefaultSmall,

        [System.ComponentModel.Description("Big button for important commands")]
        DefaultLarge,

        [Description("Small highlighted Button")]
        HighlightSmall,
        [Description("Large highlighted Button")]
        HighlightLarge,

        [System.ComponentModel.Description("Big buttons for guiding commands")]
        PrimaryLarge,

        [System.ComponentModel.Description("Plain style without any visuals surrounding the content")]
        Plain,

        [Description("Small guiding button")]
        PrimarySmall
    }

    /// <summary>
    /// EButtonBarMode and EDropDownButtonMode repeat the first three EButtonMode names with the
    /// same numbers 0 to 2. They are still separate types, so a value must be converted by name or
    /// by number to pass from one to another.
    /// </summary>
    public enum EButtonBarMode {
        [System.ComponentModel.Description("Default button")]
        DefaultSmall,

        [System.ComponentModel.Description("Big button for important commands")]
        DefaultLarge,

        [System.ComponentModel.Description("Big buttons for guiding commands")]
        PrimaryLarge
    }

    public enum EDropDownButtonMode {
        [System.ComponentModel.Description("Default button")]
        DefaultSmall,

        [System.ComponentModel.Description("Big button for important commands")]
        DefaultLarge,

        [System.ComponentModel.Description("Big buttons for guiding commands")]
        PrimaryLarge
    }

    /// <summary>
    /// CanExpandAndCollapse is 0, so it is also the value of any unset field of this type.
    /// </summary>
    public enum EExpanderState {

        [Description("Control can be expanded / collapsed. The default state.")]
        CanExpandAndCollapse,

        [Description("Control stays expanded and can't be collapsed")]
                StaysExpanded,

        [Description("Control stays collapsed and can't be expanded")]
                StaysCollapsed
    }

    /// <summary>
    /// The button states.
    /// </summary>
    public enum EButtonStates
    {
        /// <summary>
        /// Shows no button.
        /// </summary>
        [System.ComponentModel.Description("Shows no buttons")]
        NoButtons,
        /// <summary>
        /// Shows the one button.
        /// </summary>
        [System.ComponentModel.Description("Shows a single button for a primary action")]
               OneButton,
        /// <summary>
        /// Show the primary and secondary buttons.
        /// </summary>
        [System.ComponentModel.Description("Shows two buttons for primary and secondary actions")]
               TwoButtons
    }

    /// <summary>
    /// Defines watch graph (bar, line, etc.) modes.
    /// </summary>
    public enum EBarGraphMode
    {
        /// <summary>
        /// Data available.
        /// </summary>
        [Description("Data available")]
        DataAvailable,

        /// <summary>
        /// No data available.
        /// </summary>
        [Description("No data available")]
               NoDataAvailable
    }
}
