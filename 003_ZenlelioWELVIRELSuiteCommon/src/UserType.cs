namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// None is the zero member and so the default when unset.
/// </summary>
public enum UserType
{
    None,
    Customer,
    Zenlelio,
    Admin,
    SelfManagedUser
}
