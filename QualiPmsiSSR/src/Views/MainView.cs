/*
 * Builds and runs the main window of the SSR workspace. It is a tabbed notebook with a summary
 * page, patient, séjour and RHS grids, and a quality-control page, plus a menu whose actions
 * mostly go to the static Controller. The constructor fills the shared widget arrays first, then
 * lays out every tab, then fills the filter menu and the summary from MainModel. The patient and
 * séjour grids load lazily the first time the mouse enters their tab, and a null DataSource marks
 * a grid as not yet loaded; LoadListViews rebinds them after a filter change. Switching or
 * deleting a filter goes through Controller.InstanceFilter and then refreshes title, menu, summary
 * and grids in that order, while double-clicks pass a séjour's FINESS, number and optionally year
 * and week to Controller.OpenSejour.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xwt;
using Xwt.Drawing;
using QualiPmsiSSR.Models;

namespace QualiPmsiSSR.Views
{
    /// <summary>
    /// The fixed-size arrays below are addressed by hard-coded index throughout, so what an index
    /// means is set by where that element is packed.
    /// </summary>
    public class MainView : Window
    {
        /// <summary>
        /// Address opened by the help menu's bug-report item through the desktop opener.
        /// </summary>
        private const string URL_BUG_TRACKER = "https://tracker.example/ssr/issues/new";
        /// <summary>
        /// Title without the filter suffix. LoadFilter rebuilds the title from it, so filter names
        /// never pile up when the filter is loaded again.
        /// </summary>
        readonly string beginTitle;
        readonly Notebook notebook = new Notebook();
        /// <summary>
        /// Index 0 is the patient grid, 1 the séjour grid and 2 the RHS result grid.
        /// </summary>
        readonly ListView[] listViews = new ListView[3];
        readonly VBox boxResumeHospi;
        /// <summary>
        /// Supplies summary statistics, grid data sources, the column fields whose Index values the
        /// handlers read, and the WHERE fragments for the RHS search.
        /// </summary>
        readonly MainModel model;
        /// <summary>
        /// Sex selector of the patient search. Item 0 is blank, and the search treats it as "not
        /// chosen".
        /// </summary>
        readonly ComboBox comboSexe = new ComboBox();
        /// <summary>
        /// Slots map to fields by index: 0 is the patient postal code, 1 the séjour search, 5 to 18
        /// the RHS criteria, and 19 the birth date.
        /// </summary>
        readonly TextEntry[] textEntries = new TextEntry[20];
        /// <summary>
        /// Value cells of the summary page, packed once in initializeResume and rewritten in place
        /// by LoadRésumé: 1 to 4 whole-base figures, 5 to 7 filtered figures, 8 to 21 GMT/GME
        /// counts and tariffs, 0 the total GMT tariff.
        /// </summary>
        readonly Label[] labels = new Label[22];
        /// <summary>
        /// Kept as a field because LoadFilter clears and refills its submenu on every call.
        /// </summary>
        readonly MenuItem menuFilter = new MenuItem();

        public MainView(MainModel mainModel, QualityControlModel qualityControlModel)
        {
            this.model = mainModel;

            Icon = Program.Icon;
            // beginTitle keeps this base title so later filter suffixes can be added to it afresh.
            Title = beginTitle = "QualiPMSI SSR  -  " + mainModel.BaseNomDatabase;
            // The window is the primary screen's size less 40 px in width and 120 px in height.
            // With X at 20 this leaves 20 px on each side, e.g. a 1920 px screen gives a 1880 px
            // window.
            this.Width = Desktop.PrimaryScreen.Bounds.Size.Width - 40;
            this.Height = Desktop.PrimaryScreen.Bounds.Size.Height - 120;
            X = 20;
            Y = 50;
            PaddingTop = PaddingLeft = PaddingRight = PaddingBottom = 2;
            // Same handler as the Quitter menu item, so closing the window and quitting from the
            // menu take the same path.
            CloseRequested += Controller.MainView_CloseRequested;

            // All three arrays must be filled before any initialize method runs, because those
            // methods pack and configure elements by index and would otherwise get null.
            for (var i = 0; i < labels.Length; ++i)
            {
                labels[i] = new Label();
            }

            for (var i = 0; i < textEntries.Length; ++i)
            {
                textEntries[i] = new TextEntry();
                textEntries[i].MinHeight = 20;
            }

            for (var i = 0; i < listViews.Length; i++)
            {
                listViews[i] = new ListView();
            }

            initializeMenu();
            var vBoxResume = initializeResume();
            // The per-hospitalisation-type blocks go here. Keeping them apart from the fixed
            // summary lets LoadRésumé clear and refill them alone, with the same spacing.
            boxResumeHospi = new VBox();
            boxResumeHospi.Spacing = vBoxResume.Spacing;
            boxResumeHospi.MarginTop = 0;
            var boxCentre = new VBox();
            boxCentre.PackStart(vBoxResume);
            boxCentre.PackStart(boxResumeHospi);

            // Icons are read from the icons folder under Program.Directory and scaled down for the
            // left column.
            var imageView = new ImageView(Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "HospitalBuilding1.png")).Scale(0.4));
            var imageView2 = new ImageView(Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "Questionnaire.png")).Scale(0.5));
            imageView.VerticalPlacement = WidgetPlacement.Start;
            imageView2.HorizontalPlacement = WidgetPlacement.Center;
            imageView.MarginTop = imageView.MarginLeft = imageView.MarginRight = imageView2.MarginLeft = imageView2.MarginRight = 20;
            imageView.MarginBottom = 40;

            var boxGauche = new VBox();
            boxGauche.PackStart(imageView);
            boxGauche.PackStart(imageView2);

            var boxPrincipale = new HBox();
            boxPrincipale.PackStart(boxGauche);
            boxPrincipale.PackStart(boxCentre);
            // Tab order matters: listSejourSelectRows jumps to index 2, which is the Séjours tab
            // only while the pages are added in this order.
            notebook.Add(boxPrincipale, "          Résumé          ");
            notebook.Add(initializePatient(), "          Patients          ");
            notebook.Add(initializeSéjour(), "          Séjours          ");
            notebook.Add(initializeRHS(), "          RHS          ");
            notebook.Add(new QualityControlView(qualityControlModel), "          Contrôle qualité          ");
            notebook.TabOrientation = NotebookTabOrientation.Top;

            Content = notebook;

            // Both calls need the widgets built above. LoadFilter fills the submenu created in
            // initializeMenu, and LoadRésumé writes into the labels packed by initializeResume.
            LoadFilter();
            LoadRésumé();
        }

        /// <summary>
        /// Builds the menu bar with file, options, filter and help menus. Most items forward to
        /// Controller handlers; only the filter submenu is left empty here.
        /// </summary>
        void initializeMenu()
        {
            var menu = new Menu();

            var menuFile = new MenuItem("Fichier");
            menuFile.SubMenu = new Menu();
            menu.Items.Add(menuFile);

            var miNewDb = new MenuItem("Créer une nouvelle base de travail SSR");
            miNewDb.Clicked += Controller.MainView_MenuCreateDB_Clicked;
            menuFile.SubMenu.Items.Add(miNewDb);

            var miImport = new MenuItem("Importer un fichier RHS dans la base");
            menuFile.SubMenu.Items.Add(miImport);
            miImport.Clicked += Controller.MainView_Import_Clicked;

            var miExport = new MenuItem("Exporter au format RHS");
            menuFile.SubMenu.Items.Add(miExport);
            miExport.Clicked += Controller.MainView_Export_Clicked;

            menuFile.SubMenu.Items.Add(new SeparatorMenuItem());
            var miQuit = new MenuItem("Quitter");
            miQuit.Clicked += Controller.MainView_CloseRequested;
            menuFile.SubMenu.Items.Add(miQuit);

            var miOptions = new MenuItem("Options");
            miOptions.SubMenu = new Menu();
            menu.Items.Add(miOptions);

            var miDb = new MenuItem("Base de travail");
            miDb.Clicked += Controller.MainView_BaseOption_Clicked;
            miOptions.SubMenu.Items.Add(miDb);

            var miApp = new MenuItem("Application");
            miApp.Clicked += Controller.MainView_AppOption_Clicked;
            miOptions.SubMenu.Items.Add(miApp);

            // Only the empty submenu is attached here. Its items depend on the saved filters and
            // are built by LoadFilter.
            menuFilter.SubMenu = new Menu();
            menuFilter.Label = "Filtre";
            menu.Items.Add(menuFilter);

            var miAide = new MenuItem("Aide");
            miAide.SubMenu = new Menu();
            menu.Items.Add(miAide);

            var miAbout = new MenuItem("A propos...");
            miAbout.Clicked += Controller.MainView_MenuAbout_Clicked;
            miAide.SubMenu.Items.Add(miAbout);

            var miBugTracker = new MenuItem("Signaler un bug");
            miBugTracker.Clicked += delegate
            {
                // Mono hands no address to the desktop by itself: its opener is called by name.
                Process.Start("xdg-open", URL_BUG_TRACKER);
            };
            miAide.SubMenu.Items.Add(miBugTracker);
            MainMenu = menu;
        }

        /// <summary>
        /// Rebuilds the filter menu from scratch: modify, an optional delete, new, then one item
        /// per other saved filter. It runs at start-up and after every filter switch or deletion.
        /// </summary>
        public void LoadFilter()
        {
            // The title is updated only when the current filter has a name. With an empty name it
            // keeps its previous text.
            if (!string.IsNullOrEmpty(Controller.InstanceFilter.Name))
            {
                Title = beginTitle + "  -  Filtre: " + Controller.InstanceFilter.Name;
            }
            
            var otherFilters = Controller.InstanceFilter.GetOtherFilters();
            // Clearing first keeps repeated calls from stacking duplicate items.
            menuFilter.SubMenu.Items.Clear();

            var modifyFilter = new MenuItem("Modifier le filtre actuel");
            modifyFilter.Clicked += Controller.MainView_ModifyFilter_Clicked;
            menuFilter.SubMenu.Items.Add(modifyFilter);

            // Delete is offered only when at least one other filter exists, so the current filter
            // is never the last one left.
            if (otherFilters.Length > 0)
            {
                var delFilter = new MenuItem("Supprimer le filtre actuel");
                delFilter.Clicked += deleteFilter_Clicked;
                menuFilter.SubMenu.Items.Add(delFilter);
            }

            var newFilter = new MenuItem("Nouveau filtre");
            newFilter.Clicked += Controller.MainView_NewFilter_Clicked;
            menuFilter.SubMenu.Items.Add(newFilter);

            // The separator appears only when filter items follow it. For example, no other
            // filters gives exactly two items, modify and new.
            if (otherFilters.Length > 0)
            {
                menuFilter.SubMenu.Items.Add(new SeparatorMenuItem());
            }
            
            foreach (var item in otherFilters)
            {
                // The menu label is the filter name. `otherFilter_Clicked` reads it back from the
                // label to load the filter.
                var menuItem = new MenuItem(item);
                menuFilter.SubMenu.Items.Add(menuItem);
                menuItem.Clicked += otherFilter_Clicked;
            }
        }

        /// <summary>
        /// Deletes the current filter after confirmation. It then loads a filter by empty name and
        /// refreshes title, menu, summary and grids, in the same order as otherFilter_Clicked.
        /// </summary>
        void deleteFilter_Clicked(object sender, EventArgs e)
        {
            // Same rule as in LoadFilter, checked again at click time: with no other filter the
            // deletion is refused with an error.
            if (Controller.InstanceFilter.GetOtherFilters().Length == 0)
            {
                MessageDialogXP.ShowError("Impossible de supprimer le dernier filtre car vous devez toujours en utiliser un");
                return;
            }

            if (MessageDialogXP.Confirm("Voulez-vous vraiment supprimer le filtre: " + Controller.InstanceFilter.Name))
            {
                Controller.InstanceFilter.DeleteMe();
                // A filter is loaded before the refresh calls below, so they read the state of the
                // newly loaded filter and not the deleted one.
                Controller.InstanceFilter.Load(string.Empty);
                LoadFilter();
                LoadRésumé();
                LoadListViews();
            }
        }

        /// <summary>
        /// Switches to the filter named by the clicked item's label. Labels are the names set in
        /// LoadFilter, so a renamed item would load a different filter.
        /// </summary>
        void otherFilter_Clicked(object sender, EventArgs e)
        {
            var menuItem = (MenuItem)sender;
            Controller.InstanceFilter.Load(menuItem.Label);
            LoadFilter();
            LoadRésumé();
            LoadListViews();
        }

        /// <summary>
        /// Columns are cleared before each bind because the bind methods add every column again;
        /// without this the grids would show each column twice. The RHS grid is not touched here
        /// and keeps its last search until the next one.
        /// </summary>
        public void LoadListViews()
        {
            listViews[0].Columns.Clear();
            bindListViewPatient();
            listViews[1].Columns.Clear();
            bindListViewSéjour();
        }

        /// <summary>
        /// Refreshes the summary page from model.LoadStat. The two whole-base counts are written
        /// first, so they show even when the base is empty.
        /// </summary>
        public void LoadRésumé()
        {
            // Reset to enabled on every call, so a base that was empty on an earlier call becomes
            // usable once it has séjours.
            notebook.Sensitive = true;
            // Removes the type blocks from the previous call; they are rebuilt below from fresh
            // statistics.
            boxResumeHospi.Clear();
            model.LoadStat();
            labels[2].Text = model.BaseNbSejour.ToString();
            labels[3].Text = model.BaseNbRhs.ToString();

            // An empty base disables every tab and hands control to the controller. The remaining
            // labels keep whatever text they had.
            if (model.BaseNbSejour == 0)
            {
                this.notebook.Sensitive = false;
                Controller.MainView_NewEmptyBase();
                return;
            }

            // Several FINESS numbers are joined with commas and no spaces, e.g. two establishments
            // give "A,B".
            labels[1].Text = String.Join(",", model.BaseFiness);
            labels[4].Text = model.BasePremierRhs.ToShortDateString() + " - " + model.BaseDernierRhs.ToShortDateString();
            labels[5].Text = model.FiltreNbSejour.ToString();
            labels[6].Text = model.FiltreNombreRhs.ToString();

            // The count of RHS in error is appended only when it is positive, e.g. 120 RHS with 3
            // in error shows "120 dont 3 en erreur".
            if (model.FiltreNombreRhsErrone > 0)
            {
                labels[6].Text += " dont " + model.FiltreNombreRhsErrone + " en erreur";
            }

            labels[7].Text = model.FiltrePremierRhs.ToShortDateString() + " - " + model.FiltreDernierRhs.ToShortDateString();
            labels[8].Text = model.RecetteGmtDzf.ToString();
            // C0 formats as currency in the current culture, rounded to whole units, e.g. 1234.56
            // shows as 1235 with that culture's symbol and grouping.
            labels[9].Text = String.Format("{0:C0}", model.RecetteTarifDzf);
            labels[10].Text = model.RecetteGmtDzh.ToString();
            labels[11].Text = String.Format("{0:C0}", model.RecetteTarifDzh);
            labels[12].Text = model.RecetteGmtDzb.ToString();
            labels[13].Text = String.Format("{0:C0}", model.RecetteTarifDzb);
            labels[14].Text = model.RecetteNbGmeZeroJour.ToString();
            labels[15].Text = String.Format("{0:C0}", model.RecetteTarifGmeZeroJour);
            labels[16].Text = model.RecetteNbGmeNiveau1.ToString();
            labels[17].Text = String.Format("{0:C0}", model.RecetteTarifGmeNiveau1);
            labels[18].Text = model.RecetteNbGmeNiveau2.ToString();
            labels[19].Text = String.Format("{0:C0}", model.RecetteTarifGmeNiveau2);
            labels[20].Text = model.RecetteGmeSansGmtCorrespondant.ToString();
            labels[21].Text = model.RecetteTotalGmtFacture.ToString();
            labels[0].Text = String.Format("{0:C0}", model.RecetteTarifTotalGmt);
            // Type codes 1 to 4 are queried in turn and shown as complete, day, night and séance
            // hospitalisation. A block is added only when its type has at least one patient.
            var info = model.GetTypeHospiStats(1);

            if (info.NbPatient > 0)
            {
                addInfoTypeHospi(info, "Hospitalisations complètes");
            }

            info = model.GetTypeHospiStats(2);

            if (info.NbPatient > 0)
            {
                addInfoTypeHospi(info, "Hospitalisations partielles de jour");
            }

            info = model.GetTypeHospiStats(3);

            if (info.NbPatient > 0)
            {
                addInfoTypeHospi(info, "Hospitalisations partielles de nuit");
            }

            info = model.GetTypeHospiStats(4);

            if (info.NbPatient > 0)
            {
                addInfoTypeHospi(info, "Séances");
            }

            // Attaches the one-shot handler again, since onEnteredResume detaches itself after its
            // first call.
            this.boxResumeHospi.MouseEntered += this.onEnteredResume;
        }

        /// <summary>
        /// Appends one block to boxResumeHospi: a blue bold title and five rows that highlight on
        /// hover. The séjour and finished-séjour rows also show their tariff.
        /// </summary>
        void addInfoTypeHospi(InfosStat stat, string title)
        {
            // The title is set as Markup, so it is parsed as markup; LoadRésumé passes only fixed
            // titles.
            var label = new Label
            {
                TextColor = Colors.Blue,
                Markup = "<b>" + title + "</b>"
            };
            label.MarginTop = 9;

            var hBox1 = new HBox();
            var label1 = new Label("Nombre de patients");
            var label2 = new Label(stat.NbPatient.ToString());
            hBox1.PackStart(label1);
            hBox1.PackStart(label2);
            hBox1.MouseExited += this.hBox_OnMouseExited;
            hBox1.MouseEntered += this.hBox_OnMouseEntered;

            var hBox2 = new HBox();
            var label3 = new Label("Nombre de séjours");
            var label4 = new Label(stat.NbSejour.ToString());
            hBox2.PackStart(label3);
            hBox2.PackStart(label4);
            hBox2.PackStart(new Label(String.Format("{0:C0}", stat.TarifSejour)));
            hBox2.MouseExited += this.hBox_OnMouseExited;
            hBox2.MouseEntered += this.hBox_OnMouseEntered;

            var hBox6 = new HBox();
            var label7 = new Label("Nombre de séjours terminés");
            var label8 = new Label(stat.NbSejourFini.ToString());
            hBox6.PackStart(label7);
            hBox6.PackStart(label8);
            hBox6.PackStart(new Label(String.Format("{0:C0}", stat.TarifSejourFini)));
            hBox6.MouseExited += this.hBox_OnMouseExited;
            hBox6.MouseEntered += this.hBox_OnMouseEntered;

            var hBox3 = new HBox();
            var label5 = new Label("Nombre de RHS");
            hBox3.PackStart(label5);
            hBox3.PackStart(new Label(stat.NbRHS.ToString()));
            hBox3.MouseExited += this.hBox_OnMouseExited;
            hBox3.MouseEntered += this.hBox_OnMouseEntered;

            var hBox4 = new HBox();
            var label6 = new Label("Nombre de journées de présence");
            hBox4.PackStart(label6);
            hBox4.PackStart(new Label(stat.NbJour.ToString()));
            hBox4.MouseExited += hBox_OnMouseExited;
            hBox4.MouseEntered += hBox_OnMouseEntered;

            // Caption width 350 and margin 10 match initializeResume, so this block lines up with
            // the summary above it.
            label1.MinWidth = label3.MinWidth = label7.MinWidth = label5.MinWidth = label6.MinWidth = 350;
            label1.MarginLeft = label3.MarginLeft = label7.MarginLeft = label5.MarginLeft = label6.MarginLeft = 10;

            // Only the two rows that carry a tariff get a fixed count width, so their tariffs
            // start at the same position.
            label4.MinWidth = label8.MinWidth = 200;

            boxResumeHospi.PackStart(label);
            boxResumeHospi.PackStart(hBox1);
            boxResumeHospi.PackStart(hBox2);
            boxResumeHospi.PackStart(hBox6);
            boxResumeHospi.PackStart(hBox3);
            boxResumeHospi.PackStart(hBox4);
        }

        /// <summary>
        /// Builds the fixed summary section once. It packs elements of the labels array as value
        /// cells, so LoadRésumé only has to change their text.
        /// </summary>
        VBox initializeResume()
        {
            var label = new Label();
            label.TextColor = Colors.Blue;
            label.Markup = "<b>Informations sur toute la base de travail</b>";
            label.MarginTop = 10;

            var hBox1 = new HBox();
            var labelNumFiness = new Label("FINESS établissement(s)");
            hBox1.PackStart(labelNumFiness);
            hBox1.PackStart(labels[1]);
            hBox1.MouseExited += this.hBox_OnMouseExited;
            hBox1.MouseEntered += this.hBox_OnMouseEntered;

            var hBox2 = new HBox();
            var labelNbSejours = new Label("Nombre total de séjours");
            hBox2.PackStart(labelNbSejours);
            hBox2.PackStart(labels[2]);
            hBox2.MouseExited += this.hBox_OnMouseExited;
            hBox2.MouseEntered += this.hBox_OnMouseEntered;

            var hBox3 = new HBox();
            var labelNbRHS = new Label("Nombre total de RHS");
            hBox3.PackStart(labelNbRHS);
            hBox3.PackStart(labels[3]);
            hBox3.MouseExited += this.hBox_OnMouseExited;
            hBox3.MouseEntered += this.hBox_OnMouseEntered;

            var hBox4 = new HBox();
            var labelPeriodeRHS = new Label("Période de sortie des RHS");
            hBox4.PackStart(labelPeriodeRHS);
            hBox4.PackStart(labels[4]);
            hBox4.MouseExited += this.hBox_OnMouseExited;
            hBox4.MouseEntered += this.hBox_OnMouseEntered;

            // Mise en valeur de la table suivante
            var label2 = new Label();
            label2.Markup = "<b>Informations sur les séjours sélectionnés (filtre)</b>";
            label2.TextColor = Colors.Blue;
            label2.MarginTop = 30;

            var hBox5 = new HBox();
            var labelNbrSejours2 = new Label("Nombre de séjours");
            hBox5.PackStart(labelNbrSejours2);
            hBox5.PackStart(labels[5]);
            hBox5.MouseExited += this.hBox_OnMouseExited;
            hBox5.MouseEntered += this.hBox_OnMouseEntered;

            var hBox6 = new HBox();
            var labelNbrRHS2 = new Label("Nombre de RHS");
            hBox6.PackStart(labelNbrRHS2);
            hBox6.PackStart(labels[6]);
            hBox6.MouseExited += this.hBox_OnMouseExited;
            hBox6.MouseEntered += this.hBox_OnMouseEntered;

            var hBox7 = new HBox();
            var labelPeriodeRHS2 = new Label("Période de sortie des RHS");
            hBox7.PackStart(labelPeriodeRHS2);
            hBox7.PackStart(labels[7]);
            hBox7.MouseExited += this.hBox_OnMouseExited;
            hBox7.MouseEntered += this.hBox_OnMouseEntered;

            // Bloc GMT
            var hBox8 = new HBox();
            // Each GMT and GME row holds a count label and a tariff label: even index for the
            // count, the next odd index for the tariff. The last two rows differ.
            var style8 = new Label("GMT dans la zone forfaitaire");
            hBox8.PackStart(style8);
            hBox8.PackStart(labels[8]);
            hBox8.PackStart(labels[9]);
            hBox8.MouseExited += this.hBox_OnMouseExited;
            hBox8.MouseEntered += this.hBox_OnMouseEntered;

            var hBox9 = new HBox();
            var style9 = new Label("GMT dans la zone haute");
            hBox9.PackStart(style9);
            hBox9.PackStart(labels[10]);
            hBox9.PackStart(labels[11]);
            hBox9.MouseExited += this.hBox_OnMouseExited;
            hBox9.MouseEntered += this.hBox_OnMouseEntered;

            var hBox10 = new HBox();
            var style10 = new Label("GMT dans la zone basse");
            hBox10.PackStart(style10);
            hBox10.PackStart(labels[12]);
            hBox10.PackStart(labels[13]);
            hBox10.MouseExited += this.hBox_OnMouseExited;
            hBox10.MouseEntered += this.hBox_OnMouseEntered;

            var hBox11 = new HBox();
            var style11 = new Label("GME zéro jour");
            hBox11.PackStart(style11);
            hBox11.PackStart(labels[14]);
            hBox11.PackStart(labels[15]);
            hBox11.MouseExited += this.hBox_OnMouseExited;
            hBox11.MouseEntered += this.hBox_OnMouseEntered;

            var hBox12 = new HBox();
            var style12 = new Label("GME niveau 1");
            hBox12.PackStart(style12);
            hBox12.PackStart(labels[16]);
            hBox12.PackStart(labels[17]);
            hBox12.MouseExited += this.hBox_OnMouseExited;
            hBox12.MouseEntered += this.hBox_OnMouseEntered;

            var hBox13 = new HBox();
            var style13 = new Label("GME niveau 2");
            hBox13.PackStart(style13);
            hBox13.PackStart(labels[18]);
            hBox13.PackStart(labels[19]);
            hBox13.MouseExited += this.hBox_OnMouseExited;
            hBox13.MouseEntered += this.hBox_OnMouseEntered;

            var hBox14 = new HBox();
            // Count only, with no tariff cell.
            var style14 = new Label("GME sans GMT correspondant");
            hBox14.PackStart(style14);
            hBox14.PackStart(labels[20]);
            hBox14.MouseExited += this.hBox_OnMouseExited;
            hBox14.MouseEntered += this.hBox_OnMouseEntered;

            var hBox15 = new HBox();
            // The total row puts labels[0], which holds the total tariff, after the count in
            // labels[21].
            var style15 = new Label("Total GMT facturés");
            hBox15.PackStart(style15);
            hBox15.PackStart(labels[21]);
            hBox15.PackStart(labels[0]);
            hBox15.MouseExited += this.hBox_OnMouseExited;
            hBox15.MouseEntered += this.hBox_OnMouseEntered;

            // Mise en forme hiérarchique du menu de droite
            labelNumFiness.MarginLeft = labelNbSejours.MarginLeft = labelNbRHS.MarginLeft = labelPeriodeRHS.MarginLeft = labelNbrSejours2.MarginLeft = labelNbrRHS2.MarginLeft = labelPeriodeRHS2.MarginLeft = style8.MarginLeft = style9.MarginLeft = style10.MarginLeft = style11.MarginLeft = style12.MarginLeft = style13.MarginLeft = style14.MarginLeft = style15.MarginLeft = 10;
            // Captions share width 350, and counts followed by a tariff share width 200, so the
            // three-cell rows form aligned columns.
            labelNumFiness.MinWidth = labelNbSejours.MinWidth = labelNbRHS.MinWidth = labelPeriodeRHS.MinWidth = labelNbrSejours2.MinWidth = labelNbrRHS2.MinWidth = labelPeriodeRHS2.MinWidth = style8.MinWidth = style9.MinWidth = style10.MinWidth = style11.MinWidth = style12.MinWidth = style13.MinWidth = style14.MinWidth = style15.MinWidth = 350;
            labels[8].MinWidth = labels[10].MinWidth = labels[12].MinWidth = labels[14].MinWidth = labels[16].MinWidth = labels[18].MinWidth = labels[21].MinWidth = 200;

            var vBox = new VBox();
            vBox.Spacing = 2;
            vBox.MarginBottom = 0;

            vBox.PackStart(label);
            vBox.PackStart(hBox1);
            vBox.PackStart(hBox2);
            vBox.PackStart(hBox3);
            vBox.PackStart(hBox4);
            vBox.PackStart(label2);
            vBox.PackStart(hBox5);
            vBox.PackStart(hBox6);
            vBox.PackStart(hBox7);
            vBox.PackStart(hBox8);
            vBox.PackStart(hBox9);
            vBox.PackStart(hBox10);
            vBox.PackStart(hBox11);
            vBox.PackStart(hBox12);
            vBox.PackStart(hBox13);
            vBox.PackStart(hBox14);
            vBox.PackStart(hBox15);
            // One-shot handler: on the first mouse entry it calls Show and then detaches itself.
            vBox.MouseEntered += this.onEnteredResume;
            return vBox;
        }

        /// <summary>
        /// Builds the patient tab: a search bar above the patient grid. The grid is bound lazily by
        /// onEnteredPatient, and double-clicking a row opens that patient's séjours.
        /// </summary>
        VBox initializePatient()
        {
            listViews[0].HeadersVisible = true;
            listViews[0].GridLinesVisible = GridLines.Both;
            listViews[0].RowActivated += listPatient_RowDoubleClick;

            var labelSexe = new Label("Sexe :");

            comboSexe.MinWidth = 80;
            // The search compares the first character of the chosen item, the gender symbol, with
            // the first character of the grid's sex cell. So the blank item must stay at index 0.
            comboSexe.Items.Add("");
            comboSexe.Items.Add("♀ Féminin");
            comboSexe.Items.Add("♂ Masculin");

            var labelCodePostal = new Label("Code Postal :");
            var labelDateNaissance = new Label("Date de naissance :");
            var buttonSearch = new Button("Rechercher");
            var copyListView0 = new Button("Copier toutes les lignes pour Excel");

            //seulement pour la mac
            buttonSearch.HeightRequest = copyListView0.HeightRequest = 25;
            // Placeholder shows the expected day/month/year order, and losing focus reformats an
            // 8-character entry into it.
            textEntries[19].PlaceholderText = "JJ/MM/AAAA";
            textEntries[19].LostFocus += this.dateNaissance_LostFocus;

            comboSexe.MarginRight = textEntries[0].MarginRight = 20;

            var imageViewFemme = new ImageView(Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "GenderFemaleBody.png")).Scale(0.1));
            var imageViewHomme = new ImageView(Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "GenderMaleBody.png")).Scale(0.1));
            imageViewFemme.MarginLeft = 9;
            imageViewHomme.MarginRight = 20;

            var hBoxTop = new HBox();
            hBoxTop.PackStart(imageViewFemme);
            hBoxTop.PackStart(imageViewHomme);
            hBoxTop.PackStart(labelSexe);
            hBoxTop.PackStart(comboSexe);

            hBoxTop.PackStart(labelDateNaissance);
            hBoxTop.PackStart(textEntries[19]);
            hBoxTop.PackStart(labelCodePostal);
            hBoxTop.PackStart(textEntries[0]);
            hBoxTop.PackStart(buttonSearch);
            hBoxTop.PackEnd(copyListView0);

            var vBoxPrincipal = new VBox();
            vBoxPrincipal.PackStart(hBoxTop);
            vBoxPrincipal.PackStart(listViews[0], true);
            vBoxPrincipal.MouseEntered += this.onEnteredPatient;
            buttonSearch.Clicked += this.buttonSearchPatient_Clicked;
            // Passes the patient grid's columns and data source to the controller's clipboard
            // copy.
            copyListView0.Clicked += (sender, e) => Controller.CopyToClipboard(listViews[0].Columns, listViews[0].DataSource);
            return vBoxPrincipal;
        }

        /// <summary>
        /// Expands an 8-character entry into day/month/year by slicing 2, 2 and 4 characters, e.g.
        /// 01021990 becomes 01/02/1990. Any other length, including an already formatted
        /// 10-character date, is left as is, and the characters are not checked to be digits.
        /// </summary>
        void dateNaissance_LostFocus(object sender, EventArgs e)
        {
            var entry = (TextEntry)sender;

            if (entry.Text.Length == 8)
            {
                var jour = entry.Text.Substring(0, 2);
                var mois = entry.Text.Substring(2, 2);
                var annee = entry.Text.Substring(4, 4);
                entry.Text = jour + "/" + mois + "/" + annee;
            }
        }

        /// <summary>
        /// Double-clicking a patient jumps to the Séjours tab and selects every séjour with the
        /// same postal code, sex and birth date, read from the selected row. The wait cursor is
        /// shown during the scan.
        /// </summary>
        void listPatient_RowDoubleClick(object sender, ListViewRowEventArgs e)
        {
            var list = (ListView)sender;
            list.Cursor = CursorType.Wait;
            // Convert.ToChar needs the sex cell to be a char or a one-character string; any other
            // value throws.
            this.listSejourSelectRows(list.DataSource.GetValue(list.SelectedRow, model.ColumnPatientCodePostal.Index).ToString(), Convert.ToChar(list.DataSource.GetValue(list.SelectedRow, model.ColumnPatientSexe.Index)), list.DataSource.GetValue(list.SelectedRow, model.ColumnPatientDateNaiss.Index).ToString());
            list.Cursor = CursorType.Arrow;
        }

        /// <summary>
        /// Switches to the séjour grid and selects every row whose birth date, postal code and sex
        /// all equal the given values. Dates and postal codes are compared as strings.
        /// </summary>
        void listSejourSelectRows(string codePostal, char sexe, string dateNaissance)
        {
            this.notebook.CurrentTabIndex = 2;
            // Binds the séjour grid if it was never loaded. It is called with no sender, so Show
            // is not called.
            this.onEnteredSéjour();
            // The earlier selection is cleared because the grid allows multiple selection and the
            // matches below are added one by one.
            listViews[1].UnselectAll();

            int index_code_postal = model.ColumnSejourCodePostal.Index,
                index_sexe = model.ColumnSejourSexe.Index,
                index_date_naiss = model.ColumnSejourDateNaissance.Index;

            // Every matching row is selected, not only the first. Each match scrolls the view, so
            // it ends on the last match.
            for(int row = 0; row < listViews[1].DataSource.RowCount; row++)
            {
                if (listViews[1].DataSource.GetValue(row, index_date_naiss).ToString() == dateNaissance
                    && listViews[1].DataSource.GetValue(row, index_code_postal).ToString() == codePostal
                    && Convert.ToChar(listViews[1].DataSource.GetValue(row, index_sexe)) == sexe)
                {
                    listViews[1].ScrollToRow(row);
                    listViews[1].SelectRow(row);
                }
            }

            this.listViews[1].SetFocus();
        }

        /// <summary>
        /// Finds the first patient row matching birth date, sex and postal code and selects it, or
        /// warns when none matches.
        /// </summary>
        void buttonSearchPatient_Clicked(object sender, EventArgs e)
        {
            // Sex must be chosen and the postal code must be exactly 5 characters. The birth date
            // is not checked here, so an empty date matches only rows whose date text is also
            // empty.
            if (comboSexe.SelectedIndex < 1 || textEntries[0].Text.Length != 5)
            {
                MessageDialogXP.ShowWarning("Tous les champs doivent être renseignés");
                return;
            }

            int index_code_postal = model.ColumnPatientCodePostal.Index,
                index_sexe = model.ColumnPatientSexe.Index,
                index_date_naiss = model.ColumnPatientDateNaiss.Index;

            var date = textEntries[19].Text;

            for (var row = 0; row < listViews[0].DataSource.RowCount; row++)
            {
                // Convert.ToString turns a null date or postal-code cell into an empty string. The
                // sex cell is compared only on its first character, against the combo item's
                // leading symbol.
                if (Convert.ToString(listViews[0].DataSource.GetValue(row, index_date_naiss)) == date
                    && listViews[0].DataSource.GetValue(row, index_sexe).ToString()[0] == comboSexe.SelectedText[0]
                    && Convert.ToString(listViews[0].DataSource.GetValue(row, index_code_postal)) == textEntries[0].Text)
                {
                    // Only the first match is selected, and the method returns at once.
                    listViews[0].UnselectAll();
                    listViews[0].ScrollToRow(row);
                    listViews[0].SelectRow(row);
                    listViews[0].SetFocus();
                    return;
                }
            }

            MessageDialogXP.ShowWarning("Aucun résultat trouvé");
        }

        /// <summary>
        /// Lazy binding: the first mouse entry into the patient tab loads its grid. Later entries
        /// see a DataSource already set and do nothing.
        /// </summary>
        void onEnteredPatient(object sender, EventArgs e)
        {
            if (listViews[0].DataSource == null)
            {
                ((VBox)sender).Show();
                bindListViewPatient();
            }
        }

        /// <summary>
        /// Sets the data source from model.GetPatient and adds the columns. It appends columns on
        /// every call, so callers clear Columns before binding again.
        /// </summary>
        void bindListViewPatient()
        {
            listViews[0].DataSource = model.GetPatient();
            listViews[0].Columns.Add(" Code postal ", model.ColumnPatientCodePostal);
            listViews[0].Columns.Add(" Sexe ", model.ColumnPatientSexe);
            listViews[0].Columns.Add(" Date naissance ", model.ColumnPatientDateNaiss);
            listViews[0].Columns.Add("  Age  ", model.ColumnPatientAge);
            listViews[0].Columns.Add("    Type hospi.    ", model.ColumnPatientTypeHospi);
            listViews[0].Columns.Add(" Nb séjours ", model.ColumnPatientNbSejour);
            listViews[0].Columns.Add(" Nb RHS ", model.ColumnPatientNbRhs);
            listViews[0].Columns.Add(" Nb jours ", model.ColumnPatientNbJours);
            listViews[0].Columns.Add(" 1er date entrée ", model.ColumnPatientDateEntre);
            listViews[0].Columns.Add(" Dernière date sortie ", model.ColumnPatientDateSortie);
            listViews[0].Columns.Add(" Intervention chir. ", model.ColumnPatientIntervChir);
            listViews[0].Columns.Add(" Projet thérapeutique ", model.ColumnPatientProjetTherap);
        }

        /// <summary>
        /// Builds the séjour tab: a search bar for séjour or administrative number, a copy button,
        /// and the séjour grid, which is bound lazily on first mouse entry.
        /// </summary>
        VBox initializeSéjour()
        {
            var imageView = new ImageView(Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "CaduceusStarBlue.png")).Scale(0.11));
            imageView.MarginLeft = 9;
            imageView.MarginRight = 20;

            textEntries[1] = new TextEntry();
            var label = new Label("Numéro de séjour ou administratif :");

            var copyListView1 = new Button("Copier toutes les lignes pour Excel");
            // Copies whatever the séjour grid holds at click time, with its current columns.
            copyListView1.Clicked += delegate {
                Controller.CopyToClipboard(this.listViews[1].Columns, this.listViews[1].DataSource);
            };
            var button = new Button("Rechercher");
            button.MarginLeft = 20;
            button.Clicked += rechercherSéjour;

            // Compatibilité mac
            copyListView1.HeightRequest = button.HeightRequest = 25;

            var hBox = new HBox();
            hBox.PackStart(imageView);
            hBox.PackStart(label);
            hBox.PackStart(textEntries[1]);
            hBox.PackStart(button);
            hBox.PackEnd(copyListView1);

            this.listViews[1].HeadersVisible = true;
            this.listViews[1].GridLinesVisible = GridLines.Both;
            // Multiple selection lets listSejourSelectRows keep every séjour of one patient
            // selected at once.
            this.listViews[1].SelectionMode = SelectionMode.Multiple;
            this.listViews[1].TooltipText = "Double clic pour ouvrir un séjour";
            this.listViews[1].RowActivated += listSejour_RowDoubleClick;

            var vBoxPrincipal = new VBox();
            vBoxPrincipal.PackStart(hBox);
            vBoxPrincipal.PackStart(listViews[1], true);
            vBoxPrincipal.MouseEntered += this.onEnteredSéjour;
            return vBoxPrincipal;
        }

        /// <summary>
        /// Selects the first séjour whose number or administrative number equals the entered text
        /// exactly as a string. No trimming is done, and an empty entry matches only an empty cell.
        /// </summary>
        void rechercherSéjour(object sender, EventArgs e)
        {
            int index_num = model.ColumnSejourNum.Index,
                index_num_admin = model.ColumnSejourNumAdmin.Index;

            for(int row = 0; row < listViews[1].DataSource.RowCount; row++)
            {
                if (listViews[1].DataSource.GetValue(row, index_num).ToString() == textEntries[1].Text
                    || listViews[1].DataSource.GetValue(row, index_num_admin).ToString() == textEntries[1].Text)
                {
                    listViews[1].UnselectAll();
                    listViews[1].ScrollToRow(row);
                    listViews[1].SelectRow(row);
                    listViews[1].SetFocus();
                    return;
                }
            }
                
            MessageDialogXP.ShowWarning("Aucun résultat ne correspond à votre recherche");
        }

        /// <summary>
        /// Optional parameters let listSejourSelectRows call it directly. Show runs only when an
        /// event sender is present.
        /// </summary>
        void onEnteredSéjour(object sender = null, EventArgs e = null)
        {
            if (listViews[1].DataSource == null)
            {
                if (sender != null)
                {
                    ((VBox)sender).Show();
                }
                bindListViewSéjour();
            }
        }

        /// <summary>
        /// Sets the data source from model.GetSejours and adds the columns. The column fields'
        /// Index values are later read by the search and double-click handlers, and columns are
        /// appended on every call.
        /// </summary>
        void bindListViewSéjour()
        {
            listViews[1].DataSource = model.GetSejours();
            listViews[1].Columns.Add("FINESS", model.ColumnSejourFiness);
            listViews[1].Columns.Add(" N° séjour ", model.ColumnSejourNum);
            listViews[1].Columns.Add("N° admin.", model.ColumnSejourNumAdmin);
            listViews[1].Columns.Add(" Sexe ", model.ColumnSejourSexe);
            listViews[1].Columns.Add(" Date naissance ", model.ColumnSejourDateNaissance);
            listViews[1].Columns.Add(" Code postal ", model.ColumnSejourCodePostal);
            listViews[1].Columns.Add(" Type hosp. ", model.ColumnSejourType);
            listViews[1].Columns.Add("Date début", model.ColumnSejourDateDebut);
            listViews[1].Columns.Add("Date fin", model.ColumnSejourDateFin);
            listViews[1].Columns.Add(" Nb RHS ", model.ColumnSejourNbRHS);
            listViews[1].Columns.Add(" Nb jour ", model.ColumnSejourNbJour);
            listViews[1].Columns.Add("Prix", model.ColumnSejourPrix);
            listViews[1].Columns.Add("GME", model.ColumnSejourGME);
            listViews[1].Columns.Add("GMT", model.ColumnSejourGMT);
            listViews[1].Columns.Add("Libellé", model.ColumnSejourLib);
        }

        /// <summary>
        /// Builds the RHS tab: fourteen criterion entries, a search button, a copy button and the
        /// result grid. The grid is filled only by the search button.
        /// </summary>
        VBox initializeRHS()
        {
            var imageView1 = new ImageView(Xwt.Drawing.Image.FromFile(Path.Combine(Program.Directory, "icons", "CalendarPeriod.png")).Scale(0.25));
            imageView1.MarginLeft = imageView1.MarginRight = 9;
            textEntries[5].PlaceholderText = "Numéro séjour";
            textEntries[6].PlaceholderText = "Année";
            textEntries[7].PlaceholderText = "Semaine";
            textEntries[8].PlaceholderText = "GME";
            textEntries[9].PlaceholderText = "GMT";
            textEntries[10].PlaceholderText = "UM";
            textEntries[11].PlaceholderText = "Type autorisation";
            textEntries[12].PlaceholderText = "Mode Entré";
            textEntries[13].PlaceholderText = "Provenance";
            textEntries[14].PlaceholderText = "Mode Sortie";
            textEntries[15].PlaceholderText = "Destination";
            textEntries[16].PlaceholderText = "FPP";
            textEntries[17].PlaceholderText = "MMP";
            textEntries[18].PlaceholderText = "AE";

            // Two rows of seven: row 0 holds entries 5 to 11 and row 1 holds entries 12 to 18, in
            // the same order as the criteria in buttonSearchRhs_Clicked.
            var table = new Xwt.Table();
            table.Add(textEntries[5], 0, 0);
            table.Add(textEntries[6], 1, 0);
            table.Add(textEntries[7], 2, 0);
            table.Add(textEntries[8], 3, 0);
            table.Add(textEntries[9], 4, 0);
            table.Add(textEntries[10], 5, 0);
            table.Add(textEntries[11], 6, 0);
            table.Add(textEntries[12], 0, 1);
            table.Add(textEntries[13], 1, 1);
            table.Add(textEntries[14], 2, 1);
            table.Add(textEntries[15], 3, 1);
            table.Add(textEntries[16], 4, 1);
            table.Add(textEntries[17], 5, 1);
            table.Add(textEntries[18], 6, 1);

            var buttonRHS = new Button("Rechercher dans toute la base");
            buttonRHS.Clicked += this.buttonSearchRhs_Clicked;

            var copyListView2 = new Button("Copier les lignes pour Excel");
            copyListView2.Clicked += (sender, e) => Controller.CopyToClipboard(listViews[2].Columns, listViews[2].DataSource);

            var vBoxButton = new VBox();
            vBoxButton.PackStart(buttonRHS);
            vBoxButton.PackStart(copyListView2);
            vBoxButton.Spacing = 0;

            //Seulement pour mac
            buttonRHS.HeightRequest = copyListView2.HeightRequest = 25;

            var hBoxPrincipal = new HBox();
            hBoxPrincipal.PackStart(imageView1);
            hBoxPrincipal.PackStart(table);
            hBoxPrincipal.PackEnd(vBoxButton);

            this.listViews[2].HeadersVisible = true;
            this.listViews[2].GridLinesVisible = GridLines.Both;
            // Double-clicking a result opens its séjour, passing that RHS's year and week.
            this.listViews[2].RowActivated += this.listRHS_RowDoubleClick;

            var vBoxPrincipal = new VBox();
            vBoxPrincipal.PackStart(hBoxPrincipal);
            vBoxPrincipal.PackStart(listViews[2], true);
            // One-shot handler: it shows the tab's box on the first mouse entry and then detaches
            // itself.
            vBoxPrincipal.MouseEntered += this.onEnteredRHS;
            return vBoxPrincipal;
        }

        /// <summary>
        /// Builds one WHERE fragment per non-empty criterion through model.WhereFactory and joins
        /// them with " and ", e.g. a year and a GME give "yearFragment and gmeFragment". With every
        /// field empty, an empty string is passed to GetRHS.
        /// </summary>
        void buttonSearchRhs_Clicked(object sender, EventArgs e)
        {
            var list = new List<string>();

            // IsNullOrEmpty lets a field that holds only spaces still become a criterion.
            if (!String.IsNullOrEmpty(textEntries[5].Text))
            {
                list.Add(model.WhereFactory(textEntries[5].Text, MainModel.FieldSearch.Numero));
            }

            if (!String.IsNullOrEmpty(textEntries[6].Text))
            {
                list.Add(model.WhereFactory(textEntries[6].Text, MainModel.FieldSearch.Annee));
            }

            if (!String.IsNullOrEmpty(textEntries[7].Text))
            {
                list.Add(model.WhereFactory(textEntries[7].Text, MainModel.FieldSearch.Semaine));
            }

            if (!String.IsNullOrEmpty(textEntries[8].Text))
            {
                list.Add(model.WhereFactory(textEntries[8].Text, MainModel.FieldSearch.GME));
            }

            if (!String.IsNullOrEmpty(textEntries[9].Text))
            {
                list.Add(model.WhereFactory(textEntries[9].Text, MainModel.FieldSearch.GMT));
            }

            if (!String.IsNullOrEmpty(textEntries[10].Text))
            {
                list.Add(model.WhereFactory(textEntries[10].Text, MainModel.FieldSearch.UM));
            }

            if (!String.IsNullOrEmpty(textEntries[11].Text))
            {
                list.Add(model.WhereFactory(textEntries[11].Text, MainModel.FieldSearch.Autorisation));
            }

            if (!String.IsNullOrEmpty(textEntries[12].Text))
            {
                list.Add(model.WhereFactory(textEntries[12].Text, MainModel.FieldSearch.ModeEntre));
            }

            if (!String.IsNullOrEmpty(textEntries[13].Text))
            {
                list.Add(model.WhereFactory(textEntries[13].Text, MainModel.FieldSearch.Provenance));
            }

            if (!String.IsNullOrEmpty(textEntries[14].Text))
            {
                list.Add(model.WhereFactory(textEntries[14].Text, MainModel.FieldSearch.ModeSortie));
            }

            if (!String.IsNullOrEmpty(textEntries[15].Text))
            {
                list.Add(model.WhereFactory(textEntries[15].Text, MainModel.FieldSearch.Destination));
            }

            if (!String.IsNullOrEmpty(textEntries[16].Text))
            {
                list.Add(model.WhereFactory(textEntries[16].Text, MainModel.FieldSearch.FPP));
            }

            if (!String.IsNullOrEmpty(textEntries[17].Text))
            {
                list.Add(model.WhereFactory(textEntries[17].Text, MainModel.FieldSearch.MMP));
            }

            if (!String.IsNullOrEmpty(textEntries[18].Text))
            {
                list.Add(model.WhereFactory(textEntries[18].Text, MainModel.FieldSearch.AE));
            }

            // The data source is replaced on every search, whatever the previous results were.
            listViews[2].DataSource = model.GetRHS(string.Join(" and ", list));

            // Columns are added only on the first search, because later searches keep the same
            // columns and only swap the data; this is why LoadListViews does not clear this grid.
            if (listViews[2].Columns.Count == 0)
            {
                listViews[2].Columns.Add("FINESS", model.ColumnRhsFiness);
                listViews[2].Columns.Add("N° séjour", model.ColumnRhsNumSejour);
                listViews[2].Columns.Add("Année", model.ColumnRhsAnnee);
                listViews[2].Columns.Add("Semaine", model.ColumnRhsSemaine);
                listViews[2].Columns.Add("GME", model.ColumnRhsGme);
                listViews[2].Columns.Add("  GMT  ", model.ColumnRhsGmt);
                listViews[2].Columns.Add("Présence", model.ColumnRhsPresence);
                listViews[2].Columns.Add("UM", model.ColumnRhsUm);
                listViews[2].Columns.Add("Type", model.ColumnRhsAutorisation);
                listViews[2].Columns.Add("ME", model.ColumnRhsModeEntre);
                listViews[2].Columns.Add("Prov", model.ColumnRhsProvenance);
                listViews[2].Columns.Add("MS", model.ColumnRhsModeSortie);
                listViews[2].Columns.Add("Dest", model.ColumnRhsDestination);
                listViews[2].Columns.Add("FPP", model.ColumnRhsFPP);
                listViews[2].Columns.Add("Libellé FPP", model.ColumnRhsLibelleFPP);
                listViews[2].Columns.Add("MMP", model.ColumnRhsMMP);
                listViews[2].Columns.Add("Libellé MMP", model.ColumnRhsLibelleMMP);
                listViews[2].Columns.Add("AE", model.ColumnRhsAE);
                listViews[2].Columns.Add("Libellé AE", model.ColumnRhsLibelleAE);
            }

            // The warning is parented to this window. The grid is still updated and shows empty.
            if (listViews[2].DataSource.RowCount == 0)
            {
                MessageDialogXP.ShowWarning("Aucun résultat trouvé", this);
            }
        }

        /// <summary>
        /// Hover highlight shared by every row of the summary and type blocks; the exit handler
        /// restores a transparent background.
        /// </summary>
        void hBox_OnMouseEntered(object sender, EventArgs args)
        {
            ((HBox)sender).BackgroundColor = Colors.LightBlue;
        }

        void hBox_OnMouseExited(object sender, EventArgs args)
        {
            ((HBox)sender).BackgroundColor = Colors.Transparent;
        }

        /// <summary>
        /// Opens the double-clicked séjour by FINESS and séjour number, with year and week both
        /// passed as 0. Both cells are converted with Convert.ToInt32.
        /// </summary>
        void listSejour_RowDoubleClick(object sender, EventArgs e)
        {
            var list = (ListView)sender;
            list.Cursor = CursorType.Wait;

            Controller.OpenSejour(Convert.ToInt32(list.DataSource.GetValue(list.SelectedRow, model.ColumnSejourFiness.Index)),
                Convert.ToInt32(list.DataSource.GetValue(list.SelectedRow, model.ColumnSejourNum.Index)),
                0,
                0
            );

            list.Cursor = CursorType.Arrow;
        }

        /// <summary>
        /// Same as listSejour_RowDoubleClick, but passes the row's year and week instead of zeros,
        /// using the RHS column indexes.
        /// </summary>
        void listRHS_RowDoubleClick(object sender, EventArgs e)
        {
            var list = (ListView)sender;
            list.Cursor = CursorType.Wait;

            Controller.OpenSejour(Convert.ToInt32(list.DataSource.GetValue(list.SelectedRow, model.ColumnRhsFiness.Index)),
                Convert.ToInt32(list.DataSource.GetValue(list.SelectedRow, model.ColumnRhsNumSejour.Index)),
                Convert.ToInt32(list.DataSource.GetValue(list.SelectedRow, model.ColumnRhsAnnee.Index)),
                Convert.ToInt32(list.DataSource.GetValue(list.SelectedRow, model.ColumnRhsSemaine.Index))
            );

            list.Cursor = CursorType.Arrow;
        }

        /// <summary>
        /// One-shot handler used by both summary boxes: it shows the box and detaches itself, so
        /// later entries do nothing until LoadRésumé attaches it again.
        /// </summary>
        void onEnteredResume(object sender, EventArgs e)
        {
            var vBox = (VBox)sender;
            vBox.Show();
            vBox.MouseEntered -= this.onEnteredResume;
        }

        /// <summary>
        /// Same one-shot pattern for the RHS tab. It is never attached again, so only the first
        /// entry triggers Show.
        /// </summary>
        void onEnteredRHS(object sender, EventArgs e)
        {
            var vBox = (VBox)sender;
            vBox.Show();
            vBox.MouseEntered -= this.onEnteredRHS;
        }
    }
}
