// Stand-in for the phone's Microsoft.WindowsCE.Forms assembly: the soft input panel. There is
// no soft keyboard here, and the forms keep the phone's size whatever the screen, so the visible
// desktop is the phone's: its 240x320 screen less the title bar and the soft-key bar.
using System;
using System.ComponentModel;
using System.Drawing;

namespace Microsoft.WindowsCE.Forms
{
	public class InputPanel : Component
	{
		private bool enabled = false;

		public event EventHandler EnabledChanged;

		public bool Enabled
		{
			get {return enabled;}
			set
			{
				if(enabled == value) return;
				enabled = value;
				if(EnabledChanged != null) EnabledChanged(this, EventArgs.Empty);
			}
		}

		public Rectangle VisibleDesktop
		{
			get {return new Rectangle(0, 26, 240, 268);}
		}
	}
}
