/*
 * Processing part that holds a single software index data item and its one relative path.
 */
using System;
using Zenlelio.WELVIREL.Suite.Base;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface ISoftwareIndexDataProcessingPart : IDataProcessingPart
{
    String RelativePath { get; }
    SoftwareIndexData Data { get; }
}
