/*
 * Declares an exception deriving from ZendelixException, with only a parameterless constructor.
 */
namespace Zendelix.Engine.AndroidEx
{
	public class NoFPUException: ZendelixException
	{
		public NoFPUException ()
		{
		}
	}
}
