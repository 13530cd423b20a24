using System;
using System.ComponentModel.Composition;
using System.Diagnostics.CodeAnalysis;

using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;

using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace Zenlelio.WELVIREL.Suite.Models.Services;

/// <summary>
/// The registry service for handling registry entries.
/// </summary>
/// <remarks>
/// Initializes a new instance of the <see cref="RegistryService"/> class.
/// </remarks>
/// <param name="loggerFactory">
/// The MEF contract to the <see cref="ILoggerFactory"/> service.
/// </param>
/// <param name="adminRegistryToolService">
/// The MEF contract to the <see cref="IAdminRegistryToolServiceContract"/> service.
/// </param>
[Export( typeof( IRegistryServiceContract ) )]
internal sealed class RegistryService : ReadOnlyRegistryService, IRegistryServiceContract
{
	#region Constants

	/// <summary>
	/// The registry key name for the Zenlelio suite settings.
	/// </summary>
	internal const string ZENLELIO_SUITE_KEY = @"SOFTWARE\Zenlelio\QualitySuite";

	#endregion Constants

	#region Fields

	private readonly IAdminRegistryToolServiceContract _AdminRegistryToolService;
	private readonly ILogger<RegistryService> _Logger;

	#endregion Fields

	#region Constructors

	/// <summary>
	/// The local machine root is wrapped in its own adapter, so its writes go to the elevated
	/// helper and its create and delete calls are rejected.
	/// </summary>
	[ImportingConstructor]
	public RegistryService( [Import] IAdminRegistryToolServiceContract adminRegistryToolService, [Import] ILoggerFactory loggerFactory )
		: base( loggerFactory,
				new RegistryKeyAdapter( Registry.CurrentUser, loggerFactory ),
				new RegistryKeyAdapterForLocalMachine( Registry.LocalMachine, adminRegistryToolService, loggerFactory ),
				new RegistryKeyAdapter( Registry.ClassesRoot, loggerFactory ),
				new RegistryKeyAdapter( Registry.Users, loggerFactory ),
				new RegistryKeyAdapter( Registry.PerformanceData, loggerFactory ),
				new RegistryKeyAdapter( Registry.CurrentConfig, loggerFactory ) )
	{
		// The logger factory has already been passed to the base class and to every adapter before
		// this check runs, so a null factory may fail there first rather than with this exception.
		_AdminRegistryToolService = adminRegistryToolService ?? throw new ArgumentNullException( nameof( adminRegistryToolService ) );
		_Logger = new Logger<RegistryService>( loggerFactory ?? throw new ArgumentNullException( nameof( loggerFactory ) ) );
		_Logger.LogTrace( "Service is started" );
	}

	#endregion Constructors

	#region Methods

