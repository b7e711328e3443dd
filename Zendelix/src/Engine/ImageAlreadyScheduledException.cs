/*
 * Exception without a message or extra data, recognised only by its type.
 */
using System;

namespace Zendelix.Engine
{
	public class ImageAlreadyScheduledException : Exception
	{
		public ImageAlreadyScheduledException()
		{
		}
	}
}
