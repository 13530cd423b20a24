/*
 * Builds an SVG icon resource from content, using a resource dictionary and a default enum value,
 * and returns an enum value and a disposable.
 */
using System;
using System.Collections;

namespace Zenlelio.WELVIREL.Suite.Contracts.Services
{
    public interface IIconResourceServiceContract
    {
        (Enum enumValue, IDisposable iconDisposable) GenerateSvgIconResourceFromContent(string content, IDictionary resourceDictionary, Enum defaultValue);
    }
}
