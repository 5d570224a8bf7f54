// Stand-in for Xwt over GTK# 2: images and colours (Xwt.Drawing).
using System;

namespace Xwt.Drawing
{
	/// <summary>
	/// An image held as a GDK pixbuf.
	/// </summary>
	public class Image
	{
		internal readonly Gdk.Pixbuf Pixbuf;

		Image(Gdk.Pixbuf pixbuf)
		{
			Pixbuf = pixbuf;
		}

		public static Image FromFile(string file)
		{
			return new Image(new Gdk.Pixbuf(file));
		}

		/// <summary>
		/// Returns a copy whose width and height are multiplied by the factor.
		/// </summary>
		public Image Scale(double factor)
		{
			int width = Math.Max(1, (int)(Pixbuf.Width * factor));
			int height = Math.Max(1, (int)(Pixbuf.Height * factor));
			return new Image(Pixbuf.ScaleSimple(width, height, Gdk.InterpType.Bilinear));
		}
	}

	/// <summary>
	/// A colour whose components run from 0 to 1.
	/// </summary>
	public struct Color
	{
		public readonly double Red, Green, Blue, Alpha;

		public Color(double red, double green, double blue, double alpha = 1)
		{
			Red = red;
			Green = green;
			Blue = blue;
			Alpha = alpha;
		}

		internal Gdk.Color ToGdk()
		{
			return new Gdk.Color((byte)(Red * 255), (byte)(Green * 255), (byte)(Blue * 255));
		}
	}

	public static class Colors
	{
		public static readonly Color Transparent = new Color(1, 1, 1, 0);
		public static readonly Color White = new Color(1, 1, 1);
		public static readonly Color WhiteSmoke = new Color(245 / 255d, 245 / 255d, 245 / 255d);
		public static readonly Color LightGray = new Color(211 / 255d, 211 / 255d, 211 / 255d);
		public static readonly Color LightBlue = new Color(173 / 255d, 216 / 255d, 230 / 255d);
		public static readonly Color Blue = new Color(0, 0, 1);
		public static readonly Color Red = new Color(1, 0, 0);
	}
}
