/*
 * Describes one CodeMeter container by mask and serial, with an optional version, CmAct id and
 * name, plus the server that hosts it. A container whose mask and serial are both zero counts as
 * created automatically and leaves its version check entirely to the server. Any other container
 * must have a known version of at least 3.0, and its server must pass the check too.
 */
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.CodeMeterApi.LicenseManager
{
    class CodeMeterContainer : ICodeMeterContainer
    {
        private const string _REQUIRED_CM_CONTAINER_VERSION = "3.0";

        private readonly Version? _Version;

        public CodeMeterContainer(ushort mask, uint serial, ICodeMeterServer server)
        {
            Mask = mask;
            Serial = serial;
            Server = server;
        }

        public CodeMeterContainer(ushort mask, uint serial, ICodeMeterServer server, Version? version, string cmActId, string name)
            : this(mask, serial, server)
        {
            _Version = version;
            CmActId = cmActId;
            ContainerName = name;
        }

        public bool HasRequiredVersion()
        {
            if (CreateAutomatically)
            {
                return Server.HasRequiredVersion();
            }

            if (_Version is null)
            {
                return false;
            }

            var requiredVersion = new Version(_REQUIRED_CM_CONTAINER_VERSION);

            if (_Version.CompareTo(requiredVersion) < 0)
            {
                return false;
            }

            return Server.HasRequiredVersion();
        }
        

        public override string ToString()
        {

            return $"{Mask}-{Serial}";
        }

        #region ICodeMeterContainer

        public string Version
                {
            get
            {
                if (_Version is not null)
                {
                    // Minor is padded to two digits, so version 3.5 shows as "3.05" and 3.10 as
                    // "3.10"; a null version shows as "unknown".
                    return $"{_Version.Major}.{_Version.Minor:00}";
                }

                return @"unknown";
            }
        }

        public string? CmActId { get; }

        public string? ContainerName { get; }

        public uint Serial { get; }

        public ushort Mask { get; }

        public bool CreateAutomatically => Mask == 0 && Serial == 0;

        public ICodeMeterServer Server { get; }

        #endregion
    }
}
