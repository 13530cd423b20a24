using System;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Common.Services;

public abstract class NotificationAction
{
    /// <summary>
    /// Each instance gets a fresh identifier, so two actions with equal settings still differ by
    /// Id.
    /// </summary>
    public Guid Id { get; } = Guid.NewGuid();

    /// <summary>
    /// Optional instruction for the notification action.
    /// </summary>
    public ISerializableLocalizationData Instruction { get; protected init; }

    /// <summary>
    /// Specifies whether the action will close the notification center (default - true).
    /// </summary>
    public bool CloseNotificationCenter { get; protected init; } = true;

    /// <summary>
    /// Specifies whether the action will be executed by an external component.
    /// </summary>
    public bool IsExternalAction { get; protected init; }

    /// <summary>
    /// Specifies whether the action is system default.
    /// </summary>
    public bool IsSystemDefault { get; protected init; }

    /// <summary>
    /// Built once in the constructor; the public Command exposes it only through the ICommand
    /// interface.
    /// </summary>
    private readonly Zenlelio.WELVIREL.UI.DelegateCommand<ISimpleComponentModelServiceContract> _Command;
    public Zenlelio.WELVIREL.UI.ICommand<ISimpleComponentModelServiceContract> Command => _Command;

    protected NotificationAction()
    {
        // Binds the virtual CanExecute and abstract Execute, so derived overrides are what run.
        _Command = new Zenlelio.WELVIREL.UI.DelegateCommand<ISimpleComponentModelServiceContract>(Execute, CanExecute);
    }

    /// <summary>
    /// By default the action can run only when a service instance is supplied.
    /// </summary>
    protected virtual bool CanExecute(ISimpleComponentModelServiceContract simpleComponentModelService)
    {
        return simpleComponentModelService != null;
    }

    protected abstract void Execute(ISimpleComponentModelServiceContract simpleComponentModelService);

    /// <summary>
    /// Derived actions call this when the state their CanExecute reads has changed, so bound
    /// controls re-query it.
    /// </summary>
    protected void RaiseCanExecuteChanged()
    {
        _Command.RaiseCanExecuteChanged();
    }
}
