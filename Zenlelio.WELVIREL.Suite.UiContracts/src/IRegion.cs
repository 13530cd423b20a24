using System.ComponentModel;

namespace Zenlelio.WELVIREL.Suite.UiContracts
{
    /// <summary>
    /// A part of the ui (view or group of views) in the navigation tree. Paths are built from the
    /// names of the ancestors, separated by '\'.
    /// </summary>
    public interface IRegion : INotifyPropertyChanged
    {
        Guid Id { get; }

        string Name { get; }

        IRegion Ancestor { get; }

        IReadOnlyList<IRegion> Descendants { get; }

        bool IsActive { get; }

        int BadgeCount { get; }

        string GetPath();

        Task ActivateAsync(string pathToRegion);

        Task ActivateAsync(Guid regionId);

        Task ActivateAsync();

        void InvalidateBadges();
    }
}
