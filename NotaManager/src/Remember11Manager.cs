/*
 * Reads a zero-terminated byte string from the first process with the given name, starting at a
 * fixed address, and converts it with RuficatorForUTF.ConvertToRus or ConvertToEng. It returns
 * null when no such process exists. The byte list lives on the instance and is cleared after each
 * conversion, so the next call starts empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;

namespace NotaManager
{
	public class Remember11Manager: IRemember11Manager
	{
		byte[] _buf = new byte[1];

		List<byte> _allBytes = new List<byte>();

		private const int PROCESS_VM_READ = 0x0010;

		[DllImport("kernel32.dll")]
		public static extern IntPtr OpenProcess(int dwDesiredAccess, bool bInheritHandle, int dwProcessId);

		[DllImport("kernel32.dll")]
		public static extern bool ReadProcessMemory(int hProcess, int lpBaseAddress, byte[] lpBuffer, int dwSize, ref int lpNumberOfBytesRead);

		[DllImport("kernel32.dll")]
		public static extern bool CloseHandle(IntPtr hObject);

		public string GetCurrentText(string processName, bool russian = false)
		{
			var processes = Process.GetProcessesByName(processName);

			if(processes.Length == 0)
			{
				return null;
			}

			var processHandle = OpenProcess(PROCESS_VM_READ, false, processes[0].Id);

			int bytesRead = 0;
			int addr = 15208288;

			while (true)
			{
				ReadProcessMemory((int)processHandle, addr, _buf, 1, ref bytesRead);

				// The cap is checked before a byte is added, so at most 10001 bytes are kept: at
				// Count 10000 one more byte is added, and then the loop stops.
				if ((_buf[0] == 0) || (_allBytes.Count > 10000))
				{
					break;
				}

				_allBytes.Add(_buf[0]);

				++addr;
			}

			CloseHandle(processHandle);

			var bytes = _allBytes.ToArray();


			string result = null;

			if (russian)
			{
				result = bytes.ConvertToRus();
			}
			else
			{
				result = bytes.ConvertToEng();
			}

			_allBytes.Clear();

			return result;
		}
	}
}
