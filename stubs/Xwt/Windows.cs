// Stand-in for Xwt over GTK# 2: windows, dialogs, message boxes and file choosers.
using System;
using System.Collections.ObjectModel;
using Xwt.Drawing;

namespace Xwt
{
	/// <summary>
	/// Unlike Xwt, where CloseRequestedEventArgs has AllowClose and a handler that clears it keeps
	/// the window open, these args carry nothing, so in this stub a close request cannot be
	/// refused.
	/// </summary>
	public class CloseRequestedEventArgs : EventArgs { }

	public delegate void CloseRequestedHandler(object sender, CloseRequestedEventArgs args);

	public class WindowFrame
	{
		internal readonly Gtk.Window GtkWindow;
		double width = -1, height = -1;

		/// <summary>
		/// Raised by Close() and by the close button of the title bar, before the window hides.
		/// </summary>
		public event CloseRequestedHandler CloseRequested;
		public event EventHandler Shown;

		internal WindowFrame(Gtk.Window window)
		{
			GtkWindow = window;
			window.DeleteEvent += (o, args) => {
				args.RetVal = true;
				Close();
			};
			window.Shown += (o, args) => { if (Shown != null) Shown(this, EventArgs.Empty); };
			// A window that cannot be resized takes the size of its content, at least Width and
			// Height.
			window.SizeRequested += (o, args) => {
				if (window.Resizable) return;
				var requisition = args.Requisition;
				requisition.Width = Math.Max(requisition.Width, (int)width);
				requisition.Height = Math.Max(requisition.Height, (int)height);
				args.Requisition = requisition;
			};
		}

		public string Title
		{
			get { return GtkWindow.Title; }
			set { GtkWindow.Title = value; }
		}

		public Image Icon
		{
			set { if (value != null) GtkWindow.Icon = value.Pixbuf; }
		}

		/// <summary>
		/// In Xwt, Width reads the window's current width and setting it resizes the window; in
		/// this stub the getter gives the last value set (-1 before any) and the setter only
		/// changes the GTK default size, along with the minimum of a window that cannot be resized.
		/// </summary>
		public double Width
		{
			get { return width; }
			set { width = value; applySize(); }
		}

		public double Height
		{
			get { return height; }
			set { height = value; applySize(); }
		}

		public bool Resizable
		{
			get { return GtkWindow.Resizable; }
			set { GtkWindow.Resizable = value; }
		}

		void applySize()
		{
			GtkWindow.SetDefaultSize((int)width, (int)height);
		}

		public double X
		{
			set { int x, y; GtkWindow.GetPosition(out x, out y); GtkWindow.Move((int)value, y); }
		}

		public double Y
		{
			set { int x, y; GtkWindow.GetPosition(out x, out y); GtkWindow.Move(x, (int)value); }
		}

		public bool ShowInTaskbar
		{
			set { GtkWindow.SkipTaskbarHint = !value; }
		}

		public bool Visible
		{
			get { return GtkWindow.Visible; }
		}

		public void Show()
		{
			GtkWindow.Show();
		}

		public void Hide()
		{
			GtkWindow.Hide();
		}

		/// <summary>
		/// Xwt's Close returns whether the window closed; this stub returns nothing and always
		/// hides the window after raising CloseRequested.
		/// </summary>
		public void Close()
		{
			if (CloseRequested != null) CloseRequested(this, new CloseRequestedEventArgs());
			GtkWindow.Hide();
		}
	}

	/// <summary>
	/// A window holding an optional menu bar above its padded content.
	/// </summary>
	public class Window : WindowFrame
	{
		readonly Gtk.VBox layout = new Gtk.VBox();
		readonly Gtk.Alignment padding = new Gtk.Alignment(0, 0, 1, 1);
		WidgetSpacing spacing;

		public Window() : this(new Gtk.Window(Gtk.WindowType.Toplevel))
		{
			GtkWindow.Add(layout);
		}

