/*
 * Formats how long ago a date was as localized text, picking a wording bucket from the elapsed
 * seconds and filling unit counts into localized strings.
 */
using System;
using Zendelix.Services;

namespace Zendelix.Engine
{
	public class DataFormatter
	{
		ILocalization _localization;
		public DataFormatter(ILocalization localization) 
		{
			_localization = localization;
		}

		/// <summary>
		/// If the localized text contains a brace it is treated as a format template with the count
		/// as {0}; otherwise the count is put in front with a space, so a plain text "minutes ago"
		/// with 5 gives "5 minutes ago".
		/// </summary>
		string FormatUnits(int unit, string unitname_string_id)
		{
			string formattedUnits = _localization.GetString(unitname_string_id);
			if (formattedUnits.Contains("{"))
			{
				return string.Format(formattedUnits, unit);
			}
			return unit.ToString() + " " + formattedUnits;
		}

		public string FromNow(DateTime date)
		{
			// Uses local time, so the date passed in is expected to be local too.
			DateTime now = DateTime.Now;
			TimeSpan ts = new TimeSpan(now.Ticks - date.Ticks);

			double delta = ts.TotalSeconds;

			// A date in the future gives the "not yet" text.
			if (delta < 0)
			{
				return _localization.GetString("not_yet");
			}

			if (delta < 60)
			{
				// Under a minute, 0 seconds still goes through the plural form; only exactly 1
				// uses the singular text.
				if (ts.Seconds != 1)
				{
					return FormatUnits(ts.Seconds, "seconds_ago");
				}

				return _localization.GetString("a_second_ago");
			}
			if (delta < 120)
			{
				return _localization.GetString("a_minute_ago");
			}
			if (delta < 2700) // 45 * 60
			{
				return FormatUnits(ts.Minutes, "minutes_ago");
			}
			if (delta < 5400) // 90 * 60
			{
				return _localization.GetString("an_hour_ago");
			}
			if (delta < 86400) // 24 * 60 * 60
			{
				// From 5400 seconds the hour count starts at 1, so 5400 s gives FormatUnits(1,
				// "hours_ago").
				return FormatUnits(ts.Hours, "hours_ago");
			}
			if (delta < 172800) // 48 * 60 * 60
			{
				return _localization.GetString("yesterday");
			}
			if (delta < 2592000) // 30 * 24 * 60 * 60
			{
				return FormatUnits(ts.Days, "days_ago");
			}
			if (delta < 31104000) // 12 * 30 * 24 * 60 * 60
			{
				// Covers 30 to 359 days; 30 to 59 days floor to 1 and use the singular text, 60
				// days give 2.
				int months = Convert.ToInt32(Math.Floor((double)ts.Days / 30));
				if (months > 1)
					return FormatUnits(months, "months_ago");
				
				return _localization.GetString("a_month_ago");
				
			}
			// Reached from 360 days on; up to 729 days the floor is 0 or 1 and both give the
			// singular text, 730 days give 2.
			int years = Convert.ToInt32(Math.Floor((double)ts.Days / 365));
			if (years > 1)
				return FormatUnits(years, "years_ago");
			
			return _localization.GetString("a_year_ago");
		}
	}
}
