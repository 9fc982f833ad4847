using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using ResetPro;

namespace ResetPro.Tests
{
	/// <summary>
	/// Starts ResetPro through its own Main and plays the steps given on the command line, one each 300 ms,
	/// on the topmost window, as a user would: click:NAME-OR-TEXT, set:NAME=VALUE (a date picker: seconds from now),
	/// tool:FIELD, pick:ACTION, close:, message:, wait: and print:NAME (Text, Enabled, Visible, Value).
	/// The tests run it in a device folder.
	/// </summary>
	public static class Driver
	{
		[STAThread]
		public static void Main(string[] args)
		{
			Next(new Queue<string>(args));
			typeof(MainForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			Console.WriteLine("ended");
		}

		// a timer of its own for each step, so that a step can answer the dialog that the one before opened
		private static void Next(Queue<string> steps)
		{
			if( steps.Count == 0 )
				return;
			Timer timer = new Timer();
			timer.Interval = 300;
			timer.Tick += delegate { timer.Dispose(); string step = steps.Dequeue(); Next(steps); Step(step); };
			timer.Start();
		}

		private static void Step(string step)
		{
			string verb = step.Substring(0, step.IndexOf(':')), arg = step.Substring(step.IndexOf(':') + 1);
			Form main = Application.OpenForms["MainForm"], top = main;
			foreach(Form f in Application.OpenForms)
				if( f.Visible )
					top = f;

			if( verb == "click" )
			{
				Control c = Find(top, arg) ?? Find(main, arg);
				if( c is LinkLabel )
					Call(c, "OnLinkClicked", new LinkLabelLinkClickedEventArgs(((LinkLabel)c).Links[0]));
				else
					((Button)c).PerformClick();
			}
			else if( verb == "set" )
			{
				Control c = Find(top, arg.Split('=')[0]);
				string value = arg.Split('=')[1];
				if( c is NumericUpDown )
					((NumericUpDown)c).Value = decimal.Parse(value);
				else if( c is DateTimePicker )
					((DateTimePicker)c).Value = DateTime.Now.AddSeconds(double.Parse(value));
				else
					c.Text = value;
			}
			else if( verb == "tool" )
				Call(Field(main, "toolBarMain"), "OnButtonClick", new ToolBarButtonClickEventArgs((ToolBarButton)Field(main, arg)));
			else if( verb == "pick" )
				((ComboBox)Field(main, "comboBoxReset")).SelectedItem = arg;
			else if( verb == "close" )
				top.Close();
			else if( verb == "message" )
				Console.WriteLine("message: " + Field(top, "msgbox_text"));
			else if( verb == "print" )
			{
				object o = Field(top, arg) ?? Field(main, arg);
				string line = arg + ":";
				foreach(string name in new string[] { "Text", "Enabled", "Visible", "Value" })
					if( o.GetType().GetProperty(name) != null )
						line += " " + name + "=" + o.GetType().GetProperty(name).GetValue(o, null);
				Console.WriteLine(line);
			}
		}

		private static Control Find(Control parent, string key)
		{
			foreach(Control c in parent.Controls)
			{
				Control found = ( c.Name == key || c.Text == key ) ? c : Find(c, key);
				if( found != null )
					return found;
			}
			return null;
		}

		private static object Field(Form form, string name)
		{
			if( form.Name == name )
				return form;
			FieldInfo field = form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
			return ( field == null ) ? null : field.GetValue(form);
		}

		private static void Call(object target, string method, EventArgs e)
		{
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
		}
	}
}
