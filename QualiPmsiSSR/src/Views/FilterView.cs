/*
 * Builds the dialog that edits a stay-selection filter held in a FilterModel. A check list on the
 * left has five criteria: three date ranges and two pick lists. Selecting a row rebuilds the
 * right-hand frame with that criterion's editor. Editors write their values straight into
 * model.Filter and tick the matching row. On save, every unticked row has its criterion wiped. The
 * filter is saved and the dialog closed only if at least one condition remains.
 */
using System;
using Xwt;
using Xwt.Drawing;
using QualiPmsiSSR.Models;

namespace QualiPmsiSSR.Views
{
	/// <summary>
	/// Modal dialog whose whole state lives in the shared model and in the check list's store.
	/// </summary>
	public class FilterView : Xwt.Dialog
	{
		/// <summary>
		/// View constructor
		/// </summary>
		public FilterView(FilterModel model)
		{
			this.model = model;
			ShowInTaskbar = false;
			Icon = Program.Icon;
			Title = "Critères de sélection des séjours";
			Width = 600;
			Resizable = false;
			// initialize reads model.Filter, so the model must be assigned before it runs.
			initialize();
		}
		/// <summary>
		/// Initialize all the objects for this view
		/// </summary>
		private void initialize()
		{
			/*** create the main layout ***/
			VBox vbox = new VBox ();
			
			/*** create the horizontal filter nom box at the top ***/
			HBox hbox5 = new HBox ();
			Label labelFilter = new Label ("Nom du filtre :");
			// The name box opens with the filter's current name and is only read back into the
			// filter on save.
			textFiltre.Text = model.Filter.Name;
			hbox5.PackStart (labelFilter);
			hbox5.PackStart (textFiltre, true);
			
			/*** create the horizontal filter box in the middle ***/
			HBox hbox = new HBox();
			hbox.MarginTop = 5;
			
			/*** create the box for filter check list box ***/
			checkList = new ListBox();
			checkList.MinWidth = 200;
			DataField<string> checkColumn = new DataField<string>();
			DataField<bool> checkedColumn = new DataField<bool>();
			// The store's column order fixes the indices used elsewhere: column 0 is the tick
			// (bool) and column 1 the row text.
			var checkSource = new ListStore (checkedColumn, checkColumn);
			checkList.DataSource = checkSource;
			CheckBoxCellView checkCell = new CheckBoxCellView (checkedColumn);
			checkCell.Editable =  true;
			checkCell.Name = "check";
			TextCellView nameCell = new TextCellView (checkColumn);
			nameCell.Name = "name";
			checkList.Views.Add (checkCell);
			checkList.Views.Add (nameCell);
			// Rows are added in a fixed order, and checkList_SelectionChanged relies on it: 0
			// presence, 1 entry, 2 exit, 3 imports, 4 FINESS. A date criterion starts ticked when
			// its first date is not DateTime.MinValue; a list criterion starts ticked when the
			// filter's list is not empty.
			int row = checkSource.AddRow ();
			checkSource.SetValue (row, checkedColumn, (model.Filter.DatePresent1 != DateTime.MinValue));
			checkSource.SetValue (row, checkColumn, TEXT_PERIODE_PRESENCE);
			row = checkSource.AddRow ();
			checkSource.SetValue (row, checkedColumn, (model.Filter.DateEntree1 != DateTime.MinValue));
			checkSource.SetValue (row, checkColumn, TEXT_PERIODE_ENTREE);
			row = checkSource.AddRow ();
			checkSource.SetValue (row, checkedColumn, (model.Filter.DateSortie1 != DateTime.MinValue));
			checkSource.SetValue (row, checkColumn, TEXT_PERIODE_SORTIE);
			row = checkSource.AddRow ();
			checkSource.SetValue (row, checkedColumn, (model.Filter.Imports.Count > 0));
			checkSource.SetValue (row, checkColumn, TEXT_LIST_IMPORT);
			row = checkSource.AddRow ();
			checkSource.SetValue (row, checkedColumn, (model.Filter.Finess.Count > 0));
			checkSource.SetValue (row, checkColumn, TEXT_LIST_FINESS);
			hbox.PackStart (checkList);
			
			// filtreFrame holds the editor for the selected criterion and its Label names that
			// criterion for calendar_ValueChanged.
			hbox.PackStart (filtreFrame, true);
			checkList.SelectionChanged += checkList_SelectionChanged;
			// The handler is attached before this call so the selection made here can build the
			// first editor when the dialog opens.
			checkList.SelectRow (0);

			/*** create the horizontal button box at the bottom ***/
			HBox hbox2 = new HBox();
			hbox2.MarginTop = 5;
			Button buttonClear = new Button("Tout décocher");
			buttonClear.MinWidth = 150;
			buttonClear.Clicked += new EventHandler(toutDecocher_Clicked);
			Button buttonSave = new Button("Enregistrer");
			buttonSave.MinWidth = 150;
			buttonSave.Clicked += new EventHandler(enregistrer_Clicked);
			hbox2.PackStart(buttonClear);
			hbox2.PackEnd(buttonSave);
			
			/*** Add all boxes to the window ***/
			vbox.PackStart (hbox5);
			vbox.PackStart(hbox);
			vbox.PackStart(hbox2);
			Content = vbox;
		}
		/// <summary>
		/// Clicked event on the save button
		/// </summary>
		private void enregistrer_Clicked (object sender, EventArgs e)
		{
			// ReadChecks runs before the loop so list ticks reach the filter before unticked
			// criteria are cleared.
			model.ReadChecks ();
			// vide stays true only when no row is checked, and that blocks saving.
			bool vide = true;
			// Each unticked row wipes its criterion: both dates go back to DateTime.MinValue or
			// the list is emptied. If all five rows are unticked, vide stays true and the warning
			// shows. The criteria are still wiped in the model, and the dialog stays open.
			for (int row = 0; row < checkList.DataSource.RowCount; row++) {
				if (Convert.ToBoolean(checkList.DataSource.GetValue (row, 0))) {
					vide = false;
				} else {
					switch (checkList.DataSource.GetValue (row, 1).ToString ()) {
					case TEXT_PERIODE_PRESENCE:
						model.Filter.DatePresent1 = model.Filter.DatePresent2 = DateTime.MinValue;
						break;
					case TEXT_PERIODE_ENTREE:
						model.Filter.DateEntree1 = model.Filter.DateEntree2 = DateTime.MinValue;
						break;
					case TEXT_PERIODE_SORTIE:
						model.Filter.DateSortie1 = model.Filter.DateSortie2 = DateTime.MinValue;
						break;
					case TEXT_LIST_IMPORT:
						model.Filter.Imports.Clear ();
						break;
					case TEXT_LIST_FINESS:
						model.Filter.Finess.Clear ();
						break;
					}
				}
			}
			// Ticked rows that hold no date, file or establishment give no condition either.
			if (vide || model.Filter.ToString () == "1=1") {
				MessageDialogXP.ShowWarning("Vous devez filtrer les séjours sur au moins un paramètre");
			} else {
				// A blank name is replaced by the name the filter builds for itself through
				// GetName.
				if (string.IsNullOrWhiteSpace (textFiltre.Text)) {
					textFiltre.Text = model.Filter.GetName();
				}
				model.Filter.Name = textFiltre.Text;
				// Saving happens only on this branch, so the dialog closes only after a filter
				// with at least one condition has been saved.
				model.SaveFilter ();
				Close ();
			}
		}