		internal Window(Gtk.Window window) : base(window)
		{
			layout.PackEnd(padding, true, true, 0);
			layout.ShowAll();
			Padding = 6;
		}

		internal Gtk.VBox Layout
		{
			get { return layout; }
		}

		public Widget Content
		{
			set
			{
				if (padding.Child != null) padding.Remove(padding.Child);
				padding.Add(value.Outer);
			}
		}

		public Menu MainMenu
		{
			set
			{
				var bar = new Gtk.MenuBar();
				value.Attach(bar);
				layout.PackStart(bar, false, false, 0);
				bar.Show();
			}
		}

		public Color BackgroundColor
		{
			set { GtkWindow.ModifyBg(Gtk.StateType.Normal, value.ToGdk()); }
		}

		public WidgetSpacing Padding
		{
			get { return spacing; }
			set { spacing = value; padding.SetPadding((uint)value.Top, (uint)value.Bottom, (uint)value.Left, (uint)value.Right); }
		}

		public double PaddingLeft
		{
			get { return spacing.Left; }
			set { var p = spacing; p.Left = value; Padding = p; }
		}

		public double PaddingTop
		{
			get { return spacing.Top; }
			set { var p = spacing; p.Top = value; Padding = p; }
		}

		public double PaddingRight
		{
			get { return spacing.Right; }
			set { var p = spacing; p.Right = value; Padding = p; }
		}

		public double PaddingBottom
		{
			get { return spacing.Bottom; }
			set { var p = spacing; p.Bottom = value; Padding = p; }
		}
	}

	public class Command
	{
		public static readonly Command Ok = new Command(Gtk.Stock.Ok, Gtk.ResponseType.Ok);
		public static readonly Command Cancel = new Command(Gtk.Stock.Cancel, Gtk.ResponseType.Cancel);

		internal readonly string Stock;
		internal readonly Gtk.ResponseType Response;

		Command(string stock, Gtk.ResponseType response)
		{
			Stock = stock;
			Response = response;
		}

		internal static Command FromResponse(int response)
		{
			return response == (int)Gtk.ResponseType.Ok ? Ok : response == (int)Gtk.ResponseType.Cancel ? Cancel : null;
		}
	}

	public class DialogButtonCollection
	{
		readonly Gtk.Dialog dialog;

		internal DialogButtonCollection(Gtk.Dialog dialog)
		{
			this.dialog = dialog;
		}

		public void Add(params Command[] commands)
		{
			foreach (var command in commands) dialog.AddButton(command.Stock, command.Response);
		}
	}

	/// <summary>
	/// A GTK dialog: Run shows it modal and returns once it closes, with the command of the
	/// button that closed it, or null.
	/// </summary>
	public class Dialog : Window
	{
		readonly Gtk.Dialog dialog;

		public readonly DialogButtonCollection Buttons;

		public Dialog() : this(new Gtk.Dialog()) { }

		Dialog(Gtk.Dialog dialog) : base(dialog)
		{
			this.dialog = dialog;
			dialog.HasSeparator = false;
			dialog.VBox.PackStart(Layout, true, true, 0);
			Buttons = new DialogButtonCollection(dialog);
		}

		public Command Run(WindowFrame parent = null)
		{
			dialog.TransientFor = parent == null ? null : parent.GtkWindow;
			dialog.Modal = true;
			var response = dialog.Run();
			dialog.Hide();
			return Command.FromResponse(response);
		}
	}

	public class ConfirmationMessage
	{
		internal readonly string Text;
		internal readonly Command AcceptButton;

		public ConfirmationMessage(string text, Command button)
		{
			Text = text;
			AcceptButton = button;
		}
	}

	public static class MessageDialog
	{
		public static void ShowMessage(WindowFrame parent, string text)
		{
			run(parent, Gtk.MessageType.Info, text, Command.Ok);
		}

		public static void ShowWarning(WindowFrame parent, string text)
		{
			run(parent, Gtk.MessageType.Warning, text, Command.Ok);
		}

