/*
 * Draws an editor container by recording the element's drawing into an Android Picture and
 * replaying it. The parent HVScrollContainer is held weakly. Setting it subscribes to
 * ScrollChanged, which invalidates the view when it is hardware accelerated and partial drawing is
 * on. In OnDraw a dirty flag triggers re-recording. Hardware-accelerated views then render the
 * picture into a bitmap the size of the visible window, offset by the scroll position, and draw it
 * there. Below API 17 the base OnDraw runs instead.
 */
using System;
using System.Drawing;
using Android.Content;
using Zendelix.EngineElements;
using AndroidColor = Android.Graphics.Color;
using Android.Widget;
using Zendelix.Helpers;
using Zendelix.Views;
using Android.Graphics;

namespace Zendelix.Renderers
{
	internal class EditorContainerBaseRenderer : Renderer
	{
		/// <summary>
		/// The reference is weak so that this renderer does not keep the scroll container alive;
		/// the getter returns null if it was never set or has been collected.
		/// </summary>
		WeakReference wParentScrollView;
        public HVScrollContainer ParentScrollView
        {
			get 
			{
				if (wParentScrollView == null) return null;
				return wParentScrollView.Target as HVScrollContainer;
            }
			// The value must be non-null, because the subscription reads it straight back through
			// the weak reference. Each assignment adds a subscription on the new container.
			set 
			{
				wParentScrollView = new WeakReference(value);
				ParentScrollView.ScrollChanged += HandleScrollChanged;
            }
        }

		/// <summary>
		/// ScrollX and ScrollY forward to the parent and truncate values on set, so 12.8 becomes
		/// 12. Both require ParentScrollView to be reachable.
		/// </summary>
		public float ScrollX
        {
			get 
			{
				return ParentScrollView.ScrollX;
            }
			set 
			{
				ParentScrollView.ScrollX = (int)value;
            }
        }

		public float ScrollY
		{
			get
			{
				return ParentScrollView.ScrollY;
			}
			set
			{
				ParentScrollView.ScrollY = (int)value;
			}
		}

		public new Zendelix.Views.EditorContainerBase Element
		{
			get { return (Zendelix.Views.EditorContainerBase)_element; }
			set { base.Element = value; }
		}

		public EditorContainerBaseRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{

		}

		public EditorContainerBaseRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
            // sfKerning is static, so every instance shares the value copied from the engine at
            // the latest construction.
            sfKerning = AndroidEditorEngine.SharpFlatKerning;
			_cachePaint = new Paint();
			_cacheCanvas = new Canvas();
			// The adapter draws onto the cache canvas until OnDraw swaps in a recording canvas for
			// each rebuild.
			_adapter.Context = _cacheCanvas;
			_cachePicture = new Picture();
		}

        private void HandleScrollChanged(int l, int t)
        {
			InvalidateIfNeeded();
        }

		public static float sfKerning;

		private Canvas _cacheCanvas;
		private Paint _cachePaint;
		private Picture _cachePicture;

