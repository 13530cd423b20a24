/*
 * Shared base for installation stages. It provides a logger per stage type, a State whose changes
 * go through SetProperty, the progress constants, and software and version values read on demand
 * for log messages. T only sets the logger's category.
 */
using System;

using Microsoft.Extensions.Logging;

using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
    internal abstract class InstallationStage<T> : NotifyPropertyChanged where T : IInstallationStage
    {
        protected const Double START_PROGRESS_VALUE = 10d;
        protected const Double P20_PROGRESS_VALUE = 20d;
        protected const Double P30_PROGRESS_VALUE = 30d;
        protected const Double P50_PROGRESS_VALUE = 50d;
        protected const Double P70_PROGRESS_VALUE = 70d;
        protected const Double P90_PROGRESS_VALUE = 90d;

        protected const Double FULL_PROGRESS_VALUE = 100d;
        
        /// <summary>
        /// Invoked on every read of InstalledSoftware and InstalledVersion, so log messages show
        /// the values current at that moment rather than at construction.
        /// </summary>
        private readonly Func<Object> _InstalledSoftware;
        private readonly Func<String> _InstalledVersion;

        private InstallationState _State;

        protected InstallationStage(InstallationState state, ILoggerFactory loggerFactory, Func<Object> installedSoftware, Func<String> installedVersion, StageExecution executionCondition)
        {
            _InstalledSoftware = installedSoftware ?? throw new ArgumentNullException(nameof(installedSoftware));
            _InstalledVersion = installedVersion ?? throw new ArgumentNullException(nameof(installedVersion));

            Logger = new Logger<T>(loggerFactory ?? throw new ArgumentNullException(nameof(loggerFactory)));
            // State starts at the value each stage passes in; DownloadStage's Cancel relies on
            // this initial value to recognise a stage that has not run.
            State = state;
            ExecutionCondition = executionCondition;
        }

        public InstallationState State
        {
            get
            {
                return _State;
            }
            protected set
            {
                SetProperty(ref _State, value);
            }
        }

        protected ILogger<T> Logger { get; }

        protected Object InstalledSoftware
        {
            get
            {
                return _InstalledSoftware();
            }
        }

        protected String InstalledVersion
        {
            get
            {
                return _InstalledVersion();
            }
        }

        /// <summary>
        /// Stored for callers; nothing in this class reads it.
        /// </summary>
        public StageExecution ExecutionCondition { get; }
    }
}
