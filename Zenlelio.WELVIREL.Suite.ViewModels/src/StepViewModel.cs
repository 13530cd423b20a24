/*
 * Narrows the base step's main area content to this step's own item type, so derived wizard steps
 * read and set a typed item while the value itself stays stored in the base class.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.Extensions.Logging;
using Zenlelio.WELVIREL.Suite.Common;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.UI;
using Zenlelio.WELVIREL.UI.Extensions.SimpleComponentModel;

namespace Zenlelio.WELVIREL.Suite.ViewModels;

/// <summary>
/// Base class of different wizards steps
/// </summary>
internal abstract class StepViewModel<TItem>(object header, string regionName, Enum icon, UiContracts.StepGroup stepGroup, ISettingsServiceContract settingsService, IUIWeakEventListenerService weakEventListenerService, ILoggerFactory loggerFactory, ITelemetryLoggerFactory telemetryLoggerFactory) :
    BaseStepViewModel(header, regionName, icon, stepGroup, settingsService, weakEventListenerService, loggerFactory, telemetryLoggerFactory)
    where TItem : class, UiContracts.IMainAreaItem
{
    [ExcludeFromCodeCoverage]
    public virtual TItem MainAreaContent
    {
        // Yields null when the stored content is not a TItem, since the as cast fails quietly.
        get => base.MainAreaContent as TItem;
        protected set
        {
            base.MainAreaContent = value;
        }
    }
}
