/*
 * Opening window that lets the user either create a new working database file or open an existing
 * one. Each button runs a file dialog filtered on Controller.FILE_EXTENSION and hands the chosen
 * path to the Controller. It closes the window on success or shows an error naming the file.
 * Closing is handled by Controller.WelcomeView_CloseRequested.
 */
using System;
using Xwt;

namespace QualiPmsiSSR.Views
{
	class WelcomeView : Xwt.Window
	{
		public WelcomeView()
		{
			Icon = Program.Icon;
			Title = "QualiPMSI SSR";
			Width = 420;
			Height = 230;
			Resizable = false;
			BackgroundColor = Xwt.Drawing.Colors.WhiteSmoke;
			initialize();
			// Attached after initialize, so every close, including the ones after success, goes
			// through the controller's handler.
			CloseRequested += Controller.WelcomeView_CloseRequested;
		}
		
		private void initialize()
		{
			VBox vbox = new VBox();
			Label label1 = new Label();
			label1.TextAlignment = Alignment.Center;
			// Only the major part of the running assembly's version appears in the title.
			label1.Markup = "<b>Bienvenue dans QualiPMSI version SSR " + System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major + "</b>";
			label1.MarginBottom = 15;
			Label label2 = new Label("Pour commencer vous devez créer une nouvelle base de travail en nommant un nouveau fichier qui contiendra tous vos séjours et RHS.");
			label2.Wrap = WrapMode.Word;
			label2.MarginBottom = 10;
			Button buttonCreate = new Button("Créer une nouvelle base de travail");
			buttonCreate.MinHeight = 30;
			buttonCreate.MarginBottom = 15;
			buttonCreate.Clicked += buttonCreateBase_Clicked;
			Label label3 = new Label("Vous pouvez également ouvrir un fichier d'une base de travail déjà existante en cliquant sur le bouton ci-dessous.");
			label3.Wrap = WrapMode.Word;
			label3.MarginBottom = 10;
			Button buttonOpen = new Button("Ouvrir une base de travail existante");
			buttonOpen.MinHeight = 30;
			buttonOpen.Clicked += buttonOpenBase_Clicked;
			vbox.PackStart(label1);
			vbox.PackStart(label2);
			vbox.PackStart(buttonCreate);
			vbox.PackStart(label3);
			vbox.PackStart(buttonOpen);
			Content = vbox;
		}
		
		private void buttonCreateBase_Clicked(object sender = null, EventArgs e = null)
		{
			SaveFileDialog dialog = new SaveFileDialog("Créer une nouvelle base de travail QualiPMSI");
			// The extension filter is built as "*" plus the controller's extension; a second
			// filter allows any file.
			dialog.Filters.Add(new FileDialogFilter("Base QualiPMSI SSR", new string[] { "*" + Controller.FILE_EXTENSION }));
			dialog.Filters.Add(new FileDialogFilter("Tous les fichiers", new string[] { "*.*" }));
			dialog.Multiselect = false;
			if (dialog.Run())
			{
				// A cancelled dialog does nothing; a failed creation keeps the window open for
				// another try.
				if (Controller.CreateDatabase(dialog.FileName))
				{
					Close();
				}
				else
				{
					MessageDialogXP.ShowError("Impossible de créer le fichier\n" + dialog.FileName);
                }
			}
		}
		
		private void buttonOpenBase_Clicked(object sender, EventArgs e)
		{
			OpenFileDialog dialog = new OpenFileDialog("Ouvrir une base de travail QualiPMSI");
			dialog.Filters.Add(new FileDialogFilter("Base QualiPMSI SSR", new string[] { "*" + Controller.FILE_EXTENSION }));
			dialog.Filters.Add(new FileDialogFilter("Tous les fichiers", new string[] { "*.*" }));
			dialog.Multiselect = false;
			if (dialog.Run())
			{
				// Same flow as creation: close on success, error with the file name otherwise.
				if (Controller.OpenDatabase(dialog.FileName))
				{
					Close();
				}
				else
				{
					MessageDialogXP.ShowError("Impossible d'ouvrir le fichier\n" + dialog.FileName);
				}
			}
		}
	}
}
