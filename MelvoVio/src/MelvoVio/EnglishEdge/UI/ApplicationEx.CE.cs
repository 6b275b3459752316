using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace MelvoVio.EnglishEdge.UI
{
	/// <summary>
	/// Summary description for ApplicationEx.
	/// </summary>
	public sealed class ApplicationEx
	{
		/// <summary>
		/// Pseudo message queue to assert to all message filters
		/// </summary>
		private static System.Collections.ArrayList messageHandler = new System.Collections.ArrayList();

		/// <summary>
		/// Message filter list who know about any system message
		/// </summary>
		private static System.Collections.ArrayList messageFilterList = new System.Collections.ArrayList();

		/// <summary>
		/// Gets if the ApplicationEx is inside the main message loop.
		/// </summary>
		public static bool MessageLoop
		{
			get {return messageLoop;}
		}

		/// <summary>
		/// Gets the path for the executable file that started the application.
		/// </summary>
		public static string StartupPath
		{
			// This is the directory of the calling assembly's CodeBase, so the result depends on
			// which assembly reads it.
			get {return System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetCallingAssembly().GetName().CodeBase);}
		}

		/// <summary>
		/// Occurs when a thread exits.
		/// </summary>
		public static event System.EventHandler OnThreadExit;

		/// <summary>
		/// Occurs when the application is closing.
		/// </summary>
		public static event System.EventHandler OnApplicationExit;

		/// <summary>
		/// Flag fot the message loop
		/// </summary>
		private static bool messageLoop = false;

		/// <summary>
		/// Mainform that defines the lifetime for the application
		/// </summary>
		private static Form mainForm = null;

		#region Native Methods
		[DllImport("coredll.dll", EntryPoint="PeekMessage", SetLastError=true)]
		internal static extern bool PeekMessage(
			out SystemMessage lpMsg,
			IntPtr hWnd,
			uint wMsgFilterMin,
			uint wMsgFilterMax,
			uint wRemoveMsg);
      
		[DllImport("coredll.dll", EntryPoint="GetMessageW", SetLastError=true)]
		internal static extern bool GetMessage(
			out SystemMessage lpMsg,
			IntPtr hWnd,
			uint wMsgFilterMin,
			uint wMsgFilterMax);

		[DllImport("coredll.dll", EntryPoint="TranslateMessage", SetLastError=true)]
		internal static extern bool TranslateMessage(
			out SystemMessage lpMsg);

		[DllImport("coredll.dll", EntryPoint="DispatchMessage", SetLastError=true)]
		internal static extern bool DispatchMessage(ref SystemMessage lpMsg);

		[DllImport("coredll.dll", EntryPoint="PostQuitMessage", SetLastError=true)]
		internal static extern void PostQuitMessage(int nExitCode);
		#endregion

		/// <summary>
		/// message buffer
		/// </summary>
		private static SystemMessage msg = new SystemMessage();

		/// <summary>
		/// Returns false only when GetMessage returns false, which ends the loop; a message
		/// swallowed by a filter still returns true.
		/// </summary>
		private static bool Pump()
		{
			if(GetMessage(out msg, IntPtr.Zero, 0, 0))
			{
				bool process = true;
				Microsoft.WindowsCE.Forms.Message m = Microsoft.WindowsCE.Forms.Message.Create(msg.hwnd, (int)msg.message, msg.wParam, msg.lParam);

				// Handlers are asked only about message IDs registered through AddMessageFilter;
				// all other messages are dispatched directly.
				if(messageFilterList.Contains(m.Msg))
				{
					// Handlers run from the last added to the first. Once one returns true, the &&
					// short-circuits, so the rest are skipped and the message is neither
					// translated nor dispatched.
					for(int i = messageHandler.Count-1; i>=0;i--) process = process && !((IMessageFilter)messageHandler[i]).PreFilterMessage(ref m);
				}

				if(process)
				{
					TranslateMessage(out msg);
					DispatchMessage(ref msg);
				}
			}
			else return false;

			return true;
		}

		/// <summary>
		/// The loop never goes through Application.Run, so the main form must be shown here. When
		/// the loop ends, or a handler throws out of it, ExitThread runs.
		/// </summary>
		private static bool RunMessageLoop()
		{
			if(mainForm!=null) mainForm.Show();
			messageLoop = true;
			try
			{
				while(Pump());
			}
			finally
			{
				messageLoop = false;
				ExitThread();
			}
			return true;
		}

		/// <summary>
		/// OnThreadExit gets the main form before it is disposed; OnApplicationExit runs after
		/// disposal with a null sender.
		/// </summary>
		private static void ExitThread() 
		{
			// Raise OnThreadExit event to the application listeners
			if(OnThreadExit!=null) OnThreadExit(mainForm, null);

			// Close the MainForm handles
			if(mainForm!=null) mainForm.Dispose();

			// Raise OnExitApplication event to the application listeners
			if(OnApplicationExit!=null) OnApplicationExit(null,null);

			// Force the garbageCollector. This can be removed
			GC.GetTotalMemory(true);
		}

		/// <summary>
		/// Closing the main form posts an exit code of 0, which makes GetMessage return false and
		/// stops Pump.
		/// </summary>
		private static void MainFormExit(object sender, System.EventArgs e)
		{
			PostQuitMessage(0);
		}

		/// <summary>
		/// First method called to begin a message loop
		/// </summary>
		/// <param name="mainForm">Form than defines the lifetime for the application</param>
		public static void Run(System.Windows.Forms.Form mainForm)
		{
			try
			{
				mainForm.Closed += new EventHandler(MainFormExit);
				ApplicationEx.mainForm = mainForm;
				ApplicationEx.RunMessageLoop();
			}
			catch{};
			// This runs whether the loop returned or threw, because the catch swallows every
			// exception; ExitThread has run either way.
			PostQuitMessage(-1);
		}

		/// <summary>
		/// Exit the message loop
		/// </summary>
		public static void Exit()
		{
			PostQuitMessage(0);
		}

		/// <summary>
		/// Clear all messages on the message queue
		/// </summary>
		public static void DoEvents()
		{
			// A remove flag of 0 leaves the message queued, and Pump's GetMessage then takes it.
			// If the queue is empty, this returns at once. A quit message taken here is posted
			// again, so the main loop still ends.
			while(PeekMessage(out msg, IntPtr.Zero, 0, 0, 0)) 
			{
				if(!ApplicationEx.Pump())
				{
					PostQuitMessage(msg.wParam.ToInt32());
					break;
				}
			}
		}

		/// <summary>
		/// Adds a message filter to defines which messages are know it by any message filter handle on the pseudo message queue
		/// </summary>
		/// <param name="windowMessage">Gets the specific windows message to add</param>
		public static void AddMessageFilter(WindowMessage windowMessage)
		{
			// Duplicates are kept, and no method removes entries.
			messageFilterList.Add((int)windowMessage);
		}

		/// <summary>
		/// Adds a new message filter at the end of the message filter list
		/// </summary>
		/// <param name="value">the new message filter</param>
		public static void AddMessageHandler(IMessageFilter value)
		{
			// Added at the end, but Pump consults the newest handler first.
			messageHandler.Add(value);
		}

		/// <summary>
		/// Remove a message filter from the message filter list
		/// </summary>
		/// <param name="value">the message filter to remove</param>
		public static void RemoveMessageFilter(IMessageFilter value)
		{
			messageHandler.Remove(value);
		}

	}
}
