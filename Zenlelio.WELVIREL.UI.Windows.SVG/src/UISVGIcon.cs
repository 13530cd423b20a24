/*
 * Loads one or more SVG documents, from file or pack URIs or from caller streams, into frozen
 * drawing groups keyed by their declared size. When asked for a size, it renders the best-fitting
 * group as a uniformly stretched brush, visual or bitmap. Loading is lazy: GetBrush, GetVisual and
 * IdealSizes call CreateItems whenever the _Images cache is empty, and CreateItems rebuilds it
 * from FilePaths or FileStreams but refuses both at once. On each GetBrush call, shapes painted in
 * a marker colour are recoloured from the caller's layer brushes on clones, so the cached drawings
 * stay unchanged. GetVisual paints that brush into a DrawingVisual, and GetBitmapSource rasterises
 * the visual.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Zenlelio.WELVIREL.UI.Enumerations;
using Zenlelio.WELVIREL.UI.Logging;
using Zenlelio.WELVIREL.UI.Windows.Enumerations;
using Zenlelio.WELVIREL.UI.Windows.Helpers;

namespace Zenlelio.WELVIREL.UI.Windows.SVG
{
    /// <summary>
    /// Implements the <see cref="UIIconBase"/> item to provide support for SVG icons to be added to the icon cache.
    /// </summary>
    [ContentProperty(name: nameof(FilePaths))]
    [DefaultProperty(name: nameof(FilePaths))]
    public sealed class UISVGIcon : UIIconBase, IEquatable<UISVGIcon>
    {
        #region Privates

        /// <summary>
        /// Holds the last drawing built by GetBrush.
        /// </summary>
        private DrawingGroup _DrawingGroup;
        /// <summary>
        /// Cache of parsed SVGs, one entry per source that loaded. It is filled by CreateItems and
        /// read by GetBrush and IdealSizes. An empty list means nothing loaded yet, so every access
        /// tries loading again.
        /// </summary>
        private readonly IList<UISVGItemData> _Images = new List<UISVGItemData>();

        /// <summary>
        /// An icon size of exactly 300 by 150 is treated as the no-size case, and the view box size
        /// replaces it when one exists, both for the clip rectangle and in DataFromStream.
        /// </summary>
        private const double _DEFAULT_WIDTH = 300;
        private const double _DEFAULT_HEIGHT = 150;

        /// <summary>
        /// Parsed form of one SVG source: a frozen drawing plus its declared size and optional view
        /// box size.
        /// </summary>
        private class UISVGItemData
        {
            #region Construction

            /// <summary>
            /// Avoid explicit constructor declaration by Code Analysis
            /// </summary>
            [ExcludeFromCodeCoverage]
            private UISVGItemData()
            {

            }

            /// <summary>
            /// Parses the stream twice: SVGRender builds the drawing, then the stream is rewound so
            /// the second parser reads Size and ViewBox from the start.
            /// </summary>
            public UISVGItemData(Stream stream)
            {
                SVGImage.SVG.SVGRender svgImageCore = new SVGImage.SVG.SVGRender();
                Drawings = svgImageCore.LoadDrawing(stream);
                stream?.Seek(0, SeekOrigin.Begin);

                SVGImage.SVG.SVG xmlImage = new SVGImage.SVG.SVG(stream);
                IconSize = xmlImage.Size;
                ViewBoxSize = xmlImage.ViewBox?.Size;

                // A transparent rectangle covering the full icon size keeps the drawing bounds
                // equal to the declared size, so Stretch.Uniform scales the whole canvas and not
                // just the visible shapes. The default 300 by 150 gives way to the view box here,
                // as DataFromStream does for the icon size.
                Size clipSize = ViewBoxSize != null && IconSize.Width.Compare(y: _DEFAULT_WIDTH) == 0 &&
                    IconSize.Height.Compare(y: _DEFAULT_HEIGHT) == 0 ? ViewBoxSize.Value : IconSize;
                Drawing clip = new GeometryDrawing
                {
                    Geometry = new RectangleGeometry(new Rect(0, 0, clipSize.Width, clipSize.Height)),
                    Brush = Brushes.Transparent
                };
                // Inserting at index 0 draws the transparent rectangle first, beneath every
                // visible shape.
                Drawings.Children.Insert(0, clip);
                // Frozen drawings are immutable, so GetBrush clones each child before changing
                // brushes.
                Drawings?.Freeze();

            }
            #endregion Construction

            #region Properties

            public DrawingGroup Drawings { get; }

            /// <summary>
            /// The setter is internal so that DataFromStream can swap the 300 by 150 default for
            /// the view box size after construction.
            /// </summary>
            public Size IconSize { get; internal set; }
            public Size? ViewBoxSize { get; }

            internal static readonly UISVGItemData Empty = new UISVGItemData();
            #endregion Properties
        }
        #endregion Privates

        #region Properties

        /// <summary>
        /// Provides the path to generate this image. Use a relative path to support pack uri in projects.
        /// </summary>
        public List<Uri> FilePaths { get; } = new List<Uri>();

        /// <summary>
        /// Provides the binary data of the SVG to create the icon.
        /// </summary>
        public IList<Stream> FileStreams { get; } = new List<Stream>();

        #endregion Properties

        #region Construction

        /// <summary>
        /// Avoid explicit constructor declaration by Code Analysis
        /// </summary>
        [ExcludeFromCodeCoverage]
        public UISVGIcon()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UISVGIcon"/> class.
        /// </summary>
        /// <param name="stream">The stream of the content, the instance takes the ownership of the stream.</param>
        public UISVGIcon(Stream stream) => FileStreams.Add(stream);

        #endregion Construction

        #region IUIIcon

        /// <inheritdoc />
        public override Brush GetBrush(Size size,
            IReadOnlyDictionary<EUIIconLayers, Brush> layers,
            EUIColorScheme colorScheme = EUIColorScheme.Default)
        {
            // Falls back to the NoType brush when no source yields data. CreateItems can also
            // throw NotSupportedException when both FilePaths and FileStreams are filled.
            if (!_Images.Any() && !CreateItems())
            {
                return NoType.GetBrush(size: size, layers: layers);
            }

            DrawingGroup drawing = new DrawingGroup();
            // Every candidate carries the same layer key list; only the drawing differs between
            // entries.
            List<EUIIconLayers> layer = layers.Keys.ToList();
            Dictionary<Size, Tuple<List<EUIIconLayers>, DrawingGroup>> possibleDrawings;
            try
            {
                // Entries are keyed by IconSize, so two sources with the same size, such as two 16
                // by 16 SVGs, make ToDictionary throw ArgumentException, which is rethrown as
                // NotSupportedException.
                possibleDrawings = _Images.ToDictionary(keySelector: image => image.IconSize,
                    elementSelector: image => new Tuple<List<EUIIconLayers>, DrawingGroup>(item1: layer, item2: image.Drawings));
            }
            catch (ArgumentException argumentException)
            {
                throw new NotSupportedException(message: "There must be only one icon of a certain size", innerException: argumentException);
            }

            // UIIcon.IconSizeHelper makes the choice among the sizes; a null result also falls
            // back to the NoType brush.
            KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>? resultDrawing = UIIcon.IconSizeHelper.GetOptimalDrawing(desiredSize: size, drawings: possibleDrawings);
            if (resultDrawing is null)
            {
                return NoType.GetBrush(size: size, layers: layers);
            }


            // Walks the top-level children of the chosen group, including the transparent clip
            // rectangle at index 0, which keeps its transparent brush.
            foreach (Drawing item in resultDrawing.Value.Value.Item2.Children)
            {
                // Cloning a frozen drawing gives an unfrozen copy, so the colour scheme and layer
                // brushes can be applied without touching the cached drawing.
                Drawing clone = item.Clone();
                ApplicationResources.SetColorScheme(clone, colorScheme);

                // Fills and strokes in the marker colour take the brush of the layer that
                // GetBrushLayer returns, and a null brush in the dictionary becomes Transparent.
                // The layers dictionary must therefore contain Foreground1 whenever a
                // marker-coloured shape exists, or the indexer throws.
                foreach (GeometryDrawing geometryDrawing in UIIcon.GetGeometryDrawings(src: clone))
                {
                    EUIIconLayers layerFill = GetBrushLayer(oldBrush: geometryDrawing.Brush);
                    if (layerFill != EUIIconLayers.Background)
                    {
                        geometryDrawing.Brush = layers[layerFill] ?? Brushes.Transparent;
                    }

                    EUIIconLayers layerBorder = GetBrushLayer(oldBrush: geometryDrawing.Pen?.Brush);
                    if (layerBorder != EUIIconLayers.Background)
                    {
                        if (geometryDrawing.Pen is null)
                        {
                            geometryDrawing.Pen = new Pen(brush: layers[layerBorder] ?? Brushes.Transparent,
                                thickness: 1.0);
                        }
                        else
                        {
                            geometryDrawing.Pen.Brush = layers[layerBorder] ?? Brushes.Transparent;
                        }
                    }
                }
                drawing.Children.Add(value: clone);
            }

            // A frozen drawing and brush can be shared across threads and need no change tracking.
            // CanFreeze is false when some part cannot be frozen, and then the objects stay
            // mutable.
            if (drawing.CanFreeze)
            {
                drawing.Freeze();
            }
            _DrawingGroup = drawing;

            // Stretch.Uniform keeps the aspect ratio, and the clip rectangle counts as part of the
            // content. A 16 by 16 icon painted into a 32 by 24 rectangle therefore renders at 24
            // by 24, centred horizontally by the brush's default alignment.
            Brush result = new DrawingBrush(drawing: drawing)
            {
                Stretch = Stretch.Uniform
            };
            if (result.CanFreeze)
            {
                result.Freeze();
            }
            return result;
        }

        /// <inheritdoc />
        public override Visual GetVisual(Size size,
            IReadOnlyDictionary<EUIIconLayers, Brush> layers,
            EUIColorScheme colorScheme = EUIColorScheme.Default)
        {
            // Loads lazily on first use; the fallback visual is used only when nothing loads.
            if (!_Images.Any() && !CreateItems())
            {
                return NoType.GetVisual(size: size, layers: layers);
            }

#pragma warning disable IDE0067 // Dispose Objekte, bevor der Gültigkeitsbereich verloren geht
            DrawingVisual drawingVisual = new DrawingVisual();
#pragma warning restore IDE0067 // Dispose Objekte, bevor der Gültigkeitsbereich verloren geht
            using DrawingContext drawingContext = drawingVisual.RenderOpen();
            {
                // The colour scheme passed in is forwarded to the brush.
                drawingContext.DrawRectangle(brush: GetBrush(size: size, layers: layers, colorScheme: colorScheme), pen: null, rectangle: new Rect(size: size));
            }

            // The using declaration closes the drawing context when the method exits, which
            // commits the rectangle to the visual before the caller uses it.
            return drawingVisual;
        }

        public override BitmapSource GetBitmapSource(Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Default)
        {
            // The loaded path always gives a new DrawingVisual; only the NoType fallback could
            // give null, which yields a null bitmap here.
            Visual visual = GetVisual(size: size,
                layers: layers, colorScheme: colorScheme);
            if (visual is null)
            {
                return null;
            }

            // Sizes are truncated to whole pixels, so a width of 23.7 gives a 23-pixel bitmap.
            return visual.GetAsBitmapSource(width: (int)size.Width, height: (int)size.Height);
        }

        /// <inheritdoc />
        public bool Equals(UISVGIcon other)
        {
            // Compares both source lists element by element, in order, so the same paths in a
            // different order make two icons unequal. Streams compare with their own Equals, which
            // for Stream types is reference identity.
            return !(other is null) &&
                   FilePaths.SequenceEqual(second: other.FilePaths) &&
                   FileStreams.SequenceEqual(second: other.FileStreams);
        }

        /// <inheritdoc />
        public override bool Equals(UIIconBase other) => Equals(other: other as UISVGIcon);

        /// <inheritdoc />
        public override bool Equals(object obj) => Equals(other: obj as UISVGIcon);

        /// <inheritdoc />
        public override int GetHashCode() => base.GetHashCode();

        internal bool CreateItems()
        {
            // Clearing first makes a reload replace the cache instead of appending duplicate
            // sizes, which would make GetBrush throw.
            _Images.Clear();

            // The exception reaches whichever caller triggered loading: GetBrush, GetVisual or
            // IdealSizes.
            if (FileStreams.Any() && FilePaths.Any())
            {
                throw new NotSupportedException("It is not possible to use FilePaths and FileStreams property at the same time.");
            }

            if (FileStreams.Any())
            {
                // The caller's streams are read here but not disposed, unlike the streams opened
                // for paths below.
                foreach (Stream stream in FileStreams)
                {
                    UISVGItemData data = DataFromStream(stream: stream, path: null);
                    if (data != null)
                    {
                        _Images.Add(item: data);
                    }
                }
            }
            else
            {
                // File URIs open a read-only FileStream at LocalPath. Other schemes go through
                // GetResourceStream, which returns null for anything but pack. Uri.Scheme requires
                // an absolute URI, such as one resolved against a XAML base URI by the UISVGUri
                // converter.
                foreach (Uri item in FilePaths)
                {
                    using Stream stream = item.Scheme == Uri.UriSchemeFile ?
                        new FileStream(path: item.LocalPath, mode: FileMode.Open, access: FileAccess.Read) :
                        GetResourceStream(path: item);
                    // A source that fails XML parsing gives null and is skipped, so the remaining
                    // sources still load.
                    UISVGItemData data = DataFromStream(stream: stream, path: item);
                    if (data != null)
                    {
                        _Images.Add(item: data);
                    }
                }
            }

            // True when at least one source loaded; callers use this to decide on the fallback
            // icon.
            return _Images.Any();
        }
        internal static Stream GetResourceStream(Uri path)
        {
            if (path.Scheme != "pack")
            { return null; }

            // get the filename
            string filename = Path.GetFileName(path: path.AbsolutePath);

            // get the assembly-name
            string assemblyName = path.Segments[1].Split(';')[0];


            // get the assembly
            Assembly thisAssembly = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(a => a.GetName().Name == assemblyName);

            // try to find a resource with some filename and return it
            string streamPath = thisAssembly?.GetManifestResourceNames().FirstOrDefault(res => res.EndsWith("." + filename, StringComparison.CurrentCulture));

            // An embedded resource whose name ends in "." plus the file name wins; otherwise the
            // WPF application resource lookup is used. SingleOrDefault throws when more than one
            // loaded assembly has that name.
            try
            {
                return string.IsNullOrEmpty(value: streamPath)
                ? System.Windows.Application.GetResourceStream(uriResource: path)?.Stream
                : thisAssembly.GetManifestResourceStream(name: streamPath);
            }
            catch (IOException)
            {
                // Application.GetResourceStream throws IOException for a resource that cannot be
                // found, which becomes a null stream here.
                return null;
            }


        }

        /// <summary>
        /// Builds the item data and normalises its size. A 300 by 150 size with a view box takes
        /// the view box size and warns if that is not square. A 300 by 150 size without a view box
        /// is kept without a warning. Any other non-square size is logged with the path or as a
        /// stream source, and the item is still returned. Null is returned only for XmlException;
        /// other exceptions propagate.
        /// </summary>
        private static UISVGItemData DataFromStream(Stream stream, Uri path)
        {
            try
            {
                UISVGItemData result = new UISVGItemData(stream: stream);

                //SVG size has to be square.
                if (result.IconSize.Height.Compare(y: result.IconSize.Width) != 0)
                {
                    if (result.IconSize.Width.Compare(y: _DEFAULT_WIDTH) == 0 &&
                        result.IconSize.Height.Compare(y: _DEFAULT_HEIGHT) == 0)
                    {
                        if (result.ViewBoxSize != null)
                        {
                            result.IconSize = result.ViewBoxSize.Value;

                            if (result.ViewBoxSize.Value.Width.Compare(y: result.ViewBoxSize.Value.Height) != 0)
                            {
                                LoggerManager.DefaultLogger.LogWarning(message: "No Width and Height information given, ViewBox size is considered. It must have a square ratio. The ViewBox in file " +
                                    path?.OriginalString + " differs from expected value.");
                            }
                        }
                    }
                    else if (path != null)
                    {
                        LoggerManager.DefaultLogger.LogWarning(message: "The size of the icon must have a square ratio. The Width or Height in file " +
                            path.OriginalString + " differs from expected.");
                    }
                    else
                    {
                        LoggerManager.DefaultLogger.LogWarning(message: "The size of the stream icon must have a square ratio. The Width or Height differs from expected.");
                    }
                }

                return result;
            }
            catch (System.Xml.XmlException exception)
            {
                if (path != null)
                {
                    LoggerManager.DefaultLogger.LogError(exception: exception, message: "Failed to load svg icon at {path}", path);
                }
                else
                {
                    LoggerManager.DefaultLogger.LogError(exception: exception, message: "Failed to load svg icon from stream");
                }
            }
            return null;
        }

        private static EUIIconLayers GetBrushLayer(Brush oldBrush)
        {
            // Only shapes painted with this exact marker colour are recoloured, and they take the
            // Foreground1 layer; the Background result means the shape is left as drawn.
            if (oldBrush?.ToString() == "#FFF251B7")
            {
                return EUIIconLayers.Foreground1;
            }

            return EUIIconLayers.Background;
        }
        #endregion IUIIcon

        #region UIIconBase

        /// <summary>
        /// Loads lazily, and reloads on every access while nothing has loaded. Returns each loaded
        /// IconSize except Size.Empty, or an empty list when nothing loads.
        /// </summary>
        public override IReadOnlyList<Size> IdealSizes
        {
            get
            {
                if (!_Images.Any())
                {
                    CreateItems();
                }

                if (_Images.Any())
                {
                    return new ReadOnlyCollection<Size>(list: _Images.Select(selector: image => image.IconSize)
                        .Where(size => !size.IsEmpty).ToList());
                }

                return new List<Size>();
            }
        }
        #endregion
    }
}
