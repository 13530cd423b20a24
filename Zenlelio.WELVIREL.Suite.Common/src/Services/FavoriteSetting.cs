/*
 * Holds one favorite entry. Index is settable and defaults to 200; the other properties are
 * init-only.
 */
using System.Diagnostics.CodeAnalysis;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    [ExcludeFromCodeCoverage]
    public record FavoriteSetting
    {
        public int Index { get; set; } = 200;
        public string? SoftwareName { get; init; }
        public string? Id { get; init; }
        public FavoriteType Type { get; init; }
        public bool IsFavorite { get; init; }
    }
}
