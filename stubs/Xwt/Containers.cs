// Stand-in for Xwt over GTK# 2: boxes, table, frame, scroll view and notebook.
using System;

namespace Xwt
{
	public class Box : Widget
	{
		readonly Gtk.Box box;

		internal Box(Gtk.Box box) : base(box)
		{
			this.box = box;
			Spacing = 6;
		}

		public double Spacing
		{
			get { return box.Spacing; }
			set { box.Spacing = (int)value; }
		}

		public void PackStart(Widget widget, bool expand = false)
		{
			box.PackStart(widget.Outer, expand, true, 0);
		}

		public void PackEnd(Widget widget, bool expand = false)
		{
			box.PackEnd(widget.Outer, expand, true, 0);
		}

		public void Clear()
		{
			foreach (var child in box.Children) box.Remove(child);
		}
	}

	public class HBox : Box
	{
		public HBox() : base(new Gtk.HBox()) { }
	}

	public class VBox : Box
	{
		public VBox() : base(new Gtk.VBox()) { }
	}

	public class Table : Widget
	{
		readonly Gtk.Table table;

		public Table() : this(new Gtk.Table(1, 1, false)) { }

		Table(Gtk.Table table) : base(table)
		{
			this.table = table;
			DefaultRowSpacing = DefaultColumnSpacing = 6;
		}

		public double DefaultRowSpacing
		{
			get { return table.RowSpacing; }
			set { table.RowSpacing = (uint)value; }
		}

		public double DefaultColumnSpacing
		{
			get { return table.ColumnSpacing; }
			set { table.ColumnSpacing = (uint)value; }
		}

		/// <summary>
		/// Places the widget at column left and row top; the table grows as needed.
		/// </summary>
		public void Add(Widget widget, int left, int top, int rowspan = 1, int colspan = 1, bool hexpand = false, bool vexpand = false,
			WidgetPlacement hpos = WidgetPlacement.Fill, WidgetPlacement vpos = WidgetPlacement.Fill,
			double marginLeft = -1, double marginTop = -1, double marginRight = -1, double marginBottom = -1, double margin = -1)
		{
			if (margin != -1) widget.Margin = margin;
			if (marginLeft != -1) widget.MarginLeft = marginLeft;
			if (marginTop != -1) widget.MarginTop = marginTop;
			if (marginRight != -1) widget.MarginRight = marginRight;
			if (marginBottom != -1) widget.MarginBottom = marginBottom;
			table.Attach(widget.Outer, (uint)left, (uint)(left + colspan), (uint)top, (uint)(top + rowspan),
				options(hexpand, hpos), options(vexpand, vpos), 0, 0);
		}

		static Gtk.AttachOptions options(bool expand, WidgetPlacement placement)
		{
			// Only Fill becomes a GTK attach option. Start, Center and End all give none, so GTK
			// centres the widget at its requested size within the cell. Xwt instead puts it at the
			// start or end as asked.
			var options = placement == WidgetPlacement.Fill ? Gtk.AttachOptions.Fill : 0;
			return expand ? options | Gtk.AttachOptions.Expand : options;
		}

		public void Clear()
		{
			foreach (var child in table.Children) table.Remove(child);
		}
	}

	/// <summary>
	/// A frame whose content sits inside an alignment that gives the padding.
	/// </summary>
	public class Frame : Widget
	{
		readonly Gtk.Frame frame;
		readonly Gtk.Alignment inner = new Gtk.Alignment(0, 0, 1, 1);
		WidgetSpacing padding;
		string label;

		public Frame() : this(new Gtk.Frame()) { }

		public Frame(Widget content) : this()
		{
			Content = content;
		}

		Frame(Gtk.Frame frame) : base(frame)
		{
			this.frame = frame;
			frame.Add(inner);
			inner.Show();
		}

		public string Label
		{
			get { return label; }
			set { label = value; frame.Label = value; }
		}

		public Widget Content
		{
			set
			{
				Clear();
				inner.Add(value.Outer);
			}
		}

		public void Clear()
		{
			if (inner.Child != null) inner.Remove(inner.Child);
		}

		public WidgetSpacing Padding
		{
			get { return padding; }
			set { padding = value; inner.SetPadding((uint)value.Top, (uint)value.Bottom, (uint)value.Left, (uint)value.Right); }
		}

		public double PaddingRight
		{
			get { return padding.Right; }
			set { var p = padding; p.Right = value; Padding = p; }
		}
	}

	public class ScrollView : Widget
	{
		readonly Gtk.ScrolledWindow scrolled;

		public ScrollView(Widget content) : this(new Gtk.ScrolledWindow())
		{
			scrolled.AddWithViewport(content.Outer);
			((Gtk.Viewport)scrolled.Child).ShadowType = Gtk.ShadowType.None;
			scrolled.Child.Show();
		}

		ScrollView(Gtk.ScrolledWindow scrolled) : base(scrolled)
		{
			this.scrolled = scrolled;
			scrolled.SetPolicy(Gtk.PolicyType.Automatic, Gtk.PolicyType.Automatic);
		}

		public ScrollPolicy HorizontalScrollPolicy
		{
			set
			{
				Gtk.PolicyType h, v;
				scrolled.GetPolicy(out h, out v);
				scrolled.SetPolicy(value == ScrollPolicy.Never ? Gtk.PolicyType.Never : value == ScrollPolicy.Always ? Gtk.PolicyType.Always : Gtk.PolicyType.Automatic, v);
			}
		}
	}

	public class Notebook : Widget
	{
		readonly Gtk.Notebook notebook;

		public Notebook() : this(new Gtk.Notebook()) { }

		Notebook(Gtk.Notebook notebook) : base(notebook)
		{
			this.notebook = notebook;
		}

		public void Add(Widget widget, string label)
		{
			var tab = new Gtk.Label(label);
			tab.Show();
			notebook.AppendPage(widget.Outer, tab);
		}

		public int CurrentTabIndex
		{
			get { return notebook.CurrentPage; }
			set { notebook.CurrentPage = value; }
		}

		public NotebookTabOrientation TabOrientation
		{
			set { notebook.TabPos = (Gtk.PositionType)Enum.Parse(typeof(Gtk.PositionType), value.ToString()); }
		}
	}
}
