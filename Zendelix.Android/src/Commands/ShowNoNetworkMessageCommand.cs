/*
 * Shows the connection-error toast no more than once per two minutes; the timestamp is static, so
 * every instance of the command shares one throttle.
 */
using System;
using System.Threading.Tasks;

namespace Zendelix.Commands
{
  public class ShowNoNetworkMessageCommand : BaseUICommand
  {
    private static DateTime _lastShown = DateTime.MinValue;

    private const int MINIMUM_MINUTES_TO_WAIT_FOR_NEXT_MESSAGE = 2;

    public ShowNoNetworkMessageCommand()
    { }

    public override Task Execute()
    {
      // Starting at DateTime.MinValue lets the first call pass; a call 90 seconds after the last
      // toast gives 1.5 minutes and shows nothing.
      if (DateTime.Now.Subtract(_lastShown).TotalMinutes > MINIMUM_MINUTES_TO_WAIT_FOR_NEXT_MESSAGE)
      {
        Workspace.FormPresenter.ShowToast("connection_error_message", 3000, Context);
        _lastShown = DateTime.Now;
      }
      return Task.FromResult(0);
    }
  }
}
