/*
 * Frames Packet objects for an SDR link and exchanges them as request and reply over a port,
 * either the serial base Port or, in SCPPortIP, a TCP socket. Send takes a process-wide lock,
 * bumps the packet number and calls SendOnce up to twice. SendOnce waits out any dead time, writes
 * the frame through SendPacket, polls for the first reply byte and parses the reply with
 * GetPacket. A read or write failure, a wrong header, packet number or length, or a bad CRC starts
 * a dead time that the next attempt must wait out. PortSettings supplies the line and timeout
 * defaults, which SCPPortIP also uses to emulate serial read timeouts.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Garvevex.SerialComm;
using System.Net.Sockets;

namespace Garvevex.SCP
{
    public class SCPPort : Port
    {
        /// <summary>
        /// Request frames start with 170 and replies must start with 85, so an echoed request is
        /// rejected by GetPacket's header check.
        /// </summary>
        protected const byte header     = 170;
        protected const byte respHeader = 85;

        /// <summary>
        /// Incremented once per Send call, not once per attempt, so the retry carries the same
        /// number, and the reply must echo it. As a byte it wraps from 255 to 0.
        /// </summary>
        protected byte packetNumber;

        /// <summary>
        /// Set by DeadTimeStart after a failure and cleared by WaitForDeadTimeToBeOver once
        /// deadtime has passed since deadtimeStart.
        /// </summary>
        protected bool  deadtimeActive;
        protected int   deadtimeStart;

        /// <summary>
        /// Both are in milliseconds and are measured against Environment.TickCount: how long
        /// SendOnce waits for the first reply byte, and the quiet gap kept after a failure.
        /// </summary>
        protected int   responseTimeout = 3000;
        protected int   deadtime        = 220;

        /// <summary>
        /// Static, so sends on every SCPPort instance in the process are serialized, not just sends
        /// on one port.
        /// </summary>
        protected static Mutex SendLock = new Mutex();

        public override bool Open()
        {
            if (base.Open())
            {
                Thread.Sleep(35);
                return true; 
            }
            return false;
        }

        public virtual bool Send(Packet packetToSend, Packet packetReply)
        {
            if (!isOpen)
                return false;

            bool result = false;

            if (SendLock.WaitOne())
            {
                try
                {
                    packetNumber++;

                    // A failed first attempt gets exactly one retry. Its dead-time wait comes from
                    // whichever failure path called DeadTimeStart.
                    if (!SendOnce(packetToSend, packetReply))
                    {
                        // send once again
                        if (SendOnce(packetToSend, packetReply))
                            result = true;
                    }
                    else
                        result = true;
                }
                finally
                {
                    // Released in finally so an exception from the port layer cannot leave other
                    // senders blocked forever.
                    SendLock.ReleaseMutex();
                }
            }

            return result;
        }


        /// <summary>
        /// In milliseconds; only the wait for the first reply byte uses it.
        /// </summary>
        public virtual int ResponseTimeout
        {
            get { return this.responseTimeout; }
            set { this.responseTimeout = value; }
        }

        #region Constructors
        public SCPPort()
            : base()
        {
            // Each port starts with the SCP defaults from PortSettings instead of the base
            // defaults.
            DetailedSettings = new PortSettings();
        }

        public SCPPort(string portName)
            : base()
        {
            DetailedSettings = new PortSettings();
            this.PortName = portName;
        }

        #endregion
        #region Protected
        protected bool SendOnce(Packet packetToSend, Packet packetReply)
        {
            WaitForDeadTimeToBeOver();

            // Send.
            if (!SendPacket(packetToSend))
                return false;

            // Receive response.
            int start = Environment.TickCount;
            // Polls every 100 ms for the first reply byte, so the default 3000 ms gives about 30
            // checks. Only the first byte is awaited here; GetPacket relies on the port's read
            // timeouts for the rest.
            while ((this.NumberBytesInputBuffer() == 0) && (Environment.TickCount - start < (this.ResponseTimeout)))
                Thread.Sleep(100);

            if (this.NumberBytesInputBuffer() == 0)
            {
                // No reply arrived in time, so a retry will wait at least deadtime ms before it
                // sends.
                DeadTimeStart();

                return false;
            }

            if (!GetPacket(packetReply))
                return false;

            // success
            return true;
        }

        protected bool SendPacket(Packet packetToSend)
        {
            ushort crc = 0;
            byte by;
            // The frame is 6 header bytes, the payload and 2 CRC bytes. For example,
            // OPCODE_GET_SDR_VERSION with no data gives 8 bytes: 170, number, 0x70, 0x02, 0x00,
            // 0x00, CRC high, CRC low.
            byte[] output = new byte[6 + packetToSend.ByteCount + 2];
            int index = 0;
            // Leftover input is discarded first so that GetPacket reads only bytes that arrive
            // after this request.
            if (this.NumberBytesInputBuffer() > 0)
                this.FlushInput();
            // Each byte goes into the running CRC in the order it is written. Opcode and length go
            // high byte first, matching Packet's big-endian fields.
            CRC16.CRCByte(ref crc, SCPPort.header);
            output[index++] = SCPPort.header;
            CRC16.CRCByte(ref crc, packetNumber);
            output[index++] = packetNumber;
            by = (byte)((ushort)(packetToSend.Opcode) >> 8);
            CRC16.CRCByte(ref crc, by);
            output[index++] = by;
            by = (byte)((ushort)packetToSend.Opcode);
            CRC16.CRCByte(ref crc, by);
            output[index++] = by;
            by = (byte)(packetToSend.ByteCount >> 8);
            CRC16.CRCByte(ref crc, by);
            output[index++] = by;
            by = (byte)packetToSend.ByteCount;
            CRC16.CRCByte(ref crc, by);
            output[index++] = by;
            CRC16.CRCBlock(ref crc, packetToSend.data);
            packetToSend.data.CopyTo(output, index);
            index += packetToSend.data.Length;
            // Two zero bytes are run through the CRC before its value is taken, and the value goes
            // out high byte first. GetPacket accepts a reply only when the CRC over all of its
            // bytes, including the two received CRC bytes, ends at zero.
            CRC16.CRCByte(ref crc, 0);
            CRC16.CRCByte(ref crc, 0);
            output[index++] = (byte)(crc >> 8);
            output[index++] = (byte)(crc);

            // A write failure has already started dead time inside PutBytes.
            return (this.PutBytes(output));
        }

        protected bool GetPacket(Packet packetReply)
        {
            ushort crc = 0;
            byte by;

            // Cleared first, so after a false return the reply may hold a partly parsed opcode and
            // should not be used.
            packetReply.Reset();

            // header
            if (!GetByteCRC(out by, ref crc))
                return false;

            if (by != SCPPort.respHeader)
            {
                DeadTimeStart();
                return false;
            }

            // packet number
            if (!GetByteCRC(out by, ref crc))
                return false;

            // A reply with a different packet number is rejected, for example an answer to an
            // earlier request that timed out.
            if (by != packetNumber)
            {
                DeadTimeStart();
                return false;
            }

            // opcode
            if (!GetByteCRC(out by, ref crc))
                return false;
            // The opcode and byte count arrive high byte first and are rebuilt by shifting the
            // first byte left 8 bits.
            EOpcodes opcode = (EOpcodes)(by << 8);
            if (!GetByteCRC(out by, ref crc))
                return false;
            opcode = (EOpcodes)((ushort)opcode | by);
            packetReply.Opcode = opcode;

            // byte count
            if (!GetByteCRC(out by, ref crc))
                return false;

            ushort bytes = (ushort)(by << 8);
            if (!GetByteCRC(out by, ref crc))
                return false;
            bytes |= by;

            // A zero byte count skips the data read and goes straight to the CRC.
            if (bytes != 0)
            {
                byte[] data = new byte[bytes];
                // Read may return fewer bytes than asked once its timeout passes, and a short
                // count fails the frame.
                ushort read = (ushort)this.Read(data);
                CRC16.CRCBlock(ref crc, data);
                if (bytes != read)
                {
                    DeadTimeStart();
                    return false;
                }

                packetReply.AddData(data);
            }

            // CRC
            if (!GetByteCRC(out by, ref crc))
                return false;

            if (!GetByteCRC(out by, ref crc))
                return false;

            if (crc != 0)
            {
                DeadTimeStart();
                return false;
            }
            return true;
        }

        /// <summary>
        /// These write one byte or a block and fold it into a CRC held by the caller; the CRC is
        /// updated whether or not the write succeeded.
        /// </summary>
        protected bool PutByteCRC(byte by, ref ushort CRC)
        {
            bool result = this.PutByte(by);
            CRC16.CRCByte(ref CRC, by);

            return result;
        }
        protected bool PutBytesCRC(byte[] bytes, ref ushort CRC)
        {
            bool result = this.PutBytes(bytes);
            CRC16.CRCBlock(ref CRC, bytes);

            return result;
        }

        /// <summary>
        /// Write failures start dead time here, so callers only pass false up.
        /// </summary>
        protected bool PutByte(byte by)
        {
            if (!this.Write(by))
            {
                DeadTimeStart();
                return false;
            }
            return true;
        }

        protected bool PutBytes(byte[] bytes)
        {
            // An empty array is not written and counts as success.
            if (bytes.Length > 0)
                if (!this.Write(bytes))
                {
                    DeadTimeStart();
                    return false;
                }
            return true;
        }

        protected bool GetByteCRC(out byte by, ref ushort CRC)
        {
            // The byte is folded into the CRC even when the read fails; the false result then
            // stops the caller before the CRC is used.
            bool result = this.GetByte(out by);
            CRC16.CRCByte(ref CRC, by);

            return result;
        }

        protected bool GetByte(out byte by)
        {
            if (!this.Read(out by))
            {
                DeadTimeStart();
                return false;
            }
            return true;
        }

        protected void DeadTimeStart()
        {
            deadtimeActive = true;
            deadtimeStart = Environment.TickCount;
        }

        protected void WaitForDeadTimeToBeOver()
        {
            if (deadtimeActive)
            {
                int elapsed = Environment.TickCount - deadtimeStart;
                // Example: a failure at tick 1000 and the next send at tick 1100 give an elapsed
                // time of 100, so with the default 220 ms it sleeps 120 ms. Clearing the flag
                // means one failure delays only one send.
                if (elapsed < deadtime)
                    Thread.Sleep(deadtime - elapsed);
                deadtimeActive = false;
            }
        }
        #endregion
    }

    /// <summary>
    /// Runs the SCP protocol over a TCP stream socket by overriding the Port byte I/O. Serial-only
    /// controls are emulated or ignored.
    /// </summary>
    public class SCPPortIP : SCPPort
    {
        #region declarations.
        private System.Net.Sockets.Socket sckt;

        private string ipAddress;
        private int ipPort;

        /// <summary>
        /// Time data last arrived. Write reconnects when more than 100 s pass without any.
        /// </summary>
        DateTime dtLastRx;
        #endregion

        public SCPPortIP()
            : base("TCP/IP")
        {
            // Defaults used when no address or port is given.
            ipAddress = "192.168.1.1";
            ipPort = 3001;
        }

        public SCPPortIP(string ipAddress, int ipPort) : base("TCP/IP")
        {
            this.ipAddress = ipAddress;
            this.ipPort = ipPort;
        }

        #region method overrides.
        
        public override bool Open()
        {
            // Reopening drops any existing connection first.
            if (isOpen)
                this.Close();

            try
            {
                // Up to two connect attempts, one second apart after a failure. An exception from
                // name resolution lands in the outer catch and ends the attempts.
                for (int retries = 0; retries < 2; retries++)
                {
                    System.Net.IPHostEntry hostEntry = System.Net.Dns.GetHostEntry(this.ipAddress);

                    // Prefers the first IPv4 address from DNS and falls back to the first listed
                    // address.
                    System.Net.IPAddress ipAddress = Array.Find(hostEntry.AddressList, a => a.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork) ?? hostEntry.AddressList[0];

                    System.Net.IPEndPoint ipEndPoint = new System.Net.IPEndPoint(ipAddress, this.ipPort);
                    sckt = new System.Net.Sockets.Socket(ipAddress.AddressFamily, System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp);

                    try
                    {
                        sckt.Connect(ipEndPoint);
                        this.isOpen = true;
                        sckt.SetSocketOption(System.Net.Sockets.SocketOptionLevel.Tcp, System.Net.Sockets.SocketOptionName.Debug, 1);
                        break;
                    }
                    catch (ArgumentNullException)
                    {
                    }
                    catch (System.Net.Sockets.SocketException)
                    {
                    }
                    catch (System.Exception)
                    {
                    }

                    sckt.Close();
                    System.Threading.Thread.Sleep(1000 * 1);
                }
            }
            catch (Exception)
            {
            }

            if (this.isOpen)
            {
                // After connecting it waits 500 ms and restarts the idle clock, so Write does not
                // reconnect at once on an unset dtLastRx.
                System.Threading.Thread.Sleep(500);
                dtLastRx = DateTime.Now;
            }

            return isOpen;
        }

        public override bool Close()
        {
            if (isOpen)
            {
                try
                {
                    // Shutdown errors are ignored so that the socket still gets closed and isOpen
                    // cleared; Close always reports success.
                    sckt.Shutdown(System.Net.Sockets.SocketShutdown.Both);
                }
                catch (System.Net.Sockets.SocketException)
                {
                }
                sckt.Close();
            }

            this.isOpen = false;

            return true;
        }

        /// <summary>
        /// A socket has no baud rate, so the value is ignored and success is reported.
        /// </summary>
        public override bool SetBaudRate(BaudRates baudRate)
        {
            return true;
        }

        /// <summary>
        /// The values passed here are ignored; Read takes its timeouts from DetailedSettings
        /// instead.
        /// </summary>
        public override bool SetCommTimeouts(uint ReadIntervalTimeout, uint ReadTotalTimeoutConstant, uint ReadTotalTimeoutMultiplier,
            uint WriteTotalTimeoutConstant, uint WriteTotalTimeoutMultiplier)
        {
            return true;
        }

        public override bool Read(out byte by)
        {
            by = 0;
            if (!isOpen)
                return false;

            byte[] b_array = new byte[1];
            int result = this.Read(b_array);
            if (result == 1)
            {
                by = b_array[0];
                return true;
            }
            return false;
        }

        public override int Read(byte[] buffer)
        {
            if (!this.isOpen)
                return 0;

            try
            {
                // Wait for the whole buffer, as a serial port does, until the read timeouts pass
                int amountRead = 0;
                int start = Environment.TickCount;
                // Emulates a serial total read timeout of a constant plus a per-byte multiplier.
                // With PortSettings, a 20-byte read waits up to 100 + 10 * 20 = 300 ms, and a
                // 1-byte read waits up to 110 ms.
                long timeout = DetailedSettings.ReadTotalTimeoutConstant + (long)DetailedSettings.ReadTotalTimeoutMultiplier * buffer.Length;
                while (amountRead < buffer.Length && Environment.TickCount - start < timeout)
                {
                    // Receive is called only when Available shows data, with 1 ms sleeps between
                    // checks otherwise.
                    if (sckt.Available > 0)
                    {
                        dtLastRx = DateTime.Now;
                        amountRead += sckt.Receive(buffer, amountRead, buffer.Length - amountRead, System.Net.Sockets.SocketFlags.None);
                    }
                    else
                        Thread.Sleep(1);
                }
                // This can be less than buffer.Length when time runs out, so callers compare the
                // count.
                return amountRead;
            }
            catch (ArgumentNullException)
            {
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (System.Exception)
            {
            }

            // Any socket error reconnects and reports that nothing was read.
            this.Close();
            this.Open();
            return 0;
        }

        public override bool Write(byte by)
        {
            if (!isOpen)
                return false;

            byte[] b_array = new byte[1];
            b_array[0] = by;
            return Write(b_array);
        }

        public override bool Write(byte[] buffer)
        {
            if (!this.isOpen)
                return false;

            // Must reset after 100 seconds.
            if ((DateTime.Now - dtLastRx).TotalSeconds > 100.0)
            {
                // More than 100 s have passed since data last arrived, so the connection is
                // rebuilt before sending.
                this.Close();
                this.Open();
            }

            try
            {
                this.sckt.Send(buffer);

                return true;
            }
            catch (ArgumentNullException)
            {
            }
            catch (System.Net.Sockets.SocketException)
            {
            }
            catch (System.Exception)
            {
            }

            // A failed send reconnects but does not resend. The false result goes back through
            // PutBytes, which starts dead time.
            this.Close();
            this.Open();
            return false;
        }

        public override uint NumberBytesInputBuffer()
        {
            if (isOpen)
                return (uint)sckt.Available;
            else
                return 0;
        }

        /// <summary>
        /// KeyPressed
        /// Returns nonzero if a character is waiting in the input buffer.
        /// </summary>
        public override bool KeyPressed()
        {
            return (NumberBytesInputBuffer() != 0);
        }

        /// <summary>
        /// FlushInput
        /// </summary>
        public override void FlushInput()
        {
            // Reads exactly the bytes already available and discards them. With none, Read returns
            // at once because its loop needs amountRead below a zero length.
            byte[] by = new byte[NumberBytesInputBuffer()];

            this.Read(by);
        }

        public override void FlushOutput()
        {
        }

        /// <summary>
        /// Break and the modem lines are emulated and their setters do nothing. DTR, DSR and CTS
        /// report this port's open flag.
        /// </summary>
        public override bool Break
        {
            get { return false; }
            set { }
        }
        
        #region Name_Changed_OR_Should_Not_Be_in_Physical_Port_Class
        public override bool DTREnable
        {
            get { return this.isOpen; }
            set { }
        }

        public override bool RTSEnable
        {
            // Reports the open state through the base IsOpen accessor instead of the field.
            get { return (base.IsOpen); }
            set { }
        }

        public override bool DSRState
        {
            get { return (this.isOpen); }
        }

        public override bool CTSState
        {
            get { return (this.isOpen); }
        }
        #endregion
        #endregion
    }

    /// <summary>
    /// SCP defaults for the serial link: 115200 baud, 8 data bits, no parity, one stop bit, CTS
    /// output flow control and RTS handshake.
    /// </summary>
    public class PortSettings : DetailedPortSettings
    {
        protected override
        void Init()
        {
            base.Init();
            base.BasicSettings.BaudRate = BaudRates.CBR_115200;
            base.BasicSettings.ByteSize = 8;
            base.BasicSettings.Parity = Parity.NOPARITY;
            base.BasicSettings.StopBits = StopBits.ONESTOPBIT;
            base.OutCTS = true;
            base.OutDSR = false;
            base.OutX = false;
            base.InX = false;
            base.RTSControl = RTSControlFlows.RTS_CONTROL_HANDSHAKE;
            base.DTRControl = DTRControlFlows.DTR_CONTROL_ENABLE;
            base.TxContinueOnXOff = true;
            base.DSRSensitive = false;
            base.ReadIntervalTimeout = 200;
            // The read total timeout is 100 ms plus 10 ms per byte, so an 8-byte frame read at
            // once gets 180 ms. SCPPortIP.Read applies the same two values.
            base.ReadTotalTimeoutConstant = 100;
            base.ReadTotalTimeoutMultiplier = 10;
            base.WriteTotalTimeoutConstant = 100;
            base.WriteTotalTimeoutMultiplier = 10;
        }
    }
}
