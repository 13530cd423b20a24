namespace Zenlelio.WELVIREL.Suite.Views.Services
{
  using System.ComponentModel.Composition;
  using System.Diagnostics.CodeAnalysis;

  using Zenlelio.WELVIREL.Suite.Common.Services;

  /// <summary>
  /// This service wraps some methods for common purposes.
  /// </summary>
  [ExcludeFromCodeCoverage]
  [Export(typeof(IRelayCommandServiceContract))]
  internal class RelayCommandService : Zenlelio.WELVIREL.UI.Windows.RelayCommandService, IRelayCommandServiceContract
  {
  }
}
