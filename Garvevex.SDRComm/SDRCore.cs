/*
 * SDRCore drives a remote device over either a serial port or TCP/IP through an SCPPort, and turns
 * each device command into a request/reply exchange of Packet objects. Most commands build a
 * Packet with an opcode and an optional payload, then pass it through Send. Send reports the link
 * state to the UI callback and reads flags or values back from the reply. Open must run before any
 * command, because the port field stays null until then. The last Setup and Status accepted from
 * the device are kept here and replaced only after a reply parses. Static helpers convert between
 * seconds since 1970 and DateTime.
 */
namespace Garvevex.SDRComm
{
  using System;
  using System.Text;
  using System.Windows.Forms;
  using System.Threading;
  using System.Runtime.InteropServices;
  using Garvevex.SCP;
  using Garvevex.SerialComm;
  using Garvevex.SDRComm;
  using Microsoft.Win32;

  /// <summary>
  /// Holds the connection settings, the open port and the device state cached from the last
  /// successful fetches, and shows warning dialogs for most failures.
  /// </summary>
  public class SDRCore
  {
    string portName;
    string ipAddress;
    int ipPort;
    /// <summary>
    /// Null until Open runs; each Open makes a new SCPPort, or an SCPPortIP when IsSerial is false.
    /// </summary>
    SCPPort port;
    /// <summary>
    /// Replaced only when a device setup parses (UpdateSetupFromDevice) or is accepted (SendSetup).
    /// </summary>
    Setup setup;
    Status status;
    /// <summary>
    /// Called with true just before each Send exchange and again with the real outcome, and by Open
    /// with the open result.
    /// </summary>
    UpdateConnectStatusDelegate UpdateConnectStatus;
		
		// registry key names
		public	string			strRegKey					= @"Software\Garvevex\SDRComm";
		public	string			strPortKey				= "Port";
		public	string			strIPAddressKey		= "IPAddress";
		public	string			strIPPortKey			= "IPPort";
		public	string			strDefaultDirKey	= "DefaultDir";
		public	string			strDefaultDir			= @"SDRComm\";
		public	string			strDownloadSpanKey			= "DownloadSpan";
		public	string			strDownloadStartTimeKey	= "DownloadStartTime";
		public	string			strDownloadEndTimeKey		= "DownloadEndTime";	
    public	string			strDownloadContentIdxKey	= "DownloadContentIdx";
		public	string			strDownloadFormatIdxKey	= "DownloadFormatIdx";
		public	string			strSeparateDateTimeKey	= "SeparateDateTime";
		public	string			strOpenAfterDownloadKey	= "OpenAfterDownload";
		public	string			strDisplayAfterDownloadKey= "DisplayAfterDownload";
		public	string			strEventLogKey		= "EventLog";
		public	string			strPeriodicUpdateKey		= "PeriodicUpdate";
    /// <summary>
    /// Open reads these two values as ints and uses them as the response timeouts, in place of its
    /// defaults of 3000 and 15000.
    /// </summary>
    public string strResponseTimeoutDirect  = "ResponseTimeoutDirect";
    public string strResponseTimeoutIP = "ResponseTimeoutIP";

    /// <summary>
    /// Starts in serial mode on "COM1:" with no port open; Open must be called before any device
    /// command.
    /// </summary>
    public SDRCore(UpdateConnectStatusDelegate d)
    {
      portName = "COM1:";
      ipAddress = "192.168.1.1";
			ipPort = 0;
      setup = new Setup();
      status = new Status();
      UpdateConnectStatus = d;
    }

    /// <summary>
    /// Windows CE native call; it is only reached through SystemIdleTimerReset, which checks the
    /// platform first.
    /// </summary>
    [DllImport("coredll.dll", EntryPoint = "SystemIdleTimerReset", SetLastError = true)]
    private static extern void CESystemIdleTimerReset();

    public string PortName
    {
      get
      {
        return this.portName;
      }
      set
      {
        this.portName = value;
      }
    }

    public SCPPort Port
    {
      get
      {
        return this.port;
      }
    }
		
		/// <summary>
		/// Any port name other than the exact text "TCP/IP" is treated as a serial port name, so
		/// setting PortName to "TCP/IP" selects network mode.
		/// </summary>
		public bool IsSerial
		{
			get
			{
				return portName != "TCP/IP";
			}
		}

		public string IPAddress
		{
			get
			{
				return this.ipAddress;
			}
			set
			{
				ipAddress = value;
			}
		}
		public int IPPort
		{
			get
			{
				return this.ipPort;
			}
			set
			{
				ipPort = value;
			}
		}

