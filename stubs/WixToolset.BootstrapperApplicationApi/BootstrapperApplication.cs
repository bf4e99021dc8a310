// Stand-in for the WiX Burn engine's managed bootstrapper-application API: the application base
// class with the engine's events, and their event arguments with the properties the handlers use.
using System;
using System.Collections.Generic;

namespace WixToolset.BootstrapperApplicationApi
{
    public abstract class BootstrapperApplication
    {
#pragma warning disable CS0067 // The stand-in engine installs no packages, so it raises only the detect, plan and apply events.
        public event EventHandler<DetectBeginEventArgs> DetectBegin;
        public event EventHandler<DetectRelatedBundleEventArgs> DetectRelatedBundle;
        public event EventHandler<DetectPackageBeginEventArgs> DetectPackageBegin;
        public event EventHandler<DetectPackageCompleteEventArgs> DetectPackageComplete;
        public event EventHandler<DetectRelatedMsiPackageEventArgs> DetectRelatedMsiPackage;
        public event EventHandler<DetectCompleteEventArgs> DetectComplete;
        public event EventHandler<PlanBeginEventArgs> PlanBegin;
        public event EventHandler<PlanCompleteEventArgs> PlanComplete;
        public event EventHandler<PlanMsiFeatureEventArgs> PlanMsiFeature;
        public event EventHandler<PlanMsiPackageEventArgs> PlanMsiPackage;
        public event EventHandler<ApplyBeginEventArgs> ApplyBegin;
        public event EventHandler<ApplyCompleteEventArgs> ApplyComplete;
        public event EventHandler<ApplyDowngradeEventArgs> ApplyDowngrade;
        public event EventHandler<ExecuteBeginEventArgs> ExecuteBegin;
        public event EventHandler<ExecuteCompleteEventArgs> ExecuteComplete;
        public event EventHandler<ExecuteFilesInUseEventArgs> ExecuteFilesInUse;
        public event EventHandler<ExecuteMsiMessageEventArgs> ExecuteMsiMessage;
        public event EventHandler<ExecutePackageBeginEventArgs> ExecutePackageBegin;
        public event EventHandler<ExecutePackageCompleteEventArgs> ExecutePackageComplete;
        public event EventHandler<ExecutePatchTargetEventArgs> ExecutePatchTarget;
        public event EventHandler<ExecuteProcessCancelEventArgs> ExecuteProcessCancel;
        public event EventHandler<ExecuteProgressEventArgs> ExecuteProgress;
        public event EventHandler<ErrorEventArgs> Error;
        public event EventHandler<ProgressEventArgs> Progress;
        public event EventHandler<SystemRestorePointBeginEventArgs> SystemRestorePointBegin;
        public event EventHandler<SystemRestorePointCompleteEventArgs> SystemRestorePointComplete;
        public event EventHandler<CacheBeginEventArgs> CacheBegin;
        public event EventHandler<CacheCompleteEventArgs> CacheComplete;
        public event EventHandler<CacheAcquireBeginEventArgs> CacheAcquireBegin;
        public event EventHandler<CacheAcquireCompleteEventArgs> CacheAcquireComplete;
        public event EventHandler<CacheAcquireProgressEventArgs> CacheAcquireProgress;
        public event EventHandler<CacheAcquireResolvingEventArgs> CacheAcquireResolving;
        public event EventHandler<CacheContainerOrPayloadVerifyBeginEventArgs> CacheContainerOrPayloadVerifyBegin;
        public event EventHandler<CacheContainerOrPayloadVerifyCompleteEventArgs> CacheContainerOrPayloadVerifyComplete;
        public event EventHandler<CacheContainerOrPayloadVerifyProgressEventArgs> CacheContainerOrPayloadVerifyProgress;
        public event EventHandler<CachePackageBeginEventArgs> CachePackageBegin;
        public event EventHandler<CachePackageCompleteEventArgs> CachePackageComplete;
        public event EventHandler<CachePayloadExtractProgressEventArgs> CachePayloadExtractProgress;
        public event EventHandler<CacheVerifyBeginEventArgs> CacheVerifyBegin;
        public event EventHandler<CacheVerifyCompleteEventArgs> CacheVerifyComplete;
        public event EventHandler<CacheVerifyProgressEventArgs> CacheVerifyProgress;
#pragma warning restore CS0067

