/*
 * Shows one hospital stay and its weekly RHS records in a window, and lets the user browse them
 * week by week. The constructor creates the widgets held in the fields and loads the shared icon
 * cache once. Then initialize lays out a header of patient, stay and grouping information, a
 * calendar with one row per RHS, a fieldset of unit, entry, exit and dependency controls, and
 * scrolled tables of diagnoses, CSARR acts and CCAM acts. Selecting a calendar row, directly or
 * through SelectRHS, is what calls loadRHS, which copies that RHS into the controls, refreshes the
 * grouping labels and rebuilds the three tables from their headers. The methods share state
 * through fixed indices of the labels, sliders and combo arrays, and through per-column lists that
 * track table rows. Each table ends with a blank row, and typing into the last row's code entry
 * appends another.
 */
using System;
using Selvira.SSR;
using System.Collections.Generic;
using Xwt;
using Xwt.Drawing;



namespace QualiPmsiSSR.Views
{
	public class SejourView : Window
	{
		/// <summary>
		/// Source of every displayed value and of the lookup lists (authorisations, modes, CIM10,
		/// CSARR and CCAM dictionaries); it is assigned only in the constructor.
		/// </summary>
		private Models.SejourModel model;
		/// <summary>
		/// Shared by every instance and filled once by initializeStaticCache. The indices are
		/// fixed: 0 PatientMale, 1 MedicalFolder, 2 MedicalReport, 3 InvoicePaidDoc, 4
		/// PatientFemale, 5 Angel, 6 Baby, 7 and 8 child, 9 and 10 retiree, 11 and 12 teenager,
		/// with male before female in each pair.
		/// </summary>
		private static Image[] images;
		/// <summary>
		/// Holds one row per RHS in the order of model.Séjour.RHS, so a selected row index is also
		/// an index into that list.
		/// </summary>
		private ListStore calendarStore;
		/// <summary>
		/// Indices 0 to 3 feed the physical score and indices 4 and 5 the cognitive score; each
		/// slider runs from 1 to 4 in steps of 1.
		/// </summary>
		private HSlider[] sliders = new HSlider[6];
		/// <summary>
		/// Shared by several builders through fixed indices: 0 and 1 hold the slider scores, 2 the
		/// RHS banner, 3 to 6 and 11 to 16 the grouping and tariff lines, 7 and 8 the entry and
		/// exit dates, 9 and 10 the exit captions, and 17 the stay note.
		/// </summary>
		private Label[] labels = new Label[18];
		/// <summary>
		/// Index 0 holds the unit code.
		/// </summary>
		private TextEntry[] textEntries = new TextEntry[2];
		private ComboBoxEntry comboType = new ComboBoxEntry();
		private CheckBox checkLitsoins = new CheckBox();
		/// <summary>
		/// Indices 0 to 3 hold entry mode, provenance, exit mode and destination, each filled from
		/// the matching model list.
		/// </summary>
		private ComboBox[] comboBoxes = new ComboBox[5];
		private ListView calendarList = new ListView();
		private DataField<string> calendarWeekColumn = new DataField<string>();
		/// <summary>
		/// One boolean column per weekday; index 0 is the column headed lu and is bound to
		/// Presences[0] of each RHS.
		/// </summary>
		private DataField<bool>[] calendarDayColumns = new DataField<bool>[7];
		Table tableDiag = new Table();
		/// <summary>
		/// Each table keeps one list per column with one entry per data row. Row 0 holds the
		/// headers, so the count of a table's first list is the row index of its newest row.
		/// </summary>
		List<TextEntry> tableDiagCol1 = new List<TextEntry>();
		List<ComboBox> tableDiagCol2 = new List<ComboBox>();
		Table tableCSARR = new Table();
		List<TextEntry> tableCSARRcol1 = new List<TextEntry>();
		List<ComboBox> tableCSARRcol2 = new List<ComboBox>();
		List<Label> tableCSARRcol3 = new List<Label>();
		List<ComboBox> tableCSARRcol4 = new List<ComboBox>();
		List<SpinButton> tableCSARRcol5 = new List<SpinButton>();
		List<SpinButton> tableCSARRcol6 = new List<SpinButton>();
		List<SpinButton> tableCSARRcol7 = new List<SpinButton>();
		List<Label> tableCSARRcol8 = new List<Label>();
		Table tableCCAM = new Table ();
		List<TextEntry> tableCCAMcol1 = new List<TextEntry>();
		List<ComboBox> tableCCAMcol2 = new List<ComboBox>();
		List<SpinButton> tableCCAMcol3 = new List<SpinButton>();
		List<SpinButton> tableCCAMcol4 = new List<SpinButton>();
		List<SpinButton> tableCCAMcol5 = new List<SpinButton>();
		List<SpinButton> tableCCAMcol6 = new List<SpinButton>();
		List<TextEntry> tableCCAMcol7 = new List<TextEntry>();

		/// <summary>
		/// The widgets held in the arrays must exist before initialize packs them, so they are
		/// created first. The image cache must also be loaded before initialize reads images[1] to
		/// images[3].
		/// </summary>
		public SejourView(Models.SejourModel model)
		{
			this.model = model;

			for (int i = 0; i < sliders.Length; i++) {
				sliders[i] = new HSlider();
				sliders[i].MaximumValue = 4;
				sliders[i].MinimumValue = 1;
				sliders[i].StepIncrement = 1;
				sliders[i].SnapToTicks = true;
			}
			for (int i = 0; i < labels.Length; i++) {
				labels[i] = new Label();
			}
			for (int i = 0; i < textEntries.Length; i++) {
				textEntries[i] = new TextEntry();
			}
			for (int i = 0; i < comboBoxes.Length; i++) {
				comboBoxes[i] = new ComboBox();
			}
			this.Icon = Program.Icon;
			this.Width = 1024d;
			this.Height = 680d;
			this.BackgroundColor = Colors.White;
			this.Padding = new WidgetSpacing(0, 0, 0, 0);
			this.Title = "Séjour " + model.Séjour.Numero +
				"  -  N° administratif: " + model.Séjour.NumAdmin +
				"  -  FINESS établissement: " + model.Séjour.FinessEtab;
			
			// The first window constructed loads the cache, and later windows reuse it.
			if (images == null) {
				initializeStaticCache ();
			}
			initialize ();
		}

