/*
 * Lets the user choose between the integrated grouper and an external grouping program picked with
 * a file selector, and checks that choice when the dialog is saved. The constructor sets the
 * window up and builds the controls. The radio group's change handler enables the file selector
 * only for the external option. The save handler checks the selected file, switches back to the
 * integrated option if no file exists at that path, warns if the file name looks wrong, and then
 * closes.
 */
namespace QualiPmsiSSR.Views
{
    using System;
    using Xwt;
    using Xwt.Drawing;
    using QualiPmsiSSR;
    using System.IO;

    public class OptionAppView : Dialog
    {
        RadioButton radioButton1;
        RadioButton radioButton2;
        FileSelector fileSelected = new FileSelector();

        public OptionAppView()
        {
            ShowInTaskbar = false;
            this.Icon = Program.Icon;
            this.Title = "Option de l'application";
            this.Resizable = false;
            this.BackgroundColor = Colors.WhiteSmoke;
            Initialize();
        }

        /// <summary>
        /// Initialize components
        /// </summary>
        void Initialize()
        {
            radioButton1 = new RadioButton("Groupeur Selvira intégré");
            radioButton2 = new RadioButton("Programme de groupage ATIH");
            fileSelected.Filters.Add(new FileDialogFilter("Groupeur", "*.exe"));
            fileSelected.MinWidth = 220;

            // A chained assignment gives radioButton2, the file selector and radioButton1 the same
            // top margin of 6.
            radioButton2.MarginTop = fileSelected.MarginTop = radioButton1.MarginTop = 6;
            // Sharing radioButton2's group makes the two options exclusive, so activating one
            // deactivates the other.
            radioButton1.Group = radioButton2.Group;
            // Hooking the group rather than each button means one handler sees every change of the
            // active option.
            radioButton2.Group.ActiveRadioButtonChanged += Group_ActiveRadioButtonChanged;
            radioButton1.Active = true;

            //Frame groupe Groupage
            VBox vBox = new VBox();
            Frame frameGroupage = new Frame(vBox);
            frameGroupage.Label = "Fonction de groupage";
            frameGroupage.Padding = 10;
            vBox.Spacing = 0;
            vBox.PackStart(radioButton1);
            vBox.PackStart(radioButton2);
            vBox.PackStart(fileSelected);

            //AVERTISSEMENT
            Label labelAvertissement = new Label();
            labelAvertissement.MarginTop = 9;
            labelAvertissement.Markup = "<i><b>Attention !</b>" + Environment.NewLine +
                "Le PdG-SSR fourni par l'ATIH" + Environment.NewLine +
                "ne fonctionne qu'avec Windows</i>";
            vBox.PackStart(labelAvertissement);

            //bouton de sauvegarde
            Button btnSave = new Button("Enregistrer");
            btnSave.Clicked += onSave;
            btnSave.Margin = 5;

            //Vertical Box contenant les éléments
            VBox myVerticalBox = new VBox();
            myVerticalBox.PackStart(frameGroupage);
            myVerticalBox.PackStart(btnSave);

            Content = myVerticalBox;
        }

        void Group_ActiveRadioButtonChanged(object sender, EventArgs e)
        {
            // The path can only be edited while the external program is chosen; picking
            // radioButton1 greys the selector out.
            fileSelected.Sensitive = radioButton2.Active;
        }

        /// <summary>
        /// Bouton sauvegarde cliqué
        /// </summary>
        /// <param name="sender">L'expéditeur</param>
        /// <param name="e">The event args.</param>
        void onSave(object sender, EventArgs e)
        {
            if (radioButton2.Active)
            {
                // File.Exists is false for an empty or null name as well as for a missing file, so
                // an unset selector also leads to the fallback.
                if (!File.Exists(fileSelected.FileName))
                {
                    // Clearing the name and reactivating radioButton1 puts the dialog back on the
                    // integrated grouper instead of keeping an unusable path.
                    fileSelected.FileName = "";
                    radioButton1.Active = true;
                }
                else if (!fileSelected.FileName.EndsWith("grpssr.exe"))
                {
                    MessageDialogXP.ShowWarning("Le fichier sélectionné ne semble pas correspondre avec le programme de groupage fournit par l'ATIH (grpssr.exe)", null);
                }
            }

            // Close runs on every path, including after the warning and after the fallback to the
            // integrated option.
            Close();
        }
    }
}
