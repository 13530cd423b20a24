/*
 * Turns SVG text into an icon resource: the text becomes a stream, is parsed once as a check,
 * rewound, wrapped in a UISVGIcon and stored in the caller's dictionary under a generated enum
 * key. On success the key and the open stream are returned; on blank input or any exception the
 * default value and null come back.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using Zenlelio.WELVIREL.Suite.Common.Helpers;
using Zenlelio.WELVIREL.Suite.Common.Services;
using Zenlelio.WELVIREL.Suite.Contracts.Services;
using Zenlelio.WELVIREL.UI.Windows.SVG;

namespace Zenlelio.WELVIREL.Suite.Data.Services;

[Export(typeof(IIconResourceServiceContract))]
internal class IconResourceService : IIconResourceServiceContract
{
    private readonly ILogger<IconResourceService> _Logger;


    [ImportingConstructor]
    public IconResourceService([Import] IFileServiceContract fileService, [Import] ILoggerFactory loggerFactory)
    {
        _Logger = loggerFactory.CreateLogger<IconResourceService>();
        _Logger.LogTrace("Service is started");
    }

    public (Enum, IDisposable) GenerateSvgIconResourceFromContent(string content, IDictionary resourceDictionary, Enum defaultValue)
    {
        // Runs before the content check, so a null dictionary throws even when the content is
        // blank.
        ArgumentNullException.ThrowIfNull(resourceDictionary);
        
        // Declared outside the try so the catch block can dispose a stream created before the
        // failure.
        Stream stream = null;

        if (string.IsNullOrWhiteSpace(content))
        {
            _Logger.LogWarning("SVG icon file was null or empty");
            return (defaultValue, null );
        }

        try
        {
            _Logger.LogDebug("Generating icon for from stream");
            var seekableSteam =  content.ToStream();
            stream = seekableSteam;

            _Logger.LogDebug("Try load icon from stream");
            // The result is discarded; the render only proves the SVG parses, and a parse error
            // lands in the catch.
            new SVGImage.SVG.SVGRender().LoadDrawing(seekableSteam);

            // Loading advanced the stream position, so it is rewound before the icon reads it.
            seekableSteam?.Seek(0, SeekOrigin.Begin);
            var icon = new UISVGIcon(seekableSteam);

            // The generated enum value both keys the dictionary entry and is returned, so the
            // caller can look the icon up with it.
            var uniqueSvgIconSize = EnumHelpers.GenerateUniqueEnumConstantDynamically();
            resourceDictionary.Add(uniqueSvgIconSize, icon);

            // The stream stays open and is handed back with the key, so its lifetime is the
            // caller's to manage.
            return (uniqueSvgIconSize, stream);
        }
        catch (Exception ex)
        {
            _Logger.LogError(ex, "Failed to generate icon for stream");
            stream?.Dispose();
            return (defaultValue, null);
        }
    }
}
