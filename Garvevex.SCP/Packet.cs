using System;
using System.Collections.Generic;
using System.Text;

namespace Garvevex.SCP
{
    /// <summary>
    /// Packet of opcodes and data passed between the office and the SDR
    /// over serial port or datagram
    /// </summary>
    public class Packet
    {
        #region Instance Variables

        /// <summary>
        /// Unsigned 16-bit opcode
        /// </summary>
        private EOpcodes                opcode;

        #endregion
        #region Accessors

        /// <summary>
        /// Packet Length
        /// </summary>
        public ushort ByteCount
        {
            get
            {
                return (ushort)data.Length;
            }
        }

        /// <summary>
        /// Opcode
        /// </summary>
        public EOpcodes Opcode
        {
            get
            {
                return opcode;
            }
            set
            {
                opcode = value;
            }
        }

        #endregion
        #region Type conversion functions
        /// <summary>
        /// Reset packet to same as a  Packet
        /// </summary>
        public void Reset()
        {
            opcode = EOpcodes.OPCODE_HELLO_SDR;
            data = new byte[0];
        }

        /// <summary>
        /// Add to the data in the packet
        /// </summary>
        /// <param name="newData">data to be added</param>
        public void AddData(byte[] newData)
        {
            if (this.data.Length == 0)
                this.data = (byte[])newData.Clone();
            else
            {
                // make a copy of old data
                byte[] temp = new byte[this.data.Length];
                this.data.CopyTo(temp, 0);

                // compute new array size
                this.data = new byte[newData.Length + temp.Length];

                // make the old data the first part
                temp.CopyTo(this.data, 0);

                // append new data
                newData.CopyTo(this.data, temp.Length);
            }
        }

