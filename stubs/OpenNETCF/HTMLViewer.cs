// Stand-in for the phone's HTML control (OpenNETCF.Windows.Forms.HTMLViewer), not a renderer:
// it shows the page's text line by line (table rows, paragraphs and line breaks start a line,
// tags are left out) and scrolls when the text doesn't fit. A line that holds a link is
// underlined, and clicking it raises HotSpotClick with the link's href. A font colour given in a
// line colours that line.
using System;
using System.Drawing;
using System.Net;
using System.Text.RegularExpressions;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public class HTMLViewer : Panel
	{
		public delegate void HotSpotClickEventHandler(object sender, HotSpotClickEventArgs e);

		public event HotSpotClickEventHandler HotSpotClick;

		private static Regex token = new Regex("<(/?)(\\w+)([^>]*)>|([^<]+)");
		private static Regex attribute = new Regex("(\\w+)\\s*=\\s*['\"]?([^'\"\\s>]*)");

		private string source = string.Empty;
		private string url = string.Empty;
		private bool enableClearType = false;

		private string line;
		private Color lineColor;
		private string href;
		private int top;

		public HTMLViewer()
		{
			AutoScroll = true;
		}

		public bool EnableClearType
		{
			get {return enableClearType;}
			// In this stub the flag is only kept and nothing reads it, so the text is drawn the
			// same either way, whereas the real control uses it to turn ClearType text on or off.
			set {enableClearType = value;}
		}

		public string Url
		{
			get {return url;}
			// Setting Url here only keeps the string and loads nothing, and only Source fills the
			// view, whereas the real control navigates to the address.
			set {url = value;}
		}

		public string Source
		{
			get {return source;}
			set
			{
				source = value == null ? string.Empty : value;
				SuspendLayout();
				Controls.Clear();
				AutoScrollPosition = Point.Empty;
				top = 0;
				StartLine();
				foreach(Match m in token.Matches(source))
				{
					if(m.Groups[4].Success)
					{
						string text = Regex.Replace(WebUtility.HtmlDecode(m.Groups[4].Value), "\\s+", " ");
						if(line.Length == 0 || line.EndsWith(" ")) text = text.TrimStart();
						line += text;
						continue;
					}
					string tag = m.Groups[2].Value.ToLower();
					bool closing = m.Groups[1].Length > 0;
					if(tag == "tr" || tag == "p" || tag == "br" || tag == "hr") EndLine();
					else if(tag == "td" && !closing && line.Length > 0 && !line.EndsWith(" ")) line += " ";
					else if(tag == "a" && !closing && href == null) href = Attribute(m.Groups[3].Value, "href");
					else if(tag == "font" && !closing)
					{
						string color = Attribute(m.Groups[3].Value, "color");
						if(color != null) lineColor = ColorTranslator.FromHtml(color);
					}
				}
				EndLine();
				ResumeLayout();
			}
		}

		private static string Attribute(string attributes, string name)
		{
			foreach(Match m in attribute.Matches(attributes))
				if(m.Groups[1].Value.ToLower() == name) return m.Groups[2].Value;
			return null;
		}

		private void StartLine()
		{
			line = string.Empty;
			lineColor = ForeColor;
			href = null;
		}

		private void EndLine()
		{
			string text = line.TrimEnd();
			if(text.Length > 0)
			{
				Label label = new Label();
				int width = ClientSize.Width - SystemInformation.VerticalScrollBarWidth - 2;
				Controls.Add(label);
				label.ForeColor = lineColor;
				label.Text = text;
				label.Bounds = new Rectangle(2, top + AutoScrollPosition.Y, width,
					TextRenderer.MeasureText(text, Font, new Size(width, 0), TextFormatFlags.WordBreak).Height + 2);
				if(href != null)
				{
					label.Font = new Font(Font, Font.Style | FontStyle.Underline);
					label.Cursor = Cursors.Hand;
					label.Tag = href;
					label.Click += new EventHandler(Label_Click);
				}
				top += label.Height;
			}
			StartLine();
		}

		private void Label_Click(object sender, EventArgs e)
		{
			if(HotSpotClick != null) HotSpotClick(this, new HotSpotClickEventArgs((string)((Label)sender).Tag));
		}
	}
}
