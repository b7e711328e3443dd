/*
 * Turns vector icons into bitmap drawables. Each public method picks a path-drawing method and
 * hands it, with a pixel size and a colour, to GetAwesomeIconNew, which keeps its results in one
 * static, thread-safe dictionary that every caller in the process shares. The parameterless
 * overloads fix the size to the navigation menu's and the colour to white, then delegate to the
 * sized overloads, which all delegate to the same renderer. A path method draws with the canvas
 * and paint it is given, so an icon's look can change through the paint before the path is drawn,
 * as the outlined heart does.
 */
using System.Collections.Concurrent;
using Android.Graphics;
using Android.Graphics.Drawables;
using Zendelix.Helpers;

using Color = Android.Graphics.Color;

namespace Zendelix.Graphics
{
    public partial class Elements
    {
        /// <summary>
        /// Rendered icons by the key that GetAwesomeIconNew makes of the icon and its arguments.
        /// </summary>
        private static readonly ConcurrentDictionary<string, BitmapDrawable> _imageWeakTable = new ConcurrentDictionary<string, BitmapDrawable>();

        /// <summary>
        /// The value is read anew on every access rather than stored, so it takes whatever pixel
        /// size ScreenHelper.DpToPx gives for 24 dp at that moment; the parameterless overloads
        /// pass it as their size.
        /// </summary>
        public static float NavigationMenuIconSize => ScreenHelper.DpToPx(24);

        /// <summary>
        /// The icons of the navigation menu take no arguments: they are white, of the menu's icon
        /// size.
        /// </summary>
        public static BitmapDrawable Crown() => Crown(NavigationMenuIconSize, Color.White);
        /// <summary>
        /// Globe() resolves to Globe(float, Color?) below, with Color.White converted to Color? for
        /// the second argument; the other parameterless overloads resolve the same way.
        /// </summary>
        public static BitmapDrawable Globe() => Globe(NavigationMenuIconSize, Color.White);
        /// <summary>
        /// Logout, Move, Piano, QuestionMark, Settings and SuggestFeature each also have a sized
        /// overload further down, so a menu icon's shape is changed there or in its path method,
        /// not on these lines.
        /// </summary>
        public static BitmapDrawable Logout() => Logout(NavigationMenuIconSize, Color.White);
        public static BitmapDrawable Move() => Move(NavigationMenuIconSize, Color.White);
        public static BitmapDrawable Piano() => Piano(NavigationMenuIconSize, Color.White);
        public static BitmapDrawable QuestionMark() => QuestionMark(NavigationMenuIconSize, Color.White);
        public static BitmapDrawable Settings() => Settings(NavigationMenuIconSize, Color.White);
        public static BitmapDrawable SuggestFeature() => SuggestFeature(NavigationMenuIconSize, Color.White);

