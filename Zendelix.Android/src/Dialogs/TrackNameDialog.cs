/*
 * Shows an editable name in a dialog and reports the text through NameChanged only when OK is
 * pressed. The name comes from the constructor or, after Android recreates the fragment, from its
 * arguments.
 */
using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Android.Support.V4.App;
using Android.Content;

namespace Zendelix.Dialogs
{
	public class TrackNameDialog : Android.Support.V4.App.DialogFragment
	{
		private EditText _styleName;
		private string _name;

		/// <summary>
		/// Called with the current text on OK. When it is null, nothing is reported.
		/// </summary>
		public Action<string> NameChanged { get; set; }

		/// <summary>
		/// The name is kept in a field and in arguments. If Android recreates the fragment,
		/// the parameterless constructor is used and the name is read back from arguments.
		/// </summary>
		public TrackNameDialog(string name)
		{
			_name = name;
			var args = new Bundle();
			args.PutString("name", name);
			Arguments = args;
		}

		public TrackNameDialog()
		{
		}

		public override Dialog OnCreateDialog(Bundle savedInstanceState)
		{
			var builder = new AlertDialog.Builder(Activity);

			var view = Activity.LayoutInflater.Inflate(Resource.Layout.dialog_track_rename, null);
			_styleName = view.FindViewById<EditText>(Resource.Id.styleName);

			// A name set by the constructor takes precedence over the value stored in arguments.
			if (_name == null && Arguments != null)
				_name = Arguments.GetString("name");
			_styleName.Text = _name;
			builder.SetView(view)
				.SetPositiveButton(Resource.String.action_ok, StyleNameChanged)
				.SetNegativeButton(Resource.String.cancel, StyleNameChanged);

			return builder.Create();
		}

		void StyleNameChanged(object sender, DialogClickEventArgs e)
		{
			// Both buttons share this handler, so Cancel falls through without calling
			// NameChanged.
			if (e.Which == (int)DialogButtonType.Positive && NameChanged != null)
				NameChanged(_styleName.Text);
		}

		/// <summary>
		/// Clears the callback and releases the text field when disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				NameChanged = null;

				if (_styleName != null)
				{
					_styleName.Dispose();
					_styleName = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
