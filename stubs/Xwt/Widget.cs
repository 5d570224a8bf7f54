// Stand-in for Xwt over GTK# 2: the widget base class and the small types that widgets share.
using System;
using Xwt.Drawing;

namespace Xwt
{
	public enum WidgetPlacement { Fill, Start, Center, End }

	public enum Alignment { Start, Center, End }

	public enum WrapMode { None, Word }

	public enum ScrollPolicy { Always, Automatic, Never }

	public enum GridLines { None, Horizontal, Vertical, Both }

	public enum SelectionMode { None, Single, Multiple }

	public enum NotebookTabOrientation { Top, Left, Right, Bottom }

	public class CursorType
	{
		public static readonly CursorType Arrow = new CursorType(global::Gdk.CursorType.LeftPtr);
		public static readonly CursorType Wait = new CursorType(global::Gdk.CursorType.Watch);

		internal readonly global::Gdk.CursorType Gdk;

		CursorType(global::Gdk.CursorType type)
		{
			Gdk = type;
		}
	}

	public struct WidgetSpacing
	{
		public double Left, Top, Right, Bottom;

		public WidgetSpacing(double left, double top, double right, double bottom)
		{
			Left = left;
			Top = top;
			Right = right;
			Bottom = bottom;
		}

		public static implicit operator WidgetSpacing(double all)
		{
			return new WidgetSpacing(all, all, all, all);
		}
	}

	/// <summary>
	/// Every widget is its GTK widget inside an alignment, which gives the margins and the
	/// placement, inside an event box, which gives the background and the mouse events.
	/// </summary>
	public class Widget
	{
		internal readonly Gtk.EventBox Outer = new Gtk.EventBox();
		readonly Gtk.Alignment alignment = new Gtk.Alignment(0, 0, 1, 1);
		Gtk.Widget native;
		WidgetSpacing margin;
		WidgetPlacement horizontalPlacement, verticalPlacement;
		Color backgroundColor = Colors.Transparent;
		double minWidth = -1, minHeight = -1;

		EventHandler mouseEntered, mouseExited;
		public event EventHandler ButtonPressed;
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;

		internal Widget(Gtk.Widget native)
		{
			Outer.VisibleWindow = false;
			Outer.AddEvents((int)(Gdk.EventMask.EnterNotifyMask | Gdk.EventMask.LeaveNotifyMask | Gdk.EventMask.ButtonPressMask));
			Outer.Add(alignment);
			// MinWidth and MinHeight are a minimum: a widget whose content is larger keeps its size.
			alignment.SizeRequested += (o, args) => {
				var requisition = args.Requisition;
				requisition.Width = Math.Max(requisition.Width, (int)(minWidth + margin.Left + margin.Right));
				requisition.Height = Math.Max(requisition.Height, (int)(minHeight + margin.Top + margin.Bottom));
				args.Requisition = requisition;
			};
			Native = native;
			Outer.ShowAll();
			// Crossings into and out of a child's own window are not the pointer entering or
			// leaving this widget.
			Outer.EnterNotifyEvent += (o, args) => {
				if (args.Event.Detail != Gdk.NotifyType.Inferior && mouseEntered != null) mouseEntered(this, EventArgs.Empty);
			};
			Outer.LeaveNotifyEvent += (o, args) => {
				if (args.Event.Detail != Gdk.NotifyType.Inferior && mouseExited != null) mouseExited(this, EventArgs.Empty);
			};
			Outer.ButtonPressEvent += (o, args) => {
				if (ButtonPressed != null) ButtonPressed(this, EventArgs.Empty);
			};
		}

		/// <summary>
		/// The GTK widget that does the work; it may be replaced, as a multi-line entry does.
		/// </summary>
		internal Gtk.Widget Native
		{
			get { return native; }
			set
			{
				if (native != null) alignment.Remove(native);
				native = value;
				alignment.Add(native);
				native.Show();
				native.FocusInEvent += (o, args) => { if (GotFocus != null) GotFocus(this, EventArgs.Empty); };
				native.FocusOutEvent += (o, args) => { if (LostFocus != null) LostFocus(this, EventArgs.Empty); };
			}
		}

