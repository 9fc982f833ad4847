// Stand-in for Microsoft.WindowsCE.Forms, the handheld shell's notification: only the members ResetPro uses.
// Visible = true shows a small window with Caption and the text of Text; each <a href="X">label</a>
// is a link whose click raises ResponseSubmitted with Response "X".
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
	public delegate void ResponseSubmittedEventHandler(object sender, ResponseSubmittedEventArgs e);

	public class ResponseSubmittedEventArgs : EventArgs
	{
		private string response;

		public ResponseSubmittedEventArgs(string response)
		{
			this.response = response;
		}

		public string Response
		{
			get { return response; }
		}
	}

	public class Notification : Component
	{
		private Form window;

		public string Caption = "";
		public string Text = "";
		public Icon Icon;
		public int InitialDuration;

		public event ResponseSubmittedEventHandler ResponseSubmitted;

		public bool Visible
		{
			get { return window != null && window.Visible; }
			set
			{
				if( !value )
				{
					if( window != null )
						window.Hide();
					return;
				}

				if( window != null )
					window.Dispose();
				window = new Form();
				window.Text = Caption;
				window.FormBorderStyle = FormBorderStyle.FixedToolWindow;
				window.AutoSize = true;
				window.AutoSizeMode = AutoSizeMode.GrowAndShrink;
				FlowLayoutPanel panel = new FlowLayoutPanel();
				panel.FlowDirection = FlowDirection.TopDown;
				panel.AutoSize = true;
				window.Controls.Add(panel);

				// plain text and links in the order that Text holds them
				int at = 0;
				foreach(Match m in Regex.Matches(Text, "<a href=\"([^\"]*)\">(.*?)</a>"))
				{
					AddText(panel, Text.Substring(at, m.Index - at));
					at = m.Index + m.Length;

					LinkLabel link = new LinkLabel();
					link.AutoSize = true;
					link.Text = m.Groups[2].Value;
					string response = m.Groups[1].Value;
					link.LinkClicked += delegate
					{
						if( ResponseSubmitted != null )
							ResponseSubmitted(this, new ResponseSubmittedEventArgs(response));
					};
					panel.Controls.Add(link);
				}
				AddText(panel, Text.Substring(at));
				window.Show();
			}
		}

		private static void AddText(Control panel, string html)
		{
			Label label = new Label();
			label.AutoSize = true;
			label.Text = Regex.Replace(html, "<[^>]*>", " ").Trim();
			if( label.Text.Length > 0 )
				panel.Controls.Add(label);
		}

		protected override void Dispose(bool disposing)
		{
			if( window != null )
				window.Dispose();
			base.Dispose(disposing);
		}
	}
}
