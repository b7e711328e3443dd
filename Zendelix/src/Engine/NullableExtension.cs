/*
 * Orders nullable values with null before any value and two nulls equal; two values use the type's
 * default comparer, so null compared with 5 gives -1.
 */
using System;
using System.Collections.Generic;

namespace Zendelix.Engine
{
	public static class NullableExtension
	{
		public static int Compare<T>(this Nullable<T> n1, Nullable<T> n2) where T : struct
		{
			if (!n1.HasValue)
			{
				if (n2.HasValue)
				{
					return -1;
				}
				return 0;
			}

			if (!n2.HasValue)
			{
				return 1;
			}
			return Comparer<T>.Default.Compare(n1.Value, n2.Value);
		}
	}
}
