/*
 * Extension methods on UserDto. IsItMe is true only for a non-null user whose non-null Id equals
 * the Id of the profile resolved from the container.
 */
using Zendelix.Dto;
using Zendelix.Services;
using System;

namespace Zendelix.Extensions
{
	public static class UserDtoTempExt
	{
        public static long Songs(this UserDto u)
        {
            return new Random().Next(20, 400);
        }

        public static long Remixes(this UserDto u)
        {
            return new Random().Next(30, 500);
        }
		
        public static bool IsItMe(this UserDto u)
        {
            return u != null && u.Id != null && u.Id.Equals(Container.Instance.Resolve<Engine.Profile>().Id);
        }
	}
}
