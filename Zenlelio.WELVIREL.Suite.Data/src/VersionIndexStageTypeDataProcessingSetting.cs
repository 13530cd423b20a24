/*
 * A value setting that carries a stage type, checked against IVersionIndexDataProcessingStage by
 * the shared validation helper when constructed. It also provides record-style deconstruction and
 * text output.
 */
#region using directives

using System;
using System.Diagnostics.CodeAnalysis;

#endregion

namespace Zenlelio.WELVIREL.Suite.Data;

/// <summary>
/// Version index stage type setting
/// </summary>
[ExcludeFromCodeCoverage]
readonly record struct VersionIndexStageTypeDataProcessingSetting : IVersionIndexStageTypeDataProcessingSetting
{
  /// <inheritdoc/>
  public VersionIndexStageTypeDataProcessingSetting(Type Type)
  {
    // The stored type is whatever the helper returns. A default instance of the struct skips this
    // constructor and has a null Type.
    this.Type = DataProcessingHelpers.StageTypeSettingValidation<IVersionIndexDataProcessingStage>(Type);
  }

  /// <inheritdoc/>
  public Type Type { get; }

  /// <summary>
  /// Deconstructs the setting into its type.
  /// </summary>
  /// <param name="Type">The stage type.</param>
  public void Deconstruct(out Type Type)
  {
    Type = this.Type;
  }

  /// <inheritdoc/>
  public override string ToString()
  {
    System.Text.StringBuilder builder = new();
    builder.Append(nameof(VersionIndexStageTypeDataProcessingSetting));
    builder.Append(" { ");
    // PrintMembers always returns true, so the text reads
    // "VersionIndexStageTypeDataProcessingSetting { Type = T }" for a stored type T.
    if( PrintMembers( builder ) )
    {
      builder.Append( ' ' );
    }
    builder.Append( '}' );
    return builder.ToString();
  }

  /// <inheritdoc/>
  private bool PrintMembers(System.Text.StringBuilder builder)
  {
    builder.Append( "Type = " );
    builder.Append( Type );
    return true;
  }
}
