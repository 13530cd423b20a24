namespace Zenlelio.WELVIREL.Suite.Common;

/// <summary>
/// None is the zero member and so the default when unset.
/// </summary>
public enum UserType
{
    None,
    Customer,
    Zenlelio,

    /// <summary>
    /// The company's own users: the names the catalogue rules read for a Zenlelio user.
    /// </summary>
    Admin = Zenlelio,
    SelfManagedUser = Zenlelio
}