		/// <summary>
		/// Clicked event on the uncheck all button
		/// </summary>
		private void toutDecocher_Clicked(object sender, EventArgs e)
		{
			// Only the ticks change here; the filter's values are wiped later, by the save
			// handler, for rows still unticked.
			for (int i = 0; i < checkList.DataSource.RowCount; i++) {
				checkList.DataSource.SetValue (i, 0, false);
			}
		}
		
		/// <summary>
		/// Show the time filter box
		/// </summary>
		private Table showFilterPeriode(DateTime date1, DateTime date2) {
			calendar1 = new Calendar();
			calendar2 = new Calendar();
			calendar1.ValueChanged += new EventHandler(calendar1_ValueChanged);
			calendar2.ValueChanged += new EventHandler(calendar2_ValueChanged);
			for (int i = 0; i < labels.Length; i++) {
				labels [i] = new Label ();
			}
			labels [0].TextAlignment = Alignment.End;
			labels [1].TextAlignment = Alignment.Start;
			labels [2].TextAlignment = Alignment.Center;
			labels [3].TextAlignment = Alignment.Center;
			// DateTime.MinValue means no range is set, so the editor proposes one week: the first
			// day of week 1 of this year, and that day plus 6.
			if (date1 == DateTime.MinValue) {
				calendar1.Date = Selvira.SSR.Date.FirstDayOfWeek (DateTime.Today.Year, 1);
				calendar2.Date = calendar1.Date.AddDays (6);
			} else {
				calendar1.Date = date1;
				calendar2.Date = date2;
			}
			// calendar_ValueChanged is attached only after the initial dates are set, so only
			// later changes copy dates into the filter and tick the row.
			calendar1.ValueChanged += new EventHandler(calendar_ValueChanged);
			calendar2.ValueChanged += new EventHandler(calendar_ValueChanged);
			Table table = new Table ();
			table.DefaultColumnSpacing = table.DefaultRowSpacing = 0;
			// Row 0 holds the date texts, row 1 the two calendars and row 2 the week numbers;
			// labels[0] and [2] sit under the start, labels[1] and [3] under the end.
			table.Add (labels [0], 0, 0);
			table.Add (labels [1], 1, 0);
			table.Add (calendar1, 0, 1);
			table.Add (calendar2, 1, 1);
			table.Add (labels [2], 0, 2);
			table.Add (labels [3], 1, 2);
			return table;
		}

