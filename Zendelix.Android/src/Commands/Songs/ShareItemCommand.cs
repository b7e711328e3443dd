/*
 * Shares a song or another list item as plain text through the system chooser. The constructors
 * capture the name, the creator's username and the URL. Execute then builds a full link with the
 * service client's song or track URL builder, depending on whether the item is a song.
 */
using Android.Content;
using Android.OS;
using Android.Runtime;
using Zendelix.Activities;
using Zendelix.Dto;
using Zendelix.Sequencer;
using Zendelix.Services;
using System.Threading.Tasks;

namespace Zendelix.Commands.Songs
{
	public class ShareItemCommand : BaseUICommand
	{
		private string _name;
		private string _username;
		private string _url;
		private bool _isSong;
		private object _target;

		public ShareItemCommand(Song item)
		{
			_name = item.Name;
			_username = item.CreatedBy?.Username;
			_url = item.Url;
			_isSong = true;
		}

        public ShareItemCommand(ListItemDto item, object target = null)
        {
            _name = item.Name;
            _username = item.CreatedBy?.Username;
            _url = item.Url;
            _target = target;

            // Only SongDto items use the song link; every other ListItemDto is shared as a track.
            if(item is SongDto)
            {
                _isSong = true;
            }
        }

        public override async Task Execute()
		{
            Helper.Analytics.TrackEvent(this, "Share Song");
			var Subject = "Zendelix: " + _name + " by " + _username;
			var data = (_isSong ? Resolve<ServiceClient>().SongUrl(_url) : Resolve<ServiceClient>().TrackUrl(_url));
			// A missing creator leaves the username null, which concatenates as empty text. For
			// example, a song named Blue gives "Blue by , from #Zendelix", followed by a newline
			// and the link.
			var txt = _name + " by " + _username + ", from #Zendelix";

			Intent intent = new Intent(Android.Content.Intent.ActionSend);
			intent.SetType("text/plain");
			intent.PutExtra(Intent.ExtraSubject, Subject);
			intent.PutExtra(Intent.ExtraText, txt + "\n" + data);

			Context.StartActivity(Intent.CreateChooser(intent, "Share via"));
		}
	}
}
