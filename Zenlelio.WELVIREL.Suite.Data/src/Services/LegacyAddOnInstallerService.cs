using Zenlelio.WELVIREL.Suite.Base;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.Suite.Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

#pragma warning disable CA1849

namespace Zenlelio.WELVIREL.Suite.Data.Services
{
	[Export(typeof(ILegacyAddOnInstallerServiceContract))]
	internal class LegacyAddOnInstallerService : ILegacyAddOnInstallerServiceContract
	{
		private readonly IFileServiceContract _FileService;
		private readonly IDirectoryServiceContract _DirectoryService;
		private readonly IDriveInfoServiceContract _DriveInfoService;
		private readonly INotificationServiceContract _NotificationService;
		private readonly IEnvironmentServiceContract _EnvironmentService;
		private readonly IRootExternal _RootModel;
		private readonly ILogger _Logger;

		[ImportingConstructor]
		public LegacyAddOnInstallerService([Import] IFileServiceContract fileService,
										   [Import] IDirectoryServiceContract directoryService,
										   [Import] IDriveInfoServiceContract driveInfoService,
										   [Import] INotificationServiceContract notificationService,
										   [Import] IEnvironmentServiceContract environmentService,
										   [Import] IRootExternal rootModel,
										   [Import] ILoggerFactory loggerFactory)
		{
			this._FileService = fileService;
			this._DirectoryService = directoryService;
			this._DriveInfoService = driveInfoService;
			this._NotificationService = notificationService;
			this._EnvironmentService = environmentService;
			this._RootModel = rootModel;
			this._Logger = new Logger<LegacyAddOnInstallerService>(loggerFactory);

			this._Logger.LogTrace("Service is started");
		}

		public async Task InstallAddOnAsync(string filePath)
		{
			// Unsupported files return before the try block, so they are neither reported to the
			// user nor deleted.
			if (!this.IsFileSupported(filePath))
			{
				this._Logger.LogTrace("Tried to install unsupported add-on file {file}", filePath);
				return;
			}

			// Keep track of the file we're installing so we can delete it with the "finally"
			// clause later. This must not be done prematurely.
			string newDownloadedFilePath = filePath;

			try
			{
				this._Logger.LogDebug("Trying to install add-on {addOn}", filePath);

				// Now that we know, that is is an add-on file, try to extract it's information
				ISoftwareApp addOn = await this._RootModel.GetLegacyInspectAddOnAsync(filePath).ConfigureAwait(false);

				// If we couldn't get the add-on information we cannot continue
				if (addOn is null)
				{
					this._Logger.LogError("Could not retrieve add-on information from file {file}, cancelling installation", filePath);
					this.AddNotification(new ExtendedNotificationData(NotificationType.Major,
																	  new ResourcesSerializableLocalizationData(LocalizationKey.ApplicationDisplayNameFileDrop),
																	  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropCouldNotRetrieveAddOnInfo)));

					return;
				}

				this._Logger.LogDebug("Loaded add-on information for '{addOnId}', '{addOnTitle}' trying to install", addOn.Id, addOn.DisplayName[SuiteCulture.en]);

				// Make sure all legacy software types share the same supported major version.
				// This is needed because
				// - We can't determine the file path information for particular software types
				// - The actual moving to different software major version directories is being done
				//   on the filesystem itself. That is we create a folder structure first and after we're
				//   done with it we can check for collissions and move the one folder to a different location
				if (string.IsNullOrEmpty(addOn.MinimalSoftwareMajorVersion))
				{
					this._Logger.LogError("Could not determine major version of destination software for add-on {addOn}", filePath);
					this.AddNotification(new ExtendedNotificationData(NotificationType.Major,
																	  new ResourcesSerializableLocalizationData(LocalizationKey.ApplicationDisplayNameFileDrop),
																	  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropTargetSoftwareNotSupported)));

					return;
				}

				// The list is materialised once so that counting and iterating do not enumerate
				// the source twice.
				List<ISoftware> addOnSoftware = addOn.SoftwareList.ToList();

