using System;
using System.IO;
using System.Threading;

namespace Garvevex.SDRComm
{
	/// <summary>
	/// Convert file exception class
	/// </summary>
	public class LogConvertException : ApplicationException
	{
		public LogConvertException() {}
        public LogConvertException(string message) : base(message) {}
		public LogConvertException(string message, Exception inner) : base(message, inner) {}
	}

	/// <summary>
	/// The LogConvert class will convert a SDR data file to 
	/// CSV text format.
	/// </summary>
	public class LogConvert
	{
		/// <summary>
		/// Input filename containing the binary SDR data
		/// </summary>
		protected string inputFileName;
		public string InputFileName
		{ 
			get { return inputFileName; } 
			set { inputFileName = value; } 
		} 

		/// <summary>
		/// Filename that the converted data will be written to
		/// </summary>
		protected string outputFileName;
		public string OutputFileName
		{ 
			get { return outputFileName; } 
			set { outputFileName = value; } 
		} 

		/// <summary>
		/// What the contents of the download will be
		/// </summary>
		protected EDownloadContents content;
		public EDownloadContents Content
		{ 
			get { return content; } 
			set { content = value; } 
		} 

		/// <summary>
		/// Export the binary data to a CSV text format
		/// </summary>
		protected bool exportToCSV;
		public bool ExportToCSV
		{ 
			get { return exportToCSV; } 
			set { exportToCSV = value; } 
		} 

		/// <summary>
		/// What type of export to perform
		/// </summary>
		protected EExportFormats format;
		public EExportFormats Format
		{ 
			get { return format; } 
			set { format = value; } 
		} 
		
		/// <summary>
		/// Instead of writing both date and time contents in one
		/// data field, separate them into two data fields
		/// </summary>
		protected bool separateDateTime;
		public bool SeparateDateTime
		{ 
			get { return separateDateTime; } 
			set { separateDateTime = value; } 
		} 

		/// <summary>
		/// If this is true, then as the file is being converted it 
		/// will be added to the LogEntries collection below.
		/// </summary>
		protected bool convertToLogEntryCollection;
		public bool ConvertToLogEntryCollection
		{ 
			get { return convertToLogEntryCollection; } 
			set { convertToLogEntryCollection = value; } 
		} 

		/// <summary>
		/// Log entry collection
		/// </summary>
		protected LogEntryCollection logEntries;
		public LogEntryCollection LogEntries
		{ 
			get { return logEntries; } 
			set { logEntries = value; } 
		} 

		/// <summary>
		/// Device setup.  The current setup as read from the device
		/// is required to perform an accuate conversion.
		/// </summary>
		protected Setup setup;
		public Setup Setup
		{ 
			get { return setup; } 
			set { setup = value; } 
		} 
		
		/// <summary>
		/// Write a header to the CSV file containing the device setup
		/// values followed by the column names.
		/// </summary>
		protected bool writeHeader;
		public bool WriteHeader
		{ 
			get { return writeHeader; } 
			set { writeHeader = value; } 
		} 

		
		/// <summary>
		/// Append data to the output file instead of overwriting
		/// </summary>
		protected bool appendToOutputFile;
		public bool AppendToOutputFile
		{ 
			get { return appendToOutputFile; } 
			set { appendToOutputFile = value; } 
		} 

		/// <summary>
		/// Version of software
		/// </summary>
		protected string version;
		public string Version
		{
			get { return version; }
			set { version = value; }
		}

		/// <summary>
		/// True if the conversion is currently in progress
		/// </summary>
		protected bool isConverting;
		public bool IsConverting
		{ 
			get { return isConverting; } 
		} 

		/// <summary>
		/// Current log line that is being converted
		/// </summary>
		protected int currentLogLine;
		public int CurrentLogLine
		{ 
			get { return currentLogLine; } 
		} 

		/// <summary>
		/// Total amount of log entries to be converteded
		/// </summary>
		protected int totalLogLines;
		public int TotalLogLines
		{ 
			get { return totalLogLines; } 
		} 

		/// <summary>
		/// If an error occurred while converting the specified
		/// log, then this will be true.
		/// </summary>
		protected bool error;
		public bool Error { get { return error; } }

		/// <summary>
		/// Error description that occurred during the conversion.
		/// </summary>
		protected string errorDescription;
		public string ErrorDescription { get { return errorDescription; } }

		/// <summary>
		/// Set if the user cancels the conversion.
		/// </summary>
		protected bool cancel;

