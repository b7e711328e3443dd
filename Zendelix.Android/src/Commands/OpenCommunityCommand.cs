/*
 * Opens the community forum page through Workspace.OpenUrl. The link's campaign query names the
 * app's name-and-OS id as the traffic source.
 */
using Android.Content;
using Zendelix.Helpers;
using System.Threading.Tasks;

namespace Zendelix.Commands
{
    public class OpenCommunityCommand : BaseUICommand
    {
        public override Task Execute()
        {
            string name = Workspace.AppNameIdWithOS;
            Workspace.OpenUrl(Context, "http://forums.zendelix.com/c/zendelix?utm_source=" + name + "&utm_medium=link&utm_campaign=zendelix");
            return Task.FromResult(0);
        }
    }
}