		public bool Visible
		{
			get { return Outer.Visible; }
			set { Outer.Visible = value; }
		}

		public void Show()
		{
			Visible = true;
		}

		public bool Sensitive
		{
			get { return Outer.Sensitive; }
			set { Outer.Sensitive = value; }
		}

		public string TooltipText
		{
			get { return native.TooltipText; }
			set { native.TooltipText = value; }
		}

		/// <summary>
		/// The pointer crossings are only seen by a window that holds the children's windows, so
		/// the event box gets a visible window from the first handler on.
		/// </summary>
		public event EventHandler MouseEntered
		{
			add { mouseEntered += value; updateWindow(); }
			remove { mouseEntered -= value; }
		}

		public event EventHandler MouseExited
		{
			add { mouseExited += value; updateWindow(); }
			remove { mouseExited -= value; }
		}

		public Color BackgroundColor
		{
			get { return backgroundColor; }
			set { backgroundColor = value; updateWindow(); }
		}

		/// <summary>
		/// Without a colour or a mouse handler the event box has no window, so its parent shows
		/// through; a visible window without a colour paints the default background.
		/// </summary>
		void updateWindow()
		{
			bool coloured = backgroundColor.Alpha > 0;
			Outer.VisibleWindow = coloured || mouseEntered != null || mouseExited != null;
			if (coloured) Outer.ModifyBg(Gtk.StateType.Normal, backgroundColor.ToGdk());
			else Outer.ModifyBg(Gtk.StateType.Normal);
		}

		public CursorType Cursor
		{
			set
			{
				var window = CursorWindow;
				if (window != null) window.Cursor = new Gdk.Cursor(value.Gdk);
			}
		}

		internal virtual Gdk.Window CursorWindow
		{
			get { return native.GdkWindow; }
		}

		public void SetFocus()
		{
			FocusWidget.GrabFocus();
		}

		internal virtual Gtk.Widget FocusWidget
		{
			get { return native; }
		}

		public Size Size
		{
			get { return new Size(Outer.Allocation.Width, Outer.Allocation.Height); }
		}

		public double MinWidth
		{
			get { return minWidth; }
			set { minWidth = value; applySize(); }
		}

		public double MinHeight
		{
			get { return minHeight; }
			set { minHeight = value; applySize(); }
		}

		public double HeightRequest
		{
			get { return MinHeight; }
			set { MinHeight = value; }
		}

		void applySize()
		{
			alignment.QueueResize();
		}

		public double Margin
		{
			get { return margin.Left; }
			set { margin = value; applyMargin(); }
		}

		public double MarginLeft
		{
			get { return margin.Left; }
			set { margin.Left = value; applyMargin(); }
		}

		public double MarginTop
		{
			get { return margin.Top; }
			set { margin.Top = value; applyMargin(); }
		}

		public double MarginRight
		{
			get { return margin.Right; }
			set { margin.Right = value; applyMargin(); }
		}

		public double MarginBottom
		{
			get { return margin.Bottom; }
			set { margin.Bottom = value; applyMargin(); }
		}

		void applyMargin()
		{
			alignment.SetPadding((uint)margin.Top, (uint)margin.Bottom, (uint)margin.Left, (uint)margin.Right);
		}

		public WidgetPlacement HorizontalPlacement
		{
			get { return horizontalPlacement; }
			set
			{
				horizontalPlacement = value;
				alignment.Xalign = align(value);
				alignment.Xscale = value == WidgetPlacement.Fill ? 1 : 0;
			}
		}

		public WidgetPlacement VerticalPlacement
		{
			get { return verticalPlacement; }
			set
			{
				verticalPlacement = value;
				alignment.Yalign = align(value);
				alignment.Yscale = value == WidgetPlacement.Fill ? 1 : 0;
			}
		}

		static float align(WidgetPlacement placement)
		{
			switch (placement)
			{
				case WidgetPlacement.Center: return 0.5f;
				case WidgetPlacement.End: return 1;
				default: return 0;
			}
		}
	}
}
