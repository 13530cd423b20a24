// Stand-in for the outside Zenlelio.Licensing connector: its exception types
// (Zenlelio.Licensing.Data.Exceptions, Zenlelio.Licensing.EnforcementNet.Exceptions).

namespace Zenlelio.Licensing.Data.Exceptions
{
    public class ZenlelioLicensingException : Exception
    {
        public ZenlelioLicensingException(string message) : base(message)
        {
        }

        public string ErrorCode { get; init; } = string.Empty;
    }
}

namespace Zenlelio.Licensing.EnforcementNet.Exceptions
{
    using Zenlelio.Licensing.Data.Exceptions;

    /// <summary>
    /// A failed feature list request; FeatureList holds the features read before the failure.
    /// </summary>
    public class ZenlelioLicensingFeatureListRequestException : ZenlelioLicensingException
    {
        public ZenlelioLicensingFeatureListRequestException(string message, IEnumerable<IFeature>? featureList) : base(message)
        {
            FeatureList = featureList;
        }

        public IEnumerable<IFeature>? FeatureList { get; }
    }
}
