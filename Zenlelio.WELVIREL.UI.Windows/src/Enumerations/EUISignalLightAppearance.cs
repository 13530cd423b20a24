/*
 * Two signal light appearances, each with a Description attribute; Controller is zero, so it is
 * the default.
 */
using System.ComponentModel;

namespace Zenlelio.WELVIREL.UI.Windows.Enumerations
{
    public enum EUISignalLightAppearance
    {
        [Description("Big icons for Controller, that are used for interaction")]
        Controller,

        [Description("Small icons for Controller, without any use of interaction")]
        ControllerIndicator
    }
}
