/*
 * Lets the user pick a date and a time of day and returns them joined in ResetDT, where
 * DateTime.MinValue means none. Setting ResetDT before showing fills both pickers. OK joins them,
 * Clear sets MinValue, and both close the form. Closing by other means keeps whatever ResetDT was
 * set to.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ResetPro
{
	/// <summary>
	/// Picks the date and time of the action.
	/// </summary>
	public class DateTimeForm : System.Windows.Forms.Form
	{
		#region Private members
		private System.Windows.Forms.Label labelDate;
		private System.Windows.Forms.DateTimePicker dateTimePickerDate;
		private System.Windows.Forms.Label labelTime;
		private System.Windows.Forms.DateTimePicker dateTimePickerTime;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonClear;

		private DateTime m_dtReset = DateTime.MinValue; //system reset date/time
		#endregion

		#region ctor
		public DateTimeForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelDate = new System.Windows.Forms.Label();
			this.dateTimePickerDate = new System.Windows.Forms.DateTimePicker();
			this.labelTime = new System.Windows.Forms.Label();
			this.dateTimePickerTime = new System.Windows.Forms.DateTimePicker();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonClear = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDate
			// 
			this.labelDate.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelDate.Location = new System.Drawing.Point(8, 26);
			this.labelDate.Name = "labelDate";
			this.labelDate.Size = new System.Drawing.Size(56, 20);
			this.labelDate.Text = "Date:";
			// 
			// dateTimePickerDate
			// 
			this.dateTimePickerDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dateTimePickerDate.Location = new System.Drawing.Point(64, 26);
			this.dateTimePickerDate.Name = "dateTimePickerDate";
			this.dateTimePickerDate.Size = new System.Drawing.Size(120, 22);
			this.dateTimePickerDate.TabIndex = 1;
			// 
			// labelTime
			// 
			this.labelTime.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelTime.Location = new System.Drawing.Point(8, 56);
			this.labelTime.Name = "labelTime";
			this.labelTime.Size = new System.Drawing.Size(56, 20);
			this.labelTime.Text = "Time:";
			// 
			// dateTimePickerTime
			// 
			this.dateTimePickerTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dateTimePickerTime.Location = new System.Drawing.Point(64, 56);
			this.dateTimePickerTime.Name = "dateTimePickerTime";
			this.dateTimePickerTime.ShowUpDown = true;
			this.dateTimePickerTime.Size = new System.Drawing.Size(120, 22);
			this.dateTimePickerTime.TabIndex = 2;
			// 
			// buttonOK
			// 
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonOK.Location = new System.Drawing.Point(16, 96);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(96, 32);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonClear
			// 
			this.buttonClear.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonClear.Location = new System.Drawing.Point(128, 96);
			this.buttonClear.Name = "buttonClear";
			this.buttonClear.Size = new System.Drawing.Size(96, 32);
			this.buttonClear.TabIndex = 4;
			this.buttonClear.Text = "Clear";
			this.buttonClear.Click += new System.EventHandler(this.buttonClear_Click);
			// 
			// DateTimeForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(240, 140);
			this.Controls.Add(this.labelDate);
			this.Controls.Add(this.dateTimePickerDate);
			this.Controls.Add(this.labelTime);
			this.Controls.Add(this.dateTimePickerTime);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonClear);
			this.MinimizeBox = false;
			this.Name = "DateTimeForm";
			this.Text = "Date/Time Reset";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The date and time of the action (DateTime.MinValue: none).
		/// </summary>
		public DateTime ResetDT
		{
			get { return m_dtReset; }
			set
			{
				m_dtReset = value;
				// The pickers can't usefully show MinValue, so they show the current time while
				// ResetDT itself stays MinValue until OK.
				dateTimePickerDate.Value = dateTimePickerTime.Value = ( value == DateTime.MinValue ) ? DateTime.Now : value;
			}
		}

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			// Only the date part of one picker and the time of day of the other count, so day D
			// with 14:30:15 gives D at 14:30:15.
			m_dtReset = dateTimePickerDate.Value.Date + dateTimePickerTime.Value.TimeOfDay;
			this.Close();
		}

		private void buttonClear_Click(object sender, System.EventArgs e)
		{
			m_dtReset = DateTime.MinValue;
			this.Close();
		}
	}
}
