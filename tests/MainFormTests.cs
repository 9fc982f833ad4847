/*
 * Runs the program as a separate mono process in a fresh temporary folder laid out like a device,
 * then checks what Driver printed and the licence file left behind. The constructor builds Program
 * Files/ResetPro from the build output and a Windows folder holding a browser program. Run starts
 * the process with a list of steps and returns its standard output, Licence decodes the first
 * licence line, and Dispose deletes the folder. xUnit makes a new instance for each test, so each
 * test gets its own folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace ResetPro.Tests
{
	/// <summary>
	/// Each test makes a device folder, starts ResetPro in it through Driver and reads what it printed.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		/// <summary>
		/// A new GUID per instance keeps each test's folder apart from any other, including
		/// leftovers of earlier runs.
		/// </summary>
		private readonly string device = Path.Combine(Path.GetTempPath(), "ResetPro-" + Guid.NewGuid().ToString("N"));
		private readonly string program;

		public MainFormTests()
		{
			program = Path.Combine(device, "Program Files", "ResetPro");
			Directory.CreateDirectory(program);
			Directory.CreateDirectory(Path.Combine(device, "Windows"));
			// Copying every file of the output folder brings in the program, Driver and the
			// licence file the program starts from.
			foreach(string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
				File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
			// The path climbs four levels from the output folder to the stubs folder; the help
			// test depends on this copy.
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Windows/iexplore.exe"), Path.Combine(device, "Windows", "iexplore.exe"));
		}

		public void Dispose()
		{
			Directory.Delete(device, true);
		}

		private string Run(params string[] steps)
		{
			// Each step is quoted, so steps with spaces, such as click:Show Reset Pro, stay one
			// argument.
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(program, "ResetPro.Tests.exe") + "\" \"" + string.Join("\" \"", steps) + "\"");
			start.WorkingDirectory = device;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			// MONO_IOMAP=all has mono match file names without regard to case and accept
			// backslashes, which device-style paths need inside the working folder.
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using(Process process = Process.Start(start))
			{
				// A run still going after 60 seconds is killed, so a hung dialog fails the test
				// instead of blocking it; output printed before that is still returned.
				if( !process.WaitForExit(60000) )
					process.Kill();
				return process.StandardOutput.ReadToEnd();
			}
		}

		private string Licence()
		{
			// Only the first line is decoded, which is the restart count while on trial.
			return Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllLines(Path.Combine(device, "Windows", "sit.lic"))[0]));
		}

		[Fact]
		public void StartShowsTheMainWindowAndMovesTheTrialLicence()
		{
			string output = Run("print:MainForm", "print:comboBoxReset", "print:labelTrial", "print:buttonReset", "tool:toolBarButtonExit", "click:Yes");

			Assert.Contains("MainForm: Text=Reset Pro 1.4 Enabled=True Visible=True", output);
			Assert.Contains("comboBoxReset: Text=Suspend", output);
			Assert.Contains("labelTrial: Text=Trial version. Restarts left: 10 Enabled=True Visible=True", output);
			Assert.Contains("buttonReset: Text=Execute Enabled=True", output);
			// The licence file starts in the program folder and must end up in Windows with a
			// count of 0.
			Assert.False(File.Exists(Path.Combine(program, "sit.lic")));
			Assert.Equal("0", Licence());
		}

		[Theory]
		[InlineData(null, "Missing Licence information!")]
		[InlineData("YWJj", "Incorrect licence file!")]
		public void AWrongOrMissingLicenceEndsTheProgram(string licence, string message)
		{
			// Both cases remove the licence file; the second then writes a one-line file to
			// Windows that the program rejects.
			File.Delete(Path.Combine(program, "sit.lic"));
			if( licence != null )
				File.WriteAllText(Path.Combine(device, "Windows", "sit.lic"), licence + "\n");

			string output = Run("message:", "click:OK", "print:MainForm");

			Assert.Contains("message: " + message, output);
			// Driver prints ended only after Main returns, so this shows the program quit after
			// OK.
			Assert.EndsWith("ended\n", output);
			Assert.DoesNotContain("MainForm:", output);
		}

		[Fact]
		public void TenRestartsUseUpTheTrial()
		{
			// Each round runs the default Suspend and then brings the window back through the
			// notification link.
			string suspends = string.Concat(Enumerable.Repeat("click:buttonReset|click:Show Reset Pro|", 10));
			string output = Run((suspends + "tool:toolBarButtonAbout|click:buttonOK|print:labelTrial|print:buttonReset|close:|click:Exit Reset Pro").Split('|'));

			Assert.Equal("10", Licence());
			// After ten counted restarts the count is 10, the label shows 0 and Execute is
			// disabled.
			Assert.Contains("labelTrial: Text=Trial version. Restarts left: 0 Enabled=True Visible=True\nbuttonReset: Text=Execute Enabled=False", output);
			Assert.EndsWith("ended\n", output);
		}

		[Fact]
		public void SuspendCountsARestartAndHidesIntoTheNotification()
		{
			string output = Run("click:buttonReset", "print:MainForm", "print:notification", "click:Show Reset Pro", "print:MainForm", "print:labelTrial", "close:", "click:Exit Reset Pro");

			// The power-off call is printed before the window reads as hidden.
			Assert.Contains("coredll: GwesPowerOffSystem\nMainForm: Text=Reset Pro 1.4 Enabled=True Visible=False\nnotification: Visible=True\n", output);
			Assert.Contains("MainForm: Text=Reset Pro 1.4 Enabled=True Visible=True\nlabelTrial: Text=Trial version. Restarts left: 9", output);
			Assert.EndsWith("ended\n", output);
			Assert.Equal("1", Licence());
		}

		[Fact]
		public void SoftResetCountsARestartAndReboots()
		{
			string output = Run("pick:Soft Reset", "click:buttonReset", "print:MainForm");

			Assert.EndsWith("coredll: KernelIoControl 0x0101003C\n", output);
			// The first run ends at the reboot call, so a second run in the same folder reads the
			// count, which also shows it persisted.
			Assert.Contains("Restarts left: 9", Run("print:labelTrial", "tool:toolBarButtonExit", "click:Yes"));
		}

		[Fact]
		public void HardResetAsksFirst()
		{
			string output = Run("pick:Hard Reset", "click:buttonReset", "message:", "click:No", "print:labelTrial", "click:buttonReset", "click:Yes");

			Assert.Contains("message: You have chosen a cold (hard) reset.", output);
			// Answering No leaves the count at 10; only the second Execute, answered Yes, counts
			// and reboots.
			Assert.EndsWith("labelTrial: Text=Trial version. Restarts left: 10 Enabled=True Visible=True\ncoredll: SetCleanRebootFlag\ncoredll: KernelIoControl 0x0101003C\n", output);
			Assert.Equal("1", Licence());
		}

		[Fact]
		public void ClosingHidesIntoTheNotification()
		{
			// Closing the window hides it and leaves the notification visible; Exit Reset Pro in
			// the notification ends the program.
			string output = Run("close:", "print:MainForm", "print:notification", "click:Show Reset Pro", "print:MainForm", "close:", "click:Exit Reset Pro");

			Assert.Contains("MainForm: Text=Reset Pro 1.4 Enabled=True Visible=False\nnotification: Visible=True\nMainForm: Text=Reset Pro 1.4 Enabled=True Visible=True\nended\n", output);
		}

		[Fact]
		public void ExitAsksFirst()
		{
			string output = Run("tool:toolBarButtonExit", "message:", "click:No", "print:MainForm", "tool:toolBarButtonExit", "click:Yes");

			Assert.EndsWith("message: Exit? Are you sure?\nMainForm: Text=Reset Pro 1.4 Enabled=True Visible=True\nended\n", output);
		}

		[Fact]
		public void DelayedActionRunsAfterTheCountdown()
		{
			// wait: steps match no verb in Driver and only let 300 ms pass.
			string output = Run("tool:toolBarButtonDelay", "set:numericUpDownDelay=2", "click:OK", "print:labelSec", "print:toolBarButtonPickTime", "click:buttonReset", "print:buttonCancel", "wait:", "wait:", "wait:", "click:Exit Reset Pro");

			Assert.Contains("labelSec: Text=seconds", output);
			// A delay above 0 disables the date/time button.
			Assert.Contains("toolBarButtonPickTime: Text= Enabled=False", output);
			Assert.Contains("buttonCancel: Text=Cancel Enabled=True Visible=True\ncoredll: GwesPowerOffSystem\n", output);
			Assert.Equal("1", Licence());
		}

		[Fact]
		public void CancelStopsTheDelayAndNoDelayEnablesDateTime()
		{
			// A delay of 1 expects the label second, and 5 is set afterwards.
			string output = Run("tool:toolBarButtonDelay", "set:numericUpDownDelay=1", "click:OK", "print:labelSec", "tool:toolBarButtonDelay", "set:numericUpDownDelay=5", "click:OK",
				"click:buttonReset", "click:buttonCancel", "wait:", "print:buttonReset", "print:progressBarDelay", "tool:toolBarButtonDelay", "click:OK", "print:toolBarButtonPickTime", "tool:toolBarButtonExit", "click:Yes");

			Assert.Contains("labelSec: Text=second Enabled", output);
			Assert.Contains("buttonReset: Text=Execute Enabled=True Visible=True\nprogressBarDelay: Text= Enabled=True Visible=True Value=0\n", output);
			// Reopening the delay dialog and pressing OK without setting a value must leave the
			// date/time button enabled again.
			Assert.Contains("toolBarButtonPickTime: Text= Enabled=True", output);
			Assert.DoesNotContain("coredll", output);
			Assert.Equal("0", Licence());
		}

		[Fact]
		public void ActionRunsAtTheDateAndTime()
		{
			// The time picker is set 6 seconds ahead; the countdown text printed three waits after
			// Execute must read 00:00:0x, with the power-off call later.
			string output = Run("tool:toolBarButtonPickTime", "set:dateTimePickerTime=6", "click:OK", "print:notificationDT", "print:toolBarButtonDelay", "click:buttonReset", "wait:", "wait:", "wait:", "print:textBoxElapsed",
				"wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:", "click:Exit Reset Pro");

			Assert.Contains("notificationDT: Visible=True\ntoolBarButtonDelay: Text= Enabled=False", output);
			Assert.Matches("textBoxElapsed: Text=00:00:0\\d Enabled.*\ncoredll: GwesPowerOffSystem\n", output);
			Assert.EndsWith("ended\n", output);
		}

		[Fact]
		public void CancelStopsTheCountdownAndClearEnablesDelay()
		{
			// Both pickers are set 86430 seconds ahead, so the action falls one day and 30 seconds
			// away and reads 1 days 00:00:2x after four waits.
			string output = Run("tool:toolBarButtonPickTime", "set:dateTimePickerDate=86430", "set:dateTimePickerTime=86430", "click:OK", "click:buttonReset", "wait:", "wait:", "wait:", "wait:", "print:textBoxElapsed",
				"click:buttonCancel", "wait:", "wait:", "wait:", "print:textBoxElapsed", "print:buttonReset", "tool:toolBarButtonPickTime", "click:Clear", "print:textBoxResetDT", "print:toolBarButtonDelay", "tool:toolBarButtonExit", "click:Yes");

			Assert.Matches("textBoxElapsed: Text=1 days 00:00:2\\d Enabled", output);
			Assert.Contains("textBoxElapsed: Text= Enabled=True Visible=True\nbuttonReset: Text=Execute Enabled=True Visible=True\ntextBoxResetDT: Text= Enabled=True Visible=True\ntoolBarButtonDelay: Text= Enabled=True", output);
			Assert.DoesNotContain("coredll", output);
		}

		[Fact]
		public void HardResetAtTheTimeAnsweredNoStopsTheTimer()
		{
			// The time is one second ahead; answering No to the hard-reset question must stop the
			// timer, so the later message: prints empty text and no reboot call appears.
			string output = Run("pick:Hard Reset", "tool:toolBarButtonPickTime", "set:dateTimePickerTime=1", "click:OK", "click:buttonReset", "wait:", "wait:", "wait:", "wait:", "wait:", "wait:",
				"message:", "click:No", "wait:", "wait:", "wait:", "wait:", "wait:", "message:", "print:buttonReset", "tool:toolBarButtonExit", "click:Yes");

			Assert.Contains("message: You have chosen a cold (hard) reset.", output);
			Assert.Contains("message: \nbuttonReset: Text=Execute Enabled=True Visible=True\nended\n", output);
			Assert.DoesNotContain("coredll", output);
		}

		[Fact]
		public void AboutRefusesWrongAndEmptyCodes()
		{
			// A wrong code and an empty one both go through RegistrationService and are both
			// refused.
			string output = Run("tool:toolBarButtonAbout", "print:labelLicence", "set:textBoxCode=ABCD-1234", "click:Register", "message:", "click:OK", "set:textBoxCode=", "click:Register", "message:", "click:OK",
				"click:OK", "print:labelTrial", "tool:toolBarButtonExit", "click:Yes");

			Assert.Contains("labelLicence: Text=Trial version. Restarts left: 10", output);
			Assert.Equal(2, output.Split(new string[] { "message: The registration code was refused!" }, StringSplitOptions.None).Length - 1);
			Assert.Contains("labelTrial: Text=Trial version. Restarts left: 10 Enabled=True Visible=True", output);
			// A refused code never rewrites the licence file, so it keeps its single line.
			Assert.Equal("MA==\n", File.ReadAllText(Path.Combine(device, "Windows", "sit.lic")));
		}

		[Fact]
		public void HelpOpensThePageInTheBrowser()
		{
			string output = Run("tool:toolBarButtonHelp", "wait:", "print:MainForm", "tool:toolBarButtonExit", "click:Yes");

			// The copied browser program prints the address it was started with.
			Assert.Contains("iexplore: file://Program FilesResetProResetPro.htm\n", output);
			Assert.Contains("MainForm: Text=Reset Pro 1.4 Enabled=True Visible=True", output);
			Assert.True(File.Exists(Path.Combine(program, "ResetPro.htm")));
		}
	}
}
