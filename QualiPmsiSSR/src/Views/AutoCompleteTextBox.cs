/*
 * A text entry with clickable suggestions packed below it, drawn from a code-to-label dictionary.
 * Typing more than two characters lists the codes that start with the text, grouped by prefix.
 * When none match, or the text is too long to be a code, it shows a "Rechercher" link instead,
 * which lists labels containing the text. Choosing a suggestion writes "code - label" into the
 * entry, and the " - " it contains keeps the next change from reopening the list.
 */
using System;
using System.Collections.Generic;
using Xwt;

namespace QualiPmsiSSR.Views
{
    public class AutoCompleteTextBox : VBox
    {
        public TextEntry TextEntry;
        VBox box;

        Dictionary<string, string> suggestions;

        public AutoCompleteTextBox(Dictionary<string, string> autocompletion)
        {
            TextEntry = new TextEntry();
            box = new VBox();

            suggestions = autocompletion;

            Spacing = box.Spacing = 0;

            TextEntry.Changed += onTextChanged;

            this.PackStart(TextEntry);
            this.PackStart(box);
        }

        void onTextChanged(object sender, EventArgs args)
        {
            box.Clear();

            // Fewer than three characters, or text that already holds a chosen "code - label",
            // leaves the list empty.
            if (TextEntry.Text.Length > 2 && !TextEntry.Text.Contains(" - "))
            {
                LinkLabel lastOne = null;

                // suggestions from code to display
                if (TextEntry.Text.Length < 8)
                {
                    var code = TextEntry.Text.ToUpper();
                    // Approximate number of characters that fit, at six pixels per character.
                    int width = (int)TextEntry.Size.Width / 6;
                    // Starts as a single space, which excludes only keys beginning with a space.
                    var lastcode = " ";

                    foreach (var pair in suggestions)
                    {
                        if (pair.Key.StartsWith(code) && !pair.Key.StartsWith(lastcode))
                        {
                            lastOne = new LinkLabel();
                            lastOne.TooltipText = pair.Key + " - " + pair.Value;

                            // Long entries are shortened. With width 60, half is 30, and the text
                            // keeps its first and last 30 characters around "…". With width 40, it
                            // keeps the first 38 characters and adds "…".
                            if (lastOne.TooltipText.Length > width)
                            {
                                if (width > 50)
                                {
                                    int half = width / 2;
                                    lastOne.Text = lastOne.TooltipText.Substring(0, half) + "…" + lastOne.TooltipText.Substring(lastOne.TooltipText.Length - half);
                                }
                                else lastOne.Text = lastOne.TooltipText.Substring(0, width - 2) + "…";
                            }
                            else lastOne.Text = lastOne.TooltipText;

                            lastOne.GotFocus += onLinkClicked;
                            lastOne.ButtonPressed += onLinkClicked;
                            box.PackStart(lastOne);

                            // prevent displaying codes starting with the same prefix (eg for Q-, display only QAGM00)
                            if (pair.Key.Length > code.Length && code.Length < 5)
                            {
                                // A '+' right after the typed code is taken into the prefix. For
                                // code "AB" and key "AB+C1", lastcode becomes "AB+C"; for code
                                // "QA" and key "QAGM00", it becomes "QAG". Only this latest prefix
                                // is remembered, so only the keys that start with it are skipped.
                                if (pair.Key[code.Length] == '+')
                                    lastcode = pair.Key.Substring(0, code.Length + 2);
                                else
                                    lastcode = pair.Key.Substring(0, code.Length + 1);
                            }
                        }
                    }
                }

                // suggestions from text to display
                if (lastOne == null)
                {
                    // Reached when no code matched, and always when the text is 8 characters or
                    // more, since the code loop is then skipped.
                    lastOne = new LinkLabel("Rechercher");
                    lastOne.GotFocus += onSearchLinkClicked;
                    lastOne.ButtonPressed += onSearchLinkClicked;
                    box.PackStart(lastOne);
                }

                // The bottom margin on the last link spaces the list from the widgets below it.
                lastOne.MarginBottom = 7;
            }
        }

        void onSearchLinkClicked(object sender, EventArgs args)
        {
            // Matches labels that contain the text as typed, in upper case, or with its first
            // letter capitalized. At most 25 links are shown: the 26th match adds " . . ." with
            // its own margin and stops.
            box.Clear();

            var code = TextEntry.Text.ToUpper();
            var text = TextEntry.Text[0].ToString().ToUpper() + TextEntry.Text.Substring(1);
            int width = (int)TextEntry.Size.Width / 6;
            LinkLabel lastOne = null;
            int count = 0;

            foreach (var pair in suggestions)
            {
                if (pair.Value.Contains(TextEntry.Text) || pair.Value.Contains(code) || pair.Value.Contains(text) )
                {
                    if (++count == 26)
                    {
                        var ellipsis = new Label(" . . .");
                        ellipsis.MarginBottom = 9;
                        box.PackStart(ellipsis);
                        return;
                    }

                    lastOne = new LinkLabel();
                    lastOne.TooltipText = pair.Key + " - " + pair.Value;

                    if (lastOne.TooltipText.Length > width)
                    {
                        if (width > 50)
                        {
                            int half = width / 2;
                            lastOne.Text = lastOne.TooltipText.Substring(0, half) + "…" + lastOne.TooltipText.Substring(lastOne.TooltipText.Length - half);
                        }
                        else lastOne.Text = lastOne.TooltipText.Substring(0, width - 2) + "…";
                    }
                    else lastOne.Text = lastOne.TooltipText;
                    

                    lastOne.GotFocus += onLinkClicked;
                    lastOne.ButtonPressed += onLinkClicked;
                    box.PackStart(lastOne);
                }
            }

            if (lastOne != null) lastOne.MarginBottom = 7;
        }

        void onLinkClicked(object sender, EventArgs args)
        {
            // Bound to both GotFocus and ButtonPressed, so moving focus onto a link selects it
            // just as a click does. The written text contains " - ", so onTextChanged then clears
            // the list.
            var link = (LinkLabel)sender;
            TextEntry.Text = link.TooltipText;
        }

    }
}