        /// <summary>
        /// Each icon is drawn by its path method into a square of size pixels, white unless a
        /// colour is given, and cached by GetAwesomeIconNew.
        /// </summary>
        public static BitmapDrawable AGuitar(float size, Color? color = null) => GetAwesomeIconNew(icon_aguitar, size, color ?? Color.White);
        /// <summary>
        /// Add and Plus both pass icon_plus, so they draw the same shape, and a change to icon_plus
        /// shows in both.
        /// </summary>
        public static BitmapDrawable Add(float size, Color? color = null) => GetAwesomeIconNew(icon_plus, size, color ?? Color.White);
        /// <summary>
        /// The colour is Color? with a null default because a default parameter value must be a
        /// compile-time constant and Color.White is not one; null is replaced by white before the
        /// call, so an omitted colour and an explicit null give the same icon.
        /// </summary>
        public static BitmapDrawable Bass(float size, Color? color = null) => GetAwesomeIconNew(icon_bass, size, color ?? Color.White);
        public static BitmapDrawable Check(float size, Color? color = null) => GetAwesomeIconNew(icon_check, size, color ?? Color.White);
        public static BitmapDrawable ChevronRight(float size, Color? color = null) => GetAwesomeIconNew(icon_chevron_right, size, color ?? Color.White);
        public static BitmapDrawable Clean(float size, Color? color = null) => GetAwesomeIconNew(icon_clean, size, color ?? Color.White);
        public static BitmapDrawable Comments(float size, Color? color = null) => GetAwesomeIconNew(icon_comments, size, color ?? Color.White);
        public static BitmapDrawable Copy(float size, Color? color = null) => GetAwesomeIconNew(icon_copy, size, color ?? Color.White);
        public static BitmapDrawable Crown(float size, Color? color = null) => GetAwesomeIconNew(icon_crown, size, color ?? Color.White);
        public static BitmapDrawable Done(float size, Color? color = null) => GetAwesomeIconNew(icon_done, size, color ?? Color.White);
        public static BitmapDrawable Drumset(float size, Color? color = null) => GetAwesomeIconNew(icon_drumset, size, color ?? Color.White);
        public static BitmapDrawable EGuitar(float size, Color? color = null) => GetAwesomeIconNew(icon_eguitar, size, color ?? Color.White);
        public static BitmapDrawable Edit(float size, Color? color = null) => GetAwesomeIconNew(icon_edit, size, color ?? Color.White);
        public static BitmapDrawable EditText(float size, Color? color = null) => GetAwesomeIconNew(icon_edit_text, size, color ?? Color.White);
        public static BitmapDrawable EyeOpen(float size, Color? color = null) => GetAwesomeIconNew(icon_eye_open, size, color ?? Color.White);
        public static BitmapDrawable Facebook(float size, Color? color = null) => GetAwesomeIconNew(icon_facebook, size, color ?? Color.White);
        public static BitmapDrawable Flute(float size, Color? color = null) => GetAwesomeIconNew(icon_flute, size, color ?? Color.White);
        public static BitmapDrawable Globe(float size, Color? color = null) => GetAwesomeIconNew(icon_globe, size, color ?? Color.White);
        public static BitmapDrawable Google(float size, Color? color = null) => GetAwesomeIconNew(icon_google, size, color ?? Color.White);
        public static BitmapDrawable Headphones(float size, Color? color = null) => GetAwesomeIconNew(icon_headphones, size, color ?? Color.White);
        /// <summary>
        /// Like draws the heart path as it is, while LikeEmpty on the next line goes through
        /// icon_heart_empty, which strokes the same path, so a change to the heart's shape shows in
        /// both.
        /// </summary>
        public static BitmapDrawable Like(float size, Color? color = null) => GetAwesomeIconNew(icon_heart, size, color ?? Color.White);
        public static BitmapDrawable LikeEmpty(float size, Color? color = null) => GetAwesomeIconNew(icon_heart_empty, size, color ?? Color.White);
        /// <summary>
        /// This is also reached from Logout() above with the menu size and white; a caller passing
        /// another size gets a separately built drawable, since the size is part of the cache key.
        /// </summary>
        public static BitmapDrawable Logout(float size, Color? color = null) => GetAwesomeIconNew(icon_logout, size, color ?? Color.White);
        public static BitmapDrawable Metronome(float size, Color? color = null) => GetAwesomeIconNew(icon_metronome, size, color ?? Color.White);
        public static BitmapDrawable Mixer(float size, Color? color = null) => GetAwesomeIconNew(icon_mixer, size, color ?? Color.White);
        public static BitmapDrawable More(float size, Color? color = null) => GetAwesomeIconNew(icon_more, size, color ?? Color.White);
        public static BitmapDrawable Move(float size, Color? color = null) => GetAwesomeIconNew(icon_move, size, color ?? Color.White);
        public static BitmapDrawable Mute(float size, Color? color = null) => GetAwesomeIconNew(icon_mute, size, color ?? Color.White);
        public static BitmapDrawable Note(float size, Color? color = null) => GetAwesomeIconNew(icon_note, size, color ?? Color.White);
        public static BitmapDrawable Notes(float size, Color? color = null) => GetAwesomeIconNew(icon_notes, size, color ?? Color.White);
        public static BitmapDrawable Ok(float size, Color? color = null) => GetAwesomeIconNew(icon_ok, size, color ?? Color.White);
        public static BitmapDrawable OptionsVertical(float size, Color? color = null) => GetAwesomeIconNew(icon_options_vertical, size, color ?? Color.White);
        public static BitmapDrawable Paste(float size, Color? color = null) => GetAwesomeIconNew(icon_paste, size, color ?? Color.White);
        public static BitmapDrawable Pause(float size, Color? color = null) => GetAwesomeIconNew(icon_pause, size, color ?? Color.White);
        public static BitmapDrawable Piano(float size, Color? color = null) => GetAwesomeIconNew(icon_piano, size, color ?? Color.White);
        public static BitmapDrawable Play(float size, Color? color = null) => GetAwesomeIconNew(icon_play, size, color ?? Color.White);
        public static BitmapDrawable Plus(float size, Color? color = null) => GetAwesomeIconNew(icon_plus, size, color ?? Color.White);
        public static BitmapDrawable QuestionMark(float size, Color? color = null) => GetAwesomeIconNew(icon_question_mark, size, color ?? Color.White);
        public static BitmapDrawable Remix(float size, Color? color = null) => GetAwesomeIconNew(icon_remix, size, color ?? Color.White);
        /// <summary>
        /// The method name differs from its path method, icon_bin; a public name need not match the
        /// path it draws.
        /// </summary>
        public static BitmapDrawable RemoveBin(float size, Color? color = null) => GetAwesomeIconNew(icon_bin, size, color ?? Color.White);
        public static BitmapDrawable Repeat(float size, Color? color = null) => GetAwesomeIconNew(icon_repeat, size, color ?? Color.White);
        public static BitmapDrawable Sampler(float size, Color? color = null) => GetAwesomeIconNew(icon_sampler, size, color ?? Color.White);
        public static BitmapDrawable Sax(float size, Color? color = null) => GetAwesomeIconNew(icon_sax, size, color ?? Color.White);
        /// <summary>
        /// The track grid's menu calls this with 20 dp in pixels and no colour, so the null default
        /// makes its search icon white.
        /// </summary>
        public static BitmapDrawable Search(float size, Color? color = null) => GetAwesomeIconNew(icon_search, size, color ?? Color.White);
        public static BitmapDrawable Section(float size, Color? color = null) => GetAwesomeIconNew(icon_section, size, color ?? Color.White);
        public static BitmapDrawable Settings(float size, Color? color = null) => GetAwesomeIconNew(icon_settings, size, color ?? Color.White);
        public static BitmapDrawable Share(float size, Color? color = null) => GetAwesomeIconNew(icon_share, size, color ?? Color.White);
        public static BitmapDrawable Solo(float size, Color? color = null) => GetAwesomeIconNew(icon_solo, size, color ?? Color.White);
        public static BitmapDrawable StepBackward(float size, Color? color = null) => GetAwesomeIconNew(icon_step_backward, size, color ?? Color.White);
        public static BitmapDrawable Stop(float size, Color? color = null) => GetAwesomeIconNew(icon_stop, size, color ?? Color.White);
        public static BitmapDrawable SuggestFeature(float size, Color? color = null) => GetAwesomeIconNew(icon_suggest_feature, size, color ?? Color.White);
        public static BitmapDrawable Twitter(float size, Color? color = null) => GetAwesomeIconNew(icon_twitter, size, color ?? Color.White);
        public static BitmapDrawable Upload(float size, Color? color = null) => GetAwesomeIconNew(icon_upload, size, color ?? Color.White);
        public static BitmapDrawable UploadAs(float size, Color? color = null) => GetAwesomeIconNew(icon_upload_as, size, color ?? Color.White);
        public static BitmapDrawable User(float size, Color? color = null) => GetAwesomeIconNew(icon_user, size, color ?? Color.White);
        /// <summary>
        /// UserAdd and UserRemove are the only overloads here that pass arguments past the colour.
        /// The last one is computed from the size in floating point, so a 28 px icon gives 28 / 7 =
        /// 4 here and 28 / 13 ≈ 2.15 for UserRemove, and it grows with the icon.
        /// </summary>
        public static BitmapDrawable UserAdd(float size, Color? color = null) => GetAwesomeIconNew(icon_user_add, size, color ?? Color.White, 2800, 0, true, size / 7);
        /// <summary>
        /// This differs from UserAdd only in its path method and in two numbers, 2600 against 2800
        /// and size / 13 against size / 7; the 0 and the true are the same.
        /// </summary>
        public static BitmapDrawable UserRemove(float size, Color? color = null) => GetAwesomeIconNew(icon_user_remove, size, color ?? Color.White, 2600, 0, true, size / 13);
        public static BitmapDrawable Violin(float size, Color? color = null) => GetAwesomeIconNew(icon_violin, size, color ?? Color.White);
        public static BitmapDrawable ZoomIn(float size, Color? color = null) => GetAwesomeIconNew(icon_zoom_in, size, color ?? Color.White);
        public static BitmapDrawable ZoomOut(float size, Color? color = null) => GetAwesomeIconNew(icon_zoom_out, size, color ?? Color.White);

