/*
 * Lets the user choose a delay of 0 to 3600 seconds in a spin box and exposes it as Delay; OK
 * closes with DialogResult.OK.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ResetPro
{
	/// <summary>
	/// Picks the delay before the action, in seconds.
	/// </summary>
	public class DelayForm : System.Windows.Forms.Form
	{
		#region Private members
		private System.Windows.Forms.Label labelDelay;
		private System.Windows.Forms.NumericUpDown numericUpDownDelay;
		private System.Windows.Forms.Label labelSec;
		private System.Windows.Forms.Button buttonOK;
		#endregion

		#region ctor
		public DelayForm()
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
			this.labelDelay = new System.Windows.Forms.Label();
			this.numericUpDownDelay = new System.Windows.Forms.NumericUpDown();
			this.labelSec = new System.Windows.Forms.Label();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelDelay
			// 
			this.labelDelay.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelDelay.Location = new System.Drawing.Point(8, 26);
			this.labelDelay.Name = "labelDelay";
			this.labelDelay.Size = new System.Drawing.Size(89, 20);
			this.labelDelay.Text = "Delay";
			// 
			// numericUpDownDelay
			// 
			this.numericUpDownDelay.Location = new System.Drawing.Point(97, 26);
			this.numericUpDownDelay.Maximum = new decimal(3600);
			this.numericUpDownDelay.Name = "numericUpDownDelay";
			this.numericUpDownDelay.Size = new System.Drawing.Size(60, 22);
			this.numericUpDownDelay.TabIndex = 1;
			// 
			// labelSec
			// 
			this.labelSec.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelSec.Location = new System.Drawing.Point(165, 26);
			this.labelSec.Name = "labelSec";
			this.labelSec.Size = new System.Drawing.Size(70, 20);
			this.labelSec.Text = "seconds";
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonOK.Location = new System.Drawing.Point(68, 64);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(96, 32);
			this.buttonOK.TabIndex = 2;
			this.buttonOK.Text = "OK";
			// 
			// DelayForm
			// 
			this.AcceptButton = this.buttonOK;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(240, 110);
			this.Controls.Add(this.labelDelay);
			this.Controls.Add(this.numericUpDownDelay);
			this.Controls.Add(this.labelSec);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "DelayForm";
			this.Text = "Delayed Reset";
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The delay chosen, in seconds (0: no delay).
		/// </summary>
		public int Delay
		{
			// The box keeps its default Minimum of 0 and a Maximum of 3600, so the cast to int
			// always fits.
			get { return (int)numericUpDownDelay.Value; }
		}
	}
}
