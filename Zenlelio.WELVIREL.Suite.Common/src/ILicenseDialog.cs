/*
 * Property-notifying license dialog contract: ShowDialog gives a nullable result; Wizard exposes
 * its license wizard.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Helpers;

namespace Zenlelio.WELVIREL.Suite.Common;

[ExcludeFromUIContracts]
public interface ILicenseDialog : INotifyPropertyChanged
{
    bool? ShowDialog();

    ILicenseWizard Wizard { get; }
}
