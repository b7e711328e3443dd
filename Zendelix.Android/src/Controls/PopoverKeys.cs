/*
 * A popover element backed by a PopoverKeysRenderer. Three static factories each build an unsized
 * instance, attach the delegate, and ask the renderer to show itself: at a point, as a single
 * item, or as a list of items. The instance they return is the handle for later
 * HandleItemSelection and Dismiss calls, which go to the same renderer. Drawing is left entirely
 * to the renderer.
 */
using System;
using System.Drawing;
using Zendelix.EngineElements;
using Zendelix.Renderers;

namespace Zendelix.Controls
{
	internal class PopoverKeys : EngineElements.Element
	{
		public IPopoverKeysDelegate Delegate { get; set; }
		public bool IsSingle { get; set; }

		public new PopoverKeysRenderer NativeView 
		{ 
			get { return (PopoverKeysRenderer)base.NativeView; }
		}

		protected override Renderer NewNativeView ()
		{
			// A renderer gets the current Frame only when a size has been set; otherwise it is
			// built without one.
			if (this.Size != SizeF.Empty) 
			{
				return new PopoverKeysRenderer (Context, this, this.Frame);
			}
			return new PopoverKeysRenderer (Context, this);
		}

		/// <summary>
		/// The constructor is private, so instances come only from the static Show methods, each
		/// starting from RectangleF.Empty.
		/// </summary>
		private PopoverKeys (RectangleF frame, bool single, object context)
		{
			Context = context;
			InitWithFrame (frame);
			IsSingle = single;
		}

		public static PopoverKeys ShowPopoverAtPoint (
			object context,
			PointF point, 
			EngineElements.Element view, 
			EngineElements.Element cView, 
			IPopoverKeysDelegate popoverViewDelegate,
			bool single = true,
			int maxLimit = 0)
		{
			var popoverView = new PopoverKeys (RectangleF.Empty, single, context);
			// The delegate is attached before the renderer is told to show, so it is already in
			// place during showing.
			popoverView.Delegate = popoverViewDelegate;
			popoverView.NativeView.ShowAtPoint (point, view.NativeView, cView.NativeView, maxLimit);
    		return popoverView;
		}

		public void HandleItemSelection (PointF point, EngineElements.Element sender)
		{
			this.NativeView.HandleItemSelection (point, sender);
		}

		public static PopoverKeys ShowSingleItem (
			object context,
			string names,
			RectangleF keyRect, 
			PointF point, 
			EngineElements.Element view,
			IPopoverKeysDelegate popoverViewDelegate,
			bool single = true,
			int maxLimit = 0)
		{
			var popoverView = new PopoverKeys (RectangleF.Empty, single, context);
			popoverView.Delegate = popoverViewDelegate;
			popoverView.NativeView.ShowSingleItem (names, keyRect, point, view.NativeView, maxLimit);
			return popoverView;
		}

		public static PopoverKeys ShowItemsList (
			object context,
			string[] items,
			int selectedIdx,
			RectangleF keyRect,
			string root,
			PointF point, 
			EngineElements.Element view,
			IPopoverKeysDelegate popoverViewDelegate,
			bool single = true,
			int maxLimit = 0,
			EventHandler<Zendelix.Services.DialogClickEventArgs> selectionChanged = null)
		{
			var popoverView = new PopoverKeys (RectangleF.Empty, single, context);
			popoverView.Delegate = popoverViewDelegate;
			// Only this factory passes the context on to the renderer. The as cast turns any
			// context that is not an Android Context into null.
			popoverView.NativeView.ShowItemsList (items, selectedIdx, keyRect, root, point, view.NativeView, maxLimit, selectionChanged, context as global::Android.Content.Context);
			return popoverView;
		}

		public void Dismiss ()
		{
			NativeView.Dismiss ();
		}

		public override void Draw(RectangleF rect = default(RectangleF))
		{}
	}
}
