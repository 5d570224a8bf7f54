/*
 * Shows message, warning, error and confirm boxes. When the system is Windows NT with major
 * version 5, it builds a plain Xwt Dialog with a word-wrapped label and command buttons.
 * Everywhere else it calls the matching Xwt.MessageDialog method. The parent window is optional
 * and is passed to either path.
 */
using System;
using Xwt;

namespace QualiPmsiSSR.Views
{
	public static class MessageDialogXP
	{
		public static void ShowMessage(string text, WindowFrame parent = null)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5) {
				ShowDialog (text, parent);
			} else {
				Xwt.MessageDialog.ShowMessage (parent, text);
			}
		}

		public static void ShowWarning(string text, WindowFrame parent = null)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5) {
				ShowDialog (text, parent);
			} else {
				Xwt.MessageDialog.ShowWarning (parent, text);
			}
		}

		public static void ShowError(string text, WindowFrame parent = null)
		{
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5) {
				ShowDialog (text, parent);
			} else {
				Xwt.MessageDialog.ShowError (parent, text);
			}
		}

		/// <summary>
		/// One OK button, fixed width of 300, not resizable; Run blocks until the dialog closes.
		/// </summary>
		private static void ShowDialog(string text, WindowFrame parent)
		{
			Label content = new Label (text);
			content.Wrap = WrapMode.Word;
			content.MarginBottom = 9;
			Xwt.Dialog dialog = new Dialog ();
			dialog.Width = 300;
			dialog.ShowInTaskbar = false;
			dialog.Resizable = false;
			dialog.Content = content;
			dialog.Buttons.Add (new Xwt.Command[] { Xwt.Command.Ok });
			dialog.Run (parent);
		}

		public static bool Confirm(string text, WindowFrame parent = null)
		{
			// Unlike the other three, this test accepts any major version up to 5. Only an OK
			// answer returns true; Cancel or closing the box returns false.
			if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major <= 5) {
				Label content = new Label (text);
				content.Wrap = WrapMode.Word;
				content.MarginBottom = 9;
				Xwt.Dialog dialog = new Dialog ();
				dialog.Width = 300;
				dialog.ShowInTaskbar = false;
				dialog.Resizable = false;
				dialog.Content = content;
				dialog.Buttons.Add (new Xwt.Command[] { Xwt.Command.Ok });
				dialog.Buttons.Add (new Xwt.Command[] { Xwt.Command.Cancel });
				return (dialog.Run (parent) == Command.Ok);
			} else {
				return Xwt.MessageDialog.Confirm (parent, new ConfirmationMessage (text, Command.Ok));
			}
		}
	}
}
