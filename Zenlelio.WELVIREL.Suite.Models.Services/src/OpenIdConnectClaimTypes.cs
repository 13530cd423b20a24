namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// Names of the identity token claims that <see cref="LoginService"/> reads into the user data.
/// </summary>
internal static class OpenIdConnectClaimTypes
{
    public const string UserId = "sub";
    public const string FirstName = "given_name";
    public const string LastName = "family_name";
    public const string Email = "email";
    public const string UpnEmail = "upn";
    public const string Phone = "phone_number";
    public const string Country = "country";
    public const string Company = "company";
    public const string CompanyCountry = "company_country";
    public const string Department = "department";
    public const string Application = "application";
    public const string Roles = "roles";
    public const string UserType = "user_type";
}
