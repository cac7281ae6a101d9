/*
 * Lets the user pick a date, a time, or both, and returns the choice through the Date property.
 * The caller sets PickType and Date before showing the form. Load copies Date into the visible
 * pickers. Closing writes the picker values back into Date, so the result can be read after the
 * dialog closes. Quick links fill the date picker with days relative to the current week, and in
 * Date mode any change to the date closes the dialog at once.
 */
using System;
using System.Windows.Forms;

namespace RenriLix
{
	public class PickDateDlg : System.Windows.Forms.Form
	{
		System.ComponentModel.IContainer components;
		private DateTimePicker DatePickerCtr;
		private LinkLabel YesterdayOnlyLink;
		private LinkLabel TodayLink;
		private LinkLabel TomorrowOnlyLink;
		private Panel DatePanel;
		private Label label1;
		private Panel TimePanel;
		private DateTimePicker TimePickerCtr;
		private Label label2;
		private LinkLabel NoTimeLink;
		private MainMenu mainMenu1;

		/// <summary>
		/// The picker type.  A dialog can either pick a date, a time, or both a date and a time
		/// </summary>
		public enum PickTypeEnum
		{
			Date = 0,
			Time,
			Both
		}

		/// <summary>
		/// Holds the value passed in through Date before Load runs, and the result that Closing
		/// writes back; it defaults to the current date and time.
		/// </summary>
		private DateTime TheValue = DateTime.Now;
		private PickTypeEnum mPickType = PickTypeEnum.Both; //Default is both
		/// <summary>
		/// False only while Load fills the pickers, so those assignments do not fire
		/// PickerCtr_ValueChanged and close a Date-only dialog before it is shown.
		/// </summary>
		private bool DoEvents = true;

		/// <summary>
		/// Constructor
		/// </summary>
		public PickDateDlg()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// The type of pickers that is shown on this form
		/// </summary>
		public PickTypeEnum PickType
		{
			get { return mPickType; }
			set { mPickType = value; }
		}

		/// <summary>
		/// The current value selected in all the pickers
		/// </summary>
		public DateTime Date
		{
			get
			{
				return TheValue;
			}
			set
			{
				TheValue = value;
			}
		}

		/// <summary>
		/// Wired only to DatePickerCtr. In Date mode a typed date, a calendar pick or a quick link
		/// all close the form at once, and Closing then stores the chosen date.
		/// </summary>
		private void PickerCtr_ValueChanged(object sender, EventArgs e)
		{
			if (true == DoEvents)
			{
				if (PickTypeEnum.Date == this.PickType)
				{
					this.Close();
				}
			}
		}

		private void QuickDateLink_Clicked(object sender, EventArgs e)
		{
			LinkLabel ClickedLink = sender as LinkLabel;

			int NewDay = 0;
			int DaysSinceMonday = 0;

			// DaysSinceMonday is the number of days since Monday: Monday is 0 and Sunday is 6.
			switch (DateTime.Now.DayOfWeek)
			{
				case DayOfWeek.Monday:
					DaysSinceMonday = 0;
					break;
				case DayOfWeek.Tuesday:
					DaysSinceMonday = 1;
					break;
				case DayOfWeek.Wednesday:
					DaysSinceMonday = 2;
					break;
				case DayOfWeek.Thursday:
					DaysSinceMonday = 3;
					break;
				case DayOfWeek.Friday:
					DaysSinceMonday = 4;
					break;
				case DayOfWeek.Saturday:
					DaysSinceMonday = 5;
					break;
				case DayOfWeek.Sunday:
					DaysSinceMonday = 6;
					break;
			}

			//Calculate the date of Monday this week
			DateTime Monday = DateTime.Now.AddDays(DaysSinceMonday * -1).Date.AddHours(2);
			string DayNameToCalculateOff;

			// The "Next " prefix moves the week forward by seven days and is stripped, so the
			// remaining day name is matched by the switch below.
			if (ClickedLink.Text.StartsWith("Next "))
			{
				Monday = Monday.AddDays(7);
				DayNameToCalculateOff = ClickedLink.Text.Substring(5); //Remove next from the day name
			}
			else
			{
				DayNameToCalculateOff = ClickedLink.Text;
			}

			switch (DayNameToCalculateOff)
			{
				case "Today":
					NewDay = DaysSinceMonday;
					break;
				case "Tomorrow":
					NewDay = DaysSinceMonday + 1;
					break;
				case "Yesterday":
					// On a Monday this gives -1, which lands on the Sunday before this week's
					// Monday.
					NewDay = DaysSinceMonday - 1;
					break;
				case "Monday":
					NewDay = 0;
					break;
				case "Tuesday":
					NewDay = 1;
					break;
				case "Wednesday":
					NewDay = 2;
					break;
				case "Thursday":
					NewDay = 3;
					break;
				case "Friday":
					NewDay = 4;
					break;
				case "Saturday":
					NewDay = 5;
					break;
				case "Sunday":
					NewDay = 6;
					break;
			}

			// Taking .Date drops the two hours added above. Any link text the switch does not
			// match leaves NewDay at 0, so the date falls on Monday.
			DatePickerCtr.Value = Monday.AddDays(NewDay).Date;
		}

