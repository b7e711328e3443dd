using System;
using Zendelix.Enums;
using Zendelix.Renderers;
using Renderer = Zendelix.Renderers.Renderer;
using Zendelix.UI;
using Zendelix.Services;
using Zendelix.Graphics;
using Drawing = System.Drawing;

#if __ANDROID__
using Zendelix.Helpers;
#endif

namespace Zendelix.EngineElements
{
    abstract class Element : IDisposable
    { 
        protected Renderer _view;
        protected internal AndroidDrawAdapter adapter;
        protected Drawing.PointF _location;
        protected Drawing.SizeF _size;
        protected bool _isDisposed;

        public abstract void Draw(Drawing.RectangleF rect = new Drawing.RectangleF());

        public bool TapListener { get; set; }
        public bool DoubleTapListener { get; set; }
        public bool PinchListener { get; set; }
        public bool LongPressListener { get; set; }
        public bool PanListener { get; set; }

        public bool PinchListenerDelegate { get; set; }

        public string AccessibilityIdentifier { get; set; }
        public bool? CustomTouchInterception { get; set; }

        public object Context { get; set; }
        public object Tag
        {
            get
            {
                return NativeView.ViewTag;
            }
            set
            {
                NativeView.ViewTag = value;
            }
        }
        public Element[] Children
        {
            get
            {
                return NativeView.Children;
            }
        }
        public Element ParentView
        {
            get
            {
                return NativeView.ParentView;
            }
        }
        public EngineColor BackgroundColor { get; set; }

        public Element()
        {
        }

        protected virtual Renderers.Renderer NewNativeView()
        {
            if (Size != Drawing.SizeF.Empty)
                return new Renderers.Renderer(Context, this, Frame);

            return new Renderers.Renderer(Context, this);
        }

        public void SetNativeView(Renderer view)
        {
            _view = view;
        }

        public Renderer NativeView
        {
            get
            {
                if (_view == null)
                {
                    SetNativeView(NewNativeView());
                }

                return _view;
            }
        }

        public virtual float AlphaChannel
        {
            get
            {
                return NativeView.AlphaChannel;
            }

            set
            {
                NativeView.AlphaChannel = value;
            }
        }

        public bool UserInteractionEnabled
        {
            get
            {
                return NativeView.UserInteractionEnabled;
            }

            set
            {
                NativeView.UserInteractionEnabled = value;
            }
        }

        /// <summary>
        /// The height and width of the frame cannot be negative and the size is defined as the offset from the origin.
        /// </summary>
        /// <value>The frame.</value>
        public virtual Drawing.RectangleF Frame
        {
            get
            {
                return new Drawing.RectangleF(Location, Size);
            }
            set
            {
                _location = value.Location;
                _size = value.Size;

                //update the frame of the native view
                NativeView.Frame = new Drawing.RectangleF(_location, _size);

                OnPositioned();

                OnResized();
            }
        }

        /// <summary>
        /// Bounds the defined by the size is measured from 0,0 to size.Width,size.Height.
        /// This is different from the frame behavior where size is defined as the offset from the origin (which is in turned higher up in the view hierarchy).
        /// </summary>
        /// <value>The bounds.</value>
        public virtual Drawing.RectangleF Bounds
        {
            get
            {
                return new Drawing.RectangleF(Drawing.PointF.Empty, _size);
            }
        }

        public Drawing.PointF Location
        {
            get
            {
                return _location;
            }
            set
            {
                if (_location != value)
                {
                    _location = value;

                    //update the frame of the native view
                    NativeView.Frame = new Drawing.RectangleF(_location, NativeView.Frame.Size);

                    //trigger specific events for the location changed
                    OnPositioned();
                }
            }
        }

        public Drawing.SizeF Size
        {
            get
            {
                return _size;
            }
            set
            {
                if (_size != value)
                {
                    _size = value;

                    //update the frame of the native view (important when changed manually)
                    NativeView.Frame = new Drawing.RectangleF(NativeView.Frame.Location, _size);

                    //trigger specific events for the size changed
                    OnResized();
                }
            }
        }

        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }

        public bool UseDrawingCache
        {
            get
            {
                return NativeView.UseDrawingCache;
            }

            set
            {
                NativeView.UseDrawingCache = value;
            }
        }

        public bool UsePartialDrawing
        {
            get
            {
                return NativeView.UsePartialDrawing;
            }

            set
            {
                NativeView.UsePartialDrawing = value;
            }
        }

        public bool UseTrueColors
        {
            get
            {
                return NativeView.UseTrueColors;
            }

            set
            {
                NativeView.UseTrueColors = value;
            }
        }

        public bool BeginAnimationFromCurrentState
        {
            set
            {
                NativeView.BeginAnimationFromCurrentState = value;
            }
        }
        public double AnimationDuration
        {
            set
            {
                NativeView.AnimationDuration = value;
            }
        }

        protected void InitWithFrame(Drawing.RectangleF frame)
        {
            _location = frame.Location;
            _size = frame.Size;
        }

        protected void PassFrame(Drawing.RectangleF frame)
        {
            InitWithFrame(frame);
            NativeView.PassFrame(frame);
        }

        public void Scale(float xs, float ys)
        {
            NativeView.Scale(xs, ys);
        }

        public void Redraw(bool secondPass=true, bool doubleCacheRebuild = false)
        {
            NativeView.Redraw(secondPass, doubleCacheRebuild);
        }
            
        public void RefreshLayout()
        {
            NativeView.RefreshLayout();
        }

        public void ClearDrawingCache()
        {
            NativeView.DestroyCustomDrawingCache();
        }

