/*
 * Holds a friend entry's id, title and image, plus a list of nested friend entries. Init sets all
 * four, taking the nested list from Util.GenerateFriends and keeping only its last two entries.
 */
using System.Collections.Generic;
using Zendelix.Adapters;

namespace Zendelix.Models
{
    public class FriendViewModel
    {

        #region Properties

        private string m_Image;

        public string Image
        {
            get
            {
                return m_Image;
            }
            set
            {
                m_Image = value;
            }
        }

        /// <summary>
        /// Title starts empty, while Image and Items stay null until they are set or Init runs.
        /// </summary>
        private string m_Title = string.Empty;

        private long m_Id;

        public long Id
        {
            get
            {
                return m_Id;
            }
            set
            {
                m_Id = value;
            }
        }

        public string Title
        {
            get
            {
                return m_Title;
            }
            set
            {
                m_Title = value;
            }
        }

        public void Init(int id, string title, string image)
        {
            // The int id is widened into the long Id.
            this.Id = id;
            this.Title = title;
            this.Image = image;

            this.Items = Util.GenerateFriends();
            // Keeps only the last two entries: from 5 generated friends, RemoveRange(0, 3) leaves
            // the items at positions 3 and 4. With fewer than two, the count is negative and
            // RemoveRange throws ArgumentOutOfRangeException.
            this.Items.RemoveRange(0, this.Items.Count - 2);
        }

        private List<FriendViewModel> m_Items;

        public List<FriendViewModel> Items
        {
            get
            {
                return m_Items;
            }
            set
            {
                m_Items = value;
            }
        }
        #endregion
    }
}
