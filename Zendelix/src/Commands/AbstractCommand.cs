/*
 * Base for app commands: subclasses implement Execute, get services from the shared Container
 * singleton, and run nested commands through the Workspace with the Context assigned to them.
 */
using Android.Content;
using Zendelix.Services;
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands
{
    public abstract class AbstractCommand : ICommand
    {
        public AbstractCommand()
        {
        }

        protected virtual T Resolve<T>()
        {
            return Container.Instance.Resolve<T>();
        }

        public Context Context { get; set; }

        protected Object ParentForm
        {
            get { return Context; }
        }

        public abstract Task Execute();

        /// <summary>
        /// Set Context before calling, because it is passed to Workspace.RunCommand together with
        /// the nested command.
        /// </summary>
        protected async Task RunCommand(ICommand command, bool withProgress = true)
        {
            await Resolve<Workspace>().RunCommand(command, Context, withProgress);
        }

        public virtual bool IsValid { get { return true; } }
    }
}
