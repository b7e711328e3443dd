/*
 * Renders the Done toolbox button, mapping the element's disabled, selected or normal state to a
 * background drawable and a title color. In the normal state the background depends on the
 * parent's current chord. If that chord is a ToolboxChordDescriptor, its RelativePosition picks
 * the drawable through RelativeHelper; otherwise the default button drawable is used.
 */
using System;
using System.Drawing;
using Android.Content;
using Android.Widget;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Helpers;
using Zendelix.Services;
using AndroidColor = Android.Graphics.Color; 
using static Zendelix.Views.EditorToolbox;

namespace Zendelix.Renderers
{
	internal class DoneButtonRenderer : ToolboxButtonRenderer
	{
		/// <summary>
		/// Narrows the base element to DoneButton by a cast, so reading it throws
		/// InvalidCastException if another element type was assigned.
		/// </summary>
		internal new DoneButton Element
		{
			get { return (DoneButton)_element; }
			set { base.Element = value; }
		}

		public DoneButtonRenderer(object context, Element element) : this(context, element, RectangleF.Empty)
		{
			
		}

		public DoneButtonRenderer(object context, Element element, RectangleF frame) : base(context, element, frame)
		{
			this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons);
		}

		public DoneButtonRenderer(System.IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
		{
		}

		/// <summary>
		/// The order of the checks decides the look: disabled first, then selected, then the
		/// chord-dependent normal look.
		/// </summary>
		public override void Update()
		{
			if (Element.IsDisabled)
			{
				this.SetBackgroundResource(Resource.Drawable._1_All_Reusable_Buttons_Blank);
				
				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DisabledTextColor.ToAndroidColor());
			}
			else if (Element.Selected)
			{
				this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons_copy);

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.SelectedColor.ToAndroidColor());
			}
			else
			{
				// Element.Parent is dereferenced without a check, so it must be set before Update
				// reaches the normal state. CurrentChord may be any object, and the 'as' cast
				// yields null for anything that is not a descriptor.
				var container = Element.Parent.CurrentChord;
				var chordDescriptor = container as ToolboxChordDescriptor;

				if (chordDescriptor != null)
				{
					this.SetBackgroundResource(RelativeHelper.GetRelativeBackgroundResource(chordDescriptor.RelativePosition));
				}
				else
				{
					this.SetBackgroundResource(Resource.Drawable._0_All_Reusable_Buttons);
				}

				if (_titleLabel != null)
					_titleLabel.SetTextColor(Element.DefaultTextColor.ToAndroidColor());
			}
		}
	}
}