		/// <summary>
		/// Constructor
		/// </summary>
		public LogConvert()
		{
			inputFileName = Path.GetTempFileName();

			outputFileName = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			outputFileName += "\\log.csv";

			content = EDownloadContents.DATA;

			exportToCSV = false;

			format = EExportFormats.GROUP_CSV;

			separateDateTime = true;

			convertToLogEntryCollection = false;

			logEntries = new LogEntryCollection();

			writeHeader = false;

			appendToOutputFile = false;

			setup = new Setup();

			version = "?.??";

			InitStateVars();
		}

		/// <summary>
		/// Start the conversion of the current log file specified in the setup property
		/// </summary>
		public void Start()
		{
			InitStateVars();
			isConverting = true;

			t = new Thread(new ThreadStart(ConvertThread));
			t.Start();
		}
		
		/// <summary>
		/// Stops the conversion of the specified log
		/// </summary>
		public void Cancel()
		{
			cancel = true;

			while(isConverting)
			{
				Thread.Sleep(100);
			}
		}

		/// <summary>
		/// Initialize the state variables
		/// </summary>
		protected void InitStateVars()
		{
			cancel = false;
			isConverting = false;
			currentLogLine = 0;
			totalLogLines = 0;
			error = false;
			errorDescription = "No conversion error.";

			dtLastExport = new DateTime(0);

			int groupSize;

			// Assign group size
			if(setup.DeviceType == EDeviceTypes.WaterMonitor)
			{
				groupSize = 10;
			}
			else
			{
				if(setup.SecondarySensorEnable == false)
				{
					groupSize = 19;
				}
				else
				{
					groupSize = 25;
				}
			}

			groupExport = new string[groupSize];
			for(int i = 0; i < groupSize; i++)
				groupExport[i] = "";

		}

		/// <summary>
		/// Conversion trhead
		/// </summary>
		protected void ConvertThread()
		{
			try
			{
				Convert();
			}
			catch(Exception ex)
			{
				error = true;
				errorDescription = ex.Message;
			}
			finally
			{
				isConverting = false;
			}
		}

