/*
 * A text view that shows the terms string from resources, with part of it styled as an underlined
 * link in the hyperlink color. It raises ButtonClicked when the view is clicked anywhere. The
 * resource string's {0} and {1} placeholders receive the opening and closing markup, which
 * Html.FromHtml turns into styled text.
 */
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Widget;

namespace Zendelix.Views
{
    public class TermsOfUseTextView : TextView
    {
        public delegate void TermsOfUseEventHandler(object sender);
        public event TermsOfUseEventHandler ButtonClicked;

        public TermsOfUseTextView(Context context)
            : base(context)
        {
            Init();
        }
        public TermsOfUseTextView(Context context, IAttributeSet atr)
            : base(context, atr)
        {
            Init();
        }

        public TermsOfUseTextView(System.IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
            Init();
        }

        public TermsOfUseTextView(Context context, IAttributeSet atr, int defStyle)
            : base(context, atr, defStyle)
        {
            Init();
        }

        private void Init()
        {
            // ToArgb gives the color as AARRGGBB, "X8" prints all eight hex digits, and
            // Substring(2) drops the alpha. Opaque red, 0xFFFF0000, thus becomes "FF0000" for the
            // font color.
            var link = string.Format(Resources.GetString(Resource.String.terms), 
                "<u><font color='#" + Resources.GetColor(Resource.Color.colorHyperlink).ToArgb().ToString("X8").Substring(2) + "'>",
                "</u></font>");
            TextFormatted = Html.FromHtml(link);
            Click += ButtonClick;
        }

        private void ButtonClick(object sender, System.EventArgs e)
        {
            if (ButtonClicked != null)
                ButtonClicked(this);
        }

        protected override void Dispose(bool disposing)
        {            
            if (disposing)
            {
                // The handler is removed only on the disposing path.
                Click -= ButtonClick;
            }

            base.Dispose(disposing);
        }
    }
}
