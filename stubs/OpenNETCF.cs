using System;
using System.Drawing;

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
		public uint CreateImageFromStream( OpenNETCF.Runtime.InteropServices.ComTypes.IStream stream, out IImage image ) { throw new NotImplementedException(); }
		public uint CreateBitmapFromImage( IImage image, uint width, uint height, System.Drawing.Imaging.PixelFormat pixelFormat, InterpolationHint hints, out IBitmapImage bitmap ) { throw new NotImplementedException(); }
	}
	public struct ImageInfo { public System.Drawing.Imaging.PixelFormat PixelFormat; public uint Width; public uint Height; }
	public enum InterpolationHint { InterpolationHintDefault }
	public class ImageUtils { public static Bitmap IBitmapImageToBitmap( IBitmapImage b ) { throw new NotImplementedException(); } }
	public class StreamOnFile : OpenNETCF.Runtime.InteropServices.ComTypes.IStream, IDisposable
	{
		public StreamOnFile( string fileName ) { throw new NotImplementedException(); }
		public void Dispose() { }
	}
}
namespace OpenNETCF.Runtime.InteropServices.ComTypes { public interface IStream { } }
namespace OpenNETCF.Windows.Forms { public class RichTextBox : System.Windows.Forms.TextBox { } }
namespace OpenNETCF.Phone { public class Phone { public static void MakeCall( string Number ) { throw new NotImplementedException(); } } }
