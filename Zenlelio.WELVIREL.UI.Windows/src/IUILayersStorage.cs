/*
 * Looks up layer appearance and spacing objects by enum key, either untyped or through Try methods
 * that give a typed object plus a success flag.
 */
using System;

namespace Zenlelio.WELVIREL.UI.Windows
{
    internal interface IUILayersStorage
    {
        object GetLayerAppearance(Enum layerKey);
        bool TryGetLayerAppearance<TObj>(Enum layerKey, out TObj layerObj) where TObj : class;

        object GetLayerSpacing(Enum spacingKey);
        bool TryGetLayerSpacing<TObj>(Enum spacingKey, out TObj spacingObj) where TObj : class;
    }
}
