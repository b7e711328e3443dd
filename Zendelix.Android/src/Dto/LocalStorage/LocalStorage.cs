/*
 * sqlite-net row classes for the local cache. Songs, tracks and their style and drumset variants
 * share LocalItem's keys and turn themselves into ListItemDto for lists, keeping nested users and
 * tags as serialized text. LocalSettings carries a schema version, and LocalVote records votes per
 * item.
 */
using Zendelix.Services;
using SQLite;
using System;
using System.Collections.Generic;

namespace Zendelix.Dto.LocalStorage
{
	/// <summary>
	/// https://components.xamarin.com/gettingstarted/sqlite-net
	/// </summary>
	public class LocalItem
	{
		/// <summary>
		/// Local row key assigned by SQLite, separate from ItemId, which holds the server id;
		/// ToItemDto sends both on as LocalId and Id.
		/// </summary>
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[MaxLength(250)]
		public string ItemId { get; set; }
		[MaxLength(int.MaxValue)]
		public string ItemData { get; set; }
		[MaxLength(250)]
		public string UserId { get; set; }

		/// <summary>
		/// Only the two ids are filled here; subclasses add their own columns to this result.
		/// </summary>
		public virtual ListItemDto ToItemDto()
		{
			return new ListItemDto
			{
				Id = ItemId,
				LocalId = Id,
			};
		}
	}

	public class LocalSong : LocalItem
	{
		[MaxLength(250)]
		public string Name { get; set; }
		public long Views { get; set; }
		public long Votes { get; set; }
		public DateTime CreatedAt { get; set; }
		[MaxLength(int.MaxValue)]
		public string CreatedBy { get; set; }
		[MaxLength(int.MaxValue)]
		public string Tags { get; set; }
		public int Instruments { get; set; }
        public bool IsRemix { get; set; }

		public override ListItemDto ToItemDto()
		{
			var serializer = Container.Instance.Resolve<ISerializer>();

			var result = base.ToItemDto();

			result.Name = Name;
			result.Views = Views;
			result.Votes = Votes;
			result.CreatedAt = CreatedAt;
			// CreatedBy is left null when empty, while missing tags become an empty list, so list
			// code always gets a non-null Tags.
			if (!string.IsNullOrEmpty(CreatedBy))
			{
				result.CreatedBy = serializer.FromString<UserDto>(CreatedBy);
			}
			if (!string.IsNullOrEmpty(Tags))
			{
				result.Tags = serializer.FromString<List<TagDto>>(Tags);
			}
			else
			{
				result.Tags = new List<TagDto>();
			}

			// Instruments is stored as a plain int, and the cast restores whatever value was
			// saved, including values with no named member.
			result.Instruments = (Instruments)Instruments;

			return result;
		}
	}

	public class LocalTrack : LocalItem
	{
		[MaxLength(250)]
		public string Name { get; set; }
		public long Views { get; set; }
		public long Votes { get; set; }
		public DateTime CreatedAt { get; set; }
		[MaxLength(int.MaxValue)]
		public string CreatedBy { get; set; }
		[MaxLength(int.MaxValue)]
		public string Tags { get; set; }

		public override ListItemDto ToItemDto()
		{
			var serializer = Container.Instance.Resolve<ISerializer>();

			var result = base.ToItemDto();

			result.Name = Name;
			result.Views = Views;
			result.Votes = Votes;
			result.CreatedAt = CreatedAt;
			if (!string.IsNullOrEmpty(CreatedBy))
			{
				result.CreatedBy = serializer.FromString<UserDto>(CreatedBy);
			}
			if (!string.IsNullOrEmpty(Tags))
			{
				result.Tags = serializer.FromString<List<TagDto>>(Tags);
			}
			else
			{
				result.Tags = new List<TagDto>();
			}

			return result;
		}
	}

	public class LocalSettings : LocalItem
	{
		private const int CURRENT_DB_VERSION = 1;

		public int Version { get; set; }

		/// <summary>
		/// New rows get version 1; rows read back from the database take the Version value that was
		/// stored.
		/// </summary>
		public LocalSettings()
		{
			Version = CURRENT_DB_VERSION;
		}
	}

	/// <summary>
	/// Kept as separate subclasses so sqlite-net stores styles and drumsets in their own tables
	/// with the track columns.
	/// </summary>
	public class LocalStyle : LocalTrack
	{

	}

	public class LocalDrumset : LocalTrack
	{

	}

	/// <summary>
	/// None of the indexes is unique, so several vote rows may share one item; the indexes only
	/// speed lookups by song, track, item and update time.
	/// </summary>
	public class LocalVote
	{
		[PrimaryKey, AutoIncrement]
		public int Id { get; set; }
		[Indexed]
		public string Song { get; set; }
		[Indexed]
		public string Track { get; set; }
		[Indexed]
		[MaxLength(250)]
		public string ItemId { get; set; }
		public string UserId { get; set; }
		[Indexed]
		public DateTime UpdatedAt { get; set; }
		public DateTime CreatedAt { get; set; }
		public bool Toggle { get; set; }
	}
}
