/*
 * A dialog for editing a TimeTableSettingsCollection, where each list row's Tag holds one
 * TimeTableSettings object. Selecting a row loads its days and time range into the checkboxes and
 * text boxes. Later edits are written straight into that object, and the row's text is refreshed.
 * Add, Remove and Clear change the collection itself, so all edits are already in place when OK or
 * Cancel sets DialogResult. Days are stored as a string of digits '1' (Sunday) to '7' (Saturday),
 * matching the order of the checkbox array built on Load.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using EtiVo.Service.Management;

namespace EtiVo.Service.UI {
	/// <summary>
	/// Summary description for TimeTableForm.
	/// </summary>
	public class TimeTableForm : Form {
		// The config writer and time table settings(from the server configuration)
		private ConfigWriter m_writer;
		private TimeTableSettingsCollection m_timeTable;

		// The currently selected timetable
		private ListViewItem m_currentTimeTable;

		// The array of checkboxes representing the days of the week
		// Used to update the current timetable's representation <--> checkbox repesentation
		private CheckBox[] m_daysCheckboxes;

		private System.Windows.Forms.ColumnHeader tableDaysColumn;
		private System.Windows.Forms.ColumnHeader tableTimeHeader;
		private System.Windows.Forms.CheckBox sundayCheckbox;
		private System.Windows.Forms.CheckBox saturdayCheckbox;
		private System.Windows.Forms.CheckBox fridayCheckbox;
		private System.Windows.Forms.CheckBox thursdayCheckbox;
		private System.Windows.Forms.CheckBox WednesdayCheckbox;
		private System.Windows.Forms.CheckBox tuesdayCheckbox;
		private System.Windows.Forms.CheckBox mondayCheckbox;
		private System.Windows.Forms.TextBox fromTextbox;
		private System.Windows.Forms.TextBox toTextbox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ListView timeList;
		private System.Windows.Forms.Button addTimetableButton;
		private System.Windows.Forms.Button removeTimetableButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button clearButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Only keeps references to the collection and writer. The list is filled later, on Load,
		/// because that is where m_daysCheckboxes is built.
		/// </summary>
		public TimeTableForm(TimeTableSettingsCollection s, ConfigWriter writer) {
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			// Set the config writer & time table settings
			m_writer = writer;
			m_timeTable = s;
			
			Utils.TurnFlat(this);
		}

		protected override void Dispose(bool disposing) {
			if( disposing ) {
				if( components != null )
					components.Dispose();
			}
			base.Dispose(disposing);
		}
		
		#region Windows Form Designer generated code
		private void InitializeComponent() {
            this.timeList = new System.Windows.Forms.ListView();
            this.tableDaysColumn = new System.Windows.Forms.ColumnHeader();
            this.tableTimeHeader = new System.Windows.Forms.ColumnHeader();
            this.sundayCheckbox = new System.Windows.Forms.CheckBox();
            this.saturdayCheckbox = new System.Windows.Forms.CheckBox();
            this.fridayCheckbox = new System.Windows.Forms.CheckBox();
            this.thursdayCheckbox = new System.Windows.Forms.CheckBox();
            this.WednesdayCheckbox = new System.Windows.Forms.CheckBox();
            this.tuesdayCheckbox = new System.Windows.Forms.CheckBox();
            this.mondayCheckbox = new System.Windows.Forms.CheckBox();
            this.fromTextbox = new System.Windows.Forms.TextBox();
            this.toTextbox = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.addTimetableButton = new System.Windows.Forms.Button();
            this.removeTimetableButton = new System.Windows.Forms.Button();
            this.clearButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // timeList
            // 
            this.timeList.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.tableDaysColumn,
            this.tableTimeHeader});
            this.timeList.FullRowSelect = true;
            this.timeList.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.timeList.HideSelection = false;
            this.timeList.Location = new System.Drawing.Point(8, 16);
            this.timeList.Name = "timeList";
            this.timeList.Size = new System.Drawing.Size(352, 136);
            this.timeList.TabIndex = 0;
            this.timeList.View = System.Windows.Forms.View.Details;
            this.timeList.SelectedIndexChanged += new System.EventHandler(this.timeList_SelectedIndexChanged);
            // 
            // tableDaysColumn
            // 
            this.tableDaysColumn.Text = "Days";
            this.tableDaysColumn.Width = 235;
            // 
            // tableTimeHeader
            // 
            this.tableTimeHeader.Text = "Time range";
            this.tableTimeHeader.Width = 91;
            // 
            // sundayCheckbox
            // 
            this.sundayCheckbox.Location = new System.Drawing.Point(16, 192);
            this.sundayCheckbox.Name = "sundayCheckbox";
            this.sundayCheckbox.Size = new System.Drawing.Size(72, 16);
            this.sundayCheckbox.TabIndex = 4;
            this.sundayCheckbox.Text = "&Sunday";
            this.sundayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // saturdayCheckbox
            // 
            this.saturdayCheckbox.Location = new System.Drawing.Point(16, 288);
            this.saturdayCheckbox.Name = "saturdayCheckbox";
            this.saturdayCheckbox.Size = new System.Drawing.Size(72, 16);
            this.saturdayCheckbox.TabIndex = 10;
            this.saturdayCheckbox.Text = "S&aturday";
            this.saturdayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // fridayCheckbox
            // 
            this.fridayCheckbox.Location = new System.Drawing.Point(16, 272);
            this.fridayCheckbox.Name = "fridayCheckbox";
            this.fridayCheckbox.Size = new System.Drawing.Size(72, 16);
            this.fridayCheckbox.TabIndex = 9;
            this.fridayCheckbox.Text = "&Friday";
            this.fridayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // thursdayCheckbox
            // 
            this.thursdayCheckbox.Location = new System.Drawing.Point(16, 256);
            this.thursdayCheckbox.Name = "thursdayCheckbox";
            this.thursdayCheckbox.Size = new System.Drawing.Size(72, 16);
            this.thursdayCheckbox.TabIndex = 8;
            this.thursdayCheckbox.Text = "T&hursday";
            this.thursdayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // WednesdayCheckbox
            // 
            this.WednesdayCheckbox.Location = new System.Drawing.Point(16, 240);
            this.WednesdayCheckbox.Name = "WednesdayCheckbox";
            this.WednesdayCheckbox.Size = new System.Drawing.Size(96, 16);
            this.WednesdayCheckbox.TabIndex = 7;
            this.WednesdayCheckbox.Text = "&Wednesday";
            this.WednesdayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // tuesdayCheckbox
            // 
            this.tuesdayCheckbox.Location = new System.Drawing.Point(16, 224);
            this.tuesdayCheckbox.Name = "tuesdayCheckbox";
            this.tuesdayCheckbox.Size = new System.Drawing.Size(72, 16);
            this.tuesdayCheckbox.TabIndex = 6;
            this.tuesdayCheckbox.Text = "&Tuesday";
            this.tuesdayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // mondayCheckbox
            // 
            this.mondayCheckbox.Location = new System.Drawing.Point(16, 208);
            this.mondayCheckbox.Name = "mondayCheckbox";
            this.mondayCheckbox.Size = new System.Drawing.Size(72, 16);
            this.mondayCheckbox.TabIndex = 5;
            this.mondayCheckbox.Text = "&Monday";
            this.mondayCheckbox.Click += new System.EventHandler(this.UpdateDays);
            // 
            // fromTextbox
            // 
            this.fromTextbox.Location = new System.Drawing.Point(192, 200);
            this.fromTextbox.Name = "fromTextbox";
            this.fromTextbox.Size = new System.Drawing.Size(104, 20);
            this.fromTextbox.TabIndex = 12;
            this.fromTextbox.Text = "";
            this.fromTextbox.Validating += new CancelEventHandler(this.ValidateHour);
            this.fromTextbox.TextChanged += new System.EventHandler(this.fromTextbox_TextChanged);
            // 
            // toTextbox
            // 
            this.toTextbox.Location = new System.Drawing.Point(192, 232);
            this.toTextbox.Name = "toTextbox";
            this.toTextbox.Size = new System.Drawing.Size(104, 20);
            this.toTextbox.TabIndex = 14;
            this.toTextbox.Text = "";
            this.toTextbox.Validating += new CancelEventHandler(this.ValidateHour);
            this.toTextbox.TextChanged += new System.EventHandler(this.toTextbox_TextChanged);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(112, 200);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(72, 16);
            this.label1.TabIndex = 11;
            this.label1.Text = "From T&ime:";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(128, 232);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(56, 16);
            this.label2.TabIndex = 13;
            this.label2.Text = "To tim&e:";
            this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // okButton
            // 
            this.okButton.Location = new System.Drawing.Point(288, 296);
            this.okButton.Name = "okButton";
            this.okButton.Size = new System.Drawing.Size(72, 24);
            this.okButton.TabIndex = 16;
            this.okButton.Text = "OK";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(200, 296);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(72, 24);
            this.cancelButton.TabIndex = 15;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // addTimetableButton
            // 
            this.addTimetableButton.Location = new System.Drawing.Point(8, 160);
            this.addTimetableButton.Name = "addTimetableButton";
            this.addTimetableButton.Size = new System.Drawing.Size(88, 24);
            this.addTimetableButton.TabIndex = 1;
            this.addTimetableButton.Text = "A&dd";
            this.addTimetableButton.Click += new System.EventHandler(this.addTimetableButton_Click);
            // 
            // removeTimetableButton
            // 
            this.removeTimetableButton.Location = new System.Drawing.Point(104, 160);
            this.removeTimetableButton.Name = "removeTimetableButton";
            this.removeTimetableButton.Size = new System.Drawing.Size(88, 24);
            this.removeTimetableButton.TabIndex = 2;
            this.removeTimetableButton.Text = "&Remove";
            this.removeTimetableButton.Click += new System.EventHandler(this.removeTimetableButton_Click);
            // 
            // clearButton
            // 
            this.clearButton.Location = new System.Drawing.Point(280, 160);
            this.clearButton.Name = "clearButton";
            this.clearButton.Size = new System.Drawing.Size(80, 24);
            this.clearButton.TabIndex = 3;
            this.clearButton.Text = "&Clear";
            this.clearButton.Click += new System.EventHandler(this.clearButton_Click);
            // 
            // TimeTableForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(370, 328);
            this.Controls.Add(this.clearButton);
            this.Controls.Add(this.removeTimetableButton);
            this.Controls.Add(this.addTimetableButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.toTextbox);
            this.Controls.Add(this.fromTextbox);
            this.Controls.Add(this.mondayCheckbox);
            this.Controls.Add(this.tuesdayCheckbox);
            this.Controls.Add(this.WednesdayCheckbox);
            this.Controls.Add(this.thursdayCheckbox);
            this.Controls.Add(this.fridayCheckbox);
            this.Controls.Add(this.saturdayCheckbox);
            this.Controls.Add(this.sundayCheckbox);
            this.Controls.Add(this.timeList);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "TimeTableForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Time Table";
            this.Load += new System.EventHandler(this.TimeTableForm_Load);
            this.ResumeLayout(false);

        }
		#endregion

		// Form load; initialize the list of time tables
		private void TimeTableForm_Load(object sender, System.EventArgs e) {
			// Initialize the checkboxes array
			m_daysCheckboxes = 
				new CheckBox[7] { 
									sundayCheckbox,
									mondayCheckbox,
									tuesdayCheckbox,
									WednesdayCheckbox,
									thursdayCheckbox,
									fridayCheckbox,
									saturdayCheckbox
								};
			// This must come after the array is built, because FillTimeTableList ends in
			// SetCurrentTimeTable(null), which loops over m_daysCheckboxes.
			FillTimeTableList();
		}

		// Fill the list with the time table entries
		private void FillTimeTableList() {
			// Clearing first lets the Clear button reuse this method for a full rebuild. Passing
			// null at the end leaves nothing selected and the inputs disabled and empty.
			timeList.Items.Clear();
			foreach (TimeTableSettings t in m_timeTable) {
				AddTimeTable(t);
			}
			this.SetCurrentTimeTable(null);
		}

		// Get a readable representation of the selected time table's days
		private string GetReadableDays (TimeTableSettings s) {
			// Each known digit appends an abbreviation and sets bit (digit - 1). For example, "17"
			// gives "Sun,Sat" with mask 1|64 = 65. A duplicate such as "11" lists Sun twice but
			// sets only bit 1.
			int daysMask = 0;
			string ret = String.Empty;
			foreach (char c in s.Days) {
				if (ret.Length > 0)
					ret += ",";

				switch (c) {
					case '1':
						ret += "Sun";
						break;
					case '2':
						ret += "Mon";
						break;
					case '3':
						ret += "Tue";
						break;
					case '4':
						ret += "Wed";
						break;
					case '5':
						ret += "Thu";
						break;
					case '6':
						ret += "Fri";
						break;
					case '7':
						ret += "Sat";
						break;
					default:
						continue;
				}

				// For example, '4' gives 1 << 3 = 8, the Wednesday bit.
				int mask = 1 << (c - '1');
				daysMask = daysMask | mask;
			}

			// If day mask shows  all 7 bits on (127 = 01111111), there's 
			// common practice to put [All days] rather then list the 7 days
			if (daysMask == 127)
				ret = "[All days]";

			// If day mask is empty (0), put [No days selected] 
			else if (Utils.IsNullOrEmpty(ret))
				ret = "[No days selected]";

			return ret;
		}

		// Get a readable representation of the seletec time table's time range
		private string GetReadableTime(TimeTableSettings s) {

			// Only an exact match of both ends to the full range is shown as "[All day long]"; any
			// other range is printed as times.
			TimeSpan min = TimeTableSettings.MinValue;
			TimeSpan max = TimeTableSettings.MaxValue;

			if (s.From == min && max == s.To) {
				return "[All day long]";
			}

			// Adding the span to DateTime.MinValue turns it into a time of day that can be
			// formatted. For example, 9h30m prints as "09:30".
			DateTime fromTime = DateTime.MinValue + s.From;
			DateTime toTime = DateTime.MinValue + s.To;

			// Print in 24-hour format (22:00)
			return String.Format("{0} - {1}", fromTime.ToString("HH:mm"), toTime.ToString("HH:mm"));
		}

		// Add time table to the UI
		private ListViewItem AddTimeTable(TimeTableSettings s) {
			ListViewItem newItem =
				new ListViewItem(
				new string[2]
					{
						GetReadableDays(s),
						GetReadableTime(s)
					});

			// The Tag is the only link from a row back to its settings object; every handler below
			// casts it back.
			newItem.Tag = s;
			timeList.Items.Add(newItem);
			return newItem;
		}

		// Current selected timetable item has changed
		private void SetCurrentTimeTable(ListViewItem item) {
			// Sets the current timetable
			m_currentTimeTable = null;
			
			// Enable/Disable days checkboxes
			foreach (CheckBox c in m_daysCheckboxes) {
				c.Enabled = item != null;
				// Setting Checked from code does not run UpdateDays, because that handler is wired
				// to Click rather than CheckedChanged.
				c.Checked = false;
			}

			// Enable/Disable remove button
			this.removeTimetableButton.Enabled = item != null;

			// Enable/Disable time range fields
			this.fromTextbox.Enabled = item != null;
			this.toTextbox.Enabled = item != null;

			// These assignments raise TextChanged. m_currentTimeTable was set to null above, so
			// the handlers do nothing and the previously selected entry is not overwritten.
			this.fromTextbox.Text = "";
			this.toTextbox.Text = "";

			if (item != null) {
				TimeTableSettings s = (TimeTableSettings) item.Tag;
				this.fromTextbox.Text = TimeTableSettings.TimeSpanToString(s.From);
				this.toTextbox.Text = TimeTableSettings.TimeSpanToString(s.To);

				foreach (char c in s.Days) {
					// For example, '3' gives index 2, the Tuesday checkbox. Characters outside
					// '1'..'7' are ignored.
					int dayIndex = c - '1';
					if ((dayIndex >= 0) && (dayIndex < 7)) {
						m_daysCheckboxes[dayIndex].Checked = true;
					}
				}
			}

			// Assigned only after every control is loaded, so that the TextChanged events from
			// loading do not write back into the settings.
			m_currentTimeTable = item;
		}

		// Update selected timetable days
		private void UpdateDays(object source, EventArgs e) {
			if (m_currentTimeTable != null) {
				TimeTableSettings s = (TimeTableSettings) m_currentTimeTable.Tag;
				string days = "";

				// Days is rebuilt from scratch in ascending order. For example, Sunday and Friday
				// checked gives "16". Text sets only the first column.
				for (int i = 0; i < m_daysCheckboxes.Length; i++) {
					if (m_daysCheckboxes[i].Checked) {
						days += (char) (i + '1');
					}
				}

				s.Days = days; 
				m_currentTimeTable.Text = GetReadableDays(s);
			}
		}

		// Add button has been pressed; create a new time table item
		private void addTimetableButton_Click(object sender, System.EventArgs e) {
			// Create new entry
			TimeTableSettings s =  m_timeTable.Add();
			// New entries default to all seven days.
			s.Days = "1234567";
			
			// Add to UI
			ListViewItem newItem = AddTimeTable(s);
			// Selecting the row raises SelectedIndexChanged, which loads the new entry into the
			// inputs.
			newItem.Selected = true;
		}
		
		// A new timetable item has been selected, update the UI accordingly
		private void timeList_SelectedIndexChanged(object sender, System.EventArgs e) {
			ListViewItem newItem = null;

			// Only the first selected row is edited; with no selection the inputs are disabled.
			if (this.timeList.SelectedItems.Count > 0) {
				newItem = this.timeList.SelectedItems[0];
			}

			this.SetCurrentTimeTable(newItem);
		}

		// Validate text box of the time entry
		private void ValidateHour(object sender, CancelEventArgs e) {
			TextBox textbox = (TextBox) sender;
			// An empty box passes validation with no further checks.
			if (Utils.IsNullOrEmpty(textbox.Text))
				return;

			try {
				TimeTableSettings.StringToTimeSpan(textbox.Text);
			}
			catch {
				// Cancelling the Validating event keeps focus in the box. The order check below
				// still runs afterwards.
				MessageBox.Show(this, "Time needs to be in the form of hh:mm (i.e. 15:33 for 3:33 PM)");
				e.Cancel = true;
			}

			try {
				// The check fails when To is at or before From; for example, 13:00 - 13:00 is
				// rejected. If either box does not parse, the exception is swallowed and the order
				// is not checked.
				TimeSpan to = TimeTableSettings.StringToTimeSpan(this.toTextbox.Text);
				TimeSpan from = TimeTableSettings.StringToTimeSpan(this.fromTextbox.Text);
				if (to <= from) {
					MessageBox.Show(this, "The 'From time' field needs to be before the 'To time' field (So if 'From time' is set to 13:00, 'From time' has to be anything 00:00 to 12:59)");
					e.Cancel = true;
				}
			}
			catch {

			}
		}

		// Update UI on textbox change - from
		private void fromTextbox_TextChanged(object sender, System.EventArgs e) {
			if (m_currentTimeTable != null) {
				TimeTableSettings s = (TimeTableSettings) m_currentTimeTable.Tag;

				// This runs on every keystroke. If parsing throws, From and the row text keep
				// their previous values.
				try {
					s.From = 
						TimeTableSettings.StringToTimeSpan(
						this.fromTextbox.Text);
					m_currentTimeTable.SubItems[1].Text = GetReadableTime(s);
				}
				catch {

				}
			}	
		}
	
		// Update UI on textbox change - to
		private void toTextbox_TextChanged(object sender, System.EventArgs e) {
			if (m_currentTimeTable != null) {
				TimeTableSettings s = (TimeTableSettings) m_currentTimeTable.Tag;

				try {
					// Same as the From handler, but updates To. Both refresh the second column
					// through GetReadableTime.
					s.To = 
						TimeTableSettings.StringToTimeSpan(
						this.toTextbox.Text);
					m_currentTimeTable.SubItems[1].Text = GetReadableTime(s);
				}
				catch {

				}
			}
		}

		// Remove the selected time table
		private void removeTimetableButton_Click(object sender, System.EventArgs e) {
			if (m_currentTimeTable != null) {
				TimeTableSettings s = (TimeTableSettings) m_currentTimeTable.Tag;

				// The entry is removed from both the collection and the list, so the two stay in
				// step.
				m_timeTable.Remove(s);
				this.timeList.Items.Remove(m_currentTimeTable);
			}
		}

		// Clear time table
		private void clearButton_Click(object sender, System.EventArgs e) {
			// Empties the collection, then rebuilds the list, which ends with no selection.
			m_timeTable.Clear();
			FillTimeTableList();
		}

		// OK - accept changes
		private void okButton_Click(object sender, System.EventArgs e) {
			// Setting DialogResult closes a modal form. The edits were already applied to the
			// collection while they were made.
			this.DialogResult = DialogResult.OK;
		}

		// CANCEL - reject changes
		private void cancelButton_Click(object sender, System.EventArgs e) {
			// The changes made in this dialog are not undone here; only the result reported to the
			// caller differs.
			this.DialogResult = DialogResult.Cancel;
		}



	}
}
