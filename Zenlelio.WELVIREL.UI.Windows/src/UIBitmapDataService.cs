/*
 * Loads an image file or stream as a TIFF and exposes it as UIBitmapData. The nested
 * UIBitmapDataInt decodes the first frame, converts it to 32-bit BGRA, and passes the raw pixel
 * bytes with their size and stride to Initialize. The Bitmap property rebuilds a WPF bitmap from
 * those pixels on first access. Saving writes that bitmap back out as LZW-compressed TIFF.
 */
using System;
using System.Windows.Media.Imaging;
using System.IO;
using System.Linq;

namespace Zenlelio.WELVIREL.UI.Windows
{
  [Obsolete("This class is no longer supported. (Functionality will be removed with version 15.0)")]
  [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
  public class UIBitmapDataService : IUIBitmapDataService
  {
    public UIBitmapData Load(String fileName) => UIBitmapDataInt.Load(fileName);

    public UIBitmapData Load(Stream stream) => UIBitmapDataInt.Load(stream);

    class UIBitmapDataInt : UIBitmapData
    {
      /// <summary>
      /// Only the first TIFF frame is read; the stream is disposed when the constructor finishes,
      /// and the pixels are copied out before then.
      /// </summary>
      UIBitmapDataInt(Byte[] bitmapAsByteArray)
      {
        using(MemoryStream imageStream = new MemoryStream(bitmapAsByteArray))
        {
          var tiff = new TiffBitmapDecoder(imageStream, BitmapCreateOptions.PreservePixelFormat | BitmapCreateOptions.IgnoreColorProfile, BitmapCacheOption.None);
          // Converting to Bgra32 fixes the layout at 4 bytes per pixel, which
          // BitmapSourceFromArray relies on later.
          BitmapSource frame = new FormatConvertedBitmap(tiff.Frames[0], System.Windows.Media.PixelFormats.Bgra32, null, 0);
          Byte[] bitmap = BitmapSourceToArray(frame, out Int32 bitesPerPixel, out Int32 stride);
          Initialize(bitmap, (UInt32) bitesPerPixel, (UInt32) stride, (UInt32) frame.PixelWidth, (UInt32) frame.PixelHeight);
        }
      }

      public override bool Save(string fileName)
      {
        try
        {
          String directoryPath = Path.GetDirectoryName(fileName);
          // The missing folder is created first; a bare file name has no directory part and skips
          // this step.
          if(!String.IsNullOrWhiteSpace(directoryPath) && !Directory.Exists(directoryPath)) Directory.CreateDirectory(directoryPath);
          using(FileStream destinationStream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
          {
            // Writes TIFF whatever format the overload accepts; Flush(true) also pushes the data
            // through to disk.
            Boolean result = Save(destinationStream, EBitmapFormat.Tiff);
            destinationStream.Flush(true);
            return result;
          }
        } catch(Exception)
        {
          // Any I/O or encoding failure is turned into false instead of being thrown.
          return false;
        }
      }

      public override bool Save(Stream stream, EBitmapFormat format)
      {
        if(stream != null && stream.CanWrite)
        {
          TiffBitmapEncoder encoder = new TiffBitmapEncoder()
          {
            Compression = TiffCompressOption.Lzw
          };
          // Encodes the cached WPF bitmap, building it from Pixels on first use.
          encoder.Frames.Add(BitmapFrame.Create((BitmapSource) Bitmap));
          encoder.Save(stream);
          return true;
        }
        return false;
      }

      /// <summary>
      /// Hides the base class's static Load; any failure to open the file yields null.
      /// </summary>
      public static new UIBitmapData Load(String fileName)
      {
        try
        {
          using(FileStream reader = new FileStream(fileName, FileMode.Open, FileAccess.Read))
          {
            return Load(reader);
          }
        } catch(Exception)
        {
          return null;
        }
      }

      public static new UIBitmapData Load(Stream stream)
      {
        // An unreadable or empty stream gives null; Length requires a stream that can report its
        // size.
        if(!stream.CanRead || stream.Length <= 0) return null;
        Byte[] rawData = new Byte[stream.Length];
        stream.Read(rawData, 0, (Int32) stream.Length);
        return new UIBitmapDataInt(rawData);
      }

      static Byte[] BitmapSourceToArray(BitmapSource bitmap, out Int32 bitesPerPixel, out Int32 stride)
      {
        // The stride has no padding: a 10-pixel-wide Bgra32 frame has 32/8 = 4 bytes per pixel, so
        // the stride is 40, and a height of 5 gives a 200-byte buffer.
        bitesPerPixel = bitmap.Format.BitsPerPixel / 8;
        stride = bitmap.PixelWidth * bitesPerPixel;
        Byte[] data = new Byte[bitmap.PixelHeight * stride];
        bitmap.CopyPixels(data, stride, 0);
        return data;
      }

      static BitmapSource BitmapSourceFromArray(Byte[] pixels, Int32 width, Int32 height)
      {
        // The pixels are treated as tightly packed Bgra32 at 96 DPI, so the stride is width * 4.
        WriteableBitmap bitmap = new WriteableBitmap(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);
        bitmap.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), pixels, width * (bitmap.Format.BitsPerPixel / 8), 0);
        return bitmap;
      }

      BitmapSource _Bitmap;

      /// <summary>
      /// Built once and cached; later reads return the same instance.
      /// </summary>
      public override Object Bitmap => _Bitmap ?? (_Bitmap = BitmapSourceFromArray(Pixels.ToArray(), (Int32) Width, (Int32) Height));
    }
  }
}