		protected override void OnDraw(Canvas canvas)
		{
			if (global::Android.OS.Build.VERSION.SdkInt >= global::Android.OS.BuildVersionCodes.JellyBeanMr1)
			{
				SizeF scrollSize = GetScrollSize();

				// A zero-sized scroll area skips all drawing for this frame.
				if (scrollSize.Width != 0 && scrollSize.Height != 0)
				{
					// Negative scroll offsets are clamped to 0, so the window never starts before
					// the view's origin.
					int x = (ParentScrollView.ScrollX >= 0)? ParentScrollView.ScrollX: 0;
					int y = (ParentScrollView.ScrollY >= 0) ? ParentScrollView.ScrollY : 0;

					// The window is clipped at the view's far edge. With Width 1000, x 800 and a
					// 300-wide scroll area, 1100 > 1000, so width becomes 1000 - 800 = 200.
					int width = (x + (int)scrollSize.Width <= Width) ? (int)scrollSize.Width : Width - x; 
					int height = (y + (int)scrollSize.Height <= Height) ? (int)scrollSize.Height : Height - y;

					// A window-size change forces a rebuild, because the bitmap must be recreated
					// at the new size.
					if (_cachedBitmap != null && (_cachedBitmap.Width != width || _cachedBitmap.Height != height)) _isDirty = true;

					if (_isDirty && Width > 0 && Height > 0)
					{
						// Only the hardware path uses the bitmap; the old one is destroyed and a
						// new one is made at the window size rather than resized.
						if (this.IsHardwareAccelerated)
						{
							if (_cachedBitmap != null) ImageHelper.DestroyBitmap(ref _cachedBitmap);

							_cachedBitmap = ImageHelper.CreateBitmap(width, height, Context);
							_cacheCanvas.SetBitmap(_cachedBitmap);
						}

						// The picture records the whole view (Width x Height), not just the
						// window. The adapter points at the recording canvas only during Draw and
						// is cleared straight after.
						using (var recordingCanvas = _cachePicture.BeginRecording(Width, Height))
						{
							_adapter.Context = recordingCanvas;
							_element.Draw(default(RectangleF));
							_adapter.Context = null;
							_cachePicture.EndRecording();
						}

						// A pending _needsDoubleCacheRebuild keeps the view dirty for one more
						// pass. A software view with _needsSecondPass is invalidated so that it
						// gets that pass. Both flags are reset once consumed.
						_isDirty = _needsDoubleCacheRebuild;
						if (_needsSecondPass && !this.IsHardwareAccelerated) this.Invalidate();
						_needsSecondPass = false;
						_needsDoubleCacheRebuild = false;
					}

					if (this.IsHardwareAccelerated)
					{
						if (_cachedBitmap != null)
						{
							// Save and Restore scope the translation, so each frame starts from an
							// untransformed cache canvas. Translating by -x,-y brings the visible
							// window to the bitmap origin, and the bitmap is then drawn back at
							// x,y. The white fill erases the previous frame first.
							_cacheCanvas.Save();
							SetCanvasOffet(-x, -y);
							_cacheCanvas.DrawColor(global::Android.Graphics.Color.White);
							_cachePicture.Draw(_cacheCanvas);
							canvas.DrawBitmap(_cachedBitmap, x, y, _cachePaint);
							_cacheCanvas.Restore();
						}
					}
					else
					{
						// Software canvases replay the whole recorded picture directly, with no
						// window bitmap.
						canvas.DrawPicture(_cachePicture);
					}
				}
			}
			else
			{
				base.OnDraw(canvas);
			}
		}

		/// <summary>
		/// Scrolling only needs a redraw on the hardware path with partial drawing, where the
		/// window bitmap depends on the scroll offset.
		/// </summary>
		void InvalidateIfNeeded()
		{
			if (this.IsHardwareAccelerated && UsePartialDrawing)
			{
				this.Invalidate();
			}
		}

		void SetCanvasOffet(float dx, float dy)
		{
			_cacheCanvas.Translate(dx, dy);
		}

		/// <summary>
		/// Returns the visible window's size; a zero in either dimension makes OnDraw draw nothing.
		/// </summary>
		public SizeF GetScrollSize()
		{
			return new SizeF(ParentScrollView.Width, ParentScrollView.Height);
		}

		/// <summary>
		/// Unsubscribes only if the scroll container is still reachable. It then releases the cache
		/// objects and nulls them, so a repeated dispose skips them.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				var parentScrollView = ParentScrollView;
				if (parentScrollView != null) parentScrollView.ScrollChanged -= HandleScrollChanged;

				wParentScrollView = null;

                if (_adapter != null)
                {
					_adapter.Context = null;
                }

				if (_cacheCanvas != null)
				{
					_cacheCanvas.Dispose();
					_cacheCanvas = null;
				}

                if (_cachePaint != null)
                {
					_cachePaint.Dispose();
					_cachePaint = null;
                }

				if (_cachePicture != null)
				{
					_cachePicture.Dispose();
					_cachePicture = null;
				}
			}

			base.Dispose(disposing);
		}
	}
}
