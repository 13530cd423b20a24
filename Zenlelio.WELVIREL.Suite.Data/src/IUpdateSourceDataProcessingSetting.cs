/*
 * Processing setting that carries an update source as a string.
 */
using System;

namespace Zenlelio.WELVIREL.Suite.Data;

internal interface IUpdateSourceDataProcessingSetting : IDataProcessingSetting
{
    String UpdateSource { get; }
}