		private void NoTimeLink_Click(object sender, EventArgs e)
		{
			// Keeps the picker's date part and sets the time of day to 00:00.
			TimePickerCtr.Value = TimePickerCtr.Value.Date;
		}

		private void PickDateDlg_Load(object sender, EventArgs e)
		{
			this.DoEvents = false;
			switch (PickType)
			{
				case PickTypeEnum.Both:
					DatePanel.Visible = true;
					TimePanel.Visible = true;
					DatePickerCtr.Value = TheValue;
					TimePickerCtr.Value = TheValue;
					// In Both mode the time panel is stacked directly below the date panel.
					TimePanel.Top = DatePanel.Bottom;
					DatePickerCtr.Focus();
					break;
				case PickTypeEnum.Date:
					DatePanel.Visible = true;
					TimePanel.Visible = false;
					DatePickerCtr.Value = TheValue;
					DatePickerCtr.Focus();
					break;
				case PickTypeEnum.Time:
					DatePanel.Visible = false;
					TimePanel.Visible = true;
					// With the date panel hidden, the time panel moves up into its place.
					TimePanel.Top = DatePanel.Top;
					TimePickerCtr.Value = TheValue;
					TimePickerCtr.Focus();
					break;
			}
			this.DoEvents = true;
		}

		private void PickDateDlg_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Runs on every close, including a cancel, so Date always reflects the pickers
			// afterwards.
			switch (PickType)
			{
				case PickTypeEnum.Date:
					//Set the date that was selected on this form
					this.TheValue = DatePickerCtr.Value.Date;
					break;
				case PickTypeEnum.Time:
					// Keeps the time picker's own date part, which Load set from TheValue.
					this.TheValue = TimePickerCtr.Value;
					break;
				case PickTypeEnum.Both:
					//Set the date that was selected on this form
					this.TheValue = (DatePickerCtr.Value.Date).Add(TimePickerCtr.Value.TimeOfDay);
					break;
			}
		}

