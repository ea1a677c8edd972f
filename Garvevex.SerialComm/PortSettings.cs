using System;

namespace Garvevex.SerialComm
{
	/// <summary>
	/// Baud rates; each member carries its rate in bits per second, the number that goes to the device.
	/// </summary>
	public enum BaudRates : int
	{
		CBR_9600   = 9600,
		CBR_19200  = 19200,
		CBR_38400  = 38400,
		CBR_57600  = 57600,
		CBR_115200 = 115200
	}

	public enum Parity : byte
	{
		NOPARITY = 0
	}

	public enum StopBits : byte
	{
		ONESTOPBIT = 0
	}

	public enum RTSControlFlows : byte
	{
		RTS_CONTROL_HANDSHAKE = 2
	}

	public enum DTRControlFlows : byte
	{
		DTR_CONTROL_ENABLE = 1
	}

	/// <summary>
	/// Line settings: baud rate, data bits, parity and stop bits.
	/// </summary>
	public class BasicPortSettings
	{
		public BaudRates BaudRate = BaudRates.CBR_9600;
		public byte ByteSize = 8;
		public Parity Parity = Parity.NOPARITY;
		public StopBits StopBits = StopBits.ONESTOPBIT;
	}

	/// <summary>
	/// Line settings, flow control and the Windows CE style read and write timeouts (milliseconds).
	/// </summary>
	public class DetailedPortSettings
	{
		public BasicPortSettings BasicSettings = new BasicPortSettings();
		public bool OutCTS;
		public bool OutDSR;
		public bool OutX;
		public bool InX;
		public bool TxContinueOnXOff;
		public bool DSRSensitive;
		public RTSControlFlows RTSControl;
		public DTRControlFlows DTRControl;
		public uint ReadIntervalTimeout;
		public uint ReadTotalTimeoutConstant;
		public uint ReadTotalTimeoutMultiplier;
		public uint WriteTotalTimeoutConstant;
		public uint WriteTotalTimeoutMultiplier;

		public DetailedPortSettings()
		{
			Init();
		}

		protected virtual void Init()
		{
			BasicSettings = new BasicPortSettings();
		}
	}
}
