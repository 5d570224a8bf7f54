/*
 * Coordinates the application's windows around one open base held in the static instanceDAO. A
 * base given at startup, or created or opened through the welcome window, becomes instanceDAO, and
 * Start then shows either the welcome window or the main window built on it. The MainView_
 * handlers open dialogs parented to mainView. Once a dialog returns, they ask the main view to
 * reload its filter, summary and lists. InstanceFilter is the current filter shared with other
 * classes and is loaded in Start before the main window is built. CopyToClipboard turns any list
 * into tab-separated text.
 */
using System;
using System.IO;
using System.Text;
using Xwt;
using Xwt.Drawing;
using Selvira.SSR;
using QualiPmsiSSR.Views;
using QualiPmsiSSR.Models;

namespace QualiPmsiSSR
{
    public static class Controller
    {
        public const string FILE_EXTENSION = ".qssr";
        /// <summary>
        /// Current filter shared with other classes. It is set in Start and read after an import
        /// and when the filter is modified.
        /// </summary>
        internal static QualiPmsiSSR.Models.Filter InstanceFilter;
        /// <summary>
        /// The one open base. It stays null until LoadDatabase, CreateDatabase or OpenDatabase
        /// succeeds, and Start uses it to choose which window to show.
        /// </summary>
        static DataAccess instanceDAO;
        static MainView mainView;

        /// <summary>
        /// Only acts before a base is open: an instanceDAO already set is kept. A path that fails
        /// IsQualiPmsiDatabase leaves it null, so Start falls back to the welcome window.
        /// </summary>
        static public void LoadDatabase(string path)
        {
            if (instanceDAO == null)
            {
                if (DataAccess.IsQualiPmsiDatabase(path))
                {
                    instanceDAO = new DataAccess(path);
                }
            }
        }

        static public void Start()
        {
            if (instanceDAO == null)
            {
                (new WelcomeView()).Show();
            }
            else
            {
                // The filter is created and loaded on the same base before the main window is
                // built from it.
                InstanceFilter = new QualiPmsiSSR.Models.Filter(instanceDAO);
                InstanceFilter.Load("");

                mainView = new MainView(new MainModel(instanceDAO), new QualityControlModel(instanceDAO));
                mainView.Show();
            }
        }

        #region welcome view events
        /// <summary>
        /// Closing the welcome window without a base ends the application. If a base was created or
        /// opened while the window was shown, Start builds the main window instead.
        /// </summary>
        static internal void WelcomeView_CloseRequested(object sender, CloseRequestedEventArgs args)
        {
            if (instanceDAO == null) Application.Exit();
            else Start();
        }
        #endregion

        static internal void ReloadMainView()
        {
            // Before the main window of this base is shown (choice of the scale on a new base),
            // there is nothing to reload: the window being built reads the saved choice.
            if (mainView == null || !mainView.Visible) return;
            // Otherwise the old window is hidden and replaced by a new one built from fresh models
            // on the same base.
            mainView.Hide();
            mainView = new MainView(new MainModel(instanceDAO), new QualityControlModel(instanceDAO));
            mainView.Show();
        }

