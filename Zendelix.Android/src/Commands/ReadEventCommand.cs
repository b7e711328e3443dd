/*
 * Handles opening an activity event. It marks the event read once, then opens what it concerns. An
 * unviewed event is marked read on the server under a progress indicator, stamped with the current
 * time and counted down in the notifier. The event type then picks a follow-up command, which runs
 * through RunCommand. Follows and profile views open the other user's profile; downloads, views
 * and likes open the track or song. Other types, or events missing their target, open nothing.
 */
using Zendelix.Commands;
using Zendelix.Dto;
using Zendelix.Services;
using System;
using System.Threading.Tasks;
namespace Zendelix.Commands
{
    public class ReadEventCommand : BaseUICommand
    {
        private EventDto _event;

        public ReadEventCommand(EventDto val)
        {
            _event = val;
        }

        public override async Task Execute()
        {
            // ViewedAt acts as the read flag, so an already viewed event makes no server call and
            // leaves the notifier count alone.
            if (!_event.ViewedAt.HasValue)
            {
                await Workspace.FormPresenter.WithProgress(async () =>
                {
                    await ServiceClient.MarkEventAsRead(_event.Id);
                    _event.ViewedAt = DateTime.Now;
                });

                // Runs only after the awaited progress block returns, so the count drops after the
                // server call.
                ZendelixNotifier.Instance.MarkOneEventAsRead();
            }

            ICommand command = null;

            if (_event.TypeId == EventType.UserFollow || _event.TypeId == EventType.UserProfilePageView)
            {
                if (_event.CreatedBy != null)
                {
                    var userId = _event.CreatedBy.Id;

                    // The profile of the follower or viewer opens; an event that the current
                    // user created runs no command.
                    if (!IsCurrentUserOwner(userId))
                    {
                        command = new OpenUserProfileCommand(userId, null, true);
                    }
                }
            }
            else if (_event.TypeId == EventType.TrackDownload && _event.Track != null)
            {
                // Track downloads and song views open with the Info tab first; song likes, song
                // downloads and track views open with SubForm.None.
                command = new OpenTrackCommand(_event.Track.Id, SubForm.Info, true);
            }
            else if (_event.TypeId == EventType.SongView && _event.Song != null)
            {
                command = new OpenSongCommand(_event.Song.Id, SubForm.Info, true);
            }
            else if ((_event.TypeId == EventType.SongLike || _event.TypeId == EventType.SongDownload)
                && _event.Song != null)
            {
                command = new OpenSongCommand(_event.Song.Id, SubForm.None, true);
            }
            else if (_event.TypeId == EventType.TrackView && _event.Track != null)
            {
                command = new OpenTrackCommand(_event.Track.Id, SubForm.None, true);
            }

            if (command != null)
            {
                await RunCommand(command);
            }
        }
    }
}
