using System.Runtime.InteropServices;
using System.Windows;

namespace CruiserUtility
{
	/// <summary>
	/// Represents the method that will handle a keyboard event.
	/// </summary>
	public delegate void RawKeyEventHandler(object sender, RawKeyEventArgs args);

	/// <summary>
	/// Details about the KBDLLHOOKSTRUCT struct can be found here:
	/// http://msdn.microsoft.com/en-us/library/windows/desktop/ms644967(v=vs.85).aspx
	/// </summary>
	[StructLayout(LayoutKind.Sequential)]
	public struct KBDLLHOOKSTRUCT
	{
		public int vkCode;
		public int scanCode;
		public int flags;
		public int time;
		public int dwExtraInfo;
	}

}