		/// <summary>
		/// Dispose
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.DatePickerCtr = new System.Windows.Forms.DateTimePicker();
            this.YesterdayOnlyLink = new System.Windows.Forms.LinkLabel();
            this.TodayLink = new System.Windows.Forms.LinkLabel();
            this.TomorrowOnlyLink = new System.Windows.Forms.LinkLabel();
            this.DatePanel = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.TimePanel = new System.Windows.Forms.Panel();
            this.NoTimeLink = new System.Windows.Forms.LinkLabel();
            this.TimePickerCtr = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.DatePanel.SuspendLayout();
            this.TimePanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // DatePickerCtr
            // 
            this.DatePickerCtr.CustomFormat = "MM/dd/yyyy";
            this.DatePickerCtr.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.DatePickerCtr.Location = new System.Drawing.Point(11, 23);
            this.DatePickerCtr.Name = "DatePickerCtr";
            this.DatePickerCtr.Size = new System.Drawing.Size(196, 26);
            this.DatePickerCtr.TabIndex = 0;
            this.DatePickerCtr.ValueChanged += new System.EventHandler(this.PickerCtr_ValueChanged);
            // 
            // YesterdayOnlyLink
            // 
            this.YesterdayOnlyLink.Location = new System.Drawing.Point(11, 54);
            this.YesterdayOnlyLink.Name = "YesterdayOnlyLink";
            this.YesterdayOnlyLink.Size = new System.Drawing.Size(97, 17);
            this.YesterdayOnlyLink.TabIndex = 1;
            this.YesterdayOnlyLink.Text = "Yesterday";
            this.YesterdayOnlyLink.Click += new System.EventHandler(this.QuickDateLink_Clicked);
            // 
            // TodayLink
            // 
            this.TodayLink.Location = new System.Drawing.Point(12, 75);
            this.TodayLink.Name = "TodayLink";
            this.TodayLink.Size = new System.Drawing.Size(58, 17);
            this.TodayLink.TabIndex = 2;
            this.TodayLink.Text = "Today";
            this.TodayLink.Click += new System.EventHandler(this.QuickDateLink_Clicked);
            // 
            // TomorrowOnlyLink
            // 
            this.TomorrowOnlyLink.Location = new System.Drawing.Point(12, 96);
            this.TomorrowOnlyLink.Name = "TomorrowOnlyLink";
            this.TomorrowOnlyLink.Size = new System.Drawing.Size(108, 17);
            this.TomorrowOnlyLink.TabIndex = 3;
            this.TomorrowOnlyLink.Text = "Tomorrow";
            this.TomorrowOnlyLink.Click += new System.EventHandler(this.QuickDateLink_Clicked);
            // 
            // DatePanel
            // 
            this.DatePanel.Controls.Add(this.DatePickerCtr);
            this.DatePanel.Controls.Add(this.label1);
            this.DatePanel.Controls.Add(this.YesterdayOnlyLink);
            this.DatePanel.Controls.Add(this.TomorrowOnlyLink);
            this.DatePanel.Controls.Add(this.TodayLink);
            this.DatePanel.Location = new System.Drawing.Point(0, 1);
            this.DatePanel.Name = "DatePanel";
            this.DatePanel.Size = new System.Drawing.Size(240, 127);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(8, 3);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(39, 17);
            this.label1.Text = "Date";
            // 
            // TimePanel
            // 
            this.TimePanel.Controls.Add(this.NoTimeLink);
            this.TimePanel.Controls.Add(this.TimePickerCtr);
            this.TimePanel.Controls.Add(this.label2);
            this.TimePanel.Location = new System.Drawing.Point(0, 128);
            this.TimePanel.Name = "TimePanel";
            this.TimePanel.Size = new System.Drawing.Size(240, 78);
            // 
            // NoTimeLink
            // 
            this.NoTimeLink.Location = new System.Drawing.Point(150, 13);
            this.NoTimeLink.Name = "NoTimeLink";
            this.NoTimeLink.Size = new System.Drawing.Size(87, 48);
            this.NoTimeLink.TabIndex = 0;
            this.NoTimeLink.Text = "No time / midnight";
            this.NoTimeLink.Click += new System.EventHandler(this.NoTimeLink_Click);
            // 
            // TimePickerCtr
            // 
            this.TimePickerCtr.Format = System.Windows.Forms.DateTimePickerFormat.Time;
            this.TimePickerCtr.Location = new System.Drawing.Point(11, 22);
            this.TimePickerCtr.Name = "TimePickerCtr";
            this.TimePickerCtr.ShowUpDown = true;
            this.TimePickerCtr.Size = new System.Drawing.Size(133, 26);
            this.TimePickerCtr.TabIndex = 0;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(8, 3);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(39, 17);
            this.label2.Text = "Time";
            // 
            // PickDateDlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.Controls.Add(this.TimePanel);
            this.Controls.Add(this.DatePanel);
            this.MaximizeBox = false;
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "PickDateDlg";
            this.Text = "Pick a date";
            this.Closing += new System.ComponentModel.CancelEventHandler(this.PickDateDlg_Closing);
            this.Load += new System.EventHandler(this.PickDateDlg_Load);
            this.DatePanel.ResumeLayout(false);
            this.TimePanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
