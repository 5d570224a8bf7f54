/*
 * Writes the model's stays to an RHS file on a background worker while a dialog shows progress.
 * The constructor builds a file-name label, a progress bar and a status label. The work starts
 * only when the dialog is shown. The worker reports 0 when the file is open, then the running
 * count of written stays, then -1 with a closing message. The change handler reads the sign of
 * that value: zero switches the bar to counted progress, positive values set the bar's fraction,
 * and negative values show the message.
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
    public class ExportView : Dialog
    {
        ExportModel model;
        Label[] labels = new Label[2];
        ProgressBar progressBar = new ProgressBar();
        BackgroundWorker worker = new BackgroundWorker();

        public ExportView(ExportModel model)
        {
            this.model = model;

            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Exporter au format RHS";
            Resizable = false;

            labels[0] = new Label(Path.GetFileName(model.Filepath));
            labels[1] = new Label("Création du fichier...");
            progressBar.Indeterminate = true;
            progressBar.MinHeight = 20;

            var layout = new VBox();
            layout.PackStart(labels[0]);
            layout.PackStart(progressBar);
            layout.PackStart(labels[1]);
            Content = layout;

            worker.WorkerSupportsCancellation = false;
            // ReportProgress throws unless this flag is set, and every step of the export relies
            // on it.
            worker.WorkerReportsProgress = true;
            worker.ProgressChanged += worker_ProgressChanged;
            worker.DoWork += backgroundWork;
            // The worker starts once the dialog is shown, so progress reports have a window to
            // update.
            this.Shown += (object e, EventArgs m) => { worker.RunWorkerAsync(); };
        }

        void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // starting to write séjours
            if (e.ProgressPercentage == 0)
            {
                progressBar.Indeterminate = false;
                progressBar.Fraction = 0.0;
                labels[1].Text = "Écriture des RHS dans le fichier...";
            }
            // this is a notification of error in the worker
            else if (e.ProgressPercentage < 0)
            {
                // A message can arrive before writing starts, so the bar's animation is stopped
                // here as well.
                progressBar.Indeterminate = false;
                labels[1].Text = (string)e.UserState;
            }
            // this is an update for the progressBar
            else if (e.ProgressPercentage > 0)
            {
                // The value is a count of stays, not a percentage: for example, 30 written out of
                // 120 gives 0.25. With no stays, no positive report is ever made.
                progressBar.Fraction = (double)e.ProgressPercentage / model.Séjours.Count;
            }
        }

        void backgroundWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                using (var writer = new StreamWriter(model.Filepath))
                {
                    worker.ReportProgress(0);

                    // writing séjours
                    int i = 0;
                    foreach (var séjour in model.Séjours)
                    {
                        model.Write(writer, séjour.Key, séjour.Value);
                        // The count is reported after each stay is written, so the last report
                        // equals Séjours.Count.
                        worker.ReportProgress(++i);
                    }
                }
                // Reported after the using block, so the writer is closed before the message
                // appears.
                worker.ReportProgress(-1, "Terminé.");
            }
            catch (Exception ex)
            {
                // Any failure, including one while opening the file, replaces the status text with
                // its message, and the bar stays where it stopped.
                worker.ReportProgress(-1, ex.Message);
            }
        }
    }
}
