/*
 * Reads the device identifier through a kernel I/O control call and shows it, then reads the first
 * line of a shortcut file and shows the program path and parameters taken from it. Main runs this
 * once, with a wait cursor that is restored after a five-second pause on the normal path.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Threading;


namespace UniStarter
{
	static class Program
	{
		
		[DllImport("coredll.dll")]
		
		private static extern bool KernelIoControl(int IoControlCode, IntPtr InputBuffer,
		  int InputBufferSize, byte[] OutputBuffer, int OutputBufferSize, ref int BytesReturned);
		
		
		private static int FILE_DEVICE_HAL = 0x00000101;
		private static int FILE_ANY_ACCESS = 0;
		private static int METHOD_BUFFERED = 0;
		/// <summary>
		/// Packs device type into bits 16 and up, access into bits 14-15, function 21 into bits
		/// 2-13 and method into the low bits: 0x101&lt;&lt;16 | 21&lt;&lt;2 gives 0x01010054.
		/// </summary>
		private static int IOCTL_HAL_GET_DEVICEID = ( ( ( FILE_DEVICE_HAL ) << 16 ) | ( ( FILE_ANY_ACCESS ) << 14 ) | ( ( 21 ) << 2 ) | ( METHOD_BUFFERED ) );
		

		private static string GetDeviceID()
		{
			byte[] outBuffer = new byte[0x100];
			int outBufferSize = outBuffer.Length;
			int bytesReturned = 0;
			
			bool ret = KernelIoControl(IOCTL_HAL_GET_DEVICEID, IntPtr.Zero, 0,
				outBuffer, outBufferSize, ref bytesReturned);
			if (ret == false)
			{
				return null;
			}
			
			// Header fields at bytes 4, 12 and 16 give positions within outBuffer itself for the
			// GUID and the trailing data.
			int GUID_Offset = BitConverter.ToInt32(outBuffer, 4);
			int Data_Offset = BitConverter.ToInt32(outBuffer, 12);
			int Data_Size = BitConverter.ToInt32(outBuffer, 16);
			
			StringBuilder stringBuilder = new StringBuilder();
			// The first three GUID fields print as little-endian integers; the fourth is built
			// high byte first, so bytes 0x12, 0x34 print as 1234.
			stringBuilder.Append(String.Format("{0:X8}-{1:X4}-{2:X4}-{3:X4}-",
				BitConverter.ToInt32(outBuffer, GUID_Offset),
				BitConverter.ToInt16(outBuffer, GUID_Offset + 4),
				BitConverter.ToInt16(outBuffer, GUID_Offset + 6),
				outBuffer[GUID_Offset + 8] << 8 | outBuffer[GUID_Offset + 9]));

			// Each data byte is appended as two hex digits with no separator.
			for (int i = Data_Offset; i < Data_Offset + Data_Size; i++)
			{
				stringBuilder.Append(String.Format("{0:X2}", outBuffer[i]));
			}
			return stringBuilder.ToString();
		}
		
		private static void ShowStartInfo()
		{
			Cursor crs = System.Windows.Forms.Cursor.Current;
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			
			string deviceID = GetDeviceID();
			MessageBox.Show(deviceID);
			//try to read lnk
			string line;
			try{
				using (StreamReader sr = new StreamReader(@"\Ekspert\uni\uniScan.lnk"))
				{
					line = sr.ReadLine();
				}
			}catch(Exception ex){
				MessageBox.Show("blad czytania pliku " + ex.Message);
				return;	
			}
			// For 22#"\a\b.exe" -x this keeps \a\b.exe" -x, so the split yields path \a\b.exe and
			// parameters " -x". Without '#', IndexOf gives -1 and the whole line is kept.
			line = line.Substring(line.IndexOf('#') + 1).TrimStart('\"');
			string[] lineP = line.Split('\"');
			string programPath = lineP[0];
			MessageBox.Show("program: "+programPath);
			MessageBox.Show("parametry: "+(lineP.Length > 1 ? lineP[1] : ""));
			try{
				// The pause keeps the wait cursor shown before the saved cursor is put back.
				System.Threading.Thread.Sleep(5000);
			}finally{
				System.Windows.Forms.Cursor.Current = crs;
			}	
		}
		

		[MTAThread]
		static void Main()
		{
			ShowStartInfo();
		}
	}
}
