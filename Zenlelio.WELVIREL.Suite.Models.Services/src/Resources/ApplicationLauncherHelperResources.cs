using Zenlelio.WELVIREL.Suite.Resources;

namespace Zenlelio.WELVIREL.Suite.Models.Resources;

/// <summary>
/// Texts of the certificate validation message box that <see cref="Services.ApplicationLauncherService"/> shows
/// before starting an executable whose signature does not validate; they are localized through the suite texts.
/// </summary>
internal static class ApplicationLauncherHelperResources
{
    public static LocalizationKey CertificateValidationException_QuestionText => LocalizationKey.CertificateValidationFailedQuestion;
    public static LocalizationKey CertificateValidationException_Text => LocalizationKey.CertificateValidationFailedText;
    public static LocalizationKey CertificateValidationException_Instruction => LocalizationKey.CertificateValidationFailedInstruction;
    public static LocalizationKey CertificateValidationException_DetailsExpandedLabel => LocalizationKey.HideDetails;
    public static LocalizationKey CertificateValidationException_DetailsCollapsedLabel => LocalizationKey.ShowDetails;
}
