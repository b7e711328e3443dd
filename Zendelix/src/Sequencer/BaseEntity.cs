/*
 * Holds the identity, versioning and audit fields shared by entities, and lets subclasses copy all
 * of them onto another instance through CopyTo.
 */
using System;
using Zendelix.Dto;

namespace Zendelix.Sequencer
{
    public class BaseEntity
    {
        public int TypeVersion { get; set; }

        public int Version { get; set; }

        public string Id { get; set; }

        public int? LocalId { get; set; }
        
        public string Url { get; set; }

        /// <summary>
        /// An entity counts as new until it has a non-empty Id; LocalId plays no part in this.
        /// </summary>
        public bool IsNew => String.IsNullOrEmpty(this.Id);

        public UserDto CreatedBy { get; set; }

        public DateTime CreatedAt { get; set; }

        public DateTime? UpdatedAt { get; set; }

        public BaseEntity()
        {
            // CreatedAt defaults to construction time in UTC; CopyTo overwrites it with the
            // source's value.
            this.CreatedAt = DateTime.UtcNow;
        }

        protected void CopyTo(BaseEntity e)
        {
            e.TypeVersion = this.TypeVersion;
            e.Version = this.Version;
            e.Id = this.Id;
            e.LocalId = this.LocalId;
            e.Url = this.Url;
            e.CreatedBy = this.CreatedBy;
            e.CreatedAt = this.CreatedAt;
            e.UpdatedAt = this.UpdatedAt;
        }
    }
}