		public static void ShowError(WindowFrame parent, string text)
		{
			run(parent, Gtk.MessageType.Error, text, Command.Ok);
		}

		public static bool Confirm(WindowFrame parent, ConfirmationMessage message)
		{
			return run(parent, Gtk.MessageType.Question, message.Text, Command.Cancel, message.AcceptButton) == message.AcceptButton.Response;
		}

		static Gtk.ResponseType run(WindowFrame parent, Gtk.MessageType type, string text, params Command[] buttons)
		{
			var dialog = new Gtk.MessageDialog(parent == null ? null : parent.GtkWindow, Gtk.DialogFlags.Modal, type, Gtk.ButtonsType.None, false, "{0}", text);
			foreach (var command in buttons) dialog.AddButton(command.Stock, command.Response);
			var response = (Gtk.ResponseType)dialog.Run();
			dialog.Destroy();
			return response;
		}
	}

	public class FileDialogFilter
	{
		internal readonly Gtk.FileFilter Filter = new Gtk.FileFilter();

		public FileDialogFilter(string name, params string[] patterns)
		{
			Filter.Name = name;
			foreach (var pattern in patterns) Filter.AddPattern(pattern);
		}
	}

	/// <summary>
	/// Filters handed to the GTK file chooser as they are added.
	/// </summary>
	public class FileDialogFilterCollection : Collection<FileDialogFilter>
	{
		readonly Gtk.FileChooser chooser;

		internal FileDialogFilterCollection(Gtk.FileChooser chooser)
		{
			this.chooser = chooser;
		}

		protected override void InsertItem(int index, FileDialogFilter item)
		{
			base.InsertItem(index, item);
			chooser.AddFilter(item.Filter);
		}
	}

	public class FileDialog
	{
		readonly Gtk.FileChooserDialog chooser;

		public readonly FileDialogFilterCollection Filters;
		public string FileName;

		internal FileDialog(string title, Gtk.FileChooserAction action, string acceptStock)
		{
			chooser = new Gtk.FileChooserDialog(title, null, action, Gtk.Stock.Cancel, Gtk.ResponseType.Cancel, acceptStock, Gtk.ResponseType.Accept);
			Filters = new FileDialogFilterCollection(chooser);
		}

		public bool Multiselect
		{
			set { chooser.SelectMultiple = value; }
		}

		/// <summary>
		/// Shows the chooser and returns true when a file was chosen, FileName then holding it.
		/// </summary>
		public bool Run(WindowFrame parent = null)
		{
			chooser.TransientFor = parent == null ? null : parent.GtkWindow;
			bool accepted = chooser.Run() == (int)Gtk.ResponseType.Accept && chooser.Filename != null;
			if (accepted) FileName = chooser.Filename;
			chooser.Destroy();
			return accepted;
		}
	}

	public class OpenFileDialog : FileDialog
	{
		public OpenFileDialog(string title) : base(title, Gtk.FileChooserAction.Open, Gtk.Stock.Open) { }
	}

	public class SaveFileDialog : FileDialog
	{
		public SaveFileDialog(string title) : base(title, Gtk.FileChooserAction.Save, Gtk.Stock.Save) { }
	}

	/// <summary>
	/// A button that opens a file chooser and shows the chosen file.
	/// </summary>
	public class FileSelector : Widget
	{
		readonly Gtk.FileChooserButton button;

		public readonly FileDialogFilterCollection Filters;

		public FileSelector() : this(new Gtk.FileChooserButton("", Gtk.FileChooserAction.Open)) { }

		FileSelector(Gtk.FileChooserButton button) : base(button)
		{
			this.button = button;
			Filters = new FileDialogFilterCollection(button);
		}

		public string FileName
		{
			get { return button.Filename; }
			set
			{
				if (string.IsNullOrEmpty(value)) button.UnselectAll();
				else button.SetFilename(value);
			}
		}
	}
}