        /// <summary>Receives the engine and the command before the application runs.</summary>
        protected virtual void OnCreate(IEngine engine, IBootstrapperCommand command) { }

        /// <summary>Runs the application until it quits the engine.</summary>
        protected abstract void Run();

        internal void Start(IEngine engine, IBootstrapperCommand command)
        {
            OnCreate(engine, command);
            Run();
        }

        /// <summary>
        /// Unlike WiX, where these On methods are protected virtual and a subclass can override
        /// them, here they are internal and non-virtual, so a subclass can only subscribe to the
        /// events.
        /// </summary>
        internal void OnDetectBegin(DetectBeginEventArgs e) => DetectBegin?.Invoke(this, e);

        internal void OnDetectComplete(DetectCompleteEventArgs e) => DetectComplete?.Invoke(this, e);

        internal void OnPlanBegin(PlanBeginEventArgs e) => PlanBegin?.Invoke(this, e);

        internal void OnPlanComplete(PlanCompleteEventArgs e) => PlanComplete?.Invoke(this, e);

        internal void OnApplyBegin(ApplyBeginEventArgs e) => ApplyBegin?.Invoke(this, e);

        internal void OnExecuteBegin(ExecuteBeginEventArgs e) => ExecuteBegin?.Invoke(this, e);

        internal void OnExecuteComplete(ExecuteCompleteEventArgs e) => ExecuteComplete?.Invoke(this, e);

        internal void OnApplyComplete(ApplyCompleteEventArgs e) => ApplyComplete?.Invoke(this, e);
    }

    public class ResultEventArgs : EventArgs
    {
        public Result Result { get; set; }
    }

    /// <summary>
    /// No constructor sets these properties, so in this stub each one reads null or zero, whereas
    /// WiX fills them from the engine's error report.
    /// </summary>
    public class ErrorEventArgs : ResultEventArgs
    {
        public string PackageId { get; }
        public int ErrorCode { get; }
        public string ErrorType { get; }
        public string ErrorMessage { get; }
        public int UIHint { get; }
    }

    public class DetectBeginEventArgs : EventArgs
    {
        internal DetectBeginEventArgs(int packageCount)
        {
            PackageCount = packageCount;
        }

        /// <summary>
        /// Only PackageCount is assigned in this stub, so Cached stays false and RegistrationType
        /// null, unlike WiX, where the engine reports both.
        /// </summary>
        public bool Cached { get; }
        public string RegistrationType { get; }
        public int PackageCount { get; }
    }

    public class DetectRelatedBundleEventArgs : EventArgs
    {
        public string BundleTag { get; }
        public bool MissingFromCache { get; }
        public string RelationType { get; }
    }

    public class DetectPackageBeginEventArgs : EventArgs
    {
        public string PackageId { get; }
    }

    public class DetectPackageCompleteEventArgs : EventArgs
    {
        public string PackageId { get; }
        public string State { get; }
    }

    public class DetectRelatedMsiPackageEventArgs : EventArgs
    {
        public string PackageId { get; }
        public string Operation { get; }
    }

    public class DetectCompleteEventArgs : EventArgs
    {
        internal DetectCompleteEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public class PlanBeginEventArgs : EventArgs
    {
        internal PlanBeginEventArgs(int packageCount)
        {
            PackageCount = packageCount;
        }

        public int PackageCount { get; }
    }

    public class PlanCompleteEventArgs : EventArgs
    {
        internal PlanCompleteEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public class PlanMsiFeatureEventArgs : EventArgs
    {
        public string PackageId { get; }
        public string FeatureId { get; }
        public string RecommendedState { get; }
        public string State { get; }
    }

    public class PlanMsiPackageEventArgs : EventArgs
    {
        public string PackageId { get; }
        public ActionState Action { get; }
        public BURN_MSI_PROPERTY ActionMsiProperty { get; set; }
        public bool DisableExternalUiHandler { get; }
        public BOOTSTRAPPER_MSI_FILE_VERSIONING FileVersioning { get; set; }
        public BOOTSTRAPPER_MSI_FILE_VERSIONING RecommendedFileVersioning { get; }
        public bool ShouldExecute { get; }
        public int UiLevel { get; }
    }

