using System;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;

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

	/// <summary>
	/// The key that was pressed or released, with the scan code and time of the hook's struct.
	/// </summary>
	public class RawKeyEventArgs : EventArgs
	{
		public Key Key { get; private set; }
		public uint ScanCode { get; private set; }
		public int Timestamp { get; private set; }

		public RawKeyEventArgs(Key key, uint scanCode, int timestamp)
		{
			Key = key;
			ScanCode = scanCode;
			Timestamp = timestamp;
		}
	}

	/// <summary>
	/// Installs a low-level keyboard hook when created and removes it on Dispose. The events are
	/// raised on the thread that created the listener, which must run a message loop.
	/// </summary>
	public class KeyboardListener : IDisposable
	{
		private const int WH_KEYBOARD_LL = 13;
		private const int WM_KEYDOWN = 0x0100;
		private const int WM_KEYUP = 0x0101;
		private const int WM_SYSKEYDOWN = 0x0104;
		private const int WM_SYSKEYUP = 0x0105;

		private delegate IntPtr LowLevelKeyboardProc(int nCode, IntPtr wParam, IntPtr lParam);

		/// <summary>
		/// Held in a field so the callback is not collected while the hook is installed.
		/// </summary>
		private readonly LowLevelKeyboardProc hookProc;
		private IntPtr hookId;

		public event RawKeyEventHandler KeyDown;
		public event RawKeyEventHandler KeyUp;

		public KeyboardListener()
		{
			hookProc = HookCallback;
			using (Process process = Process.GetCurrentProcess())
			using (ProcessModule module = process.MainModule)
			{
				hookId = SetWindowsHookEx(WH_KEYBOARD_LL, hookProc, GetModuleHandle(module.ModuleName), 0);
			}
		}

		private IntPtr HookCallback(int nCode, IntPtr wParam, IntPtr lParam)
		{
			if (nCode >= 0)
			{
				KBDLLHOOKSTRUCT data = (KBDLLHOOKSTRUCT)Marshal.PtrToStructure(lParam, typeof(KBDLLHOOKSTRUCT));
				RawKeyEventArgs args = new RawKeyEventArgs(KeyInterop.KeyFromVirtualKey(data.vkCode), (uint)data.scanCode, data.time);
				int message = wParam.ToInt32();
				if ((message == WM_KEYDOWN || message == WM_SYSKEYDOWN) && KeyDown != null)
				{
					KeyDown(this, args);
				}
				else if ((message == WM_KEYUP || message == WM_SYSKEYUP) && KeyUp != null)
				{
					KeyUp(this, args);
				}
			}
			return CallNextHookEx(hookId, nCode, wParam, lParam);
		}

		public void Dispose()
		{
			if (hookId != IntPtr.Zero)
			{
				UnhookWindowsHookEx(hookId);
				hookId = IntPtr.Zero;
			}
		}

		[DllImport("user32.dll", SetLastError = true)]
		private static extern IntPtr SetWindowsHookEx(int idHook, LowLevelKeyboardProc lpfn, IntPtr hMod, uint dwThreadId);

		[DllImport("user32.dll", SetLastError = true)]
		private static extern bool UnhookWindowsHookEx(IntPtr hhk);

		[DllImport("user32.dll")]
		private static extern IntPtr CallNextHookEx(IntPtr hhk, int nCode, IntPtr wParam, IntPtr lParam);

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
		private static extern IntPtr GetModuleHandle(string lpModuleName);
	}
}
