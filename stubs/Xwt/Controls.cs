// Stand-in for Xwt over GTK# 2: labels, entries, buttons and the other simple controls.
using System;
using System.Collections.Generic;
using Xwt.Drawing;

namespace Xwt
{
	public class Label : Widget
	{
		internal readonly Gtk.Label label;
		string markup;

		public Label() : this("") { }

		public Label(string text) : this(new Gtk.Label(text)) { }

		Label(Gtk.Label label) : base(label)
		{
			this.label = label;
			// GTK# makes labels with mnemonics: an underscore in a file name must show.
			label.UseUnderline = false;
			label.Xalign = 0;
		}

		public virtual string Text
		{
			get { return label.Text; }
			set { label.Text = value ?? ""; }
		}

		/// <summary>
		/// Pango markup; the getter returns what was set, so that it can be appended to.
		/// </summary>
		public string Markup
		{
			get { return markup; }
			set { markup = value; label.Markup = value ?? ""; }
		}

		public Color TextColor
		{
			set { label.ModifyFg(Gtk.StateType.Normal, value.ToGdk()); }
		}

		public Alignment TextAlignment
		{
			set
			{
				label.Xalign = value == Alignment.Start ? 0 : value == Alignment.Center ? 0.5f : 1;
				label.Justify = value == Alignment.Start ? Gtk.Justification.Left : value == Alignment.Center ? Gtk.Justification.Center : Gtk.Justification.Right;
			}
		}

		public WrapMode Wrap
		{
			set
			{
				label.LineWrap = value != WrapMode.None;
				// In this stub every mode other than None wraps at word boundaries, so Character
				// still wraps by word. Xwt breaks between characters for that mode.
				label.LineWrapMode = Pango.WrapMode.Word;
			}
		}
	}

	/// <summary>
	/// A label drawn as a link; a click opens its Uri with the desktop's opener, xdg-open.
	/// </summary>
	public class LinkLabel : Label
	{
		string text;

		public Uri Uri;

		public LinkLabel() : this("") { }

		public LinkLabel(string text)
		{
			Text = text;
			ButtonPressed += delegate {
				if (Uri != null) System.Diagnostics.Process.Start("xdg-open", Uri.ToString());
			};
		}

		public override string Text
		{
			get { return text; }
			set
			{
				text = value;
				Markup = "<span foreground=\"blue\" underline=\"single\">" + GLib.Markup.EscapeText(value ?? "") + "</span>";
			}
		}
	}

	public class Button : Widget
	{
		public event EventHandler Clicked;

		public Button(string label) : base(new Gtk.Button(label))
		{
			((Gtk.Button)Native).Clicked += (o, args) => { if (Clicked != null) Clicked(this, EventArgs.Empty); };
		}
	}

	/// <summary>
	/// A one-line GTK entry, or a text view once MultiLine is set.
	/// </summary>
	public class TextEntry : Widget
	{
		readonly Gtk.Entry entry;
		Gtk.TextView textView;
		string placeholder;

		public event EventHandler Changed;

		public TextEntry() : this(new Gtk.Entry()) { }

		TextEntry(Gtk.Entry entry) : base(entry)
		{
			this.entry = entry;
			// GTK's default width, near twenty characters, would make rows of entries wider than
			// the screen.
			entry.WidthChars = 14;
			entry.Changed += (o, args) => { if (Changed != null) Changed(this, EventArgs.Empty); };
			entry.ExposeEvent += drawPlaceholder;
		}

		public string Text
		{
			get { return textView != null ? textView.Buffer.Text : entry.Text; }
			set
			{
				if (textView != null) textView.Buffer.Text = value ?? "";
				else entry.Text = value ?? "";
			}
		}

		public bool MultiLine
		{
			set
			{
				if (!value || textView != null) return;
				textView = new Gtk.TextView();
				textView.WrapMode = Gtk.WrapMode.Word;
				textView.Buffer.Changed += (o, args) => { if (Changed != null) Changed(this, EventArgs.Empty); };
				Native = textView;
			}
		}

		public bool ReadOnly
		{
			set
			{
				entry.IsEditable = !value;
				if (textView != null) textView.Editable = !value;
			}
		}

