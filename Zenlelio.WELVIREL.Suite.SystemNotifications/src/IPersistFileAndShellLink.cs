/*
 * Declares operations for loading and saving a file and for setting a link's path, working
 * directory, arguments, icon and property values, with CommitProp.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.SystemNotifications;

internal interface IPersistFileAndShellLink
{
    void Load(string pszFileName, int dwMode);
    void Save(string pszFileName, bool fRemember);
    void SetPath(string pszFile);
    void SetWorkingDirectory(string pszDir);
    void SetArguments(string pszArgs);
    void SetIconLocation(string pszIconPath, int iIconIndex);
    void SetPropValue(Guid id, uint pid, string strValue);
    void CommitProp();
}
