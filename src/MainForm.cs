/*
 * Runs a single form that suspends, soft-resets or hard-resets a Windows CE device, either after a
 * countdown of m_delay seconds or at a chosen date and time, and limits unregistered use with a
 * counter kept in a license file. LoadTrial reads and decodes the file into licData at load and
 * after a suspend, and UpdateTrial increments the counter and writes licData back before each
 * action. A countdown runs inside buttonReset_Click through CheckDelay, while a scheduled time
 * hands control to timerReset_Tick, and both watch the shared cancel flag set by the Cancel
 * button. Closing the form only hides it behind a notification unless shouldClose has been set
 * first.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;

namespace ResetPro
{
	/// <summary>
	/// Main form of the application.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region PInvokeCalls for reset
		/*
		** DEF_IOCTL(HAL, IOCTL_HAL_REBOOT, METHOD_BUFFERED, FUNCTION_ACCESS)
		*/	     
		public const uint FILE_DEVICE_HAL		= 0x00000101;
		/// <summary>
		/// With FILE_DEVICE_HAL above, these values are passed to CTL_CODE in ResetPocketPC; being
		/// zero they add no bits to the code.
		/// </summary>
		public const uint METHOD_BUFFERED		= 0x00000000;
		public const uint FILE_ANY_ACCESS		= 0x00000000;        
		 
		/// <summary>
		/// Called just before ResetPocketPC in both hard reset paths, so the reboot that follows is
		/// the erasing reset the warning dialog describes.
		/// </summary>
		[DllImport("coredll.dll")] 
		public static extern void SetCleanRebootFlag();
        
		/// <summary>
		/// ResetPocketPC sends the reboot code through this with no input or output buffers and
		/// returns its result unchanged.
		/// </summary>
		[System.Runtime.InteropServices.DllImport("coredll.dll")]   
		public static extern uint KernelIoControl(uint dwIoControlCode, IntPtr lpInBuf, uint nInBufSize, IntPtr lpOutBuf, uint nOutBufSize, ref uint lpBytesReturned);   
    	
		/// <summary>
		/// Powers the device off; used for the Suspend action after the form has been hidden.
		/// </summary>
		[DllImport("coredll")]    private static extern void GwesPowerOffSystem();

		#endregion
		#region License Information
		/// <summary>
		/// Installed license file that LoadTrial reads, UpdateTrial rewrites and AboutForm
		/// receives.
		/// </summary>
		private static readonly string licFile = Path.Combine("Windows", "sit.lic");
		#endregion
		#region Private members	
		private System.Windows.Forms.Button buttonReset;
		/// <summary>
		/// Set by the Cancel button and polled by CheckDelay and timerReset_Tick, each of which
		/// resets it to false after acting on it.
		/// </summary>
		private bool cancel = false;	    
		/// <summary>
		/// While false, closing the form only hides it; the exit paths set it to true before
		/// calling Close or Application.Exit.
		/// </summary>
		private bool shouldClose = false;	   
		/// <summary>
		/// True when the first license line decodes to SUCCESS or AboutForm reports registration;
		/// it stops UpdateTrial from counting.
		/// </summary>
		private bool isRegistred = false;
		/// <summary>
		/// Countdown length in seconds from DelayForm; zero means the action runs at once.
		/// </summary>
		private int m_delay;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Panel panel2;
		private System.Windows.Forms.ProgressBar progressBarDelay;
		private System.Windows.Forms.Label labelSec;
		private System.Windows.Forms.TextBox textBoxDelay;
		private System.Windows.Forms.Label labelDelay;		
		/// <summary>
		/// Actions used so far in trial mode, read from the first license line; above 9 the Execute
		/// and Cancel buttons are disabled.
		/// </summary>
		private int m_counter; //reset counter
		private System.Windows.Forms.ComboBox comboBoxReset;
		private System.Windows.Forms.Label label2;
		private Microsoft.WindowsCE.Forms.Notification notification;
		private System.Windows.Forms.ToolBar toolBarMain;
		private System.Windows.Forms.ToolBarButton toolBarButtonDelay;
		private System.Windows.Forms.ToolBarButton toolBarButtonPickTime;
		private System.Windows.Forms.ImageList imageList;
		private System.Windows.Forms.ToolBarButton toolBarButtonAbout;
		private System.Windows.Forms.ToolBarButton toolBarButton1;
		private System.Windows.Forms.ToolBarButton toolBarButtonExit;
		private System.Windows.Forms.TextBox textBoxResetDT;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox textBoxElapsed;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label labelTrial;
		private Microsoft.WindowsCE.Forms.Notification notificationDT;
		private System.Windows.Forms.ToolBarButton toolBarButtonHelp;
		private System.Windows.Forms.Timer timerReset;
        
		/// <summary>
		/// DateTime.MinValue means no scheduled time; any other value makes Execute start
		/// timerReset instead of acting at once.
		/// </summary>
		private DateTime m_dtReset = DateTime.MinValue; //system reset date/time
        
		/// <summary>
		/// The license file's lines, decoded to plain text by LoadTrial; index 0 holds the counter
		/// or the registration marker.
		/// </summary>
		private ArrayList licData = new ArrayList(); //license information 
		#endregion

		#region ctor
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            
			// The link targets show and exit come back as e.Response in
			// notification_ResponseSubmitted.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();

			sb.Append("<html><body><center>");
			sb.Append("<a href=\"show\">Show Reset Pro</a>");
			sb.Append("<p><a href=\"exit\">Exit Reset Pro</a>");
			sb.Append("</center></body></html>");

			this.notification.Text = sb.ToString();            
		}
		#endregion

		#region Dispose
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Both notifications are disposed explicitly here when disposing is true.
			if( disposing )
			{
				notification.Dispose();
				notificationDT.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
		
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainForm));
			this.buttonReset = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.label3 = new System.Windows.Forms.Label();
			this.panel2 = new System.Windows.Forms.Panel();
			this.textBoxElapsed = new System.Windows.Forms.TextBox();
			this.label4 = new System.Windows.Forms.Label();
			this.textBoxResetDT = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.progressBarDelay = new System.Windows.Forms.ProgressBar();
			this.labelSec = new System.Windows.Forms.Label();
			this.textBoxDelay = new System.Windows.Forms.TextBox();
			this.labelDelay = new System.Windows.Forms.Label();
			this.comboBoxReset = new System.Windows.Forms.ComboBox();
			this.label2 = new System.Windows.Forms.Label();
			this.notification = new Microsoft.WindowsCE.Forms.Notification();
			this.toolBarMain = new System.Windows.Forms.ToolBar();
			this.toolBarButtonDelay = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonPickTime = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonAbout = new System.Windows.Forms.ToolBarButton();
			this.toolBarButton1 = new System.Windows.Forms.ToolBarButton();
			this.toolBarButtonExit = new System.Windows.Forms.ToolBarButton();
			this.imageList = new System.Windows.Forms.ImageList();
			this.timerReset = new System.Windows.Forms.Timer();
			this.labelTrial = new System.Windows.Forms.Label();
			this.notificationDT = new Microsoft.WindowsCE.Forms.Notification();
			this.toolBarButtonHelp = new System.Windows.Forms.ToolBarButton();
			this.panel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonReset
			// 
			this.buttonReset.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonReset.Location = new System.Drawing.Point(68, 196);
			this.buttonReset.Name = "buttonReset";
			this.buttonReset.Size = new System.Drawing.Size(96, 48);
			this.buttonReset.TabIndex = 7;
			this.buttonReset.Text = "Execute";
			this.buttonReset.Click += new System.EventHandler(this.buttonReset_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.buttonCancel.Location = new System.Drawing.Point(68, 196);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(96, 48);
			this.buttonCancel.TabIndex = 6;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.Visible = false;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// label3
			// 
			this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 7F, System.Drawing.FontStyle.Regular);
			this.label3.Location = new System.Drawing.Point(4, 249);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(224, 16);
			this.label3.Text = "(C) 2007 by Example Software Ltd.";
			this.label3.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// panel2
			// 
			this.panel2.BackColor = System.Drawing.Color.Gainsboro;
			this.panel2.Controls.Add(this.textBoxElapsed);
			this.panel2.Controls.Add(this.label4);
			this.panel2.Controls.Add(this.textBoxResetDT);
			this.panel2.Controls.Add(this.label1);
			this.panel2.Controls.Add(this.progressBarDelay);
			this.panel2.Controls.Add(this.labelSec);
			this.panel2.Controls.Add(this.textBoxDelay);
			this.panel2.Controls.Add(this.labelDelay);
			this.panel2.Location = new System.Drawing.Point(8, 55);
			this.panel2.Name = "panel2";
			this.panel2.Size = new System.Drawing.Size(229, 136);
			// 
			// textBoxElapsed
			// 
			this.textBoxElapsed.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.textBoxElapsed.Location = new System.Drawing.Point(7, 110);
			this.textBoxElapsed.Name = "textBoxElapsed";
			this.textBoxElapsed.ReadOnly = true;
			this.textBoxElapsed.Size = new System.Drawing.Size(214, 21);
			this.textBoxElapsed.TabIndex = 13;
			// 
			// label4
			// 
			this.label4.Enabled = false;
			this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label4.Location = new System.Drawing.Point(7, 91);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(129, 20);
			this.label4.Text = "Time to Reset:";
			// 
			// textBoxResetDT
			// 
			this.textBoxResetDT.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
			this.textBoxResetDT.Location = new System.Drawing.Point(8, 69);
			this.textBoxResetDT.Name = "textBoxResetDT";
			this.textBoxResetDT.ReadOnly = true;
			this.textBoxResetDT.Size = new System.Drawing.Size(214, 21);
			this.textBoxResetDT.TabIndex = 7;
			// 
			// label1
			// 
			this.label1.Enabled = false;
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(8, 50);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(129, 20);
			this.label1.Text = "Reset Date && Time:";
			// 
			// progressBarDelay
			// 
			this.progressBarDelay.Location = new System.Drawing.Point(8, 27);
			this.progressBarDelay.Maximum = 10000;
			this.progressBarDelay.Name = "progressBarDelay";
			this.progressBarDelay.Size = new System.Drawing.Size(214, 20);
			// 
			// labelSec
			// 
			this.labelSec.Enabled = false;
			this.labelSec.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelSec.Location = new System.Drawing.Point(145, 3);
			this.labelSec.Name = "labelSec";
			this.labelSec.Size = new System.Drawing.Size(75, 20);
			this.labelSec.Text = "second";
			// 
			// textBoxDelay
			// 
			this.textBoxDelay.Enabled = false;
			this.textBoxDelay.Location = new System.Drawing.Point(97, 3);
			this.textBoxDelay.Name = "textBoxDelay";
			this.textBoxDelay.ReadOnly = true;
			this.textBoxDelay.Size = new System.Drawing.Size(40, 21);
			this.textBoxDelay.TabIndex = 3;
			this.textBoxDelay.TextChanged += new System.EventHandler(this.textBoxDelay_TextChanged);
			// 
			// labelDelay
			// 
			this.labelDelay.Enabled = false;
			this.labelDelay.Font = new System.Drawing.Font("Microsoft Sans Serif", 10F, System.Drawing.FontStyle.Bold);
			this.labelDelay.Location = new System.Drawing.Point(8, 3);
			this.labelDelay.Name = "labelDelay";
			this.labelDelay.Size = new System.Drawing.Size(89, 20);
			this.labelDelay.Text = "Delay set to";
			// 
			// comboBoxReset
			// 
			this.comboBoxReset.Items.Add("Suspend");
			this.comboBoxReset.Items.Add("Soft Reset");
			this.comboBoxReset.Items.Add("Hard Reset");
			this.comboBoxReset.Location = new System.Drawing.Point(64, 26);
			this.comboBoxReset.Name = "comboBoxReset";
			this.comboBoxReset.Size = new System.Drawing.Size(120, 22);
			this.comboBoxReset.TabIndex = 1;
			// 
			// label2
			// 
			this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(8, 26);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(56, 20);
			this.label2.Text = "Action:";
			// 
			// notification
			// 
			this.notification.Caption = "Reset Pro 1.4";
			this.notification.Icon = ((System.Drawing.Icon)(resources.GetObject("notification.Icon")));
			this.notification.InitialDuration = 0;
			this.notification.Text = "";
			this.notification.ResponseSubmitted += new Microsoft.WindowsCE.Forms.ResponseSubmittedEventHandler(this.notification_ResponseSubmitted);
			// 
			// toolBarMain
			// 
			this.toolBarMain.Buttons.Add(this.toolBarButtonDelay);
			this.toolBarMain.Buttons.Add(this.toolBarButtonPickTime);
			this.toolBarMain.Buttons.Add(this.toolBarButtonAbout);
			this.toolBarMain.Buttons.Add(this.toolBarButtonHelp);
			this.toolBarMain.Buttons.Add(this.toolBarButton1);
			this.toolBarMain.Buttons.Add(this.toolBarButtonExit);
			this.toolBarMain.ImageList = this.imageList;
			this.toolBarMain.Name = "toolBarMain";
			this.toolBarMain.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBarMain_ButtonClick);
			// 
			// toolBarButtonDelay
			// 
			this.toolBarButtonDelay.ImageIndex = 0;
			this.toolBarButtonDelay.ToolTipText = "Delayed Reset";
			// 
			// toolBarButtonPickTime
			// 
			this.toolBarButtonPickTime.ImageIndex = 1;
			this.toolBarButtonPickTime.ToolTipText = "Date/Time Reset";
			// 
			// toolBarButtonAbout
			// 
			this.toolBarButtonAbout.ImageIndex = 2;
			this.toolBarButtonAbout.ToolTipText = "About Reset Pro";
			// 
			// toolBarButton1
			// 
			this.toolBarButton1.Style = System.Windows.Forms.ToolBarButtonStyle.Separator;
			// 
			// toolBarButtonExit
			// 
			this.toolBarButtonExit.ImageIndex = 3;
			// 
			// imageList
			// 
			this.imageList.Images.Clear();
			this.imageList.Images.Add(((System.Drawing.Image)(resources.GetObject("resource"))));
			this.imageList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource1"))));
			this.imageList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource2"))));
			this.imageList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource3"))));
			this.imageList.Images.Add(((System.Drawing.Icon)(resources.GetObject("resource4"))));
			// 
			// timerReset
			// 
			this.timerReset.Interval = 1000;
			this.timerReset.Tick += new System.EventHandler(this.timerReset_Tick);
			// 
			// labelTrial
			// 
			this.labelTrial.Location = new System.Drawing.Point(36, 4);
			this.labelTrial.Name = "labelTrial";
			this.labelTrial.Size = new System.Drawing.Size(168, 16);
			this.labelTrial.TextAlign = System.Drawing.ContentAlignment.TopCenter;
			// 
			// notificationDT
			// 
			this.notificationDT.Caption = "Reset Pro";
			this.notificationDT.Text = "Press Execute button to start";
			// 
			// toolBarButtonHelp
			// 
			this.toolBarButtonHelp.ImageIndex = 4;
			this.toolBarButtonHelp.ToolTipText = "Get Help";
			// 
			// MainForm
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.BackColor = System.Drawing.Color.Gray;
			this.ClientSize = new System.Drawing.Size(240, 268);
			this.Controls.Add(this.labelTrial);
			this.Controls.Add(this.toolBarMain);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.comboBoxReset);
			this.Controls.Add(this.panel2);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonReset);
			this.MinimizeBox = false;
			this.Name = "MainForm";
			this.Text = "Reset Pro 1.4";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.MainForm_Closing);
			this.Load += new System.EventHandler(this.MainForm_Load);
			this.panel2.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main()
		{
			Application.Run(new MainForm());
		}

		/// <summary>
		/// Packs the fields into one control code: device type from bit 16, access at bit 14,
		/// function at bit 2, method at bit 0. For the reboot code, 0x101 &lt;&lt; 16 gives
		/// 0x01010000 and 0xf &lt;&lt; 2 gives 0x3C, so the result is 0x0101003C.
		/// </summary>
		public static uint CTL_CODE(uint DeviceType, uint Function, uint Method, uint Access) 
		{ 
			return ((DeviceType << 16) | (Access << 14) | (Function << 2) | Method); 
		}

		#region Load license, Load trial info, Save trial info
		private void MainForm_Load(object sender, System.EventArgs e)
		{
			// Index 0 is Suspend, as the items are added in the order Suspend, Soft Reset, Hard
			// Reset.
			comboBoxReset.SelectedIndex = 0;
			textBoxDelay.Text = "0";

			// Load trial information
			LoadTrial();
		}

		private void LoadTrial()
		{
			// Clear license data
			licData.Clear();
            
			string exeFilePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
			 
			// 'sit.lic' trial license file name
			if( File.Exists( Path.Combine(exeFilePath, "sit.lic")) )
			{
				// A file beside the executable is copied only when no installed file exists, so an
				// existing counter is kept; the source file is deleted either way.
				if( !File.Exists(licFile) )
				{
					// Copy new license file
					File.Copy(Path.Combine(exeFilePath, "sit.lic"), licFile, false);
				}

				File.Delete(Path.Combine(exeFilePath, "sit.lic"));
			}
                
			if( File.Exists(licFile) )
			{
				// Loading trial data and license information
				using(StreamReader sr = new StreamReader(licFile))
				{
					string line;
                    
					// Each line of the file is Base64 of UTF-8 text.
					while( (line=sr.ReadLine()) != null )
						licData.Add(line);
                    
					// 1 string - reset counter
					byte[] arr = Convert.FromBase64String(licData[0] as string);
					try
					{
						// The first line decodes either to an integer counter or to the literal
						// SUCCESS, which marks a registered copy; anything else ends the app.
						m_counter = int.Parse((System.Text.Encoding.UTF8.GetString(arr,0,arr.Length)));
					}
					catch(System.FormatException)
					{
						if( (System.Text.Encoding.UTF8.GetString(arr,0,arr.Length)) == "SUCCESS" )
							isRegistred = true;                        
						else
						{    
							MessageBox.Show("Incorrect licence file!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
							shouldClose = true;
							Application.Exit();
						}                        
					}
                    
					// Convert all data                    
					for(int i=0; i<licData.Count; i++)
					{ 
						arr = Convert.FromBase64String(licData[i] as string);
						licData[i] = System.Text.Encoding.UTF8.GetString(arr,0,arr.Length);
					}

					// trial counter value
					if(m_counter > 9)
					{
						// Ten or more recorded uses disable both action buttons until AboutForm
						// reports registration.
						buttonCancel.Enabled = false;
						buttonReset.Enabled = false;
					}                    
				}
                    
			}
			else
			{
				// license information missing
				MessageBox.Show("Missing Licence information!", this.Text, MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
				shouldClose = true;
				Application.Exit();
			}

			// For a counter of 7 the label reads "Trial version. Restarts left: 3".
			if( !isRegistred )
				labelTrial.Text = "Trial version. Restarts left: " + (10-m_counter).ToString();
			else
				labelTrial.Visible = false;
		}

		/// <summary>
		/// Before each action in trial mode, increments the counter, stores it as text in
		/// licData[0], and overwrites the license file with every licData line re-encoded as Base64
		/// of UTF-8, the form LoadTrial decodes.
		/// </summary>
		private void UpdateTrial()
		{
			if( !isRegistred )
			{
				// update count
				m_counter++;
				licData[0] = m_counter.ToString();
                    
				// write license info & trial counter
				using(StreamWriter sw = new StreamWriter(licFile, false))
				{
					byte[] arr;
                    
					foreach(string s in licData)
					{
						arr = (System.Text.Encoding.UTF8.GetBytes(s));
						sw.WriteLine(Convert.ToBase64String(arr, 0, arr.Length));
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// Builds the HAL reboot code through CTL_CODE and sends it with KernelIoControl, returning
		/// that call's result.
		/// </summary>
		public uint ResetPocketPC() 
		{ 
			uint length = 0; 
			uint IOCTL_HAL_REBOOT = CTL_CODE( FILE_DEVICE_HAL, 0xf, METHOD_BUFFERED, FILE_ANY_ACCESS); 
			return( KernelIoControl( IOCTL_HAL_REBOOT, IntPtr.Zero, 0, IntPtr.Zero, 0, ref length )); 
		}
        
		#region Delayed reset countdown
		/// <summary>
		/// Runs the countdown on the UI thread, returning true if Cancel was pressed and false when
		/// the delay has elapsed or is zero. DoEvents around each one-second sleep lets the Cancel
		/// click be processed so the flag is seen on the next pass. For m_delay 5 the bar's maximum
		/// is 5 and it shows 0 through 4 over about 5 seconds.
		/// </summary>
		private bool CheckDelay()
		{
			if( m_delay > 0 )
			{
				buttonCancel.Visible = true;
				buttonReset.Visible = false;
				progressBarDelay.Maximum = m_delay;
                
				for(int i = 0; i < m_delay; i++ )
				{
					if(cancel)
					{
						// restore display
						progressBarDelay.Value = 0;
						buttonCancel.Visible = false;
						buttonReset.Visible = true;
						cancel=false;
						// A true return makes buttonReset_Click skip both the action and
						// UpdateTrial.
						return true;
					}

					progressBarDelay.Value = i;                    
					Application.DoEvents();
					Thread.Sleep(1000);
					Application.DoEvents();
				}                
			}

			return false;
		}
		#endregion

		#region Execute button event
		private void buttonReset_Click(object sender, System.EventArgs e)
		{
			// timer reset started
			if( m_dtReset != DateTime.MinValue )
			{
				// With a scheduled time set, Execute only swaps in the Cancel button and starts
				// the one-second timer; timerReset_Tick performs the action when the time arrives.
				buttonCancel.Visible = true;
				buttonReset.Visible = false;
				timerReset.Enabled = true;
                
				return;
			}

			// The selected item's text picks the action; CheckDelay runs before UpdateTrial, so a
			// cancelled countdown uses no trial.
			switch(comboBoxReset.SelectedItem as string)
			{
				case "Suspend":

					if( CheckDelay() )
						return;
                    
					UpdateTrial();
					// Reloading refreshes the remaining-restarts label and disables the buttons if
					// this use reached the limit.
					LoadTrial();
					
					// restore display
					progressBarDelay.Value = 0;
					buttonCancel.Visible = false;
					buttonReset.Visible = true;
					cancel=false;
					
					// The form is hidden behind the notification before powering off, the same
					// state the Closing handler produces.
					notification.Visible = true;
					this.Visible = false;

					GwesPowerOffSystem();
					break;

				case "Soft Reset":                    

					if( CheckDelay() )
						return;
                

					UpdateTrial();
					ResetPocketPC();
					break;

				case "Hard Reset":
					// The warning comes before the countdown, so a No answer returns without
					// counting a use.
					if(MessageBox.Show("You have chosen a cold (hard) reset. It will erase all data on your handheld " +
							" device. Be sure that you have up to date backup. " + 
							"Do you really want to perform a cold (hard reset)?", 
							"Cold Reset Warning",
							MessageBoxButtons.YesNo, 
							MessageBoxIcon.Question, 
							MessageBoxDefaultButton.Button1) == DialogResult.No)
					{
						return;
					}

					if( CheckDelay() )
						return;
                
					UpdateTrial();
					// Setting the clean-reboot flag before the reboot call is the only difference
					// from the soft reset case.
					SetCleanRebootFlag();
					ResetPocketPC();
					break;
			}            
		}
		#endregion

		private void buttonCancel_Click(object sender, System.EventArgs e)
		{
			// Only raises the flag; CheckDelay or timerReset_Tick restores the buttons when they
			// next see it.
			cancel = true;
		}

		#region Close event
		private void MainForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Unless an exit path set shouldClose, closing is cancelled and the app keeps running
			// hidden, reachable through the notification's show link.
			if( !shouldClose )
			{
				notification.Visible = true;
				e.Cancel = true;
				this.Visible = false;
			}
		}

		private void notification_ResponseSubmitted(object sender, Microsoft.WindowsCE.Forms.ResponseSubmittedEventArgs e)
		{
			if( e.Response == "show" )
			{
				this.Visible = true;
				notification.Visible = false;
			}

			if( e.Response == "exit" )
			{
				// shouldClose is set before Close so MainForm_Closing lets the form close.
				shouldClose = true;
				notification.Visible = false;
                
				notification.Dispose();
				this.Close();
			}
		}
		#endregion

		#region Menu button click
		private void toolBarMain_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if( e.Button == toolBarButtonExit )
			{
				if(MessageBox.Show("Exit? Are you sure?", "Confirm Exit",
					MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2) == DialogResult.Yes)
				{
					shouldClose = true;
					this.Close();
				}
			}
			else if( e.Button == toolBarButtonDelay )
			{
				DelayForm dlg = new DelayForm();
				dlg.ShowDialog();
                
				m_delay = dlg.Delay;
				textBoxDelay.Text = m_delay.ToString();
				
				// Restore datetime picker
				toolBarButtonPickTime.Enabled = ( m_delay == 0 );
				// A delay and a scheduled time exclude each other: a positive delay disables the
				// date/time button and clears its fields, and a set date disables the delay
				// button.
				if( m_delay > 0 )
				{
					textBoxResetDT.Text = string.Empty;
					textBoxElapsed.Text = string.Empty;
				}
			}
			else if( e.Button == toolBarButtonPickTime )
			{
				DateTimeForm dlg = new DateTimeForm();
				dlg.ResetDT = m_dtReset;
				dlg.ShowDialog();
                
				m_dtReset = dlg.ResetDT;
                
				// Restore delay clock
				toolBarButtonDelay.Enabled = ( m_dtReset == DateTime.MinValue );
                
				// If reset date/time entered
				if( m_dtReset != DateTime.MinValue )
				{
					// Clearing this text leaves m_delay unchanged, but Execute checks m_dtReset
					// first so no countdown runs.
					textBoxDelay.Text = string.Empty;
					notificationDT.Visible = true;
					textBoxResetDT.Text = m_dtReset.ToShortDateString() + " " + m_dtReset.ToShortTimeString();
				}
				else
					textBoxResetDT.Text = string.Empty;
			}
			else if( e.Button == toolBarButtonHelp )
			{
				System.Diagnostics.Process.Start("Windows\\iexplore.exe", 
					"file://\\Program Files\\ResetPro\\ResetPro.htm");
			}
			else if( e.Button == toolBarButtonAbout )
			{
				AboutForm dlg = new AboutForm(licData, licFile);
				dlg.Registered = this.isRegistred;
				dlg.ShowDialog();

				// Registration through AboutForm hides the trial label and re-enables both buttons
				// even if the trial limit had disabled them.
				if( dlg.Registered )
				{
					isRegistred = true;
					labelTrial.Visible = false;
					buttonCancel.Enabled = true;
					buttonReset.Enabled = true;
				}
			}
		}
		#endregion

		private void textBoxDelay_TextChanged(object sender, System.EventArgs e)
		{
			// The wording follows m_delay, which the delay dialog path sets just before changing
			// this text.
			labelSec.Text = (m_delay==1) ? "second" : "seconds";
		}

		#region Timer Reset
		/// <summary>
		/// Runs every 1000 ms once Execute starts a scheduled reset: Cancel stops the timer and
		/// restores the buttons, before the time it shows the remaining time, and at or after it
		/// performs the selected action.
		/// </summary>
		private void timerReset_Tick(object sender, System.EventArgs e)
		{
			// Cancel pressed
			if( cancel )
			{
				timerReset.Enabled = false;
				buttonCancel.Visible = false;
				buttonReset.Visible = true;

				textBoxElapsed.Text = string.Empty;

				cancel=false;
				return;
			}

			if( m_dtReset > DateTime.Now  )
			{
				TimeSpan ts = m_dtReset.Subtract(DateTime.Now);
				// Whole seconds are formatted as a TimeSpan and its day separator replaced: 90061
				// seconds gives 1.01:01:01, shown as "1 days 01:01:01"; under a day there is no
				// dot and it stays hh:mm:ss.
				textBoxElapsed.Text = TimeSpan.FromSeconds((int)ts.TotalSeconds).ToString().Replace(".", " days ");
				return;
			}

			switch(comboBoxReset.SelectedItem as string)
			{
				case "Suspend":
					UpdateTrial();
					LoadTrial();

					// restore display
					timerReset.Enabled = false;
					progressBarDelay.Value = 0;
					buttonCancel.Visible = false;
					buttonReset.Visible = true;
					cancel=false;

					notification.Visible = true;
					this.Visible = false;

					GwesPowerOffSystem();
					break;

				// No countdown or confirmation here; the scheduled time has already served as the
				// delay.
				case "Soft Reset":                    
					UpdateTrial();
					ResetPocketPC();
					break;

				case "Hard Reset":
					// The timer is stopped before the modal warning so no tick runs while it is
					// open; a No answer leaves m_dtReset set, so Execute starts the timer again.
					timerReset.Enabled = false;
					if(MessageBox.Show("You have chosen a cold (hard) reset. It will erase all data on your handheld " +
						" device. Be sure that you have up to date backup. " + 
						"Do you really want to perform a cold (hard reset)?", 
						"Cold Reset Warning",
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Question, 
						MessageBoxDefaultButton.Button1) == DialogResult.No)
					{
						buttonCancel.Visible = false;
						buttonReset.Visible = true;
						textBoxElapsed.Text = string.Empty;
						return;
					}
                
					UpdateTrial();
					SetCleanRebootFlag();
					ResetPocketPC();
					break;
			}

		}
		#endregion

	}
}
