// Stand-in for Xwt over GTK# 2: the application loop, the screen and the clipboard.
using System;
using System.Threading;

namespace Xwt
{
	public static class Application
	{
		/// <summary>
		/// Starts GTK and makes the calling thread's synchronization context post to the GTK loop,
		/// so that a BackgroundWorker reports its progress on that thread.
		/// </summary>
		public static void Initialize()
		{
			Gtk.Application.Init();
			SynchronizationContext.SetSynchronizationContext(new GtkSynchronizationContext());
		}

		public static void Run()
		{
			Gtk.Application.Run();
		}

		public static void Exit()
		{
			Gtk.Application.Quit();
		}
	}

	class GtkSynchronizationContext : SynchronizationContext
	{
		public override void Post(SendOrPostCallback d, object state)
		{
			Gtk.Application.Invoke(delegate { d(state); });
		}
	}

	public struct Size
	{
		public readonly double Width, Height;

		public Size(double width, double height)
		{
			Width = width;
			Height = height;
		}
	}

	public struct Rectangle
	{
		public readonly Size Size;

		public Rectangle(double width, double height)
		{
			Size = new Size(width, height);
		}
	}

	public class Screen
	{
		public Rectangle Bounds
		{
			get { return new Rectangle(Gdk.Screen.Default.Width, Gdk.Screen.Default.Height); }
		}
	}

	public static class Desktop
	{
		public static Screen PrimaryScreen
		{
			get { return new Screen(); }
		}
	}

	public static class Clipboard
	{
		/// <summary>
		/// Puts the data, as text, on the system clipboard.
		/// </summary>
		public static void SetData<T>(T data)
		{
			Gtk.Clipboard.Get(Gdk.Atom.Intern("CLIPBOARD", false)).Text = Convert.ToString(data);
		}
	}
}
