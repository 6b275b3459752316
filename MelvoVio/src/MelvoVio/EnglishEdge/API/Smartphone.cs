/*
 * Gets a control's native window handle by briefly giving it mouse capture and reading GetCapture.
 * SetInputMode then sends the chosen mode to the window that GetWindow returns for that handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace MelvoVio.EnglishEdge.API
{
	/// <summary>
	/// Summary description for Smartphone.
	/// </summary>
	public sealed class Smartphone
	{
		private Smartphone()
		{
		}

		[DllImport("coredll.dll")]
		private static extern IntPtr GetCapture();

		[DllImport("coredll.dll")]
		private static extern IntPtr GetWindow(IntPtr hWnd, int uCmd);

		[DllImport("coredll.dll")]
		private static extern uint SendMessage(IntPtr hWnd, uint msg, uint wParam, uint lParam);

		public static void SetInputMode(Control ctrl, InputMode mode)
		{
			// Capture is released right after the read, so the control never keeps mouse input.
			ctrl.Capture = true;
			IntPtr hControl = GetCapture();
			ctrl.Capture = false;
			IntPtr inputTextHandle = GetWindow(hControl, 5);
			// The mode is cast to uint and sent as lParam of message 222, with wParam 0.
			SendMessage(inputTextHandle, 222, 0, (uint)mode);
		}

		public static IntPtr GetControlHandle(Control control)
		{
			control.Capture = true;
			IntPtr hControl = GetCapture();
			control.Capture = false;
			return hControl;
		}

	}
}
