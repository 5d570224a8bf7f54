// Stand-in for Xwt over GTK# 2: data stores and the list, list box and tree views that show them.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Xwt
{
	/// <summary>
	/// A column of a store; Index is its position in the store that holds it.
	/// </summary>
	public abstract class DataField
	{
		public int Index { get; internal set; }

		internal abstract Type FieldType { get; }
	}

	public class DataField<T> : DataField
	{
		internal override Type FieldType
		{
			get { return typeof(T); }
		}
	}

	public interface IListDataSource
	{
		int RowCount { get; }
		object GetValue(int row, int column);
		void SetValue(int row, int column, object value);
	}

	/// <summary>
	/// Rows of values held here; a GTK list store with one row per row is made when a view shows
	/// the store, and told of each change so that the view redraws it.
	/// </summary>
	public class ListStore : IListDataSource
	{
		readonly List<object[]> rows = new List<object[]>();
		readonly int columnCount;
		Gtk.ListStore gtkStore;

		public ListStore(params DataField[] fields)
		{
			for (int i = 0; i < fields.Length; i++) fields[i].Index = i;
			columnCount = fields.Length;
		}

		public int RowCount
		{
			get { return rows.Count; }
		}

		public int AddRow()
		{
			rows.Add(new object[columnCount]);
			if (gtkStore != null) gtkStore.Append();
			return rows.Count - 1;
		}

		public void SetValue<T>(int row, DataField<T> column, T value)
		{
			SetValue(row, column.Index, value);
		}

		public object GetValue(int row, int column)
		{
			return rows[row][column];
		}

		public void SetValue(int row, int column, object value)
		{
			rows[row][column] = value;
			Gtk.TreeIter iter;
			if (gtkStore != null && gtkStore.IterNthChild(out iter, row)) gtkStore.EmitRowChanged(new Gtk.TreePath(new[] { row }), iter);
		}

		internal Gtk.ListStore GtkStore
		{
			get
			{
				if (gtkStore == null)
				{
					gtkStore = new Gtk.ListStore(typeof(int));
					foreach (var row in rows) gtkStore.Append();
				}
				return gtkStore;
			}
		}
	}

	public class TreePosition
	{
		internal readonly Gtk.TreeIter Iter;

		internal TreePosition(Gtk.TreeIter iter)
		{
			Iter = iter;
		}
	}

	public interface ITreeDataSource
	{
		object GetValue(TreePosition position, int column);
	}

	/// <summary>
	/// Nodes of values held here, each GTK node carrying the number of its values.
	/// </summary>
	public class TreeStore : ITreeDataSource
	{
		internal readonly Gtk.TreeStore GtkStore = new Gtk.TreeStore(typeof(int));
		readonly List<object[]> nodes = new List<object[]>();
		readonly int columnCount;

		public TreeStore(params DataField[] fields)
		{
			for (int i = 0; i < fields.Length; i++) fields[i].Index = i;
			columnCount = fields.Length;
		}

		public TreeNavigator AddNode()
		{
			return new TreeNavigator(this, NewNode(GtkStore.AppendNode()));
		}

		internal Gtk.TreeIter NewNode(Gtk.TreeIter iter)
		{
			GtkStore.SetValue(iter, 0, nodes.Count);
			nodes.Add(new object[columnCount]);
			return iter;
		}

		public object GetValue(TreePosition position, int column)
		{
			return nodes[(int)GtkStore.GetValue(position.Iter, 0)][column];
		}

		internal void SetValue(Gtk.TreeIter iter, int column, object value)
		{
			nodes[(int)GtkStore.GetValue(iter, 0)][column] = value;
			GtkStore.EmitRowChanged(GtkStore.GetPath(iter), iter);
		}
	}

	/// <summary>
	/// A position in a tree store; adding a node moves the navigator to it.
	/// </summary>
	public class TreeNavigator
	{
		readonly TreeStore store;
		Gtk.TreeIter iter;

		internal TreeNavigator(TreeStore store, Gtk.TreeIter iter)
		{
			this.store = store;
			this.iter = iter;
		}

		public TreeNavigator SetValue<T>(DataField<T> field, T value)
		{
			store.SetValue(iter, field.Index, value);
			return this;
		}

		public TreeNavigator AddChild()
		{
			iter = store.NewNode(store.GtkStore.AppendNode(iter));
			return this;
		}

		public TreeNavigator InsertAfter()
		{
			iter = store.NewNode(store.GtkStore.InsertNodeAfter(iter));
			return this;
		}
	}

	/// <summary>
	/// How a view shows one field: text, or a tick box for a bool.
	/// </summary>
	public class CellView
	{
		internal readonly DataField Field;
		internal bool IsCheckBox;

		public string Name;

		internal CellView(DataField field)
		{
			Field = field;
			IsCheckBox = field.FieldType == typeof(bool);
		}
	}

	public class TextCellView : CellView
	{
		public TextCellView(DataField<string> field) : base(field) { }
	}

	/// <summary>
	/// A tick box; when editable, a click writes the toggled value back into the store, then
	/// raises Toggled.
	/// </summary>
	public class CheckBoxCellView : CellView
	{
		public bool Editable;
		public event EventHandler Toggled;

		internal void OnToggled()
		{
			if (Toggled != null) Toggled(this, EventArgs.Empty);
		}

		public CheckBoxCellView(DataField<bool> field) : base(field) { }
	}

	public class ListViewColumn
	{
		public readonly string Title;
		internal readonly Gtk.TreeViewColumn Column;

		internal ListViewColumn(string title, Gtk.TreeViewColumn column)
		{
			Title = title;
			Column = column;
		}
	}

	public class ListViewColumnCollection : Collection<ListViewColumn>
	{
		readonly TableView view;

		internal ListViewColumnCollection(TableView view)
		{
			this.view = view;
		}

		public ListViewColumn Add(string title, DataField field)
		{
			return Add(title, new CellView(field));
		}

		public ListViewColumn Add(string title, CellView cellView)
		{
			var column = new Gtk.TreeViewColumn { Title = title, Resizable = true };
			view.Pack(column, cellView);
			view.Tree.AppendColumn(column);
			var result = new ListViewColumn(title, column);
			Add(result);
			return result;
		}

		protected override void ClearItems()
		{
			foreach (var column in this) view.Tree.RemoveColumn(column.Column);
			base.ClearItems();
		}
	}

	/// <summary>
	/// A GTK tree view in a scrolled window, whose cells read their values from the store.
	/// </summary>
	public abstract class TableView : Widget
	{
		internal readonly Gtk.TreeView Tree;
		readonly Gtk.ScrolledWindow scrolled;

		public readonly ListViewColumnCollection Columns;

		public event EventHandler SelectionChanged;

		internal TableView() : this(new Gtk.ScrolledWindow(), new Gtk.TreeView()) { }

		TableView(Gtk.ScrolledWindow scrolled, Gtk.TreeView tree) : base(scrolled)
		{
			this.scrolled = scrolled;
			Tree = tree;
			scrolled.SetPolicy(Gtk.PolicyType.Automatic, Gtk.PolicyType.Automatic);
			scrolled.ShadowType = Gtk.ShadowType.In;
			scrolled.Add(tree);
			tree.Show();
			Columns = new ListViewColumnCollection(this);
			tree.Selection.Changed += (o, args) => { if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty); };
		}

		internal abstract object GetCellValue(Gtk.TreeIter iter, int column);

		internal abstract void SetCellValue(Gtk.TreeIter iter, int column, object value);

		internal void Pack(Gtk.TreeViewColumn column, CellView cellView)
		{
			var field = cellView.Field;
			if (cellView.IsCheckBox)
			{
				var toggle = new Gtk.CellRendererToggle();
				var checkBox = cellView as CheckBoxCellView;
				toggle.Activatable = checkBox != null && checkBox.Editable;
				toggle.Toggled += (o, args) => {
					Gtk.TreeIter iter;
					if (!Tree.Model.GetIterFromString(out iter, args.Path)) return;
					SetCellValue(iter, field.Index, !Convert.ToBoolean(GetCellValue(iter, field.Index)));
					if (checkBox != null) checkBox.OnToggled();
				};
				column.PackStart(toggle, false);
				column.SetCellDataFunc(toggle, (Gtk.TreeCellDataFunc)((c, cell, model, iter) => ((Gtk.CellRendererToggle)cell).Active = Convert.ToBoolean(GetCellValue(iter, field.Index))));
			}
			else
			{
				var text = new Gtk.CellRendererText();
				column.PackStart(text, true);
				column.SetCellDataFunc(text, (Gtk.TreeCellDataFunc)((c, cell, model, iter) => ((Gtk.CellRendererText)cell).Text = Convert.ToString(GetCellValue(iter, field.Index))));
			}
		}

		public bool HeadersVisible
		{
			set { Tree.HeadersVisible = value; }
		}

		public GridLines GridLinesVisible
		{
			set { Tree.EnableGridLines = (Gtk.TreeViewGridLines)value; }
		}

		public bool BorderVisible
		{
			set { scrolled.ShadowType = value ? Gtk.ShadowType.In : Gtk.ShadowType.None; }
		}

		internal override Gdk.Window CursorWindow
		{
			get { return Tree.BinWindow; }
		}

		internal override Gtk.Widget FocusWidget
		{
			get { return Tree; }
		}
	}

	public class ListViewRowEventArgs : EventArgs
	{
		public readonly int RowIndex;

		public ListViewRowEventArgs(int rowIndex)
		{
			RowIndex = rowIndex;
		}
	}

	public class ListView : TableView
	{
		IListDataSource dataSource;

		/// <summary>
		/// Raised by a double-click or Enter on a row.
		/// </summary>
		public event EventHandler<ListViewRowEventArgs> RowActivated;

		public ListView()
		{
			Tree.RowActivated += (o, args) => { if (RowActivated != null) RowActivated(this, new ListViewRowEventArgs(args.Path.Indices[0])); };
		}

		public IListDataSource DataSource
		{
			get { return dataSource; }
			set
			{
				dataSource = value;
				Tree.Model = value == null ? null : ((ListStore)value).GtkStore;
			}
		}

		internal override object GetCellValue(Gtk.TreeIter iter, int column)
		{
			return dataSource.GetValue(Tree.Model.GetPath(iter).Indices[0], column);
		}

		internal override void SetCellValue(Gtk.TreeIter iter, int column, object value)
		{
			dataSource.SetValue(Tree.Model.GetPath(iter).Indices[0], column, value);
		}

		public SelectionMode SelectionMode
		{
			set { Tree.Selection.Mode = value == SelectionMode.Multiple ? Gtk.SelectionMode.Multiple : value == SelectionMode.Single ? Gtk.SelectionMode.Single : Gtk.SelectionMode.None; }
		}

		/// <summary>
		/// The first selected row, or -1.
		/// </summary>
		public int SelectedRow
		{
			get
			{
				var paths = Tree.Selection.GetSelectedRows();
				return paths.Length == 0 ? -1 : paths[0].Indices[0];
			}
		}

		public void SelectRow(int row)
		{
			Tree.Selection.SelectPath(new Gtk.TreePath(new[] { row }));
		}

		public void UnselectAll()
		{
			Tree.Selection.UnselectAll();
		}

		public void ScrollToRow(int row)
		{
			Tree.ScrollToCell(new Gtk.TreePath(new[] { row }), null, false, 0, 0);
		}
	}

	public class CellViewCollection
	{
		readonly ListBox listBox;

		internal CellViewCollection(ListBox listBox)
		{
			this.listBox = listBox;
		}

		/// <summary>
		/// Each cell view has a column of its own, so that a click on a text does not toggle a
		/// tick box beside it.
		/// </summary>
		public void Add(CellView cellView)
		{
			var column = new Gtk.TreeViewColumn();
			listBox.Pack(column, cellView);
			listBox.Tree.AppendColumn(column);
		}
	}

	/// <summary>
	/// A list without headers that shows its cell views side by side.
	/// </summary>
	public class ListBox : ListView
	{
		public readonly CellViewCollection Views;

		public ListBox()
		{
			HeadersVisible = false;
			Views = new CellViewCollection(this);
		}
	}

	public class TreeView : TableView
	{
		TreeStore dataSource;

		public bool AnimationsEnabled { get; set; }

		public ITreeDataSource DataSource
		{
			get { return dataSource; }
			set
			{
				dataSource = (TreeStore)value;
				Tree.Model = dataSource.GtkStore;
			}
		}

		internal override object GetCellValue(Gtk.TreeIter iter, int column)
		{
			return dataSource.GetValue(new TreePosition(iter), column);
		}

		internal override void SetCellValue(Gtk.TreeIter iter, int column, object value)
		{
			dataSource.SetValue(iter, column, value);
		}

		public void ExpandAll()
		{
			Tree.ExpandAll();
		}

		/// <summary>
		/// The selected node, or null.
		/// </summary>
		public TreePosition SelectedRow
		{
			get
			{
				Gtk.TreeIter iter;
				return Tree.Selection.GetSelected(out iter) ? new TreePosition(iter) : null;
			}
		}
	}
}