	/// <summary>
	/// Sets the value as base type of any value object.
	/// </summary>
	/// <param name="keyName">
	/// The key location as <see cref="string"/>.
	/// </param>
	/// <param name="valueName">
	/// The value name in the corresponding <paramref name="keyName"/>.
	/// </param>
	/// <param name="value">
	/// The value as base type of any value item.
	/// </param>
	public void SetValue( string keyName, string valueName, object value )
	{
		ArgumentException.ThrowIfNullOrEmpty( keyName );
		ArgumentException.ThrowIfNullOrEmpty( valueName );
		ArgumentNullException.ThrowIfNull( value );

		// Any key path that begins with the local machine root name is sent to the elevated
		// helper; every other root is written in this process. The match is case-sensitive, so a
		// path whose root is spelled in another case goes down the in-process branch.
		if ( keyName.StartsWith( LocalMachine.Name, StringComparison.InvariantCulture ) )
		{
			_AdminRegistryToolService.SetValueInRegistry( keyName, valueName, value );
		}
		else
		{
			// A failed in-process write is only logged and never reaches the caller, whereas a
			// write through the helper is not wrapped here, so any exception it raises does reach
			// the caller.
			try
			{
				Registry.SetValue( keyName, valueName, value );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to set registry value {value} in {keyName}/{valueName}",
					value, keyName, valueName );
			}
		}
	}

	/// <summary>
	/// Revokes the admin privileges in the admin registry tool process.
	/// </summary>
	public void RevokeAdminRights()
		=> _AdminRegistryToolService.ExitAdminRightsProcess();

	#endregion Methods

	#region Overrides of ReadOnlyRegistryService

	/// <summary>
	/// Gets the registry key related to <see cref="Registry.CurrentUser"/>.
	/// </summary>
	public new IRegistryKey CurrentUser
		=> (IRegistryKey)base.CurrentUser;

	/// <summary>
	/// Gets the registry key related to <see cref="Registry.LocalMachine"/>.
	/// </summary>
	public new IRegistryKey LocalMachine
		=> (IRegistryKey)base.LocalMachine;

	/// <summary>
	/// Gets the registry key related to <see cref="Registry.ClassesRoot"/>.
	/// </summary>
	public new IRegistryKey ClassesRoot
		=> (IRegistryKey)base.ClassesRoot;

	/// <summary>
	/// Gets the registry key related to <see cref="Registry.Users"/>.
	/// </summary>
	public new IRegistryKey Users
		=> (IRegistryKey)base.Users;

	/// <summary>
	/// Gets the registry key related to <see cref="Registry.PerformanceData"/>.
	/// </summary>
	public new IRegistryKey PerformanceData
		=> (IRegistryKey)base.PerformanceData;

	/// <summary>
	/// Gets the registry key related to <see cref="Registry.CurrentConfig"/>.
	/// </summary>
	public new IRegistryKey CurrentConfig
		=> (IRegistryKey)base.CurrentConfig;

	#endregion Overrides of ReadOnlyRegistryService

	#region Nested type: RegistryKeyAdapter

	/// <summary>
	/// Wraps a writable registry key and logs each failed operation instead of throwing. Operations
	/// that return a key give null on failure, so callers must check for null.
	/// </summary>
	[ExcludeFromCodeCoverage]
	private class RegistryKeyAdapter : ReadOnlyRegistryKeyAdapter, IRegistryKey
	{
		private readonly ILoggerFactory _LoggerFactory;
		private readonly ILogger<RegistryKeyAdapter> _Logger;

		public RegistryKeyAdapter( RegistryKey key, ILoggerFactory loggerFactory )
			: base( key, loggerFactory )
		{
			_LoggerFactory = loggerFactory;
			_Logger = new Logger<RegistryKeyAdapter>( loggerFactory );
		}

		/// <inheritdoc />
		public virtual IRegistryKey CreateSubKey( string subkey )
		{
			try
			{
				// Each child adapter gets the logger factory, so keys opened from it log the same
				// way.
				return new RegistryKeyAdapter( _Key.CreateSubKey( subkey ), _LoggerFactory );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to create registry sub key {subkey} at registry key {key}", subkey, _Key?.Name );
				return null;
			}
		}

		/// <inheritdoc />
		public virtual IRegistryKey CreateSubKey( string subkey, bool writable )
		{
			try
			{
				return new RegistryKeyAdapter( _Key.CreateSubKey( subkey, writable ), _LoggerFactory );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to create writeable ({writable}) registry sub key {subkey} at registry key {key}", writable, subkey, _Key?.Name );
				return null;
			}
		}


		/// <inheritdoc />
		public virtual void DeleteSubKey( string subkey )
		{
			try
			{
				_Key.DeleteSubKey( subkey );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to delete registry sub key {subkey} at registry key {key}", subkey, _Key?.Name );
			}
		}

		/// <inheritdoc />
		public virtual void DeleteSubKey( string subkey, bool throwOnMissingSubKey )
		{
			try
			{
				_Key.DeleteSubKey( subkey, throwOnMissingSubKey );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to delete registry sub key {subkey}, with throw on missing {throwOnMissingSubKey} at registry key {key}", subkey, throwOnMissingSubKey, _Key?.Name );
				// Only the overloads that take a throw flag rethrow, and only when the flag is
				// true; the overloads without the flag never throw.
				if ( throwOnMissingSubKey )
				{
					throw;
				}
			}
		}

		/// <inheritdoc />
		public virtual void DeleteSubKeyTree( string subkey )
		{
			try
			{
				_Key.DeleteSubKeyTree( subkey );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to delete registry sub key tree {subkey} at registry key {key}", subkey, _Key?.Name );
			}
		}

		/// <inheritdoc />
		public virtual void DeleteSubKeyTree( string subkey, bool throwOnMissingSubKey )
		{
			try
			{
				_Key.DeleteSubKeyTree( subkey, throwOnMissingSubKey );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to delete registry sub key tree {subkey}, with throw on missing {throwOnMissingSubKey} at registry key {key}", subkey, throwOnMissingSubKey, _Key?.Name );
				if ( throwOnMissingSubKey )
				{
					throw;
				}
			}
		}


		/// <inheritdoc />
		public virtual void DeleteValue( string name )
		{
			try
			{
				_Key.DeleteValue( name );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to delete registry value {name} at registry key {key}", name, _Key?.Name );
			}
		}

		/// <inheritdoc />
		public virtual void DeleteValue( string name, bool throwOnMissingValue )
		{
			try
			{
				_Key.DeleteValue( name, throwOnMissingValue );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to delete registry value {name}, with throw on missing {throwOnMissingValue} at registry key {key}", name, throwOnMissingValue, _Key?.Name );
				if ( throwOnMissingValue )
				{
					throw;
				}
			}
		}

		/// <summary>
		/// Sets the value at this <paramref name="name"/>.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public virtual void SetValue( string name, object value )
		{
			try
			{
				_Key.SetValue( name, value );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to set registry value {value} at name {name} at registry key {key}", value, name, _Key?.Name );
			}
		}

		/// <summary>
		/// Sets the value at <paramref name="subPath"/> and <paramref name="name"/>.
		/// </summary>
		/// <param name="subPath"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public virtual void SetValue( string subPath, string name, object value )
		{
			try
			{
				// This builds a full path from this key's name and the sub path and writes through
				// the static registry call, so a missing sub key is created rather than reported.
				Registry.SetValue( _Key.Name + @"\" + subPath, name, value );
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to set registry value {value} at sub path {subPath} and name {name} at registry key {key}", value, subPath, name, _Key?.Name );
			}
		}

		#region Overrides of ReadOnlyRegistryKeyAdapter

		/// <inheritdoc />
		public override IRegistryKey OpenSubKey( string name )
		{
			try
			{
				RegistryKey key = _Key.OpenSubKey( name );
				// A missing sub key gives null here without an exception, so nothing is logged for
				// it.
				return key != null
						? new RegistryKeyAdapter( key, _LoggerFactory )
						: null;
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to open sub key with name {name} at registry key {key}", name, _Key?.Name );
				return null;
			}
		}

		/// <inheritdoc />
		public override IRegistryKey OpenSubKey( string name, bool writable )
		{
			try
			{
				RegistryKey key = _Key.OpenSubKey( name, writable );
				return key != null
						? new RegistryKeyAdapter( key, _LoggerFactory )
						: null;
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to open writable ({writable}) sub key with name {name} at registry key {key}", writable, name, _Key?.Name );
				return null;
			}
		}

		#endregion
	}

	#endregion

	#region Nested type: RegistryKeyAdapterForLocalMachine

	/// <remarks>
	/// Initializes a new instance of the <see cref="RegistryKeyAdapterForLocalMachine"/> class.
	/// </remarks>
	/// <param name="key">
	/// The initial <see cref="RegistryKey"/>
	/// </param>
	/// <param name="adminRegistryToolService">
	/// The <see cref="IAdminRegistryToolServiceContract"/> service to access the registry data of <see cref="Registry.LocalMachine"/>.
	/// </param>
	/// <param name="loggerFactory">
	/// The <see cref="ILoggerFactory"/> to create loggers for logging.
	/// </param>
	[ExcludeFromCodeCoverage]
	private sealed class RegistryKeyAdapterForLocalMachine : RegistryKeyAdapter
	{
		/// <summary>
		/// Every create and delete call on the local machine root is logged as critical and then
		/// throws NotSupportedException, unlike the base adapter, which only logs. Callers must not
		/// expect the base adapter's log-and-continue behaviour here.
		/// </summary>
		private const string _NOT_SUPPORTED_EXCEPTION_TEXT = "This is currently not supported by the AdminRegistryTool";
		private readonly IAdminRegistryToolServiceContract _AdminRegistryToolService;
		private readonly ILoggerFactory _LoggerFactory;
		private readonly ILogger<RegistryKeyAdapterForLocalMachine> _Logger;

		public RegistryKeyAdapterForLocalMachine( RegistryKey key, IAdminRegistryToolServiceContract adminRegistryToolService, ILoggerFactory loggerFactory )
			: base( key, loggerFactory )
		{
			_AdminRegistryToolService = adminRegistryToolService;
			_LoggerFactory = loggerFactory;
			_Logger = new Logger<RegistryKeyAdapterForLocalMachine>( loggerFactory );
		}

		#region Overrides of RegistryKeyAdapter

		/// <inheritdoc />
		public override IRegistryKey CreateSubKey( string subkey )
		{
			_Logger.LogCritical( "CreateSubKey {subkey} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, subkey, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}

		/// <inheritdoc />
		public override IRegistryKey CreateSubKey( string subkey, bool writable )
		{
			_Logger.LogCritical( "CreateSubKey {subkey}, {writeable} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, subkey, writable, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}


		/// <inheritdoc />
		public override void DeleteSubKey( string subkey )
		{
			_Logger.LogCritical( "DeleteSubKey {subkey} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, subkey, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}

		/// <inheritdoc />
		public override void DeleteSubKey( string subkey, bool throwOnMissingSubKey )
		{
			_Logger.LogCritical( "DeleteSubKey {subkey}, {throwOnMissingSubKey} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, subkey, throwOnMissingSubKey, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}

		/// <inheritdoc />
		public override void DeleteSubKeyTree( string subkey )
		{
			_Logger.LogCritical( "DeleteSubKeyTree {subkey} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, subkey, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}

		/// <inheritdoc />
		public override void DeleteSubKeyTree( string subkey, bool throwOnMissingSubKey )
		{
			_Logger.LogCritical( "DeleteSubKeyTree {subkey}, {throwOnMissingSubKey} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, subkey, throwOnMissingSubKey, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}


		/// <inheritdoc />
		public override void DeleteValue( string name )
		{
			_Logger.LogCritical( "DeleteValue {name} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, name, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}

		/// <inheritdoc />
		public override void DeleteValue( string name, bool throwOnMissingValue )
		{
			_Logger.LogCritical( "DeleteValue {name}, {throwOnMissingValue} at registry key {key}: " + _NOT_SUPPORTED_EXCEPTION_TEXT, name, throwOnMissingValue, _Key?.Name );
			throw new NotSupportedException( _NOT_SUPPORTED_EXCEPTION_TEXT );
		}

		/// <inheritdoc />
		public override IRegistryKey OpenSubKey( string name )
		{
			try
			{
				// The sub key is opened twice: once to test that it exists and again for the
				// adapter. The key from the first call is not kept.
				return _Key.OpenSubKey( name ) != null
						? new RegistryKeyAdapterForLocalMachine( _Key.OpenSubKey( name ), _AdminRegistryToolService, _LoggerFactory )
						: null;
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to open subkey {name} at registry key {key}", name, _Key?.Name );
				return null;
			}
		}

		/// <inheritdoc />
		public override IRegistryKey OpenSubKey( string name, bool writable )
		{
			try
			{
				// The existence test opens the key read-only and only the second call uses the
				// writable flag, so a key that can be read but not written can still fail on the
				// second call.
				return _Key.OpenSubKey( name ) != null
						? new RegistryKeyAdapterForLocalMachine( _Key.OpenSubKey( name, writable ), _AdminRegistryToolService, _LoggerFactory )
						: null;
			}
			catch ( Exception ex )
			{
				_Logger.LogError( ex, "Failed to open writeable ({writeable}) subkey {name} at registry key {key}", writable, name, _Key?.Name );
				return null;
			}
		}

		/// <summary>
		/// Sets the value at this <paramref name="name"/>.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void SetValue( string name, object value )
			=> _AdminRegistryToolService.SetValueInRegistry( _Key.Name, name, value );

		/// <summary>
		/// Sets the value at <paramref name="subPath"/> and <paramref name="name"/>.
		/// </summary>
		/// <param name="subPath"></param>
		/// <param name="name"></param>
		/// <param name="value"></param>
		public override void SetValue( string subPath, string name, object value )
			=> _AdminRegistryToolService.SetValueInRegistry( _Key.Name + @"\" + subPath, name, value );

		#endregion
	}

	#endregion
}
