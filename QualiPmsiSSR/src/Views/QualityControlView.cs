/*
 * Shows quality-control queries as a tree on the left and the selected query's result rows in a
 * table on the right. The tree is built once from the model's query keys, grouped by the category
 * before the colon. Choosing a question asks the model for the matching query key, runs it, and
 * binds the resulting store and columns to the table. A button copies the last result store with
 * its column names to the clipboard.
 */
using System;
using System.IO;
using Xwt;
using Xwt.Drawing;
using QualiPmsiSSR.Models;
using Selvira.SSR;

namespace QualiPmsiSSR.Views
{
	class QualityControlView : Xwt.HBox
	{
		/// <summary>
		/// View constructor
		/// </summary>
		public QualityControlView(QualityControlModel model)
		{
			this.model = model;
			// Both arrows are loaded from the icons folder under Program.Directory and scaled to a
			// fifth of their size; the left arrow shows until a query has run.
			imgArrowLeft = Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "ArrowLeftGreen.png")).Scale(0.2);
			imgArrowDown = Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "ArrowDownGreen.png")).Scale(0.2);
			imgArrow = new ImageView(imgArrowLeft);
			initialize();
			// The view shows itself the first time the mouse enters it; onEntered then detaches.
			this.MouseEntered += new EventHandler(onEntered);
		}
		/// <summary>
		/// Initialize all the objects for this view
		/// </summary>
		private void initialize()
		{
			listView.HeadersVisible = true;
			listView.GridLinesVisible = Xwt.GridLines.Both;
			
			/*** TreeView as query list ***/
			Xwt.TreeView tree = new Xwt.TreeView();
			tree.MinWidth = 380;
			tree.HeadersVisible = false;
			tree.GridLinesVisible = Xwt.GridLines.None;
			tree.AnimationsEnabled = true;
			DataField<string> queriesColumn = new DataField<string> ();
			var treeSource = new TreeStore (queriesColumn);
			tree.Columns.Add ("", queriesColumn);
			string category = "";
			TreeNavigator categoryData = null;
			// Keys read "category : question"; only the first two parts of the split are used. A
			// key with the same category as the previous one joins its group, so a category that
			// returns after another one starts a new top node.
			foreach (System.Collections.Generic.KeyValuePair<string,string> pair in model.Queries) {
				string[] split = pair.Key.Split (':');
				string query = split[0].Trim();
				string question = split[1].Trim();
				if (query != category) {
					category = query;
					// The navigator is left on the new child, so later questions are inserted one
					// after another beneath it.
					categoryData = treeSource.AddNode ().SetValue (queriesColumn, query).AddChild ().SetValue (queriesColumn, question);
				} else {
					categoryData.InsertAfter ().SetValue (queriesColumn, question);
				}
			}
			tree.DataSource = treeSource;
			tree.ExpandAll();
			tree.SelectionChanged += tree_SelectionChanged;
			
			/*** create button for copy to excel ***/
			Button buttonSelectAll = new Button (" Copier toutes les lignes pour Excel ");
			buttonSelectAll.Clicked += delegate(object sender, EventArgs e) {
				// Copies listStore, the last store returned by ExecQuery, even when it held too
				// many rows to be shown.
				Controller.CopyToClipboard(model.ColumnNames, listStore);
			};
			
			/*** create right layout ***/
			HBox hbox2 = new HBox ();
			hbox2.PackStart (imgArrow);
			hbox2.PackStart (label);
			hbox2.PackEnd (buttonSelectAll);
			VBox vbox2 = new VBox ();
			vbox2.PackStart (hbox2);
			vbox2.PackStart (listView, true);
			
			/*** Add all boxes to the window ***/
			PackStart (tree);
			PackStart (vbox2, true);
		}
		
		/// <summary>
		/// SelectionChanged Event on the treeview
		/// </summary>
		private void tree_SelectionChanged(object sender, EventArgs e)
		{
			Xwt.TreeView tree = (Xwt.TreeView)sender;
			tree.Cursor = listView.Cursor = Xwt.CursorType.Wait;
			if (tree.SelectedRow != null) {
				string node = tree.DataSource.GetValue(tree.SelectedRow, 0).ToString();
				// Reselecting the same node does nothing; a category node finds no key and leaves
				// the table empty with the default text.
				if (node != currentNode) {
					currentNode = node;
					label.Text = TEXT;
					imgArrow.Image = imgArrowLeft;
					listView.Columns.Clear ();
					string key = model.FindQueryEndWith (currentNode);
					if (key != "") {
						listStore = model.ExecQuery (key);
						imgArrow.Image = imgArrowDown;
						// Above 9000 rows only the count is shown: with 9001 rows the columns stay
						// cleared and nothing is bound.
						if (listStore.RowCount > 9000) {
							label.Text = "Le filtre actuel regroupe trop de séjours pour afficher les " + listStore.RowCount	+ " lignes !";
						} else {
							label.Text = listStore.RowCount + " lignes";
							listView.DataSource = listStore;
							for (int i = 0; i < model.Columns.Length; i++) {
								listView.Columns.Add (model.ColumnNames [i], model.Columns [i]);
							}
						}
					}
				}
			}
			tree.Cursor = listView.Cursor = Xwt.CursorType.Arrow;
		}
		/// <summary>
		/// Show the control with the Entered event
		/// </summary>
		private void onEntered(object sender, EventArgs e)
		{
			Show ();
			// Removing a new delegate works because delegates compare by target and method.
			MouseEntered -= new EventHandler(onEntered);
		}
		private const string TEXT = "Cliquez sur une requête pour afficher ses résultats";
		
		private QualityControlModel model;
		private string currentNode;
		private ListView listView = new ListView ();
		private ListStore listStore;
		private Label label = new Label (TEXT);
		private Image imgArrowLeft;
		private Image imgArrowDown;
		private ImageView imgArrow = new ImageView ();
	}
}
