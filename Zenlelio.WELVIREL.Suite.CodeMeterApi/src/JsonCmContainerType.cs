/*
 * Container type as exchanged in JSON (id, firm code, CmActId and name). GetCmContainerType
 * derives the kind from the firm code and CmActId, and the three Is helpers are built on it.
 */
using System;
using Newtonsoft.Json;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi
{
    public class JsonCmContainerType
    {
        public enum CmContainerType
        {
            CmDongle,
            CmActLicense,
            CmCloudContainer,
            CmCloudLiteContainer,
            CustomLicensing,
        }

        [JsonProperty("id")]
        public uint Id { get; set; }

        [JsonProperty("firmcode")]
        public uint FirmCode { get; set; }

        [JsonProperty("cmactid")]
        public string? CmActId { get; set; }

        [JsonProperty("name")]
        public string? Name { get; set; }

        /// <summary>
        /// Checks run in order: a firm code below 6000000 throws first, then any CmActId that is
        /// not exactly four characters, so even "1000" throws under a low firm code. "1000" is a
        /// dongle. "2zzz" and "2yyy", in any case, are tested before the generic "2" prefix, which
        /// they would otherwise match. Examples: "2ZZZ" gives CmCloudLiteContainer, "2100" gives
        /// CmActLicense, "3001" gives CmCloudContainer and "4000" throws. A null CmActId fails with
        /// NullReferenceException.
        /// </summary>
        public CmContainerType GetCmContainerType()
        {
            if (FirmCode < 6000000)
            {
                throw new ArgumentException("This sample does not support CmDongle and CmActLicense Firm Codes.");
            }

            if (CmActId!.Length != 4)
            {
                throw new ArgumentException("CmActId does not have 4 digits.");
            }

            if (CmActId.Equals("1000"))
            {
                return CmContainerType.CmDongle;
            }

            if (CmActId.Equals("2zzz", StringComparison.CurrentCultureIgnoreCase))
            {
                return CmContainerType.CmCloudLiteContainer;
            }

            if (CmActId.Equals("2yyy", StringComparison.CurrentCultureIgnoreCase))
            {
                return CmContainerType.CustomLicensing;
            }

            if (CmActId.StartsWith("2"))
            {
                return CmContainerType.CmActLicense;
            }

            if (CmActId.StartsWith("3"))
            {
                return CmContainerType.CmCloudContainer;
            }

            throw new ArgumentException("Unknown CmContainerType.");
        }

        /// <summary>
        /// The helpers pass on GetCmContainerType's exceptions rather than returning false.
        /// </summary>
        public bool IsDongle()
        {
            return GetCmContainerType() == CmContainerType.CmDongle;
        }

        public bool IsCmActLicense()
        {
            return GetCmContainerType() == CmContainerType.CmActLicense;
        }

        public bool IsCloud()
        {
            return GetCmContainerType() == CmContainerType.CmCloudContainer;
        }
    }
}
