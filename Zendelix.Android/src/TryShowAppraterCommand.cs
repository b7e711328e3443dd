/*
 * Asks the AppRater whether to prompt; if it does, a like-the-app dialog leads to either a
 * feedback prompt or a rating prompt, and each one records the answer on the AppRater and tracks
 * an analytics event. The completion handler runs once the chain ends, or at once when DoAction
 * returns false.
 */
using System;
using System.Threading.Tasks;

using Zendelix;
using Zendelix.Commands;
using Zendelix.Helper;
using Zendelix.Screens;
using Zendelix.Services;

namespace Zendelix
{
  public class TryShowAppraterCommand : BaseUICommand
  {
    private AppRater _appRater;

    private Action _completeHandler;

    public TryShowAppraterCommand(Action completeHandler = null)
    {
      _completeHandler = completeHandler;
    }

    public override async Task Execute()
    {
      _appRater = Resolve<Zendelix.Services.AppRater>();

      // When DoAction returns true, calling the handler is left to the dialog callbacks below.
      if (!_appRater.DoAction(() =>
      {
        Analytics.TrackEvent(Context, "AppRater Show LikeApp");

        Workspace.FormPresenter.ShowYesNoDialog("", Localization.GetString("apprater_do_you_like_app"), Localization.GetString("no"), Localization.GetString("yes") + "!", null, (index) =>
        {
          // Index 0 leads to the feedback prompt and any other index to the rating prompt; the
          // follow-up dialog, not this one, calls the completion handler.
          if (index == 0)
          {
            ProvideFeedback();
          }
          else
          {
            RateApp();
          }
        }, Context);
      }
      ))
      {
        if (_completeHandler != null)
        {
          _completeHandler();
        }
      }

      await Task.FromResult(0);
    }

    protected void ProvideFeedback()
    {
      Workspace.FormPresenter.ShowYesNoDialog("", Localization.GetString("apprater_provide_feedback"), Localization.GetString("apprater_dontshow"), Localization.GetString("yes") + "!", null, (index) =>
     {
       // Index 0 reports false to the AppRater; any other index reports true and opens the
       // feedback flow. The handler runs after either choice.
       if (index == 0)
       {
         _appRater.OnFeedbackTapped(false);
         Analytics.TrackEvent(Context, "AppRater Feedback Cancel");
       }
       else
       {
         _appRater.OnFeedbackTapped(true);
         Analytics.TrackEvent(Context, "AppRater Feedback");

         this.Resolve<Workspace>().Feedback(Context);
       }

       if (_completeHandler != null)
       {
         _completeHandler();
       }
     }, Context);
    }

    protected void RateApp()
    {
      Workspace.FormPresenter.ShowYesNoDialog("", Localization.GetString("apprater_rate_app"), Localization.GetString("apprater_dontshow"), Localization.GetString("rate"), null, (index) =>
      {
        // Same pattern as ProvideFeedback: index 0 declines, and any other index records the
        // rating and calls Workspace.Rate.
        if (index == 0)
        {
          _appRater.OnRateAppTapped(false);
          Analytics.TrackEvent(Context, "AppRater Rate Cancel");
        }
        else
        {
          _appRater.OnRateAppTapped(true);
          Analytics.TrackEvent(Context, "AppRater Rate");

          this.Resolve<Workspace>().Rate();
        }

        if (_completeHandler != null)
        {
          _completeHandler();
        }
      }, Context);
    }
  }
}
