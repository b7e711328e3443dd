/*
 * A linear layout that shows a list of tags as "#"-prefixed labels and raises TagClicked with the
 * tag text when one is tapped. Tag views come from a pool whose create function inflates
 * tags_view_layout and hooks the click handler, and whose release function detaches the view and
 * hides it. InitTags releases all pooled views and then lays the tags out either in one horizontal
 * row or in stacked rows of at most MaxInRow. The indexer and InvalidateTag reach tag views by
 * their position in the pool's used list, and TagWrapper relies on them to edit one tag.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Zendelix.Dto;

namespace Zendelix.Views
{

    public class TagsView : LinearLayout
    {
        private ObjectPool<View> _deadpool;

        public float RowsMargin { get; set; }
        public float TextSize { get; set; }
        public int MaxInRow { get; set; }
        public bool IsOneRow { get; set; }


        public event EventHandler<TagViewEventArgs> TagClicked;


        public View InflateTag(string text, float textSize, ViewGroup parent)
        {

            // A pooled view may be new or reused. A released view was left hidden and without a
            // parent, so it can be added again but must be made visible.
            var  newItem = _deadpool.GetObject();
            parent.AddView(newItem);
            newItem.Visibility = ViewStates.Visible;
            newItem.BringToFront();

            var tv = newItem.FindViewById<TextView>(Resource.Id.tv);
            // InflateTag is the only place that adds the "#", and TagClickedHandler strips it
            // again.
            tv.Text = "#" + text;
            tv.SetTextSize(global::Android.Util.ComplexUnitType.Px, textSize);
            return newItem;
        }

        /// <summary>
        /// TrimStart removes every leading '#', so a tag named "#x", shown as "##x", is reported as
        /// "x".
        /// </summary>
        void TagClickedHandler (object sender, EventArgs e)
        {
            // Sender is the inner TextView, because the click handler is attached to it and not to
            // the inflated root view. The "#" shown before the tag is not part of it.
            var tagText = (sender as TextView).Text.TrimStart('#');

            if (TagClicked != null)
            {
                TagClicked(this, new TagViewEventArgs(tagText));
            }
        }

        private void ClearTags()
        {
           // Releasing first detaches each tag view from the row that holds it. RemoveAllViews
           // then drops the row layouts from an earlier multi-row pass, which are created anew
           // each time.
           _deadpool.ReleaseAll();
           RemoveAllViews();
        }


        public void InitTags(List<TagDto> tags)
        {
            ClearTags();

            if (tags != null)
            {
                // One-row mode shows at most MaxInRow tags and drops the rest: with MaxInRow 2 and
                // five tags, only the first two appear. An empty list also lands here and shows
                // nothing, as does a MaxInRow of 0.
                if (IsOneRow || tags.Count <= MaxInRow)
                {
                    this.Orientation = Orientation.Horizontal;
                    for (int i = 0; i < MaxInRow; i++)
                    {
                        if (i >= tags.Count)
                            break;
                        
                        InflateTag(tags[i].Name, TextSize, this);
                    }

                    return;
                }

                // With five tags and MaxInRow 2, ceil(5 / 2) = 3 rows, holding tags 0–1, 2–3 and
                // 4.
                int rowsNum = (int) Math.Ceiling((double) tags.Count / (double) MaxInRow);
                this.Orientation = Orientation.Vertical;

                int tagCount = 0;

                for (int row = 1; row <= rowsNum; row++)
                {
                    var rowView = new LinearLayout(Context);
                    rowView.Orientation = Orientation.Horizontal;
                    var rowParams = new LayoutParams(LayoutParams.MatchParent, LayoutParams.WrapContent);

                    // Every row except the last gets RowsMargin as its bottom margin, so space
                    // appears only between rows.
                    if (row != rowsNum)
                    {
                        rowParams.SetMargins(0, 0, 0, (int)RowsMargin);
                    }

                    rowView.LayoutParameters = rowParams;

                    // tagCount carries over from row to row, and the bound MaxInRow * row ends
                    // each row at its share. The second bound stops the last, shorter row.
                    for (; tagCount < (MaxInRow * row) && tagCount < tags.Count; tagCount++)
                    {
                        InflateTag(tags[tagCount].Name, TextSize, rowView);
                    }

                    this.AddView(rowView);
                }
            }
        }

        public TagsView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Init(context, attrs);
        }

        public TagsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Init(context, attrs);
        }

        public TagsView(Context context) : base(context)
        {
            Init(context);
        }

        private void Init(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                using (var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.ItemMetaLinearLayout, defStyleAttr: 0, defStyleRes: 0))
                {
                    // GetDimension returns pixels. The fallbacks 1 and 8, like the defaults below,
                    // are used as pixels too.
                    RowsMargin = a.GetDimension(Resource.Styleable.ItemMetaLinearLayout_margin, 1);
                    TextSize = a.GetDimension(Resource.Styleable.ItemMetaLinearLayout_fontSize, 8);
                    MaxInRow = a.GetInteger(Resource.Styleable.ItemMetaLinearLayout_maxInRow, 2);
                    IsOneRow = a.GetBoolean(Resource.Styleable.ItemMetaLinearLayout_oneRow, false);
                }
            }
            else
            {
                RowsMargin = 1;
                TextSize = 8;
                MaxInRow = 2;
                IsOneRow = false;
            }

            _deadpool = new ObjectPool<View>(() =>
            {
                var newItem = View.Inflate(Context, Resource.Layout.tags_view_layout, null);
                View tv = newItem.FindViewById<TextView>(Resource.Id.tv);
                tv.Clickable = true;
                // Removing the handler before adding it keeps it attached only once to each inner
                // TextView.
                tv.Click -= TagClickedHandler;
                tv.Click += TagClickedHandler;
                return newItem;

            }, (obj) =>
            {
                // Detaching on release lets a later InflateTag add the view to any parent, because
                // Android refuses to add a view that already has a parent.
                if (obj.Parent != null)
                    ((ViewGroup) obj.Parent).RemoveView(obj);

                obj.Visibility = ViewStates.Gone;
            });
        }

        public TagWrapper this[int i]
        { 
            get
            {
                // Only tags currently in use count, and an index at or beyond their count throws
                // IndexOutOfRangeException. Each call returns a new wrapper holding the displayed
                // text, "#" included.
                var list = _deadpool.GetUsedItems();
                if (i < list.Count)
                {
                    var tv = list[i].FindViewById<TextView>(Resource.Id.tv);
                    // tv.TextSize is in pixels, and InvalidateTag sets the size in pixels too.
                    return new TagWrapper(this, tv.Text, tv.TextSize, i);
                }

                throw new IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// Null text and a size of -1 mean "leave unchanged", so one call can set either value
        /// alone. The index is not range-checked here.
        /// </summary>
        public void InvalidateTag(int idx, string text = null, float textSize = -1.0f)
        {
            var list = _deadpool.GetUsedItems();
            
            var tv = list[idx].FindViewById<TextView>(Resource.Id.tv);
            if (tv != null)
            {
                if (text != null) tv.Text = text;
                if (textSize != -1.0f)  tv.SetTextSize(global::Android.Util.ComplexUnitType.Px, textSize);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_deadpool != null)
                {
                    _deadpool.Dispose();
                    _deadpool = null;
                }
            }
            base.Dispose(disposing);
        }
    }
}