		/// <summary>
		/// GTK 2 entries have no placeholder: the text is drawn greyed in the empty entry while it
		/// has no focus.
		/// </summary>
		public string PlaceholderText
		{
			set { placeholder = value; entry.QueueDraw(); }
		}

		void drawPlaceholder(object o, Gtk.ExposeEventArgs args)
		{
			if (string.IsNullOrEmpty(placeholder) || entry.Text.Length > 0 || entry.HasFocus || args.Event.Window == entry.GdkWindow) return;
			int width, height, textWidth, textHeight;
			args.Event.Window.GetSize(out width, out height);
			using (var layout = entry.CreatePangoLayout(placeholder))
			{
				layout.GetPixelSize(out textWidth, out textHeight);
				args.Event.Window.DrawLayout(entry.Style.TextGC(Gtk.StateType.Insensitive), 2, (height - textHeight) / 2, layout);
			}
		}
	}

	public class CheckBox : Widget
	{
		readonly Gtk.CheckButton check;

		public CheckBox() : this(new Gtk.CheckButton()) { }

		CheckBox(Gtk.CheckButton check) : base(check)
		{
			this.check = check;
		}

		public string Label
		{
			get { return check.Label; }
			set { check.Label = value; }
		}

		public bool Active
		{
			get { return check.Active; }
			set { check.Active = value; }
		}
	}

	public class RadioButtonGroup
	{
		internal readonly Gtk.RadioButton Leader;

		public event EventHandler ActiveRadioButtonChanged;

		internal RadioButtonGroup(Gtk.RadioButton leader)
		{
			Leader = leader;
		}

		internal void OnActiveRadioButtonChanged()
		{
			if (ActiveRadioButtonChanged != null) ActiveRadioButtonChanged(this, EventArgs.Empty);
		}
	}

	public class RadioButton : Widget
	{
		readonly Gtk.RadioButton radio;
		RadioButtonGroup group;

		public RadioButton(string label) : this(new Gtk.RadioButton(label)) { }

		RadioButton(Gtk.RadioButton radio) : base(radio)
		{
			this.radio = radio;
			radio.Toggled += (o, args) => { if (radio.Active && group != null) group.OnActiveRadioButtonChanged(); };
		}

		public RadioButtonGroup Group
		{
			get { return group ?? (group = new RadioButtonGroup(radio)); }
			set
			{
				group = value;
				radio.Group = value.Leader.Group;
			}
		}

		public bool Active
		{
			get { return radio.Active; }
			set { radio.Active = value; }
		}
	}

	/// <summary>
	/// The items of a combo box, appended to its GTK text model as they are added.
	/// </summary>
	public class ItemCollection
	{
		readonly Gtk.ComboBox combo;
		internal readonly List<string> Texts = new List<string>();

		internal ItemCollection(Gtk.ComboBox combo)
		{
			this.combo = combo;
		}

		public void Add(object item)
		{
			Texts.Add(Convert.ToString(item));
			combo.AppendText(Convert.ToString(item));
		}
	}

	public class ComboBox : Widget
	{
		readonly Gtk.ComboBox combo;

		public readonly ItemCollection Items;

		public event EventHandler SelectionChanged;

		public ComboBox() : this(Gtk.ComboBox.NewText()) { }

		internal ComboBox(Gtk.ComboBox combo) : base(combo)
		{
			this.combo = combo;
			Items = new ItemCollection(combo);
			combo.Changed += (o, args) => { if (SelectionChanged != null) SelectionChanged(this, EventArgs.Empty); };
		}

		public int SelectedIndex
		{
			get { return combo.Active; }
			set { combo.Active = value; }
		}

		/// <summary>
		/// Selects the item of that text, or none when no item has it.
		/// </summary>
		public string SelectedText
		{
			get { return combo.ActiveText; }
			set { combo.Active = Items.Texts.IndexOf(value); }
		}
	}

	public class ComboBoxEntry : ComboBox
	{
		readonly Gtk.ComboBoxEntry combo;

		public ComboBoxEntry() : this(Gtk.ComboBoxEntry.NewText()) { }

