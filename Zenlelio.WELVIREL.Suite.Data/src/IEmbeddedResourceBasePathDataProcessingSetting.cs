/*
 * Processing setting that supplies a base path string for embedded resources.
 */
using System;
using System.Runtime.CompilerServices;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IEmbeddedResourceBasePathDataProcessingSetting : IDataProcessingSetting
{
    String EmbeddedResourceBasePath { get; }
}
