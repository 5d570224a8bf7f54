/*
 * Lets the user pick which GMT tariffs apply to the working base, private sector or public sector,
 * and saves that choice through OptionBaseModel. Load must be called before the save button is
 * used, because it stores the model that onSave reads and sets the radio buttons from
 * model.IsPublic. On save, the model is written and the main view reloaded only when the selection
 * differs from the loaded value.
 */
namespace QualiPmsiSSR.Views
{
    using System;
    using Xwt;
    using Xwt.Drawing;
    using QualiPmsiSSR.Models;

    public class OptionBaseView : Dialog
	{
        RadioButton radioButton1;
        RadioButton radioButton2;
		OptionBaseModel model;

		public OptionBaseView()
		{
            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Option de la base de travail";
            Resizable = false;
            BackgroundColor = Colors.WhiteSmoke;
            Initialize();
        }

        /// <summary>
        /// Initialize components
        /// </summary>
        void Initialize()
        {

            radioButton1 = new RadioButton("Secteur privé (OQN)");
            radioButton2 = new RadioButton("Secteur public (DAF)");
            radioButton1.Margin = radioButton2.Margin = 2;
            // Joining radioButton2's group makes the two sectors exclusive, so a single flag,
            // radioButton2.Active, fully describes the choice.
            radioButton1.Group = radioButton2.Group;

            VBox vBox = new VBox();
            Frame frameTarifs = new Frame(vBox);
            frameTarifs.Label = "Tarifs GMT applicables";
            frameTarifs.Padding = 10;
            frameTarifs.MinWidth = 230;
            vBox.PackStart(radioButton1);
            vBox.PackStart(radioButton2);

            //bouton de sauvegarde
            Button btnSave = new Button("Enregistrer");
            btnSave.Clicked += onSave;
            btnSave.Margin = 5;

            //Vertical Box contenant les éléments
            VBox myVerticalBox = new VBox();
            myVerticalBox.PackStart(frameTarifs);
            myVerticalBox.PackStart(btnSave);

            Content = myVerticalBox;
        }

        /// <summary>
		/// Load the specified model.
		/// </summary>
		/// <param name="model">Model.</param>
		public void Load(OptionBaseModel model)
        {
            // The stored model is what onSave compares against and saves to, so this call sets up
            // the later save.
            this.model = model;
            radioButton1.Active = !model.IsPublic;
            radioButton2.Active = model.IsPublic;
        }

        /// <summary>
        /// Bouton sauvegarde cliqué
        /// </summary>
        /// <param name="sender">L'expéditeur</param>
        /// <param name="e">The event args.</param>
        void onSave(object sender, EventArgs e)
        {
            // If the choice has not changed, for example public loaded and public still selected,
            // nothing is saved or reloaded and the dialog just closes.
            if (radioButton2.Active != model.IsPublic)
            {
                model.Save(radioButton2.Active);
                // The main view is reloaded only after a real change, so it reflects the new
                // sector's tariffs.
                Controller.ReloadMainView();
            }
            Close();
        }

    }
}
