using System;
using WixToolset.BootstrapperApplicationApi;

namespace Zenlelio.WELVIREL.Suite.Setup.UI.Bootstrapper
{
    /// <summary>
    /// The bootstrapper application's engine events that the wizard and its steps subscribe to.
    /// </summary>
    public interface ISuiteSetupBootstrapper
    {
        /// <summary>
        /// Handlers receive the engine's event args and may set Cancel or Result on them; the
        /// engine reads back what the subscribers leave there.
        /// </summary>
        event EventHandler<DetectBeginEventArgs> DetectBegin;

        event EventHandler<DetectCompleteEventArgs> DetectComplete;

        event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

        event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        event EventHandler<PlanCompleteEventArgs> PlanComplete;

        event EventHandler<ApplyBeginEventArgs> ApplyBegin;

        event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

        event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;

        event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete;

        event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;

        event EventHandler<ProgressEventArgs> Progress;

        /// <summary>
        /// Error handlers answer through e.Result; with several subscribers, the last one to set it
        /// wins.
        /// </summary>
        event EventHandler<ErrorEventArgs> Error;
    }
}
