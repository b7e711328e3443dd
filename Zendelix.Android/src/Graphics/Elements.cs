/*
 * Builds Android icon images: vector glyphs are filled as paths onto a square ARGB bitmap, and the
 * bitmap is wrapped in a BitmapDrawable. Public getters pass one of the icon_* path methods as a
 * render delegate to GetAwesomeIconNew. That method returns a drawable cached under every drawing
 * parameter, or falls through to GetAwesomeIconRender, which combines NewBitmap, NewCanvas and
 * NewPaint and lets the delegate fill its path. Glyphs are authored in a y-up space about 2500
 * units wide, which NewCanvas flips and scales to pixels. GetCircleIcon draws badge circles with
 * centred text, NotificationsWithCount overlays one on the inbox glyph, and ChristmasHat scales a
 * bitmap resource and keeps it in the memory cache.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Interop;
using Plugin.CurrentActivity;
using Zendelix.Helpers;
using Zendelix.Services;
using Zendelix.Views;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using Bitmap = Android.Graphics.Bitmap;
using PointF = System.Drawing.PointF;

namespace Zendelix.Graphics
{
    public partial class Elements
    {
        /// <summary>
        /// Repeated calls with the same size and color get the same cached drawable instance from
        /// GetAwesomeIconNew, so callers share it rather than owning a fresh bitmap.
        /// </summary>
        public static BitmapDrawable Notifications(float size, Android.Graphics.Color? color = null)
        {
            var image = GetAwesomeIconNew(icon_inbox2, size, color ?? Android.Graphics.Color.White, 2500, 0, true);

            return image;
        }


        /// <summary>
        /// The dice glyph is drawn at scale 2800 with offset 1, so a 2800-unit design box fills the
        /// bitmap. The whole image then shifts one pixel right and, because of the flip, one pixel
        /// up.
        /// </summary>
        public static BitmapDrawable Dices() => Dices(NavigationMenuIconSize, Android.Graphics.Color.White);
        public static BitmapDrawable Dices(float size, Android.Graphics.Color? color = null)
        {
            var image = GetAwesomeIconNew(icon_dices, size, color ?? Android.Graphics.Color.White, 2800, 1, true);

            return image;
        }

        /// <summary>
        /// Same default scale and offset as the inbox glyph; only the render delegate differs, so
        /// the cache key differs by method name alone.
        /// </summary>
        public static BitmapDrawable Resize(float size, Android.Graphics.Color? color = null)
        {
            var image = GetAwesomeIconNew(icon_resize, size, color ?? Android.Graphics.Color.White, 2500, 0, true);

            return image;
        }

        /// <summary>
        /// The cache key is built only from size, so the first context's resources are used for
        /// every later call with that size. Example: size 64 gives the key "christmas_hat_64".
        /// </summary>
        public static BitmapDrawable ChristmasHat(int size, Context context)
        {
            var key = string.Format("christmas_hat_{0}", size.ToString());

            var resultRound = CacheFactory.GetItemFromMemCache<LruBitmapDrawable>(key);

            if (resultRound == null)
            {
                // The cast requires the resource to decode as a BitmapDrawable; any other drawable
                // type throws InvalidCastException here. Scaling with filter false picks nearest
                // pixels instead of smoothing them.
                using (var christmasHat = ContextCompat.GetDrawable(context, Resource.Drawable.Christmas_hat))
                using (var hatImage = ((BitmapDrawable)christmasHat).Bitmap)
                using (var scaled = Bitmap.CreateScaledBitmap(hatImage, size, size, false))
                {
                    resultRound = new LruBitmapDrawable(new BitmapDrawable(context.Resources, scaled));

                    // Only the miss path stores the entry, so later calls with the same size skip
                    // loading and scaling and return the cached wrapper's drawable.
                    CacheFactory.AddItemToMemoryCache(key, resultRound);
                }
            }

            return resultRound.BitmapDrawable;
        }

        /// <summary>
        /// A positive count adds a circular badge over the top-right quarter of the inbox glyph.
        /// Any other count returns the shared cached glyph unchanged.
        /// </summary>
        public static BitmapDrawable NotificationsWithCount(int count, float size, Android.Graphics.Color? color = null)
        {
            var notifications = Notifications(size, color);

            if (count > 0)
            {
                // The badge diameter is half the icon size and its font is 70% of that diameter.
                // Example: size 40 gives a 20-pixel badge with 14-pixel text, a reddish border,
                // white text and a lighter red fill.
                using (var notificationsCount = GetCircleIcon(size * .5f, true, true, count.ToString(), (size * .5f)  * 0.7f, new Android.Graphics.Color(211, 89, 68), Android.Graphics.Color.White, new Android.Graphics.Color(249, 101, 78)))
                {
                    // The badge is placed at left IntrinsicWidth minus half the size, top 0, right
                    // IntrinsicWidth and bottom half the size. With size 40 and a 40-pixel glyph
                    // that is (20, 0, 40, 20). The badge drawable is disposed once the combined
                    // result exists.
                    var result = ImageHelper.CombineDrawables(global::Android.App.Application.Context, notifications, notificationsCount, notifications.IntrinsicWidth - (int)(size * .5f), 0, notifications.IntrinsicWidth, (int)(size * .5f));
                    
                    return result;
                }
            }

            return notifications;
        }

        /// <summary>
        /// Nothing here is cached; each call renders a new bitmap. A null fill, border or text
        /// color falls back to white, gray and black respectively.
        /// </summary>
        public static BitmapDrawable GetCircleIcon(float sideSize, bool withBorder = false, bool withText = false, string text = null, float fontSize = 7.5f, Android.Graphics.Color? borderColor = null, Android.Graphics.Color? textColor = null, Android.Graphics.Color? color = null)
        {
            if (color == null)
            {
                color = Android.Graphics.Color.White;
            }

            if (borderColor == null)
            {
                borderColor = Android.Graphics.Color.Gray;
            }

            if (textColor == null)
            {
                textColor = Android.Graphics.Color.Black;
            }

            var size = new SizeF(sideSize, sideSize);
            // The rectangle keeps the float side, while the bitmap below truncates it to an int.
            // Example: sideSize 20.6 makes a 20-pixel bitmap, yet the circle is centred at 10.3
            // with radius 10.3, so its right and bottom edge are cut off.
            var rect = new RectangleF(new PointF(0, 0), size);

            using (var bmp = NewBitmap((int)sideSize))
            using (var canvas = new Canvas(bmp))
            using (var paint = NewPaint())
            {
                paint.Color = color.Value;
                // The filled disc is drawn first so that the border and text land on top of it.
                canvas.DrawCircle(rect.MidX(), rect.MidY(), rect.Width / 2, paint);

                if (withBorder)
                {
                    // The border is a second circle with the same centre and radius, stroked 0.5
                    // pixels wide, so half the stroke falls outside the radius and can be clipped
                    // at the bitmap edge.
                    paint.SetStyle(Paint.Style.Stroke);
                    paint.StrokeWidth = 0.5f;
                    paint.Color = borderColor.Value;

                    canvas.DrawCircle(rect.MidX(), rect.MidY(), rect.Width / 2, paint);
                }

                // Text needs both the flag and a non-null string; either alone draws only the
                // circle.
                if (withText && text != null)
                {
                    paint.Color = textColor.Value;
                    // The style must go back to Fill after the border pass, otherwise the text
                    // would be drawn as outlines with the 0.5 stroke.
                    paint.SetStyle(Paint.Style.Fill);
                    paint.TextSize = fontSize;
                    paint.SetTypeface(Typeface.Serif);

                    using (var rectText = new Rect())
                    {
                        // The measured bounds give the glyph box of this text at this font size,
                        // which is used to centre it inside the circle.
                        paint.GetTextBounds(text, 0, text.Length, rectText);

                        // Horizontal centring subtracts the text width from the circle width and
                        // halves the gap. Example: a 20-pixel circle and 8-pixel-wide text give x
                        // = 6.
                        var x = (rect.Width - rectText.Width()) / 2;
                        // DrawText takes a baseline, so the text height is added to the top
                        // margin. Example: a 20-pixel circle and 10-pixel-high text give y = 10 +
                        // 5 = 15. The bounds' own left and top offsets are not applied.
                        var y = rectText.Height() + (rect.Height - rectText.Height()) / 2;

                        canvas.DrawText(text, x, y, paint);
                    }
                }

                // The drawable takes the application context's resources, so its density comes
                // from the app rather than from any calling activity.
                var drawable = new BitmapDrawable(global::Android.App.Application.Context.Resources, bmp);

                return drawable;
            }
        }

        /// <summary>
        /// Every parameter that changes the pixels is part of the key, so different sizes, colors
        /// or offsets never share an entry. The key uses only the delegate's method name and not
        /// its declaring type, so two render methods must not share a name.
        /// </summary>
        private static BitmapDrawable GetAwesomeIconNew(Action<Canvas, Paint> render, float iconSize, Android.Graphics.Color color, float scale = 2500, float offset = 0, bool isFlipped = true, float? offsetX = null, float? offsetY = null)
        {
            // A null offsetX or offsetY interpolates as an empty string. Example: icon_dices at
            // size 24 in white with scale 2800 and offset 1, flipped, gives
            // "icon_dices-24--1-2800-1-True--".
            var key = $"{render.Method.Name}-{iconSize}-{color.ToArgb()}-{scale}-{offset}-{isFlipped}-{offsetX}-{offsetY}";

            if (_imageWeakTable.TryGetValue(key, out var result))
            {
                try
                {
                    // A cached drawable whose Java handle is zero, for example because a caller
                    // disposed it, is not returned. The code renders again instead, so disposing a
                    // shared icon does not poison the cache.
                    if (result != null && result.Handle != IntPtr.Zero)
                    {
                        return result;
                    }
                }
                catch (ObjectDisposedException)
                {
                    // After logging, control falls through to the render below, which replaces the
                    // stale entry.
                    Logger.Error("Object was dispossed, trying to recreate: " + key);
                }
            }

            result = GetAwesomeIconRender(render, iconSize, color, scale, offset, isFlipped, offsetX, offsetY);

            // The indexer overwrites any existing entry, including a stale one found above.
            _imageWeakTable[key] = result;

            return result;
        }

        /// <summary>
        /// Returns an uncached rendering; GetAwesomeIconNew is the cached entry point.
        /// </summary>
        private static BitmapDrawable GetAwesomeIconRender(Action<Canvas, Paint> render, float iconSize, Android.Graphics.Color color, float scale = 2500, float offset = 0, bool isFlipped = true, float? offsetX = null, float? offsetY = null)
        {
            using (var bmp = NewBitmap((int)iconSize))
            using (var canvas = NewCanvas(bmp, iconSize, scale, offset, isFlipped, offsetX, offsetY))
            using (var paint = NewPaint())
            {
                // The color must be set before the delegate runs, because the icon_* methods draw
                // with the paint they are given and set no color themselves.
                paint.Color = color;

                render(canvas, paint);

                var wrappedDrawable = new BitmapDrawable(Application.Context.Resources, bmp);

                return wrappedDrawable;
            }
        }

        /// <summary>
        /// Icons and badges are always square bitmaps with 8 bits per channel and an alpha channel,
        /// so areas left unpainted stay transparent.
        /// </summary>
        private static Bitmap NewBitmap(int size) => Bitmap.CreateBitmap(size, size, Bitmap.Config.Argb8888);
        /// <summary>
        /// Canvas calls pre-concatenate, so the last call below acts first on glyph coordinates. A
        /// glyph point (px, py) lands at X = k·px + ox and Y = size − (k·py + oy) when flipped,
        /// where k = size / scale.
        /// </summary>
        private static Canvas NewCanvas(Bitmap bmp, float size, float scale = 2500, float offset = 0, bool isFlipped = true, float? offsetX = null, float? offsetY = null)
        {
            var result = new Canvas(bmp);

            if (isFlipped)
            {
                // Translating down by the full size before mirroring y makes glyph y = 0 land on
                // the bottom edge, so the y-up glyph data appears upright.
                result.Translate(0, size);
                result.Scale(1, -1);
            }

            // The offset is applied after scaling, so it is measured in pixels, not glyph units.
            // With the flip a positive y offset moves the image up. A non-null offsetX or offsetY
            // overrides the shared offset for that axis alone.
            result.Translate(offsetX ?? offset, offsetY ?? offset);
            // Example: size 48 with scale 2500 gives k = 0.0192. The head top of icon_user at
            // (1250, 2300) then maps to X = 24, Y = 48 − 44.16 = 3.84.
            result.Scale(size / scale, size / scale);
            return result;
        }

        /// <summary>
        /// Every glyph and badge starts from an anti-aliased fill paint; GetCircleIcon switches its
        /// own paint to stroke and back.
        /// </summary>
        private static Paint NewPaint()
        {
            var result = new Paint();
            result.SetStyle(Paint.Style.Fill);
            result.AntiAlias = true;

            return result;
        }

        /// <summary>
        /// One closed contour forms a plus with rounded ends: a horizontal bar at y 900–1300 across
        /// x 200–2200 and a vertical bar at x 1000–1400 across y 100–2100, both centred on (1200,
        /// 1100). The MoveTo after Close starts an empty contour that draws nothing.
        /// </summary>
        public static void icon_plus(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(200f, 954f);
            path.QuadTo(200f, 933f, 214.5f, 916.5f);
            path.QuadTo(229f, 900f, 250f, 900f);
            path.LineTo(1000f, 900f);
            path.LineTo(1000f, 154f);
            path.QuadTo(1000f, 134f, 1016f, 117f);
            path.QuadTo(1032f, 100f, 1052f, 100f);
            path.LineTo(1348f, 100f);
            path.QuadTo(1369f, 100f, 1384.5f, 116.5f);
            path.QuadTo(1400f, 133f, 1400f, 154f);
            path.LineTo(1400f, 900f);
            path.LineTo(2148f, 900f);
            path.QuadTo(2168f, 900f, 2184f, 916.5f);
            path.QuadTo(2200f, 933f, 2200f, 954f);
            path.LineTo(2200f, 1250f);
            path.QuadTo(2200f, 1271f, 2184.5f, 1285.5f);
            path.QuadTo(2169f, 1300f, 2148f, 1300f);
            path.LineTo(1400f, 1300f);
            path.LineTo(1400f, 2050f);
            path.QuadTo(1400f, 2071f, 1384.5f, 2085.5f);
            path.QuadTo(1369f, 2100f, 1348f, 2100f);
            path.LineTo(1052f, 2100f);
            path.QuadTo(1031f, 2100f, 1015.5f, 2085.5f);
            path.QuadTo(1000f, 2071f, 1000f, 2050f);
            path.LineTo(1000f, 1300f);
            path.LineTo(250f, 1300f);
            path.QuadTo(229f, 1300f, 214.5f, 1285.5f);
            path.QuadTo(200f, 1271f, 200f, 1250f);
            path.LineTo(200f, 954f);
            path.Close();
            path.MoveTo(200f, 954f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }

        /// <summary>
        /// One rounded bar spans x 300–2100 and y 900–1300 with 50-unit corner curves. Its centre
        /// (1200, 1100) matches the plus glyph, so the two line up when swapped at the same size.
        /// </summary>
        public static void icon_minus(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(300f, 950f);
            path.QuadTo(300f, 929f, 314.5f, 914.5f);
            path.QuadTo(329f, 900f, 350f, 900f);
            path.LineTo(2050f, 900f);
            path.QuadTo(2071f, 900f, 2085.5f, 914.5f);
            path.QuadTo(2100f, 929f, 2100f, 950f);
            path.LineTo(2100f, 1250f);
            path.QuadTo(2100f, 1271f, 2085.5f, 1285.5f);
            path.QuadTo(2071f, 1300f, 2050f, 1300f);
            path.LineTo(350f, 1300f);
            path.QuadTo(329f, 1300f, 314.5f, 1285.5f);
            path.QuadTo(300f, 1271f, 300f, 1250f);
            path.LineTo(300f, 950f);
            path.Close();
            path.MoveTo(300f, 950f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }

        /// <summary>
        /// One contour draws a head-and-shoulders figure across x 100–2400 and y 100–2300. Under
        /// the flip, y 100 is the base of the shoulders and y 2300 the top of the head, so it fits
        /// inside the 2500-unit box.
        /// </summary>
        public static void icon_user(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(100f, 150f);
            path.LineTo(100f, 385f);
            path.QuadTo(100f, 465f, 120.5f, 505.5f);
            path.QuadTo(141f, 546f, 200f, 579f);
            path.QuadTo(681f, 857f, 900f, 952f);
            path.LineTo(900f, 1328f);
            path.QuadTo(800f, 1402f, 800f, 1552f);
            path.LineTo(800f, 1850f);
            path.QuadTo(800f, 1976f, 848.5f, 2076f);
            path.QuadTo(897f, 2176f, 1001f, 2238f);
            path.QuadTo(1105f, 2300f, 1250f, 2300f);
            path.QuadTo(1395f, 2300f, 1499f, 2238f);
            path.QuadTo(1603f, 2176f, 1651.5f, 2076f);
            path.QuadTo(1700f, 1976f, 1700f, 1850f);
            path.LineTo(1700f, 1552f);
            path.QuadTo(1700f, 1402f, 1600f, 1329f);
            path.LineTo(1600f, 952f);
            path.QuadTo(1786f, 876f, 2300f, 579f);
            path.QuadTo(2359f, 546f, 2379.5f, 505.5f);
            path.QuadTo(2400f, 465f, 2400f, 385f);
            path.LineTo(2400f, 150f);
            path.QuadTo(2400f, 129f, 2385.5f, 114.5f);
            path.QuadTo(2371f, 100f, 2350f, 100f);
            path.LineTo(150f, 100f);
            path.QuadTo(130f, 100f, 115f, 114.5f);
            path.QuadTo(100f, 129f, 100f, 150f);
            path.Close();
            path.MoveTo(100f, 150f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }

        /// <summary>
        /// Two contours go into one path and are filled in one draw: a plus sign and then the same
        /// figure as icon_user. The plus spans x −400 to 600, so at offset 0 its left part lands
        /// left of the bitmap. It appears whole only if offset or offsetX shifts the image right by
        /// the pixel equivalent of 400 units.
        /// </summary>
        public static void icon_user_add(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(-400f, 1250f);
            path.LineTo(-400f, 1350f);
            path.QuadTo(-400f, 1371f, -385.5f, 1385.5f);
            path.QuadTo(-371f, 1400f, -350f, 1400f);
            path.LineTo(0f, 1400f);
            path.LineTo(0f, 1750f);
            path.QuadTo(0f, 1771f, 14.5f, 1785.5f);
            path.QuadTo(29f, 1800f, 50f, 1800f);
            path.LineTo(150f, 1800f);
            path.QuadTo(171f, 1800f, 185.5f, 1785.5f);
            path.QuadTo(200f, 1771f, 200f, 1750f);
            path.LineTo(200f, 1400f);
            path.LineTo(550f, 1400f);
            path.QuadTo(571f, 1400f, 585.5f, 1385.5f);
            path.QuadTo(600f, 1371f, 600f, 1350f);
            path.LineTo(600f, 1250f);
            path.QuadTo(600f, 1229f, 585.5f, 1214.5f);
            path.QuadTo(571f, 1200f, 550f, 1200f);
            path.LineTo(200f, 1200f);
            path.LineTo(200f, 850f);
            path.QuadTo(200f, 829f, 185.5f, 814.5f);
            path.QuadTo(171f, 800f, 150f, 800f);
            path.LineTo(50f, 800f);
            path.QuadTo(29f, 800f, 14.5f, 814.5f);
            path.QuadTo(0f, 829f, 0f, 850f);
            path.LineTo(0f, 1200f);
            path.LineTo(-350f, 1200f);
            path.QuadTo(-371f, 1200f, -385.5f, 1214.5f);
            path.QuadTo(-400f, 1229f, -400f, 1250f);
            path.Close();
            // This MoveTo ends the plus contour, and the next one starts the figure contour at the
            // same point icon_user uses.
            path.MoveTo(-400f, 1250f);
            path.MoveTo(100f, 150f);
            path.LineTo(100f, 385f);
            path.QuadTo(100f, 465f, 120.5f, 505.5f);
            path.QuadTo(141f, 546f, 200f, 579f);
            path.QuadTo(681f, 857f, 900f, 952f);
            path.LineTo(900f, 1328f);
            path.QuadTo(800f, 1402f, 800f, 1552f);
            path.LineTo(800f, 1850f);
            path.QuadTo(800f, 1976f, 848.5f, 2076f);
            path.QuadTo(897f, 2176f, 1001f, 2238f);
            path.QuadTo(1105f, 2300f, 1250f, 2300f);
            path.QuadTo(1395f, 2300f, 1499f, 2238f);
            path.QuadTo(1603f, 2176f, 1651.5f, 2076f);
            path.QuadTo(1700f, 1976f, 1700f, 1850f);
            path.LineTo(1700f, 1552f);
            path.QuadTo(1700f, 1402f, 1600f, 1329f);
            path.LineTo(1600f, 952f);
            path.QuadTo(1786f, 876f, 2300f, 579f);
            path.QuadTo(2359f, 546f, 2379.5f, 505.5f);
            path.QuadTo(2400f, 465f, 2400f, 385f);
            path.LineTo(2400f, 150f);
            path.QuadTo(2400f, 129f, 2385.5f, 114.5f);
            path.QuadTo(2371f, 100f, 2350f, 100f);
            path.LineTo(150f, 100f);
            path.QuadTo(130f, 100f, 115f, 114.5f);
            path.QuadTo(100f, 129f, 100f, 150f);
            path.Close();
            path.MoveTo(100f, 150f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }

        /// <summary>
        /// A rounded bar from x −200 to 600 at y 1200–1400 is followed by the icon_user figure. As
        /// with icon_user_add, the negative x part shows only when the caller shifts the image
        /// right.
        /// </summary>
        public static void icon_user_remove(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(-200f, 1250f);
            path.QuadTo(-200f, 1229f, -185.5f, 1214.5f);
            path.QuadTo(-171f, 1200f, -150f, 1200f);
            path.LineTo(550f, 1200f);
            path.QuadTo(571f, 1200f, 585.5f, 1214.5f);
            path.QuadTo(600f, 1229f, 600f, 1250f);
            path.LineTo(600f, 1350f);
            path.QuadTo(600f, 1371f, 585.5f, 1385.5f);
            path.QuadTo(571f, 1400f, 550f, 1400f);
            path.LineTo(-150f, 1400f);
            path.QuadTo(-171f, 1400f, -185.5f, 1385.5f);
            path.QuadTo(-200f, 1371f, -200f, 1350f);
            path.LineTo(-200f, 1250f);
            path.Close();
            path.MoveTo(-200f, 1250f);
            path.MoveTo(100f, 150f);
            path.LineTo(100f, 385f);
            path.QuadTo(100f, 465f, 120.5f, 505.5f);
            path.QuadTo(141f, 546f, 200f, 579f);
            path.QuadTo(681f, 857f, 900f, 952f);
            path.LineTo(900f, 1328f);
            path.QuadTo(800f, 1402f, 800f, 1552f);
            path.LineTo(800f, 1850f);
            path.QuadTo(800f, 1976f, 848.5f, 2076f);
            path.QuadTo(897f, 2176f, 1001f, 2238f);
            path.QuadTo(1105f, 2300f, 1250f, 2300f);
            path.QuadTo(1395f, 2300f, 1499f, 2238f);
            path.QuadTo(1603f, 2176f, 1651.5f, 2076f);
            path.QuadTo(1700f, 1976f, 1700f, 1850f);
            path.LineTo(1700f, 1552f);
            path.QuadTo(1700f, 1402f, 1600f, 1329f);
            path.LineTo(1600f, 952f);
            path.QuadTo(1786f, 876f, 2300f, 579f);
            path.QuadTo(2359f, 546f, 2379.5f, 505.5f);
            path.QuadTo(2400f, 465f, 2400f, 385f);
            path.LineTo(2400f, 150f);
            path.QuadTo(2400f, 129f, 2385.5f, 114.5f);
            path.QuadTo(2371f, 100f, 2350f, 100f);
            path.LineTo(150f, 100f);
            path.QuadTo(129f, 100f, 114.5f, 114.5f);
            path.QuadTo(100f, 129f, 100f, 150f);
            path.Close();
            path.MoveTo(100f, 150f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }

        /// <summary>
        /// One contour draws a heart symmetric about x = 1178, spanning x 0–2356. The notch between
        /// the lobes is at y 1969, the lobe tops reach about y 2278, and the point sits at y 125,
        /// so it points down after the flip.
        /// </summary>
        public static void icon_heart(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(0f, 1616f);
            path.QuadTo(0f, 1719f, 34.5f, 1817.5f);
            path.QuadTo(69f, 1916f, 128f, 1995f);
            path.QuadTo(187f, 2074f, 268f, 2135.5f);
            path.QuadTo(349f, 2197f, 439.5f, 2233f);
            path.QuadTo(530f, 2269f, 630.5f, 2273.5f);
            path.QuadTo(731f, 2278f, 826f, 2250.5f);
            path.QuadTo(921f, 2223f, 1013.5f, 2151.5f);
            path.QuadTo(1106f, 2080f, 1178f, 1969f);
            path.QuadTo(1255f, 2080f, 1350f, 2151.5f);
            path.QuadTo(1445f, 2223f, 1541f, 2250.5f);
            path.QuadTo(1637f, 2278f, 1736.5f, 2273.5f);
            path.QuadTo(1836f, 2269f, 1925.5f, 2233f);
            path.QuadTo(2015f, 2197f, 2094.5f, 2135.5f);
            path.QuadTo(2174f, 2074f, 2231.5f, 1995f);
            path.QuadTo(2289f, 1916f, 2322.5f, 1817.5f);
            path.QuadTo(2356f, 1719f, 2356f, 1616f);
            path.QuadTo(2356f, 1527f, 2318f, 1434.5f);
            path.QuadTo(2280f, 1342f, 2209.5f, 1249.5f);
            path.QuadTo(2139f, 1157f, 2050.5f, 1063.5f);
            path.QuadTo(1962f, 970f, 1850.5f, 861.5f);
            path.QuadTo(1739f, 753f, 1631f, 645.5f);
            path.QuadTo(1523f, 538f, 1400f, 399f);
            path.QuadTo(1277f, 260f, 1178f, 125f);
            path.QuadTo(1079f, 260f, 956f, 399f);
            path.QuadTo(833f, 538f, 725f, 645.5f);
            path.QuadTo(617f, 753f, 505.5f, 861.5f);
            path.QuadTo(394f, 970f, 305.5f, 1063.5f);
            path.QuadTo(217f, 1157f, 146.5f, 1249.5f);
            path.QuadTo(76f, 1342f, 38f, 1434.5f);
            path.QuadTo(0f, 1527f, 0f, 1616f);
            path.Close();
            path.MoveTo(0f, 1616f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }

        /// <summary>
        /// Five contours share one path: a lid with a handle, the handle's inner opening, the can
        /// body, and three vertical slots. The outer lid and body run clockwise in y-up terms while
        /// the opening and slots run the other way, so the winding rule leaves those inner shapes
        /// as holes.
        /// </summary>
        public static void icon_bin(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(200f, 2050f);
            path.LineTo(200f, 2150f);
            path.QuadTo(200f, 2171f, 214.5f, 2185.5f);
            path.QuadTo(229f, 2200f, 250f, 2200f);
            path.LineTo(800f, 2200f);
            path.LineTo(800f, 2400f);
            path.QuadTo(800f, 2482f, 859f, 2541f);
            path.QuadTo(918f, 2600f, 1000f, 2600f);
            path.LineTo(1400f, 2600f);
            path.QuadTo(1482f, 2600f, 1541f, 2541f);
            path.QuadTo(1600f, 2482f, 1600f, 2400f);
            path.LineTo(1600f, 2200f);
            path.LineTo(2150f, 2200f);
            path.QuadTo(2171f, 2200f, 2185.5f, 2185.5f);
            path.QuadTo(2200f, 2171f, 2200f, 2150f);
            path.LineTo(2200f, 2050f);
            path.QuadTo(2200f, 2029f, 2185.5f, 2014.5f);
            path.QuadTo(2171f, 2000f, 2150f, 2000f);
            path.LineTo(250f, 2000f);
            path.QuadTo(229f, 2000f, 214.5f, 2014.5f);
            path.QuadTo(200f, 2029f, 200f, 2050f);
            path.Close();
            path.MoveTo(200f, 2050f);
            // The body reaches down to y −200 and the handle up to y 2600, a span of 2800 units.
            // At the default scale 2500 with no offset, both ends fall outside the bitmap; a
            // larger scale plus a y offset is needed to show the whole glyph.
            path.MoveTo(300f, -167f);
            path.LineTo(300f, 1850f);
            path.QuadTo(300f, 1875f, 311f, 1887.5f);
            path.QuadTo(322f, 1900f, 350f, 1900f);
            path.LineTo(2030f, 1900f);
            path.QuadTo(2100f, 1900f, 2100f, 1859f);
            path.LineTo(2100f, -150f);
            path.QuadTo(2100f, -173f, 2080f, -186.5f);
            path.QuadTo(2060f, -200f, 2030f, -200f);
            path.LineTo(350f, -200f);
            path.QuadTo(333f, -200f, 320.5f, -192f);
            path.QuadTo(308f, -184f, 304f, -176f);
            path.Close();
            path.MoveTo(300f, -167f);
            // The three slots are 200 units wide, at x 600–800, 1100–1300 and 1600–1800, and run
            // from y 100 to 1600 inside the body.
            path.MoveTo(600f, 150f);
            path.QuadTo(600f, 129f, 614.5f, 114.5f);
            path.QuadTo(629f, 100f, 650f, 100f);
            path.LineTo(750f, 100f);
            path.QuadTo(771f, 100f, 785.5f, 114.5f);
            path.QuadTo(800f, 129f, 800f, 150f);
            path.LineTo(800f, 1550f);
            path.QuadTo(800f, 1571f, 785.5f, 1585.5f);
            path.QuadTo(771f, 1600f, 750f, 1600f);
            path.LineTo(650f, 1600f);
            path.QuadTo(629f, 1600f, 614.5f, 1585.5f);
            path.QuadTo(600f, 1571f, 600f, 1550f);
            path.LineTo(600f, 150f);
            path.Close();
            path.MoveTo(600f, 150f);
            // This rectangle lies inside the handle outline and runs in the opposite direction,
            // which punches the opening in the handle.
            path.MoveTo(1000f, 2200f);
            path.LineTo(1400f, 2200f);
            path.LineTo(1400f, 2400f);
            path.LineTo(1000f, 2400f);
            path.LineTo(1000f, 2200f);
            path.Close();
            path.MoveTo(1000f, 2200f);
            path.MoveTo(1100f, 150f);
            path.QuadTo(1100f, 129f, 1114.5f, 114.5f);
            path.QuadTo(1129f, 100f, 1150f, 100f);
            path.LineTo(1250f, 100f);
            path.QuadTo(1271f, 100f, 1285.5f, 114.5f);
            path.QuadTo(1300f, 129f, 1300f, 150f);
            path.LineTo(1300f, 1550f);
            path.QuadTo(1300f, 1571f, 1285.5f, 1585.5f);
            path.QuadTo(1271f, 1600f, 1250f, 1600f);
            path.LineTo(1150f, 1600f);
            path.QuadTo(1129f, 1600f, 1114.5f, 1585.5f);
            path.QuadTo(1100f, 1571f, 1100f, 1550f);
            path.LineTo(1100f, 150f);
            path.Close();
            path.MoveTo(1100f, 150f);
            path.MoveTo(1600f, 150f);
            path.QuadTo(1600f, 129f, 1614.5f, 114.5f);
            path.QuadTo(1629f, 100f, 1650f, 100f);
            path.LineTo(1750f, 100f);
            path.QuadTo(1771f, 100f, 1785.5f, 114.5f);
            path.QuadTo(1800f, 129f, 1800f, 150f);
            path.LineTo(1800f, 1550f);
            path.QuadTo(1800f, 1571f, 1785.5f, 1585.5f);
            path.QuadTo(1771f, 1600f, 1750f, 1600f);
            path.LineTo(1650f, 1600f);
            path.QuadTo(1629f, 1600f, 1614.5f, 1585.5f);
            path.QuadTo(1600f, 1571f, 1600f, 1550f);
            path.LineTo(1600f, 150f);
            path.Close();
            path.MoveTo(1600f, 150f);
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }
        /// <summary>
        /// One contour draws a double note: two stems joined by a slanted beam, with an oval head
        /// at the foot of each stem. The left head dips to about y −19, so at offset 0 a sliver of
        /// its lower edge falls below the bitmap after the flip.
        /// </summary>
        public static void icon_notes(Android.Graphics.Canvas c, Android.Graphics.Paint paint)
        {
            var path = new Android.Graphics.Path();
            path.MoveTo(128f, 170f);
            path.QuadTo(151f, 97f, 223f, 48.5f);
            path.QuadTo(295f, 0f, 390.5f, -9.5f);
            path.QuadTo(486f, -19f, 595f, 13f);
            path.QuadTo(724f, 55f, 809.5f, 138.5f);
            path.QuadTo(895f, 222f, 900f, 300f);
            path.LineTo(900f, 1574f);
            path.LineTo(2000f, 1867f);
            path.LineTo(2000f, 887f);
            path.QuadTo(1881f, 916f, 1723f, 865f);
            path.QuadTo(1566f, 814f, 1479f, 696.5f);
            path.QuadTo(1392f, 579f, 1428f, 469f);
            path.QuadTo(1464f, 358f, 1600f, 311f);
            path.QuadTo(1736f, 264f, 1895f, 313f);
            path.QuadTo(2024f, 354f, 2109.5f, 438f);
            path.QuadTo(2195f, 522f, 2200f, 600f);
            path.LineTo(2200f, 2362f);
            path.QuadTo(2200f, 2382f, 2185.5f, 2393f);
            path.QuadTo(2171f, 2404f, 2152f, 2398f);
            path.LineTo(748f, 2029f);
            path.QuadTo(728f, 2024f, 714f, 2005f);
            path.QuadTo(700f, 1986f, 700f, 1965f);
            path.LineTo(700f, 588f);
            path.QuadTo(582f, 617f, 423f, 565f);
            path.QuadTo(266f, 514f, 179f, 396.5f);
            path.QuadTo(92f, 279f, 128f, 170f);
            path.Close();
            path.MoveTo(128f, 170f);
            // Winding fill with a single contour simply fills its inside; the fill type matters
            // only for the multi-contour glyphs such as icon_bin.
            path.SetFillType(Android.Graphics.Path.FillType.Winding);
            c.DrawPath(path, paint);
            path.Dispose();
        }
    }
}
