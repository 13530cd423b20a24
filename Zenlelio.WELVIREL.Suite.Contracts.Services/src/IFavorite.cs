/*
 * A favorite item: its ordering index, its id, an icon given as any enum value, and its favorite
 * type.
 */
using System;

using Zenlelio.WELVIREL.Suite.Common;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IFavorite
    {
        int FavoriteIndex { get; }
        string FavoriteId { get; }
        Enum FavoriteIcon { get; }
        FavoriteType FavoriteType { get; }
    }
}
