// Stand-in for Xwt over GTK# 2: menus and menu items.
using System;
using System.Collections.ObjectModel;

namespace Xwt
{
	/// <summary>
	/// A menu becomes a GTK menu bar or menu once it is attached as a window's main menu or as
	/// an item's submenu; items added or removed after that change the GTK menu at once.
	/// </summary>
	public class Menu
	{
		public readonly MenuItemCollection Items;
		internal Gtk.MenuShell Shell;

		public Menu()
		{
			Items = new MenuItemCollection(this);
		}

		internal void Attach(Gtk.MenuShell shell)
		{
			Shell = shell;
			foreach (var item in Items) shell.Append(item.Item);
		}
	}

	public class MenuItemCollection : Collection<MenuItem>
	{
		readonly Menu menu;

		internal MenuItemCollection(Menu menu)
		{
			this.menu = menu;
		}

		protected override void InsertItem(int index, MenuItem item)
		{
			base.InsertItem(index, item);
			if (menu.Shell != null) menu.Shell.Insert(item.Item, index);
		}

		protected override void ClearItems()
		{
			if (menu.Shell != null) foreach (var item in this) menu.Shell.Remove(item.Item);
			base.ClearItems();
		}
	}

	public class MenuItem
	{
		internal readonly Gtk.MenuItem Item;
		readonly Gtk.Label label = new Gtk.Label();
		Menu subMenu;

		public event EventHandler Clicked;

		public MenuItem() : this("") { }

		public MenuItem(string label) : this(new Gtk.MenuItem())
		{
			this.label.Xalign = 0;
			Item.Add(this.label);
			this.label.Show();
			Label = label;
		}

		internal MenuItem(Gtk.MenuItem item)
		{
			Item = item;
			Item.Show();
			Item.Activated += (o, args) => { if (Clicked != null) Clicked(this, EventArgs.Empty); };
		}

		public string Label
		{
			get { return label.Text; }
			set { label.Text = value; }
		}

		public Menu SubMenu
		{
			get { return subMenu; }
			set
			{
				subMenu = value;
				var gtkMenu = new Gtk.Menu();
				value.Attach(gtkMenu);
				Item.Submenu = gtkMenu;
			}
		}
	}

	public class SeparatorMenuItem : MenuItem
	{
		public SeparatorMenuItem() : base(new Gtk.SeparatorMenuItem()) { }
	}
}
