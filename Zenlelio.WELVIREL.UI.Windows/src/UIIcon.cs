/*
 * Renders a layered vector icon. WPF drawings are tagged with brush and pen layer attached
 * properties, cached by icon size, and the best size for a request is chosen and possibly
 * rescaled. Cloned copies are then recolored with the layer brushes the caller passes in. Every
 * change to the Drawing collection runs OnDrawingChanged, which clears and rebuilds the _Drawings
 * cache through GetDrawingInfo, and all rendering reads only that cache. GetBitmapSource renders
 * GetVisual, which paints GetBrush into a rectangle; GetBrush and SaveAsSvg both ask
 * IconSizeHelper.GetOptimalDrawing which entry to use.
 */
namespace Zenlelio.WELVIREL.UI.Windows
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Drawing.Imaging;
	using System.IO;
	using System.Linq;
	using System.Windows;
	using System.Windows.Markup;
	using System.Windows.Media;
	using System.Windows.Media.Imaging;

	using Zenlelio.WELVIREL.UI.Enumerations;
	using Zenlelio.WELVIREL.UI.Windows.Enumerations;
	using Zenlelio.WELVIREL.UI.Windows.Helpers;

	using Brush = System.Windows.Media.Brush;
	using Brushes = System.Windows.Media.Brushes;
	using DrawingCollection = System.Windows.Media.DrawingCollection;
	using PixelFormats = System.Windows.Media.PixelFormats;

	/// <summary>
	/// Child elements written in XAML go into the Drawing collection. Each addition raises
	/// Drawing.Changed, so the size cache is rebuilt once per child.
	/// </summary>
	[ContentProperty("Drawing")]
	[DefaultProperty("Drawing")]
	public sealed class UIIcon
		: UIIconBase
		, IEquatable<UIIcon>
	{
		/// <summary>
		/// Tags a GeometryDrawing with the layer whose brush fills it. While the value stays
		/// Undefined, GetBrush keeps the drawing's own Brush, and CreateSvgContent matches that
		/// brush by color instead.
		/// </summary>
		public static readonly DependencyProperty BrushLayerProperty = 
			DependencyProperty.RegisterAttached("BrushLayer", typeof(EUIIconLayers), typeof(UIIcon), new PropertyMetadata(EUIIconLayers.Undefined));

		public static EUIIconLayers GetBrushLayer(GeometryDrawing item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			return (EUIIconLayers)item.GetValue(BrushLayerProperty);
		}

		public static void SetBrushLayer(GeometryDrawing item, EUIIconLayers layer)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			item.SetValue(BrushLayerProperty, layer);
		}


		/// <summary>
		/// Works like BrushLayer but for the stroke. In GetBrush a tagged drawing without a Pen
		/// receives a new 1-unit pen, and one that has a Pen gets only its brush replaced.
		/// </summary>
		public static readonly DependencyProperty PenLayerProperty =
			DependencyProperty.RegisterAttached("PenLayer", typeof(EUIIconLayers), typeof(UIIcon), new PropertyMetadata(EUIIconLayers.Undefined));

		public static EUIIconLayers GetPenLayer(GeometryDrawing item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			return (EUIIconLayers)item.GetValue(PenLayerProperty);
		}

		public static void SetPenLayer(GeometryDrawing item, EUIIconLayers layer)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			item.SetValue(PenLayerProperty, layer);
		}


		/// <summary>
		/// NaN means unset. OnDrawingChanged keys each top-level group by its own size only when
		/// every group has both IconWidth and IconHeight set, and GetDrawingInfo fills a missing
		/// one from the other.
		/// </summary>
		public static readonly DependencyProperty IconHeightProperty =
			DependencyProperty.RegisterAttached("IconHeight", typeof(double), typeof(UIIcon), new PropertyMetadata(double.NaN));

		public static double GetIconHeight(DrawingGroup item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			return (double)item.GetValue(IconHeightProperty);
		}

		public static void SetIconHeight(DrawingGroup item, double layer)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			item.SetValue(IconHeightProperty, layer);
		}


		public static readonly DependencyProperty IconWidthProperty =
			DependencyProperty.RegisterAttached("IconWidth", typeof(double), typeof(UIIcon), new PropertyMetadata(double.NaN));

		public static double GetIconWidth(DrawingGroup item)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			return (double)item.GetValue(IconWidthProperty);
		}

		public static void SetIconWidth(DrawingGroup item, double width)
		{
			if (item == null)
				throw new ArgumentNullException(nameof(item));

			item.SetValue(IconWidthProperty, width);
		}


		/// <summary>
		/// Holds the source drawings as authored; they are only read and cloned, never rendered
		/// directly. If every top-level item is a DrawingGroup carrying IconWidth and IconHeight,
		/// each becomes its own size entry; any other mix is merged into a single group.
		/// </summary>
		public DrawingCollection Drawing { get; } = new DrawingCollection();


		/// <summary>
		/// Cache built from Drawing. The key is the icon size, or Size.Empty when none could be
		/// found; the value holds the layers that entry uses and the group that GetBrush clones
		/// from. Groups with equal sizes overwrite each other, so the later one wins.
		/// </summary>
		private readonly Dictionary<Size, Tuple<List<EUIIconLayers>, DrawingGroup>> _Drawings = new Dictionary<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>();
		/// <summary>
		/// Set while OnDrawingChanged rebuilds the cache, so that Changed events raised by its own
		/// edits to member groups do not clear _Drawings mid-rebuild.
		/// </summary>
		private bool _IsLockOnDrawingChanged;

		public UIIcon()
		{
			// The cache starts empty, so until the first change GetBrush falls back to NoType.
			Drawing.Changed += OnDrawingChanged;
		}

		public override void Dispose()
		{
			try
			{
				Drawing.Changed -= OnDrawingChanged;
			}
			catch (ArgumentException) { }	// This can be thrown if the object is still bound

			base.Dispose();
		}

		/// <summary>
		/// Picks the cached drawing that best fits size, possibly as a rescaled copy, deep-clones
		/// each child and applies the color scheme. It then replaces every tagged brush and pen
		/// brush with the matching entry from layers. layers must hold a key for each layer the
		/// drawing uses, because the indexer throws KeyNotFoundException on a missing key; a null
		/// value gives Transparent. The brush stretches uniformly, so a 10x10 drawing fills a 32x32
		/// area with its aspect ratio kept.
		/// </summary>
		public override Brush GetBrush(Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Auto)
		{
			// An empty cache means Drawing holds no items.
			if (_Drawings.Count == 0)
				return NoType.GetBrush(size, layers);

			var drawingPair = IconSizeHelper.GetOptimalDrawing(size, _Drawings);
			// This is null when every entry was skipped as legacy, for example a single 40x40
			// entry below IconSizeMAX asked for at 16x16.
			if (!drawingPair.HasValue)
				return NoType.GetBrush(size, layers);

			var drawing = drawingPair.Value.Value.Item2.Children;
			var drawingGroup = new DrawingGroup();
			foreach(var drawingObject in drawing)
			{
				// Cloning gives a modifiable copy. Recoloring therefore never touches the cached,
				// possibly frozen, group, and different layer sets can be rendered from the same
				// cache.
				var clone = drawingObject.Clone();

				ApplicationResources.SetColorScheme(clone, colorScheme);

				// GetGeometryDrawings also walks nested groups, so tags deep inside the clone are
				// recolored as well.
				foreach (var gd in GetGeometryDrawings(clone))
				{
					var brushLayer = UIIcon.GetBrushLayer(gd);
					if (brushLayer != EUIIconLayers.Undefined)
						gd.Brush = layers[brushLayer] ?? Brushes.Transparent;

					var penLayer = UIIcon.GetPenLayer(gd);
					if (penLayer != EUIIconLayers.Undefined)
					{
						if (gd.Pen == null)
							gd.Pen = new System.Windows.Media.Pen(layers[penLayer] ?? Brushes.Transparent, 1d);
						else
							gd.Pen.Brush = layers[penLayer] ?? Brushes.Transparent;
					}
				}

				drawingGroup.Children.Add(clone);
			}

			// Freezing the finished group and brush makes them read-only, which lets WPF use them
			// across threads without change tracking.
			if (drawingGroup.CanFreeze)
				drawingGroup.Freeze();

			var result = new DrawingBrush(drawingGroup)
			{
				Stretch = Stretch.Uniform,
			};

			if (result.CanFreeze)
				result.Freeze();

			return result;
		}

		/// <summary>
		/// Paints the GetBrush result into a rectangle of exactly size at the origin; the uniform
		/// stretch keeps the icon's ratio inside it.
		/// </summary>
		public override System.Windows.Media.Visual GetVisual(Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Auto)
		{
			if (Drawing == null)
				return NoType.GetVisual(size, layers);

			var visual = new DrawingVisual();
			using (var dc = visual.RenderOpen())
				dc.DrawRectangle(GetBrush(size, layers, colorScheme), null, new Rect(size));

			return visual;
		}

		/// <summary>
		/// The pixel size is truncated, not rounded: a 16.7 by 16.2 request gives a 16 by 16
		/// bitmap.
		/// </summary>
		public override BitmapSource GetBitmapSource(Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers, EUIColorScheme colorScheme = EUIColorScheme.Auto)
		{
			var visual = this.GetVisual(size, layers, colorScheme);
			if (visual == null)
				return null;

			return visual.GetAsBitmapSource((int)size.Width, (int)size.Height);
		}

		/// <summary>
		/// Writes the icon as SVG at size, using only the layers the chosen drawing uses. It
		/// returns false without writing when stream or layers is null, layers is empty, size is
		/// Size.Empty or no cached drawing fits. A layer the drawing uses but layers lacks makes
		/// CreateSvgContent throw on lookup.
		/// </summary>
		public override bool SaveAsSvg(Stream stream, Size size, IReadOnlyDictionary<EUIIconLayers, Brush> layers)
		{
			if (stream == null || size.IsEmpty || layers == null || layers.Count < 1)
				return false;

			// This is the same choice GetBrush makes, so a ZUI-based size can return a scaled copy
			// keyed by the requested size.
			var drawingPair = IconSizeHelper.GetOptimalDrawing(size, _Drawings);
			var drawing = drawingPair?.Value.Item2.Children;
			var usedLayers = drawingPair?.Value.Item1;

			if (drawing == null || usedLayers == null)
				return false;

			// Second extent for CreateSvgStr: the entry's key if set, otherwise the group's
			// bounds, otherwise the requested size. A 25x25 entry picked for 30x30 gives 25x25,
			// and a scaled entry gives the requested size.
			var svgSize = drawingPair.Value.Key != Size.Empty ? new Rect(new Point(), drawingPair.Value.Key) :
				drawingPair.Value.Value.Item2.Bounds != Rect.Empty ? drawingPair.Value.Value.Item2.Bounds : new Rect(new Point(), size);

			// Layers are named by their enum names. keys maps a layer to that name and brushes
			// maps the name to the caller's brush, so Foreground1 maps to "Foreground1", which
			// maps to the supplied brush.
			var filteredLayers = layers.Where(pair => usedLayers.Contains(pair.Key));
			var keys = filteredLayers.ToDictionary(pair => pair.Key, pair => pair.Key.ToString());
			var brushes = layers.Where(pair => usedLayers.Contains(pair.Key)).ToDictionary(pair => keys[pair.Key], pair => pair.Value);

			var content = string.Empty;
			var genericBrushesCounter = 0;

			// This must run before the definitions are built, because CreateSvgContent adds
			// generic brushes for untagged fills to brushes. The counter passed by ref keeps
			// generic names unique across the whole tree.
			drawing.Cast<Drawing>().ToList().ForEach(d => content += CreateSvgContent(d, string.Empty, keys, brushes, ref genericBrushesCounter));

			var definitions = (brushes.Count > 0) ? "  ".LayersToSvgDefsStr(brushes) : string.Empty;

			var svg = (definitions + content).CreateSvgStr(size, svgSize);

			// Write plus SetLength needs a stream that supports both writing and seeking.
			// SetLength cuts the stream to exactly svg.Length bytes.
			stream.Write(svg.Select(c => (byte)c).ToArray(), 0, svg.Length);
			stream.SetLength(svg.Length);
			stream.Flush();

			return true;
		}

		/// <summary>
		/// Two icons are equal when their Reference values are equal; the drawings themselves are
		/// not compared.
		/// </summary>
		public bool Equals(UIIcon other)
		{
			return other != null && object.Equals(Reference, other.Reference);
		}

		public override bool Equals(UIIconBase other)
		{
			return Equals(other as UIIcon);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as UIIcon);
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		/// <summary>
		/// Both factories forward to UIIconBase, so the result is whatever icon type the base
		/// creates, not necessarily a UIIcon.
		/// </summary>
		public static UIIconBase Parse(string text, ITypeDescriptorContext context = null)
		{
			return UIIconBase.Parse(text, context);
		}

		public static UIIconBase Create(Enum e)
		{
			return UIIconBase.Create(e);
		}

		/// <summary>
		/// Builds an icon whose Reference is EUIIconsInternal.NoType, with five sizes: 10, 20, 25,
		/// 35 and 45 units square. Each group carries IconWidth and IconHeight and begins with a
		/// Background-tagged shape under Foreground1-tagged shapes, so OnDrawingChanged keys each
		/// group by its own size.
		/// </summary>
		internal static UIIconBase CreateNoTypeIconObject()
		{
			var icon = new UIIcon();
			((IUIObjectReferenceInt)icon).Reference = EUIIconsInternal.NoType;

			// Each Add raises Drawing.Changed, so the cache is rebuilt five times and holds all
			// five entries after the last one.
			icon.Drawing.Add(CreateDrawingGroup(10d, 10d,
				CreateGeometryDrawing("F1 M 0,10L 10,10L 10,0L 0,0L 0,10 Z ", EUIIconLayers.Background),
				CreateGeometryDrawing("F1 M 0,-0.000199318L 0,2.9998L 1,2.9998L 1,0.9998L 3,0.9998L 3,-0.000199318L 0,-0.000199318 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 7.0002,-0.000199318L 7.0002,0.9998L 9.0002,0.9998L 9.0002,2.9998L 10.0002,2.9998L 10.0002,-0.000199318L 7.0002,-0.000199318 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 9,7L 9,9L 7,9L 7,10L 9,10L 10,10L 10,7L 9,7 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 0,7L 0,9L 0,10L 3,10L 3,9L 1,9L 1,7L 0,7 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 5,0.9997C 2.791,0.9997 1,2.7907 1,4.9997C 1,7.2087 2.791,8.9997 5,8.9997C 7.209,8.9997 9,7.2087 9,4.9997C 9,2.7907 7.209,0.9997 5,0.9997 Z M 5,1.9997C 6.654,1.9997 8,3.3457 8,4.9997C 8,6.6537 6.654,7.9997 5,7.9997C 3.346,7.9997 2,6.6537 2,4.9997C 2,3.3457 3.346,1.9997 5,1.9997 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 6.3535,4.3532L 5.6465,3.6462L 4.9995,4.2922L 4.3535,3.6462L 3.6465,4.3532L 4.2925,4.9992L 3.6465,5.6462L 4.3535,6.3532L 4.9995,5.7072L 5.6465,6.3532L 6.3535,5.6462L 5.7075,4.9992L 6.3535,4.3532 Z ", EUIIconLayers.Foreground1)));

			icon.Drawing.Add(CreateDrawingGroup(20d, 20d,
				CreateGeometryDrawing("F1 M 0,20L 20,20L 20,0L 0,0L 0,20 Z ", EUIIconLayers.Background),
				CreateGeometryDrawing("F1 M 17,3L 17,7L 19,7L 19,1L 13,1L 13,3L 17,3 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 0,1.0001L 0,7.0001L 2,7.0001L 2,3.0001L 6,3.0001L 6,1.0001L 0,1.0001 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 0,13.9997L 0,19.9997L 6,19.9997L 6,18.0007L 2,18.0007L 2,13.9997L 0,13.9997 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 17.0001,13.9997L 17.0001,18.0007L 12.9991,18.0007L 12.9991,19.9997L 19.0001,19.9997L 19.0001,13.9997L 17.0001,13.9997 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 9.5,6C 7.019,6 5,8.019 5,10.5C 5,12.981 7.019,15 9.5,15C 11.981,15 14,12.981 14,10.5C 14,8.019 11.981,6 9.5,6 Z M 9.5,17C 5.916,17 3,14.084 3,10.5C 3,6.916 5.916,4 9.5,4C 13.084,4 16,6.916 16,10.5C 16,14.084 13.084,17 9.5,17 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 12.3535,8.3535L 11.6465,7.6465L 9.4995,9.7925L 7.3535,7.6465L 6.6465,8.3535L 8.7925,10.4995L 6.6465,12.6465L 7.3535,13.3535L 9.4995,11.2075L 11.6465,13.3535L 12.3535,12.6465L 10.2075,10.4995L 12.3535,8.3535 Z ", EUIIconLayers.Foreground1)));

			icon.Drawing.Add(CreateDrawingGroup(25d, 25d,
				CreateGeometryDrawing("F1 M 0,25L 25,25L 25,0L 0,0L 0,25 Z ", EUIIconLayers.Background),
				CreateGeometryDrawing("F1 M 0,-0.000198364L 0,1.9998L 0,8.9998L 2,8.9998L 2,1.9998L 9,1.9998L 9,-0.000198364L 0,-0.000198364 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 16.0002,-0.000198364L 16.0002,1.9998L 23.0002,1.9998L 23.0002,8.9998L 25.0002,8.9998L 25.0002,-0.000198364L 16.0002,-0.000198364 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 23.0004,16L 23.0004,23L 16.0004,23L 16.0004,25L 23.0004,25L 25.0004,25L 25.0004,16L 23.0004,16 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 0,16L 0,23L 0,25L 2,25L 9,25L 9,23L 2,23L 2,16L 0,16 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 15.1517,8.7877L 12.4997,11.4397L 9.8487,8.7877L 8.7877,9.8487L 11.4397,12.4997L 8.7877,15.1517L 9.8487,16.2127L 12.4997,13.5607L 15.1517,16.2127L 16.2127,15.1517L 13.5607,12.4997L 16.2127,9.8487L 15.1517,8.7877 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 12.5,18.75C 9.054,18.75 6.25,15.946 6.25,12.5C 6.25,9.054 9.054,6.25 12.5,6.25C 15.946,6.25 18.75,9.054 18.75,12.5C 18.75,15.946 15.946,18.75 12.5,18.75 Z M 20.75,12.5C 20.75,7.951 17.049,4.25 12.5,4.25C 7.951,4.25 4.25,7.951 4.25,12.5C 4.25,17.049 7.951,20.75 12.5,20.75C 17.049,20.75 20.75,17.049 20.75,12.5 Z ", EUIIconLayers.Foreground1)));

			icon.Drawing.Add(CreateDrawingGroup(35d, 35d,
				CreateGeometryDrawing("F1 M 35,35L 0,35L 0,0L 35,0L 35,35 Z ", EUIIconLayers.Background),
				CreateGeometryDrawing("F1 M 18,10.75C 14.554,10.75 11.75,13.554 11.75,17C 11.75,20.446 14.554,23.25 18,23.25C 21.446,23.25 24.25,20.446 24.25,17C 24.25,13.554 21.446,10.75 18,10.75 Z M 18,25.75C 13.175,25.75 9.25,21.825 9.25,17C 9.25,12.175 13.175,8.25001 18,8.25001C 22.825,8.25001 26.75,12.175 26.75,17C 26.75,21.825 22.825,25.75 18,25.75 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 20.6517,13.2877L 17.9997,15.9397L 15.3487,13.2877L 14.2877,14.3487L 16.9397,16.9997L 14.2877,19.6517L 15.3487,20.7127L 17.9997,18.0607L 20.6517,20.7127L 21.7127,19.6517L 19.0607,16.9997L 21.7127,14.3487L 20.6517,13.2877 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 5,4.00001L 5,7.00001L 5,14L 8,14L 8,7.00001L 15,7.00001L 15,4.00001L 8,4.00001L 5,4.00001 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 28,4.00001L 21,4.00001L 21,7.00001L 28,7.00001L 28,14L 31,14L 31,7.00001L 31,4.00001L 28,4.00001 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 28,27L 21,27L 21,30L 28,30L 31,30L 31,27L 31,20L 28,20L 28,27 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 8,20L 5,20L 5,27L 5,30L 8,30L 15,30L 15,27L 8,27L 8,20 Z ", EUIIconLayers.Foreground1)));

			icon.Drawing.Add(CreateDrawingGroup(45d, 45d,
				CreateGeometryDrawing("F1 M 45,45L 0,45L 0,0L 45,0L 45,45 Z ", EUIIconLayers.Background),
				CreateGeometryDrawing("F1 M 4.998,5L 4.998,8L 4.998,18L 7.998,18L 7.998,8L 17.998,8L 17.998,5L 7.998,5L 4.998,5 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 35.998,5L 25.998,5L 25.998,8L 35.998,8L 35.998,18L 38.998,18L 38.998,8L 38.998,5L 35.998,5 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 35.998,36L 25.998,36L 25.998,39L 35.998,39L 38.998,39L 38.998,36L 38.998,26L 35.998,26L 35.998,36 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 7.998,26L 4.998,26L 4.998,36L 4.998,39L 7.998,39L 17.998,39L 17.998,36L 7.998,36L 7.998,26 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 21.998,12.25C 16.622,12.25 12.248,16.624 12.248,22C 12.248,27.376 16.622,31.75 21.998,31.75C 27.374,31.75 31.748,27.376 31.748,22C 31.748,16.624 27.374,12.25 21.998,12.25 Z M 21.998,34.25C 15.243,34.25 9.748,28.755 9.748,22C 9.748,15.245 15.243,9.75 21.998,9.75C 28.753,9.75 34.248,15.245 34.248,22C 34.248,28.755 28.753,34.25 21.998,34.25 Z ", EUIIconLayers.Foreground1),
				CreateGeometryDrawing("F1 M 27.3838,18.3838L 25.6158,16.6158L 21.9998,20.2328L 18.3838,16.6158L 16.6158,18.3838L 20.2328,21.9998L 16.6158,25.6158L 18.3838,27.3838L 21.9998,23.7678L 25.6158,27.3838L 27.3838,25.6158L 23.7678,21.9998L 27.3838,18.3838 Z ", EUIIconLayers.Foreground1)));

			return icon;
		}

		/// <summary>
		/// Lists the cache's sizes in dictionary order. A set key is used as is, and an empty key
		/// is replaced by the group's rounded bounds, so 15.6x16.2 becomes 16x16. Entries with
		/// neither are dropped.
		/// </summary>
		public override IReadOnlyList<Size> IdealSizes
		{
			get
			{
				return new ReadOnlyCollection<Size>(
					_Drawings.Select(pair => pair.Key.IsEmpty ?
						(pair.Value.Item2.Bounds.IsEmpty ? Size.Empty : new Size(Math.Round(pair.Value.Item2.Bounds.Size.Width), Math.Round(pair.Value.Item2.Bounds.Size.Height))) :
						pair.Key).Where(size => !size.IsEmpty).ToList());
			}
		}

		/// <summary>
		/// Returns the SVG text for one drawing appended to content, recursing into groups. A fill
		/// takes its layer name when tagged. Otherwise it takes the name of a known brush with
		/// equal color, or else a new name generic1, generic2 and so on that is added to brushes.
		/// An untagged drawing with no brush falls back to Foreground1. The pen uses the same
		/// lookup, but has no fallback and defaults to thickness 1.
		/// </summary>
		private string CreateSvgContent(Drawing drawing, string content, Dictionary<EUIIconLayers, string> keys, Dictionary<string, Brush> brushes, ref int genericBrushesCounter)
		{
			var gd = drawing as GeometryDrawing;
			if (gd != null)
			{
				string key = null;
				var brushLayer = UIIcon.GetBrushLayer(gd);
				if (brushLayer != EUIIconLayers.Undefined)
					key = keys[brushLayer] ?? "transparent";
				else if (gd.Brush != null)
				{
					// UIColorsHelpers.Equals compares colors, so untagged drawings with the same
					// color share one definition. For example, two fills equal to the Foreground1
					// brush both reuse the name "Foreground1".
					key = brushes.Select(pair => new { Key = pair.Key, Value = pair.Value }).FirstOrDefault(pair => UIColorsHelpers.Equals(pair.Value, gd.Brush))?.Key;
					if (key == null)
						brushes[key = "generic" + (++genericBrushesCounter)] = gd.Brush;
				}

				string penKey = null;
				var penLayer = UIIcon.GetPenLayer(gd);
				if (penLayer != EUIIconLayers.Undefined)
					penKey = keys[penLayer] ?? "transparent";
				else if (gd.Pen?.Brush != null)
				{
					penKey = brushes.Select(pair => new { Key = pair.Key, Value = pair.Value }).FirstOrDefault(pair => UIColorsHelpers.Equals(pair.Value, gd.Pen.Brush))?.Key;
					if (penKey == null)
						brushes[penKey = "generic" + (++genericBrushesCounter)] = gd.Pen.Brush;
				}

				// Geometry.Parse produces StreamGeometry, so geometries built from path strings
				// pass this cast.
				content += "  ".StreamGeometryToSvgPathStr((gd.Geometry as System.Windows.Media.StreamGeometry), (key ?? keys[EUIIconLayers.Foreground1]).DefsIdToSvgUrlStr(), penKey.DefsIdToSvgUrlStr(), gd.Pen?.Thickness ?? 1.0);
			}

			var dg = drawing as DrawingGroup;
			if (dg != null)
			{
				var _content = string.Empty;
				foreach (var d in dg.Children.ToList())
					_content += CreateSvgContent(d, string.Empty, keys, brushes, ref genericBrushesCounter);

				// A group's transform wraps all of its children's output, so nested transforms
				// nest the same way in the SVG.
				if (dg.Transform == null)
					content += _content;
				else
					content += "  ".TransformGroupToSvgTransformStr(dg.Transform, _content);
			}

			return content;
		}

		/// <summary>
		/// Flattens a drawing tree depth-first, in child order, into its GeometryDrawings. Other
		/// kinds of drawing yield nothing.
		/// </summary>
		internal static IEnumerable<GeometryDrawing> GetGeometryDrawings(Drawing src)
		{
			if (src is GeometryDrawing gd)
			{
				yield return gd;
				yield break;
			}

			if (!(src is DrawingGroup dg))
				yield break;

			foreach (GeometryDrawing geometryDrawing in dg.Children.SelectMany(GetGeometryDrawings))
				yield return geometryDrawing;
		}

		/// <summary>
		/// Rebuilds _Drawings from scratch after any change to Drawing. If every top-level item is
		/// a DrawingGroup with both sizes set, each group becomes an entry keyed by that size.
		/// Otherwise all items go into one new group, whose key comes from its background bounds or
		/// stays Size.Empty. An empty collection leaves the cache empty.
		/// </summary>
		private void OnDrawingChanged(object sender, EventArgs e)
		{
			if (!_IsLockOnDrawingChanged)
			{
				_Drawings.Clear();
				if (Drawing != null && Drawing.Count > 0)
				{
					// GetDrawingInfo can insert a background into a member group, and a change
					// inside a member of the collection raises Drawing.Changed again. The flag
					// turns that nested call into a no-op.
					_IsLockOnDrawingChanged = true;

					if (Drawing.All(drawing => (drawing is DrawingGroup) && !double.IsNaN(GetIconWidth((DrawingGroup)drawing)) && !double.IsNaN(GetIconHeight((DrawingGroup)drawing))))
						Drawing.Cast<DrawingGroup>().ToList().ForEach(group =>
						{
							var info = GetDrawingInfo(group, out var size);
							// Freezing comes after GetDrawingInfo, because it may have inserted
							// into the group's children.
							if (info.Item2.CanFreeze)
								info.Item2.Freeze();

							_Drawings[size] = info;
						});
					else
					{
						var group = new DrawingGroup();
						foreach (var drawing in Drawing)
							group.Children.Add(drawing);

						if (group.CanFreeze)
							group.Freeze();

						var info = GetDrawingInfo(group, out var size);
						_Drawings[size] = info;
					}

					_IsLockOnDrawingChanged = false;
				}
			}
		}

		/// <summary>
		/// Collects the layers a group uses and works out its size. When a size is known but no
		/// Background-tagged geometry exists, it inserts a background under the rest. SaveAsSvg
		/// uses the returned list to filter brushes.
		/// </summary>
		private static Tuple<List<EUIIconLayers>, DrawingGroup> GetDrawingInfo(DrawingGroup group, out Size size)
		{
			var layers = new HashSet<EUIIconLayers>();
			GeometryDrawing backgroundGeometryDrawing = null;

			foreach (var drawing in group.Children)
			{
				// Stays true when no geometry in this child is tagged. Such a child is never
				// recolored, so it can be frozen.
				bool isNewDrawing = true;
				foreach (var geometry in GetGeometryDrawings(drawing))
				{
					var brushLayer = UIIcon.GetBrushLayer(geometry);
					if (brushLayer != EUIIconLayers.Undefined)
					{
						layers.Add(brushLayer);
						isNewDrawing = false;
					}

					var penLayer = UIIcon.GetPenLayer(geometry);
					if (penLayer != EUIIconLayers.Undefined)
					{
						layers.Add(penLayer);
						isNewDrawing = false;
					}

					// Only the first Background-tagged geometry in depth-first order sets the
					// size.
					if (backgroundGeometryDrawing == null)
					{
						if (brushLayer == EUIIconLayers.Background || penLayer == EUIIconLayers.Background)
							backgroundGeometryDrawing = geometry;
					}
				}

				if (isNewDrawing && drawing.CanFreeze)
					drawing.Freeze();
			}

			var width = UIIcon.GetIconWidth(group);
			var height = UIIcon.GetIconHeight(group);

			// Attached sizes win over the background, and a single set value is used for both
			// sides: IconWidth 16 with no IconHeight gives 16x16.
			if (!double.IsNaN(width) || !double.IsNaN(height))
			{
				if (double.IsNaN(width))
					width = height;
				else if (double.IsNaN(height))
					height = width;

				size = new Size(width, height);
			}
			else
			{
				// Background bounds are rounded to whole units, so 9.9998 by 10.0002 becomes
				// 10x10. With no background the size stays Size.Empty and no background is added.
				size = (backgroundGeometryDrawing != null && !backgroundGeometryDrawing.Geometry.Bounds.Size.IsEmpty) ?
					new Size(Math.Round(backgroundGeometryDrawing.Geometry.Bounds.Width), Math.Round(backgroundGeometryDrawing.Geometry.Bounds.Height)) : Size.Empty;
			}

			// The added square runs from the origin to size. The uint casts truncate a fractional
			// size, so 16.5 draws a 16-unit square. It has no brush of its own, and its Background
			// tag lets GetBrush fill it from layers.
			if (backgroundGeometryDrawing == null && !size.IsEmpty)
			{
				// The synthetic background is inserted at index 0 so it lies beneath all other
				// children. The layer list records Foreground1 as well as Background.
				var drawingGeometry = new GeometryDrawing(null, null, Geometry.Parse($"F1 M 0,{(uint)size.Height}L {(uint)size.Width},{(uint)size.Height}L {(uint)size.Width},0L 0,0L 0,{(uint)size.Height} Z"));
				UIIcon.SetBrushLayer(drawingGeometry, EUIIconLayers.Background);
				group.Children.Insert(0, drawingGeometry);
				layers.Add(EUIIconLayers.Foreground1);
				layers.Add(EUIIconLayers.Background);
			}

			// A group with no tagged geometry has nothing to recolor, so it is frozen as is.
			if (layers.Count == 0 && group.CanFreeze)
				group.Freeze();

			return new Tuple<List<EUIIconLayers>, DrawingGroup>(layers.ToList(), group);
		}

		/// <summary>
		/// Wraps drawings in a group and records its size in the attached properties only when both
		/// values are numbers, so that OnDrawingChanged can key the group by that size.
		/// </summary>
		private static DrawingGroup CreateDrawingGroup(double width, double height, params Drawing[] drawings)
		{
			var result = new DrawingGroup
			{
				Children = new DrawingCollection(drawings)
			};

			if (!double.IsNaN(width) && !double.IsNaN(height))
			{
				SetIconWidth(result, width);
				SetIconHeight(result, height);
			}

			return result;
		}

		/// <summary>
		/// Parses path markup into a geometry drawing with no brush or pen; the layer tags supply
		/// both when the icon is rendered.
		/// </summary>
		private static GeometryDrawing CreateGeometryDrawing(string geometry, EUIIconLayers brushLayer = EUIIconLayers.Undefined, EUIIconLayers penLayer = EUIIconLayers.Undefined)
		{
			var result = new GeometryDrawing()
			{
				Geometry = Geometry.Parse(geometry)
			};
			SetBrushLayer(result, brushLayer);
			SetPenLayer(result, penLayer);

			return result;
		}


		/// <summary>
		/// Chooses which cached entry to draw for a requested size. A request whose smaller side is
		/// a multiple of 8, or exactly 12, counts as ZUI-based. For such requests, legacy multiples
		/// of 5 are skipped when ZUI entries exist. A chosen entry whose width is a multiple of 5
		/// is rescaled to the exact request.
		/// </summary>
		internal static class IconSizeHelper
		{
			// Note: it's sometimes really difficult to distinguish between SILK and ZUI icons since (practically) both
			// icons have a foreground thickness of 1. We decide based on the supposed background size whether an icon
			// is ZUI- or SILK based, however, background size isn't defined in our current icon format (the format that
			// labels foreground layers doesn't sufficiently distinguish between "real" foreground and background fill).
			// See icon created in UIIcon.CreateNoTypeIconObject() for an example.

			private const double _LEGACY_BASE = 5;
			/// <summary>
			/// The ZUI test is a multiple of this or a size in _ZuiSpecialSizes: 16, 24 and 12
			/// pass, 20 does not.
			/// </summary>
			private const double _ZUI_BASE = 8;
			/// <summary>
			/// Tolerance for the remainder tests. With whole-number sizes they amount to
			/// exact-multiple checks: 16 % 8 is 0 and passes, 20 % 8 is 4 and fails.
			/// </summary>
			private const double _TOLERANCE = 2.220446049250313e-16;

			private static readonly List<double> _ZuiSpecialSizes = new List<double> { 12 };

			/// <summary>
			/// Returns null when there are no drawings. Otherwise it returns the closest base
			/// entry, replaced by a copy scaled to desiredSize when the request is ZUI-based and
			/// the entry's width is a multiple of 5. With the NoType sizes, 24x24 picks 20x20 and
			/// scales it to 24x24, while 30x30 picks 25x25 unscaled.
			/// </summary>
			public static KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>? GetOptimalDrawing(Size desiredSize,
				Dictionary<Size, Tuple<List<EUIIconLayers>, DrawingGroup>> drawings)
			{
				if (drawings == null || drawings.Count == 0)
					return null;

				// Only the smaller side matters, so a 16x32 request is treated as 16.
				var dimension = Math.Min(desiredSize.Width, desiredSize.Height);
				var isDesiredZUISize = IsDesiredSizeZuiBased(dimension);
				var optimalSizeDrawing = DetermineOptimalBaseDrawing(drawings, isDesiredZUISize, dimension);

				if (desiredSize != Size.Empty && optimalSizeDrawing != null)
				{
					// 8 is a multiple of 5 as well (SILK base), so we need this second condition
					var isOptimalDrawingZenlelioUiBased = Math.Abs(optimalSizeDrawing.Value.Key.Width % _LEGACY_BASE) < _TOLERANCE;
					if (isOptimalDrawingZenlelioUiBased && isDesiredZUISize)
						optimalSizeDrawing = ScaleDrawing(optimalSizeDrawing.Value, desiredSize);
				}

				return optimalSizeDrawing;
			}

			private static bool IsDesiredSizeZuiBased(double desiredDimension)
			{
				var isZUISize = (Math.Abs(desiredDimension % _ZUI_BASE) < _TOLERANCE) || _ZuiSpecialSizes.Contains(desiredDimension);

				return isZUISize;
			}

			/// <summary>
			/// Keeps the entry whose larger side is closest to dimension. When the best and current
			/// differences have opposite signs, the entry smaller than the request, with the
			/// positive difference, is kept. Otherwise the smaller absolute difference wins, ties
			/// keep the earlier entry, and an exact match always wins. For 16 over 10 and 20, the
			/// differences are +6 and -4, so 10 is kept in either order.
			/// </summary>
			private static KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>? DetermineOptimalBaseDrawing(
				Dictionary<Size, Tuple<List<EUIIconLayers>, DrawingGroup>> drawings, bool desiredIsZuiBased, double dimension)
			{
				var drawingsContainZuiBased = DrawingsContainZuiBased(drawings);
				KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>? optimalDrawing = null;

				foreach (var drawing in drawings)
				{
					var size = drawing.Key;
					var dimensionKey = Math.Abs(Math.Min(size.Width, size.Height));
					// A legacy entry has a smaller side that is a multiple of 5 and below the
					// theme's IconSizeMAX setting. An entry such as 40x40 is both ZUI and legacy
					// when below that limit.
					var isLegacyDrawing = (dimensionKey % _LEGACY_BASE < _TOLERANCE) &&
					                      (dimensionKey < ApplicationResources.Instance.ActiveTheme.Settings[EUIIconSizes.IconSizeMAX]);

					// Legacy entries are skipped only when the request is ZUI-based and some entry
					// is ZUI-based, so a set without ZUI sizes still serves ZUI requests.
					var desiredIsZuiInDrawings = desiredIsZuiBased && drawingsContainZuiBased && isLegacyDrawing;
					if (desiredIsZuiInDrawings)
						continue;

					if (optimalDrawing.HasValue)
					{
						var bestDifference = dimension - Math.Max(optimalDrawing.Value.Key.Width, optimalDrawing.Value.Key.Height);
						var currentDifference = dimension - Math.Max(size.Width, size.Height);

						// the drawings can be bigger or smaller than the specified dimension
						// we need to "bias" them into the direction of the dimension
						// in other words: an optimal solution is never smaller than the desired size
						// if we have to switch over - we'd rather have a drawing with 49 than have one with 51
						// this will make sure that we have a few more cropped pixel than necessary in some sizes,
						// however, the "43 issue" will be more apparent
						if ((bestDifference < -double.Epsilon && currentDifference > double.Epsilon) ||
						    (currentDifference < -double.Epsilon && bestDifference > double.Epsilon))
						{
							if (currentDifference > 0)
								optimalDrawing = drawing;
						}
						else if (Math.Abs(currentDifference) < Math.Abs(bestDifference))
							optimalDrawing = drawing;
					}
					else
						optimalDrawing = drawing;
				}

				return optimalDrawing;
			}

			/// <summary>
			/// True when any entry's smaller side is a multiple of 8 or equals 12. The NoType sizes
			/// 10, 20, 25, 35 and 45 give false.
			/// </summary>
			private static bool DrawingsContainZuiBased(Dictionary<Size, Tuple<List<EUIIconLayers>, DrawingGroup>> drawings)
			{
				var drawingsContainZuiBased = drawings.Any(pair =>
				{
					var drawingDimensions = Math.Min(pair.Key.Width, pair.Key.Height);
					return (drawingDimensions % _ZUI_BASE < _TOLERANCE) || _ZuiSpecialSizes.Contains(drawingDimensions);
				});

				return drawingsContainZuiBased;
			}

			/// <summary>
			/// Builds an icon of exactly desiredSize from a fresh Background-tagged rectangle plus
			/// the original foreground drawings. The foregrounds are moved so their combined
			/// geometry starts at the origin, scaled uniformly so its wider dimension fills the
			/// request, then placed from their offset in the original background. The layer list is
			/// reused and the result is keyed by desiredSize.
			/// </summary>
			private static KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>? ScaleDrawing(KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>> drawingPair, Size desiredSize)
			{
				var scaledDrawing = new DrawingGroup();
				var newIcon = new DrawingGroup();
				var foregrounds = new DrawingGroup();

				// Arguments are passed by position. The local foregrounds receives black-stroked
				// clones used only for measuring, newIcon receives the original non-background
				// drawings, and the return value is the background's size.
				var boundsSize = ExtractForegrounds(drawingPair.Value, foregrounds, newIcon);

				var newBackground = new GeometryDrawing(null, null,
					new RectangleGeometry(new Rect(0, 0, desiredSize.Width, desiredSize.Height)));
				UIIcon.SetBrushLayer(newBackground, EUIIconLayers.Background);

				scaledDrawing.Children.Add(newBackground);

				// A union with the empty geometry turns each clone's geometry into a path. The
				// group's Bounds is the area all foregrounds cover, without strokes.
				var masterGeometry = new GeometryGroup();
				foreach (var foreDrawing in foregrounds.Children)
				{
					if (foreDrawing is GeometryDrawing foreGeometryDrawing)
					{
						var pathGeometry = Geometry.Combine(Geometry.Empty, foreGeometryDrawing.Geometry, GeometryCombineMode.Union, null);
						masterGeometry.Children.Add(pathGeometry);
					}
				}

				// Example: foreground bounds 8 wide and 6 high with a 16x16 request. Width is
				// larger, so ratio is 2 and the laid-out size is 16x12.
				double ratio;
				if (masterGeometry.Bounds.Size.Width > masterGeometry.Bounds.Size.Height)
					ratio = desiredSize.Width / masterGeometry.Bounds.Size.Width;
				else
					ratio = desiredSize.Height / masterGeometry.Bounds.Size.Height;

				var newLayoutRatio = new Size(masterGeometry.Bounds.Width * ratio, masterGeometry.Bounds.Height * ratio);
				var virtualSpace = VirtualSpaceCalculator.CalculateVirtualSpace(desiredSize, newLayoutRatio, EUIVirtualSpace.ViewPort);

				// The foreground's offset in the source background is mapped proportionally into
				// the request: a left edge at 1 in a background 10 wide becomes 1.6 in a request
				// 16 wide. EnsurePointIsInVirtualSpace then adjusts the point against the computed
				// virtual space.
				var ratioVirtualSpaceX = desiredSize.Width * (masterGeometry.Bounds.Left / boundsSize.Width);
				var ratioVirtualSpaceY = desiredSize.Height * (masterGeometry.Bounds.Top / boundsSize.Height);

				var ratioPoint = virtualSpace.EnsurePointIsInVirtualSpace(new Point(ratioVirtualSpaceX, ratioVirtualSpaceY));

				// Order matters here. The first translation moves the foreground's top-left corner
				// to the origin, so scaling about 0,0 leaves it in place, and the last translation
				// puts it at ratioPoint.
				var scaleTransform = new TransformGroup();
				scaleTransform.Children.Add(new TranslateTransform(-masterGeometry.Bounds.Left, -masterGeometry.Bounds.Top));
				scaleTransform.Children.Add(new ScaleTransform(ratio, ratio, 0d, 0d));
				scaleTransform.Children.Add(new TranslateTransform(ratioPoint.X, ratioPoint.Y));
				newIcon.Transform = scaleTransform;

				scaledDrawing.Children.Add(newIcon);

				return new KeyValuePair<Size, Tuple<List<EUIIconLayers>, DrawingGroup>>(desiredSize,
					new Tuple<List<EUIIconLayers>, DrawingGroup>(drawingPair.Value.Item1, scaledDrawing));
			}

			/// <summary>
			/// Splits an entry's top-level GeometryDrawings by brush layer and ignores nested
			/// groups. Each non-background drawing goes to boundsGroup as a clone with a black
			/// 1-unit pen and to foregrounds as the original. The returned size is the Bounds of
			/// the last Background-tagged drawing after it gets that pen, or Size.Empty when there
			/// is none.
			/// </summary>
			private static Size ExtractForegrounds(Tuple<List<EUIIconLayers>, DrawingGroup> layerDrawingTuple,
				DrawingGroup boundsGroup, DrawingGroup foregrounds)
			{
				var layerSize = Size.Empty;
				var iconDrawing = layerDrawingTuple.Item2;
				foreach (var drawing in iconDrawing.Children)
				{
					if (drawing is GeometryDrawing foreGeometryDrawing)
					{
						if (UIIcon.GetBrushLayer(foreGeometryDrawing) != EUIIconLayers.Background)
						{
							var cloneGeom = foreGeometryDrawing.Clone();
							if (cloneGeom.Pen == null)
								cloneGeom.Pen = new System.Windows.Media.Pen(Brushes.Black, 1);
							else
								cloneGeom.Pen.Brush = Brushes.Black;

							boundsGroup.Children.Add(cloneGeom);
							foregrounds.Children.Add(foreGeometryDrawing);
						}
						else
						{
							var newBackground = foreGeometryDrawing.Clone();
							if (newBackground.Pen == null)
								newBackground.Pen = new System.Windows.Media.Pen(Brushes.Black, 1);
							else
								newBackground.Pen.Brush = Brushes.Black;
							layerSize = newBackground.Bounds.Size;
						}
					}
				}

				return layerSize;
			}
		}
	}
}
