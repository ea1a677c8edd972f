using System;
using System.IO;
using System.Threading;
using Garvevex.SCP;
using Garvevex.SerialComm;

namespace Garvevex.SDRComm
{
	/// <summary>
	/// Log download exception class
	/// </summary>
	public class LogDownloadException : ApplicationException
	{
		public LogDownloadException() {}
        public LogDownloadException(string message) : base(message) {}
		public LogDownloadException(string message, Exception inner) : base(message, inner) {}
	}
	/// <summary>
	/// The LogDownload provides targeted log downloading methods
	/// to download a log that often has many more days of storage
	/// than is actually used.  The goal of the class is to make this
	/// process easier on the estimated completion time from the user
	/// standpoint.
	/// </summary>
	public class LogDownload
	{
		/// <summary>
		/// Output filename that will be specified for the temporary download.
		/// </summary>
		public string FileName;

		/// <summary>
		/// Specify a range to download
		/// </summary>
		public EDownloadSpans Span;
		
		/// <summary>
		/// Specified start time range (if done in one of the start time ranges
		/// in the DownloadSpan.
		/// </summary>
		public DateTime StartTime;
		
		/// <summary>
		/// Specified end time range (if done in one of the start time ranges
		/// in the DownloadSpan.
		/// </summary>
		public DateTime EndTime;

		/// <summary>
		/// Flag sent to the device along with the download request
		/// </summary>
		public bool RealDownload;

		//
		//  State variables
		//

		/// <summary>
		/// True if a download is currently in progress
		/// </summary>
		protected bool isDownloading;
		public bool IsDownloading
		{ get { return isDownloading; } }

		/// <summary>
		/// Set if the user cancels the download.
		/// </summary>
		protected bool cancel;

		/// <summary>
		/// Set if an error occurred anytime during the operation.
		/// </summary>
		protected bool error;

		/// <summary>
		/// If error is set true, then this will contain the error text that occurred.
		/// </summary>
		protected string errorDescription;

		/// <summary>
		/// SCP port to send the various commands to.
		/// </summary>
		protected SCPPort port;
		
		/// <summary>
		/// YModem class that handles the file download
		/// </summary>
		protected YModem ymod;
		
		/// <summary>
		/// Download thread
		/// </summary>
		protected Thread t;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="Port"></param>
		public LogDownload(SCPPort Port)
		{
			FileName = Path.GetTempFileName();
			Span = EDownloadSpans.SINCE_LAST;

			// Setup default start and end times
			StartTime = new DateTime(0);
			EndTime = new DateTime(0);

			RealDownload = true;

			InitStateVars();

			port = Port;

			// Construct YModem class
			ymod = new YModem(port);

			// Make sure it has an okay timeout value since it may have been used by
			// another command.
			if(ymod.ReceiveTimeoutMS < port.ResponseTimeout)
				ymod.ReceiveTimeoutMS = port.ResponseTimeout;
		}

		/// <summary>
		/// Start a log download
		/// </summary>
		public void Start()
		{
			InitStateVars();
			isDownloading = true;

			t = new Thread(new ThreadStart(DownloadThread));
			t.Start();
		}
		
