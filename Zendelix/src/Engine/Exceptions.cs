/*
 * Parameterless exception types with no message; callers tell the cases apart only by type.
 */
using System;
namespace Zendelix.Engine
{
	public class CantConnectException : Exception
	{
		public CantConnectException()
		{
		}
	}

	public class ZendelixException : Exception
	{
		public ZendelixException()
		{
		}
	}
}