				// If we have no software we cannot install it
				if (addOnSoftware.Count == 0)
				{
					this.AddNotification(new ExtendedNotificationData(NotificationType.Major,
																	  new ResourcesSerializableLocalizationData(LocalizationKey.ApplicationDisplayNameFileDrop),
																	  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropNoSoftwareSupported)));

					return;
				}

				// We got the information we want, so start the installation of the add-on now
				this.AddNotification(new NotificationData(NotificationType.Info,
														  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropStartInstallationAddOnTitle),
														  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropStartInstallationAddOn),
														  false));

				// Determine the destination directory name from it's file extension
				IFileInfo fileInfo = this._FileService.GetFileInfo(filePath);
				// This throws NotSupportedException for other extensions, and the catch below
				// reports it as a failed installation.
				string addOnDirectoryTargetName = GetTargetDirectoryName(fileInfo);

				// We need to know where the temporary file directory is located as everything we move
				// right away can linger on that drive.
				// This is because we want to move and not copy it to it's final destination directory.
				// All other files are getting copied because we will follow up with deleting the file we just copied
				string fileDriveName = GetDriveName(filePath);

				// Build up information needed for checking disk space
				Dictionary<string, (IDriveInfo Drive, long FileSize, int Count)> driveInfo = [];

				// Collect all information needed to know where which add on file should be moved or copied to
				List<AddOnInstallation> installations = [];

				// Get all drives
				IDriveInfo[] drives = this._DriveInfoService.GetDrives().ToArray();

				foreach (ISoftware software in addOnSoftware)
				{
					// This is only true for the legacy inspect software. As we don't want an incremental version number for
					// the legacy inspect software, we're handling it special. Everything else is being handled
					// by modifying the path information.
					string targetPath = this.GetTargetPath(addOnDirectoryTargetName, software, fileInfo.Name);
					string targetDriveName = GetDriveName(targetPath);

					// Build up a collection containing information about the software, the size of the source file and whether the software
					// needs a copy or a move of the file.
					// This is used to figure out whether any drive has not enough free disk space to copy/move add-ons to each targeted drive.
					// There are three properties in this tuple:
					// - Item1: IDrive containing information about drive size
					// - Item2: size of the file we want to copy/move
					// - Item3: Counter for each file we need to copy/move for this drive
					if (driveInfo.TryGetValue(targetDriveName, out (IDriveInfo Drive, long FileSize, int Count) driveFileInfo))
					{
						// Another file needs to be copied/moved to this drive
						driveFileInfo.Count += 1;
					}
					else
					{
						// Drive is null when no drive matches the name. That includes the empty
						// name from GetDriveName for a path without a drive letter, and the space
						// check below skips such an entry.
						driveFileInfo = (Drive: drives.FirstOrDefault(x => x.Name == targetDriveName), fileInfo.Length, 1);
					}

					// A move happens only for the software whose major version equals the add-on's
					// minimal major version, compared case-insensitively. Every other version gets
					// a copy, which reads from the current location of the file.
					bool needsMove = software.MajorVersion.Equals(addOn.MinimalSoftwareMajorVersion, StringComparison.InvariantCultureIgnoreCase);

					// We build the information for the drive file size analysis only if the current file does not need
					// a move or if the current space needed is larger than the one we may already have stored for the drive.
					// This is the case when we're trying to copy/move multiple files to the same drive. In this case we need
					// to make sure that the space is free for every operation
					if (!needsMove ||
						fileDriveName != targetDriveName)
					{
						// This stores back the incremented copy of the tuple, because the value
						// from TryGetValue is a copy. The size is the source length taken once, so
						// two files onto drive C: of 10 MB each need 20 MB.
						driveInfo[targetDriveName] = driveFileInfo;
					}

					// The software add-on directory target needs a move
					AddOnInstallation installation;
					if (needsMove)
					{
						installation = new AddOnInstallation(filePath, targetPath, software.MajorVersion, this.MoveAddOn);
						// From here on, later installations read from the moved location. Each
						// later copy is therefore taken from the file placed by the most recent
						// move, not from the dropped file.
						filePath = targetPath;
						// The source drive follows the file, so a later move onto the same drive
						// is again skipped in the space check.
						fileDriveName = GetDriveName(filePath);
					}
					else
					{
						installation = new AddOnInstallation(filePath, targetPath, software.MajorVersion, this.CopyAddOn);
					}

					this._Logger.LogTrace("Prepared installation for major version {majorVersion} into path {destination}", software.MajorVersion, targetPath);
					installations.Add(installation);
				}

				// The collected information about the installation can now be validated for potential issues with the drive(s)
				foreach ((IDriveInfo Drive, long FileSize, int Count) currentDrive in driveInfo.Values)
				{
					// Without a known drive the free space cannot be determined
					if (currentDrive.Drive is null)
					{
						continue;
					}

					// multiply the needed size by the count of operations for the current drive
					long driveNeedsFileSize = currentDrive.FileSize * currentDrive.Count;

					// No space on target drive available
					if (currentDrive.Drive.AvailableFreeSpace <= driveNeedsFileSize)
					{
						// The log reports TotalFreeSpace, while the check above uses
						// AvailableFreeSpace.
						this._Logger.LogError("Not enough free space on drive {drive}. Free space {freeSpace} needed {neededSpace}", currentDrive.Drive.Name, currentDrive.Drive.TotalFreeSpace, driveNeedsFileSize);
						this.AddNotification(new ExtendedNotificationData(NotificationType.Major,
																		  new ResourcesSerializableLocalizationData(LocalizationKey.ApplicationDisplayNameFileDrop),
																		  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropNotEnoughStorageLeft, new StringSerializableLocalizationData(currentDrive.Drive.Name))));

						return;
					}
				}

				// Installations run in the order prepared, one after another. Their order matters
				// because copies planned after a move read from the moved path.
				foreach (AddOnInstallation installation in installations)
				{
					await installation.ExecuteAsync().ConfigureAwait(false);
					this.AddNotification(new NotificationData(NotificationType.Success,
															  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropInstalledAddOnTitle),
															  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropInstalledAddOn, new StringSerializableLocalizationData(installation.MajorVersion)),
															  false));
				}

				this.AddNotification(new NotificationData(NotificationType.Success,
														  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropInstalledAddOnTitle),
														  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropFinishedInstallationAddOns),
														  false));
			}
			catch (Exception exc)
			{
				// filePath may have been reassigned to a move target by now, so this logs the last
				// planned source rather than the dropped file.
				this._Logger.LogError(exc, "Installation of add-on {addOn} failed", filePath);
				this.AddNotification(new ExtendedNotificationData(NotificationType.Major,
																  new ResourcesSerializableLocalizationData(LocalizationKey.ApplicationDisplayNameFileDrop),
																  new ResourcesSerializableLocalizationData(LocalizationKey.FileDropInstallationFailed)));
			}
			finally
			{
				// Delete the file we have downloaded or copied into the directory some service scans for file drops
				if (this._FileService.Exists(newDownloadedFilePath))
				{
					// This deletes only the originally dropped path. If it was moved away, it no
					// longer exists and nothing is deleted.
					this._FileService.Delete(newDownloadedFilePath);
					this._Logger.LogDebug("Deleted downloaded add-on {file} as cleanup action", newDownloadedFilePath);
				}
			}
		}

		/// <summary>
		/// The comparison is culture-invariant but case-sensitive, so ".ADDON" is rejected.
		/// </summary>
		public bool IsFileSupported(string filePath)
			=> filePath.EndsWith(".addon", StringComparison.InvariantCulture) || filePath.EndsWith(".package", StringComparison.InvariantCulture);

		private static string GetTargetDirectoryName(IFileInfo fileInfo)
		{
			// Extension includes the leading dot. This matches the suffixes accepted by
			// IsFileSupported.
			return fileInfo.Extension switch
			{
				".addon" => "dalnetro_addons",
				".package" => "dalnetro_packages",
				_ => throw new NotSupportedException("The package file has an not supported file ending."),
			};
		}

		private void MoveAddOn(AddOnInstallation addOn)
		{
			this._Logger.LogInformation("Moving add-on from {source} to {destination}", addOn.Source, addOn.Destination);
			string addOnDirectory = Path.GetDirectoryName(addOn.Destination);
			this._DirectoryService.CreateDirectory(addOnDirectory);
			// The move overwrites an existing file at the destination, and the directory is
			// created first so the move does not fail on a missing folder.
			this._FileService.Move(addOn.Source, addOn.Destination, true);
		}

		private void CopyAddOn(AddOnInstallation addOn)
		{
			this._Logger.LogInformation("Copying add-on from {source} to {destination}", addOn.Source, addOn.Destination);
			string addOnDirectory = Path.GetDirectoryName(addOn.Destination);
			this._DirectoryService.CreateDirectory(addOnDirectory);
			// The copy overwrites an existing destination file and leaves the source in place for
			// later installations.
			this._FileService.Copy(addOn.Source, addOn.Destination, true);
		}

		/// <summary>
		/// Only NotificationData and ExtendedNotificationData are forwarded. Any other subtype is
		/// silently dropped.
		/// </summary>
		private void AddNotification<TNotificationData>(TNotificationData defaultNotificationData) where TNotificationData : BaseNotificationData
		{
			if (defaultNotificationData is NotificationData notificationData)
			{
				this._NotificationService.AddNotification(notificationData, true);
				return;
			}

			if (defaultNotificationData is ExtendedNotificationData extendedNotificationData)
			{
				this._NotificationService.AddNotification(extendedNotificationData, true);
				return;
			}
		}

		/// <summary>
		/// This returns a normalised root like "C:\" so it can be compared with IDriveInfo.Name.
		/// For "d:/x" it gives "D:\". UNC and relative paths give an empty string.
		/// </summary>
		private static string GetDriveName(string path)
		{
			Match match = Regex.Match(path, @"^[a-zA-Z]:(\\|/)");

			if (!match.Success)
			{
				return string.Empty;
			}

			return match.Value.Replace("/", "\\", StringComparison.InvariantCulture).ToUpper(CultureInfo.InvariantCulture);
		}

		private string GetTargetPath(string addOnDirectoryName, ISoftware targetSoftware, string addOnFileName)
		{
			// The directory name should be located always on last directory so we need to replace the last directory of given path with the add-on directory name
			IDirectoryInfo addOnDirectory = this._DirectoryService.GetDirectoryInfo(targetSoftware.LegacyInspectAddOnInstallationFolder);
			// Replace swaps every occurrence of the last folder name anywhere in the path, not
			// only the final segment. The "{MajorVersion}" placeholder is filled before
			// environment variables are expanded.
			string addOnDirectoryTarget = targetSoftware.LegacyInspectAddOnInstallationFolder.Replace(addOnDirectory.Name, addOnDirectoryName, StringComparison.InvariantCulture)
													   .Replace("{MajorVersion}", targetSoftware.MajorVersion, StringComparison.InvariantCulture);
			addOnDirectoryTarget = Path.Combine(addOnDirectoryTarget, addOnFileName);

			// Drive detection runs on this expanded result, so variables such as a profile folder
			// resolve to a drive letter.
			return this._EnvironmentService.ExpandEnvironmentVariables(addOnDirectoryTarget);
		}

		/// <summary>
		/// This pairs a source, destination and major version with the move or copy action, so that
		/// all validation can finish before any file operation runs.
		/// </summary>
		private class AddOnInstallation
		{
			private readonly Action<AddOnInstallation> _Action;

			public AddOnInstallation(string source, string destination, string majorVersion, Action<AddOnInstallation> action)
			{
				this._Action = action;

				this.Source = source;
				this.Destination = destination;
				this.MajorVersion = majorVersion;
			}

			public async Task ExecuteAsync()
				=> await Task.Run(() => { this._Action(this); }).ConfigureAwait(false);

			public string Source { get; }

			public string Destination { get; }

			public string MajorVersion { get; }
		}
	}
}
