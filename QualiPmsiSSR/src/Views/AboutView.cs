using System;
using System.IO;
using Xwt;
using Xwt.Drawing;
using QualiPmsiSSR.Models;

namespace QualiPmsiSSR.Views
{
    public class AboutView : Dialog
    {
        public AboutView(AboutModel model)
        {
            ShowInTaskbar = false;
            Icon = Program.Icon;
            Title = "Informations à propos de QualiPMSI";
            Resizable = false;
            BackgroundColor = Colors.White;

            // logo
            var logo = new ImageView(Image.FromFile(Path.Combine(Program.Directory, "icons", "LogoSelvira.png")).Scale(.3));
            logo.MarginLeft = 10;
            logo.MarginRight = 20;
            logo.MarginBottom = 5;

            // différentes info
            var info = new VBox();
            var version = new Label();
            // Only the major version in the bold title; the full version follows below.
            version.Markup = "<b>" + model.AssemblyProduct() + " " + model.AssemblyVersion().Major +"</b>";
            version.MarginTop = 5;
            info.PackStart(version);
            info.PackStart(new Label(model.AssemblyDescription()));
            info.PackStart(new Label("Version " + model.AssemblyVersion().ToString()));

            var copyright = new Label(model.AssemblyCopyright());
            // Uri must be set separately for the link to open anything.
            var website = new LinkLabel("http://www.publisher.example");
            website.Uri = new Uri("http://www.publisher.example");
            copyright.MarginBottom = 10;
            info.PackStart(website);
            info.PackEnd(copyright);

            // logo avec le reste
            var prebox = new HBox();
            prebox.PackStart(logo);
            prebox.PackStart(info);

            // license
            var licence = new ScrollView(new TextEntry(){ MultiLine = true, ReadOnly = true, Text = System.IO.File.ReadAllText(Path.Combine(Program.Directory, "LICENSE.txt"))});
            // These minimum sizes keep several license lines visible in a dialog that cannot be
            // resized.
            licence.MinWidth = 400;
            licence.MinHeight = 130;

            // all together
            var layout = new VBox();
            layout.PackStart(prebox);
            layout.PackStart(licence);

            Content = layout;
        }
    }
}
