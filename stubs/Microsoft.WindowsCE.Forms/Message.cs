// Stand-in for the phone's Microsoft.WindowsCE.Forms assembly: the window message that
// ApplicationEx hands to the forms' PreFilterMessage. Only the members the program calls.
using System;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		private IntPtr hWnd;
		private int msg;
		private IntPtr wParam;
		private IntPtr lParam;

		public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
		{
			Message m = new Message();
			m.hWnd = hWnd;
			m.msg = msg;
			m.wParam = wparam;
			m.lParam = lparam;
			return m;
		}

		public IntPtr HWnd
		{
			get {return hWnd;}
		}

		public int Msg
		{
			get {return msg;}
		}

		public IntPtr WParam
		{
			get {return wParam;}
		}

		public IntPtr LParam
		{
			get {return lParam;}
		}
	}
}
