/*
 * A custom-painted, auto-scrolling panel that holds an ordered list of page elements, most of them
 * backed by a child control, and lays them out like flowing text. Callers clear it, add elements,
 * then call RefreshDisplay. LayoutElements turns text into measured word runs and controls into
 * boxes on lines that wrap at the client width, then positions the controls and leaves text runs
 * and divider rules to OnPaint. Control events become ElementClicked, ElementChanged, ElementEnter
 * and ElementLeave, raised only for elements that have a Tag. mSilent suppresses these while
 * controls are cleared or values are set from code.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace RenriLix
{
	/// <summary>
	/// Scrolling panel that lays out page elements in reading order: text wraps at word
	/// boundaries, controls flow inline, and breaks start new lines.
	/// </summary>
	public class WikiPageDisplayControl : Panel
	{
		public enum PageElementType { Text, Link, Button, CheckBox, ComboBox, OneLineEditBox, MultiLineEditBox, FillEditBox, Image, Divider, Break, LineDown }

		public class PageElement
		{
			public string Name;
			public PageElementType ElementType;
			public object Tag;
			public Control Control;
			// Text of a Text element, caption shown before other controls.
			internal string Text;
			/// <summary>
			/// A Width of zero or less lets GetControlSize take a width from the content or the
			/// line.
			/// </summary>
			internal int Width, Height, MinWidth;
			// Set by MarkElementChanged and by the user changing the value.
			internal bool Changed;
		}

		public delegate void ElementClickedDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public delegate void ElementLeaveDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public delegate void ElementChangedDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public delegate void ElementEnterDelegate( string ElementName, Control AssociatedControl, object ElementTag );
		public event ElementClickedDelegate ElementClicked;
		public event ElementLeaveDelegate ElementLeave;
		public event ElementChangedDelegate ElementChanged;
		public event ElementEnterDelegate ElementEnter;

		// A laid-out piece: a text run (Text set), a control, or a divider rule (neither).
		class Box
		{
			public string Text;
			public Control Control;
			public Rectangle Bounds;
		}

		const int MARGIN = 3;
		const int GAP = 4;
		/// <summary>
		/// Each match is a word with its surrounding whitespace, or a run of whitespace alone. "ab
		/// cd" yields "ab  " and "cd", so runs keep their spaces when measured and joined.
		/// </summary>
		static readonly Regex mWordPattern = new Regex(@"\s*\S+\s*|\s+");

		List<PageElement> mElements = new List<PageElement>();
		List<Box> mBoxes = new List<Box>();
		StringFormat mFormat;
		bool mSilent;
		/// <summary>
		/// A positive vertical offset saved by ClearElements and reapplied by RefreshDisplay.
		/// </summary>
		int mScrollY;

		// Layout state
		Graphics mGraphics;
		/// <summary>
		/// Layout cursor, valid only while LayoutElements runs. mX and mY are the next position in
		/// unscrolled coordinates, and mLineStart is the index in mBoxes of the current line's
		/// first box. mGraphics is set only then too, so MeasureWidth and GetControlSize work only
		/// during layout.
		/// </summary>
		int mX, mY, mLineStart, mLineHeight, mAvail;

		public WikiPageDisplayControl()
		{
			mFormat = (StringFormat)StringFormat.GenericTypographic.Clone();
			// Trailing spaces must count in measured widths. Otherwise "ab  " would measure as
			// "ab", and the next run would start inside its spaces.
			mFormat.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer, true);
			AutoScroll = true;
		}

		public Font TextFont
		{
			get { return Font; }
			set { Font = value; }
		}

		public int PageElementCount
		{
			get { return mElements.Count; }
		}

		#region Adding elements

		PageElement AddElement( PageElementType Type, string Name, string Text, Control Ctrl, object Tag )
		{
			PageElement e = new PageElement();
			e.ElementType = Type;
			e.Name = Name;
			e.Text = Text;
			e.Control = Ctrl;
			e.Tag = Tag;
			mElements.Add(e);
			if (Ctrl != null)
			{
				// TabIndex follows insertion order, so the default tab order matches reading
				// order.
				Ctrl.TabIndex = mElements.Count - 1;
				// Parked off-screen until the next layout gives the control real bounds.
				Ctrl.Location = new Point(-1000, 0);
				// While ClearElements runs (mSilent), focus passing between dying controls is ignored.
				Ctrl.Enter += delegate
				{
					if (mSilent)
						return;
					ScrollControlIntoView(Ctrl);
					if (e.Tag != null && ElementEnter != null)
						ElementEnter(e.Name, Ctrl, e.Tag);
				};
				Ctrl.Leave += delegate
				{
					if (!mSilent && e.Tag != null && ElementLeave != null)
						ElementLeave(e.Name, Ctrl, e.Tag);
				};
				Controls.Add(Ctrl);
			}
			return e;
		}

		void OnElementClick( PageElement e )
		{
			if (e.Tag != null && ElementClicked != null)
				ElementClicked(e.Name, e.Control, e.Tag);
		}

		void OnElementChange( PageElement e )
		{
			if (mSilent)
				return;
			// Changed is set even for untagged elements; only the event needs a Tag.
			e.Changed = true;
			if (e.Tag != null && ElementChanged != null)
				ElementChanged(e.Name, e.Control, e.Tag);
		}

		public void AddTextElement( string Text )
		{
			AddTextElement(Text, null, false);
		}

		public void AddTextElement( string Text, object Tag, bool Flag )
		{
			AddElement(PageElementType.Text, null, Text, null, Tag);
		}

		public void AddLinkElement( string Name, string Caption, bool ShowAsText, object Tag )
		{
			MyLinkCtrl l = new MyLinkCtrl();
			l.UseMnemonic = false;
			l.Text = Caption;
			if (ShowAsText)
			{
				l.LinkBehavior = LinkBehavior.NeverUnderline;
				l.LinkColor = l.ActiveLinkColor = l.VisitedLinkColor = ForeColor;
			}
			PageElement e = AddElement(PageElementType.Link, Name, null, l, Tag);
			l.LinkClicked += delegate { OnElementClick(e); };
			// NavigateKey's result is passed back through Handled, so keys it does not use stay
			// with the link.
			l.MyKeyDown += delegate( Keys Key, bool Shift, ref bool Handled ) { Handled = NavigateKey(e, Key, Shift); };
		}

		public void AddButtonElement( string Name, string Caption, int Width, int Height, object Tag )
		{
			MyButtonCtrl b = new MyButtonCtrl();
			b.Text = Caption;
			PageElement e = AddElement(PageElementType.Button, Name, null, b, Tag);
			e.Width = Width;
			e.Height = Height;
			b.Click += delegate { OnElementClick(e); };
			b.MyKeyDown += delegate( Keys Key, bool Shift, ref bool Handled ) { Handled = NavigateKey(e, Key, Shift); };
		}

		public void AddCheckBoxElement( string Name, string Caption, string Value, object Tag )
		{
			CheckBox c = new CheckBox();
			c.Text = Caption;
			c.Checked = IsTrue(Value);
			PageElement e = AddElement(PageElementType.CheckBox, Name, null, c, Tag);
			c.CheckedChanged += delegate { OnElementChange(e); };
		}

		public void AddComboBoxElement( string Name, bool Editable, string[] Items, string Value, string Caption, int Width, object Tag )
		{
			MyComboBoxCtrl c = new MyComboBoxCtrl();
			c.DropDownStyle = Editable ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
			c.Items.AddRange(Items);
			PageElement e = AddElement(PageElementType.ComboBox, Name, Caption, c, Tag);
			e.Width = Width;
			// The value is set before the change handlers are attached below, so the initial value
			// raises no ElementChanged. The edit box and check box follow the same order.
			SetComboValue(c, Value);
			// An editable combo reports every text edit, while a fixed list reports only selection
			// changes.
			if (Editable)
				c.TextChanged += delegate { OnElementChange(e); };
			else
				c.SelectedIndexChanged += delegate { OnElementChange(e); };
			// When the combo's context menu activates, focus moves to the combo, so its Enter
			// handling runs and GetFocusElementIndex finds it.
			c.ContextMenuActivating += delegate( Control Sender ) { Sender.Focus(); };
		}

		public void AddOneLineEditBoxElement( string Name, string Value, string Caption, int Width, int MinWidth, object Tag )
		{
			PageElement e = AddEditBox(PageElementType.OneLineEditBox, Name, Value, Caption, false, Tag);
			e.Width = Width;
			e.MinWidth = MinWidth;
		}

		public void AddMultiLineEditBoxElement( string Name, string Value, string Caption, int Width, int Height, object Tag )
		{
			PageElement e = AddEditBox(PageElementType.MultiLineEditBox, Name, Value, Caption, true, Tag);
			e.Width = Width;
			e.Height = Height;
		}

		public void AddFillEditBoxElement( string Name, string Value, string Caption, object Tag )
		{
			AddEditBox(PageElementType.FillEditBox, Name, Value, Caption, true, Tag);
		}

		PageElement AddEditBox( PageElementType Type, string Name, string Value, string Caption, bool Multiline, object Tag )
		{
			TextBox t = new TextBox();
			if (Multiline)
			{
				t.Multiline = true;
				t.AcceptsReturn = true;
				t.WordWrap = true;
				t.ScrollBars = ScrollBars.Vertical;
			}
			t.Text = Value;
			PageElement e = AddElement(Type, Name, Caption, t, Tag);
			t.TextChanged += delegate { OnElementChange(e); };
			return e;
		}

		public void AddImageElement( string Name, string Caption, Image Image, int Width, object Tag )
		{
			PictureBox p = new PictureBox();
			p.SizeMode = PictureBoxSizeMode.Zoom;
			p.Image = Image;
			PageElement e = AddElement(PageElementType.Image, Name, Caption, p, Tag);
			e.Width = Width;
			p.Click += delegate { OnElementClick(e); };
		}

		public void AddDividerElement()
		{
			AddElement(PageElementType.Divider, null, null, null, null);
		}

		public void AddBreakElement()
		{
			AddElement(PageElementType.Break, null, null, null, null);
		}

		public void AddLineDownElement()
		{
			AddElement(PageElementType.LineDown, null, null, null, null);
		}

		/// <summary>
		/// Removes every element and its control, but keeps the scroll position for the next
		/// RefreshDisplay.
		/// </summary>
		public void ClearElements()
		{
			// AutoScrollPosition.Y reads as negative when scrolled down; negating it stores the
			// positive offset that LayoutElements takes.
			mScrollY = -AutoScrollPosition.Y;
			SuspendLayout();
			mSilent = true;
			Controls.Clear();
			foreach (PageElement e in mElements)
			{
				if (e.Control != null)
				{
					PictureBox p = e.Control as PictureBox;
					// The image goes with its PictureBox because the display owns shown images, as
					// SetPageElementImage describes.
					if (p != null && p.Image != null)
						p.Image.Dispose();
					e.Control.Dispose();
				}
			}
			mSilent = false;
			ResumeLayout(false);
			mElements.Clear();
			// Emptying mBoxes makes OnResize and SetPageElementImage skip relayout until the next
			// RefreshDisplay.
			mBoxes.Clear();
			Invalidate();
		}

		#endregion

		#region Layout and painting

		public void RefreshDisplay()
		{
			LayoutElements(mScrollY);
		}

		public void ResetScroll()
		{
			mScrollY = 0;
			AutoScrollPosition = Point.Empty;
		}

		protected override void OnResize( EventArgs e )
		{
			base.OnResize(e);
			// Skipped before the first layout. Afterwards it re-wraps at the new width and keeps
			// the current offset.
			if (mBoxes.Count > 0)
				LayoutElements(-AutoScrollPosition.Y);
		}

		void LayoutElements( int ScrollY )
		{
			mBoxes.Clear();
			mX = MARGIN;
			mY = MARGIN;
			mLineStart = 0;
			// Room is left for both margins and a vertical scrollbar, never below 40. A 300-pixel
			// client with a 17-pixel scrollbar gives 300 - 17 - 6 = 277.
			mAvail = Math.Max(ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 2 * MARGIN, 40);
			using (mGraphics = CreateGraphics())
			{
				mLineHeight = (int)Math.Ceiling(Font.GetHeight(mGraphics));
				foreach (PageElement e in mElements)
				{
					switch (e.ElementType)
					{
						case PageElementType.Text:
							PlaceText(e.Text);
							break;
						case PageElementType.Break:
							// Ends the current line, or adds a blank line's height when the line
							// is empty.
							EndLine(true);
							break;
						case PageElementType.LineDown:
							// Closes any open line, then always adds one blank line.
							EndLine(false);
							EndLine(true);
							break;
						case PageElementType.Divider:
							// The open line is closed first. Then a one-pixel rule is placed
							// halfway down a line's height, and mLineStart moves past it so later
							// lines never include the rule.
							EndLine(false);
							Box r = new Box();
							r.Bounds = new Rectangle(MARGIN, mY + mLineHeight / 2, mAvail, 1);
							mBoxes.Add(r);
							mY += mLineHeight;
							mLineStart = mBoxes.Count;
							break;
						default:
							if (!string.IsNullOrEmpty(e.Text))
								PlaceText(e.Text + " ");
							PlaceControl(e.Control, GetControlSize(e));
							break;
					}
				}
				// Closes the last line so its height is included in mY and in the scroll range.
				EndLine(false);
			}
			mGraphics = null;

			AutoScrollMinSize = new Size(0, mY + MARGIN);
			AutoScrollPosition = new Point(0, ScrollY);
			SuspendLayout();
			// Boxes are in unscrolled coordinates. Adding the negative scroll position o puts each
			// child control where it appears in the scrolled view.
			Point o = AutoScrollPosition;
			foreach (Box b in mBoxes)
			{
				if (b.Control != null)
					b.Control.Bounds = new Rectangle(b.Bounds.X + o.X, b.Bounds.Y + o.Y, b.Bounds.Width, b.Bounds.Height);
			}
			ResumeLayout(false);
			Invalidate();
		}

		int MeasureWidth( string Text )
		{
			// Rounded up, so a run is never placed narrower than it draws.
			return (int)Math.Ceiling(mGraphics.MeasureString(Text, Font, PointF.Empty, mFormat).Width);
		}

		// Places text word by word; "\n" starts a new line, and words wider than a line are cut.
		void PlaceText( string Text )
		{
			// After normalising CRLF, each piece after the first starts a forced new line, so
			// "a\n\nb" leaves a blank line between a and b.
			string[] lines = Text.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					EndLine(true);
				foreach (Match m in mWordPattern.Matches(lines[i]))
				{
					string w = m.Value;
					int width = MeasureWidth(w);
					// A word wraps only when it would cross the right edge and the line already
					// holds something. A word at a line start stays there and is cut below if
					// needed.
					if (mX + width > MARGIN + mAvail && mX > MARGIN)
					{
						EndLine(false);
						// Leading spaces are dropped at the start of the new line so wrapped text
						// starts flush, and the width is measured again.
						w = w.TrimStart();
						width = MeasureWidth(w);
					}
					// Cuts a word wider than a whole line into the longest prefix that fits,
					// keeping at least one character each round so the loop always progresses. If
					// about five characters fit, "abcdefgh" becomes "abcde" on one line and "fgh"
					// on the next.
					while (width > mAvail && w.Length > 1)
					{
						int n = w.Length - 1;
						while (n > 1 && MeasureWidth(w.Substring(0, n)) > mAvail)
							n--;
						AddRun(w.Substring(0, n), MeasureWidth(w.Substring(0, n)));
						EndLine(false);
						w = w.Substring(n);
						width = MeasureWidth(w);
					}
					AddRun(w, width);
				}
			}
		}

		void AddRun( string Text, int Width )
		{
			Box last = mBoxes.Count > mLineStart ? mBoxes[mBoxes.Count - 1] : null;
			// Merges with the previous box only when it is text on this line ending exactly at mX,
			// so consecutive words become one run and one DrawString call.
			if (last != null && last.Text != null && last.Bounds.Right == mX)
			{
				last.Text += Text;
				last.Bounds.Width += Width;
			}
			else
			{
				Box b = new Box();
				b.Text = Text;
				// Text runs are one line tall; EndLine later centres them against taller controls
				// on the same line.
				b.Bounds = new Rectangle(mX, mY, Width, mLineHeight);
				mBoxes.Add(b);
			}
			mX += Width;
		}

		void PlaceControl( Control Ctrl, Size Size )
		{
			if (mX + Size.Width > MARGIN + mAvail && mX > MARGIN)
				EndLine(false);
			Box b = new Box();
			b.Control = Ctrl;
			b.Bounds = new Rectangle(mX, mY, Size.Width, Size.Height);
			mBoxes.Add(b);
			// Controls leave GAP pixels after themselves; text runs leave none.
			mX += Size.Width + GAP;
		}

		// Ends the current line, centring its boxes vertically. An empty line only takes room when
		// Force is set.
		void EndLine( bool Force )
		{
			if (mBoxes.Count > mLineStart)
			{
				int h = 0;
				for (int i = mLineStart; i < mBoxes.Count; i++)
					h = Math.Max(h, mBoxes[i].Bounds.Height);
				for (int i = mLineStart; i < mBoxes.Count; i++)
					mBoxes[i].Bounds.Y = mY + (h - mBoxes[i].Bounds.Height) / 2;
				mY += h + 2;
			}
			else if (Force)
			{
				mY += mLineHeight + 2;
			}
			mX = MARGIN;
			mLineStart = mBoxes.Count;
		}

		Size GetControlSize( PageElement e )
		{
			Control c = e.Control;
			int w, h;
			switch (e.ElementType)
			{
				case PageElementType.Link:
					// A link is measured wrapped at the line width, with padding, and is at least
					// one line tall.
					SizeF s = mGraphics.MeasureString(c.Text, Font, mAvail);
					w = (int)Math.Ceiling(s.Width) + 4;
					h = Math.Max((int)Math.Ceiling(s.Height), mLineHeight) + 2;
					break;
				case PageElementType.Button:
					Size t = TextRenderer.MeasureText(c.Text, Font);
					// Unset sizes fall back to the caption's size plus padding.
					w = e.Width > 0 ? e.Width : t.Width + 12;
					h = e.Height > 0 ? e.Height : t.Height + 8;
					break;
				case PageElementType.CheckBox:
					// Adds 22 pixels for the check mark square beside the caption width.
					w = (string.IsNullOrEmpty(c.Text) ? 0 : TextRenderer.MeasureText(c.Text, Font).Width) + 22;
					h = mLineHeight + 6;
					break;
				case PageElementType.ComboBox:
					w = e.Width;
					if (w <= 0)
					{
						// With no set width, the widest item plus 28 for the arrow and padding is
						// used, but never less than 40.
						w = 40;
						foreach (object o in ((ComboBox)c).Items)
							w = Math.Max(w, MeasureWidth(o.ToString()) + 28);
					}
					h = c.Height;
					break;
				case PageElementType.OneLineEditBox:
					// An unset width fills the whole line.
					w = e.Width > 0 ? e.Width : mAvail;
					if (w > mAvail)
						w = Math.Max(mAvail, e.MinWidth);
					h = c.Height;
					break;
				case PageElementType.MultiLineEditBox:
					w = e.Width > 0 ? e.Width : mAvail;
					h = e.Height;
					break;
				case PageElementType.FillEditBox:
					w = mAvail;
					// Takes the client height left below the box's top, less a line and margins,
					// but at least four lines. A client of 400 with mY 100 and a 16-pixel line
					// gives 400 - 100 - 16 - 6 = 278.
					h = Math.Max(ClientSize.Height - mY - mLineHeight - 2 * MARGIN, 4 * mLineHeight);
					break;
				default:
					Image img = ((PictureBox)c).Image;
					if (img == null)
						return new Size(e.Width, e.Width);
					// The image keeps its aspect ratio, and a set width never enlarges it. A
					// 200x100 image with Width 80 becomes 80x40.
					w = e.Width > 0 ? Math.Min(e.Width, img.Width) : img.Width;
					h = img.Height * w / Math.Max(img.Width, 1);
					break;
			}
			// Every width is capped at the line width, but the height is not scaled with it.
			return new Size(Math.Min(w, mAvail), h);
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			base.OnPaint(e);
			Point o = AutoScrollPosition;
			using (SolidBrush b = new SolidBrush(ForeColor))
			{
				foreach (Box x in mBoxes)
				{
					// Controls draw themselves; only text runs and divider rules are painted here,
					// and only where they meet the clip rectangle.
					if (x.Control != null)
						continue;
					Rectangle r = x.Bounds;
					r.Offset(o);
					if (!r.IntersectsWith(e.ClipRectangle))
						continue;
					if (x.Text != null)
						e.Graphics.DrawString(x.Text, Font, b, r.X, r.Y, mFormat);
					else
						e.Graphics.DrawLine(Pens.Gray, r.Left, r.Top, r.Right, r.Top);
				}
			}
		}

		#endregion

		#region Focus and keys

		public int GetFocusElementIndex()
		{
			for (int i = 0; i < mElements.Count; i++)
			{
				// ContainsFocus also counts focus held by a control inside the element's control.
				if (mElements[i].Control != null && mElements[i].Control.ContainsFocus)
					return i;
			}
			return -1;
		}

		public bool IsElementFocusable( int Index )
		{
			if (Index < 0 || Index >= mElements.Count)
				return false;
			PageElement e = mElements[Index];
			// Images never take focus. Disabled controls, which include read-only elements other
			// than text boxes, are skipped.
			return e.Control != null && e.ElementType != PageElementType.Image && e.Control.Enabled;
		}

		public int FindFirstFocusableVisibleElementIndex()
		{
			for (int i = 0; i < mElements.Count; i++)
			{
				// Control.Top is already in scrolled coordinates, so this finds the first element
				// whose top edge lies in the visible area.
				if (IsElementFocusable(i) && mElements[i].Control.Top >= 0 && mElements[i].Control.Top < ClientSize.Height)
					return i;
			}
			return -1;
		}

		public void SetElementFocus( string Name )
		{
			PageElement e = GetPageElement(Name);
			if (e != null)
				SetElementFocus(mElements.IndexOf(e), true);
		}

		public void SetElementFocus( int Index, bool ScrollIntoView )
		{
			if (Index < 0 || Index >= mElements.Count || mElements[Index].Control == null)
				return;
			Control c = mElements[Index].Control;
			if (ScrollIntoView)
				ScrollControlIntoView(c);
			c.Focus();
		}

		// Arrow keys and Tab move between focusable elements, PageUp/PageDown scroll a page.
		bool NavigateKey( PageElement From, Keys Key, bool Shift )
		{
			int i = mElements.IndexOf(From);
			switch (Key)
			{
				case Keys.PageUp:
				case Keys.PageDown:
					// Scrolls by the client height less one line, keeping one line of context, and
					// by at least one line.
					int step = Math.Max(ClientSize.Height - mLineHeight, mLineHeight);
					AutoScrollPosition = new Point(0, -AutoScrollPosition.Y + (Key == Keys.PageUp ? -step : step));
					i = FindFirstFocusableVisibleElementIndex();
					if (i >= 0)
						mElements[i].Control.Focus();
					return true;
				case Keys.Up:
				case Keys.Left:
					// Up and Left act like Shift+Tab, and Down and Right like Tab. Any other key
					// keeps the Shift state it came with.
					Shift = true;
					break;
				case Keys.Down:
				case Keys.Right:
					Shift = false;
					break;
			}
			int d = Shift ? -1 : 1;
			// Searches from the neighbour in direction d. It returns false at either end, leaving
			// the key unhandled.
			for (i += d; i >= 0 && i < mElements.Count; i += d)
			{
				if (IsElementFocusable(i))
				{
					SetElementFocus(i, true);
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Element access

		public PageElement GetPageElement( int Index )
		{
			return mElements[Index];
		}

		public PageElement GetPageElement( string Name )
		{
			foreach (PageElement e in mElements)
			{
				// Names are not checked for uniqueness when elements are added, so the earliest
				// match wins.
				if (e.Name != null && e.Name == Name)
					return e;
			}
			return null;
		}

		public PageElement[] GetPageElements()
		{
			// Returns a copy, so changing the array does not change the display's list.
			return mElements.ToArray();
		}

		public object GetPageElementTag( string Name )
		{
			PageElement e = GetPageElement(Name);
			return e == null ? null : e.Tag;
		}

		/// <summary>
		/// The text of an edit box, combo box, link or button; "True" or "False" for a check box;
		/// "" otherwise.
		/// </summary>
		public string GetPageElementValue( string Name )
		{
			PageElement e = GetPageElement(Name);
			if (e == null || e.Control == null || e.ElementType == PageElementType.Image)
				return "";
			CheckBox c = e.Control as CheckBox;
			if (c != null)
				return c.Checked.ToString();
			return e.Control.Text ?? "";
		}

		public void SetPageElementValue( string Name, string Value )
		{
			PageElement e = GetPageElement(Name);
			if (e == null || e.Control == null || e.ElementType == PageElementType.Image)
				return;
			// Keeps this change made from code from setting Changed or raising ElementChanged.
			mSilent = true;
			try
			{
				if (e.Control is CheckBox)
					((CheckBox)e.Control).Checked = IsTrue(Value);
				else if (e.Control is ComboBox)
					SetComboValue((ComboBox)e.Control, Value);
				else
					e.Control.Text = Value;
			}
			finally
			{
				mSilent = false;
			}
		}

		static bool IsTrue( string Value )
		{
			// Case-insensitive. Any other value, null included, counts as false.
			return Value != null && Value.ToLower() == "true";
		}

		// A fixed list gets the value added when it is not one of its items.
		void SetComboValue( ComboBox Combo, string Value )
		{
			// The caller's flag is saved and restored rather than cleared, because
			// SetPageElementValue calls this while already silent.
			bool silent = mSilent;
			mSilent = true;
			if (Combo.DropDownStyle == ComboBoxStyle.DropDownList)
			{
				int i = Combo.Items.IndexOf(Value ?? "");
				// Null is treated as an empty item. For example, "Other" missing from a fixed list
				// is appended and then selected.
				if (i < 0)
					i = Combo.Items.Add(Value ?? "");
				Combo.SelectedIndex = i;
			}
			else
			{
				Combo.Text = Value;
			}
			mSilent = silent;
		}

		public void MarkElementChanged( string Name, bool Changed )
		{
			PageElement e = GetPageElement(Name);
			if (e != null)
				e.Changed = Changed;
		}

		public void SetPageElementReadOnly( string Name, bool ReadOnly )
		{
			PageElement e = GetPageElement(Name);
			if (e == null || e.Control == null)
				return;
			// Text boxes become read-only and so stay focusable. Other controls are disabled,
			// which also makes navigation skip them.
			if (e.Control is TextBox)
				((TextBox)e.Control).ReadOnly = ReadOnly;
			else
				e.Control.Enabled = !ReadOnly;
		}

		public void SetPageElementColor( string Name, Color Color )
		{
			PageElement e = GetPageElement(Name);
			if (e != null && e.Control != null)
				e.Control.BackColor = Color;
		}

		/// <summary>
		/// Shows NewImage, which the display then owns, and returns the image shown before, which
		/// the caller owns.
		/// </summary>
		public Image SetPageElementImage( string Name, Image NewImage )
		{
			PageElement e = GetPageElement(Name);
			if (e == null || e.ElementType != PageElementType.Image)
				return null;
			PictureBox p = (PictureBox)e.Control;
			Image old = p.Image;
			p.Image = NewImage;
			// A different image can change the element's size, so the display is laid out again,
			// but only once a layout exists.
			if (mBoxes.Count > 0)
				LayoutElements(-AutoScrollPosition.Y);
			return old;
		}

		#endregion
	}
}
