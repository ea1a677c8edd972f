using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;

namespace Garvevex.SerialComm
{
	/// <summary>
	/// A serial port with Windows CE style settings and timeouts, over System.IO.Ports.SerialPort.
	/// Every member is virtual so that other transports (TCP/IP) can take its place.
	/// A device that refuses the modem-line controls, such as a pseudo-terminal, is opened as a plain
	/// stream with the same reads, writes and timeouts.
	/// </summary>
	public class Port
	{
		protected bool isOpen;
		private string portName = "COM1:";
		private DetailedPortSettings detailedSettings = new DetailedPortSettings();
		private SerialPort serial;
		private FileStream line;

		private const int FIONREAD = 0x541B;

		[DllImport("libc", SetLastError = true)]
		private static extern int ioctl(int fd, int request, out int count);

		public Port()
		{
		}

		public bool IsOpen
		{
			get { return isOpen; }
		}

		/// <summary>
		/// Port name; a Windows CE style name such as "COM1:" loses its colon when opened.
		/// </summary>
		public string PortName
		{
			get { return portName; }
			set { portName = value; }
		}

		public DetailedPortSettings DetailedSettings
		{
			get { return detailedSettings; }
			set { detailedSettings = value; }
		}

		public virtual bool Open()
		{
			if (isOpen)
				Close();

			DetailedPortSettings s = detailedSettings;
			serial = new SerialPort(portName.TrimEnd(':'), (int)s.BasicSettings.BaudRate,
				System.IO.Ports.Parity.None, s.BasicSettings.ByteSize, System.IO.Ports.StopBits.One);
			if (s.OutX || s.InX)
				serial.Handshake = Handshake.XOnXOff;
			else if (s.OutCTS && s.RTSControl == RTSControlFlows.RTS_CONTROL_HANDSHAKE)
				serial.Handshake = Handshake.RequestToSend;
			serial.DtrEnable = s.DTRControl == DTRControlFlows.DTR_CONTROL_ENABLE;
			if (s.WriteTotalTimeoutConstant > 0)
				serial.WriteTimeout = (int)s.WriteTotalTimeoutConstant;

			try
			{
				serial.Open();
				isOpen = true;
			}
			catch (IOException) when (File.Exists(serial.PortName))
			{
				serial = null;
				line = new FileStream(portName, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
				isOpen = true;
			}
			catch (Exception)
			{
				isOpen = false;
			}
			return isOpen;
		}

		public virtual bool Close()
		{
			if (serial != null && serial.IsOpen)
				serial.Close();
			if (line != null)
				line.Close();
			line = null;
			isOpen = false;
			return true;
		}

		public virtual bool SetBaudRate(BaudRates baudRate)
		{
			detailedSettings.BasicSettings.BaudRate = baudRate;
			if (isOpen && serial != null)
			{
				try
				{
					serial.BaudRate = (int)baudRate;
				}
				catch (Exception)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Windows CE style timeouts in milliseconds: a read waits at most
		/// readTotalConst + readTotalMult * bytes, and ends early when readInterval passes between bytes.
		/// </summary>
		public virtual bool SetCommTimeouts(uint readInterval, uint readTotalConst, uint readTotalMult,
			uint writeTotalConst, uint writeTotalMult)
		{
			detailedSettings.ReadIntervalTimeout = readInterval;
			detailedSettings.ReadTotalTimeoutConstant = readTotalConst;
			detailedSettings.ReadTotalTimeoutMultiplier = readTotalMult;
			detailedSettings.WriteTotalTimeoutConstant = writeTotalConst;
			detailedSettings.WriteTotalTimeoutMultiplier = writeTotalMult;
			return true;
		}

		public virtual bool Read(out byte by)
		{
			byte[] b = new byte[1];
			bool ok = Read(b) == 1;
			by = b[0];
			return ok;
		}

		/// <summary>
		/// Reads until the buffer is full or the read timeouts pass; returns the number of bytes read.
		/// </summary>
		public virtual int Read(byte[] buffer)
		{
			if (!isOpen)
				return 0;

			DetailedPortSettings s = detailedSettings;
			long total = s.ReadTotalTimeoutConstant + (long)s.ReadTotalTimeoutMultiplier * buffer.Length;
			int start = Environment.TickCount;
			int last = start;
			int read = 0;
			try
			{
				while (read < buffer.Length)
				{
					int waiting = BytesWaiting();
					if (waiting > 0)
					{
						read += Stream.Read(buffer, read, Math.Min(waiting, buffer.Length - read));
						last = Environment.TickCount;
						continue;
					}
					int now = Environment.TickCount;
					if (now - start >= total)
						break;
					if (read > 0 && s.ReadIntervalTimeout > 0 && now - last >= s.ReadIntervalTimeout)
						break;
					Thread.Sleep(1);
				}
			}
			catch (Exception)
			{
			}
			return read;
		}

		public virtual bool Write(byte by)
		{
			return Write(new byte[] { by });
		}

		public virtual bool Write(byte[] buffer)
		{
			if (!isOpen)
				return false;
			try
			{
				Stream.Write(buffer, 0, buffer.Length);
				Stream.Flush();
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		public virtual uint NumberBytesInputBuffer()
		{
			if (!isOpen)
				return 0;
			try
			{
				return (uint)BytesWaiting();
			}
			catch (Exception)
			{
				return 0;
			}
		}

		/// <summary>
		/// Returns true if a character is waiting in the input buffer.
		/// </summary>
		public virtual bool KeyPressed()
		{
			return NumberBytesInputBuffer() != 0;
		}

		public virtual void FlushInput()
		{
			if (isOpen && serial != null)
				serial.DiscardInBuffer();
			else if (isOpen)
			{
				int waiting = BytesWaiting();
				if (waiting > 0)
					Stream.Read(new byte[waiting], 0, waiting);
			}
		}

		public virtual void FlushOutput()
		{
			if (isOpen && serial != null)
				serial.DiscardOutBuffer();
		}

		public virtual bool Break
		{
			get { return isOpen && serial != null && serial.BreakState; }
			set { if (isOpen && serial != null) serial.BreakState = value; }
		}

		public virtual bool DTREnable
		{
			get { return isOpen && serial != null && serial.DtrEnable; }
			set { if (isOpen && serial != null) serial.DtrEnable = value; }
		}

		public virtual bool RTSEnable
		{
			get { return isOpen && serial != null && serial.RtsEnable; }
			set { if (isOpen && serial != null && serial.Handshake != Handshake.RequestToSend) serial.RtsEnable = value; }
		}

		/// <summary>
		/// DSR line; a line without modem signals (such as a pseudo-terminal) reports the port's open state.
		/// </summary>
		public virtual bool DSRState
		{
			get { return ModemLine(true); }
		}

		/// <summary>
		/// CTS line; a line without modem signals (such as a pseudo-terminal) reports the port's open state.
		/// </summary>
		public virtual bool CTSState
		{
			get { return ModemLine(false); }
		}

		private Stream Stream
		{
			get { return serial != null ? serial.BaseStream : line; }
		}

		private int BytesWaiting()
		{
			if (serial != null)
				return serial.BytesToRead;
			int count;
			return ioctl((int)line.SafeFileHandle.DangerousGetHandle(), FIONREAD, out count) == 0 ? count : 0;
		}

		private bool ModemLine(bool dsr)
		{
			if (!isOpen || serial == null)
				return isOpen;
			try
			{
				return dsr ? serial.DsrHolding : serial.CtsHolding;
			}
			catch (Exception)
			{
				return isOpen;
			}
		}
	}
}
