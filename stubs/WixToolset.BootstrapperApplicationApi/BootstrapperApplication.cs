// Stand-in for IBootstrapperApplication and BootstrapperApplication of
// WixToolset.BootstrapperApplicationApi. The installer engine (the host) delivers its messages
// through IBootstrapperApplication; BootstrapperApplication turns each one into its overridable
// On... method, which raises the matching event. Only the members callers use.
using System;

namespace WixToolset.BootstrapperApplicationApi
{
    /// <summary>
    /// The messages the engine sends to the bootstrapper application, in the engine's order:
    /// create, run; detect, plan and apply messages from the engine's thread; shutdown.
    /// </summary>
    public interface IBootstrapperApplication
    {
        /// <summary>
        /// Each message here is a plain void method that takes a finished event-args object. In
        /// WiX, IBootstrapperApplication is a COM interface whose methods take the engine's raw
        /// values and return an HRESULT, and BootstrapperApplication builds the event args from
        /// those values itself.
        /// </summary>
        void OnCreate(CreateEventArgs args);

        void Run();

        void OnDetectBegin(DetectBeginEventArgs args);

        void OnDetectRelatedBundle(DetectRelatedBundleEventArgs args);

        void OnDetectPackageComplete(DetectPackageCompleteEventArgs args);

        void OnDetectComplete(DetectCompleteEventArgs args);

        void OnPlanComplete(PlanCompleteEventArgs args);

        void OnApplyBegin(ApplyBeginEventArgs args);

        void OnExecutePackageBegin(ExecutePackageBeginEventArgs args);

        void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs args);

        void OnProgress(ProgressEventArgs args);

        void OnError(ErrorEventArgs args);

        void OnExecutePackageComplete(ExecutePackageCompleteEventArgs args);

        void OnApplyComplete(ApplyCompleteEventArgs args);

        void OnShutdown(ShutdownEventArgs args);
    }

    public abstract class BootstrapperApplication : IBootstrapperApplication
    {
        /// <summary>
        /// The engine, set in <see cref="OnCreate"/>.
        /// </summary>
        protected IEngine engine;

        public event EventHandler<DetectBeginEventArgs> DetectBegin;

        public event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;

        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;

        public event EventHandler<DetectCompleteEventArgs> DetectComplete;

        public event EventHandler<PlanCompleteEventArgs> PlanComplete;

        public event EventHandler<ApplyBeginEventArgs> ApplyBegin;

        public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;

        public event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;

        public event EventHandler<ProgressEventArgs> Progress;

        public event EventHandler<ErrorEventArgs> Error;

        public event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete;

        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;

        /// <summary>
        /// Runs the bootstrapper application; the engine is released when this returns.
        /// </summary>
        protected abstract void Run();

        protected virtual void OnCreate(CreateEventArgs args)
        {
            engine = args.Engine;
        }

        protected virtual void OnDetectBegin(DetectBeginEventArgs args) => DetectBegin?.Invoke(this, args);

        protected virtual void OnDetectRelatedBundle(DetectRelatedBundleEventArgs args) => DetectRelatedBundle?.Invoke(this, args);

        protected virtual void OnDetectPackageComplete(DetectPackageCompleteEventArgs args) => DetectPackageComplete?.Invoke(this, args);

        protected virtual void OnDetectComplete(DetectCompleteEventArgs args) => DetectComplete?.Invoke(this, args);

        protected virtual void OnPlanComplete(PlanCompleteEventArgs args) => PlanComplete?.Invoke(this, args);

        protected virtual void OnApplyBegin(ApplyBeginEventArgs args) => ApplyBegin?.Invoke(this, args);

        protected virtual void OnExecutePackageBegin(ExecutePackageBeginEventArgs args) => ExecutePackageBegin?.Invoke(this, args);

        protected virtual void OnExecuteMsiMessage(ExecuteMsiMessageEventArgs args) => ExecuteMsiMessage?.Invoke(this, args);

        protected virtual void OnProgress(ProgressEventArgs args) => Progress?.Invoke(this, args);

        protected virtual void OnError(ErrorEventArgs args) => Error?.Invoke(this, args);

        protected virtual void OnExecutePackageComplete(ExecutePackageCompleteEventArgs args) => ExecutePackageComplete?.Invoke(this, args);

        protected virtual void OnApplyComplete(ApplyCompleteEventArgs args) => ApplyComplete?.Invoke(this, args);

        /// <summary>
        /// This stub has an empty body and no Shutdown event, so no handler ever hears of shutdown.
        /// The WiX class raises its Shutdown event here.
        /// </summary>
        protected virtual void OnShutdown(ShutdownEventArgs args)
        {
        }

        void IBootstrapperApplication.OnCreate(CreateEventArgs args) => OnCreate(args);

        void IBootstrapperApplication.Run() => Run();

        void IBootstrapperApplication.OnDetectBegin(DetectBeginEventArgs args) => OnDetectBegin(args);

        void IBootstrapperApplication.OnDetectRelatedBundle(DetectRelatedBundleEventArgs args) => OnDetectRelatedBundle(args);

        void IBootstrapperApplication.OnDetectPackageComplete(DetectPackageCompleteEventArgs args) => OnDetectPackageComplete(args);

        void IBootstrapperApplication.OnDetectComplete(DetectCompleteEventArgs args) => OnDetectComplete(args);

        void IBootstrapperApplication.OnPlanComplete(PlanCompleteEventArgs args) => OnPlanComplete(args);

        void IBootstrapperApplication.OnApplyBegin(ApplyBeginEventArgs args) => OnApplyBegin(args);

        void IBootstrapperApplication.OnExecutePackageBegin(ExecutePackageBeginEventArgs args) => OnExecutePackageBegin(args);

        void IBootstrapperApplication.OnExecuteMsiMessage(ExecuteMsiMessageEventArgs args) => OnExecuteMsiMessage(args);

        void IBootstrapperApplication.OnProgress(ProgressEventArgs args) => OnProgress(args);

        void IBootstrapperApplication.OnError(ErrorEventArgs args) => OnError(args);

        void IBootstrapperApplication.OnExecutePackageComplete(ExecutePackageCompleteEventArgs args) => OnExecutePackageComplete(args);

        void IBootstrapperApplication.OnApplyComplete(ApplyCompleteEventArgs args) => OnApplyComplete(args);

        void IBootstrapperApplication.OnShutdown(ShutdownEventArgs args) => OnShutdown(args);
    }
}
