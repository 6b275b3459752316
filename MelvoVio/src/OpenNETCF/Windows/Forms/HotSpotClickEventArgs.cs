/*
 * Event data that carries a clicked hot spot's URL, which is fixed when an instance is constructed
 * inside the assembly.
 */
using System;
using System.Drawing.Text;
using System.Windows.Forms;

namespace OpenNETCF.Windows.Forms
{
	public class HotSpotClickEventArgs : EventArgs
	{
		private string m_url;
		internal HotSpotClickEventArgs(string url)
		{
			m_url = url;
		}

		public string Url{get{return m_url;}}
	}
}
