/*
 * Lists the defined members of an enum type whose bits are all set in a value. For flags A=1, B=2
 * and C=4, the value A|C gives A and C, so the count is 2.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zendelix.Extensions
{
	public static class EnumExt
	{
        /// <summary>
        /// A member valued 0 is always included, since HasFlag with zero is true.
        /// </summary>
        public static IEnumerable<Enum> GetFlags(this Enum input)
        {
            foreach (Enum value in Enum.GetValues(input.GetType()))
                if (input.HasFlag(value))
                    yield return value;
        }

        public static int GetCount(this Enum input)
        {
            return GetFlags(input).Count();
        }
	}
}
