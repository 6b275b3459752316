// Stand-in for the phone's Microsoft.WindowsCE.Forms assembly: the soft input panel. There is
// no soft keyboard here, so the visible desktop is the primary screen's working area.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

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
			get {return Screen.PrimaryScreen.WorkingArea;}
		}
	}
}