		/// <summary>
		/// Convert
		/// </summary>
		protected void Convert()
		{
			FileStream fin = null;
			StreamWriter sw = null;
			string str;

			// Setup file to read from
			try
			{
				fin = new FileStream(inputFileName, FileMode.Open, FileAccess.Read);
			}
			catch(Exception ex)
			{
				throw new LogConvertException("Failed opening binary log file: " + ex.ToString());
			}

			// Setup file to write from
			if(exportToCSV)
			{
				try
				{
					sw = new StreamWriter(outputFileName, appendToOutputFile);
				}
				catch
				{
					fin.Close();
					throw new LogConvertException("Failed creating CSV file (the file may be in use.)");
				}
			}

			// Read from input file
			BinaryReader br = new BinaryReader(fin);


			// Make sure the file is not empty
			if(fin.Length > 0)
			{
				// Write header if it exists
				if(exportToCSV && writeHeader)
				{
					try
					{
						str = "";
						// Date, Time
						if(setup.DeviceType == EDeviceTypes.WaterMonitor)
						{
							sw.Write("\' station name, SW ver");
							str += setup.StationName + ", " + Version;
						}
						else
						{
							
							sw.Write("\' station name, wdid, SW ver");
							str += setup.StationName + ", " + setup.WDID + ", " + Version;
						}

						// Put external sensor information here
						if(setup.SensorType == ESensorTypes.Encoder)
						{
							sw.Write(", wheel size");
							str += ", " + setup.WheelSize;
						}
						else if(setup.SensorType == ESensorTypes.SDI12)
						{
							sw.Write(", SDI cmd, SDI addr");
							str += ", " + setup.SDISensorCommand + ", " + setup.SDISensorAddress;
						}
						else
						{
							sw.Write(", warmup, slope, offset");
							str += ", " + setup.AnalogWarmup + ", " + setup.Slope + ", " + setup.Offset;
						}
						sw.Write(", avg time");
						str += ", " + setup.SensorAveragingTime;

						if(setup.DeviceType != EDeviceTypes.WaterMonitor)
						{
							if(setup.SecondarySensorEnable)
							{
								if(setup.SensorType2 == ESensorTypes.Encoder)
								{
									sw.Write(", wheel size2");
									str += ", " + setup.WheelSize2;
								}
								else if(setup.SensorType2 == ESensorTypes.SDI12)
								{
									sw.Write(", SDI cmd2, SDI addr2");
									str += ", " + setup.SDISensorCommand2 + ", " + setup.SDISensorAddress2;
								}
								else
								{
									sw.Write(", warmup2, slope2, offset2");
									str += ", " + setup.AnalogWarmup2 + ", " + setup.Slope2 + ", " + setup.Offset2;
								}
								sw.Write(", avg time2");
								str += ", " + setup.SensorAveragingTime2;
							}
						}
						if(setup.DeviceType == EDeviceTypes.WaterMonitor)
						{
							sw.Write(", meas point, ref point");
							str += ", " + setup.MeasuringPoint;
							str += ", " + setup.ReferencePoint;
						}
						else
						{
							sw.Write(", disch calc, parshall width, weir coef, coef A, coef B, coef C, gauge height shift, gate area fixed, gate area");

							if(!setup.DischargeCalcEnabled)
								str += ", Disabled";
							else
								str += ", " + setup.DischargeEquation;

							str += ", " + setup.ParshallFlumeWidth;
							str += ", " + setup.WeirCoefficient;
							str += ", " + setup.DischargeCoefficientA;
							str += ", " + setup.DischargeCoefficientB;
							str += ", " + setup.DischargeCoefficientC;
							str += ", " + setup.GaugeHeightShift;
							str += ", " + setup.FixedGateArea;
							str += ", " + setup.GateArea;
						}

						if(setup.DeviceType == EDeviceTypes.DitchMaster)
						{
							sw.Write(", target source");
							if(setup.TargetWaterLevel)
								str += ", water level";
							else
								str += ", discharge";

							sw.Write(", min level, start height, k factor, deadband, control interval, gate width, max gate height, failure action");
							str += ", " + setup.MinDitchLevel;
							str += ", " + setup.StartupGateHeight;
							str += ", " + setup.KFactor;
							str += ", " + setup.Deadband;
							str += ", " + setup.GateControlInterval;
							str += ", " + setup.GateWidth;
							str += ", " + setup.MaxGateHeight;
							str += ", " + setup.GateControlFailureAction;
						}

						sw.WriteLine();
						sw.WriteLine(str);

						if(format == EExportFormats.FLAT_CSV)
						{
							if(separateDateTime)
								sw.Write("\' date,time,");
							else
								sw.Write("\' date time,");
							sw.WriteLine("label,value,units,quality");
						}
						else if(format == EExportFormats.GROUP_CSV)
						{
							if(separateDateTime)
								sw.Write("\' date,time,");
							else
								sw.Write("\' date time,");
						
							if(setup.DeviceType == EDeviceTypes.SDR)
							{
								if(setup.SecondarySensorEnable == false)
									sw.Write("Stage,units,quality,Discharge,units,quality,Daily Stage,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Events");
								else
									sw.Write("Stage,units,quality,Discharge,units,quality,Daily Stage,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Stage2,units,quality,Daily Stage2,units,quality,Events");
								sw.WriteLine();
							}
							else if(setup.DeviceType == EDeviceTypes.WaterMonitor)
							{
								sw.WriteLine("Level,units,quality,Daily Level,units,quality,Batt Voltage,units,quality,Events");
							}
							else if(setup.DeviceType == EDeviceTypes.DitchMaster)
							{
								// Figure out how many fields are required
								// Does the device have a secondary sensor that is enabled?
								if(setup.SecondarySensorEnable == false)
									sw.Write("Ditch Level,units,quality,Discharge,units,quality,Daily Ditch,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Events");
								else
									sw.Write("Ditch Level,units,quality,Discharge,units,quality,Daily Ditch,units,quality,Volume,units,quality,Batt Voltage,units,quality,Daily Discharge,units,quality,Canal Level,units,quality,Daily Canal,units,quality,Events");
								sw.WriteLine();
							}
						}
					}
					catch(Exception ex)
					{
						br.Close();
						sw.Close();
						throw new LogConvertException("Failed writing to CSV file: " + ex.ToString());
					}
				}

				totalLogLines = (int)fin.Length / LogEntry.SizeOfLogEntry;
				for(int i = 0; i < totalLogLines; i++)
				{
					if(cancel)
						break;

					LogEntry le;
					try
					{
						le = new LogEntry(br.ReadBytes(LogEntry.SizeOfLogEntry), setup.StageRightDigits);
					}
					catch(ApplicationException ex)
					{
						br.Close();

						if(exportToCSV)
							sw.Close();
						throw new LogConvertException(string.Format("Error in log conversion: {0}", ex.ToString()));
					}
					try
					{
						if(le.IsValid)
						{
							bool export = false;
							if(le.IsDebug || content == EDownloadContents.DATA_AND_EVENTS)
							{
								export = true;
							}
							else if(le.IsMeasurement && content == EDownloadContents.DATA)
							{
								export = true;
							}
							else if(le.IsEvent && content == EDownloadContents.EVENTS)
							{
								export = true;
							}
							
							if(export)
							{
								if(exportToCSV)
									Export(le, sw, (i == totalLogLines - 1));
								
								if(convertToLogEntryCollection)
									logEntries.Add(le);
							}
						}
					}
					catch(Exception ex)
					{
						br.Close();

						if(exportToCSV)
							sw.Close();
						throw new LogConvertException("Failed writing to CSV file: " + ex.ToString());
					}
					currentLogLine = i;
				}

				// The last group is still pending when the last record was not exported
				if(exportToCSV && format == EExportFormats.GROUP_CSV && Array.Exists(groupExport, f => f.Length > 0))
					WriteGroupEntry(sw);
			}
			// Close the binary SDR file
			br.Close();

			// Close the csv file if necesary
			if(exportToCSV)
				sw.Close();
		}

