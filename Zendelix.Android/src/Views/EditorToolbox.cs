/*
 * Builds a chord-entry panel for the song editor: a row of root-note keys with flat, sharp,
 * slash-bass and inversion keys, a pooled list of chord keys, an alternative row of scale chords
 * with sus2, sus4 and 7 switches, and a bottom row of action keys. Every nested button keeps a
 * Parent reference to the toolbox and reads or writes its shared state (Root, SlashRoot,
 * CurrentChord, CurrentInversion, CurrentScaleRoot). Each of those setters raises its change event
 * only when the value differs, and the buttons subscribe to these events to refresh their
 * selection and labels. A change of CurrentChord releases the chord keys back to their pool and
 * rebuilds either the root-chord list or the chosen chord with its related chords. Show slides the
 * panel in or out and loads state from an event item or an event chord. The Done key either writes
 * the assembled chord into the edited event and advances the playhead, or passes the chord to
 * ChordChanged when there is no editor.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Zendelix.Adapters;
using Zendelix.Controls;
using Zendelix.EngineElements;
using Zendelix.Enums;
using Zendelix.Graphics;
using Zendelix.Helper;
using Zendelix.Helpers;
using Zendelix.Renderers;
using Zendelix.Sequencer;
using Zendelix.Services;
using Zendelix.Services.Scales;
using Zendelix.UI;
using Zendelix.ViewModels;

namespace Zendelix.Views
{
	/// <summary>
	/// Holds all selection state for the panel. Nested buttons never store root, chord or inversion
	/// themselves; they read and set these through Parent and react to the events raised here.
	/// </summary>
	class EditorToolbox : Element
	{
		#region Nested classes

		/// <summary>
		/// Key in the scale-chords row that stands for one chord of the current song scale. A tap
		/// commits at once: it sets root and chord, suggests an inversion and then presses Done on
		/// the toolbox's behalf.
		/// </summary>
		public class ScaleChordButton : ShadowButton
		{
			/// <summary>
			/// Null for buttons made by the pool factory until Bind assigns it; RelativePosition,
			/// GetRoot and a tap all read it, so they need a bound button.
			/// </summary>
			ToolboxChordDescriptor _descr;
		    private string _superText;

            public new ScaleChordButtonRenderer NativeView
			{ get { return (ScaleChordButtonRenderer)base.NativeView; } }

			/// <summary>
			/// Uses the frame-aware renderer constructor only once a non-empty size is known;
			/// before that the renderer is created without a frame. The other button classes below
			/// repeat this pattern.
			/// </summary>
			protected override Renderer NewNativeView()
			{
				if (Size != SizeF.Empty)
				{
					return new ScaleChordButtonRenderer(Context, this, Frame);
				}
				else
					return new ScaleChordButtonRenderer(Context, this);
			}

            public virtual string SuperText
            {
                get
                { return _superText; }
                set
                {
                    // The chained assignment stores the value and pushes it to the renderer in one
                    // step, so NativeView has to exist whenever SuperText is set.
                    NativeView.SuperText = _superText = value;
                }
            }

            public int RelativePosition
			{ get { return _descr.RelativePosition; } }

			/// <summary>
			/// Unbound constructor used by the toolbox's scale-chord pool; with a null descriptor
			/// it skips label and colour setup, and Bind supplies those later.
			/// </summary>
			public ScaleChordButton(RectangleF frame, EditorToolbox parent, object context) : this(frame, null, parent, context)
			{
			}

			public ScaleChordButton(RectangleF frame, ToolboxChordDescriptor descr, EditorToolbox parent, object context) : base(frame, "", -1, null, parent, context)
			{
				_descr = descr;

				ToggleMode = false;

				if (descr != null)
				{
				    // The main chord label is the root's string form followed by the descriptor's
				    // user name; the secondary label is the relative name held by the descriptor.
				    var mainChord = $"{_descr.Root}{(descr as ChordDescriptor).UserName}";
				    var secondaryChord = _descr.RelativeName;
						
				    // The RelatedChordsMode setting decides which label goes where: in
				    // PrimaryRelated the main chord is the small super text and the relative name
				    // is the main text; in any other mode the two swap places.
				    SuperText = this.Resolve<Settings>().RelatedChordsMode == RelatedChordsMode.PrimaryRelated ? mainChord : secondaryChord;
				    Text = this.Resolve<Settings>().RelatedChordsMode == RelatedChordsMode.PrimaryRelated ? secondaryChord : mainChord;

				    DefaultBackgroundColor = SelectedBackgroundColor = EngineColors.LightGray;
					DefaultTextColor = SelectedColor = EngineColors.White;

					NativeView.Update();
				}
			}

			/// <summary>
			/// Rebinds a pooled key to another scale chord and repeats the constructor's label and
			/// colour logic. RecreateModeButtons calls it once for each scale chord it shows.
			/// </summary>
			public void Bind(ToolboxChordDescriptor descr)
			{
				_descr = descr;

				var mainChord = $"{_descr.Root}{(descr as ChordDescriptor).UserName}";
			    var secondaryChord = _descr.RelativeName;
						
			    SuperText = this.Resolve<Settings>().RelatedChordsMode == RelatedChordsMode.PrimaryRelated ? mainChord : secondaryChord;
			    Text = this.Resolve<Settings>().RelatedChordsMode == RelatedChordsMode.PrimaryRelated ? secondaryChord : mainChord;
				
				DefaultBackgroundColor = SelectedBackgroundColor = EngineColors.LightGray;
				DefaultTextColor = SelectedColor = EngineColors.White;

				NativeView.Update();
			}

			private Semitone GetRoot()
			{
				return _descr.Root;
			}

			/// <summary>
			/// Order matters here. Root is assigned first so that the inversion suggestion below
			/// sees the new root. SlashRoot is cleared because scale chords carry no slash bass.
			/// CurrentChord is set before Done is pressed because Done's CurrentChordChanged
			/// handler clears IsDisabled once a chord exists; without that step the final call
			/// would be ignored.
			/// </summary>
			internal override void OnTouchedUpInside()
			{
				base.OnTouchedUpInside();

				Parent.Root = GetRoot();
				Parent.SlashRoot = null;
				Parent.CurrentChord = _descr;

				if (Parent.IOSEditor?.Song != null)
				{
					var prevEvent = Parent.IOSEditor.PlatformEditorEngine.GetPreviousEvent();
					// The slash root passed here is null, matching the SlashRoot that was just
					// cleared.
					Parent.CurrentInversion = _descr.SuggestInversion(prevEvent?.Event, Parent.Root, null);
				}

				Parent.ToolboxDoneButton.OnTouchedUpInside();
			}
		}


		/// <summary>
		/// Pooled key for one chord type in the chord list. Its label comes from GetChordName and
		/// follows both the root and the descriptor's user name. A tap toggles selection and so
		/// sets or clears CurrentChord; a long press opens a list of the descriptor's alternative
		/// names.
		/// </summary>
		public class ChordButton : ShadowButton
		{
			public ChordDescriptor Descriptor { get; set; }


			public ChordButton(RectangleF frame, EditorToolbox parent, object context) : this(frame, null, parent, context)
			{
			}

			/// <summary>
			/// A null descriptor is the pool-factory path and leaves the label empty until Bind.
			/// Passing true for the last base argument enables the long-press listener, which no
			/// other key in the toolbox turns on.
			/// </summary>
			private ChordButton(RectangleF frame, ChordDescriptor descriptor, EditorToolbox parent, object context, int tag = -1) : base(frame, descriptor != null ? descriptor.Names[0] : "", tag, null, parent, context, true)
			{
				TitleKerning = -1.0f;
				SuperScriptKerning = -0.4f;

				if (descriptor != null)
				{
					Descriptor = descriptor;
					Text = Parent.GetChordName(Descriptor);
					Descriptor.UserNameChanged += HandleTextChanged;
				}

				// Subscribed once for the button's whole life, so pooled buttons keep following
				// root changes while they are hidden; Dispose removes the subscription.
				Parent.RootChanged += HandleTextChanged;
			}

			/// <summary>
			/// Began opens the alternative-names popup. Later gesture states are handed to the
			/// toolbox's OnPaned, with the position converted into toolbox coordinates, so sliding
			/// the finger after a long press keeps driving the popup selection.
			/// </summary>
			public override void OnLongPressed(PointF position, GestureRecognizerState recognizerState)
			{
				if (recognizerState == GestureRecognizerState.Began)
				{
					Parent.ShowAlternateDescriptorPopup(this);
				}
				else
					Parent.OnPaned(PointToView(position, Parent), recognizerState);
			}

		    /// <summary>
		    /// Every Bind adds a UserNameChanged handler, and the pool's release action removes it
		    /// again. Each GetObject must therefore be paired with a ReleaseObject before the
		    /// button is bound again, or the handler would be attached twice. The tag is
		    /// mainChordTag for the highlighted main chord and -1 for every other chord.
		    /// </summary>
		    public void Bind(ChordDescriptor descriptor, int tag = -1)
		    {
		        Descriptor = descriptor;
		        Text = Parent.GetChordName(Descriptor);
		        Descriptor.UserNameChanged += HandleTextChanged;
		        Tag = tag;

                RefreshLayout();
            }

			/// <summary>
			/// Runs on root changes and on user-name changes. When this button shows the current
			/// chord, it also raises CurrentChordDescriptorChanged so that the Done key can rebuild
			/// its label with the new name.
			/// </summary>
			public void HandleTextChanged(object sender, EventArgs e)
			{
				Text = Parent.GetChordName(Descriptor);
				
				// The null-coalescing operator with a null fallback returns CurrentChord
				// unchanged; the comparison is by reference against this button's descriptor.
				if (Parent.CurrentChordDescriptorChanged != null && (Parent.CurrentChord?? null) == Descriptor)
					Parent.CurrentChordDescriptorChanged(null, EventArgs.Empty);
			}

			/// <summary>
			/// The base call flips Selected, because ToggleMode stays true for chord keys. The new
			/// state picks the chord: a key that ends up selected becomes the current chord, and
			/// one that is deselected clears it. Tapping the highlighted main chord therefore
			/// returns the list to the root chords.
			/// </summary>
			internal override void OnTouchedUpInside()
			{
				base.OnTouchedUpInside();

				var descriptor = Selected ? Descriptor : null;

				if (Parent.IOSEditor?.Song != null)
				{
					var prevEvent = Parent.IOSEditor.PlatformEditorEngine.GetPreviousEvent();
					// The inversion is suggested before CurrentChord changes and uses the current
					// root and slash root; a null descriptor gives a null inversion.
					Parent.CurrentInversion = descriptor?.SuggestInversion(prevEvent?.Event, Parent.Root, Parent.SlashRoot);
				}

				Parent.CurrentChord = descriptor;
			}

			public override void PopoverViewDidSelectItemAtIndex(PopoverKeys popoverView, int index)
			{
				// A negative index means the list closed without a choice. Otherwise the chosen
				// name becomes the user name, which raises UserNameChanged and relabels every key
				// bound to this descriptor.
				if (index < 0)
					return;

				Descriptor.UserName = Descriptor.Names[index];
			}

			/// <summary>
			/// Unsubscribes before calling the base Dispose, because the base clears Parent and the
			/// RootChanged unsubscription needs it.
			/// </summary>
			public override void Dispose()
			{
				Parent.RootChanged -= HandleTextChanged;
				Descriptor.UserNameChanged -= HandleTextChanged;
				base.Dispose();
			}
		}

		/// <summary>
		/// Key that picks a slash-bass note from a popup list; its label shows "/" followed by the
		/// chosen note, and deselecting it clears SlashRoot.
		/// </summary>
		public class SlashButton : ShadowButton, IPopoverKeysDelegate
		{
			/// <summary>
			/// Filled by the constructor with 21 notes in three blocks of seven: indices 0–6 are
			/// the plain ParseNoteIndex notes, 7–13 the same notes with sharps and 14–20 with
			/// flats. A popup index maps straight into this list; for example, index 8 is
			/// ParseNoteIndex(1) with a sharp.
			/// </summary>
			private List<Semitone> _items = new List<Semitone>();

            public SlashButton(RectangleF frame, string text, EditorToolbox parent, object context) : base(frame, text, -1, null, parent, context)
			{
				HasKeyPopup = false;

				for (int i = 0; i < 7; i++)
				{
					_items.Add(Semitone.ParseNoteIndex(i));
				}

				for (int i = 0; i < 7; i++)
				{
					_items.Add(Semitone.ParseNoteIndex(i).WithSharp(true));
				}

				for (int i = 0; i < 7; i++)
				{
					_items.Add(Semitone.ParseNoteIndex(i).WithFlat(true));
				}

				Parent.RootChanged += HandleRootChanged;
			}

			/// <summary>
			/// Keeps the key's state in step with SlashRoot. When the slash root is null, the
			/// Selected override resets the label to "/".
			/// </summary>
			private void HandleRootChanged(object sender, EventArgs e)
			{
				Selected = Parent.SlashRoot != null;

				if (Parent.SlashRoot != null)
					Text = '/' + Parent.SlashRoot.NameShort;
			}

			/// <summary>
			/// Opens the note list only when no slash root is chosen yet; when one is selected,
			/// touching down opens nothing and the following tap deselects it.
			/// </summary>
			public override void ShowKeyPopup()
			{
				Parent.CloseKeyPopup();

				var popupLocation = new PointF(Frame.Left, Frame.Top);

				RootButton curRootButton = null;
				// The slash key sits in ChordsContainer, whose parent view is the toolbox. The
				// loop finds the selected root key (tag 1), keeping the last match, so that its
				// text can be passed to the popup.
				foreach (var el in (ParentView.ParentView as EditorToolbox).ChordsContainer.Children)
				{
				    var cb = el as RootButton;

				    if (cb == null || (int) cb.Tag != 1 || !cb.Selected)
				        continue;

				    curRootButton = cb;
                }

				if (!Selected)
				{
					Parent.ListPopoverView = PopoverKeys.ShowItemsList(Context,
						_items.Select(i => i.NameShort).ToArray(),
						-1, Bounds, curRootButton?.Text, popupLocation, ParentView, this, false, 7,
						(sender, ea) => PopoverViewDidSelectItemAtIndex(null, ea.Index));
				}
			}

			/// <summary>
			/// Does not call the base, so a tap never toggles this key. It only clears an existing
			/// slash root and closes popups; a note is chosen through the popup callback instead.
			/// </summary>
			internal override void OnTouchedUpInside()
			{
				if (Selected)
				{
					Selected = false;
				}

				Parent.CloseKeyPopup();
				Parent.CloseListPopoverView();
			}

			/// <summary>
			/// Deselection always resets the label and sets SlashRoot to null, which raises
			/// RootChanged only if a slash root was actually set.
			/// </summary>
			public override bool Selected
			{
				get
				{
					return base.Selected;
				}
				set
				{
					base.Selected = value;

				    if (!value)
				    {
				        Text = "/";
				        Parent.SlashRoot = null;
				    }
                }
			}

			/// <summary>
			/// A negative index means the list was dismissed, and the key is deselected. Otherwise
			/// assigning SlashRoot raises RootChanged, whose handler already selects the key and
			/// sets its label; the two lines after it repeat that explicitly.
			/// </summary>
			public override void PopoverViewDidSelectItemAtIndex(PopoverKeys popoverView, int index)
			{
				if (index < 0)
				{
					Selected = false;
					return;
				}

				Parent.SlashRoot = _items[index];
				
				Text = '/' + Parent.SlashRoot.NameShort;
				Selected = true;
			}

			public override void Dispose()
			{
				Parent.RootChanged -= HandleRootChanged;
				base.Dispose();
			}
		}

		/// <summary>
		/// Key that chooses a chord inversion from a three-item popup. The popup index is stored as
		/// CurrentInversion plus one, so null or 0 means no inversion; for example, picking the
		/// second item (index 1) sets CurrentInversion to 2, and the handler then shows _items[1].
		/// </summary>
		public class InversionButton : ShadowButton, IPopoverKeysDelegate
		{
			const string DefaultText = "◑";

			/// <summary>
			/// Keys 0–2 match the popup indices and also CurrentInversion minus one; the values are
			/// localized labels loaded through the toolbox's native view.
			/// </summary>
			private readonly Dictionary<int, string> _items = new Dictionary<int, string>();

			public InversionButton(RectangleF frame, string text, EditorToolbox parent, object context) : base(frame, text, -1, null, parent, context)
			{
                HasKeyPopup = false;

		        _items.Add(0, parent.NativeView.GetString("inversion_1"));
		        _items.Add(1, parent.NativeView.GetString("inversion_2"));
		        _items.Add(2, parent.NativeView.GetString("inversion_3"));

                Text = DefaultText;

				Parent.CurrentInversionChanged += HandleCurrentInversionChanged;
			}

			/// <summary>
			/// Positive inversions select the key and show the matching label; null or 0 deselects
			/// it and restores DefaultText.
			/// </summary>
			private void HandleCurrentInversionChanged(object sender, EventArgs e)
			{
				var isInversion = Parent.CurrentInversion.HasValue && Parent.CurrentInversion.Value > 0;

				Selected = isInversion;
				Text = isInversion ? _items[Parent.CurrentInversion.Value - 1] : DefaultText;
			}

			public override void ShowKeyPopup()
			{
				Parent.CloseKeyPopup();

				var popupLocation = new PointF(Frame.Left, Frame.Top);

				if (!Selected)
				{
					Parent.ListPopoverView = PopoverKeys.ShowItemsList(Context,
						_items.Values.ToArray(),
						-1, Bounds, null, popupLocation, ParentView, this, false, 7, (sender, ea) =>
							PopoverViewDidSelectItemAtIndex(null, ea.Index));
				}
			}

			/// <summary>
			/// Bypasses the base toggle: tapping a selected key clears CurrentInversion, and the
			/// change handler then deselects it and resets its text.
			/// </summary>
			internal override void OnTouchedUpInside()
			{
				if (Selected)
				{
					Parent.CurrentInversion = null;
				}

				Parent.CloseKeyPopup();
				Parent.CloseListPopoverView();
			}

			/// <summary>
			/// A dismissed list (negative index) clears the inversion; otherwise index 0–2 becomes
			/// inversion 1–3.
			/// </summary>
			public override void PopoverViewDidSelectItemAtIndex(PopoverKeys popoverView, int index)
			{
				Parent.CurrentInversion = index < 0 ? (int?)null : (index + 1);
			}

			public override void Dispose()
			{
				Parent.CurrentInversionChanged -= HandleCurrentInversionChanged;
				base.Dispose();
			}
		}

		/// <summary>
		/// Flat or sharp key. In chord mode it edits Root; in scale-chords mode it edits
		/// CurrentScaleRoot. Its selection mirrors whether that root currently carries this
		/// button's accidental.
		/// </summary>
		public class AccidentalButton : ShadowButton
		{
			private AccidentalType accidental;


			public AccidentalButton(RectangleF frame, AccidentalType accidental, EditorToolbox parent, object context) : base(frame, accidental == AccidentalType.Sharp ? NoteService.SHARP : NoteService.FLAT, -1, null, parent, context)
			{
				this.accidental = accidental;
				Parent.RootChanged += HandleRootChanged;
				Parent.CurrentScaleRootChanged += HandleCurrentScaleRootChanged;			
			}

			private void HandleRootChanged(object sender, EventArgs e)
			{
				UpdateState();
			}

			private void HandleCurrentScaleRootChanged(object sender, EventArgs e)
			{
				UpdateState();
			}

			/// <summary>
			/// Assigning Selected runs the side effects of the override below, so resyncing the
			/// display can also write the root back through ReplaceAccidental. The root setters
			/// raise their events only when the result compares unequal.
			/// </summary>
			public override void UpdateState()
			{
				base.UpdateState();

				if (!Parent.ScaleChordsMode)
				{
					Selected = Parent.Root?.Accidental == accidental;
				}
				else
				{
					Selected = Parent.CurrentScaleRoot?.Accidental == accidental;
				}
			}

			public override bool Selected
			{
				get
				{
					return base.Selected;
				}
				set
				{
					base.Selected = value;

					// A selected key forces its accidental onto the active root; a tap selects or
					// deselects it because ToggleMode is inherited as true.
					if (Selected)
					{
						if (Parent.ScaleChordsMode)
						{
							var r = Parent.CurrentScaleRoot.ReplaceAccidental(accidental, true);
							Parent.CurrentScaleRoot = r;
						}
						else
						{
							var r = Parent.Root.ReplaceAccidental(accidental, true);
							Parent.Root = r;
						}
					}
					else
					{
						if (Parent.ScaleChordsMode)
						{
							// Deselection removes the accidental only when the root actually
							// carries this button's accidental. This way the flat key being
							// deselected because a sharp was chosen leaves the sharp in place.
							if (Parent.CurrentScaleRoot?.Accidental == accidental)
							{
								var r = Parent.CurrentScaleRoot?.ReplaceAccidental(null, true);
								Parent.CurrentScaleRoot = r;
							}
						}
						else
						{
							if (Parent.Root?.Accidental == accidental)
							{
								var r = Parent.Root?.ReplaceAccidental(null, true);
								Parent.Root = r;
							}
						}
					}
				}
			}

			public override void Dispose()
			{
				Parent.RootChanged -= HandleRootChanged;
				Parent.CurrentScaleRootChanged -= HandleCurrentScaleRootChanged;

				base.Dispose();
			}
		}

		/// <summary>
		/// Key for one natural note. Tag 1 marks root keys for SlashButton's search and for the
		/// drag filter in OnPaned. ToggleMode is false, so a tap always selects it.
		/// </summary>
		public class RootButton : ShadowButton
		{
			private Semitone semitone;


			public RootButton(RectangleF frame, Semitone semitone, EditorToolbox parent, object context) : base(frame, semitone.NameShort, 1, null, parent, context)
			{
				ToggleMode = false;

				Parent.RootChanged += HandleRootChanged;
				Parent.CurrentScaleRootChanged += HandleCurrentScaleRootChanged;

				this.semitone = semitone;
			}

			private void HandleRootChanged(object sender, EventArgs e)
			{
				UpdateState();
			}

			private void HandleCurrentScaleRootChanged(object sender, EventArgs e)
			{
				UpdateState();
			}

			public override void UpdateState()
			{
				base.UpdateState();

				// Each root button selects itself when it matches the active root and deselects
				// itself otherwise.
				if (!Parent.ScaleChordsMode)
				{
					// Chord mode compares only the note, so a sharpened or flattened root still
					// highlights its letter key.
					Selected = Parent.Root != null && Parent.Root.Note == semitone.Note;
				}
				else
				{
					// In scale-chords mode CurrentScaleRoot is dereferenced without a check;
					// CreateScaleChordsUI sets it to C before any root key exists, which keeps it
					// non-null.
					Selected = Parent.CurrentScaleRoot.Note == semitone.Note;
				}
			}

			/// <summary>
			/// Since the base always sets Selected to true here, the branch runs on every tap.
			/// ReplaceNote applies this note to the existing root, or the bare semitone is used
			/// when there is no root yet.
			/// </summary>
			internal override void OnTouchedUpInside()
			{
				base.OnTouchedUpInside();

				if (Selected)
				{
					var currRoot = (Parent.Root?.ReplaceNote(semitone) ?? semitone);
					Parent.Root = currRoot;


					// update chords list on root change
					if (Parent.IOSEditor?.Song != null && Parent.CurrentChord != null)
					{
						// A scale-chord selection is swapped for the plain chord descriptor. The
						// main chord key is found by mainChordTag, its descriptor is fetched again
						// by id, CurrentChord is cleared, and the plain descriptor is then
						// assigned, so CurrentChordChanged fires for both steps and rebuilds the
						// list.
						if (Parent.CurrentChord is ToolboxChordDescriptor)
						{
							var cb = Parent.ChordsContainer.Children.Where(c => (int)c.Tag == mainChordTag).FirstOrDefault() as ChordButton;
							var descriptor = ChordService.FindById(cb.Descriptor.Id);

							Parent.CurrentChord = null;

							if (descriptor != null)
							{
								if (Parent.IOSEditor?.Song != null)
								{
									var prevEvent = Parent.IOSEditor.PlatformEditorEngine.GetPreviousEvent();
									Parent.CurrentInversion = descriptor?.SuggestInversion(prevEvent?.Event, Parent.Root, Parent.SlashRoot);
								}

								Parent.CurrentChord = descriptor;
							}
						}
						else if (Parent.IOSEditor?.Song != null)
						{
							// For a plain chord the chord stays, and only the inversion is
							// suggested again for the new root with no slash bass.
							var prevEvent = Parent.IOSEditor.PlatformEditorEngine.GetPreviousEvent();
							Parent.CurrentInversion = Parent.CurrentChord.SuggestInversion(prevEvent?.Event, currRoot, null);
						}
					}                
				}
			}

			public override void Dispose()
			{
				Parent.RootChanged -= HandleRootChanged;
				Parent.CurrentScaleRootChanged -= HandleCurrentScaleRootChanged;
				base.Dispose();
			}
		}

		/// <summary>
		/// Delete key (tag 12) that removes the event being edited from its section and then moves
		/// editing to the following event; it is disabled whenever no event is being edited.
		/// </summary>
		public class RemoveButton : ShadowButton
		{
			public new RemoveButtonRenderer NativeView
			{ get { return (RemoveButtonRenderer)base.NativeView; } }

			protected override Renderer NewNativeView()
			{
				if (Size != SizeF.Empty)
				{
					return new RemoveButtonRenderer(Context, this, Frame);
				}
				else
					return new RemoveButtonRenderer(Context, this);
			}

			public RemoveButton(RectangleF frame, EditorToolbox parent, object context) : base(frame, Elements.RemoveBin(frame.Height), 12, null, parent, context)
			{
				HasKeyPopup = false;
				ToggleMode = false;
				IsDisabled = false;

				DefaultBackgroundColor = rbBackgroundColor;

				Parent.EditorEventChanged += HandleEditorEventChanged;

				NativeView.Update();
			}

			private static EngineColor rbBackgroundColor = new EngineColor(208, 89, 67);

			private void HandleEditorEventChanged(object sender, EventArgs e)
			{
				// Follows CEditorEvent through EditorEventChanged; OnTouchedUpInside still checks
				// CEditorEvent itself.
				IsDisabled = Parent.CEditorEvent == null;
			}

			internal override void OnTouchedUpInside()
			{
				if (Parent.CEditorEvent != null)
				{
					// The owning section is the first one whose Items contains the event. If no
					// section contains it, nothing is removed.
					var section = Parent.IOSEditor.Song.Main.Sections.Where(s => s.Items.Contains(Parent.CEditorEvent.Event)).FirstOrDefault();

					if (section != null)
					{
						// The next event is fetched before removal, while the removed event is
						// still the current one for the engine.
						var nextEvent = Parent.IOSEditor.PlatformEditorEngine.GetNextEvent();
						section.RemoveEvent(Parent.CEditorEvent.Event);
						// Clearing CEditorEvent raises EditorEventChanged, which disables this key
						// and empties the lyrics field.
						Parent.CEditorEvent = null;

						// select next element
						if (nextEvent != null)
						{
							Parent.IOSEditor.PlatformEditorEngine.EditEventItemView(nextEvent);
						}
					}
				}
			}

			public override void Dispose()
			{
				Parent.EditorEventChanged -= HandleEditorEventChanged;
				base.Dispose();
			}
		}

		/// <summary>
		/// Used only when the toolbox has no editor, taking the place of the delete key; a tap
		/// hides the panel through Show(false).
		/// </summary>
		public class CancelButton : ShadowButton
		{
			public new CancelButtonRenderer NativeView
			{ get { return (CancelButtonRenderer)base.NativeView; } }

			protected override Renderer NewNativeView()
			{
				if (Size != SizeF.Empty)
				{
					return new CancelButtonRenderer(Context, this, Frame);
				}
				else
					return new CancelButtonRenderer(Context, this);
			}

			public CancelButton(RectangleF frame, EditorToolbox parent, object context) : base(frame, "", 12, null, parent, context)
			{
				HasKeyPopup = false;
				ToggleMode = false;
				IsDisabled = false;

				Text = Parent._localization.GetString("cancel");
				DefaultBackgroundColor = cbBackgroundColor;
				DefaultTextColor = EngineColors.White;

				NativeView.Update();
			}

			private static EngineColor cbBackgroundColor = new EngineColor(208, 89, 67);

			internal override void OnTouchedUpInside()
			{
				Parent.Show(false);
			}
		}

		/// <summary>
		/// Switches between the chord list and the scale-chords row and saves the choice in
		/// ToolboxMode; the constructor disables it without an editor or when RelatedChordsMode is
		/// Off.
		/// </summary>
		public class ScaleChordsToggleButton : ShadowButton
		{
			public new ScaleChordsToggleButtonRenderer NativeView
			{ get { return (ScaleChordsToggleButtonRenderer)base.NativeView; } }

			protected override Renderer NewNativeView()
			{
				if (Size != SizeF.Empty)
				{
					return new ScaleChordsToggleButtonRenderer(Context, this, Frame);
				}
				else
					return new ScaleChordsToggleButtonRenderer(Context, this);
			}

			public ScaleChordsToggleButton(RectangleF frame, EditorToolbox parent, object context) : base(frame, "", 11, "chords_toggle", parent, context)
			{
				HasKeyPopup = false;
				ToggleMode = false;
				IsDisabled = false;

				DefaultTextColor = EngineColors.White;
				DefaultBackgroundColor = dbBackgroundColor;

				UpdateText();

				NativeView.Update();
			}

			private static EngineColor dbBackgroundColor = new EngineColor(61, 60, 68);

			internal override void OnTouchedUpInside()
			{
				if (!IsDisabled)
				{
					// The saved mode is derived from the state before the flip: leaving scale mode
					// stores Chord and entering it stores Relative. The constructor reads this
					// value on the next start to pick the initial mode.
					Parent.ToolboxMode = Parent.ScaleChordsMode ? ToolboxMode.Chord : ToolboxMode.Relative;


					Parent.ScaleChordsMode = !Parent.ScaleChordsMode;

					UpdateText();
				}
			}

			public void UpdateText()
			{
				// Outside scale mode the key shows its literal label; inside scale mode it shows
				// the localized "chords" string.
				if (!Parent.ScaleChordsMode)
					Text = "I IV VI…";
				else
					Text = Parent.NativeView.GetString("chords");
			}
		}

		/// <summary>
		/// Opens a single-choice dialog listing every chord from ChordService, with the current
		/// chord preselected, and makes the picked entry the current chord.
		/// </summary>
		public class DetailsButton : ShadowButton
		{
			public new DetailsButtonRenderer NativeView
			{ get { return (DetailsButtonRenderer)base.NativeView; } }

			protected override Renderer NewNativeView()
			{
				if (Size != SizeF.Empty)
				{
					return new DetailsButtonRenderer(Context, this, Frame);
				}
				else
					return new DetailsButtonRenderer(Context, this);
			}

			private EngineColor dbBackgroundColor = new EngineColor(61, 60, 68);


			public DetailsButton(RectangleF frame, EditorToolbox parent, object context) : base(frame, Elements.Search(frame.Height), 11, null, parent, context)
			{
				HasKeyPopup = false;
				ToggleMode = false;
				IsDisabled = false;

				DefaultBackgroundColor = dbBackgroundColor;

				NativeView.Update();
			}

			internal override void OnTouchedUpInside()
			{
				var selt = -1;

				if (Parent.CurrentChord != null)
				{
					// The preselected position is the index of the chord whose Id matches the
					// current chord; it stays -1 when there is no current chord or no match.
					selt = Container.Instance.Resolve<ChordService>().Chords.ToList().IndexOf(Container.Instance.Resolve<ChordService>().Chords.Where(c => c.Id == Parent.CurrentChord.Id).FirstOrDefault());
				}


				var adapter = new ChordsLookupAdapter(Parent.Context as Android.App.Activity, Parent.Root, Parent.SlashRoot, selt);
				DialogHelper.ShowSingleChoiseDialog(Parent.Context as Android.Content.Context, adapter, ChordChanged, ChordSelectionDismissed, null, selt);
			}

			private void ChordChanged(object sender,
				Android.Content.DialogClickEventArgs e)
			{
				// The clicked position is used as an index into ChordService.Chords. Assigning
				// CurrentChord rebuilds the chord list around the pick.
				Parent.CurrentChord = Container.Instance.Resolve<ChordService>().Chords.ElementAt(e.Which);

				(sender as Android.App.AlertDialog)?.Dismiss();
			}

			/// <summary>
			/// Detaches itself from DismissEvent, then disposes the list adapter and the dialog, so
			/// each dialog is cleaned up once when it closes.
			/// </summary>
			void ChordSelectionDismissed(object sender, EventArgs e)
			{
				var dialog = sender as Android.App.AlertDialog;

				dialog.DismissEvent -= ChordSelectionDismissed;

				dialog.ListView.Adapter.Dispose();
				dialog.ListView.Adapter = null;
				dialog.Dispose();
			}
		}

		/// <summary>
		/// Commit key (tag 10) that starts disabled and is enabled only while CurrentChord is
		/// non-null. Its label shows the chord that would be written, and pressing it stores the
		/// chord and moves on.
		/// </summary>
		public class DoneButton : ShadowButton
		{
			public new DoneButtonRenderer NativeView
			{ get { return (DoneButtonRenderer)base.NativeView; } }

			protected override Renderer NewNativeView()
			{
				if (Size != SizeF.Empty)
				{
					return new DoneButtonRenderer(Context, this, Frame);
				}
				else
					return new DoneButtonRenderer(Context, this);
			}

			private EngineColor dbBackgroundColor = new EngineColor(92, 194, 118);


			public DoneButton(RectangleF frame, EditorToolbox parent, object context) : base(frame, "", 10, null, parent, context)
			{
				HasKeyPopup = false;
				ToggleMode = false;
				IsDisabled = true;

				DefaultBackgroundColor = dbBackgroundColor;

				DefaultTextColor = EngineColors.White;

				TitleKerning = -1.0f;
				SuperScriptKerning = -0.4f;

				Text = Parent._localization.GetString("done");

				Parent.RootChanged += HandleRootChanged;
				Parent.CurrentChordChanged += HandleCurrentChordChanged;
				Parent.CurrentChordDescriptorChanged += HandleCurrentChordDescriptorChanged;
			}

			private void HandleRootChanged(object sender, EventArgs e)
			{
				UpdateDoneButton();
			}

			private void HandleCurrentChordChanged(object sender, EventArgs e)
			{
				IsDisabled = Parent.CurrentChord == null;
				UpdateDoneButton();
			}

			private void HandleCurrentChordDescriptorChanged(object sender, EventArgs e)
			{
				UpdateDoneButton();
			}

			internal override void OnTouchedUpInside()
			{
				if (!IsDisabled)
				{
					// Assembled from CurrentChord, Root, SlashRoot and CurrentInversion; it is
					// null when no chord is chosen.
					var chord = Parent.SelectedEventChord;

					if (Parent.IOSEditor != null)
					{
						if (Parent.CEditorEvent != null)
						{
							var text = Parent.LyricsInput.Text;

							// Blank input leaves the event's existing lyrics untouched; new text
							// also triggers a lyrics density recalculation on the track view.
							if (!string.IsNullOrWhiteSpace(text))
							{
								Parent.CEditorEvent.Event.Text = text;
								Parent.IOSEditor.PlatformEditorEngine.TrackView.CalculateLyricsDensity();
							}

							var scale = Container.Instance.Resolve<ScaleService>().DetectScale(Parent.IOSEditor.Song);

							if (scale != null)
							{
								Container.Instance.Resolve<ScaleService>().FindCompatibleRelativeChord(scale, chord);
							}

							Parent.CEditorEvent.Event.Chord = chord;
							Parent.CEditorEvent.Redraw(true);
						}
						else
						{
							// With no event being edited, the point at the playhead frame's right
							// edge and vertical middle is passed to the engine's TouchEnded.
							var point = new PointF(Parent.IOSEditor.PlayingPosition.Frame.MaxX(), Parent.IOSEditor.PlayingPosition.Frame.MidY());
							Parent.IOSEditor.PlatformEditorEngine.TouchEnded(point, false, true);
						}

						// The positions below are in the same tick unit as barW. The event end is
						// its bar index plus its start and duration as fractions of a bar. For
						// example, with BarWidthIn128th 128, Start 64, Duration 32, TotalIndex 3
						// and barW 480, the result is 480 × (3 + 0.5 + 0.25) = 1800.
						var p = Parent.IOSEditor.PlayingPosition;
						var barW = p.GetBarWidthInTicks();
						var lineSeq = Parent.CEditorEvent.BarView.TotalIndex;
						var start = Parent.CEditorEvent.Event.Start / (float)Parent.IOSEditor.Song.Main.BarWidthIn128th;
						var dur = Parent.CEditorEvent.Event.Duration / (float)Parent.IOSEditor.Song.Main.BarWidthIn128th;
						var eventEnd = barW * (lineSeq + start + dur);
						var currTime = barW * p.CurrBarTotal + p.CurrTimeInBar;
						var engine = Parent.IOSEditor.PlatformEditorEngine;
						var numerator = Parent.IOSEditor.Song.Main.Numerator;
						// Moves currTime forward one grid step at a time until it reaches the
						// event end, snapping down to a step multiple after each add. The step
						// depends on zoom: above ExtraSegmentedZoom it is half a beat, above
						// SegmentedZoom it is one beat, otherwise a whole bar. For example, with
						// barW 480, numerator 4 and step 120, 1750 becomes 1870 and is snapped to
						// 1800, which ends the loop at eventEnd 1800.
						while (currTime < eventEnd)
						{
							var stepSize = 0.0f;

							if (engine.Zoom > engine.ExtraSegmentedZoom)
							{
								stepSize = barW / (numerator * 2);
							}
							else if (engine.Zoom > engine.SegmentedZoom)
							{
								stepSize = barW / numerator;
							}
							else
							{
								stepSize = barW;
							}

							currTime += stepSize;
							currTime -= currTime % stepSize;
						}

						// The next event's start is converted to the same tick unit: its bar index
						// plus its start as a fraction of a bar, times barW.
						float? nextEventStart = null;
						var nextEventItem = Parent.IOSEditor.PlatformEditorEngine.GetNextEvent();
						if (nextEventItem != null)
						{
							var delay = nextEventItem.Event.Start / (float)Parent.IOSEditor.Song.Main.BarWidthIn128th;
							nextEventStart = barW * (nextEventItem.BarView.TotalIndex + delay);
						}

						// If the next event begins at or before the snapped time, editing jumps to
						// it. Otherwise, while the time is still inside the song (Bars × barW),
						// the current event is deselected and the playhead moves to the snapped
						// time. Past the end, nothing moves.
						if (nextEventStart != null && nextEventStart <= currTime)
						{
							Parent.CEditorEvent.IsSelected = false;
							Parent.IOSEditor.PlatformEditorEngine.EditEventItemView(nextEventItem);
						}
						else if (currTime < Parent.IOSEditor.Song.Main.Bars * barW)
						{
							Parent.CEditorEvent.IsSelected = false;
							Parent.CEditorEvent = null;
							Parent.IOSEditor.PlayingPosition.PlayerTick(currTime);
						}
					}
					else
					{
						// Without an editor the chord is only passed to the ChordChanged callback,
						// if one is set.
						Parent.ChordChanged?.Invoke(chord);
					}
				}
			}

			/// <summary>
			/// While disabled the label is the localized "done" text. Otherwise it is the root's
			/// short name, then "/" with the slash root, then the chord's user name; for example,
			/// roots D and A with user name m7 give "D/Am7". A null root is reported to analytics
			/// and leaves the label as it was.
			/// </summary>
			private void UpdateDoneButton()
			{
				if (Parent != null)
				{
					var doneStr = Parent._localization.GetString("done");
					if (IsDisabled)
					{
						Text = doneStr;
					}
					else
					{
						if (Parent.Root != null)
						{
							var name = Parent.Root.NameShort;
							if (Parent.SlashRoot != null)
							{
								name += '/' + Parent.SlashRoot.NameShort;
							}

							if (Parent.CurrentChord != null)
							{
								name += Parent.CurrentChord.UserName;
							}

							Text = name;
						}
						else
						{ 
							Analytics.TrackException("EditorToolbox", new Exception("DoneButton Parent.Root is null"));
						}
					}

					// The native refresh runs inside the "done_button" animation block, so the
					// label change is animated.
					StartAnimations("done_button");

					NativeView.Update();

					EndAnimations();
				}
				else
				{ 
					Analytics.TrackException("EditorToolbox", new Exception("DoneButton Parent is null"));
				}
			}

			public override void Dispose()
			{
				Parent.RootChanged -= HandleRootChanged;
				Parent.CurrentChordChanged -= HandleCurrentChordChanged;
				Parent.CurrentChordDescriptorChanged -= HandleCurrentChordDescriptorChanged;

				base.Dispose();
			}
		}

		/// <summary>
		/// Base class for every toolbox key. It sets the default and disabled colours, a touch-down
		/// key preview popup, and a tap that toggles or selects the key and then closes any open
		/// popups. Subclasses override OnTouchedUpInside, ShowKeyPopup and UpdateState to attach
		/// their own behaviour.
		/// </summary>
		public class ShadowButton : ToolboxButtonElement, IPopoverKeysDelegate
		{
			public EditorToolbox Parent { get; set; }
			/// <summary>
			/// Resyncs the key's selection with toolbox state; the ScaleChordsMode setter calls it
			/// on every ShadowButton in ChordsContainer.
			/// </summary>
			public virtual void UpdateState()
			{
            }

			private static readonly EngineColor DefaultDisabledTextColor = new EngineColor(142, 142, 142);
			private static readonly EngineColor DefaultSelectedBackgroundColor = new EngineColor(204, 204, 204);

			/// <summary>
			/// Set true by the constructor; ShowKeyPopup on the toolbox opens the single-key
			/// preview only for keys that keep it true.
			/// </summary>
			public bool HasKeyPopup { get; set; }

			public event EventHandler<EventArgs> Tapped;



			public ShadowButton(RectangleF frame, Drawable icon, int tag, string accessibilityIdentifier, EditorToolbox parent, object context) : this(frame, null, icon, tag, accessibilityIdentifier, parent, context)
			{
			}

			public ShadowButton(RectangleF frame, string text, int tag, string accessibilityIdentifier, EditorToolbox parent, object context, bool longPressListener = false) : this(frame, text, null, tag, accessibilityIdentifier, parent, context, longPressListener)
			{
			}

			/// <summary>
			/// Every key starts with ToggleMode true, HasKeyPopup true and white background;
			/// subclasses switch these off after the base constructor has run. A null text keeps
			/// the icon-only label.
			/// </summary>
			private ShadowButton(RectangleF frame, string text, Drawable icon, int tag, string accessibilityIdentifier, EditorToolbox parent, object context, bool longPressListener = false)
			{
				Context = context;

				InitWithFrame(frame);

				TapListener = true;
				LongPressListener = longPressListener;
				AccessibilityIdentifier = accessibilityIdentifier;

				DefaultTextColor = EngineColors.Black;
				SelectedColor = EngineColors.Black;

				DefaultBackgroundColor = EngineColors.White;
				BackgroundColor = DefaultBackgroundColor;

				DisabledBackgroundColor = EngineColors.LightGray;
				DisabledTextColor = DefaultDisabledTextColor;

				SelectedBackgroundColor = DefaultSelectedBackgroundColor;

				Icon = icon;

				HasKeyPopup = true;

				Parent = parent;

				Tag = tag;

				ToggleMode = true;

				if (text != null)
				{
					Text = text;
				}
			}

			public override void OnTapped(PointF position, GestureRecognizerState state)
			{
				base.OnTapped(position, state);

				// Every completed tap is routed to OnTouchedUpInside after the base gesture
				// handling.
				OnTouchedUpInside();
			}

			/// <summary>
			/// With ToggleMode on, a tap flips Selected; with it off, a tap always selects. Open
			/// popups are then closed and Tapped is raised. Overrides that skip the base call also
			/// skip all three steps.
			/// </summary>
			internal virtual void OnTouchedUpInside()
			{
				if (ToggleMode)
				{
					Selected = !Selected;
				}
				else
				{
					Selected = true;
				}

				if (Parent != null)
				{
					Parent.CloseKeyPopup();
					Parent.CloseListPopoverView();
				}

				Tapped?.Invoke(this, EventArgs.Empty);
			}

			public override void OnTouchesBegan(PointF position)
			{
				base.OnTouchesBegan(position);

				// The preview popup appears on touch-down, before the tap is complete, so the user
				// sees which key is under the finger.
				ShowKeyPopup();
			}

			public virtual void ShowKeyPopup()
			{
				if (Parent != null)
				{
					Parent.ShowKeyPopup(this);
				}
			}

			public override void Draw(RectangleF rect = default(RectangleF))
			{
			}

			public virtual void PopoverViewDidSelectItemAtIndex(PopoverKeys popoverView, int index)
			{
			}

			public void PopoverViewDidDismiss(PopoverKeys popoverView)
			{
			}
   
            public override void Dispose ()
            {
				// Clears Parent, so subclasses have to unsubscribe from toolbox events before they
				// call this.
				Tapped = null;
				Parent = null;
				        
                base.Dispose ();
             }
		}

		#endregion

		/// <summary>
		/// Null when the toolbox is used on its own. In that case there is no lyrics field, Cancel
		/// replaces Remove, scale-chords mode stays off and Done hands the chord to ChordChanged.
		/// </summary>
		public CEditorContainer IOSEditor { get; set; }

		/// <summary>
		/// View to which the EditorToolbox will be added to as a child
		/// </summary>
		public ViewGroup Parent { get; set; }

        #region Elements

        internal ShadowButton SlashChord { get; set; }
		internal InversionButton Inversion { get; set; }

		/// <summary>
		/// The single-key preview and the list popup are tracked separately; each show path closes
		/// both before opening another, so at most one of each exists.
		/// </summary>
		PopoverKeys KeyPopoverView { get; set; }
		PopoverKeys ListPopoverView { get; set; }

		FlowLayout ChordsContainer { get; set; }
		FlowLayout ButtonContainer { get; set; }
		FlowLayout ScaleChordsContainer { get; set; }
		/// <summary>
		/// Inner row inside ScaleChordsContainer that holds the pooled scale-chord keys next to the
		/// three switches.
		/// </summary>
		FlowLayout _scaleChords;

		public ToolboxInput LyricsInput { get; set; }
		public ToolboxInput RelativesInput { get; set; }

		public ToolboxSimpleButton ToolboxSettingsButton { get; set; }
		public ToolboxSimpleButton ToolboxAddRelativesButton { get; set; }
		public ToolboxSimpleButton ToolboxRandomRelativeButton { get; set; }

		Zendelix.Controls.ScalesModeSwitch _sus2Switch;
		Zendelix.Controls.ScalesModeSwitch _sus4Switch;
		Zendelix.Controls.ScalesModeSwitch _7Switch;

		#endregion

		/// <summary>
		/// The key whose preview is showing. OnPaned leaves it in place while the finger stays
		/// inside it and commits its tap when the drag ends.
		/// </summary>
		ShadowButton _popupedButton;
		ChordService _chordService;
		ILocalization _localization;
		ShadowButton _done;
		ShadowButton _details;
		ShadowButton _remove;

		ShadowButton _cancel;

		ScaleChordsToggleButton _scaleChordsButton;

		#region Logic

		#region Settings

		/// <summary>
		/// Saved in settings as an integer string under "ToolboxSettings.Mode"; an unset value
		/// reads as "0".
		/// </summary>
		internal ToolboxMode ToolboxMode
		{
			get
			{
				return (ToolboxMode)int.Parse(this.Resolve<ISettingsManager>().GetString("ToolboxSettings.Mode","0"));
			}
			set
			{
				this.Resolve<ISettingsManager>().SetString("ToolboxSettings.Mode", ((int)value).ToString());
			}
		}

		#endregion

		/// <summary>
		/// Sizes are given in dp, converted to pixels on every read, with separate phone and
		/// non-phone values.
		/// </summary>
		float KeyHeight { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 37 : 60); } }
		float KeyWidth { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 29 : 60); } }
		float WideKeyWidth { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 90 : 90); } }
		float IconButtonWidth { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 55 : 80); } }

		float KeyOffset { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 5 : 5); } }
		float ButtonKeyOffset { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 5 : 15); } }

		float ScalesPickerWidth { get { return ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 120 : 160); } }
		/// <summary>
		/// On phones the scales picker is two key rows plus two offsets tall; elsewhere it is a
		/// fixed 130 dp.
		/// </summary>
		float ScalesPickerHeight { get { return PlatformHelper.IsPhone ? (KeyHeight * 2) + (KeyOffset * 2): ScreenHelper.DpToPx(130); } }


		EngineColor etBackgroundColor = new EngineColor(244, 243, 238);

		/// <summary>
		/// Tag that marks the highlighted main chord in ShowChordAndSubChords; RootButton searches
		/// for it when the root changes under a scale chord. Related chord keys use -1, root keys
		/// 1, Done 10, the details and toggle keys 11, and the delete and cancel keys 12.
		/// </summary>
		const int mainChordTag = -115;



		/// <summary>
		/// Construction order matters. The pools must exist before anything shows chords. Every
		/// container, input and toolbar button must exist before ScaleChordsMode is assigned at the
		/// end, because its setter shows or hides all of them. Root is set only after the root and
		/// accidental keys have subscribed, so they receive the first RootChanged.
		/// </summary>
		public EditorToolbox(CEditorContainer editor, ViewGroup parent, Context context, RectangleF frame)
		{
			this.Context = context;
			IOSEditor = editor;
			Parent = parent;

			// Scale-chord keys are four thirds of a key wide. This pool has no release action;
			// RecreateModeButtons removes released keys from the screen itself.
			_scaleChordButtonPool = new ObjectPool<ScaleChordButton>(
				() => new ScaleChordButton(new RectangleF(0, 0, KeyWidth + KeyWidth/3, KeyHeight), this, Context),
				null);

			// Releasing a chord key detaches the handler added by Bind, hides it and deselects it.
			// The key stays a child of ChordsContainer, and the show methods make it visible
			// again.
			_chordButtonPool = new ObjectPool<ChordButton>(
				() => new ChordButton(new RectangleF(0, 0, KeyWidth, KeyHeight), this, Context),
				(c) =>
				{
					c.Descriptor.UserNameChanged -= c.HandleTextChanged;
					c.Hidden = true;
					c.Selected = false;
				});

			InitWithFrame(frame);
			PanListener = true;


			// ------------------------------------------------


			_chordService = Container.Instance.Resolve<ChordService>();
			// Resolved once and reused; Dispose clears both references.
			_localization = Container.Instance.Resolve<ILocalization>();

			BackgroundColor = etBackgroundColor;
			

			// ------------------------------------------------

			if (IOSEditor != null)
			{
				LyricsInput = new ToolboxInput(new RectangleF(0, 0, Frame.Width, LyricsHeight),
					GetString("chords_lyrics"), Context);

				// On phones an open keyboard shifts the whole panel up 30 and a closed one moves
				// it back down 30. ToolboxShown is raised with the current Shown value either way.
				LyricsInput.KeyboardStateChanged = (isActive) =>
				{
					if (Shown && PlatformHelper.IsPhone)
					{
						StartAnimations(null);
						BeginAnimationFromCurrentState = true;
						AnimationDuration = 0.2;

						Location = new PointF(Location.X, Location.Y + (isActive ? -30 : 30));

						EndAnimations();
					}

                    ToolboxShown?.Invoke(Shown);
                };

				this.AddSubview(LyricsInput);
			}

			RelativesInput = new ToolboxInput(
				new RectangleF(0, 0, Frame.Width, LyricsHeight),
				"I II IV V II ...", Context
			);
			// Same as the lyrics field, but the shift also includes LyricsHeight, because the
			// relatives field sits one lyrics row lower when lyrics are shown.
			RelativesInput.KeyboardStateChanged = (isActive) =>
			{
				if (Shown && PlatformHelper.IsPhone)
				{
					StartAnimations(null);
					BeginAnimationFromCurrentState = true;
					AnimationDuration = 0.2;

					Location = new PointF(
						Location.X,
						Location.Y + (isActive ? -(30 + LyricsHeight) : 30 + LyricsHeight)
					);

					EndAnimations();
				}

				ToolboxShown?.Invoke(Shown);
			};
			RelativesInput.Hidden = true;
			this.AddSubview(RelativesInput);

			#region TOOLBAR BUTTONS
			var randomRelativeIcon = Elements.Dices(ScreenHelper.DpToPx(24), Android.Graphics.Color.Black);
			var randomRelativeIconDisabled = Elements.Dices(ScreenHelper.DpToPx(24), Android.Graphics.Color.Gray);
			ToolboxRandomRelativeButton = new ToolboxSimpleButton(new RectangleF(0, 0, LyricsHeight, LyricsHeight),
				randomRelativeIcon, randomRelativeIconDisabled, Context);
			ToolboxRandomRelativeButton.ToolboxButtonTouched = () =>
			{
				IOSEditor?.GenerateRandomRelatives();
			};
			ToolboxRandomRelativeButton.Hidden = true;
			this.AddSubview(ToolboxRandomRelativeButton);
				
			var addRelativesIcon = Elements.Add(ScreenHelper.DpToPx(24), Android.Graphics.Color.Black);
			var addRelativesIconDisabled = Elements.Add(ScreenHelper.DpToPx(24), Android.Graphics.Color.Gray);
			ToolboxAddRelativesButton = new ToolboxSimpleButton(new RectangleF(0, 0, LyricsHeight, LyricsHeight),
				addRelativesIcon, addRelativesIconDisabled, Context);
			// Parses the typed relatives against the event being edited, then empties the field
			// for the next entry.
			ToolboxAddRelativesButton.ToolboxButtonTouched = () =>
			{
				if(IOSEditor != null)
				{
					IOSEditor.ParseRelatives(RelativesInput.Text, CEditorEvent);
					RelativesInput.Text = string.Empty;
				}
			};
			ToolboxAddRelativesButton.Hidden = true;
			this.AddSubview(ToolboxAddRelativesButton);

				
			var settingsIcon = Elements.Settings(ScreenHelper.DpToPx(24), Android.Graphics.Color.Black);
			var settingsIconDisabled = Elements.Settings(ScreenHelper.DpToPx(24), Android.Graphics.Color.Gray);
			ToolboxSettingsButton = new ToolboxSimpleButton(new RectangleF(0, 0, LyricsHeight, LyricsHeight),
				settingsIcon, settingsIconDisabled, Context);

			ToolboxSettingsButton.ToolboxButtonTouched = () =>
			{
				if (IOSEditor != null)
				{
					IOSEditor.ToolboxSettingsTouched?.Invoke();
				}
			};
			ToolboxSettingsButton.Hidden = true;
			this.AddSubview(ToolboxSettingsButton);
			#endregion

			ChordsContainer = new FlowLayout(Context)
			{
				Padding = KeyOffset,
				PaddingTop = KeyOffset
			};

			this.AddSubview(ChordsContainer);

			#region Scale chord ui            

			// Runs before the root keys are created because it sets CurrentScaleRoot, which
			// RootButton.UpdateState dereferences in scale mode.
			CreateScaleChordsUI();
			#endregion

			AddNotesFlatSharp(KeyHeight, KeyWidth, KeyOffset);

			SlashChord = new SlashButton(new RectangleF(0, 0, KeyWidth, KeyHeight), "/", this, Context);
			ChordsContainer.AddSubview(SlashChord);

			Inversion = new InversionButton(new RectangleF(0, 0, KeyWidth, KeyHeight), "", this, Context);
			ChordsContainer.AddSubview(Inversion);

			// Raises the first RootChanged, so the C key is highlighted and the accidental and
			// chord keys get labels.
			Root = Semitone.C;

			// Fills the chord list with the root chords while no chord is selected.
			ShowRootChords();

			// ---------------

			ButtonContainer = new FlowLayout(Context)
			{
				Padding = ButtonKeyOffset,
				PaddingTop = KeyOffset
			};

			this.AddSubview(ButtonContainer);


			// ------------------------------------------------

			if (IOSEditor != null)
			{
				_remove = new RemoveButton(new RectangleF(0, 0, IconButtonWidth, KeyHeight), this, Context);
				ButtonContainer.AddSubview(_remove);
			}
			else
			{
				_cancel = new CancelButton(new RectangleF(0, 0, IconButtonWidth, KeyHeight), this, Context);
				ButtonContainer.AddSubview(_cancel);
			}

			_details = new DetailsButton(new RectangleF(0, 0, IconButtonWidth, KeyHeight), this, Context);
			ButtonContainer.AddSubview(_details);

			_scaleChordsButton = new ScaleChordsToggleButton(new RectangleF(0, 0, WideKeyWidth + ButtonKeyOffset, KeyHeight), this, Context);
			// Scale-chords mode needs an editor and a RelatedChordsMode other than Off.
			_scaleChordsButton.IsDisabled = IOSEditor == null || Settings.RelatedChordsMode == RelatedChordsMode.Off;
			ButtonContainer.AddSubview(_scaleChordsButton);

			_done = new DoneButton(new RectangleF(0, 0, WideKeyWidth + ButtonKeyOffset, KeyHeight), this, Context);
			ButtonContainer.AddSubview(_done);


            // Subscribed after the first list is built; from here on, every CurrentChord change
            // rebuilds the chord keys.
            CurrentChordChanged += CurrentChordChangedHandler;

			// The setter runs even when the value is false, so the chord list is released and
			// built again once more, and every key's state is resynced.
			ScaleChordsMode =  IOSEditor != null && Settings.RelatedChordsMode != RelatedChordsMode.Off && ToolboxMode == ToolboxMode.Relative;

			_scaleChordsButton.UpdateText();
		}

		/// <summary>
		/// Builds the hidden scale-chords panel: a container holding the chord row and the sus2,
		/// sus4 and 7 switches, any of which rebuilds the row when it changes.
		/// </summary>
		private void CreateScaleChordsUI()
		{
			CurrentScaleRoot = Semitone.C;

			ScaleChordsContainer = new FlowLayout(Context)
			{
				Padding = 0,
				PaddingTop = 7.5f
			};
			ScaleChordsContainer.Hidden = true;

			this.AddSubview(ScaleChordsContainer);


			var items = new List<ViewItemGroup<object>>();

			var group = new ViewItemGroup<object>();
			items.Add(group);

			foreach (var v in Enum.GetValues(typeof(ModeType)))
			{
				group.Items.Add(new ViewItem<object>()
				{
					Name = ((ModeType)v).ToString()
				});
			}

			_scaleChords = new FlowLayout(Context)
			{
				Padding = KeyOffset
			};

			// Runs before the switches exist; the null checks in RecreateModeButtons then treat
			// all three as off.
			RecreateModeButtons();

			ScaleChordsContainer.AddSubview(_scaleChords);

			var w = ScreenHelper.DpToPx(100);
			var h = ScreenHelper.DpToPx(50);


			_sus2Switch = new Zendelix.Controls.ScalesModeSwitch(new RectangleF(0,0,w,h), "sus2", Context);
			_sus2Switch.SelectionChanged += ScalesSwitchSelectionChanged;
		    ScaleChordsContainer.AddSubview(_sus2Switch);

			_sus4Switch = new Zendelix.Controls.ScalesModeSwitch(new RectangleF(0,0,w,h), "sus4", Context);
			_sus4Switch.SelectionChanged += ScalesSwitchSelectionChanged;
			ScaleChordsContainer.AddSubview(_sus4Switch);

			_7Switch = new Zendelix.Controls.ScalesModeSwitch(new RectangleF(0,0,w,h), "7", Context);
			_7Switch.SelectionChanged += ScalesSwitchSelectionChanged;
			ScaleChordsContainer.AddSubview(_7Switch);

			// Resizes the inner chord row whenever the container lays out its children.
			ScaleChordsContainer.LayoutSubviewsNeeded += ScalesModeLayoutSubviewsNeeded;
		}

		private void ScalesSwitchSelectionChanged(bool isSelected)
		{
			RecreateModeButtons();
		}

		private void ScalesModeLayoutSubviewsNeeded(object sender, EventArgs e)
		{
			// The row spans the container's full width and is one key plus the container's top
			// padding tall.
			_scaleChords.Frame = new RectangleF(0, 0, ScaleChordsContainer.Frame.Width, KeyHeight + ScaleChordsContainer.PaddingTop);
		}

		/// <summary>
		/// Releases every current scale-chord key, works out the song's key note and scale, and
		/// builds the chord types from the switches. It then binds a pooled key for each of the
		/// first seven chords of that scale.
		/// </summary>
		public void RecreateModeButtons()
		{
			_scaleChords.Children.ToList().ForEach(t => {
				_scaleChordButtonPool.ReleaseObject(t as ScaleChordButton);
				t.RemoveFromScreen();
			});

			var scaleService = this.Resolve<ScaleService>();
			// The defaults are the major scale on C. A song overrides the key note, and also the
			// scale when its KeyTypeId matches a known scale; an unknown id is logged and the
			// major scale is kept.
			var scale = scaleService.Major;
			var semitone = Semitone.C;
			var chordTypes = ChordsTypes.Main;

			if (IOSEditor?.Song != null)
			{
				semitone = IOSEditor.Song.KeyTone;

				if (IOSEditor.Song.KeyTypeId != null)
				{
					var s = scaleService.FindById(IOSEditor.Song.KeyTypeId.Value);
					if (s != null)
					{
						scale = s;
					}
					else
					{
						Logger.Error($"There is no scale with id: {IOSEditor.Song.KeyTypeId.Value}");
					}
				}
			}

			// The flags are added to Main with a bitwise OR; with sus4 and 7 switched on, for
			// example, the types become Main | Sus4 | D7.
			chordTypes = _sus2Switch != null && _sus2Switch.IsSelected ? chordTypes | ChordsTypes.Sus2 : chordTypes;
			chordTypes = _sus4Switch != null && _sus4Switch.IsSelected ? chordTypes | ChordsTypes.Sus4 : chordTypes;
			chordTypes = _7Switch != null && _7Switch.IsSelected ? chordTypes | ChordsTypes.D7 : chordTypes;

			var chords = scaleService.ListScaleChords(scaleService.FormatScale(scale, semitone), chordTypes);
			// At most seven chords are shown, even if the scale service lists more.
			var shownChords = chords.Take(7);

			foreach(var chord in shownChords)
			{
				var scaleChordButton = _scaleChordButtonPool.GetObject();

				scaleChordButton.Bind(chord);

				_scaleChords.AddSubview(scaleChordButton);
			}

			_scaleChords.LayoutChildren();
			
			// ForceLayout could lead to redraw
			if (ScaleChordsContainer.NativeView.MeasuredWidth > 0 && ScaleChordsContainer.NativeView.MeasuredHeight > 0)
			{
				// The layout is forced only after the container has been measured at least once;
				// before that, both measured sizes are 0 and the step is skipped.
				ScaleChordsContainer.NativeView.ForceLayout();
				ScaleChordsContainer.NativeView.Measure(ScaleChordsContainer.NativeView.MeasuredWidth, ScaleChordsContainer.NativeView.MeasuredHeight);
			}


			if (_scaleChords.NativeView.MeasuredWidth > 0 && _scaleChords.NativeView.MeasuredHeight > 0)
			{
				_scaleChords.NativeView.ForceLayout();
				_scaleChords.NativeView.Measure(_scaleChords.NativeView.MeasuredWidth, _scaleChords.NativeView.MeasuredHeight);
			}
		}

        /// <summary>
        /// Every chord change releases all chord keys first. With no chord the root chords are
        /// shown again; with a chord, chord mode shows it with its related chords, while scale mode
        /// leaves the list empty.
        /// </summary>
        private void CurrentChordChangedHandler(object sender, EventArgs e)
        {
            Stopwatch stopWatch = new Stopwatch();

            stopWatch.Start();

            RemoveChords();

            stopWatch.Restart();

            if (CurrentChord == null)
            {
                ShowRootChords();

                stopWatch.Restart();
                return;
            }

            if(!ScaleChordsMode)
            {
                ShowChordAndSubChords(CurrentChord);
				stopWatch.Stop();
            }
        }

		/// <summary>
		/// Stacks the panel from the top: an optional lyrics row when the song has lyrics, then the
		/// chord area, then the action row pinned to the bottom. On a phone, for example, the
		/// action row starts KeyHeight plus two offsets above the bottom edge (37 + 10 dp) and is
		/// 47 dp tall.
		/// </summary>
		public override void LayoutChildren()
		{
			base.LayoutChildren();

			if (IOSEditor != null)
			{
				if (IOSEditor.Song != null && IOSEditor.Song.HasLyrics)
				{
					LyricsInput.Frame = new RectangleF(0, 0, Frame.Width, LyricsHeight);
				}
				else
				{
					// An empty frame hides the lyrics field whenever the song has no lyrics.
					LyricsInput.Frame = RectangleF.Empty;
				}
			}

			ChordsContainer.Frame = new RectangleF(
				0,
				IOSEditor != null && IOSEditor.Song != null && IOSEditor.Song.HasLyrics ? LyricsHeight : 0,
				Frame.Width,
				Frame.Height - KeyHeight - KeyOffset
			);

			ButtonContainer.Frame = new RectangleF(
				0,
				Frame.Height - KeyHeight - (KeyOffset * 2),
				Frame.Width,
				KeyHeight + KeyOffset * 2
			);
            
			// On larger screens the scale-chords panel is inset 60 dp on each side; on phones it
			// spans the full width.
			var offsetX = ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 0 : 60);
			ScaleChordsContainer.Frame = new RectangleF(
				offsetX,
				KeyHeight + KeyOffset + (IOSEditor?.Song != null && IOSEditor.Song.HasLyrics ? LyricsHeight : 0),
				Frame.Width - offsetX * 2,
				ButtonContainer.Frame.Top
			);

			if (IOSEditor?.Song != null && IOSEditor.Song.HasLyrics)
			{
				// The relatives field leaves three LyricsHeight squares: the dice key on the left,
				// and the add and settings keys on the right. For example, with width 400 and
				// LyricsHeight 40 the field starts at 40 and is 280 wide, the add key sits at 320
				// and the settings key at 360.
				RelativesInput.Frame = new RectangleF(LyricsHeight, LyricsHeight, Frame.Width - (LyricsHeight * 3), LyricsHeight);
			}
			else
			{
				RelativesInput.Frame = new RectangleF(LyricsHeight, 0, Frame.Width - (LyricsHeight * 3), LyricsHeight);
			}


			ToolboxRandomRelativeButton.Frame = new RectangleF(0, RelativesInput.Frame.Y, LyricsHeight, LyricsHeight);
			ToolboxAddRelativesButton.Frame = new RectangleF(RelativesInput.Frame.MaxX(), RelativesInput.Frame.Y, LyricsHeight, LyricsHeight);
			ToolboxSettingsButton.Frame = new RectangleF(ToolboxAddRelativesButton.Frame.MaxX(), RelativesInput.Frame.Y, LyricsHeight, LyricsHeight);
		}

		/// <summary>
		/// The first key shows the chosen chord, selected and tagged with mainChordTag. It is
		/// followed by up to MaxSubChords related chords from ChordService, each tagged -1.
		/// </summary>
		private void ShowChordAndSubChords(ChordDescriptor descriptor)
		{
			var chordButton = _chordButtonPool.GetObject();

			chordButton.Bind(descriptor, mainChordTag);

			chordButton.Selected = true;

			// Pooled keys that are still children of the container are shown again and moved to
			// the front; new keys are added as children.
			if (chordButton.ParentView == null)
			{
				ChordsContainer.AddSubview(chordButton);
			}
			else
			{
				chordButton.Hidden = false;
				chordButton.MoveToFront();
			}

			var chords = _chordService.FindChordsByDescriptor(descriptor);

			for (int i = 0; i < chords.Count; i++)
			{
				// Limits the related chords to 15 on phones and 21 elsewhere.
				if (i >= MaxSubChords)
					break;

				var descr = chords[i];
				var chordButtonSub = _chordButtonPool.GetObject();

				chordButtonSub.Bind(descr, -1);

				if (chordButtonSub.ParentView == null)
				{
					ChordsContainer.AddSubview(chordButtonSub);
				}
				else
				{
					chordButtonSub.Hidden = false;
					chordButtonSub.MoveToFront();
				}
			}

		    // Layout is re-requested only after the container has been measured; before the first
		    // measure both sizes are 0.
		    if (ChordsContainer.NativeView.MeasuredWidth > 0 && ChordsContainer.NativeView.MeasuredHeight > 0)
		    {
                ChordsContainer.NativeView.Measure(ChordsContainer.NativeView.MeasuredWidth, ChordsContainer.NativeView.MeasuredHeight);
                ChordsContainer.NativeView.ForceLayout();
            }
		}

		private ObjectPool<ScaleChordButton> _scaleChordButtonPool;
		private ObjectPool<ChordButton> _chordButtonPool;

		private static int MaxSubChords { get { return PlatformHelper.IsPhone ? 15 : 21; } }

		/// <summary>
		/// Shows one pooled key for each root chord from ChordService, with tag -1 and no
		/// selection.
		/// </summary>
		private void ShowRootChords()
		{
			foreach (var rootChord in _chordService.RootChords)
			{
			    var chordButtonSub = _chordButtonPool.GetObject();

			    chordButtonSub.Bind(rootChord, -1);

			    if (chordButtonSub.ParentView == null)
			    {
			        ChordsContainer.AddSubview(chordButtonSub);
			    }
			    else
			    {
			        chordButtonSub.Hidden = false;
			        chordButtonSub.MoveToFront();
			    }
            }


		    if (ChordsContainer.NativeView.MeasuredWidth > 0 && ChordsContainer.NativeView.MeasuredHeight > 0)
		    {
                ChordsContainer.NativeView.Measure(ChordsContainer.NativeView.MeasuredWidth, ChordsContainer.NativeView.MeasuredHeight);
                ChordsContainer.NativeView.ForceLayout();
            }
		}

		/// <summary>
		/// Adds the seven note keys for ParseNoteIndex 0–6, then the flat and sharp keys. Key i
		/// starts at offset + i × (width + 2 × offset); with width 29 and offset 5, for example,
		/// this gives 5, 44, 83 and so on, the flat key at 10 + 7 × 39 = 283 and the sharp key at 5
		/// + 8 × 39 = 317.
		/// </summary>
		private void AddNotesFlatSharp(float height, float width, float offset)
		{
			for (int i = 0; i < 7; i++)
			{
				var root = new RootButton(new RectangleF(offset + i * (width + (offset * 2)), ScreenHelper.DpToPx(5), width, height), Semitone.ParseNoteIndex(i), this, Context);
				ChordsContainer.AddSubview(root);
			}

			var accidental = new AccidentalButton(new RectangleF((offset * 2) + 7 * (width + (offset * 2)), ScreenHelper.DpToPx(5), width, height), AccidentalType.Flat, this, Context);
			ChordsContainer.AddSubview(accidental);

			var accidental2 = new AccidentalButton(new RectangleF(offset + 8 * (width + (offset * 2)), ScreenHelper.DpToPx(5), width, height), AccidentalType.Sharp, this, Context);
			ChordsContainer.AddSubview(accidental2);
		}

		#endregion

		public static float LyricsHeight => ScreenHelper.DpToPx(PlatformHelper.IsPhone ? 40 : 40);

		private bool _scaleChordsMode;

		/// <summary>
		/// The setter has no equality check, so every assignment swaps the visible panels and
		/// rebuilds the chord content.
		/// </summary>
		private bool ScaleChordsMode
		{
			get => _scaleChordsMode;
			set
			{
				_scaleChordsMode = value;

				StartAnimations("scale_chords");

				if (_scaleChordsMode)
				{
					SlashChord.Hidden = true;
					Inversion.Hidden = true;
					ChordsContainer.Hidden = true;
					ScaleChordsContainer.Hidden = false;

					RelativesInput.Hidden = false;

					ToolboxSettingsButton.Hidden = false;
					ToolboxAddRelativesButton.Hidden = false;
					ToolboxRandomRelativeButton.Hidden = false;

					// Entering scale mode releases the chord keys and rebuilds the scale-chord row
					// from the song's current key.
					RemoveChords();
					RecreateModeButtons();
				}
				else
				{
					SlashChord.Hidden = false;
					Inversion.Hidden = false;
					ChordsContainer.Hidden = false;
					ScaleChordsContainer.Hidden = true;

					RelativesInput.Hidden = true;

					ToolboxSettingsButton.Hidden = true;
					ToolboxAddRelativesButton.Hidden = true;
					ToolboxRandomRelativeButton.Hidden = true;

					RemoveChords();

					// Leaving scale mode restores the chord list for the current selection: the
					// root chords when no chord is chosen, or the chord with its related chords.
					if (CurrentChord == null)
					{
						ShowRootChords();
					}
					else
					{
						ShowChordAndSubChords(CurrentChord);
					}
				}


				// Resyncs every key, so the root and accidental keys switch between following Root
				// and following CurrentScaleRoot.
				foreach (var child in ChordsContainer.Children)
				{
					if (child is ShadowButton)
					{
						(child as ShadowButton).UpdateState();
					}
				}

				ChordsContainer.LayoutChildren();

				EndAnimations();
			}
		}

		/// <summary>
		/// Event item being edited. The setter copies its text into the lyrics field (null clears
		/// it) and raises EditorEventChanged even when the same item is assigned again.
		/// </summary>
		public EventItemView CEditorEvent
		{
			get { return _event; }
			set
			{
				_event = value;

				LyricsInput.Text = _event?.Event.Text;

				EditorEventChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Builds the chord to store from the current selection. Scale chords additionally carry a
		/// relative descriptor with their relative name and position, which Show later uses to
		/// rebuild a ToolboxChordDescriptor.
		/// </summary>
		public EventChord SelectedEventChord
		{
			get
			{
				if (CurrentChord == null)
				{
					return null;
				}
				else
				{
					var chord = CurrentChord.ToEventChord(Root, SlashRoot, CurrentInversion);

					if (CurrentChord is ToolboxChordDescriptor)
					{
						var t = (ToolboxChordDescriptor)CurrentChord;
						chord.Relative = new RelativeChordDescriptor()
						{
							Name = t.RelativeName,
							Position = t.RelativePosition
						};
					}

					return chord;
				}
			}
		}

		public ShadowButton ToolboxDoneButton => _done;

		public Semitone CurrentScaleRoot
		{
			get
			{
				return _currentScaleRoot;
			}
			set
			{
				// Like the other state setters below, this raises its event only when the new
				// value compares unequal to the stored one.
				if (_currentScaleRoot != value)
				{
					_currentScaleRoot = value;
					CurrentScaleRootChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public ChordDescriptor CurrentChord
		{
			get
			{
				return _currentChord;
			}
			set
			{
				if (_currentChord != value)
				{
					_currentChord = value;
					CurrentChordChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public int? CurrentInversion
		{
			get
			{
				return _inversion;
			}
			set
			{
				if (_inversion != value)
				{
					_inversion = value;
					CurrentInversionChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public Semitone Root
		{
			get
			{
				return _root;
			}
			set
			{
				if (_root != value)
				{
					_root = value;
					RootChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// Raises RootChanged rather than an event of its own, so every root listener also
		/// refreshes when the slash bass changes.
		/// </summary>
		public Semitone SlashRoot
		{
			get { return _slashRoot; }
			set
			{
				if (_slashRoot != value)
				{
					_slashRoot = value;
					RootChanged?.Invoke(this, EventArgs.Empty);
				}
			}
		}

		public bool Shown
        {
            get;
            set;
		}

		/// <summary>
		/// Receives the committed chord when the toolbox has no editor; the Done key invokes it.
		/// </summary>
		public Action<EventChord> ChordChanged { get; set; }

		public delegate void ToolboxShownEventHandler(bool toggle);
		public event ToolboxShownEventHandler ToolboxShown;

		private ChordDescriptor _currentChord;
		private Semitone _currentScaleRoot;
		private Semitone _root;
		private Semitone _slashRoot;
		private int? _inversion;

		public event EventHandler<EventArgs> CurrentChordChanged;
	    public event EventHandler<EventArgs> CurrentScaleRootChanged;
	    public event EventHandler<EventArgs> RootChanged;
	    public event EventHandler<EventArgs> CurrentChordDescriptorChanged;
	    public event EventHandler<EventArgs> CurrentInversionChanged;
		public event EventHandler<EventArgs> EditorEventChanged;
		private EventItemView _event;

		/// <summary>
		/// A hide request while already hidden is ignored, and ToolboxShown is raised only on a
		/// real state change. Showing places the panel flush with the parent's bottom edge, and
		/// hiding moves it just below that edge. For example, with parent height 1000 and panel
		/// height 300, the panel sits at y 700 when shown and at 1000 when hidden.
		/// </summary>
		public void Show(bool toggle, EventItemView eventItem = null, EventChord eventChord = null)
		{
			if (!Shown && !toggle)
				return;

			var stateChanged = Shown != toggle;

			if (ToolboxShown != null && stateChanged)
            {
                ToolboxShown(toggle);
            }

			Shown = toggle;

			StartAnimations(null);
			BeginAnimationFromCurrentState = true;
			AnimationDuration = 0.3;

			if (toggle)
			{
				// A repeated show keeps the current frame; the panel is repositioned only on a
				// real state change.
				if(stateChanged)
					Frame = new RectangleF(0, Parent.Height - Frame.Height, Frame.Width, Frame.Height);
				AlphaChannel = 1.0f;
			}
			else
			{
				if(LyricsInput != null)
					LyricsInput.DismissKeyboard();
				Frame = new RectangleF(0, Parent.Height, Frame.Width, Frame.Height);
				AlphaChannel = 0.0f;
			}

			var stopWatch = new Stopwatch();

			if (eventItem != null)
			{
				stopWatch.Start();

				// The event is assigned first, so the lyrics field and the delete key reflect it
				// before the chord state is loaded.
				CEditorEvent = eventItem;

				stopWatch.Restart();

				var x = _event.Event.Chord;

				stopWatch.Restart();

				var descr = _chordService.FindById(x.Id);

				stopWatch.Restart();

				if (descr != null)
				{
					// A stored relative is wrapped back into a ToolboxChordDescriptor, so Done
					// writes the relative again.
					if (x.Relative != null)
					{
						CurrentChord = new ToolboxChordDescriptor(descr, x.Relative.Name, x.Root, x.Relative.Position);

						stopWatch.Restart();
					}
					else
					{
						CurrentChord = descr;

						stopWatch.Restart();
					}
				}
				else
				{
					// An id that ChordService does not know clears the chord, and the root chords
					// are shown instead.
					CurrentChord = null;
					stopWatch.Restart();
				}

				// Root, slash root and inversion are applied after the chord, and each raises its
				// own event, so the labels of the rebuilt keys refresh with the loaded root.
				Root = x.Root;
				stopWatch.Restart();

				SlashRoot = x.SplitBass;
				stopWatch.Restart();

				CurrentInversion = x.Inversion;

				stopWatch.Stop();
			}
			else if (eventChord != null)
			{
				// The event-chord path looks the chord up by id only; it does not wrap a relative.
				CurrentChord = _chordService.FindById(eventChord.Id);
				Root = eventChord.Root;
				SlashRoot = eventChord.SplitBass;
				CurrentInversion = eventChord.Inversion;
			}

			EndAnimations();
		}

        /// <summary>
        /// Supports sliding a finger across keys. While the finger moves, it stays on the previewed
        /// key, steers an open list popup, or previews the key under the finger; in scale mode only
        /// keys tagged 1 or 2 are previewed. When the gesture ends, the previewed key receives the
        /// tap, and otherwise all popups close.
        /// </summary>
        public override void OnPaned(PointF position, GestureRecognizerState recognizerState)
        {
			var pos = PointToView(position, ChordsContainer);

            if (recognizerState == GestureRecognizerState.Changed)
            {
                if (_popupedButton != null && _popupedButton.IsPointInside(_popupedButton.PointFromView(pos, ChordsContainer)))
				{
					return;
				}
				else if (ListPopoverView != null)
				{
					ListPopoverView.HandleItemSelection(position, this);
				}
				else
				{
					if (!ChordsContainer.Hidden)
					{
						foreach (var child in ChordsContainer.Children)
						{
							if (child != null && child is ShadowButton && !child.Hidden && child.IsPointInside(child.PointFromView(pos, ChordsContainer)))
							{
								var button = (ShadowButton)child;

								if(!ScaleChordsMode || ((int)button.Tag == 1 || (int)button.Tag == 2))
								{
									_popupedButton = button;
									_popupedButton.ShowKeyPopup();
								}

								return;
							}
						}
					}

					// no child belongs to pos
					CloseKeyPopup();
					// Reached when the finger is over no visible key; both popups close.
					CloseListPopoverView();
                }
			}
            else if (recognizerState == GestureRecognizerState.Ended)
            {
                if (_popupedButton != null)
                {
                    // The release counts as a tap on the key that was being previewed.
                    _popupedButton.OnTouchedUpInside();
				}
				else
				{
					CloseKeyPopup();
					CloseListPopoverView();
				}
			}
        }

		/// <summary>
		/// The popup position is converted from the key's parent coordinates into toolbox
		/// coordinates. Chord keys preview their formatted chord name, other keys their text. A
		/// null text returns before any popup is closed.
		/// </summary>
		private void ShowKeyPopup(ShadowButton button)
		{
			var popupLocation = new PointF(button.Frame.Left, button.Frame.Top);
			popupLocation = PointFromView(popupLocation, button.ParentView);

			var text = button is ChordButton ? GetChordName((button as ChordButton).Descriptor) : button.Text;

			if (text == null)
            {
                return;
            }

			CloseListPopoverView();
			CloseKeyPopup();

			if (button.HasKeyPopup)
			{
				KeyPopoverView = PopoverKeys.ShowSingleItem(Context, text, button.Bounds, popupLocation, this, button, true);
				_popupedButton = button;
			}
		}

        /// <summary>
        /// Lists the descriptor's names, each formatted with the current root, with the present
        /// user name preselected. Picking one makes it the user name and closes the dialog.
        /// </summary>
        public void ShowAlternateDescriptorPopup(ChordButton cb)
		{
            CloseKeyPopup();
            CloseListPopoverView();

			var popupLocation = cb.Frame.Location;
			popupLocation = PointFromView(popupLocation, cb.ParentView);

			ListPopoverView = PopoverKeys.ShowItemsList(
				Context,
				cb.Descriptor.Names.Select(t => GetChordName(t, null)).ToArray(),
				cb.Descriptor.Names.ToList().IndexOf(cb.Descriptor.UserName),
				cb.Bounds, null, popupLocation, this, cb, false, 0, (s, ea) => 
				{
					cb.PopoverViewDidSelectItemAtIndex(null, ea.Index);
					(s as Android.App.AlertDialog)?.Dismiss();
				});
		}

		private void CloseKeyPopup()
		{
			if (KeyPopoverView != null)
			{
				KeyPopoverView.Dismiss();
				KeyPopoverView = null;
				_popupedButton = null;
			}
		}

		internal void CloseListPopoverView()
		{
			if (ListPopoverView != null)
			{
				ListPopoverView.Dismiss();
				ListPopoverView = null;
			}
		}

		/// <summary>
		/// The root's short name is prefixed only when the name is empty or its first '|'-separated
		/// segment is empty; any other name is returned as it is. For example, with Root C, ""
		/// gives "C" and "|x" gives "C|x", while "m" stays "m".
		/// </summary>
		private string GetChordName(string userName, Semitone root = null)
		{
			if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(userName.Split('|')[0]))
			{
			    return (root ?? Root).NameShort + userName;
			}

			return userName;
		}

		private string GetChordName(ChordDescriptor chordDescriptor)
		{
			return GetChordName(chordDescriptor.UserName);
		}

		/// <summary>
		/// Releases every chord key to the pool, which hides and deselects it; the keys remain
		/// children of ChordsContainer for reuse.
		/// </summary>
		private void RemoveChords()
		{
			ChordsContainer.Children.Where((t) => t is ChordButton).ToList().ForEach(t =>
			{
				_chordButtonPool.ReleaseObject(t as ChordButton);
			});
		}

		/// <summary>
		/// Disposes the pools and owned controls, detaches the switch handlers and clears every
		/// event list and reference, so no subscriber keeps the toolbox reachable.
		/// </summary>
		public override void Dispose()
		{
			_scaleChordButtonPool?.Dispose();
			_scaleChordButtonPool = null;
			_chordButtonPool?.Dispose();
			_chordButtonPool = null;

			ToolboxShown = null;
			CurrentChordChanged = null;
			CurrentScaleRootChanged = null;
			RootChanged = null;
			CurrentChordDescriptorChanged = null;
			CurrentInversionChanged = null;

			IOSEditor = null;
			Parent = null;

			SlashChord = null;
			Inversion = null;

			KeyPopoverView = null;
			ListPopoverView = null;

			if (ChordsContainer != null)
			{
				ChordsContainer.Dispose();
				ChordsContainer = null;
			}

			if (ButtonContainer != null)
			{
				ButtonContainer.Dispose();
				ButtonContainer = null;
			}

			ScaleChordsContainer.LayoutSubviewsNeeded -= ScalesModeLayoutSubviewsNeeded;
			ScaleChordsContainer = null;

			if (LyricsInput != null)
			{
				LyricsInput.Dispose();
				LyricsInput = null;
			}

            if (RelativesInput != null)
            {
                RelativesInput.Dispose();
                RelativesInput = null;
            }

            if (ToolboxSettingsButton != null)
            {
                ToolboxSettingsButton.Dispose();
                ToolboxSettingsButton = null;
            }

            if (ToolboxAddRelativesButton != null)
            {
                ToolboxAddRelativesButton.Dispose();
                ToolboxAddRelativesButton = null;
            }

            if (ToolboxRandomRelativeButton != null)
            {
                ToolboxRandomRelativeButton.Dispose();
                ToolboxRandomRelativeButton = null;
            }

			ChordChanged = null;

			_scaleChords = null;

			if (_sus2Switch != null)
			{
				_sus2Switch.SelectionChanged -= ScalesSwitchSelectionChanged;
				_sus2Switch.Dispose();
				_sus2Switch = null;
			}

			if (_sus4Switch != null)
			{
				_sus4Switch.SelectionChanged -= ScalesSwitchSelectionChanged;					
				_sus4Switch.Dispose();
				_sus4Switch = null;
			}

			if (_7Switch != null)
			{
				_7Switch.SelectionChanged -= ScalesSwitchSelectionChanged;
				_7Switch.Dispose();
				_7Switch = null;
			}

			_popupedButton = null;
			_chordService = null;
			_localization = null;
			_done = null;
			_details = null;

			_remove = null;

			_cancel = null;

			if (_scaleChordsButton != null)
			{
				_scaleChordsButton.Dispose();
				_scaleChordsButton = null;
			}

			_event = null;
            _currentChord = null;
            _currentScaleRoot = null;
            _root = null;
            _slashRoot = null;

            base.Dispose();
		}

		public override void Draw(RectangleF rect = default(RectangleF))
		{
		}
	}
}