		/// <summary>
		/// Keeps start ≤ end by pulling the end date forward when the start passes it.
		/// </summary>
		private void calendar1_ValueChanged (object sender, EventArgs e)
		{
			labels [0].Text = "entre le " + calendar1.Date.ToShortDateString () + " ";
			labels [2].Text = "Semaine " + Selvira.SSR.Date.WeekNumber (calendar1.Date);
			if (calendar1.Date > calendar2.Date)
				calendar2.Date = calendar1.Date;
		}
		
		/// <summary>
		/// Keeps end ≥ start by moving the start date back when the end goes before it.
		/// </summary>
		private void calendar2_ValueChanged (object sender, EventArgs e)
		{
			labels [1].Text = " et le " + calendar2.Date.ToShortDateString ();
			labels [3].Text = "Semaine " + Selvira.SSR.Date.WeekNumber (calendar2.Date);
			if (calendar2.Date < calendar1.Date)
				calendar1.Date = calendar2.Date;
		}

		/// <summary>
		/// Also used as the Toggled handler of the pick lists. There the frame label matches no
		/// date case, so only the row ticking below runs.
		/// </summary>
		private void calendar_ValueChanged (object sender, EventArgs e)
		{
			switch (filtreFrame.Label) {
			case TEXT_PERIODE_PRESENCE:
				model.Filter.DatePresent1 = calendar1.Date;
				model.Filter.DatePresent2 = calendar2.Date;
				break;
			case TEXT_PERIODE_ENTREE:
				model.Filter.DateEntree1 = calendar1.Date;
				model.Filter.DateEntree2 = calendar2.Date;
				break;
			case TEXT_PERIODE_SORTIE:
				model.Filter.DateSortie1 = calendar1.Date;
				model.Filter.DateSortie2 = calendar2.Date;
				break;
			}
			// Changing a date, or ticking a file or an establishment, ticks the matching row so the
			// criterion is kept on save.
			for (int i = 0; i < checkList.DataSource.RowCount; i++) {
				// The frame label equals the row text because both use the same constants.
				if (checkList.DataSource.GetValue (i, 1).ToString () == filtreFrame.Label) {
					checkList.DataSource.SetValue (i, 0, true);
					break;
				}
			}
		}
		
		/// <summary>
		/// Show the list of checkbox RHS import box
		/// </summary>
		private ListView showFilterListRhsImport() {
			// The list is bound to model.Imports itself, so ticking a box edits the model's store
			// directly.
			ListView listView = new ListView ();
            listView.MinHeight = 200;
			listView.DataSource = model.Imports;
			listView.GridLinesVisible = GridLines.Horizontal;
			CheckBoxCellView viewChecked = new CheckBoxCellView (model.ImportsCheckField);
			viewChecked.Editable = true;
			viewChecked.Toggled += calendar_ValueChanged;
			listView.Columns.Add ("", viewChecked);
			listView.Columns.Add ("Nom du fichier", model.ImportsFilenameField);
			listView.Columns.Add ("Date et heure", model.ImportsTimeField);
			listView.Columns.Add ("Taille (octets)", model.ImportsSizeField);
			for (int row = 0; row < model.Imports.RowCount; row++) {
				// Pre-ticks each row whose code (converted to int) is already in the filter's
				// import list.
				if (model.Filter.Imports.Contains (Convert.ToInt32 (listView.DataSource.GetValue (row, model.ImportsCodeField.Index)))) {
					listView.DataSource.SetValue (row, model.ImportsCheckField.Index, true);
				}
			}
			return listView;
		}
		
