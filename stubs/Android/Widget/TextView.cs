// Stand-in for Android.Widget text widgets (Mono.Android): TextView, EditText and Button keep their text, hint,
// colour, size, typeface and input type; setting Text raises TextChanged, OnEditorAction raises EditorAction.
using System;
using Android.Content;
using Android.Graphics;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;

namespace Android.Widget
{
	public class TextView : View
	{
		string _text = "";

		public TextView(Context context) : base(context) { }
		public TextView(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public string Text
		{
			get => _text;
			set
			{
				value = value ?? "";
				// Setting the same text again raises nothing here, while Android's setText reports
				// a change on every call.
				if (value == _text) return;
				_text = value;
				TextChanged?.Invoke(this, new TextChangedEventArgs(value));
			}
		}

		public string Hint { get; set; }
		public float TextSize { get; set; } = 14;
		public GravityFlags Gravity { get; set; }
		public Color TextColor { get; private set; } = Color.Black;
		public Typeface Typeface { get; private set; }
		public InputTypes InputType { get; set; } = InputTypes.ClassText;

		public event EventHandler<TextChangedEventArgs> TextChanged;
		public event EventHandler<EditorActionEventArgs> EditorAction;

		public void SetTextColor(Color color) { TextColor = color; }

		public void SetTypeface(Typeface tf, TypefaceStyle style) { Typeface = Typeface.Create(tf, style); }

		// What the keyboard's action key (e.g. Done or Search) does.
		public void OnEditorAction(ImeAction actionCode) { EditorAction?.Invoke(this, new EditorActionEventArgs(actionCode)); }

		internal override void ApplyAttributes(LayoutAttributes attrs)
		{
			base.ApplyAttributes(attrs);
			// The raw value is kept, so "@string/name" shows as that text; Android shows the
			// referenced string resource.
			_text = attrs["text"] ?? "";
			Hint = attrs["hint"];
			var inputType = attrs["inputType"];
			// Any other inputType, such as number, phone or textEmailAddress, becomes plain text
			// here; Android gives each its own class or variation.
			if (inputType != null)
				InputType = inputType.Contains("textVisiblePassword") ? InputTypes.ClassText | InputTypes.TextVariationVisiblePassword
					: inputType.Contains("textPassword") ? InputTypes.ClassText | InputTypes.TextVariationPassword : InputTypes.ClassText;
		}

		public class EditorActionEventArgs : EventArgs
		{
			public EditorActionEventArgs(ImeAction actionId) { ActionId = actionId; }
			public ImeAction ActionId { get; }
		}
	}

	public class EditText : TextView
	{
		public EditText(Context context) : base(context) { }
		public EditText(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class Button : TextView
	{
		public Button(Context context) : base(context) { }
		public Button(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class CompoundButton : Button
	{
		bool _checked;

		public CompoundButton(Context context) : base(context) { }
		public CompoundButton(Context context, IAttributeSet attrs) : base(context, attrs) { }

		public bool Checked
		{
			get => _checked;
			set
			{
				if (value == _checked) return;
				_checked = value;
				CheckedChange?.Invoke(this, new CheckedChangeEventArgs(value));
			}
		}

		public event EventHandler<CheckedChangeEventArgs> CheckedChange;

		// A tap toggles the button before the click handlers run.
		public override bool PerformClick()
		{
			Checked = !Checked;
			return base.PerformClick();
		}

		internal override void ApplyAttributes(LayoutAttributes attrs)
		{
			base.ApplyAttributes(attrs);
			_checked = attrs["checked"] == "true";
		}

		public class CheckedChangeEventArgs : EventArgs
		{
			public CheckedChangeEventArgs(bool isChecked) { IsChecked = isChecked; }
			public bool IsChecked { get; }
		}
	}

	public class Switch : CompoundButton
	{
		public Switch(Context context) : base(context) { }
		public Switch(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}

	public class CheckBox : CompoundButton
	{
		public CheckBox(Context context) : base(context) { }
		public CheckBox(Context context, IAttributeSet attrs) : base(context, attrs) { }
	}
}
