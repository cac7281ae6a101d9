/*
 * Tests WikiPageDisplayControl on a shown form: elements are added, RefreshDisplay lays them out,
 * and values are then read, set or changed by simulated clicks. The Shown helper records each
 * ElementClicked and ElementChanged event as a string, so tests compare the exact sequence raised.
 * Protected mouse handlers are called by reflection through Call and ClickOn.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace RenriLix.Tests
{
	public class WikiPageDisplayControlTests
	{
		/// <summary>
		/// Shows a display on a form and records every event it raises as "Event Name Tag".
		/// </summary>
		sealed class Shown : IDisposable
		{
			public Form Form = new Form();
			public WikiPageDisplayControl Display = new WikiPageDisplayControl();
			public List<string> Events = new List<string>();

			public Shown()
			{
				Form.ClientSize = new Size(300, 200);
				Display.Dock = DockStyle.Fill;
				Form.Controls.Add(Display);
				// The middle event argument is not recorded; only the element's name and tag are.
				Display.ElementClicked += ( n, c, t ) => Events.Add("Clicked " + n + " " + t);
				Display.ElementChanged += ( n, c, t ) => Events.Add("Changed " + n + " " + t);
				// Showing the form and pumping messages gives the controls handles and sizes
				// before the tests click them.
				Form.Show();
				Application.DoEvents();
			}

			public void Dispose()
			{
				Form.Dispose();
			}
		}

		static void Call( Control Ctrl, string Method, params object[] Args )
		{
			// Calls a non-public instance method of the control by name; used to reach its
			// protected mouse handlers.
			Ctrl.GetType().GetMethod(Method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Ctrl, Args);
		}

		// A left click on the control's first text pixel, as the mouse delivers it.
		static void ClickOn( Control Ctrl )
		{
			// Three pixels from the left at half the height; down, up and then click, in the order
			// a real click arrives.
			MouseEventArgs e = new MouseEventArgs(MouseButtons.Left, 1, 3, Ctrl.Height / 2, 0);
			Call(Ctrl, "OnMouseDown", e);
			Call(Ctrl, "OnMouseUp", e);
			Call(Ctrl, "OnClick", EventArgs.Empty);
			Application.DoEvents();
		}

		[Theory]
		[InlineData("edit", "one", "two")]
		[InlineData("lines", "a\r\nb", "c")]
		[InlineData("fill", "", "filled")]
		[InlineData("combo", "B", "A")]
		[InlineData("combo", "NotListed", "A")]
		[InlineData("open", "typed", "B")]
		[InlineData("check", "True", "false")]
		[InlineData("check", "", "TRUE")]
		[InlineData("link", "Caption", "Other")]
		public void ValueRoundTrip( string Kind, string Value, string NewValue )
		{
			using (Shown s = new Shown())
			{
				WikiPageDisplayControl d = s.Display;
				// The list starts with an empty item; "NotListed" is not in it, yet the
				// non-editable combo must still read it back unchanged.
				string[] Items = { "", "A", "B" };
				switch (Kind)
				{
					case "edit": d.AddOneLineEditBoxElement("x", Value, "Caption", 100, 0, "tag"); break;
					case "lines": d.AddMultiLineEditBoxElement("x", Value, null, 100, 40, "tag"); break;
					case "fill": d.AddFillEditBoxElement("x", Value, null, "tag"); break;
					case "combo": d.AddComboBoxElement("x", false, Items, Value, null, 0, "tag"); break;
					case "open": d.AddComboBoxElement("x", true, Items, Value, "Caption", 0, "tag"); break;
					case "check": d.AddCheckBoxElement("x", null, Value, "tag"); break;
					case "link": d.AddLinkElement("x", Value, false, "tag"); break;
				}
				d.RefreshDisplay();
				// A check box reads back as true/false in any case; "" means unchecked.
				Func<string, string> Norm = v => Kind == "check" ? (v.ToLower() == "true").ToString() : v;
				Assert.Equal(Norm(Value), d.GetPageElementValue("x"));
				d.SetPageElementValue("x", NewValue);
				Assert.Equal(Norm(NewValue), d.GetPageElementValue("x"));
				// Setting from code raises nothing.
				Assert.Empty(s.Events);
				// An unknown element name reads as "" rather than throwing.
				Assert.Equal("", d.GetPageElementValue("unknown"));
			}
		}

		[Fact]
		public void ClickOnTaggedLinkRaisesClickedWithItsOwnNameAndTag()
		{
			using (Shown s = new Shown())
			{
				WikiPageDisplayControl d = s.Display;
				// Header and footer links share names; each carries its own tag.
				d.AddLinkElement("NEXT", "Next>", false, "first");
				d.AddBreakElement();
				d.AddLinkElement("NEXT", "Next>", false, "second");
				d.AddLinkElement("plain", "Untagged", false, null);
				d.RefreshDisplay();
				// Element 2 is the second NEXT link (link, break, link), so only its tag "second"
				// may appear; the untagged link adds no event at all.
				ClickOn(d.GetPageElement(2).Control);
				Assert.Equal(new[] { "Clicked NEXT second" }, s.Events);
				ClickOn(d.GetPageElement("plain").Control);
				Assert.Equal(new[] { "Clicked NEXT second" }, s.Events);
			}
		}

		[Fact]
		public void CheckBoxToggleRaisesChangedNotClicked()
		{
			using (Shown s = new Shown())
			{
				s.Display.AddCheckBoxElement("chk", "Caption", "false", "tag");
				s.Display.RefreshDisplay();
				// Clicking a check box raises Changed only, and its value reads back as true after
				// the toggle from false.
				ClickOn(s.Display.GetPageElement("chk").Control);
				Assert.Equal(new[] { "Changed chk tag" }, s.Events);
				Assert.Equal("true", s.Display.GetPageElementValue("chk").ToLower());
			}
		}

		[Fact]
		public void SetPageElementImageReturnsTheOldImage()
		{
			using (Shown s = new Shown())
			{
				Bitmap Old = new Bitmap(8, 8), New = new Bitmap(16, 16);
				s.Display.AddImageElement("img", null, Old, 100, "tag");
				s.Display.RefreshDisplay();
				// The previous image is handed back, so disposing it is left to the caller.
				Assert.Same(Old, s.Display.SetPageElementImage("img", New));
				Assert.Same(New, ((PictureBox)s.Display.GetPageElement("img").Control).Image);
				Old.Dispose();
			}
		}

		[Fact]
		public void ClearElementsRemovesAllButKeepsTheScrollPosition()
		{
			using (Shown s = new Shown())
			{
				WikiPageDisplayControl d = s.Display;
				Action Fill = () =>
				{
					// Each pass adds a text, a link and a break, so 60 passes give 180 elements.
					for (int i = 0; i < 60; i++)
					{
						d.AddTextElement("Line " + i);
						d.AddLinkElement("link" + i, "Link", false, i);
						d.AddBreakElement();
					}
					d.RefreshDisplay();
				};
				Fill();
				Assert.Equal(180, d.PageElementCount);
				// Setting a positive scroll position reads back as negative, the form the control
				// reports it in.
				d.AutoScrollPosition = new Point(0, 300);
				int y = d.AutoScrollPosition.Y;
				Assert.True(y < 0);

				d.ClearElements();
				Assert.Equal(0, d.PageElementCount);
				Assert.Empty(d.GetPageElements());
				Assert.Empty(d.Controls);
				Assert.Null(d.GetPageElement("link0"));
				// Marking a name that no longer exists must not throw.
				d.MarkElementChanged("link0", true);

				Fill();
				// Refilling after ClearElements restores the earlier scroll position; only
				// ResetScroll returns to the top.
				Assert.Equal(y, d.AutoScrollPosition.Y);
				d.ResetScroll();
				Assert.Equal(0, d.AutoScrollPosition.Y);
			}
		}
	}
}
