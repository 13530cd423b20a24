/*
 * Event arguments listing the string identifiers removed and added; each list is null unless set
 * in an initializer.
 */
using System.Collections.Generic;

using JetBrains.Annotations;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    [PublicAPI]
    public class DonglesChangedEventArgs
    {
        public IEnumerable<string> Removed { get; init; }

        public IEnumerable<string> Added { get; init; }
    }
}
