/*
 * Base page that exposes shared services as properties, each read calling
 * Container.Instance.Resolve with no field keeping the result, and looks up localized text by key
 * through the resolved ILocalization.
 */
using Zendelix.Services;
using Xamarin.Forms;

namespace Zendelix
{
  public class BaseContentPage : ContentPage
  {
    public BaseContentPage()
    { }

    internal Workspace Workspace { get { return this.Resolve<Workspace>(); } }

    internal Player Player { get { return this.Resolve<Player>(); } }

    public Settings Settings { get { return this.Resolve<Settings>(); } }

    internal ChordService ChordService { get { return this.Resolve<ChordService>();} }

    internal GuitarChordsService GuitarChordsService { get { return this.Resolve<GuitarChordsService>();} }

    public T Resolve<T>()
    {
      return Container.Instance.Resolve<T>();
    }

    public string GetString(string key)
    {
      return Container.Instance.Resolve<ILocalization>().GetString(key);
    }
  }
}
