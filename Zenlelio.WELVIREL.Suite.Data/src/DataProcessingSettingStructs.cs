/*
 * Defines twelve read-only value types, each wrapping one data-processing setting value and
 * implementing both its own setting interface and IEquatable over itself. Each provides members in
 * the shape a record struct generates: a ToString built through PrintMembers, value equality over
 * its single member, == and != operators, GetHashCode and Deconstruct. Seven hold a Type. Their
 * constructors pass the argument through DataProcessingHelpers.StageTypeSettingValidation, with
 * the matching stage interface as the generic argument, and store what it returns. They expose a
 * get-only property, so no initializer can replace the value afterwards. The other five store a
 * string or a provider instance as given, behind an init accessor. No state is shared between
 * instances or types.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;

namespace Zenlelio.WELVIREL.Suite.Data
{
    /// <summary>
    /// Wraps a base path string. The constructor stores the argument without checks, so null or
    /// empty strings are kept. A default instance, which skips the constructor, also has a null
    /// BasePath.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct BasePathDataProcessingSetting
        : IBasePathDataProcessingSetting, IEquatable<BasePathDataProcessingSetting>
    {
        public BasePathDataProcessingSetting(
            string BasePath)
        {
            this.BasePath = BasePath;
        }


        /// <summary>
        /// The init accessor lets a with expression or object initializer replace the path, which
        /// produces a modified copy of this read-only struct.
        /// </summary>
        public string BasePath { get; init; }


        /// <summary>
        /// For a path of "data" this produces "BasePathDataProcessingSetting { BasePath = data }".
        /// PrintMembers always returns true, so the space before the closing brace is always
        /// written.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("BasePathDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Writes the member as "Name = value" and returns true to tell ToString that something was
        /// written. The cast to object selects Append(object), which writes nothing for a null
        /// path.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("BasePath = ");
            builder.Append((object?)BasePath);

            return true;
        }


        /// <summary>
        /// Defined through == so the two operators can never disagree.
        /// </summary>
        public static bool operator !=(
            BasePathDataProcessingSetting left,
            BasePathDataProcessingSetting right) => !(left == right);

        /// <summary>
        /// Forwards to the typed Equals, so neither side is boxed.
        /// </summary>
        public static bool operator ==(
            BasePathDataProcessingSetting left,
            BasePathDataProcessingSetting right) => left.Equals(right);


        /// <summary>
        /// Hashes only the path, matching Equals. The default comparer gives 0 for a null string,
        /// so default instances hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<string>.Default.GetHashCode(BasePath);
        }

        /// <summary>
        /// The pattern test fails for null and for every other type, including the other settings
        /// here. A BasePath setting therefore never equals an UpdateSource setting holding the same
        /// string. Otherwise it unboxes and defers to the typed overload.
        /// </summary>
        public override bool Equals(object? obj)
        {
            return obj is BasePathDataProcessingSetting && Equals((BasePathDataProcessingSetting)obj);
        }

        /// <summary>
        /// Ordinal, case-sensitive comparison, so "Data" and "data" are different settings. Two
        /// null paths are equal.
        /// </summary>
        public bool Equals(BasePathDataProcessingSetting other)
        {
            return EqualityComparer<string>.Default.Equals(BasePath, other.BasePath);
        }


        /// <summary>
        /// Allows var (path) = setting. The parameter shadows the property, so this.BasePath is
        /// needed to read the stored value.
        /// </summary>
        public void Deconstruct(
            out string BasePath)
        {
            BasePath = this.BasePath;
        }

    }

    /// <summary>
    /// Holds the stage type for the compact update source stage. The constructor passes its
    /// argument to StageTypeSettingValidation with ICompactUpdateSourceDataProcessingStage as the
    /// type argument and keeps the value returned. Whatever that helper accepts or rejects
    /// therefore decides what can be stored.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct CompactUpdateSourceStageTypeDataProcessingSetting
        : ICompactUpdateSourceStageTypeDataProcessingSetting, IEquatable<CompactUpdateSourceStageTypeDataProcessingSetting>
    {
        public CompactUpdateSourceStageTypeDataProcessingSetting(
            Type Type)
        {
            // The parameter shares the property's name, so this.Type is required on the left side.
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<ICompactUpdateSourceDataProcessingStage>(Type);
        }


        /// <summary>
        /// There is no init accessor, unlike the string settings, so a with expression cannot swap
        /// in a type that skipped the constructor's validation. Only a default instance holds an
        /// unvalidated Type, and that Type is null.
        /// </summary>
        public Type Type { get; }


        /// <summary>
        /// With typeof(Foo) from namespace Ns stored, this yields
        /// "CompactUpdateSourceStageTypeDataProcessingSetting { Type = Ns.Foo }", since
        /// Type.ToString gives the full name.
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("CompactUpdateSourceStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            // StringBuilder has no Type overload, so this binds to Append(object) and writes
            // Type.ToString(). A null Type writes nothing.
            builder.Append(Type);

            return true;
        }


        public static bool operator !=(
            CompactUpdateSourceStageTypeDataProcessingSetting left,
            CompactUpdateSourceStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            CompactUpdateSourceStageTypeDataProcessingSetting left,
            CompactUpdateSourceStageTypeDataProcessingSetting right) => left.Equals(right);


        /// <summary>
        /// Hashes the Type object alone. The same Type always gives the same hash, and null gives
        /// 0.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            return obj is CompactUpdateSourceStageTypeDataProcessingSetting && Equals((CompactUpdateSourceStageTypeDataProcessingSetting)obj);
        }

        /// <summary>
        /// Settings are equal when they hold the same runtime Type. A generic type definition and
        /// one of its constructed types count as different.
        /// </summary>
        public bool Equals(CompactUpdateSourceStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Wraps an embedded resource base path string, stored without checks just like
    /// BasePathDataProcessingSetting. Null and empty paths are accepted.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct EmbeddedResourceBasePathDataProcessingSetting : IEmbeddedResourceBasePathDataProcessingSetting, IEquatable<EmbeddedResourceBasePathDataProcessingSetting>
    {
        public EmbeddedResourceBasePathDataProcessingSetting(
            string EmbeddedResourceBasePath)
        {
            this.EmbeddedResourceBasePath = EmbeddedResourceBasePath;
        }


        public string EmbeddedResourceBasePath { get; init; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("EmbeddedResourceBasePathDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Writes "EmbeddedResourceBasePath = " followed by the path. Casting to object picks
        /// Append(object), which appends nothing when the path is null.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("EmbeddedResourceBasePath = ");
            builder.Append((object?)EmbeddedResourceBasePath);

            return true;
        }


        public static bool operator !=(
            EmbeddedResourceBasePathDataProcessingSetting left,
            EmbeddedResourceBasePathDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            EmbeddedResourceBasePathDataProcessingSetting left,
            EmbeddedResourceBasePathDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            return EqualityComparer<string>.Default.GetHashCode(EmbeddedResourceBasePath);
        }

        public override bool Equals(object? obj)
        {
            return obj is EmbeddedResourceBasePathDataProcessingSetting && Equals((EmbeddedResourceBasePathDataProcessingSetting)obj);
        }

        /// <summary>
        /// The paths must match exactly by ordinal comparison, so a trailing slash or a difference
        /// in case makes two settings unequal.
        /// </summary>
        public bool Equals(EmbeddedResourceBasePathDataProcessingSetting other)
        {
            return EqualityComparer<string>.Default.Equals(EmbeddedResourceBasePath, other.EmbeddedResourceBasePath);
        }


        /// <summary>
        /// Enables positional deconstruction into a single string variable.
        /// </summary>
        public void Deconstruct(
            out string EmbeddedResourceBasePath)
        {
            EmbeddedResourceBasePath = this.EmbeddedResourceBasePath;
        }

    }

    /// <summary>
    /// Carries an IFileStreamProvider instance, stored as given with no null check. Equality and
    /// hashing then depend on the provider object itself.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct FileStreamProviderDataProcessingSetting : IFileStreamProviderDataProcessingSetting, IEquatable<FileStreamProviderDataProcessingSetting>
    {
        public FileStreamProviderDataProcessingSetting(
            IFileStreamProvider FileStreamProvider)
        {
            this.FileStreamProvider = FileStreamProvider;
        }


        public IFileStreamProvider FileStreamProvider { get; init; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("FileStreamProviderDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("FileStreamProvider = ");
            // Goes through Append(object), so the output shows the provider's ToString. That is
            // the type's full name unless the provider overrides ToString.
            builder.Append(FileStreamProvider);

            return true;
        }


        public static bool operator !=(
            FileStreamProviderDataProcessingSetting left,
            FileStreamProviderDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            FileStreamProviderDataProcessingSetting left,
            FileStreamProviderDataProcessingSetting right) => left.Equals(right);


        /// <summary>
        /// Uses the provider's own GetHashCode. For a class that does not override it, the hash is
        /// identity-based, so two separately created but identical providers hash differently.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<IFileStreamProvider>.Default.GetHashCode(FileStreamProvider);
        }

        public override bool Equals(object? obj)
        {
            return obj is FileStreamProviderDataProcessingSetting && Equals((FileStreamProviderDataProcessingSetting)obj);
        }

        /// <summary>
        /// The default comparer calls the provider's Equals. Without an override that means
        /// reference identity, so two settings are equal only when they share one provider
        /// instance. Null on both sides counts as equal.
        /// </summary>
        public bool Equals(FileStreamProviderDataProcessingSetting other)
        {
            return EqualityComparer<IFileStreamProvider>.Default.Equals(FileStreamProvider, other.FileStreamProvider);
        }


        public void Deconstruct(
            out IFileStreamProvider FileStreamProvider)
        {
            FileStreamProvider = this.FileStreamProvider;
        }

    }

    /// <summary>
    /// Stage-type setting for the installation files stage, validated against
    /// IInstallationFilesDataProcessingStage. The stored Type is the helper's return value, not the
    /// raw argument.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct InstallationFilesStageTypeDataProcessingSetting
        : IInstallationFilesStageTypeDataProcessingSetting, IEquatable<InstallationFilesStageTypeDataProcessingSetting>
    {
        public InstallationFilesStageTypeDataProcessingSetting(
            Type Type)
        {
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<IInstallationFilesDataProcessingStage>(Type);
        }


        /// <summary>
        /// Get-only, so changing the value means building a new instance through the validating
        /// constructor.
        /// </summary>
        public Type Type { get; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("InstallationFilesStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            // Binds to Append(object) and prints the type's full name.
            builder.Append(Type);

            return true;
        }


        public static bool operator !=(
            InstallationFilesStageTypeDataProcessingSetting left,
            InstallationFilesStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            InstallationFilesStageTypeDataProcessingSetting left,
            InstallationFilesStageTypeDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            return obj is InstallationFilesStageTypeDataProcessingSetting && Equals((InstallationFilesStageTypeDataProcessingSetting)obj);
        }

        /// <summary>
        /// Equal when both hold the same Type object, or when both hold null as default instances
        /// do.
        /// </summary>
        public bool Equals(InstallationFilesStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Stage-type setting for the parser stage, checked against IParserDataProcessingStage in the
    /// constructor. Otherwise it matches the other stage-type settings: a get-only Type, with
    /// equality and hash over that Type alone.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct ParserStageTypeDataProcessingSetting
        : IParserStageTypeDataProcessingSetting, IEquatable<ParserStageTypeDataProcessingSetting>
    {
        public ParserStageTypeDataProcessingSetting(
            Type Type)
        {
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<IParserDataProcessingStage>(Type);
        }


        public Type Type { get; }


        /// <summary>
        /// For a parser type P in namespace N, the output reads
        /// "ParserStageTypeDataProcessingSetting { Type = N.P }".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("ParserStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            builder.Append(Type);

            return true;
        }


        public static bool operator !=(
            ParserStageTypeDataProcessingSetting left,
            ParserStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            ParserStageTypeDataProcessingSetting left,
            ParserStageTypeDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            // Returns false for a boxed stage-type setting of any other kind, even one holding the
            // same Type, because the pattern names this struct exactly.
            return obj is ParserStageTypeDataProcessingSetting && Equals((ParserStageTypeDataProcessingSetting)obj);
        }

        public bool Equals(ParserStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        /// <summary>
        /// Yields the stored Type, which is the validation helper's result.
        /// </summary>
        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Carries an IRelativePathProvider instance, stored as given. The init accessor lets with
    /// expressions substitute another provider, including null.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct RelativePathProviderDataProcessingSetting : IRelativePathProviderDataProcessingSetting, IEquatable<RelativePathProviderDataProcessingSetting>
    {
        public RelativePathProviderDataProcessingSetting(
            IRelativePathProvider RelativePathProvider)
        {
            this.RelativePathProvider = RelativePathProvider;
        }


        public IRelativePathProvider RelativePathProvider { get; init; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("RelativePathProviderDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("RelativePathProvider = ");
            // Prints the provider through its ToString via Append(object).
            builder.Append(RelativePathProvider);

            return true;
        }


        public static bool operator !=(
            RelativePathProviderDataProcessingSetting left,
            RelativePathProviderDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            RelativePathProviderDataProcessingSetting left,
            RelativePathProviderDataProcessingSetting right) => left.Equals(right);


        /// <summary>
        /// The hash follows the provider object's GetHashCode, so it equals another setting's hash
        /// only when their providers hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<IRelativePathProvider>.Default.GetHashCode(RelativePathProvider);
        }

        public override bool Equals(object? obj)
        {
            return obj is RelativePathProviderDataProcessingSetting && Equals((RelativePathProviderDataProcessingSetting)obj);
        }

        /// <summary>
        /// Uses reference identity unless the provider overrides Equals. Null on both sides is
        /// equal.
        /// </summary>
        public bool Equals(RelativePathProviderDataProcessingSetting other)
        {
            return EqualityComparer<IRelativePathProvider>.Default.Equals(RelativePathProvider, other.RelativePathProvider);
        }


        public void Deconstruct(
            out IRelativePathProvider RelativePathProvider)
        {
            RelativePathProvider = this.RelativePathProvider;
        }

    }

    /// <summary>
    /// Stage-type setting for the relative path stage, validated against
    /// IRelativePathDataProcessingStage. It holds a Type, whereas
    /// RelativePathProviderDataProcessingSetting holds a provider instance.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct RelativePathStageTypeDataProcessingSetting
        : IRelativePathStageTypeDataProcessingSetting, IEquatable<RelativePathStageTypeDataProcessingSetting>
    {
        public RelativePathStageTypeDataProcessingSetting(
            Type Type)
        {
            // The helper's return value, not the raw argument, becomes the Type. If the helper
            // throws, no instance is created.
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<IRelativePathDataProcessingStage>(Type);
        }


        public Type Type { get; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("RelativePathStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            builder.Append(Type);

            return true;
        }


        public static bool operator !=(
            RelativePathStageTypeDataProcessingSetting left,
            RelativePathStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            RelativePathStageTypeDataProcessingSetting left,
            RelativePathStageTypeDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            // Hashes the stored Type alone, consistent with Equals below.
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            return obj is RelativePathStageTypeDataProcessingSetting && Equals((RelativePathStageTypeDataProcessingSetting)obj);
        }

        /// <summary>
        /// Two settings built from the same type argument compare equal.
        /// </summary>
        public bool Equals(RelativePathStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Stage-type setting for the release notes stage, validated against
    /// IReleaseNotesDataProcessingStage.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct ReleaseNotesStageTypeDataProcessingSetting
        : IReleaseNotesStageTypeDataProcessingSetting, IEquatable<ReleaseNotesStageTypeDataProcessingSetting>
    {
        public ReleaseNotesStageTypeDataProcessingSetting(
            Type Type)
        {
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<IReleaseNotesDataProcessingStage>(Type);
        }


        public Type Type { get; }


        /// <summary>
        /// Built the same way as the other ToString methods: the name, " { ", the member, a space,
        /// then "}".
        /// </summary>
        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("ReleaseNotesStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            builder.Append(Type);

            return true;
        }


        public static bool operator !=(
            ReleaseNotesStageTypeDataProcessingSetting left,
            ReleaseNotesStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            ReleaseNotesStageTypeDataProcessingSetting left,
            ReleaseNotesStageTypeDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            // The cast unboxes only after the type test succeeds, so it cannot throw.
            return obj is ReleaseNotesStageTypeDataProcessingSetting && Equals((ReleaseNotesStageTypeDataProcessingSetting)obj);
        }

        public bool Equals(ReleaseNotesStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        /// <summary>
        /// Deconstruction yields the one stored Type.
        /// </summary>
        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Stage-type setting for the software index stage, validated against
    /// ISoftwareIndexDataProcessingStage in the constructor.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct SoftwareIndexStageTypeDataProcessingSetting
        : ISoftwareIndexStageTypeDataProcessingSetting, IEquatable<SoftwareIndexStageTypeDataProcessingSetting>
    {
        public SoftwareIndexStageTypeDataProcessingSetting(
            Type Type)
        {
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<ISoftwareIndexDataProcessingStage>(Type);
        }


        public Type Type { get; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("SoftwareIndexStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        /// <summary>
        /// Returning true tells ToString to add the space before the closing brace.
        /// </summary>
        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            builder.Append(Type);

            return true;
        }


        /// <summary>
        /// Negates ==, which in turn uses the typed Equals.
        /// </summary>
        public static bool operator !=(
            SoftwareIndexStageTypeDataProcessingSetting left,
            SoftwareIndexStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            SoftwareIndexStageTypeDataProcessingSetting left,
            SoftwareIndexStageTypeDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            return obj is SoftwareIndexStageTypeDataProcessingSetting && Equals((SoftwareIndexStageTypeDataProcessingSetting)obj);
        }

        /// <summary>
        /// Two null Types, as in two default instances, compare equal.
        /// </summary>
        public bool Equals(SoftwareIndexStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Stage-type setting for the stream provider stage, validated against
    /// IStreamProviderDataProcessingStage. It holds a Type, whereas
    /// FileStreamProviderDataProcessingSetting holds a provider instance.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct StreamProviderStageTypeDataProcessingSetting
        : IStreamProviderStageTypeDataProcessingSetting, IEquatable<StreamProviderStageTypeDataProcessingSetting>
    {
        public StreamProviderStageTypeDataProcessingSetting(
            Type Type)
        {
            this.Type = DataProcessingHelpers.StageTypeSettingValidation<IStreamProviderDataProcessingStage>(Type);
        }


        public Type Type { get; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("StreamProviderStageTypeDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("Type = ");
            // Writes the full type name via Append(object), or nothing for a null Type.
            builder.Append(Type);

            return true;
        }


        public static bool operator !=(
            StreamProviderStageTypeDataProcessingSetting left,
            StreamProviderStageTypeDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            StreamProviderStageTypeDataProcessingSetting left,
            StreamProviderStageTypeDataProcessingSetting right) => left.Equals(right);


        /// <summary>
        /// Consistent with Equals: equal settings share one Type and therefore one hash.
        /// </summary>
        public override int GetHashCode()
        {
            return EqualityComparer<Type>.Default.GetHashCode(Type);
        }

        public override bool Equals(object? obj)
        {
            return obj is StreamProviderStageTypeDataProcessingSetting && Equals((StreamProviderStageTypeDataProcessingSetting)obj);
        }

        public bool Equals(StreamProviderStageTypeDataProcessingSetting other)
        {
            return EqualityComparer<Type>.Default.Equals(Type, other.Type);
        }


        public void Deconstruct(
            out Type Type)
        {
            Type = this.Type;
        }

    }

    /// <summary>
    /// Wraps an update source string, stored as given behind an init accessor. No format check is
    /// made here, so any string, including null, is kept.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal readonly struct UpdateSourceDataProcessingSetting : IUpdateSourceDataProcessingSetting, IEquatable<UpdateSourceDataProcessingSetting>
    {
        public UpdateSourceDataProcessingSetting(
            string UpdateSource)
        {
            this.UpdateSource = UpdateSource;
        }


        public string UpdateSource { get; init; }


        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            builder.Append("UpdateSourceDataProcessingSetting");
            builder.Append(" { ");
            if (PrintMembers(builder))
            {
                builder.Append(' ');
            }
            builder.Append('}');
            return builder.ToString();
        }

        private bool PrintMembers(StringBuilder builder)
        {
            builder.Append("UpdateSource = ");
            // The object cast routes through Append(object), which writes nothing for null. A
            // default instance therefore prints "UpdateSourceDataProcessingSetting { UpdateSource
            // =  }" with two spaces before the brace.
            builder.Append((object?)UpdateSource);

            return true;
        }


        public static bool operator !=(
            UpdateSourceDataProcessingSetting left,
            UpdateSourceDataProcessingSetting right) => !(left == right);

        public static bool operator ==(
            UpdateSourceDataProcessingSetting left,
            UpdateSourceDataProcessingSetting right) => left.Equals(right);


        public override int GetHashCode()
        {
            // Hashes the string only, giving 0 for null.
            return EqualityComparer<string>.Default.GetHashCode(UpdateSource);
        }

        public override bool Equals(object? obj)
        {
            return obj is UpdateSourceDataProcessingSetting && Equals((UpdateSourceDataProcessingSetting)obj);
        }

        /// <summary>
        /// An exact ordinal match of the two strings decides equality.
        /// </summary>
        public bool Equals(UpdateSourceDataProcessingSetting other)
        {
            return EqualityComparer<string>.Default.Equals(UpdateSource, other.UpdateSource);
        }


        /// <summary>
        /// Returns the stored string for positional patterns and deconstructing assignments.
        /// </summary>
        public void Deconstruct(
            out string UpdateSource)
        {
            UpdateSource = this.UpdateSource;
        }

    }

}