        /// <summary>
        /// The extension is appended when missing, so "base" becomes "base.qssr". An existing file
        /// of that name is deleted, so DataAccess builds a new base with its tables. Any exception,
        /// from the delete or from DataAccess, yields false and leaves instanceDAO unchanged.
        /// </summary>
        static internal bool CreateDatabase(string filename)
        {
            try
            {
                if (!filename.EndsWith(FILE_EXTENSION)) filename += FILE_EXTENSION;
                if (File.Exists(filename)) File.Delete(filename);

                instanceDAO = new DataAccess(filename);
                return true;
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        static internal bool OpenDatabase(string filename)
        {
            // The version check runs first, so a file that is not a base of a supported version is
            // refused without replacing instanceDAO. An exception while opening also returns
            // false.
            if (!DataAccess.IsQualiPmsiDatabase(filename)) return false;
            try
            {
                instanceDAO = new DataAccess(filename);
                return true;
            }
            catch (System.Exception)
            {
            }
            return false;
        }

        #region main view events
        static internal void MainView_CloseRequested(object sender, System.EventArgs e)
        {
            Application.Exit();
        }

        static internal void MainView_MenuAbout_Clicked(object sender, System.EventArgs e)
        {
            new AboutView(new AboutModel()).Run(mainView);
        }

        static internal void MainView_Import_Clicked(object sender, System.EventArgs e)
        {
            var ofd = new OpenFileDialog("Sélectionnez un fichier RHS à importer au format M09,M19,M0A,M1A");
            ofd.Filters.Add(new FileDialogFilter ("Tous les fichiers", new string[]{"*.*"}));
            ofd.Multiselect = false;

            if (ofd.Run())
            {
                // Run blocks until the import dialog closes, so the filter, summary and lists reload
                // only after the import has finished. A base still empty has no saved filter to
                // list the stays of.
                new ImportView(new ImportModel(instanceDAO, ofd.FileName)).Run(mainView);
                mainView.LoadFilter();
                mainView.LoadRésumé();
                if (!string.IsNullOrEmpty(InstanceFilter.Name)) mainView.LoadListViews();
            }
        }

        static internal void MainView_Export_Clicked(object sender, System.EventArgs e)
        {
            var sfd = new SaveFileDialog("Exporter au format RHS");

            if (sfd.Run())
            {
                new ExportView(new ExportModel(instanceDAO, sfd.FileName)).Run(mainView);
            }
        }

        static internal void MainView_BaseOption_Clicked(object sender, System.EventArgs e)
        {
            var view = new OptionBaseView();
            view.Load(new OptionBaseModel(instanceDAO));

            view.Run(mainView);
        }

        static internal void MainView_NewEmptyBase()
        {
            // Unlike MainView_BaseOption_Clicked, the options dialog here runs without a parent
            // window, and the user is then told the base is empty.
            var view = new OptionBaseView();
            view.Load(new OptionBaseModel(instanceDAO));

            view.Run();
            MessageDialogXP.ShowMessage("Votre base de travail est vide. Vous pouvez, depuis le menu de la fenêtre principale (en haut à gauche), importer des séjours à partir d'un fichier RHS", null);
        }

        static internal void MainView_NewFilter_Clicked(object sender, System.EventArgs e)
        {
            // A new filter object on the current base is edited. After the dialog closes, the main
            // view reloads the filter, the summary and the lists in that order.
            new FilterView(new FilterModel(instanceDAO, new QualiPmsiSSR.Models.Filter(instanceDAO))).Run(mainView);
            mainView.LoadFilter();
            mainView.LoadRésumé();
            mainView.LoadListViews();
        }

        static internal void MainView_ModifyFilter_Clicked(object sender, System.EventArgs e)
        {
            // The dialog receives the result of InstanceFilter.Clone() rather than InstanceFilter
            // itself.
            new FilterView(new FilterModel(instanceDAO, InstanceFilter.Clone())).Run(mainView);
            mainView.LoadFilter();
            mainView.LoadRésumé();
            mainView.LoadListViews();
        }
        #endregion

        static internal void OpenSejour(int finess, int numero, int annee=0, int semaine=0)
        {
            // annee and semaine default to 0 and are passed unchanged to SelectRHS.
            var view = new SejourView(new SejourModel(instanceDAO, finess, numero));
            view.SelectRHS(annee, semaine);
            view.Show();
        }

        static internal void MainView_MenuCreateDB_Clicked(object sender, System.EventArgs e)
        {
            // The main window is hidden, not closed, while the welcome window lets the user create
            // or open another base.
            mainView.Hide();
            (new WelcomeView()).Show();
        }

        static internal void MainView_AppOption_Clicked(object sender, System.EventArgs e)
        {
            new OptionAppView().Run(mainView);
        }

        static internal void CopyToClipboard(ListViewColumnCollection columns, IListDataSource listStore)
        {
            // Takes each column's Title as the header text, in column order, and hands off to the
            // string-array overload.
            var columnNames = new string[columns.Count];
            for(int i=0; i<columns.Count; i++) columnNames[i] = columns[i].Title;
            CopyToClipboard(columnNames, listStore);
        }

        static internal void CopyToClipboard(string[] columns, IListDataSource listStore)
        {
            // Builds tab-separated text: a header line of column names, then one line per row,
            // reading columns 0 to columns.Length-1 by index. The names must therefore follow the
            // store's field order. Each cell, header included, is followed by a tab, so every line
            // ends with a trailing tab.
            if (listStore == null) MessageDialogXP.ShowWarning("Aucune ligne à copier.", null);
            else
            {
                // The initial capacity only presizes the buffer; longer text still grows it.
                var sb = new StringBuilder(500000);

                foreach (var name in columns) sb.Append(name + "\t");
                sb.AppendLine();

                for (int i = 0; i < listStore.RowCount; ++i)
                {
                    for (int j = 0; j < columns.Length; ++j)
                    {
                        var s = listStore.GetValue(i, j).ToString();
                        // Boolean cells become "oui" for true and an empty cell for false. For a
                        // row (True, False, 12), the line holds "oui", nothing and "12", each
                        // followed by a tab.
                        switch(s)
                        {
                            // each value should never have '\t' or '\n' in it
                            case "True": sb.Append("oui"); break;
                            case "False": break;
                            default: sb.Append(s); break;
                        }
                        sb.Append("\t");
                    }
                    sb.AppendLine();
                }

                Clipboard.SetData(sb.ToString());
            }
        }
    }
}
