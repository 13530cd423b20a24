/*
 * None is 2, not 0, so an unset UpdateSourceType reads as Internet.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    [Serializable]
    public enum UpdateSourceType
    {
        Internet,
        UserDefinedPath,
        None,
        FolderLink
    }
}
