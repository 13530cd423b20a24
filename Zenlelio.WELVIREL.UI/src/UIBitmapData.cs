/*
 * Holds a pixel buffer with its own stride and bytes-per-pixel layout, and offers per-pixel
 * access, comparison, cropping, diffing and Base64 round-tripping. Every pixel read or write goes
 * through the bounds-checked indexer, which turns (x, y) into a byte offset with
 * CalculatePixelIndex. Enumeration, equality, CutOut and GetAsDiff all reach pixels that way.
 * Pixels, Stride, BitesPerPixel, Width and Height are set together by Initialize, so a subclass
 * using the protected parameterless constructor must call Initialize before touching any pixel.
 * Bitmaps created inside this class use four bytes per pixel and a stride of width times four.
 * Bitmap and both Save overloads are virtual; here they give null and false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;

namespace Zenlelio.WELVIREL.UI
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class UIBitmapData : IEnumerable<UIColorData>, IEquatable<UIBitmapData>, IBase64Serializable
	{
		/// <summary>
		/// Solid colour that GetAsDiff writes wherever the two compared pixels differ.
		/// </summary>
		protected static readonly UIColorData _DiffColor = new UIColorData(0xff, 0x00, 0xff);
		   
		public byte[] Pixels { get; private set; }
		public uint Stride { get; private set; }
		public uint BitesPerPixel { get; private set; }
		public uint Width { get; private set; }
		public uint Height { get; private set; }

		public UIBitmapData(Base64Container base64)
		{
			((IBase64Serializable)this).Import(base64);
		}

		protected UIBitmapData() { }

		/// <summary>
		/// Allocates a zero-filled buffer with four bytes per pixel and no row padding; a 3 x 2
		/// bitmap gets a stride of 12 and a 24-byte buffer.
		/// </summary>
		private UIBitmapData(uint width, uint height)
		{
			var stride = width * 4;
			Initialize(new byte[height * stride], 4, stride, width, height);
		}

		/// <summary>
		/// Both accessors reject an x or y outside the bitmap, then work on four consecutive bytes
		/// at the pixel's offset: red, green, blue and alpha, in the order the setter writes them.
		/// The getter passes the alpha byte as the first UIColorData argument.
		/// </summary>
		public UIColorData this[uint x, uint y]
		{
			get
			{
				if (x >= Width)
				{
					throw new ArgumentOutOfRangeException(nameof(x));
				}
				if (y >= Height)
				{
					throw new ArgumentOutOfRangeException(nameof(y));
				}

				var i = CalculatePixelIndex(x, y);

				//ARGB -> RGBA
				return new UIColorData(Pixels[i + 3], Pixels[i], Pixels[i + 1], Pixels[i + 2]);
			}
			set
			{
				if (x >= Width)
				{
					throw new ArgumentOutOfRangeException(nameof(x));
				}
				if (y >= Height)
				{
					throw new ArgumentOutOfRangeException(nameof(y));
				}

				var i = CalculatePixelIndex(x, y);

				//ARGB <- RGBA
				Pixels[i] = value.R;
				Pixels[i + 1] = value.G;
				Pixels[i + 2] = value.B;
				Pixels[i + 3] = value.A;
			}
		}

		public virtual object Bitmap { get; }

		#region Enumerator

		/// <summary>
		/// Walks the pixels row by row, left to right, and reads each one through the indexer, so
		/// it sees the buffer as it is at that moment.
		/// </summary>
		private class PixelEnumerator : IEnumerator<UIColorData>
		{
			private readonly UIBitmapData _Data;
			private readonly int _MaxX, _MaxY;
			private int _X, _Y;
			public PixelEnumerator(UIBitmapData data)
			{
				_Data = data;
				_MaxX = (int)data.Width - 1;
				_MaxY = (int)data.Height - 1;
				Reset();
			}

			public void Dispose() { }

			public bool MoveNext()
			{
				// Moves along the row; at the end of a row it wraps to column 0 of the next row.
				// After the last pixel it returns false and sets Current back to Zeros. A 2 x 2
				// bitmap yields (0,0), (1,0), (0,1), (1,1).
				if (_X < _MaxX)
				{
					++_X;
				}
				else if (_Y < _MaxY)
				{
					++_Y;
					_X = 0;
				}
				else
				{
					Current = UIColorData.Zeros;
					return false;
				}

				Current = _Data[(uint)_X, (uint)_Y];

				return true;
			}

			public void Reset()
			{
				// Starting at -1 makes the first MoveNext land on (0, 0).
				_X = -1;
				_Y = 0;
				Current = UIColorData.Zeros;
			}

			public UIColorData Current { get; private set; }
			object IEnumerator.Current => Current;
		}

		#endregion

		/// <summary>
		/// Returns a fresh enumerator, so every foreach starts at the first pixel.
		/// </summary>
		public IEnumerator<UIColorData> GetEnumerator()
		{
			return new PixelEnumerator(this);
		}

		public static bool operator ==(UIBitmapData first, UIBitmapData second)
		{
			return Equals(first, second);
		}

		public static bool operator !=(UIBitmapData first, UIBitmapData second)
		{
			return !Equals(first, second);
		}

		/// <summary>
		/// Two bitmaps are equal when their sizes match and each pixel's first min(BitesPerPixel)
		/// bytes match, so stride padding is ignored. A 4-byte bitmap and a 3-byte bitmap are
		/// compared on the first three bytes of each pixel only.
		/// </summary>
		public bool Equals(UIBitmapData other)
		{
			if (other == null)
			{
				return false;
			}

			var width = Width;
			var height = Height;

			if (width != other.Width)
			{
				return false;
			}
			if (height != other.Height)
			{
				return false;
			}

			for (uint y = 0; y < height; ++y)
			{
				for (uint x = 0; x < width; ++x)
				{
					var pixelIndex = CalculatePixelIndex(x, y);
					var otherIndex = other.CalculatePixelIndex(x, y);

					// Each bitmap's pixels are indexed with its own stride and bytes per pixel.
					for (int i = 0; i < Math.Min(BitesPerPixel, other.BitesPerPixel); ++i)
					{
						if (Pixels[pixelIndex + i] != other.Pixels[otherIndex + i])
						{
							return false;
						}
					}
				}
			}

			return true;
		}

		public override bool Equals(object obj)
		{
			return obj is UIBitmapData && Equals(obj as UIBitmapData);
		}

		/// <summary>
		/// Hashes the width and height, which equal bitmaps share.
		/// </summary>
		public override int GetHashCode()
		{
			// Multiplication binds tighter than XOR, so a 2 x 3 bitmap hashes to 794 ^ 3 = 793.
			// unchecked lets large widths wrap.
			return unchecked((int)(Width * 397 ^ Height));
		}

		/// <summary>
		/// Returns null when the rectangle is empty or starts past the right or bottom edge.
		/// Otherwise the result has the rectangle's full size; source pixels inside the rectangle
		/// are copied and any part past the source stays zero bytes. For example, with a 10 x 10
		/// source, left 8 and width 4, result columns 0 and 1 come from source x 8 and 9, and
		/// columns 2 and 3 stay zero.
		/// </summary>
		public UIBitmapData CutOut(UIRectData bounds)
		{
			var left = (uint)bounds.Left;
			var top = (uint)bounds.Top;
			var width = (uint)bounds.Width;
			var height = (uint)bounds.Height;
			if (width <= 0 || height <= 0 || left >= Width || top >= Height)
			{
				return null;
			}

			var data = new UIBitmapData(width, height);

			// Scans the whole source and skips rows and columns outside the rectangle, so copying
			// stops at the source edges.
			for (uint y = 0; y < Height; ++y)
			{
				if (y < top || y >= top + height)
				{
					continue;
				}

				for (uint x = 0; x < Width; ++x)
				{
					if (x < left || x >= left + width)
					{
						continue;
					}

					data[x - left, y - top] = this[x, y];
				}
			}

			return data;
		}

		/// <summary>
		/// Compares only the overlapping area, so 5 x 4 and 3 x 6 inputs give a 3 x 4 result.
		/// Matching pixels keep their red, green and blue with alpha 18; differing pixels become
		/// _DiffColor.
		/// </summary>
		public static UIBitmapData GetAsDiff(UIBitmapData first, UIBitmapData second)
		{
			if (first == null)
			{
				throw new ArgumentNullException(nameof(first));
			}
			if (second == null)
			{
				throw new ArgumentNullException(nameof(second));
			}

			var width = Math.Min(first.Width, second.Width);
			var height = Math.Min(first.Height, second.Height);
			var diff = new UIBitmapData(width, height);

			for (uint y = 0; y < height; y++)
			{
				for (uint x = 0; x < width; x++)
				{
					var a = first[x, y];
					var b = second[x, y];

					if (Equals(a, b))
					{
						diff[x, y] = new UIColorData(18, a.R, a.G, a.B);
					}
					else
					{
						diff[x, y] = _DiffColor;
					}
				}
			}

			return diff;
		}

		public virtual bool Save(string fileName) { return false; }
		public virtual bool Save(Stream stream, EBitmapFormat format) { return false; }

		/// <summary>
		/// Every construction path ends here.
		/// </summary>
		protected void Initialize(byte[] pixels, uint bitesPerPixel, uint stride, uint width, uint height)
		{
			Width = width;
			Height = height;
			BitesPerPixel = bitesPerPixel;
			Stride = stride;
			Pixels = pixels;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Flattens to the pixel bytes followed by BitesPerPixel, Stride, Width and Height, the
		/// order Import reads back.
		/// </summary>
		Base64Container IBase64Serializable.Export()
		{
			return Base64Container.CreateFromValues(Pixels.Cast<object>().Concat(new object[]
			{
				BitesPerPixel, Stride, Width, Height
			}).ToArray());
		}

		/// <summary>
		/// Treats the last four values as layout and everything before them as pixel bytes. For a 2
		/// x 1 four-byte bitmap, 12 values give c = 8 and 8 pixel bytes. Fewer than four values
		/// throws.
		/// </summary>
		void IBase64Serializable.Import(Base64Container base64)
		{
			if (base64 == null)
			{
				throw new ArgumentNullException(nameof(base64));
			}
			if (base64.Values.Count < 4)
			{
				throw new ArgumentOutOfRangeException(nameof(base64));
			}

			var c = base64.Values.Count - 4;
			Initialize(base64.Values.Take(c).Cast<byte>().ToArray(), base64.GetValue<uint>(c, 0), base64.GetValue<uint>(c + 1, 0), base64.GetValue<uint>(c + 2, 0), base64.GetValue<uint>(c + 3, 0));
		}

		/// <summary>
		/// Adds the row offset to the column offset: with stride 40 and 4 bytes per pixel, (2, 3)
		/// maps to 40*3 + 4*2 = 128.
		/// </summary>
		private int CalculatePixelIndex(uint x, uint y)
		{
			return (int)(Stride * y + BitesPerPixel * x);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public enum EBitmapFormat : int
		{
			Bmp = 0,
			Gif = 1,
			Jpeg = 2,
			Png = 3,
			Tiff = 4
		}
	}
}
