/*
 * Contract for an awaitable command bound to an Android Context, with a read-only validity flag.
 */
using System.Threading.Tasks;
using Android.Content;

namespace Zendelix.Commands
{
  public interface ICommand
  {		
    Task Execute();
    Context Context { get; set; }
    bool IsValid { get; }
  }
}