        /// <summary>
        /// Get string starting at given index in packet
        /// </summary>
        /// <param name="idx">index</param>
        /// <returns>the string at that index</returns>
        public string GetString(int idx)
        {
            string s = "";
            if ((idx >= 0) && (idx < this.data.Length))
            {
                int size = this.data.Length - idx;
                for (int i = idx; i < this.data.Length; i++)
                {
                    if (this.data[i] == 0)
                    {
                        size = i - idx;
                        break;
                    }
                }
                if (size > 0)
                {
                    //create an encoding that uses ASCII
                    Encoding enc = Encoding.ASCII;
                    //get characters from byte array and store in enc, convert to string
                    s = enc.GetString(this.data, idx, size);
                }
                return s;
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }



        ///<summary>
        ///add a string to the reply
        ///</summary>
        public void AddString(string str)
        {
            Encoding enc = System.Text.Encoding.ASCII;
            this.AddData(enc.GetBytes(str));
            this.AddUINT8(0);
        }

        ///<summary>
        ///add a string to the reply
        ///</summary>
        /// <param name="str">The string to be added</param>
        /// <param name="fieldWidth">The total number of bytes to use for the string</param>
        public void AddString(string str, int fieldWidth)
        {
            if (str.Length >= fieldWidth)
                str = str.Substring(0, fieldWidth - 1);
            Encoding enc = System.Text.Encoding.ASCII;
            byte[] b = enc.GetBytes(str);
            byte[] temp = new byte[fieldWidth];
            b.CopyTo(temp, 0);
            this.AddData(temp);
        }


        /// <summary>
        /// Get boolean from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the boolean value</returns>
        public bool GetBool(int idx)
        {
            if ((idx >= 0) && (idx < this.data.Length))
            {
                if (this.data[idx] > 0)
                    return (true);
                else
                    return (false);
            }

            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        ///<summary>
        ///add a bool to the reply
        ///</summary>
        public void AddBool(bool b)
        {
            byte[] temp = new byte[1];
            if (b)
                temp[0] = 1;
            else
                temp[0] = 0;
            this.AddData(temp);
        }

        /// <summary>
        /// Get signed byte from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the signed byte value</returns>
        public sbyte GetINT8(int idx)
        {

            if ((idx >= 0) && (idx < this.data.Length))
            {
                return ((sbyte)(this.data[idx]));
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add signed byte to packet
        /// </summary>
        /// <param name="sby"> the signed byte value</param>
        public void AddINT8(sbyte sby)
        {
            byte[] temp = new byte[1];
            temp[0] = unchecked((byte)sby);
            this.AddData(temp);
        }

        /// <summary>
        /// Get byte from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the byte value</returns>
        public byte GetUINT8(int idx)
        {
            if ((idx >= 0) && (idx < this.data.Length))
            {
                return (this.data[idx]);
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add byte to packet
        /// </summary>
        /// <param name="by">the byte value</param>
        public void AddUINT8(byte by)
        {
            byte[] temp = new byte[1];
            temp[0] = by;
            this.AddData(temp);
        }

        /// <summary>
        /// Get int16 from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the int16 value</returns>
        public short GetINT16(int idx)
        {
            if ((idx >= 0) && (idx + 1 < this.data.Length))
            {
                byte[] b = new byte[2];
                b[1] = this.data[idx];
                b[0] = this.data[idx + 1];
                return (BitConverter.ToInt16(b, 0));
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add int16 to packet
        /// </summary>
        /// <param name="s">the int16 value</param>
        public void AddINT16(Int16 s)
        {
            byte[] Value = BitConverter.GetBytes(s);
            byte[] temp = new byte[2];
            temp[0] = Value[1];
            temp[1] = Value[0];
            this.AddData(temp);
        }

        /// <summary>
        /// Get unsigned int16 from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the unsigned int16 value</returns>
        public UInt16 GetUINT16(int idx)
        {
            if ((idx >= 0) && (idx + 1 < this.data.Length))
            {
                byte[] b = new byte[2];
                b[1] = this.data[idx];
                b[0] = this.data[idx + 1];
                return (BitConverter.ToUInt16(b, 0));
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add unsigned int16 to packet
        /// </summary>
        /// <param name="us">the unsigned int16 value</param>
        public void AddUINT16(UInt16 us)
        {
            byte[] Value = BitConverter.GetBytes(us);
            byte[] temp = new byte[2];
            temp[0] = Value[1];
            temp[1] = Value[0];
            this.AddData(temp);
        }

        /// <summary>
        /// Get int32 value from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the int32 value</returns>
        public int GetINT32(int idx)
        {
            if ((idx >= 0) && (idx + 3 < this.data.Length))
            {
                byte[] b = new byte[4];
                b[3] = this.data[idx];
                b[2] = this.data[idx + 1];
                b[1] = this.data[idx + 2];
                b[0] = this.data[idx + 3];
                return (BitConverter.ToInt32(b, 0));
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add int32 to packet
        /// </summary>
        /// <param name="i">the int32 value</param>
        public void AddINT32(Int32 i)
        {
            byte[] Value = BitConverter.GetBytes(i);
            byte[] temp = new byte[4];
            temp[0] = Value[3];
            temp[1] = Value[2];
            temp[2] = Value[1];
            temp[3] = Value[0];
            this.AddData(temp);
        }

        /// <summary>
        /// Get unsigned int32 value from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the unsigned int32 value</returns>
        public UInt32 GetUINT32(int idx)
        {
            if ((idx >= 0) && (idx + 3 < this.data.Length))
            {
                byte[] b = new byte[4];
                b[3] = this.data[idx];
                b[2] = this.data[idx + 1];
                b[1] = this.data[idx + 2];
                b[0] = this.data[idx + 3];
                return (BitConverter.ToUInt32(b, 0));
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add unsigned int32 to packet
        /// </summary>
        /// <param name="ui">the unsigned int32 value</param>
        public void AddUINT32(UInt32 ui)
        {
            byte[] Value = BitConverter.GetBytes(ui);
            byte[] temp = new byte[4];
            temp[0] = Value[3];
            temp[1] = Value[2];
            temp[2] = Value[1];
            temp[3] = Value[0];
            this.AddData(temp);
        }

        /// <summary>
        /// Get float value from packet at given index
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the float value</returns>
        public float GetFloat(int idx)
        {
            if ((idx >= 0) && (idx + 3 < this.data.Length))
            {
                byte[] b = new byte[4];
                b[3] = this.data[idx];
                b[2] = this.data[idx + 1];
                b[1] = this.data[idx + 2];
                b[0] = this.data[idx + 3];
                return (BitConverter.ToSingle(b, 0));
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add float to packet
        /// </summary>
        /// <param name="f">the float value </param>
        public void AddFloat(float f)
        {
            byte[] Value = BitConverter.GetBytes(f);
            byte[] temp = new byte[4];
            temp[0] = Value[3];
            temp[1] = Value[2];
            temp[2] = Value[1];
            temp[3] = Value[0];
            this.AddData(temp);
        }

        /// <summary>
        /// Get a date/time
        /// </summary>
        /// <param name="idx">the byte array index of the value</param>
        /// <returns>the date/time</returns>
        public DateTime GetTime(int idx)
        {
            if ((idx >= 0) && (idx < this.data.Length))
            {
                DateTime t = DateTime.Now;
                try
                {
                    int year = this.data[idx] << 8;
                    year |= this.data[idx + 1];
                    int month = this.data[idx + 2];
                    int day = this.data[idx + 3];
                    int hour = this.data[idx + 4];
                    int minute = this.data[idx + 5];
                    int second = this.data[idx + 6];
                    t = new DateTime(year, month, day, hour, minute, second);
                }

                catch//check to see if failure will happen. if so, use time as datetime.now
                {
                }
                return t;
            }
            throw new PacketIndexException("Invalid index in packet access: " + idx.ToString());
        }

        /// <summary>
        /// Add a date/time to packet
        /// </summary>
        /// <param name="dateTime">the date/time value</param>
        public void AddTime(DateTime dateTime)
        {
            this.AddUINT16((UInt16)dateTime.Year);
            this.AddUINT8((byte)dateTime.Month);
            this.AddUINT8((byte)dateTime.Day);
            this.AddUINT8((byte)dateTime.Hour);
            this.AddUINT8((byte)dateTime.Minute);
            this.AddUINT8((byte)dateTime.Second);
        }
        #endregion

        #region operator overloading, etc

        /// <summary>
        /// operator ==
        /// </summary>
        /// <param name="p1">Packet p1</param>
        /// <param name="p2">Packet p2</param>
        /// <returns>true if equal</returns>
        public static bool operator ==(Packet p1, Packet p2)
        {
            if ((object)p1 == null || (object)p2 == null)
                return ((object)p1 == (object)p2);

            if (p1.opcode == p2.opcode)
            {
                if (p1.data.Length == p2.data.Length)
                {
                    for (int i = 0; i < p1.data.Length; i++)
                    {

                        if (p1.data[i] != p2.data[i])
                            return (false);// not equal if any byte is not the same
                    }
                }
                else
                    return (false);
            }
            else
                return (false);

            return (true);// got here - equal
        }

        /// <summary>
        /// operator!=
        /// </summary>
        /// <param name="p1">Packet p1</param>
        /// <param name="p2">Packet p2</param>
        /// <returns>true if not equal</returns>
        public static bool operator !=(Packet p1, Packet p2)
        {
            if (p1 == p2)
                return (false); // equal if identity comparison true

            return (true); // no equal if here
        }

        /// <summary>
        /// override Equals 
        /// </summary>
        /// <param name="obj">Packet obj</param>
        /// <returns>true if equal else false</returns>
        public override bool Equals(object obj)
        {
            try
            {
                return (this == (Packet)obj);
            }
            catch
            {
                return (false);
            }
        }

        /// <summary>
        /// override getHashCode
        /// </summary>
        /// <returns>hash code</returns>
        public override int GetHashCode()
        {
            int hash = (ushort)this.opcode;
            foreach (byte b in this.data)
                hash = hash * 31 + b;
            return hash;
        }

        /// <summary>
        /// override ToString 
        /// </summary>
        /// <returns>ToString </returns>
        public override string ToString()
        {
            return (String.Format("Packet (opcode={0})", this.opcode));
        }
        #endregion

        #region Constructors

        /// <summary>
        /// Packet data
        /// </summary>
        internal byte[]                 data = new byte[0];

        /// <summary>
        /// Default constructor
        /// </summary>
        public Packet()
        {
            this.opcode = EOpcodes.OPCODE_HELLO_SDR;
        }

        /// <summary>
        /// Create Packet w/ Opcode
        /// </summary>
        /// <param name="newOpcode">create Packet w/ opcode</param>
        public Packet(EOpcodes newOpcode)
        {
            this.opcode = newOpcode;
        }

        /// <summary>
        /// Create Packet w/ Opcode and data
        /// </summary>
        /// <param name="newOpcode">the opcode</param>
        /// <param name="newData">the data to copy</param>
        public Packet(EOpcodes newOpcode, byte[] newData)
        {
            this.opcode = newOpcode;
            this.data = new byte[newData.Length];
            newData.CopyTo(this.data, 0);
        }

        /// <summary>
        /// Copy Constructor for a  Packet
        /// </summary>
        /// <param name="otherPacket">the packet to copy</param>
        public Packet(Packet otherPacket)
        {
            this.opcode = otherPacket.opcode;
            this.data = new byte[otherPacket.data.Length];
            otherPacket.data.CopyTo(this.data, 0);
        }
        #endregion
    }
}
