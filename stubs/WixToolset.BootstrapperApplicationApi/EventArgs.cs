// Stand-in for the event-argument types of WixToolset.BootstrapperApplicationApi, which the
// installer engine hands to the bootstrapper application with each message. Only the members
// callers use; the host creates them through the constructors.
using System;
using System.Collections.Generic;

namespace WixToolset.BootstrapperApplicationApi
{
    public abstract class HResultEventArgs : EventArgs
    {
        public int HResult { get; set; }
    }

    public abstract class CancellableHResultEventArgs : HResultEventArgs
    {
        protected CancellableHResultEventArgs(bool cancelRecommendation)
        {
            Cancel = cancelRecommendation;
        }

        public bool Cancel { get; set; }
    }

    public abstract class StatusEventArgs : HResultEventArgs
    {
        protected StatusEventArgs(int hrStatus)
        {
            Status = hrStatus;
        }

        public int Status { get; }
    }

    public abstract class ResultEventArgs : HResultEventArgs
    {
        protected ResultEventArgs(Result recommendation)
        {
            // Result starts at the engine's recommendation and is the field a handler overwrites.
            // Unlike the library, this stub keeps no separate Recommendation.
            Result = recommendation;
        }

        public Result Result { get; set; }
    }

    public class CreateEventArgs : HResultEventArgs
    {
        public CreateEventArgs(IEngine engine, IBootstrapperCommand command)
        {
            Engine = engine;
            Command = command;
        }

        public IEngine Engine { get; }

        public IBootstrapperCommand Command { get; }
    }

    public class ShutdownEventArgs : HResultEventArgs
    {
        public ShutdownEventArgs(BOOTSTRAPPER_SHUTDOWN_ACTION action)
        {
            Action = action;
        }

        /// <summary>
        /// In this stub the action is get-only, so a handler cannot ask for a shutdown action such
        /// as a restart or reload. In the library, Action can be set.
        /// </summary>
        public BOOTSTRAPPER_SHUTDOWN_ACTION Action { get; }
    }

    public class DetectBeginEventArgs : CancellableHResultEventArgs
    {
        public DetectBeginEventArgs(bool cached, RegistrationType registrationType, int packageCount, bool cancelRecommendation)
            : base(cancelRecommendation)
        {
            Cached = cached;
            RegistrationType = registrationType;
            PackageCount = packageCount;
        }

        public bool Cached { get; }

        public RegistrationType RegistrationType { get; }

        public int PackageCount { get; }
    }

    public class DetectRelatedBundleEventArgs : CancellableHResultEventArgs
    {
        public DetectRelatedBundleEventArgs(string productCode, RelationType relationType, string bundleTag, bool perMachine, string version, bool cancelRecommendation)
            : base(cancelRecommendation)
        {
            ProductCode = productCode;
            RelationType = relationType;
            BundleTag = bundleTag;
            PerMachine = perMachine;
            Version = version;
        }

        public string ProductCode { get; }

        public RelationType RelationType { get; }

        public string BundleTag { get; }

        public bool PerMachine { get; }

        public string Version { get; }
    }

    public class DetectPackageCompleteEventArgs : StatusEventArgs
    {
        public DetectPackageCompleteEventArgs(string packageId, int hrStatus, PackageState state)
            : base(hrStatus)
        {
            PackageId = packageId;
            State = state;
        }

        public string PackageId { get; }

        public PackageState State { get; }
    }

    public class DetectCompleteEventArgs : StatusEventArgs
    {
        public DetectCompleteEventArgs(int hrStatus) : base(hrStatus)
        {
        }
    }

    public class PlanCompleteEventArgs : StatusEventArgs
    {
        public PlanCompleteEventArgs(int hrStatus) : base(hrStatus)
        {
        }
    }

    public class ApplyBeginEventArgs : CancellableHResultEventArgs
    {
        public ApplyBeginEventArgs(bool cancelRecommendation) : base(cancelRecommendation)
        {
        }
    }

    public class ApplyCompleteEventArgs : StatusEventArgs
    {
        public ApplyCompleteEventArgs(int hrStatus, ApplyRestart restart) : base(hrStatus)
        {
            Restart = restart;
        }

        public ApplyRestart Restart { get; }
    }

    public class ExecutePackageBeginEventArgs : CancellableHResultEventArgs
    {
        public ExecutePackageBeginEventArgs(string packageId, bool shouldExecute, ActionState action, bool cancelRecommendation)
            : base(cancelRecommendation)
        {
            PackageId = packageId;
            ShouldExecute = shouldExecute;
            Action = action;
        }

        public string PackageId { get; }

        public bool ShouldExecute { get; }

        public ActionState Action { get; }
    }

    public class ExecutePackageCompleteEventArgs : StatusEventArgs
    {
        public ExecutePackageCompleteEventArgs(string packageId, int hrStatus, ApplyRestart restart, BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION action)
            : base(hrStatus)
        {
            PackageId = packageId;
            Restart = restart;
            Action = action;
        }

        public string PackageId { get; }

        public ApplyRestart Restart { get; }

        /// <summary>
        /// In this stub the action is get-only, so a handler cannot change what happens after the
        /// package completes. In the library, Action can be set.
        /// </summary>
        public BOOTSTRAPPER_EXECUTEPACKAGECOMPLETE_ACTION Action { get; }
    }

    public class ExecuteMsiMessageEventArgs : ResultEventArgs
    {
        public ExecuteMsiMessageEventArgs(string packageId, InstallMessage messageType, int uiHint, string message, IList<string> data, Result recommendation)
            : base(recommendation)
        {
            PackageId = packageId;
            MessageType = messageType;
            UIHint = uiHint;
            Message = message;
            Data = data;
        }

        public string PackageId { get; }

        public InstallMessage MessageType { get; }

        public int UIHint { get; }

        public string Message { get; }

        public IList<string> Data { get; }
    }

    public class ProgressEventArgs : CancellableHResultEventArgs
    {
        public ProgressEventArgs(int progressPercentage, int overallPercentage, bool cancelRecommendation)
            : base(cancelRecommendation)
        {
            ProgressPercentage = progressPercentage;
            OverallPercentage = overallPercentage;
        }

        public int ProgressPercentage { get; }

        public int OverallPercentage { get; }
    }

    public class ErrorEventArgs : ResultEventArgs
    {
        public ErrorEventArgs(ErrorType errorType, int errorCode, string errorMessage, int uiHint, IList<string> data, Result recommendation)
            : base(recommendation)
        {
            ErrorType = errorType;
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
            UIHint = uiHint;
            Data = data;
        }

        public ErrorType ErrorType { get; }

        public int ErrorCode { get; }

        public string ErrorMessage { get; }

        public int UIHint { get; }

        public IList<string> Data { get; }
    }
}