		/// <summary>
		/// Export a log entry to a file using a stream writer
		/// Handles the export to different formats as a result
		/// </summary>
		/// <param name="entry"></param>
		/// <param name="sw"></param>
		/// <param name="LastEntry">Indicates to the function that it is the last entry in the log so
		/// it can write out the last group when exporting in the group format.</param>
		protected void Export(LogEntry entry, StreamWriter sw, bool LastEntry)
		{
			if(format == EExportFormats.FLAT_CSV)
			{
				sw.WriteLine(entry.ToFlatCSV(separateDateTime));
			}
			else
			{
				bool bIsValid = false;

				if((dtLastExport.Ticks == 0) || (dtLastExport == entry.Time))
				{
					// Show this section of data since it is part of the current group
					bIsValid = AddEntryToGroupExport(entry);

				}
				else
				{
					// Write out entry since the time as changed to a new group
					WriteGroupEntry(sw);

					// Add this entry to the fields
					bIsValid = AddEntryToGroupExport(entry);
				}
				
				if(bIsValid)
				{
					// Remember this time for the next comparison
					dtLastExport = entry.Time;

					// If it is the last entry in the log, then show the group
					if(LastEntry)
						WriteGroupEntry(sw);
				}
			}
		}

		/// <summary>
		/// Adds an entry (belonging to a certain group of fields) to the export 
		/// contents for viewing.
		/// </summary>
		/// <param name="entry">Log entry to assign to the ascii group data</param>
		/// <returns>Returns false if an invalid log entry type was supplied</returns>
		protected bool AddEntryToGroupExport(LogEntry entry)
		{
			// Variables that help in the export process.
			// Option fields are used when there are more types of the
			// specified type
			bool bIsValid = true;
			bool bIsOption = false;

			// Current field index that the entry will be assigned to
			// for the current concatenated line of text.
			int fieldIndex = 0;

			switch(entry.Type)
			{
				case ELogEntryTypes.WATERLEVEL:
					fieldIndex = 0;
					if(setup.DeviceType != EDeviceTypes.WaterMonitor)
						bIsOption = true;
					break;
				case ELogEntryTypes.STAGE:
					fieldIndex = 0;
					if(setup.DeviceType != EDeviceTypes.SDR)
						bIsOption = true;
					break;
				case ELogEntryTypes.DITCH_LEVEL:
					fieldIndex = 0;
					if(setup.DeviceType != EDeviceTypes.DitchMaster)
						bIsOption = true;
					break;

				case ELogEntryTypes.DAILY_WATERLEVEL:
					fieldIndex = 3;
					if(setup.DeviceType != EDeviceTypes.WaterMonitor)
						bIsOption = true;
					break;
				case ELogEntryTypes.DISCHARGE:
					fieldIndex = 3;
					if(setup.DeviceType == EDeviceTypes.WaterMonitor)
						bIsOption = true;
					break;

				case ELogEntryTypes.DAILY_STAGE:
					fieldIndex = 6;
					if(setup.DeviceType != EDeviceTypes.SDR)
						bIsOption = true;
					break;
				case ELogEntryTypes.DAILY_DITCH:
					fieldIndex = 6;
					if(setup.DeviceType != EDeviceTypes.DitchMaster)
						bIsOption = true;
					break;

				case ELogEntryTypes.DAILY_VOLUME:
					fieldIndex = 9;
					if(setup.DeviceType == EDeviceTypes.WaterMonitor)
						bIsOption = true;
					break;

				case ELogEntryTypes.BATTERY_VOLTAGE:
					if(setup.DeviceType == EDeviceTypes.WaterMonitor)
						fieldIndex = 6;
					else
						fieldIndex = 12;
					break;
				case ELogEntryTypes.DAILY_DISCHARGE:
					fieldIndex = 15;
					if(setup.DeviceType == EDeviceTypes.WaterMonitor)
						bIsOption = true;
					break;

				case ELogEntryTypes.STAGE_TWO:
					fieldIndex = 18;
					if((setup.DeviceType != EDeviceTypes.SDR) ||
						(setup.SecondarySensorEnable == false))
						bIsOption = true;
					break;
				case ELogEntryTypes.CANAL_LEVEL:
					fieldIndex = 18;
					if((setup.DeviceType != EDeviceTypes.DitchMaster) ||
						(setup.SecondarySensorEnable == false))
						bIsOption = true;
					break;

				case ELogEntryTypes.DAILY_STAGE_TWO:
					fieldIndex = 21;
					if((setup.DeviceType != EDeviceTypes.SDR) ||
						(setup.SecondarySensorEnable == false))
						bIsOption = true;
					break;
				case ELogEntryTypes.DAILY_CANAL:
					fieldIndex = 21;
					if((setup.DeviceType != EDeviceTypes.DitchMaster) ||
						(setup.SecondarySensorEnable == false))
						bIsOption = true;
					break;

				default:
					bIsOption = true;
					break;
			}

			// Options are marked as events
			if(bIsOption)
			{
				if(setup.DeviceType == EDeviceTypes.WaterMonitor)
					fieldIndex = 9;	// offset for event
				else
				{
					if(setup.SecondarySensorEnable == false)
						fieldIndex = 18;
					else
						fieldIndex = 24;
				}
			}

			// Make sure they da not specify an out of bounds index to the export array
			// if we go against an invalid export item at this point
			if(fieldIndex < groupExport.Length)
			{
				if(bIsOption == false)
				{
					groupExport[fieldIndex] = entry.Value;
					groupExport[fieldIndex + 1] = entry.Units;
					groupExport[fieldIndex + 2] = entry.QualityLong;
				}
				else
				{
					if(groupExport[fieldIndex].Length == 0)
					{
						groupExport[fieldIndex] = entry.Name;
					}
					else
					{
						groupExport[fieldIndex] = groupExport[fieldIndex] + "|" + entry.Name;
					}
					if(entry.HasReading())
					{
						groupExport[fieldIndex] = groupExport[fieldIndex] + ":" + entry.Value;
					}
				}
			}
			else
			{
				// Out of bounds, invalid export 
				bIsValid = false;
			}

			return bIsValid;
		}