		private static void initializeStaticCache ()
		{
			// Each icon is scaled to 0.3 of its file size once, here, and the same images serve
			// every window.
			images = new Image [13];
			images [0] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "PatientMale.png")).Scale (0.3);
			images [1] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "MedicalFolder.png")).Scale (0.3);
			images [2] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "MedicalReport.png")).Scale (0.3);
			images [3] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "InvoicePaidDoc.png")).Scale (0.3);
			images [4] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "PatientFemale.png")).Scale (0.3);
			images [5] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "Angel.png")).Scale (0.3);
			images [6] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "Baby.png")).Scale (0.3);
			images [7] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "ChildMale.png")).Scale (0.3);
			images [8] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "ChildFemale.png")).Scale (0.3);
			images [9] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "RetireeMale.png")).Scale (0.3);
			images [10] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "RetireeFemale.png")).Scale (0.3);
			images [11] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "TeenagerMale.png")).Scale (0.3);
			images [12] = Image.FromFile (System.IO.Path.Combine (Program.Directory, "icons", "TeenagerFemale.png")).Scale (0.3);
		}

		/// <summary>
		/// Builds a four-column info table with icons in columns 0 and 2 and text in columns 1 and
		/// 3. Below it come the RHS banner, then the calendar, the fieldset and the scrolled tables
		/// side by side. The patient's age is computed once and passed to both the text and the
		/// image that depend on it.
		/// </summary>
		private void initialize()
		{
			Table tableInfo = new Table();
			tableInfo.MarginLeft = tableInfo.MarginRight = 15d;
			tableInfo.MarginBottom = tableInfo.MarginTop = 10d;
			int age = model.Séjour.AgePatient();

			tableInfo.Add(initializeInfoPatient(age), 1, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableInfo.Add(new ImageView(initializeInfoPatientImage(age)), 0, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			// initializeInfoHospi runs before initializeCalendar. A unit change or PIE note
			// written later by the calendar loop therefore replaces the therapeutic project note
			// in labels[17].
			tableInfo.Add(initializeInfoHospi(), 1, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableInfo.Add(new ImageView(images[1]), 0, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableInfo.Add(initializeInfoGME(), 3, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableInfo.Add(new ImageView(images[2]), 2, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			HBox GMT = new HBox();
			GMT.PackStart(initializeInfoGMT());
			GMT.PackEnd(initializeInfoButton());
			tableInfo.Add(GMT, 3, 1, 1, 1, true, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableInfo.Add(new ImageView(images[3]), 2, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);

			// labels[2] is the banner that loadRHS fills with the RHS position, for example "RHS
			// n° 2 / 5".
			labels[2].BackgroundColor = Colors.LightGray;
			labels[2].TextAlignment = Alignment.Center;
			labels[2].TextColor = Colors.White;
			labels[2].MinHeight = 20;

			HBox hboxRHS = new HBox();
			hboxRHS.PackStart(initializeCalendar());
			hboxRHS.PackStart(initializeFieldset());
			// Only the scroll view of the tables is packed to expand, so any extra width goes to
			// it.
			hboxRHS.PackStart(initializeScrollTables(), true);

			VBox vbox = new VBox();
			vbox.Spacing = 0;
			vbox.PackStart(tableInfo);
			vbox.PackStart(labels[2]);
			vbox.PackStart(hboxRHS, true);
			Content = vbox;
		}

		/// <summary>
		/// labels[3] to labels[5] and labels[11] are left empty here and filled by
		/// updateInfoGroupage; labels[11] is the red return code line.
		/// </summary>
		private VBox initializeInfoGME()
		{
			VBox vbox = new VBox ();
			vbox.Spacing = 2;
			vbox.PackStart (labels [3]);
			vbox.PackStart (labels [4]);
			vbox.PackStart (labels [5]);
			vbox.PackStart (labels [11]);
			labels [11].TextColor = Colors.Red;
			return vbox;
		}

		/// <summary>
		/// Lays out the tariff block that updateInfoGroupage fills: the zone line, then two rows
		/// pairing labels 13 with 15 and 14 with 16, then the total in labels[6]. The 200 minimum
		/// width on labels 13 and 14 lines up the second column.
		/// </summary>
		private VBox initializeInfoGMT()
		{
			labels [13].MinWidth = labels [14].MinWidth = 200;
			HBox hbox1 = new HBox();
			hbox1.PackStart(labels[13]);
			hbox1.PackStart(labels[15]);
			HBox hbox2 = new HBox();
			hbox2.PackStart(labels[14]);
			hbox2.PackStart(labels[16]);
			VBox vbox = new VBox();
			vbox.Spacing = 2;
			vbox.PackStart(labels[12]);
			vbox.PackStart(hbox1);
			vbox.PackStart(hbox2);
			vbox.PackStart(labels[6]);
			return vbox;
		}

		/// <summary>
		/// Builds the heading from sex and age. Age 0 gives "Patient de moins d'un an", age 1 gives
		/// "Patient de 1 an", and a woman of 30 gives "Patiente de 30 ans". The "s" is added only
		/// above 1.
		/// </summary>
		private VBox initializeInfoPatient(int age)
		{
			Label labelPatient = new Label();
			string patientIdentity = "Patient";
			if (model.Séjour.Sexe == Sexe.Féminin ) {
				patientIdentity += "e";
			}
			if (age < 1) {
				patientIdentity += " de moins d'un an";
			} else {
				patientIdentity += " de " + age + " an";
			}
			if (age > 1) {
				patientIdentity += "s";
			}
			labelPatient.Markup = "<b>" + patientIdentity + "</b>";
			VBox vbox = new VBox ();
			vbox.Spacing = 2;
			vbox.MarginRight = 100;
			vbox.PackStart (labelPatient);
			vbox.PackStart (new Label ("Date de naissance :  " + model.Séjour.DateNaissance.ToShortDateString()));
			// The postal code is padded to five digits, so 1000 is shown as 01000.
			vbox.PackStart (new Label ("Code postal :  " + model.Séjour.CodePostal.ToString ().PadLeft (5, '0')));
			// DateTime.MinValue marks a stay with no surgery date, and the line is then left out.
			if (model.Séjour.DateInterChir != DateTime.MinValue) {
				Label labelDateInterChir = new Label();
				labelDateInterChir.Markup = "<i>Intervention chirurgicale le " + 
					model.Séjour.DateInterChir.ToShortDateString() + "</i>";
				vbox.PackStart (labelDateInterChir);
			}
			return vbox;
		}

		/// <summary>
		/// The exit-mode check comes first, so it wins over age and sex. Then any age under 2 gives
		/// the Baby icon whatever the sex. Other ages fall into the bands under 10, 10 to 17, over
		/// 74, and 18 to 74: a woman of 80 gets images[10] and a man of 12 gets images[11]. A sex
		/// that is neither Féminin nor Masculin falls back to images[5].
		/// </summary>
		private Image initializeInfoPatientImage(int age)
		{
			if (model.Séjour.ModeSortie() == '9') {
				return images [5];
			} else if (age < 2) {
				return images [6];
			} else if (model.Séjour.Sexe == Sexe.Féminin) {
				if (age < 10) {
					return images [8];
				} else if (age < 18) {
					return images [12];
				} else if (age > 74) {
					return images [10];
				} else {
					return images [4];
				}
			} else if (model.Séjour.Sexe == Sexe.Masculin) {
				if (age < 10) {
					return images [7];
				} else if (age < 18) {
					return images [11];
				} else if (age > 74) {
					return images [9];
				} else {
					return images [0];
				}
			} else {
				return images [5];
			}
		}

		/// <summary>
		/// A DateFin equal to DateTime.MinValue marks a stay still in progress. Attendance is
		/// counted in days for full hospitalisation and in visits otherwise. labels[17] is packed
		/// even when it is empty, so that initializeCalendar can still write a note into it.
		/// </summary>
		private VBox initializeInfoHospi()
		{
			VBox vbox = new VBox ();
			vbox.Spacing = 2;
			Label labelTypeHospi = new Label();
			labelTypeHospi.Markup = "<b>" + model.GetTypeHospitalisation() + "</b>";
			vbox.PackStart (labelTypeHospi);
			if (model.Séjour.DateFin == DateTime.MinValue) {
				vbox.PackStart (new Label ("Séjour en cours depuis le " + model.Séjour.DateDebut.ToShortDateString ()));
			} else {
				vbox.PackStart (new Label ("Séjour du " + model.Séjour.DateDebut.ToShortDateString () + " au " + model.Séjour.DateFin.ToShortDateString ()));
			}
			if (model.Séjour.TypeHospi == TypeHospitalisation.Complète) {
				vbox.PackStart (new Label ("Présence :  " + model.Séjour.NbJoursPresent () + " journées"));
			} else {
				vbox.PackStart (new Label ("Présence :  " + model.Séjour.NbJoursPresent () + " venues"));
			}
			if (model.Séjour.ProjetTherapeutique) {
				labels [17].Markup = "<i>Poursuite du même projet thérapeutique</i>";
			}
			vbox.PackStart (labels [17]);
			return vbox;
		}

		/// <summary>
		/// PackEnd places the first packed widget lowest, so buttonRAZ sits at the bottom with
		/// buttonGrp above it. Both are created insensitive.
		/// </summary>
		private VBox initializeInfoButton()
		{
			Button buttonGrp = new Button ("Grouper le séjour");
			Button buttonRAZ = new Button ("Revenir au codage initial");
			buttonGrp.Sensitive = buttonRAZ.Sensitive = false;
			buttonGrp.MinWidth = buttonRAZ.MinWidth = 160;
			VBox vbox = new VBox();
			vbox.PackEnd(buttonRAZ);
			vbox.PackEnd(buttonGrp);
			return vbox;
		}

		/// <summary>
		/// Creates the seven day fields before the store, because ListStore takes its columns at
		/// construction. Adds one row per RHS and notes unit changes or inter-establishment
		/// services in labels[17]; a later note in the loop replaces an earlier one.
		/// </summary>
		private VBox initializeCalendar()
		{
			// Initializing the control
			for (int i = 0; i < calendarDayColumns.Length; i++) {
				calendarDayColumns [i] = new DataField<bool> ();
			}
			calendarStore = new ListStore(calendarWeekColumn, 
				calendarDayColumns[0], calendarDayColumns[1], calendarDayColumns[2], calendarDayColumns[3], 
				calendarDayColumns[4], calendarDayColumns[5], calendarDayColumns[6]);
			calendarList.DataSource = calendarStore;
			calendarList.Columns.Add("Semaine", calendarWeekColumn);
			calendarList.Columns.Add("lu", calendarDayColumns[0]);
			calendarList.Columns.Add("ma", calendarDayColumns[1]);
			calendarList.Columns.Add("me", calendarDayColumns[2]);
			calendarList.Columns.Add("je", calendarDayColumns[3]);
			calendarList.Columns.Add("ve", calendarDayColumns[4]);
			calendarList.Columns.Add("sa", calendarDayColumns[5]);
			calendarList.Columns.Add("di", calendarDayColumns[6]);
			// This reads RHS[0], so the stay needs at least one RHS. Each RHS is compared with the
			// unit of the RHS before it.
			string oldUM = model.Séjour.RHS[0].UM;
			foreach (RHS rhs in model.Séjour.RHS) {
				if (rhs.UM != oldUM) {
					// Example: units A, A, B give the single note "A→B". oldUM then moves to B, so
					// later RHS in unit B add no note.
					labels [17].Markup = "<i>Changement d'unité médicale " + oldUM + "→" + rhs.UM + "</i>";
					oldUM = rhs.UM;
				}
				// This is checked after the unit change, so a PIE in the same RHS replaces the
				// unit change note.
				if (rhs.ContientPrestationInterEtablissement()) {
					labels[17].Markup = "<i>Prestation inter-établissement (PIE)</i>";
				}
				int row = calendarStore.AddRow();
				// The week column shows the year and week values joined by a dash, with no
				// padding.
				calendarStore.SetValue(row, calendarWeekColumn, rhs.Annee + "-" + rhs.Semaine);
				calendarStore.SetValue(row, calendarDayColumns[0], rhs.Presences[0]);
				calendarStore.SetValue(row, calendarDayColumns[1], rhs.Presences[1]);
				calendarStore.SetValue(row, calendarDayColumns[2], rhs.Presences[2]);
				calendarStore.SetValue(row, calendarDayColumns[3], rhs.Presences[3]);
				calendarStore.SetValue(row, calendarDayColumns[4], rhs.Presences[4]);
				calendarStore.SetValue(row, calendarDayColumns[5], rhs.Presences[5]);
				calendarStore.SetValue(row, calendarDayColumns[6], rhs.Presences[6]);
			}
			calendarList.BorderVisible = false;
			calendarList.SelectionMode = SelectionMode.Single;
			calendarList.GridLinesVisible = GridLines.None;
			calendarList.BackgroundColor = Colors.LightGray;
			// Selecting a row is what loads an RHS into the fieldset and tables. Nothing is loaded
			// until a row is selected, for example by SelectRHS.
			calendarList.SelectionChanged += calendarList_SelectionChanged;
			calendarList.Margin = 0;
			VBox vbox = new VBox ();
			vbox.BackgroundColor = Colors.LightGray;
			vbox.PackStart (calendarList, true);
			vbox.MinWidth = 235;
			return vbox;
		}

		/// <summary>
		/// Builds three frames: unit with entry and exit details, physical dependency sliders with
		/// their score, and cognitive sliders with theirs. The combo lists are filled once here,
		/// and loadRHS only picks the displayed item. The exit labels and combos are created here,
		/// and loadRHS hides or shows them.
		/// </summary>
		private VBox initializeFieldset()
		{
			VBox vboxMain = new VBox();

			// Creating Frame UM
			VBox vboxUM = new VBox ();
			vboxUM.MarginTop = 5;
			vboxUM.Spacing = 2;
			Frame frameUM = new Frame (vboxUM);
			frameUM.Label = "Unité médicale";
			frameUM.PaddingRight = 0;
			Label UMlibelle = new Label ("UM :");
			HBox hboxUM = new HBox ();
			hboxUM.PackStart (UMlibelle);
			hboxUM.PackEnd(textEntries[0]);
			vboxUM.PackStart(hboxUM);
			Label autorlibelle = new Label ("Type :");
			autorlibelle.TooltipText = "Type d'autorisation";
			HBox hboxAutor = new HBox ();
			hboxAutor.PackStart (autorlibelle);
			hboxAutor.PackEnd(comboType);
			vboxUM.PackStart(hboxAutor);

			// Creating Frame Data
			foreach (string item in model.Autorisations) {
				comboType.Items.Add (item);
			}
			// comboType's 130 minimum width is set here and later copied to the four combo boxes.
			comboType.MinWidth = textEntries[0].MinWidth = 130;
			checkLitsoins.Label = "Lit soins paliatifs";
			checkLitsoins.MarginLeft = 60;
			labels[7].MarginTop = 4;
			Label entréelibelle = new Label ("Mode :");
			entréelibelle.TooltipText = "Mode d'entré";
			vboxUM.PackStart (checkLitsoins);

			foreach (string item in model.ModesEntree) {
				comboBoxes[0].Items.Add (item);
			}
			Label provlibelle = new Label ("Prov. :");
			provlibelle.TooltipText = "Provenance";
			foreach (string item in model.Provenances) {
				comboBoxes[1].Items.Add (item);
			}
			labels[8].MarginTop = 5;
			labels[10].Text = "Mode :";
			labels[10].TooltipText = "Mode de sortie";
			foreach (string item in model.ModesSortie) {
				comboBoxes[2].Items.Add (item);
			}
			labels[9].Text = "Dest. :";
			labels[9].TooltipText = "Destination";
			foreach (string item in model.Destinations) {
				comboBoxes[3].Items.Add (item);
			}
			HBox hboxDates0 = new HBox ();
			hboxDates0.PackStart(labels[7]);
			vboxUM.PackStart(hboxDates0);
			HBox hboxDates1 = new HBox ();
			hboxDates1.PackStart (entréelibelle);
			hboxDates1.PackEnd (comboBoxes[0]);
			vboxUM.PackStart(hboxDates1);
			HBox hboxDates2 = new HBox ();
			hboxDates2.PackStart (provlibelle);
			hboxDates2.PackEnd (comboBoxes[1]);
			vboxUM.PackStart(hboxDates2);
			HBox hboxDates3 = new HBox ();
			hboxDates3.PackStart(labels[8]);
			vboxUM.PackStart(hboxDates3);
			HBox hboxDates4 = new HBox ();
			hboxDates4.PackStart(labels[10]);
			hboxDates4.PackEnd(comboBoxes[2]);
			vboxUM.PackStart(hboxDates4);
			HBox hboxDates5 = new HBox ();
			hboxDates5.PackStart(labels[9]);
			hboxDates5.PackEnd(comboBoxes[3]);
			vboxUM.PackStart(hboxDates5);
			// This reads comboType.MinWidth, so it has to stay after the assignment that sets it.
			comboBoxes[0].MinWidth = comboBoxes[1].MinWidth = comboType.MinWidth;
			comboBoxes[2].MinWidth = comboBoxes[3].MinWidth = comboType.MinWidth;

			// Creating Frame Dependance Physique
			VBox vboxPhy = new VBox ();
			vboxPhy.MarginTop = 5;
			Frame framePhysique = new Frame(vboxPhy);
			framePhysique.Label = "Dépendance Physique";
			framePhysique.PaddingRight = 0;
			Label l = new Label("Habillage :");
			Label l1 = new Label("Déplacement :");
			Label l2 = new Label("Alimentation :");
			Label l3 = new Label("Continence :");
			Label l4 = new Label ();
			Table t = new Table ();
			t.DefaultRowSpacing = 3;
			t.Add(l, 0, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(sliders[0], 1, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(l1, 0, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(sliders[1], 1, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(l2, 0, 2, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(sliders[2], 1, 2, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(l3, 0, 3, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(sliders[3], 1, 3, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			// Row 4 shows the physical score in labels[0] and, under the sliders, the text l4
			// marking positions 1 to 4.
			t.Add(labels[0], 0, 4, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			t.Add(l4, 1, 4, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			vboxPhy.PackStart (t);

			// Dependance Cognitive
			VBox vboxcog = new VBox();
			vboxcog.MarginTop = 5;
			Frame frameCognitive = new Frame(vboxcog);
			frameCognitive.Label = "Dépendance Cognitive";
			frameCognitive.PaddingRight = 0;
			Label z = new Label("Comportement :");
			Label z1 = new Label("Relation :");
			Label z2 = new Label();
			// Both dependency frames use the same tick legend text under their sliders.
			l4.Text = z2.Text = "1      2      3      4";
			l1.MarginRight = 10;
			Table tc = new Table();
			tc.DefaultRowSpacing = 3;
			tc.Add(z, 0, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tc.Add(sliders[4], 1, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tc.Add(z1, 0, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tc.Add(sliders[5], 1, 1, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tc.Add(labels[1], 0, 2, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tc.Add(z2, 1, 2, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			vboxcog.PackStart(tc);

			vboxMain.PackStart(frameUM);
			vboxMain.PackStart(framePhysique);
			vboxMain.PackStart(frameCognitive);
			return vboxMain;
		}

		/// <summary>
		/// initializeTables runs before the three tables are packed, so they show their headers
		/// even before any RHS is loaded. Horizontal scrolling is disabled and only vertical
		/// scrolling applies.
		/// </summary>
		private ScrollView initializeScrollTables()
		{
			VBox vboxScroll = new VBox ();
			vboxScroll.Spacing = 15;
			ScrollView scroll = new ScrollView(vboxScroll);
			scroll.MinHeight = 500;
			scroll.MinWidth = 565;
			scroll.HorizontalScrollPolicy = ScrollPolicy.Never;
			initializeTables ();
			vboxScroll.PackStart(tableDiag);
			vboxScroll.PackStart(tableCSARR);
			vboxScroll.PackStart(tableCCAM);
			return scroll;
		}

		/// <summary>
		/// Empties the three tables and their column lists, and puts back only their header rows.
		/// AddDiagRow, AddCSARRrow and AddCCAMRow use the counts of the lists as the row index.
		/// </summary>
		private void initializeTables()
		{
			//Clear
			tableDiag.Clear ();
			tableCCAM.Clear ();
			tableCSARR.Clear ();
			tableDiagCol1.Clear (); tableDiagCol2.Clear ();
			tableCSARRcol1.Clear (); tableCSARRcol2.Clear (); tableCSARRcol3.Clear (); tableCSARRcol4.Clear ();
			tableCSARRcol5.Clear (); tableCSARRcol6.Clear (); tableCSARRcol7.Clear (); tableCSARRcol8.Clear ();
			tableCCAMcol1.Clear (); tableCCAMcol2.Clear (); tableCCAMcol3.Clear (); tableCCAMcol4.Clear ();
			tableCCAMcol5.Clear (); tableCCAMcol6.Clear (); tableCCAMcol7.Clear ();
			// margin  and spacing
			tableCCAM.DefaultColumnSpacing = tableDiag.DefaultColumnSpacing = tableCSARR.DefaultColumnSpacing = 0;
			tableCCAM.DefaultRowSpacing = tableDiag.DefaultRowSpacing = tableCSARR.DefaultRowSpacing = 0;
			tableCCAM.BackgroundColor = tableDiag.BackgroundColor = tableCSARR.BackgroundColor = Colors.WhiteSmoke;
			// diag
			Label diagTitre = new Label();
			diagTitre.Markup = "<b> Diagnostics CIM10</b>";
			diagTitre.MinHeight = 20;
			Label labelDiagTable1 = new Label("Type");
			labelDiagTable1.MinWidth = 60;
			// The title sits at column 0, row 0, and expands horizontally, so the code column
			// takes the spare width; data rows start at row 1.
			tableDiag.Add (diagTitre, 0, 0, 1, 1, true, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableDiag.Add(labelDiagTable1, 1, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableDiag.MarginTop = 10;
			//csarr
			Label csarrTitre = new Label();
			csarrTitre.Markup = "<b> Actes CSARR</b>";
			csarrTitre.MinHeight = 20;
			Label labelCSARRTable1 = new Label("Mod.");
			labelCSARRTable1.TooltipText = "Modulateur ou étape";
			labelCSARRTable1.MinWidth = 40;
			Label labelCSARRTable2 = new Label("P.");
			labelCSARRTable2.TooltipText = "Pondération";
			labelCSARRTable2.MinWidth = 20;
			Label labelCSARRTable3 = new Label("Intervenant");
			Label labelCSARRTable4 = new Label("NbInt");
			labelCSARRTable4.TooltipText = "Nombre d'intervenant";
			Label labelCSARRTable5 = new Label("NbPat");
			labelCSARRTable5.TooltipText = "Nombre de patient";
			Label labelCSARRTable6 = new Label("NbRéa");
			labelCSARRTable6.TooltipText = "Nombre de réalisation";
			Label labelCSARRTable7 = new Label("Date");
			labelCSARRTable7.TooltipText = "Date réalisation";
			// The headers occupy columns 1 to 7, matching the widgets that AddCSARRrow places in
			// the same columns.
			tableCSARR.Add(csarrTitre, 0, 0, 1, 1, true, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable1, 1, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable2, 2, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable3, 3, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable4, 4, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable5, 5, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable6, 6, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(labelCSARRTable7, 7, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			//ccam
			Label ccamTitre = new Label();
			ccamTitre.Markup = "<b> Actes CCAM</b>";
			ccamTitre.MinHeight = 20;
			Label labelCCAMtable1 = new Label("Ext");
			Label labelCCAMtable2 = new Label("Pondé");
			Label labelCCAMtable3 = new Label("Activ");
			Label labelCCAMtable4 = new Label("Phas");
			Label labelCCAMtable5 = new Label("NbR");
			Label labelCCAMtable6 = new Label("Date");
			tableCCAM.Add (ccamTitre, 0, 0, 1, 1, true, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(labelCCAMtable1, 1, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(labelCCAMtable2, 2, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(labelCCAMtable3, 3, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(labelCCAMtable4, 4, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(labelCCAMtable5, 5, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(labelCCAMtable6, 6, 0, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
		}

		/// <summary>
		/// Fills the GME and GMT block from the grouping of the given RHS. For full hospitalisation
		/// the heading is stay-level, and the scores come from the first RHS together with the
		/// stay's RR points; otherwise they come from rhs itself. labels[3] gets its opening bold
		/// tag here and is closed once the GME and GMT code are appended.
		/// </summary>
		private void updateInfoGroupage(RHS rhs)
		{
			if (model.Séjour.TypeHospi == TypeHospitalisation.Complète) {
				labels [3].Markup = "<b>GME du séjour :  ";
				labels [5].TooltipText = "Scores du 1er RHS et points RR du séjour";
				labels [5].Text = "Score physique = " + model.Séjour.RHS [0].ScorePhysique ().ToString () + 
					"     Score cognitif = " + model.Séjour.RHS [0].ScoreCognitif ().ToString () +
					"     Points RR = " + model.Séjour.ScoreRR ().ToString ();
			} else {
				labels [3].Markup = "<b>GME du RHS :  ";
				labels [5].TooltipText = "Scores et points de RR du RHS";
				labels [5].Text = "Score physique = " + rhs.ScorePhysique ().ToString () + 
					"     Score cognitif = " + rhs.ScoreCognitif ().ToString () +
					"     Points RR = " + rhs.ScoreRR ().ToString ();

			}
			// An RHS imported ungrouped has no grouping: no GME, GMT 0 and no return code.
			Groupage groupage = rhs.Groupage ?? new Groupage ();
			Models.InfosGMT infosGMT = model.GetInfosGMT (groupage.GMT);
			// The GMT code is padded to four digits, so 12 shows as 0012.
			labels [3].Markup += groupage.GME + "            GMT facturé :  " + infosGMT.Code.ToString ().PadLeft (4, '0') + "</b>";
			// labels[11] shows a non-zero return code and is emptied for a return code of 0.
			if (groupage.CodeRetour != 0) {
				labels [11].Text = "Code retour: " + groupage.CodeRetour.ToString () + " - " + model.GetLibCodeRetour (groupage.CodeRetour);
			} else {
				labels [11].Text = "";
			}
			// A GMT code of 0 empties the label, zone and tariff lines.
			if (infosGMT.Code == 0) {
				labels [4].TooltipText = null;
				labels [4].Text = labels [12].Text = labels [13].Text = labels [14].Text = labels [15].Text = labels [16].Text = "";
			} else {
				// Long labels are shortened to 100 characters. For a 120-character label, the
				// first 90 characters, an ellipsis and the last 9 characters are shown, with the
				// full text as tooltip.
				if (infosGMT.Libellé.Length > 100) {
					labels [4].TooltipText = infosGMT.Libellé;
					labels [4].Text = infosGMT.Libellé.Substring (0, 90) + "…" + infosGMT.Libellé.Substring (infosGMT.Libellé.Length - 9);
				} else {
					labels [4].TooltipText = null;
					labels [4].Text = infosGMT.Libellé;
				}
				// A zone start of 0 is shown as a flat rate without tariff zones, and the zone end
				// value is then not displayed.
				if (infosGMT.DébutZoneForfaitaire == 0) {
					labels [12].Text = "Forfait sans zones de tarification";
				} else {
					labels [12].Text = "Zone forfaitaire entre " + infosGMT.DébutZoneForfaitaire + " et " + 
					infosGMT.FinZoneForfaitaire + " journées de présence";
				}
				// The C format uses the currency of the current culture.
				labels [13].Text = string.Format ("Tarif zone forfaitaire :  {0:C}", infosGMT.TarifZoneForfaitaire);
				labels [14].Text = string.Format ("Tarif zone basse :  {0:C}", infosGMT.TarifZoneBasse);
				labels [15].Text = string.Format ("Supplément zone haute :  {0:C}", infosGMT.SupplémentZoneHaute);
				labels [16].Text = string.Format ("Supplément zone basse :  {0:C}", infosGMT.SupplémentZoneBasse);
			}
			// Average amount billed per day of attendance. A Tarif of 3000 over 20 days present
			// gives 150 per day; a stay with no day present yet gives 0.
			double forfaitJour = model.Séjour.NbJoursPresent () == 0 ? 0 : model.Séjour.Tarif / model.Séjour.NbJoursPresent ();
			labels [6].Markup = string.Format ("<b>Total facturé :  {0:C2} </b> soit {1:C2} par jour", model.Séjour.Tarif, forfaitJour);
		}

		/// <param name="annee">Annee.</param>
		/// <param name="semaine">Semaine.</param>
		public void SelectRHS(int annee, int semaine)
		{
			int index = 0;
			if (annee > 0 && semaine > 0) {
				foreach (RHS rhs in model.Séjour.RHS) {
					if (rhs.Annee == annee && rhs.Semaine == semaine) {
						break;
					}
					index++;
				}
			}
			calendarList.SelectRow (index);
		}

		/// <summary>
		/// index is a calendar row and must be a valid position in model.Séjour.RHS. For full
		/// hospitalisation the grouping block is filled only while labels[3] is still empty, that
		/// is on the first load, because it then shows stay-level values; other types refresh it
		/// for each RHS.
		/// </summary>
		private void loadRHS(int index)
		{
			RHS rhs = model.Séjour.RHS [index];
			if (model.Séjour.TypeHospi != TypeHospitalisation.Complète || string.IsNullOrEmpty (labels [3].Markup)) {
				updateInfoGroupage (rhs);
			}
			labels [2].Markup = "<b>RHS n° " + (index + 1) + " / " + 
					model.Séjour.RHS.Count + "</b>";
			textEntries[0].Text = rhs.UM;
			comboType.SelectedText = ItemStartWith (rhs.Autorisation, model.Autorisations);
			checkLitsoins.Active = rhs.LitSoinPalliatif;
			labels[7].Text = "Entré le " + rhs.DateEntree.ToShortDateString();
			comboBoxes [0].SelectedText = ItemStartWith (rhs.ModeEntree, model.ModesEntree);
			comboBoxes [1].SelectedText = ItemStartWith (rhs.Provenance, model.Provenances);

			// An exit date of DateTime.MinValue means the RHS has no exit, and the exit date, mode
			// and destination widgets are then hidden.
			if (rhs.DateSortie == DateTime.MinValue) {
				labels[9].Visible = false;
				labels[8].Visible = false;
				labels[10].Visible = false;
				comboBoxes [2].Visible = false;
				comboBoxes [3].Visible = false;
			} else {
				labels[9].Visible = true;
				labels[8].Visible = true;
				labels[10].Visible = true;
				comboBoxes [2].Visible = true;
				comboBoxes [3].Visible = true;
				labels [8].Text = "Sortie le " + rhs.DateSortie.ToShortDateString (); ;
				comboBoxes [2].SelectedText = ItemStartWith (rhs.ModeSortie, model.ModesSortie);
				comboBoxes [3].SelectedText = ItemStartWith (rhs.Destination, model.Destinations);
			}
			// The slider values are set before SlidersPhyChanged is called, so the score label
			// matches the loaded RHS at once.
			sliders [0].Value = rhs.DependanceHabillage;
			sliders [1].Value = rhs.DependanceDeplacement;
			sliders [2].Value = rhs.DependanceAlimentation;
			sliders [3].Value = rhs.DependanceContinence;
			SlidersPhyChanged ();
			sliders [0].ValueChanged += SlidersPhyChanged;
			sliders [1].ValueChanged += SlidersPhyChanged;
			sliders [2].ValueChanged += SlidersPhyChanged;
			sliders [3].ValueChanged += SlidersPhyChanged;
			sliders [4].Value = rhs.DependanceComportement;
			sliders [5].Value = rhs.DependanceRelation;
			SlidersCogChanged ();
			sliders [5].ValueChanged += SlidersCogChanged;
			sliders [4].ValueChanged += SlidersCogChanged;
			// Removes the rows of the previous RHS, so the tables are rebuilt from their headers
			// on each selection.
			initializeTables ();
			// Each code is shown as "code - label" when the CIM10 dictionary has it, and as the
			// bare code otherwise.
			AddDiagRow (model.Cim10.ContainsKey(rhs.FPP) ? rhs.FPP + " - " + 
				model.Cim10[rhs.FPP] : rhs.FPP, "FPP");
			AddDiagRow (model.Cim10.ContainsKey(rhs.MMP) ? rhs.MMP + " - " +
				model.Cim10[rhs.MMP] : rhs.MMP, "MMP");
			if (!string.IsNullOrEmpty (rhs.AE)) {
				AddDiagRow (model.Cim10.ContainsKey(rhs.AE) ? rhs.AE + " - " +
				model.Cim10[rhs.AE] : rhs.AE, "AE");
			}
			foreach (string txt in rhs.Diagnostics) {
				AddDiagRow (model.Cim10.ContainsKey(txt) ? txt + " - " +
					model.Cim10[txt] : txt, "DAS");
			}
			// Each table ends with one empty row for new input; typing into it appends the next
			// empty row.
			AddDiagRow ();
			foreach (ActeCSARR acte in rhs.ActesCSARR) {
				// The modulator column receives the five modulator fields joined in this order.
				AddCSARRrow (model.Csarr.ContainsKey(acte.Code) ? acte.Code + " - " + model.Csarr[acte.Code] : acte.Code, 
					acte.ModulateurLieu + acte.ModulateurPatient1 + acte.ModulateurPatient2 + acte.Appareillage + acte.ExtDoc,
					acte.Ponderation(),
					acte.Intervenant, acte.NbIntervenant, acte.NbPatient, acte.NbRealisation, acte.DateRealisation);
			}
			// The blank CSARR row defaults to intervenant 88, a count of 1 for each spin, and the
			// RHS entry date.
			AddCSARRrow ("", "", 0, 88, 1, 1, 1, rhs.DateEntree);
			foreach (ActeCCAM acte in rhs.ActesCCAM) {
				// Codes are looked up with "-00" removed, so a code ending in -00 is found under
				// its bare form.
				string codeCCAM = acte.Code.Replace("-00", "");
				AddCCAMRow (model.Ccam.ContainsKey(codeCCAM) ? codeCCAM + " - " + model.Ccam[codeCCAM] : codeCCAM, 
					acte.ExtDoc.ToString (),
					acte.Ponderation(),
					acte.Activite, acte.Phase, acte.NbRealisation, acte.DateRealisation);
			}
			AddCCAMRow ("", "", 0, 0, 0, 0, rhs.DateEntree);
		}

		/// <summary>
		/// Sums the four physical sliders, giving 4 to 16; for 2, 3, 1 and 4 the label reads "score
		/// = 10". The default arguments allow a direct call as well as use as a ValueChanged
		/// handler.
		/// </summary>
		private void SlidersPhyChanged(object sender=null, EventArgs e=null)
		{
			labels [0].Markup = "score = " + (sliders [0].Value + sliders [1].Value + sliders [2].Value + sliders [3].Value);
		}
		/// <summary>
		/// Sums sliders 4 and 5, giving 2 to 8.
		/// </summary>
		private void SlidersCogChanged(object sender=null, EventArgs e=null)
		{
			labels [1].Markup = "score = " + (sliders [4].Value + sliders [5].Value);
		}

		/// <summary>
		/// Attached to every diagnosis code entry, but it only acts when the last row's entry is
		/// non-empty. Typing in the trailing blank row therefore adds a new one, while editing
		/// earlier rows does not.
		/// </summary>
		private void AddDiagEntries(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (tableDiagCol1 [tableDiagCol1.Count - 1].Text)) {
				AddDiagRow ();
			}
		}

		/// <summary>
		/// Adds one diagnosis row. An empty type is chosen from the row's position: first row FPP,
		/// second MMP, third AE, later rows DAS. After loadRHS adds FPP and MMP with no AE and no
		/// DAS, the blank row is third and gets AE.
		/// </summary>
		private void AddDiagRow(string code="", string type="")
		{
			AutoCompleteTextBox atc = new AutoCompleteTextBox (model.Cim10);
			// The text is set before the Changed handler is attached, so filling a row from the
			// RHS does not append an extra blank row.
			atc.TextEntry.Text = code;
			atc.TextEntry.Changed += AddDiagEntries;
			tableDiagCol1.Add (atc.TextEntry);

			ComboBox combo = new ComboBox ();
			foreach(string d in model.DiagTypes) {
				combo.Items.Add (d);
			}
			if (string.IsNullOrEmpty (type)) {
				type = "DAS";
				switch (tableDiagCol2.Count)
				{
				case 0:
					type = "FPP";
					break;
				case 1:
					type = "MMP";
					break;
				case 2:
					type = "AE";
					break;
				}
			}
			combo.SelectedText = type;
			tableDiagCol2.Add (combo);

			// The row index is the list count after adding, so the first data row goes in row 1,
			// below the headers.
			tableDiag.Add(atc, 0, tableDiagCol1.Count, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableDiag.Add(combo, 1, tableDiagCol2.Count, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
		}

		/// <summary>
		/// Applies the same rule as AddDiagEntries. A row added here is dated with the stay's start
		/// date, while loadRHS dates its blank row with the RHS entry date.
		/// </summary>
		private void AddCSARRentries(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (tableCSARRcol1 [tableCSARRcol1.Count - 1].Text)) {
				AddCSARRrow ("", "", 0, 88, 1, 1, 1, model.Séjour.DateDebut);
			}
		}

		/// <summary>
		/// Adds one CSARR row across eight columns. Each widget is registered in its column list
		/// first, so the list count gives the row index.
		/// </summary>
		private void AddCSARRrow(string code, string module, int ponderation, int intervenant, int nbIntervenant, int nbPatient, int nbRealisation, DateTime date)
		{
			AutoCompleteTextBox atc = new AutoCompleteTextBox (model.Csarr);
			atc.TextEntry.Text = code;
			atc.TextEntry.Changed += AddCSARRentries;
			tableCSARRcol1.Add (atc.TextEntry);
			
			ComboBox combo = new ComboBox ();
			// The empty first item lets a row have no modulator.
			combo.Items.Add ("");
			combo.Items.Add ("ZV");
			combo.Items.Add ("ME");
			combo.Items.Add ("QM");
			combo.Items.Add ("TF");
			combo.Items.Add ("RW");
			combo.Items.Add ("HW");
			combo.Items.Add ("LJ");
			combo.Items.Add ("XH");
			combo.Items.Add ("EZ");
			combo.SelectedText = module;
			combo.SelectionChanged += delegate (object s, EventArgs e) {
				tableCSARR.Show();
			};
			tableCSARRcol2.Add (combo);
			
			Label pond = new Label (ponderation.ToString ());
			pond.BackgroundColor = Colors.White;
			pond.MarginTop = pond.MarginBottom = 1;
			pond.TextAlignment = Alignment.Center;
			tableCSARRcol3.Add (pond);

			ComboBoxEntry combox = new ComboBoxEntry ();
			combox.MinWidth = 60;
			foreach(string a in model.Intervenants) {
				combox.Items.Add (a);
			}
			// Selects the first intervenant item ending with the number's text, for example the
			// one ending in 88 for the default. When nothing matches, the bare number is shown.
			combox.SelectedText = ItemEndWith (intervenant.ToString (), model.Intervenants);
			tableCSARRcol4.Add (combox);
			
			SpinButton spin1 = new SpinButton ();
			spin1.Digits = 0;
			spin1.MinimumValue = 1;
			spin1.MaximumValue = 99;
			spin1.IncrementValue = 1;
			spin1.Value = nbIntervenant;
			tableCSARRcol5.Add (spin1);
			
			SpinButton spin2 = new SpinButton ();
			spin2.Digits = 0;
			spin2.MinimumValue = 1;
			spin2.MaximumValue = 99;
			spin2.IncrementValue = 1;
			spin2.Value = nbPatient;
			tableCSARRcol6.Add(spin2);

			SpinButton spin3 = new SpinButton ();
			spin3.Digits = 0;
			spin3.MinimumValue = 1;
			spin3.MaximumValue = 99;
			spin3.IncrementValue = 1;
			spin3.Value = nbRealisation;
			tableCSARRcol7.Add(spin3);

			Label datelabel = new Label (date.ToShortDateString());
			datelabel.BackgroundColor = Colors.White;
			datelabel.MarginTop = datelabel.MarginBottom = 1;
			tableCSARRcol8.Add (datelabel);

			int i = tableCSARRcol1.Count;
			tableCSARR.Add(atc, 0, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(combo, 1, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(pond, 2, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(combox, 3, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(spin1, 4, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(spin2, 5, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(spin3, 6, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCSARR.Add(datelabel, 7, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
		}

		private void AddCCAMentries(object sender, EventArgs e)
		{
			if (!string.IsNullOrEmpty (tableCCAMcol1 [tableCCAMcol1.Count - 1].Text)) {
				AddCCAMRow ("", "", 0, 0, 0, 0, model.Séjour.DateDebut);
			}
		}

		/// <summary>
		/// Adds one CCAM row across seven columns. The date here is an editable text entry, unlike
		/// the CSARR date label.
		/// </summary>
		private void AddCCAMRow(string code, string extension, int ponderation, int activite, int phase, int nbRealisation, DateTime date)
		{
			AutoCompleteTextBox atc = new AutoCompleteTextBox (model.Ccam);
			atc.TextEntry.Text = code;
			atc.TextEntry.Changed += AddCCAMentries;
			tableCCAMcol1.Add (atc.TextEntry);
			
			ComboBox combo = new ComboBox ();
			combo.SelectedText = extension;
			tableCCAMcol2.Add (combo);
			
			// The spin ranges are 0 to 300 for weighting, 0 to 5 for activity, 0 to 3 for phase
			// and 1 to 99 for realisations.
			SpinButton spin1 = new SpinButton ();
			spin1.Digits = 0;
			spin1.MinimumValue = 0;
			spin1.MaximumValue = 300;
			spin1.Value = ponderation;
			spin1.IncrementValue = 1;
			tableCCAMcol3.Add (spin1);
			
			SpinButton spin2 = new SpinButton ();
			spin2.Digits = 0;
			spin2.MinimumValue = 0;
			spin2.MaximumValue = 5;
			spin2.IncrementValue = 1;
			spin2.Value = activite;
			tableCCAMcol4.Add(spin2);
			
			SpinButton spin3 = new SpinButton ();
			spin3.Digits = 0;
			spin3.MinimumValue = 0;
			spin3.MaximumValue = 3;
			spin3.IncrementValue = 1;
			spin3.Value = phase;
			tableCCAMcol5.Add(spin3);
			
			SpinButton spin4 = new SpinButton ();
			spin4.Digits = 0;
			spin4.MinimumValue = 1;
			spin4.MaximumValue = 99;
			spin4.IncrementValue = 1;
			spin4.Value = nbRealisation;
			tableCCAMcol6.Add(spin4);
			
			TextEntry datentry = new TextEntry ();
			datentry.PlaceholderText = "jj/mm/aaaa";
			datentry.Text = date.ToShortDateString();
			tableCCAMcol7.Add(datentry);

			int i = tableCCAMcol1.Count;
			tableCCAM.Add(atc, 0, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(combo, 1, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(spin1, 2, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(spin2, 3, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(spin3, 4, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(spin4, 5, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
			tableCCAM.Add(datentry, 6, i, 1, 1, false, false, WidgetPlacement.Center, WidgetPlacement.Center, -1, -1, -1, -1, -1);
		}

		private void calendarList_SelectionChanged (object sender, EventArgs e)
		{
			ListView view = (ListView)sender;
			// The wait cursor is shown while the RHS loads and is reset afterwards.
			view.Cursor = CursorType.Wait;

			// A selection cleared (Ctrl+click on the selected week) leaves the panels as they are.
			if (view.SelectedRow >= 0) loadRHS (view.SelectedRow);

			view.Cursor = CursorType.Arrow;
		}

		/// <summary>
		/// retourne l'item de array dont le text commence par firstText sinon text
		/// </summary>
		static public string ItemStartWith(string text, string[] array)
		{
			// Returns the first item in array order that starts with text. Every string starts
			// with the empty string, so an empty text returns the first item.
			foreach (string s in array) {
				if (s.StartsWith (text)) {
					return s;
				}
			}
			return text;
		}
		/// <summary>
		/// Compares only the first character of each item, and returns the character itself as a
		/// string when none matches.
		/// </summary>
		static public string ItemStartWith(char firstChar, string[] array)
		{
			foreach (string s in array) {
				if (s[0] == firstChar) {
					return s;
				}
			}
			return firstChar.ToString();
		}
		/// <summary>
		/// Returns the first item in array order that ends with text, or text itself when none
		/// does.
		/// </summary>
		static public string ItemEndWith(string text, string[] array)
		{
			foreach (string s in array) {
				if (s.EndsWith (text)) {
					return s;
				}
			}
			return text;
		}
    }
}
