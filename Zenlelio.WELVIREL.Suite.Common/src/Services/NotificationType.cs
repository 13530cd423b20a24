/*
 * Aliases share values: Info and Information are 0, Warning and Alert 1, Error and Major 2, and
 * Success is 3.
 */
namespace Zenlelio.WELVIREL.Suite.Common.Services
{
    public enum NotificationType { Info, Information = Info, Warning, Error, Success, Major = Error, Alert = Warning }
}