		/// <summary>
		/// Writes out the current group of data to the CSV file for
		/// the group export type and clears the exports variable.
		/// </summary>
		/// <param name="sw"></param>
		protected void WriteGroupEntry(StreamWriter sw)
		{
			// Write out the date time of the last entry
			sw.Write(string.Format("{0}/{1}/{2}",
				dtLastExport.Month.ToString("00"), 
				dtLastExport.Day.ToString("00"), 
				dtLastExport.Year.ToString("0000")));
			if(separateDateTime)
				sw.Write(",");
			else
				sw.Write(" ");
			
			sw.Write(string.Format("{0}:{1}:{2}",             
				dtLastExport.Hour.ToString("00"), 
				dtLastExport.Minute.ToString("00"),
				dtLastExport.Second.ToString("00")));

			// Write out the rest of the log entry
			int i;
			for(i = 0; i < groupExport.Length; i++)
				sw.Write("," + groupExport[i]);
			sw.WriteLine();

			// Cleanup thereby making them available the next time-group that occurs
			for(i = 0; i < groupExport.Length; i++)
				groupExport[i] = "";
		}

		/// <summary>
		/// Last export time
		/// </summary>
		protected DateTime dtLastExport;

		/// <summary>
		/// Group export contents
		/// </summary>
		protected string[] groupExport;
		
		/// <summary>
		/// Conversion thread
		/// </summary>
		protected Thread t;
	}
}