    public Setup Setup
    {
      get
      {
        return this.setup;
      }
      set
      {
        setup = value;
      }
    }

    public Status Status
    {
      get
      {
        return this.status;
      }
      set
      {
        status = value;
      }
    }

    public bool Open()
    {
      Microsoft.Win32.RegistryKey key;
      int timeOutSerial = 3000;
      int timeOutTCP = 15000;

      // A missing key leaves both defaults in place; a stored value must unbox as an int for the
      // casts below to succeed.
      key = Registry.CurrentUser.OpenSubKey(strRegKey);
      if (key != null)
      {
        timeOutSerial = (int)key.GetValue(strResponseTimeoutDirect, timeOutSerial);
        timeOutTCP = (int)key.GetValue(strResponseTimeoutIP, timeOutTCP);
        key.Close();
      }

      Cursor.Current = Cursors.WaitCursor;
      
      bool ok = false;
      // Closes any earlier connection before the field is overwritten, so reopening does not leave
      // the previous port open.
      this.Close();
      if (IsSerial)
      {
        port = new SCPPort(portName);
        port.ResponseTimeout = timeOutSerial;
      }
      else
      {
        port = new SCPPortIP(ipAddress, ipPort);
        port.ResponseTimeout = timeOutTCP;
      }
      // The port is kept even when opening fails, so later calls use an unopened port rather than
      // null.
      ok = port.Open();
      
      Cursor.Current = Cursors.Default;

      UpdateConnectStatus(ok);

      return ok;
    }
    

    public void Close()
    {
      if (port != null)
      {
        port.Close();
      }
    }

    public bool SetBaudRate(BaudRates baudRate)
    {
      return port.SetBaudRate(baudRate);
    }

    /// <summary>
    /// Reporting true first marks the link as active while the exchange runs; the second call shows
    /// whether it actually succeeded.
    /// </summary>
    public bool Send(Packet packetSend, Packet packetReply)
    {
      UpdateConnectStatus(true);
      bool sent = port.Send(packetSend, packetReply);
      UpdateConnectStatus(sent);
      return sent;
    }

