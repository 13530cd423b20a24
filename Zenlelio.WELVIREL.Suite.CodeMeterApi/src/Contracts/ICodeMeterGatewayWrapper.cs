/*
 * Declares the license gateway calls. Each returns a JsonReturnType and hands the parsed reply
 * back through an out parameter, so callers test the return value before reading it. The
 * activation and auto-update calls take a firm code, a context string and a CmActID, and yield a
 * JsonUpdate.
 */
using Zenlelio.WELVIREL.Suite.CodeMeterApi.Gateway;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.Contracts;

public interface ICodeMeterGatewayWrapper
{
    #region Methods

    JsonReturnType GetTicketInformation(string ticket, out JsonTicketInformation ticketInformation);

    JsonReturnType GetAutoUpdateInformation(string containerSerial, out JsonTicketInformation autoUpdateInformation);

    JsonReturnType DoActivation(string ticket, uint firmCode, string context, string licensesIds, string cmActId, string comment, out JsonUpdate getLicenses);

    JsonReturnType DoAutoUpdate(uint firmCode, string context, string cmActId, string comment, out JsonUpdate getLicenses);

    JsonReturnType ConfirmLicenseUpdate(string context, string ticket, string serial, out JsonStatus confirmation);

    JsonReturnType GetLicenseInformationFile(uint firmCode, string cmActId, out JsonUpdate update);
	#endregion
}
