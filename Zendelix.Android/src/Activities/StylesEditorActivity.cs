/*
 * Style-track editor screen that reuses the shared track editor base. It only fixes the track type
 * to Styles in the constructor and sets the title from the "title" extra. When that extra is
 * missing or blank, the title falls back to the string resource named "style".
 */
using Android.App;
using Android.OS;
using Zendelix.Services;
using Android.Views;
using Android.Content;
using Android.Widget;
using Zendelix.Sequencer;
using FS = Zendelix.Engine.AndroidEx.AndroidSequencer;
using PatchesActivity = Zendelix.Activities.SelectInstrumentActivity;
using Android.Support.Design.Widget;
using Android.Graphics;

namespace Zendelix.Activities
{
	[Activity (Name = "com.zendelix.android.StylesEditorActivity", Theme = "@style/MyTheme")]
	public class StylesEditorActivity : TrackEditorBaseActivity
	{
		public StylesEditorActivity() 
		{
			_trackType = TrackType.Styles;
		}

		protected override void PostOnCreate (Bundle bundle)
		{
			base.PostOnCreate (bundle);
			string title = Intent.GetStringExtra ("title");
			title = string.IsNullOrWhiteSpace (title) ? GetString("style") : title; 

			Title = title;
		}
	}
}
