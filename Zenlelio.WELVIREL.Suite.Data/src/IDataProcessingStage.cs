using System;
using System.Collections.Generic;
using System.Threading.Tasks;


namespace Zenlelio.WELVIREL.Suite.Data;

#region Interfaces

#region IDataProcessingStage

// IDataProcessingStage itself, with its members, is declared in IDataProcessingStage.Members.cs.
#endregion

#region IProjectRelativePathDataProcessingStage

/// <summary>
/// Represents a stage in the data processing pipeline that operates with a relative path provider.
/// </summary>
interface IRelativePathDataProcessingStage : IDataProcessingStage;


/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IArchiveRelativePathDataProcessingStage : IRelativePathDataProcessingStage;


/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IDependenciesRelativePathDataProcessingStage : IRelativePathDataProcessingStage;


/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IConfigurationRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IEmbeddedResourceRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IIconRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IInstallationFilesRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface ILegacyInfoRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IReleaseNotesRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface ISoftwareIndexRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface ISoftwareRelativePathDataProcessingStage : IRelativePathDataProcessingStage;

/// <summary>
/// Represents a stage in the project data processing pipeline that uses a relative path provider.
/// </summary>
interface IVersionIndexRelativePathDataProcessingStage : IRelativePathDataProcessingStage;
#endregion

#region Stage kinds

/// <summary>
/// Represents a stage that acquires the files of the relative paths.
/// </summary>
interface IAcquireDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that acquires the files of the relative paths.
/// </summary>
interface INoAcquireDataProcessingStage : IAcquireDataProcessingStage;

/// <summary>
/// Represents a stage that acquires the files of the relative paths.
/// </summary>
interface IDownloadAcquireDataProcessingStage : IAcquireDataProcessingStage;

/// <summary>
/// Represents a stage that provides streams of the relative paths.
/// </summary>
interface IStreamProviderDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that provides streams of the relative paths.
/// </summary>
interface IEmbeddedResourceStreamProviderDataProcessingStage : IStreamProviderDataProcessingStage;

/// <summary>
/// Represents a stage that provides streams of the relative paths.
/// </summary>
interface ILocalStreamProviderDataProcessingStage : IStreamProviderDataProcessingStage;

/// <summary>
/// Represents a stage that provides streams of the relative paths.
/// </summary>
interface IZipFileStreamProviderDataProcessingStage : IStreamProviderDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface IParserDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface IConfigurationParserDataProcessingStage : IParserDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface IDependenciesParserDataProcessingStage : IParserDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface IInstallationFilesParserDataProcessingStage : IParserDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface ISoftwareIndexParserDataProcessingStage : IParserDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface ISoftwareParserDataProcessingStage : IParserDataProcessingStage;

/// <summary>
/// Represents a stage that parses the provided streams into data.
/// </summary>
interface IVersionIndexParserDataProcessingStage : IParserDataProcessingStage;

/// <summary>
/// Represents a stage that unpacks a compact update source.
/// </summary>
interface ICompactUpdateSourceDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that unpacks a compact update source.
/// </summary>
interface IArchiveCompactUpdateSourceDataProcessingStage : ICompactUpdateSourceDataProcessingStage;

/// <summary>
/// Represents a stage that unpacks a compact update source.
/// </summary>
interface INoCompactUpdateSourceDataProcessingStage : ICompactUpdateSourceDataProcessingStage;

/// <summary>
/// Represents a stage that gives the software index.
/// </summary>
interface ISoftwareIndexDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that gives the software index.
/// </summary>
interface IFileSoftwareIndexDataProcessingStage : ISoftwareIndexDataProcessingStage;

/// <summary>
/// Represents a stage that gives the software index.
/// </summary>
interface ILocalFolderSoftwareIndexDataProcessingStage : ISoftwareIndexDataProcessingStage;

/// <summary>
/// Represents a stage that gives the version index.
/// </summary>
interface IVersionIndexDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that gives the version index.
/// </summary>
interface IFileVersionIndexDataProcessingStage : IVersionIndexDataProcessingStage;

/// <summary>
/// Represents a stage that gives the version index.
/// </summary>
interface INoVersionIndexDataProcessingStage : IVersionIndexDataProcessingStage;

/// <summary>
/// Represents a stage that gives the installation files.
/// </summary>
interface IInstallationFilesDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that gives the installation files.
/// </summary>
interface IFileInstallationFilesDataProcessingStage : IInstallationFilesDataProcessingStage;

/// <summary>
/// Represents a stage that gives the installation files.
/// </summary>
interface INoInstallationFilesDataProcessingStage : IInstallationFilesDataProcessingStage;

/// <summary>
/// Represents a stage that gives the release notes.
/// </summary>
interface IReleaseNotesDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage that gives the release notes.
/// </summary>
interface IFileReleaseNotesDataProcessingStage : IReleaseNotesDataProcessingStage;

/// <summary>
/// Represents a stage that gives the release notes.
/// </summary>
interface INoReleaseNotesDataProcessingStage : IReleaseNotesDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IRootDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface ISoftwareDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IDependenciesDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IConfigurationDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IIconDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface ILegacyInfoDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface ILegacySoftwareDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface ICombineLegacySoftwareDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IParametrizedDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IStreamProviderToIconDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IStreamProviderToLegacyInfoParsedDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IStreamProviderToReleaseNotesDataProcessingStage : IDataProcessingStage;

/// <summary>
/// Represents a stage of the data processing pipeline.
/// </summary>
interface IStreamProviderToZipFileStreamProviderDataProcessingStage : IDataProcessingStage;
#endregion

#region IDataProcessingStageFactory

/// <summary>
/// Factory interface for creating data processing stages.
/// </summary>
interface IDataProcessingStageFactory : IDisposable
{
  #region Properties

  /// <summary>
  /// Gets the stages of data processing.
  /// </summary>
  IReadOnlyCollection<IDataProcessingStage> Stages { get; }
  #endregion

  #region Methods

  /// <summary>
  /// Loads the stage asynchronously.
  /// </summary>
  Task LoadAsync();
  #endregion
}
#endregion

#endregion
