/*
 * Base for UI commands. It exposes app services and state as overridable properties and adds an
 * ownership check that other commands use to decide edit rights.
 */
using Zendelix.Commands;
using Zendelix.Services;
using Zendelix.Engine;

namespace Zendelix.Commands
{
    public abstract class BaseUICommand : AbstractCommand
    {
        /// <summary>
        /// Nothing is cached in these properties; each read calls Resolve again, and subclasses may
        /// override any of them.
        /// </summary>
        protected internal virtual ISettingsManager SettingsManager
        {
            get { return Resolve<ISettingsManager>(); }
        }

        protected internal virtual Profile Profile
        {
            get { return Resolve<Profile>(); }
        }

        protected internal virtual ServiceClient ServiceClient
        {
            get { return Resolve<ServiceClient>(); }
        }

        protected internal virtual ILocalization Localization
        {
            get { return Resolve<ILocalization>(); }
        }

        protected internal virtual Workspace Workspace
        {
            get { return Resolve<Workspace>(); }
        }

        protected internal virtual SongService SongService
        {
            get { return Resolve<SongService>(); }
        }

        protected internal virtual Settings Settings
        {
            get { return Resolve<Settings>(); }
        }

        /// <summary>
        /// Returns false when no profile is signed in or the id is null; otherwise the ids must
        /// match exactly, so "42" matches only a profile whose Id is "42".
        /// </summary>
        public bool IsCurrentUserOwner(string userId)
        {
            if (Workspace.Profile == null || userId == null)
            {
                return false;
            }

            return Workspace.Profile.Id == userId;
        }
    }
}