		ComboBoxEntry(Gtk.ComboBoxEntry combo) : base(combo)
		{
			this.combo = combo;
		}

		/// <summary>
		/// The text of the entry, whether an item has it or not.
		/// </summary>
		public new string SelectedText
		{
			get { return combo.Entry.Text; }
			set { combo.Entry.Text = value ?? ""; }
		}
	}

	public class SpinButton : Widget
	{
		readonly Gtk.SpinButton spin;

		public SpinButton() : this(new Gtk.SpinButton(0, 100, 1)) { }

		SpinButton(Gtk.SpinButton spin) : base(spin)
		{
			this.spin = spin;
		}

		public int Digits
		{
			set { spin.Digits = (uint)value; }
		}

		public double MinimumValue
		{
			set { spin.SetRange(value, spin.Adjustment.Upper); }
		}

		public double MaximumValue
		{
			set { spin.SetRange(spin.Adjustment.Lower, value); }
		}

		public double IncrementValue
		{
			set { spin.SetIncrements(value, value * 10); }
		}

		public double Value
		{
			get { return spin.Value; }
			set { spin.Value = value; }
		}
	}

	public class HSlider : Widget
	{
		readonly Gtk.HScale scale;

		public event EventHandler ValueChanged;

		public HSlider() : this(new Gtk.HScale(0, 1, 1)) { }

		HSlider(Gtk.HScale scale) : base(scale)
		{
			this.scale = scale;
			scale.DrawValue = false;
			scale.WidthRequest = 100;
			scale.ValueChanged += (o, args) => { if (ValueChanged != null) ValueChanged(this, EventArgs.Empty); };
		}

		public double MinimumValue
		{
			set { scale.SetRange(value, scale.Adjustment.Upper); }
		}

		public double MaximumValue
		{
			set { scale.SetRange(scale.Adjustment.Lower, value); }
		}

		public double StepIncrement
		{
			set { scale.Adjustment.StepIncrement = value; }
		}

		/// <summary>
		/// With no decimal digits GTK rounds the value to whole steps.
		/// </summary>
		public bool SnapToTicks
		{
			// Here snapping rounds the value to whole numbers, whatever StepIncrement is. With a
			// step of 0.5, for example, no half value can be kept. Xwt instead snaps to the
			// nearest multiple of the step.
			set { scale.Digits = value ? 0 : 2; }
		}

		public double Value
		{
			get { return scale.Value; }
			set { scale.Value = value; }
		}
	}

	public class ProgressBar : Widget
	{
		readonly Gtk.ProgressBar bar;
		bool indeterminate;

		public ProgressBar() : this(new Gtk.ProgressBar()) { }

		ProgressBar(Gtk.ProgressBar bar) : base(bar)
		{
			this.bar = bar;
		}

		/// <summary>
		/// While indeterminate the bar pulses ten times a second.
		/// </summary>
		public bool Indeterminate
		{
			set
			{
				if (value && !indeterminate) GLib.Timeout.Add(100, () => { if (indeterminate) bar.Pulse(); return indeterminate; });
				indeterminate = value;
			}
		}

		public double Fraction
		{
			set { bar.Fraction = Math.Max(0, Math.Min(1, value)); }
		}
	}

	public class Calendar : Widget
	{
		readonly Gtk.Calendar calendar;

		public event EventHandler ValueChanged;

		public Calendar() : this(new Gtk.Calendar()) { }

		Calendar(Gtk.Calendar calendar) : base(calendar)
		{
			this.calendar = calendar;
			calendar.DaySelected += (o, args) => { if (ValueChanged != null) ValueChanged(this, EventArgs.Empty); };
		}

		public DateTime Date
		{
			get { return calendar.Date; }
			set { calendar.Date = value; }
		}
	}

	public class ImageView : Widget
	{
		readonly Gtk.Image image;

		public ImageView() : this(new Gtk.Image()) { }

		public ImageView(Image image) : this()
		{
			Image = image;
		}

		ImageView(Gtk.Image image) : base(image)
		{
			this.image = image;
		}

		public Image Image
		{
			set { image.Pixbuf = value.Pixbuf; }
		}
	}
}