		/// <summary>
		/// Show the list of checkbox FINESS box
		/// </summary>
		private ListView showFilterListFiness() {
			// Same layout as the import list, bound to model.Finess and its fields.
			ListView listView = new ListView ();
            listView.MinHeight = 200;
			listView.DataSource = model.Finess;
			listView.GridLinesVisible = GridLines.Horizontal;
			CheckBoxCellView viewChecked = new CheckBoxCellView (model.FinessCheckField);
			viewChecked.Editable = true;
			viewChecked.Toggled += calendar_ValueChanged;
			listView.Columns.Add ("", viewChecked);
			listView.Columns.Add ("Code", model.FinessCodeField);
			listView.Columns.Add ("FINESS", model.FinessNumField);
			listView.Columns.Add ("Nb séjours", model.FinessNbSejourField);
			for (int row = 0; row < model.Finess.RowCount; row++) {
				// Pre-ticks each establishment whose code is already in the filter's FINESS list.
				if (model.Filter.Finess.Contains (Convert.ToInt32 (listView.DataSource.GetValue (row, model.FinessCodeField.Index)))) {
					listView.DataSource.SetValue (row, model.FinessCheckField.Index, true);
				}
			}
			return listView;
		}
		
		/// <summary>
		/// SelectionChanged Event on the CheckList
		/// </summary>
		private void checkList_SelectionChanged(object sender, EventArgs e)
		{
			// The list panels are ticked again from the filter, so the ticks go to it first.
			model.ReadChecks ();
			// The old editor is removed before the new one is built; a date editor also replaces
			// the calendar fields.
			filtreFrame.Clear ();
			// The selected index maps to the row order set in initialize; any other value, such as
			// no selection, leaves the frame empty.
			switch (((ListBox)sender).SelectedRow) {
				case 0:
					{
						filtreFrame.Label = TEXT_PERIODE_PRESENCE;
						filtreFrame.Content = showFilterPeriode (model.Filter.DatePresent1, model.Filter.DatePresent2);
						break;
					}
				case 1:
					{
						filtreFrame.Label = TEXT_PERIODE_ENTREE;
						filtreFrame.Content = showFilterPeriode (model.Filter.DateEntree1, model.Filter.DateEntree2);
						break;
					}
				case 2:
					{
						filtreFrame.Label = TEXT_PERIODE_SORTIE;
						filtreFrame.Content = showFilterPeriode (model.Filter.DateSortie1, model.Filter.DateSortie2);
						break;
					}
				case 3:
					{
						filtreFrame.Label = TEXT_LIST_IMPORT;
						filtreFrame.Content = showFilterListRhsImport ();
						break;
					}
				case 4:
					{
						filtreFrame.Label = TEXT_LIST_FINESS;
						filtreFrame.Content = showFilterListFiness ();
						break;
					}
			}
		}
		private FilterModel model;
		/// <summary>
		/// These texts serve as row labels, frame labels and switch keys at once, so changing one
		/// changes all three uses together.
		/// </summary>
		private const string TEXT_PERIODE_PRESENCE = "Période de présence";
		private const string TEXT_PERIODE_ENTREE = "Période d'entrée";
		private const string TEXT_PERIODE_SORTIE = "Période de sortie";
		private const string TEXT_LIST_IMPORT = "Fichier RHS importé";
		private const string TEXT_LIST_FINESS = "FINESS établissement";
		private Frame filtreFrame = new Frame ();
		/// <summary>
		/// Four labels: 0 start date, 1 end date, 2 start week, 3 end week.
		/// </summary>
		private Label[] labels = new Label[4];
		private TextEntry textFiltre = new TextEntry();
		private ListBox checkList;
		private Calendar calendar1;
		private Calendar calendar2;
	}
}