        /// <summary>
        /// The heart's outline.
        /// </summary>
        public static void icon_heart_empty(Canvas c, Paint paint)
        {
            // The stroke style is set on the paint that was passed in, so the heart path is
            // outlined instead of filled; this style and the width below stay on that paint after
            // the method returns.
            paint.SetStyle(Paint.Style.Stroke);
            // The width is in the canvas's current units, so any scale set on the canvas
            // beforehand also scales the outline; half of the stroke lies outside the path, so the
            // outline reaches past the filled heart's edge.
            paint.StrokeWidth = 150;
            // This reuses the filled heart's path with the paint set up above, which keeps a
            // single shape for both heart icons.
            icon_heart(c, paint);
        }

        // The vector paths of the following icons are not in the sources: each draws nothing,
        // and its icon is a blank square, until its path is added.
        public static void icon_aguitar(Canvas c, Paint paint) { }
        /// <summary>
        /// Each path method has the (Canvas, Paint) signature that lets the wrappers above pass it
        /// to GetAwesomeIconNew as a method group.
        /// </summary>
        public static void icon_bass(Canvas c, Paint paint) { }
        public static void icon_check(Canvas c, Paint paint) { }
        public static void icon_chevron_right(Canvas c, Paint paint) { }
        public static void icon_clean(Canvas c, Paint paint) { }
        public static void icon_comments(Canvas c, Paint paint) { }
        public static void icon_copy(Canvas c, Paint paint) { }
        public static void icon_crown(Canvas c, Paint paint) { }
        public static void icon_dices(Canvas c, Paint paint) { }
        public static void icon_done(Canvas c, Paint paint) { }
        public static void icon_drumset(Canvas c, Paint paint) { }
        public static void icon_eguitar(Canvas c, Paint paint) { }
        public static void icon_edit(Canvas c, Paint paint) { }
        public static void icon_edit_text(Canvas c, Paint paint) { }
        public static void icon_eye_open(Canvas c, Paint paint) { }
        public static void icon_facebook(Canvas c, Paint paint) { }
        public static void icon_flute(Canvas c, Paint paint) { }
        public static void icon_globe(Canvas c, Paint paint) { }
        public static void icon_google(Canvas c, Paint paint) { }
        public static void icon_headphones(Canvas c, Paint paint) { }
        public static void icon_inbox2(Canvas c, Paint paint) { }
        public static void icon_logout(Canvas c, Paint paint) { }
        public static void icon_metronome(Canvas c, Paint paint) { }
        public static void icon_mixer(Canvas c, Paint paint) { }
        public static void icon_more(Canvas c, Paint paint) { }
        public static void icon_move(Canvas c, Paint paint) { }
        public static void icon_mute(Canvas c, Paint paint) { }
        public static void icon_note(Canvas c, Paint paint) { }
        public static void icon_ok(Canvas c, Paint paint) { }
        public static void icon_options_vertical(Canvas c, Paint paint) { }
        public static void icon_paste(Canvas c, Paint paint) { }
        public static void icon_pause(Canvas c, Paint paint) { }
        public static void icon_piano(Canvas c, Paint paint) { }
        public static void icon_play(Canvas c, Paint paint) { }
        public static void icon_question_mark(Canvas c, Paint paint) { }
        public static void icon_remix(Canvas c, Paint paint) { }
        public static void icon_repeat(Canvas c, Paint paint) { }
        public static void icon_resize(Canvas c, Paint paint) { }
        public static void icon_sampler(Canvas c, Paint paint) { }
        public static void icon_sax(Canvas c, Paint paint) { }
        public static void icon_search(Canvas c, Paint paint) { }
        public static void icon_section(Canvas c, Paint paint) { }
        public static void icon_settings(Canvas c, Paint paint) { }
        public static void icon_share(Canvas c, Paint paint) { }
        public static void icon_solo(Canvas c, Paint paint) { }
        public static void icon_step_backward(Canvas c, Paint paint) { }
        public static void icon_stop(Canvas c, Paint paint) { }
        public static void icon_suggest_feature(Canvas c, Paint paint) { }
        public static void icon_twitter(Canvas c, Paint paint) { }
        public static void icon_upload(Canvas c, Paint paint) { }
        public static void icon_upload_as(Canvas c, Paint paint) { }
        public static void icon_violin(Canvas c, Paint paint) { }
        public static void icon_zoom_in(Canvas c, Paint paint) { }
        public static void icon_zoom_out(Canvas c, Paint paint) { }
    }
}