        public bool Hidden
        {
            get
            {
                return NativeView.Hidden;
            }
            set
            {
                NativeView.Hidden = value;
            }
        }

        public void StartAnimations(string anim)
        {
            NativeView.StartAnimations(anim);
        }

        public void EndAnimations()
        {
            NativeView.EndAnimations();
        }

        public Drawing.PointF PointFromView(Drawing.PointF point, Element fromElem)
        {
            return NativeView.PointFromView(point, fromElem);         
        }

        public Drawing.PointF PointToView(Drawing.PointF point, Element toElem)
        {
            return NativeView.PointToView(point, toElem);            
        }

        public bool IsPointInside(Drawing.PointF point)
        {
            return NativeView.IsPointInside(point);
        }

        /// <summary>
        /// Moves this view to the very front of its parent
        /// </summary>
        public void MoveToFront()
        {
            NativeView.MoveToFront();
        }

        /// <summary>
        /// Changes the anchor point. Note that this will update the anchor and center, but won't update the frame with the new parameters (it should actually be called before setting the frame).
        /// </summary>
        /// <param name="anchorX">Anchor x.</param>
        /// <param name="anchorY">Anchor y.</param>
        /// <param name="centerX">Center x.</param>
        /// <param name="centerY">Center y.</param>
        public void ChangeAnchorPoint(float? anchorX = null, float? anchorY = null, float? centerX = null, float? centerY = null)
        {
            NativeView.ChangeAnchorPoint(anchorX, anchorY, centerX, centerY);
        }

        public virtual void RemoveFromScreen()
        {
            NativeView.RemoveFromScreen();
        }

        /// <summary>
        /// Adds the view's native view to this element's native view, at index or, with -1, on top.
        /// </summary>
        public void AddSubview(Element view, int index = -1)
        {
            NativeView.AddView(view.NativeView, index);
        }

        /// <summary>
        /// Changes only the given parts of the frame.
        /// </summary>
        public void AdjustFrame(float? x = null, float? y = null, float? width = null, float? height = null)
        {
            Frame = new Drawing.RectangleF(x ?? _location.X, y ?? _location.Y, width ?? _size.Width, height ?? _size.Height);
        }

        /// <summary>
        /// Runs the action on the UI thread of the element's activity.
        /// </summary>
        public void RunOnMainTread(Action action)
        {
            ((Android.App.Activity)Context).RunOnUiThread(action);
        }

        #region Events

        public virtual void OnTapped(Drawing.PointF position, GestureRecognizerState state)
        { 
        }

        public virtual void OnDoubleTapped(Drawing.PointF position, GestureRecognizerState state)
        {
        }

        public virtual void OnLongPressed(Drawing.PointF position, GestureRecognizerState recognizerState)
        {
        }

        public virtual void OnPinched(GestureRecognizerState recognizerState, float recognizerScale, float spanX, float spanY)
        {           
        }

        public virtual void OnPaned(Drawing.PointF position, GestureRecognizerState recognizerState)
        {           
        }

        public virtual void OnTouchesBegan(Drawing.PointF position)
        {
        }

        public virtual void OnTouchesMoved(Drawing.PointF position)
        {
        }

        public virtual void OnTouchesEnded(Drawing.PointF position)
        {
        }

        public virtual void OnTouchesCanceled(Drawing.PointF position)
        {
        }

        public virtual void InteractionEnded()
        {
        }
        #endregion


        /// <summary>
        /// called after the location changed
        /// </summary>
        protected virtual void OnPositioned()
        {        
           
        }

        public virtual void LayoutChildren()
        {
           
        }
      

        public virtual void SetShadow()
        {
            _view.SetShadow();
        }

        public virtual void SetEffects()
        {
            _view.SetEffects();
        }

        protected virtual void OnResized()
        {
            Redraw();
        }

        public virtual Drawing.SizeF GetPreferredSize()
        {
            return Drawing.SizeF.Empty;
        }

        public virtual bool TapShouldBegin()
        {
            return true;
        }

        public virtual bool DoubleTapShouldBegin()
        {
            return true;
        }

        public virtual void Dispose()
        {
            _isDisposed = true;

            if (_view != null)
            {                
                for (int i = 0; i < Children.Length; i++)
                {
                    Element child = Children[i];
                    if (child != null)
                    {
                        child.Dispose();
                    }
                }

                Tag = null;
                _view.Dispose();
                _view = null;
            }



            Context = null;
        }

        /// <summary>
        /// Gets the workspace.
        /// </summary>
        /// <value>The workspace.</value>
        public Workspace Workspace
        {
            get
            {
                return Resolve<Workspace>();
            }
        }

        /// <summary>
        /// Gets the player
        /// </summary>
        /// <value>The player.</value>
        public Player Player
        {
            get
            {
                return Resolve<Player>();
            }
        }
            
        /// <summary>
        /// Gets the Settings
        /// </summary>
        /// <value>The Settings.</value>
        public Settings Settings
        {
         
            get
            {
                return Resolve<Settings>();
            }
        }

        /// <summary>
        /// Gets the ChordService
        /// </summary>
        /// <value>The Chord service.</value>
        public ChordService ChordService
        {
            get
            {
                return Resolve<ChordService>();
            }
        }

        public GuitarChordsService GuitarChordsService
        {
            get
            {
                return Resolve<GuitarChordsService>();
            }
        }


        /// <summary>
        /// Resolves a service of the given type.
        /// </summary>
        /// <typeparam name="T">The service type.</typeparam>
        public T Resolve<T>()
        {
            return Container.Instance.Resolve<T>();
        }

        public string GetString(string key)
        {
            return Container.Instance.Resolve<ILocalization>().GetString(key);
        }

    }
}