    public class ApplyBeginEventArgs : EventArgs
    {
        internal ApplyBeginEventArgs(int phaseCount)
        {
            PhaseCount = phaseCount;
        }

        public int PhaseCount { get; }
    }

    public class ApplyCompleteEventArgs : EventArgs
    {
        internal ApplyCompleteEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; }
        public bool Restart { get; }
        public BOOTSTRAPPER_APPLYCOMPLETE_ACTION Action { get; set; }
    }

    public class ApplyDowngradeEventArgs : EventArgs
    {
        public string Recommendation { get; }
    }

    public class ExecuteBeginEventArgs : EventArgs
    {
        internal ExecuteBeginEventArgs(int packageCount)
        {
            PackageCount = packageCount;
        }

        public int PackageCount { get; }
    }

    public class ExecuteCompleteEventArgs : EventArgs
    {
        internal ExecuteCompleteEventArgs(int status)
        {
            Status = status;
        }

        public int Status { get; }
    }

    public class ExecuteFilesInUseEventArgs : EventArgs
    {
        public string PackageId { get; }
        public string Source { get; }
        public IList<string> Files { get; }
    }

    public class ExecuteMsiMessageEventArgs : EventArgs
    {
        public string PackageId { get; }
        public InstallMessage MessageType { get; }
        public string Message { get; }
        public int UIHint { get; }
        public IList<string> Data { get; }
    }

    public class ExecutePackageBeginEventArgs : EventArgs
    {
        public string PackageId { get; }
        public ActionState Action { get; }
        public bool DisableExternalUiHandler { get; }
        public bool ShouldExecute { get; }
        public int UiLevel { get; }
    }

    public class ExecutePackageCompleteEventArgs : EventArgs
    {
        public string PackageId { get; }
        public ActionState Action { get; }
        public bool Restart { get; }
        public string Recommendation { get; }
        public int HResult { get; }
    }

    public class ExecutePatchTargetEventArgs : EventArgs
    {
        public string PackageId { get; }
        public string TargetProductCode { get; }
    }

    public class ExecuteProcessCancelEventArgs : EventArgs
    {
        public string PackageId { get; }
        public ActionState Action { get; }
        public int ProcessId { get; }
        public string Recommendation { get; }
    }

    public class ExecuteProgressEventArgs : EventArgs
    {
        public int ProgressPercentage { get; }
        public int OverallPercentage { get; }
    }

    public class ProgressEventArgs : EventArgs { }

    public class SystemRestorePointBeginEventArgs : EventArgs { }

    public class SystemRestorePointCompleteEventArgs : EventArgs
    {
        public int Status { get; }
    }

    public class CacheBeginEventArgs : EventArgs { }

    public class CacheCompleteEventArgs : EventArgs
    {
        public int Status { get; }
    }

    public class CacheAcquireBeginEventArgs : EventArgs
    {
        public string Source { get; }
    }

    public class CacheAcquireCompleteEventArgs : EventArgs
    {
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
    }

    public class CacheAcquireProgressEventArgs : EventArgs
    {
        public int OverallPercentage { get; }
    }

    public class CacheAcquireResolvingEventArgs : EventArgs { }

    public class CacheContainerOrPayloadVerifyBeginEventArgs : EventArgs
    {
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
    }

    public class CacheContainerOrPayloadVerifyCompleteEventArgs : EventArgs
    {
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        public int Status { get; }
    }

    public class CacheContainerOrPayloadVerifyProgressEventArgs : EventArgs
    {
        public int OverallPercentage { get; }
    }

    public class CachePackageBeginEventArgs : EventArgs
    {
        public string PackageId { get; }
        public long CachePayloads { get; }
        public long PackageCacheSize { get; }
        public bool Vital { get; }
    }

    public class CachePackageCompleteEventArgs : EventArgs
    {
        public string PackageId { get; }
    }

    public class CachePayloadExtractProgressEventArgs : EventArgs
    {
        public int OverallPercentage { get; }
    }

    public class CacheVerifyBeginEventArgs : EventArgs
    {
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
    }

    public class CacheVerifyCompleteEventArgs : EventArgs
    {
        public string PackageOrContainerId { get; }
        public string PayloadId { get; }
        public int Status { get; }
    }

    public class CacheVerifyProgressEventArgs : EventArgs
    {
        public int OverallPercentage { get; }
    }
}
