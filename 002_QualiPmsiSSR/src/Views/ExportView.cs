using System;
using Selvira.SSR;
using System.ComponentModel;
using Xwt;
using Xwt.Drawing;

namespace QualiPmsiSSR.Views
{
    public class ExportView : Dialog
    {
        /// <summary>
        /// labels[0] is never set here, so PackStart receives null.
        /// </summary>
        Label[] labels = new Label[2];
        ProgressBar progressBar = new ProgressBar();
        BackgroundWorker worker = new BackgroundWorker();

        public ExportView()
        {
            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Exporter au format RHS";
            Resizable = false;

            labels[1] = new Label("Création du fichier...");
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
            // The worker starts once the dialog is shown, so progress reports have a window to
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
                labels[1].Text = "Ajout des RHS dans la base...";
            }
            // this is a notification of error in the worker
            else if (e.ProgressPercentage < 0)
            {
                progressBar.Indeterminate = false;
                labels[1].Text = (string)e.UserState;
            }
        }

        /// <summary>
        /// Empty, so the dialog only shows its initial state.
        /// </summary>
        void backgroundWork(object sender, DoWorkEventArgs e)
        {
        }
    }
}
