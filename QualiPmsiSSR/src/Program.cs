/*
 * The entry point offers a single command-line argument to Controller.LoadDatabase before Xwt
 * starts. It then loads the shared icon, and Controller.Start picks the first window before the
 * event loop runs.
 */
using System;
using System.IO;
using Xwt;
using Xwt.Drawing;

namespace QualiPmsiSSR
{
    static class Program
    {
        static public Image Icon;
        static public string Directory = AppDomain.CurrentDomain.BaseDirectory;

        [STAThread]
        static void Main(string[] args)
        {
            if(args!=null && args.Length == 1) Controller.LoadDatabase(args[0]);

            Application.Initialize();

            Icon = Image.FromFile(System.IO.Path.Combine(Directory, "icons", "LogoSelvira.png"));

            Controller.Start();
            Application.Run();
        }
    }
}
