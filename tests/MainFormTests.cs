using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using Xunit;

namespace ResetPro.Tests
{
	/// <summary>
	/// Each test makes a device folder, starts ResetPro in it through Driver and reads what it printed.
	/// </summary>
	public class MainFormTests : IDisposable
	{
		private readonly string device = Path.Combine(Path.GetTempPath(), "ResetPro-" + Guid.NewGuid().ToString("N"));
		private readonly string program;

		public MainFormTests()
		{
			program = Path.Combine(device, "Program Files", "ResetPro");
			Directory.CreateDirectory(program);
			Directory.CreateDirectory(Path.Combine(device, "Windows"));
			foreach(string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
				File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
			File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/Windows/iexplore.exe"), Path.Combine(device, "Windows", "iexplore.exe"));
		}

		public void Dispose()
		{
			Directory.Delete(device, true);
		}

		private string Run(params string[] steps)
		{
			ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(program, "ResetPro.Tests.exe") + "\" \"" + string.Join("\" \"", steps) + "\"");
			start.WorkingDirectory = device;
			start.UseShellExecute = false;
			start.RedirectStandardOutput = true;
			start.EnvironmentVariables["MONO_IOMAP"] = "all";
			using(Process process = Process.Start(start))
			{
				if( !process.WaitForExit(60000) )
					process.Kill();
				return process.StandardOutput.ReadToEnd();
			}
		}

		private string Licence()
		{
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
			Assert.False(File.Exists(Path.Combine(program, "sit.lic")));
			Assert.Equal("0", Licence());
		}

		[Theory]
		[InlineData(null, "Missing Licence information!")]
		[InlineData("YWJj", "Incorrect licence file!")]
		public void AWrongOrMissingLicenceEndsTheProgram(string licence, string message)
		{
			File.Delete(Path.Combine(program, "sit.lic"));
			if( licence != null )
				File.WriteAllText(Path.Combine(device, "Windows", "sit.lic"), licence + "\n");

			string output = Run("message:", "click:OK", "print:MainForm");

			Assert.Contains("message: " + message, output);
			Assert.EndsWith("ended\n", output);
			Assert.DoesNotContain("MainForm:", output);
		}

		[Fact]
		public void TenRestartsUseUpTheTrial()
		{
			string[] steps = new string[25];
			for(int i = 0; i < 20; i += 2)
			{
				steps[i] = "click:buttonReset";
				steps[i + 1] = "click:Show Reset Pro";
			}
			steps[20] = "tool:toolBarButtonAbout";
			steps[21] = "click:buttonOK";
			steps[22] = "print:buttonReset";
			steps[23] = "close:";
			steps[24] = "click:Exit Reset Pro";

			string output = Run(steps);

			Assert.Equal("10", Licence());
			Assert.Contains("buttonReset: Text=Execute Enabled=False", output);
			Assert.EndsWith("ended\n", output);
		}

		[Fact]
		public void SuspendCountsARestartAndHidesIntoTheNotification()
		{
			string output = Run("click:buttonReset", "print:MainForm", "print:notification", "click:Show Reset Pro", "print:MainForm", "print:labelTrial", "close:", "click:Exit Reset Pro");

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
			Assert.Contains("Restarts left: 9", Run("print:labelTrial", "tool:toolBarButtonExit", "click:Yes"));
		}

		[Fact]
		public void HardResetAsksFirst()
		{
			string output = Run("pick:Hard Reset", "click:buttonReset", "message:", "click:No", "print:labelTrial", "click:buttonReset", "click:Yes");

			Assert.Contains("message: You have chosen a cold (hard) reset.", output);
			Assert.Contains("labelTrial: Text=Trial version. Restarts left: 10", output);
			Assert.EndsWith("labelTrial: Text=Trial version. Restarts left: 10 Enabled=True Visible=True\ncoredll: SetCleanRebootFlag\ncoredll: KernelIoControl 0x0101003C\n", output);
			Assert.Equal("1", Licence());
		}

		[Fact]
		public void ClosingHidesIntoTheNotification()
		{
			string output = Run("close:", "print:MainForm", "print:notification", "click:Show Reset Pro", "print:MainForm", "close:", "click:Exit Reset Pro");

			Assert.Contains("MainForm: Text=Reset Pro 1.4 Enabled=True Visible=False\nnotification: Visible=True\nMainForm: Text=Reset Pro 1.4 Enabled=True Visible=True\nended\n", output);
		}

		[Fact]
		public void ExitAsksFirst()
		{
			string output = Run("tool:toolBarButtonExit", "message:", "click:No", "print:MainForm", "tool:toolBarButtonExit", "click:Yes");

			Assert.EndsWith("message: Exit? Are you sure?\nMainForm: Text=Reset Pro 1.4 Enabled=True Visible=True\nended\n", output);
		}
	}
}
