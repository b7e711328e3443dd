/*
 * Emulates view property animation (alpha, pivot, rotation, scale, translation) by attaching
 * itself to a view as a zero-length Animation that keeps its transformation, then applying a
 * matrix and alpha on every draw. Wrap finds or creates the proxy for a view. Each geometry setter
 * first captures the view's transformed bounds with prepareForUpdate, stores the new value, then
 * invalidates the union of the old and new bounds in the parent through invalidateAfterUpdate.
 * transformMatrix builds the one matrix used both for those bounds and for ApplyTransformation.
 * The view is held through a weak reference, so once it is collected the getters return defaults
 * and setters only store values.
 */
using System;
using System.Collections.Generic;
using Android.Graphics;
using Android.Views;
using Android.Views.Animations;
using Android.OS;
using System.Runtime.CompilerServices;

namespace Zendelix.Helpers
{
    public class AnimatorProxy : Android.Views.Animations.Animation
    {
        /// <summary>
        /// True below Honeycomb (API 11), where views have no property animation of their own.
        /// </summary>
        public static bool NeedsProxy = Build.VERSION.SdkInt.CompareTo(BuildVersionCodes.Honeycomb) < 0;

        /// <summary>
        /// The table holds views weakly, so keeping a proxy here does not keep its view alive.
        /// </summary>
        private static ConditionalWeakTable<View, AnimatorProxy> Proxies = new ConditionalWeakTable<View, AnimatorProxy>();

        public static AnimatorProxy Wrap(View view)
        {
            AnimatorProxy proxy;
            Proxies.TryGetValue(view, out proxy);
            // A cached proxy is reused only while it is still the view's current animation; if
            // view.Animation was replaced, a new proxy installs itself and replaces the table
            // entry. The Remove comes first because Add throws when the key already exists.
            if (proxy == null || proxy != view.Animation)
            {
                proxy = new AnimatorProxy(view);
                Proxies.Remove(view);
                Proxies.Add(view, proxy);
            }
            return proxy;
        }

        /// <summary>
        /// Alpha and scale start at 1, which is the identity, so a fresh proxy leaves the view
        /// unchanged.
        /// </summary>
        private float mAlpha = 1;
        private float mScaleX = 1;
        private float mScaleY = 1;
        private WeakReference mView;
        private Android.Graphics.Camera mCamera = new Android.Graphics.Camera();
        private Android.Graphics.RectF mBefore = new Android.Graphics.RectF();
        private Android.Graphics.RectF mAfter = new Android.Graphics.RectF();
        private Android.Graphics.Matrix mTempMatrix = new Android.Graphics.Matrix();

        /// <summary>
        /// While false the pivot is taken as the view's centre, recomputed from its current size in
        /// transformMatrix.
        /// </summary>
        private bool mHasPivot;
        private float mPivotX;
        private float mPivotY;
        private float mRotationX;
        private float mRotationY;
        private float mRotationZ;
        private float mTranslationX;
        private float mTranslationY;

        private AnimatorProxy(View view)
        {
            // Zero duration with FillAfter keeps the transformation applied permanently, so every
            // value set here persists across frames.
            Duration = 0;
            FillAfter = true;
            view.Animation = this;
            mView = new WeakReference(view, false);
        }

        public float getAlpha()
        {
            return mAlpha;
        }

        public void setAlpha(float alpha)
        {
            // Alpha does not move the view's bounds, so only the view itself is invalidated,
            // without the before/after rectangles.
            if (mAlpha != alpha)
            {
                mAlpha = alpha;
                View view = mView.Target as View;
                if (view != null)
                {
                    view.Invalidate();
                }
            }
        }

        public float getPivotX()
        {
            return mPivotX;
        }
        public void setPivotX(float pivotX)
        {
            // The first pivot set always runs, even for an equal value, because it switches from
            // the centre pivot to an explicit one. Setting only X then leaves Y at its stored 0:
            // on a 100x50 view, setPivotX(10) makes the pivot (10, 0), not (10, 25).
            if (!mHasPivot || mPivotX != pivotX)
            {
                prepareForUpdate();
                mHasPivot = true;
                mPivotX = pivotX;
                invalidateAfterUpdate();
            }
        }

