// Replacement for the OpenNETCF members RenriLix calls (OpenNETCF targets Windows CE only).
// The imaging interfaces do their work through System.Drawing; the phone is a stand-in.

using System;
using System.Drawing;
using System.IO;

namespace OpenNETCF.Drawing.Imaging
{
	public interface IBitmapImage { }
	public interface IImage { uint GetImageInfo( out ImageInfo info ); }
	public interface ImagingFactory
	{
		uint CreateImageFromStream( OpenNETCF.Runtime.InteropServices.ComTypes.IStream stream, out IImage image );
		uint CreateBitmapFromImage( IImage image, uint width, uint height, System.Drawing.Imaging.PixelFormat pixelFormat, InterpolationHint hints, out IBitmapImage bitmap );
	}

	public class ImagingFactoryClass : ImagingFactory
	{
		/// <summary>
		/// Reads the whole image from a StreamOnFile. Throws when the data is not an image.
		/// </summary>
		public uint CreateImageFromStream( OpenNETCF.Runtime.InteropServices.ComTypes.IStream stream, out IImage image )
		{
			MemoryStream data = new MemoryStream();
			((StreamOnFile)stream).Stream.CopyTo( data );
			data.Position = 0;
			// The memory stream stays with the image, as GDI+ needs it for the image's lifetime.
			image = new DrawingImage( Image.FromStream( data ) );
			return 0;
		}

		/// <summary>
		/// Scales the image to width x height. The result is always 32 bpp ARGB: GDI+ cannot draw
		/// into indexed formats, so pixelFormat is not used.
		/// </summary>
		public uint CreateBitmapFromImage( IImage image, uint width, uint height, System.Drawing.Imaging.PixelFormat pixelFormat, InterpolationHint hints, out IBitmapImage bitmap )
		{
			Bitmap result = new Bitmap( (int)width, (int)height );
			using( Graphics g = Graphics.FromImage( result ) )
			{
				g.DrawImage( ((DrawingImage)image).Image, 0, 0, (int)width, (int)height );
			}
			bitmap = new DrawingBitmapImage( result );
			return 0;
		}
	}

	internal class DrawingImage : IImage
	{
		private Image mImage;

		internal DrawingImage( Image Image )
		{
			mImage = Image;
		}

		internal Image Image { get { return mImage; } }

		public uint GetImageInfo( out ImageInfo info )
		{
			info = new ImageInfo();
			info.Width = (uint)mImage.Width;
			info.Height = (uint)mImage.Height;
			info.PixelFormat = mImage.PixelFormat;
			return 0;
		}
	}

	internal class DrawingBitmapImage : IBitmapImage
	{
		private Bitmap mBitmap;

		internal DrawingBitmapImage( Bitmap Bitmap )
		{
			mBitmap = Bitmap;
		}

		internal Bitmap Bitmap { get { return mBitmap; } }
	}

	public struct ImageInfo { public System.Drawing.Imaging.PixelFormat PixelFormat; public uint Width; public uint Height; }
	public enum InterpolationHint { InterpolationHintDefault }

	public class ImageUtils
	{
		public static Bitmap IBitmapImageToBitmap( IBitmapImage b )
		{
			return ((DrawingBitmapImage)b).Bitmap;
		}
	}

	/// <summary>
	/// A file opened for reading, handed to the imaging factory.
	/// </summary>
	public class StreamOnFile : OpenNETCF.Runtime.InteropServices.ComTypes.IStream, IDisposable
	{
		private FileStream mStream;

		public StreamOnFile( string fileName )
		{
			mStream = new FileStream( fileName, FileMode.Open, FileAccess.Read, FileShare.Read );
		}

		internal Stream Stream { get { return mStream; } }

		public void Dispose()
		{
			mStream.Dispose();
		}
	}
}

namespace OpenNETCF.Runtime.InteropServices.ComTypes { public interface IStream { } }

namespace OpenNETCF.Phone
{
	/// <summary>
	/// Stand-in for the phone: a phone is a device, so dialling only reports the number it was
	/// asked to call.
	/// </summary>
	public class Phone
	{
		public static void MakeCall( string Number )
		{
			Console.WriteLine( "Phone: dialling {0}", Number );
		}
	}
}
