using System;
using System.Runtime.InteropServices;

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// The system's MSG structure, filled by GetMessage and PeekMessage. It must stay blittable.
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct SystemMessage
	{
		public IntPtr hwnd;
		public uint message;
		public IntPtr wParam;
		public IntPtr lParam;
		public uint time;
		public int pointX;
		public int pointY;
	}
}