        public float getPivotY()
        {
            return mPivotY;

        }

        public void setPivotY(float pivotY)

        {
            if (!mHasPivot || mPivotY != pivotY)
            {
                prepareForUpdate();
                mHasPivot = true;
                mPivotY = pivotY;
                invalidateAfterUpdate();
            }
        }

        public float getRotation()
        {
            return mRotationZ;
        }

        public void setRotation(float rotation)

        {
            if (mRotationZ != rotation)
            {
                prepareForUpdate();
                mRotationZ = rotation;
                invalidateAfterUpdate();
            }
        }

        public float getRotationX()
        {
            return mRotationX;
        }

        public void setRotationX(float rotationX)

        {
            if (mRotationX != rotationX)
            {
                prepareForUpdate();
                mRotationX = rotationX;
                invalidateAfterUpdate();
            }
        }

        public float getRotationY()
        {
            return mRotationY;
        }

        public void setRotationY(float rotationY)
        {
            if (mRotationY != rotationY)
            {
                prepareForUpdate();
                mRotationY = rotationY;
                invalidateAfterUpdate();
            }
        }

        public float getScaleX()
        {
            return mScaleX;
        }

        public void setScaleX(float scaleX)
        {
            if (mScaleX != scaleX)
            {
                prepareForUpdate();
                mScaleX = scaleX;
                invalidateAfterUpdate();
            }
        }

        public float getScaleY()
        {
            return mScaleY;
        }
        public void setScaleY(float scaleY)
        {
            if (mScaleY != scaleY)
            {
                prepareForUpdate();
                mScaleY = scaleY;
                invalidateAfterUpdate();
            }
        }

        /// <summary>
        /// Scroll values are not stored on the proxy; they are read from and written to the view
        /// directly, and read as 0 once the view is gone.
        /// </summary>
        public int getScrollX()
        {
            View view = mView.Target as View;
            if (view == null)
            {
                return 0;
            }
            return view.ScrollX;
        }

        public void setScrollX(int value)
        {
            View view = mView.Target as View;
            if (view != null)
            {
                view.ScrollTo(value, view.ScrollY);
            }
        }

        public int getScrollY()
        {
            View view = mView.Target as View;
            if (view == null)
            {
                return 0;
            }
            return view.ScrollY;
        }

        public void setScrollY(int value)
        {
            View view = mView.Target as View;
            if (view != null)
            {
                view.ScrollTo(view.ScrollX, value);
            }
        }

        public float getTranslationX()
        {
            return mTranslationX;
        }

        public void setTranslationX(float translationX)
        {
            if (mTranslationX != translationX)
            {
                prepareForUpdate();
                mTranslationX = translationX;
                invalidateAfterUpdate();
            }
        }

        public float getTranslationY()
        {
            return mTranslationY;
        }

        public void setTranslationY(float translationY)
        {
            if (mTranslationY != translationY)
            {
                prepareForUpdate();
                mTranslationY = translationY;
                invalidateAfterUpdate();
            }
        }

        public float getX()
        {
            View view = mView.Target as View;
            if (view == null)
            {
                return 0;
            }
            // X is the layout position plus translation: Left 40 with translation 10 gives 50.
            return view.Left + mTranslationX;
        }

        public void setX(float x)
        {
            View view = mView.Target as View;
            if (view != null)
            {
                // Converts an absolute X to a translation: x 100 with Left 40 sets translation 60.
                setTranslationX(x - view.Left);
            }
        }

        public float getY()
        {
            View view = mView.Target as View;
            if (view == null)
            {
                return 0;
            }
            return view.Top + mTranslationY;
        }

        public void setY(float y)
        {
            View view = mView.Target as View;
            if (view != null)
            {
                setTranslationY(y - view.Top);
            }
        }

        /// <summary>
        /// Must run before the field changes so that mBefore holds the bounds of the old state.
        /// </summary>
        private void prepareForUpdate()
        {
            View view = mView.Target as View;
            if (view != null)
            {
                //RectF before so it can be invalidated when the view has actually been updated
                computeRect(mBefore, view);
            }
        }