    /// <summary>
    /// Parses into a new Status object, so on an invalid reply the cached status keeps its previous
    /// value and false is returned.
    /// </summary>
    public bool FetchStatus()
    {
      Packet outPacket = new Packet(EOpcodes.OPCODE_GET_SDR_STATUS);
      Packet inPacket = new Packet();
      Status status;

      if (Send(outPacket, inPacket))
      {
        status = new Status();

        try
        {
          status.Set(inPacket);
        }
        catch (InvalidStatusException except)
        {
          MessageBox.Show("The status received from the device was invalid (error: " + except.Message + "). Please try to get the status again.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }

        this.status = status;
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Works like FetchStatus, but a NewerSetupException is not fatal: after the warning, the
    /// partly understood setup is still stored and true is returned.
    /// </summary>
    public bool UpdateSetupFromDevice()
    {
      Packet outPacket = new Packet(EOpcodes.OPCODE_GET_SDR_SETUP);
      Packet inPacket = new Packet();
      Setup setup;

      if (Send(outPacket, inPacket))
      {
        setup = new Setup();

        try
        {
          setup.Set(inPacket);
        }
        catch (InvalidSetupException except)
        {
          MessageBox.Show("The setup received from the device was invalid (error: " + except.Message + "). Please try to get the setup again.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
        catch (NewerSetupException)
        {
          MessageBox.Show("The setup received from the device contains setup parameters that this program does not understand. Parameters that are recognized will be displayed, but you will not be able to send new setups to the device. Please use the device front panel to make changes to the setup. To prevent this message from reoccurring, please download and begin using the latest SDRComm from www.garvevex.com.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        // Reached both after a clean parse and after the NewerSetupException warning.
        this.setup = setup;
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// Fills the caller's object instead of the cached setup; any exception while parsing gives
    /// false, and the object may then be partly filled.
    /// </summary>
    public bool FetchSetup(Setup setupFromCaller)
    {
      Packet outPacket = new Packet(EOpcodes.OPCODE_GET_SDR_SETUP);
      Packet inPacket = new Packet();
      bool parseOk;

      // Calls the port directly, so the connection-status callback is not invoked and no dialog is
      // shown on failure.
      if (port.Send(outPacket, inPacket))
      {
        try
        {
          setupFromCaller.Set(inPacket);
          parseOk = true;
        }
        catch(Exception)
        {
          parseOk = false;
        }
      }
      else
      {
        return false;
      }

      return parseOk;
    }

    public bool SayHello()
    {
      Packet outPacket = new Packet(EOpcodes.OPCODE_HELLO_SDR);
      Packet inPacket = new Packet();
      
      if (Send(outPacket, inPacket))
      {
        return true;
      }
      else
      {
        return false;
      }
    }

    /// <summary>
    /// The device answers with a flag in reply byte 0; false means it rejected the time, and each
    /// failure path shows its own warning.
    /// </summary>
    public bool SetTime(DateTime dateTime)
    {
      Packet outPacket = new Packet(EOpcodes.OPCODE_SET_SDR_TIME);
      Packet inPacket = new Packet();

      outPacket.AddTime(dateTime);

      if (Send(outPacket, inPacket))
      {
        if(inPacket.GetBool(0))
        {
          return true;
        }
        else
        {
          MessageBox.Show("The device indicated that the time sent was unacceptable. Please try again.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
      }
      else
      {
        MessageBox.Show("Failed sending time to the device. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
    }

    /// <summary>
    /// The cached setup becomes setupToSend only after the device sets the acceptance flag in reply
    /// byte 0.
    /// </summary>
    public bool SendSetup(Setup setupToSend)
    {
      Packet outPacket;
      Packet inPacket = new Packet();

      outPacket = setupToSend.Get();

      if (Send(outPacket, inPacket))
      {
        if (inPacket.GetBool(0))
        {
          setup = setupToSend;
          return true;
        }
        else
        {
          MessageBox.Show("The device indicated that the setup sent was unacceptable. Please try again.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
          return false;
        }
      }
      else
      {
        MessageBox.Show("Failed sending setup to device. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
    }

    public bool GetVersion(ref string version)
    {
      Packet outPacket = new Packet(EOpcodes.OPCODE_GET_SDR_VERSION);
      Packet inPacket = new Packet();

      if (Send(outPacket, inPacket))
      {
        version = inPacket.GetString(0);
        return true;
      }
      else
      {
        MessageBox.Show("An error occurred retrieving the version. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        return false;
      }
    }

		public bool SetSetupToDefaults()
		{
			Packet outPacket = new Packet(EOpcodes.OPCODE_SET_DEFAULT_SETUP);
			Packet inPacket = new Packet();

			if ( Send( outPacket, inPacket ) )
			{
				return true;
			}
			else
			{
				MessageBox.Show("Failed communicating with the device. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}
		
		/// <summary>
		/// In TCP/IP mode the user may decline the network connection, which switches to serial
		/// mode on "COM1:". SayHello runs only if Open succeeds.
		/// </summary>
		public bool AppInit()
		{
			if (!IsSerial)
			{
				DialogResult result;
				result = MessageBox.Show(string.Format("Connect to {0}?", IPAddress), "SDRComm", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
				if (result == DialogResult.No)
					PortName = "COM1:";
			}
	
			if (Open() && SayHello())
				return true;
			else
				return false;
		}

		public void AppExit()
		{
			Close();
		}

		public string AppVersion
		{
			get
			{
				return "SDRComm v 3.3, build 6";
			}
		}
		
		/// <summary>
		/// Adds the seconds to midnight, 1 January 1970, without any time-zone conversion; for
		/// example, 86400 gives midnight on 2 January 1970.
		/// </summary>
		public static DateTime DateTimeFromCTime( uint cTime )
		{
			DateTime uTime = new DateTime( 1970, 1, 1 );

			return uTime.AddSeconds( cTime );
		}

		/// <summary>
		/// Inverse of DateTimeFromCTime. Fractional seconds are dropped by the cast, so 1970-01-01
		/// 00:01:30.7 gives 90.
		/// </summary>
		public static uint CTimeFromDateTime( DateTime dt )
		{
			DateTime baseTime = new DateTime( 1970, 1, 1 );

			// Any date at or before the base time gives 0 instead of a negative count.
			if ( dt > baseTime ) return (uint)( dt - baseTime ).TotalSeconds;
			else return 0;
		}

		/// <summary>
		/// Sends the value as a float and expects an acceptance flag in reply byte 0.
		/// </summary>
		public bool Calibrate( double current, int sensorToCalibrate )
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			// A value of 1 selects the stage opcode; every other value selects the secondary
			// sensor.
			if( sensorToCalibrate == 1 )
				outPacket = new Packet(EOpcodes.OPCODE_SET_SDR_STAGE);
			else
				outPacket = new Packet(EOpcodes.OPCODE_SET_SECONDARY_SENSOR);

			outPacket.AddFloat((float) current);

			if ( Send( outPacket, inPacket ) )
			{
				if ( inPacket.GetBool( 0 ) )
				{
					return true;
				}
				else
				{
					MessageBox.Show( "The device rejected the supplied value. Please try again." ,"SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					return false;
				}
			}
			else
			{
				MessageBox.Show( "Failed sending new value to the device. Please check port settings  and connections." ,"SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning );
				return false;
			}
		}

		/// <summary>
		/// Sends the current time first and sends the factory-default command only if the time was
		/// accepted.
		/// </summary>
		public bool SetToFactoryDefaults()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			// When SetTime fails it shows its own warning, and the generic message below appears
			// as a second dialog.
			if ( SetTime( DateTime.Now ) )
			{
				outPacket = new Packet( EOpcodes.OPCODE_SET_FACTORY_DEFAULTS );

				if ( Send( outPacket, inPacket ) )
				{
					MessageBox.Show( "Do NOT power down the device as long as the front panel is displaying the message \"Erasing log. Do NOT power down.\"", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning );
					// give the device some time to erase it's log
					Thread.Sleep( 3000 );
					return true;
				}
				else
				{
					return false;
				}
			}
			else
			{
				MessageBox.Show("One or more commands failed. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}    
		}

		/// <summary>
		/// Sends the operating-mode opcode with a 16-bit value of 1; only delivery is checked, and
		/// the reply content is ignored.
		/// </summary>
		public bool SetAcceleratedMode()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_SET_OPERATING_MODE );
			outPacket.AddUINT16(1);

			if ( Send( outPacket, inPacket ) )
			{
				return true;
			}
			else
			{
				MessageBox.Show("Failed commanding accelerated mode. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}

		public bool ResetPassword()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_SET_SDR_PASSWORD );

			if ( Send( outPacket, inPacket ) )
			{
				return true;
			}
			else
			{
				MessageBox.Show("Failed commanding password reset. Please check port settings and connections.", "SDRComm", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return false;
			}
		}

		/// <summary>
		/// After the command is delivered, it pauses 500 ms and then runs the InitiateSend
		/// handshake; its result is the handshake's result.
		/// </summary>
		public bool ActivateUpgrade()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_UPGRADE_SDR );

			// We want the port to look for '<' instead of possibly 27
			// so we send this command directly
			if( port.Send( outPacket, inPacket ) )
			{
				Thread.Sleep( 500 );
				return InitiateSend();
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Repeats a handshake for up to 5000 ms by TickCount: it writes byte 27, waits 500 ms,
		/// then reads the available bytes until one equals 67. With the sleeps, there are at most
		/// about ten write attempts before it returns false.
		/// </summary>
		public bool InitiateSend()
		{
			byte b;

			int startTime = Environment.TickCount;
			// Discards bytes already buffered, so an old 67 cannot end the handshake early.
			port.FlushInput();
			while(Environment.TickCount - startTime < 5000)
			{
				port.Write( 27 );
				
				Thread.Sleep( 500 );
				// The time check is repeated here, so a steady stream of other bytes cannot keep
				// the loop running past the window.
				while (port.Read(out b) && Environment.TickCount - startTime < 5000)
				{  
					if(b == 67)
					{
						return true;
					}
				}
			}

			return false;
		}
		
		public string GetAsserts()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_GET_ASSERTS );

			if ( Send( outPacket, inPacket ) )
			{
				return inPacket.GetString( 0 );
			}
			else
			{
				return "Error retrieving asserts!";
			}
		}

		public bool ClearAsserts()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_CLEAR_ASSERTS );

			return Send(outPacket, inPacket);
		}

		public bool SetGateControl( bool bOn )
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_ENABLE_GATE_CONTROL );
			outPacket.AddBool( bOn );

			return Send( outPacket, inPacket );
		}

		/// <summary>
		/// Builds a readable gate summary. It starts from the cached Status, and with refresh it
		/// replaces those values with a live reading without updating Status. If the refresh
		/// exchange fails, the cached values are used silently.
		/// </summary>
		public string GetGatePosition( bool refresh )
		{
			StringBuilder result = new StringBuilder();
			float percentOpen = Status.GatePosition;
			bool isMoving = Status.GateMovement == EGateMovements.Moving;

			// The live reply carries the percentage as a float at offset 0 and the moving flag as
			// a bool at offset 4.
			if( refresh )
			{
				Packet outPacket = new Packet( EOpcodes.OPCODE_READ_GATE_POSITION );
				Packet inPacket = new Packet();

				if ( Send( outPacket, inPacket ) )
				{
					percentOpen = inPacket.GetFloat( 0 );
					isMoving = inPacket.GetBool( 4 );
				}
			}

			// For example, 50 percent with a MaxGateHeight of 8 gives 4, shown as "Gate open 50%
			// 4.00ft"; a height of zero or less is reported as closed.
			float height = Status.MaxGateHeight * ( percentOpen / 100f );

			if ( height > 0 )
			{
				result.Append( string.Format("Gate open {0}% {1}ft",percentOpen.ToString("0"), height.ToString("0.00") ) );
				if ( isMoving )
					result.Append( " Moving" );
				else
					result.Append( " Stationary" );
			}
			else
				result.Append( "Gate closed" );

			return result.ToString();
		}

		public bool SetGatePosition( float percentOpen )
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_MOVE_GATE );
			outPacket.AddFloat( percentOpen );

			return Send( outPacket, inPacket );
		}

		public bool DeleteRatingTable()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_DELETE_RTABLE );
			outPacket.AddUINT8( 0x12 );

			return Send( outPacket, inPacket );
		}

		/// <summary>
		/// Sends one packet per row, with column 0 and column 1 as floats. It stops at the first
		/// failure, and entries already sent are not undone. numPairs must not exceed the table's
		/// rows; a value of 0 returns true without any exchange.
		/// </summary>
		public bool SendRatingTable( float[,] table, int numPairs )
		{
			Packet outPacket;
			Packet inPacket;
			bool ok = true;

			for( int i = 0; i < numPairs; i++ )
			{
				outPacket = new Packet( EOpcodes.OPCODE_ADD_RTABLE_ENTRY );
				inPacket = new Packet();

				outPacket.AddFloat( table[i,0] );
				outPacket.AddFloat( table[i,1] );

				ok = Send( outPacket, inPacket );

				// A reply byte of 255 counts as a rejection even though the exchange itself
				// succeeded.
				if( ok && inPacket.GetUINT8( 0 ) == 255 )
					ok = false;

				if( !ok )
					break;
			}

			return ok;
		}

		/// <summary>
		/// First asks for the entry count, then requests each entry by index. On a failure partway
		/// through, it returns false but leaves the partly filled table and the full count in the
		/// out parameters.
		/// </summary>
		public bool GetRatingTable( out float[,] table, out int numPairs )
		{
			Packet outPacket;
			Packet inPacket;
			bool ok = true;

			numPairs = 0;
			table = null;

			// get the number of pairs
			outPacket = new Packet( EOpcodes.OPCODE_GET_NUM_RTABLE_ENTRIES );
			inPacket = new Packet();

			if( Send( outPacket, inPacket ) )
			{
				// The count is read as a single byte, so a table holds at most 255 entries and the
				// byte cast of the index below never wraps.
				numPairs = inPacket.GetUINT8( 0 );
				table = new float[numPairs,2];
			}
			else
			{
				return false;
			}

			// now get all of the pairs
			for( int i = 0; i < numPairs; i++ )
			{
				outPacket = new Packet( EOpcodes.OPCODE_READ_RTABLE_ENTRY );
				inPacket = new Packet();

				// The reply carries an acceptance flag at byte 0 and the two floats at offsets 1
				// and 5.
				outPacket.AddUINT8( (byte)i );

				if( Send( outPacket, inPacket ) )
				{
					if( inPacket.GetBool( 0 ) )
					{
						table[i,0] = inPacket.GetFloat( 1 );
						table[i,1] = inPacket.GetFloat( 5 );
						continue;
					}
				}

				// Reached when the exchange fails or the device flags the entry as unavailable;
				// the successful path skips this through continue.
				ok = false;
				break;
			}

			return ok;
		}

		public bool ResetVolumeDelivered()
		{
			Packet outPacket;
			Packet inPacket = new Packet();

			outPacket = new Packet( EOpcodes.OPCODE_RESET_VOLUME_DELIVERED );

			return Send( outPacket, inPacket );
		}

    /// <summary>
    /// Does nothing off Windows CE, so the native coredll entry point is never called on other
    /// platforms.
    /// </summary>
    public void SystemIdleTimerReset()
    {
      if (System.Environment.OSVersion.Platform == System.PlatformID.WinCE)
      {
        CESystemIdleTimerReset();
      }
    }

  }
}
