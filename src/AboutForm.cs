/*
 * Shows whether the program is registered or on trial and, on trial, how many of 10 restarts
 * remain. A code typed in goes to RegistrationService.Register. Only the answer "SUCCESS" rewrites
 * the licence list to the licence file, sets Registered and closes the form. The caller passes the
 * list and file path to the constructor and sets Registered before the form loads, because Load
 * reads it to choose the label text and to hide the code controls.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.IO;

namespace ResetPro
{
	/// <summary>
	/// Shows the product and its licence state, and takes a registration code.
	/// </summary>
	public class AboutForm : System.Windows.Forms.Form
	{
		#region Private members
		private System.Windows.Forms.Label labelProduct;
		private System.Windows.Forms.Label labelCopyright;
		private System.Windows.Forms.Label labelLicence;
		private System.Windows.Forms.Label labelCode;
		private System.Windows.Forms.TextBox textBoxCode;
		private System.Windows.Forms.Button buttonRegister;
		private System.Windows.Forms.Button buttonOK;

		private bool isRegistred = false;
		/// <summary>
		/// Entry 0 holds the restart count as a decimal string while on trial, and is replaced by
		/// the service's answer on registration.
		/// </summary>
		private ArrayList licData; //license information
		private string licFile;
		#endregion

		#region ctor
		public AboutForm(ArrayList licData, string licFile)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.licData = licData;
			this.licFile = licFile;
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelProduct = new System.Windows.Forms.Label();
			this.labelCopyright = new System.Windows.Forms.Label();
			this.labelLicence = new System.Windows.Forms.Label();
			this.labelCode = new System.Windows.Forms.Label();
			this.textBoxCode = new System.Windows.Forms.TextBox();
			this.buttonRegister = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelProduct
			// 
			this.labelProduct.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelProduct.Location = new System.Drawing.Point(4, 8);
			this.labelProduct.Name = "labelProduct";
			this.labelProduct.Size = new System.Drawing.Size(224, 20);
			this.labelProduct.Text = "Reset Pro 1.4";
			this.labelProduct.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelCopyright
			// 
			this.labelCopyright.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular);
			this.labelCopyright.Location = new System.Drawing.Point(4, 30);
			this.labelCopyright.Name = "labelCopyright";
			this.labelCopyright.Size = new System.Drawing.Size(224, 16);
			this.labelCopyright.Text = "(C) 2007 by Example Software Ltd.";
			this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelLicence
			// 
			this.labelLicence.Location = new System.Drawing.Point(4, 56);
			this.labelLicence.Name = "labelLicence";
			this.labelLicence.Size = new System.Drawing.Size(224, 16);
			this.labelLicence.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// labelCode
			// 
			this.labelCode.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.labelCode.Location = new System.Drawing.Point(8, 84);
			this.labelCode.Name = "labelCode";
			this.labelCode.Size = new System.Drawing.Size(120, 20);
			this.labelCode.Text = "Registration code:";
			// 
			// textBoxCode
			// 
			this.textBoxCode.Location = new System.Drawing.Point(8, 104);
			this.textBoxCode.Name = "textBoxCode";
			this.textBoxCode.Size = new System.Drawing.Size(224, 21);
			this.textBoxCode.TabIndex = 1;
			// 
			// buttonRegister
			// 
			this.buttonRegister.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonRegister.Location = new System.Drawing.Point(16, 136);
			this.buttonRegister.Name = "buttonRegister";
			this.buttonRegister.Size = new System.Drawing.Size(96, 32);
			this.buttonRegister.TabIndex = 2;
			this.buttonRegister.Text = "Register";
			this.buttonRegister.Click += new System.EventHandler(this.buttonRegister_Click);
			// 
			// buttonOK
			// 
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonOK.Location = new System.Drawing.Point(128, 136);
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Size = new System.Drawing.Size(96, 32);
			this.buttonOK.TabIndex = 3;
			this.buttonOK.Text = "OK";
			// 
			// AboutForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Gainsboro;
			this.ClientSize = new System.Drawing.Size(240, 180);
			this.Controls.Add(this.labelProduct);
			this.Controls.Add(this.labelCopyright);
			this.Controls.Add(this.labelLicence);
			this.Controls.Add(this.labelCode);
			this.Controls.Add(this.textBoxCode);
			this.Controls.Add(this.buttonRegister);
			this.Controls.Add(this.buttonOK);
			this.MinimizeBox = false;
			this.Name = "AboutForm";
			this.Text = "About Reset Pro";
			this.Load += new System.EventHandler(this.AboutForm_Load);
			this.ResumeLayout(false);
		}
		#endregion

		public bool Registered
		{
			get { return isRegistred; }
			set { isRegistred = value; }
		}

		private void AboutForm_Load(object sender, System.EventArgs e)
		{
			if( isRegistred )
				labelLicence.Text = "Registered version";
			else
				labelLicence.Text = "Trial version. Restarts left: " + (10-int.Parse(licData[0] as string)).ToString();

			labelCode.Visible = textBoxCode.Visible = buttonRegister.Visible = !isRegistred;
		}

		private void buttonRegister_Click(object sender, System.EventArgs e)
		{
			// ask the registration service
			string answer = RegistrationService.Register(textBoxCode.Text);

			if( answer != "SUCCESS" )
			{
				MessageBox.Show("The registration code was refused!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				return;
			}

			licData[0] = answer;

			// write license info
			using(StreamWriter sw = new StreamWriter(licFile, false))
			{
				byte[] arr;

				foreach(string s in licData)
				{
					arr = (System.Text.Encoding.UTF8.GetBytes(s));
					sw.WriteLine(Convert.ToBase64String(arr, 0, arr.Length));
				}
			}

			isRegistred = true;
			this.Close();
		}
	}
}