        private void invalidateAfterUpdate()
        {
            View view = mView.Target as View;
            // Without a parent there is no one to redraw the area, so the update is only stored.
            if (view == null || view.Parent == null)
            {
                return;
            }

            RectF after = mAfter;
            computeRect(after, view);
            // The union covers both where the view was and where it now is, so no stale pixels
            // remain.
            after.Union(mBefore);

            ((View)view.Parent).Invalidate(
                    (int)Math.Floor((double)(after.Left)),
                    (int)Math.Floor((double)(after.Top)),
                    (int)Math.Ceiling((double)(after.Right)),
                    (int)Math.Ceiling((double)(after.Bottom)));
        }

        /// <summary>
        /// Maps a rectangle of the view's size at the origin through the current matrix, then
        /// shifts it by Left/Top into parent coordinates. The swaps at the end ensure Left &lt;=
        /// Right and Top &lt;= Bottom before the rectangle is used for invalidation.
        /// </summary>
        private void computeRect(RectF r, View view)
        {
            // compute current rectangle according to matrix transformation
            float w = view.Width;
            float h = view.Height;

            // use a rectangle at 0,0 to make sure we don't run into issues with scaling
            r.Set(0, 0, w, h);

            Matrix m = mTempMatrix;
            m.Reset();

            transformMatrix(m, view);
            mTempMatrix.MapRect(r);

            r.Offset(view.Left, view.Top);

            // report bounds as positive values
            if (r.Right < r.Left)
            {
                float f = r.Right;
                r.Right = r.Left;
                r.Left = f;
            }
            if (r.Bottom < r.Top)
            {
                float f = r.Top;
                r.Top = r.Bottom;
                r.Bottom = f;
            }
        }

        /// <summary>
        /// Order matters: rotation about the pivot first, then scale about the pivot, then
        /// translation. The matrix is not reset here; computeRect resets it first.
        /// </summary>
        private void transformMatrix(Matrix m, View view)
        {
            float w = view.Width;
            float h = view.Height;
            bool hasPivot = mHasPivot;
            float pX = hasPivot ? mPivotX : w / 2f;
            float pY = hasPivot ? mPivotY : h / 2f;
            float rX = mRotationX;
            float rY = mRotationY;
            float rZ = mRotationZ;

            if (rX != 0 || rY != 0 || rZ != 0)
            {
                Camera camera = mCamera;
                camera.Save();
                camera.RotateX(rX);
                camera.RotateY(rY);
                camera.RotateZ(-rZ);
                camera.GetMatrix(m);
                camera.Restore();

                // Shifting the pivot to the origin before the rotation and back after it makes the
                // camera rotation turn about the pivot.
                m.PreTranslate(-pX, -pY);
                m.PostTranslate(pX, pY);
            }

            float sX = mScaleX;
            float sY = mScaleY;

            if (sX != 1.0f || sY != 1.0f)
            {
                m.PostScale(sX, sY);

                // PostScale scales about the origin; this offset moves the pivot back to where it
                // was. Width 100, pivot 50, scale 2 gives -(0.5)*(200-100) = -50, so the pivot
                // maps to 100 - 50 = 50 and stays put.
                float sPX = -(pX / w) * ((w * sX) - w);
                float sPY = -(pY / h) * ((h * sY) - h);
                m.PostTranslate(sPX, sPY);
            }
            m.PostTranslate(mTranslationX, mTranslationY);
        }

        /// <summary>
        /// Called by the animation framework on each draw; it applies the stored alpha and rebuilds
        /// the matrix from the current state. Once the view is collected it leaves the
        /// transformation untouched.
        /// </summary>
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            View view = mView.Target as View;
            if (view != null)
            {
                t.Alpha = mAlpha;
                transformMatrix(t.Matrix, view);
            }
        }

        /// <summary>
        /// Releases the native camera and matrix; the fields are nulled so a second dispose skips
        /// them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (mCamera != null)
                {
                    mCamera.Dispose();
                    mCamera = null;
                }

                if (mTempMatrix != null)
                {
                    mTempMatrix.Dispose();
                    mTempMatrix = null;
                }
            }

            base.Dispose(disposing);
        }
    }
}