		/// <summary>
		/// Cancel a log download
		/// </summary>
		public void Cancel()
		{
			cancel = true;
			ymod.Abort();
			while(isDownloading)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Size of the transfer in bytes
		/// </summary>
		public int FileSize
		{
			get 
			{ 
				return (int)ymod.GetTotal(); 
			}
		}

		/// <summary>
		/// Current packet being acknowledged by the device
		/// </summary>
		public int CurrentPacket
		{
			get 
			{ 
				return ymod.nPacketCount; 
			}
		}

		/// <summary>
		/// If an error occurred while attempting to perform the download
		/// of the specified log, then this will be true.
		/// </summary>
		public bool Error
		{
			get { return error; }
		}

		/// <summary>
		/// Error description that occurred during the log download
		/// </summary>
		public string ErrorDescription
		{
			get { return errorDescription; }
		}

		/// <summary>
		/// Initialize the state variables
		/// </summary>
		protected void InitStateVars()
		{
			cancel = false;
			isDownloading = false;

			error = false;
			errorDescription = "No download error.";
		}

		/// <summary>
		/// Download thread
		/// </summary>
		protected void DownloadThread()
		{
			try
			{
				Download();
			}
			catch(Exception ex)
			{
				error = true;
				errorDescription = ex.Message;
			}
			finally
			{
				isDownloading = false;
			}
		}

		/// <summary>
		/// Performs a download to a temporary location for further use
		/// for normal conversion and exporting.
		/// </summary>
		protected void Download()
		{
			byte[] timeFilter = new byte[7];
			Packet logSendPacket, replyPacket;

			// Construct packet to send to the device
			logSendPacket = new Packet(EOpcodes.OPCODE_DOWNLOAD_SDR_LOG);
			replyPacket = new Packet();

			switch(Span)
			{
				case EDownloadSpans.SINCE_LAST:
					logSendPacket.AddData(timeFilter);
					logSendPacket.AddData(timeFilter);
					logSendPacket.AddBool(true);
					break;
				case EDownloadSpans.START_TIME_TO_END_TIME:
					logSendPacket.AddTime(StartTime);
					logSendPacket.AddTime(EndTime);
					logSendPacket.AddBool(false);
					break;
				case EDownloadSpans.START_TIME_TO_END_LOG:
					logSendPacket.AddTime(StartTime);
					logSendPacket.AddData(timeFilter);
					logSendPacket.AddBool(false);
					break;
				case EDownloadSpans.START_LOG_TO_END_TIME:
					logSendPacket.AddData(timeFilter);
					logSendPacket.AddTime(EndTime);
					logSendPacket.AddBool(false);
					break;
				default:
					logSendPacket.AddData(timeFilter);
					logSendPacket.AddData(timeFilter);
					logSendPacket.AddBool(false);
					break;
			}

			// Requested transfer baud rate and download flag
			logSendPacket.AddINT32((int)Garvevex.SerialComm.BaudRates.CBR_115200);
			logSendPacket.AddBool(RealDownload);

			if(port.Send(logSendPacket, replyPacket))
			{
				uint origReadIntTimeout, origReadToMulti, origReadToConst;
				BaudRates origBaudRate;

				// Disable interrupt timeout (this makes a huge difference in the transfer rate)
				origReadIntTimeout = port.DetailedSettings.ReadIntervalTimeout;
				origReadToMulti = port.DetailedSettings.ReadTotalTimeoutMultiplier;
				origReadToConst = port.DetailedSettings.ReadTotalTimeoutConstant;
				port.SetCommTimeouts(1, 1, 1,
					port.DetailedSettings.WriteTotalTimeoutConstant,
					port.DetailedSettings.WriteTotalTimeoutMultiplier);

				// Save old baud rate that we are communicating at and switch to
				// the new baud rate
				origBaudRate = port.DetailedSettings.BasicSettings.BaudRate;
				port.SetBaudRate((BaudRates)replyPacket.GetINT32(0));

				// Assign the output filename and download the file that will be ready and waiting
				// from the device
				bool Ret = true;
				if(cancel == false && ymod.ReceiveFile(FileName) == false)
					Ret = false;

				// Reset timeouts
				port.SetCommTimeouts(origReadIntTimeout, origReadToConst, origReadToMulti,
					port.DetailedSettings.WriteTotalTimeoutConstant,
					port.DetailedSettings.WriteTotalTimeoutMultiplier);

				// Reset baud rate
				port.SetBaudRate(origBaudRate);

				if(Ret != true)
					throw new LogDownloadException("Error occurred during ymodem download.");
			}
			else
			{
				throw new LogDownloadException("Error occurred initiating ymodem download.");
			}
		}
	}
}
