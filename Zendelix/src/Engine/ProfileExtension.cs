/*
 * Derives a transfer object and a subscription check from a Profile.
 */
using System;
using Zendelix.Dto;

namespace Zendelix.Engine
{
	public static class ProfileExtension
	{
		public static UserDto ToDto(this Profile profile)
		{
			return new UserDto
			{
				Id = profile.Id,
				HasPro = HasSubscription(profile),
				About = profile.About,
				FirstName = profile.FirstName,
				LastName = profile.LastName,
				Picture = profile.Picture,
				Username = profile.Username,
				CreatedAt = profile.CreatedAt,
				Website = profile.Website
			};
		}

		/// <summary>
		/// The expiry must fall after today's UTC date, so an expiry dated today already counts as
		/// no subscription; null gives false.
		/// </summary>
		public static bool HasSubscription(this Profile profile)
		{
			if (profile.ProExpiration != null)
			{
				return profile.ProExpiration.Value > DateTime.UtcNow.Date;
			}
			return false;
		}
	}
}
