using Android.Views;

namespace Zendelix
{
    public static class ViewGroupExt
    {
        /// <summary>
        /// Enables or disables every view inside the group, at any depth; the group itself keeps
        /// its state.
        /// </summary>
        public static void SetChildrenEnabled(this ViewGroup group, bool enabled)
        {
            for (var i = 0; i < group.ChildCount; i++)
            {
                var child = group.GetChildAt(i);
                child.Enabled = enabled;
                (child as ViewGroup)?.SetChildrenEnabled(enabled);
            }
        }
    }
}
