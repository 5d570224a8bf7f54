/*
 * A modal progress dialog that, once shown, runs an import on a BackgroundWorker. The model reads
 * the RHS file, then each stay is stored, and finally the filter. Each progress report carries its
 * phase in its sign: 0 means the file is loaded, a positive value is the number of stays stored so
 * far, and a negative value carries a message in UserState.
 */
using System;
using System.IO;
using Selvira.SSR;
using QualiPmsiSSR.Models;
using System.ComponentModel;
using Xwt;
using Xwt.Drawing;

namespace QualiPmsiSSR.Views
{
    public class ImportView : Dialog
    {
        ImportModel model;
        /// <summary>
        /// labels[0] shows the file name, then the line and stay counts; labels[1] shows the
        /// current step or the final message.
        /// </summary>
        Label[] labels = new Label[2];
        ProgressBar progressBar = new ProgressBar();
        BackgroundWorker worker = new BackgroundWorker();

        public ImportView(ImportModel model)
        {
            this.model = model;

            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Import de fichier RHS";
            Resizable = false;

            labels[0] = new Label(Path.GetFileName(model.Filepath));
            labels[1] = new Label("Chargement du fichier...");
            progressBar.Indeterminate = true;
            progressBar.MinHeight = 20;

            var layout = new VBox();
            layout.PackStart(labels[0]);
            layout.PackStart(progressBar);
            layout.PackStart(labels[1]);
            Content = layout;

            worker.WorkerSupportsCancellation = false;
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.DoWork += backgroundWork;
            // An exception in the worker, a file that cannot be read or a base that refuses the
            // stays, ends the import with its message in place of the progress.
            worker.RunWorkerCompleted += (object s, RunWorkerCompletedEventArgs r) => { if (r.Error != null) worker_ProgressChanged(s, new ProgressChangedEventArgs(-1, r.Error.Message)); };
            // The work starts only when the dialog is shown, so its progress has a window to
            // update.
            this.Shown += (object e, EventArgs m) => { worker.RunWorkerAsync(); };
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // starting to store séjours
            if (e.ProgressPercentage == 0)
            {
                progressBar.Indeterminate = false;
                progressBar.Fraction = 0.0;
                labels[0].Text = model.LinesRead + " lignes (" + model.Séjours.Count + " séjours)";
                labels[1].Text = "Ajout des RHS dans la base...";
            }
            // this is a notification of error in the worker
            else if (e.ProgressPercentage < 0)
            {
                progressBar.Indeterminate = false;
                labels[1].Text = (string)e.UserState;
            }
            // this is an update for the progressBar
            else if (e.ProgressPercentage > 0)
            {
                // The value is a stay count, not a percentage: with 200 stays, a report of 50
                // gives 0.25.
                progressBar.Fraction = (double)e.ProgressPercentage / model.Séjours.Count;
            }
        }

        void backgroundWork(object sender, DoWorkEventArgs e)
        {
            // try to read as RHS
            if (!model.LoadFile() || model.LinesRead == 0)
            {
                // A file that loads but has no lines is treated like an unreadable one.
                worker.ReportProgress(-1, "Mauvais format de fichier !");
                return;
            }

            // Reported before storing, so the bar leaves indeterminate mode before any count
            // arrives.
            worker.ReportProgress(0);

            // storing séjours
            int i = 0;
            foreach (var pair in model.Séjours)
            {
                model.Store(pair.Value);
                worker.ReportProgress(++i);
            }

            // storing filter
            model.StoreFilter();

            // A negative value reuses the message branch to show the final text.
            worker.ReportProgress(-1, "Terminé.");
        }
    }
}
