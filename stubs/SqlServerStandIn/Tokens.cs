// Part of the stand-in for SQL Server: writes the TDS tokens of a reply and reads the parameters
// of an RPC request.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SqlServerStandIn
{
    public class TokenWriter
    {
        private readonly MemoryStream m_Stream = new MemoryStream();

        public byte[] ToArray()
        {
            return m_Stream.ToArray();
        }

        public void Byte(byte value)
        {
            m_Stream.WriteByte(value);
        }

        public void Bytes(byte[] value)
        {
            m_Stream.Write(value, 0, value.Length);
        }

        public void UShort(int value)
        {
            Bytes(BitConverter.GetBytes((ushort)value));
        }

        public void Int(int value)
        {
            Bytes(BitConverter.GetBytes(value));
        }

        public void Long(long value)
        {
            Bytes(BitConverter.GetBytes(value));
        }

        public void BVarChar(string value)
        {
            Byte((byte)value.Length);
            Bytes(Encoding.Unicode.GetBytes(value));
        }

        public void EnvChange(byte type, string newValue, string oldValue)
        {
            Byte(0xE3);
            UShort(1 + 1 + newValue.Length * 2 + 1 + oldValue.Length * 2);
            Byte(type);
            BVarChar(newValue);
            BVarChar(oldValue);
        }

        public void Error(int number, byte severity, string message)
        {
            string server = "StandIn";
            Byte(0xAA);
            UShort(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4);
            Int(number);
            Byte(1);
            Byte(severity);
            UShort(message.Length);
            Bytes(Encoding.Unicode.GetBytes(message));
            BVarChar(server);
            BVarChar("");
            // The line number is always 1 and the procedure name always empty, whereas SQL Server
            // reports the failing statement's line.
            Int(1);
        }

        /// <summary>
        /// Nullable int (of 1, 2, 4 or 8 bytes), bit, float, money, datetime2 and nvarchar(max)
        /// columns.
        /// </summary>
        public void ColumnMetadata(Result result, byte[] collation)
        {
            Byte(0x81);
            UShort(result.Names.Count);
            for (int i = 0; i < result.Names.Count; i++)
            {
                Int(0);
                UShort(0x0001 | 0x0008);
                switch (result.Types[i])
                {
                    case "int": Byte(0x26); Byte(4); break;
                    case "smallint": Byte(0x26); Byte(2); break;
                    case "tinyint": Byte(0x26); Byte(1); break;
                    case "bigint": Byte(0x26); Byte(8); break;
                    case "bit": Byte(0x68); Byte(1); break;
                    case "float": Byte(0x6D); Byte(8); break;
                    case "money": Byte(0x6E); Byte(8); break;
                    // datetime columns are described as datetime2 of scale 7, not as the 8-byte
                    // datetime SQL Server sends, so the client reports their type as datetime2.
                    case "datetime": Byte(0x2A); Byte(7); break;
                    // Every other column goes out as nvarchar(max) whatever its declared length,
                    // whereas SQL Server sends the declared nvarchar length.
                    default: Byte(0xE7); UShort(0xFFFF); Bytes(collation); break;
                }
                BVarChar(result.Names[i]);
            }
        }

        public void Row(Result result, object[] row)
        {
            Byte(0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                object value = row[i];
                string type = result.Types[i];
                if (value is DBNull)
                {
                    if (type == "nvarchar")
                    {
                        Long(-1);
                    }
                    else
                    {
                        Byte(0);
                    }
                    continue;
                }
                switch (type)
                {
                    case "int": Byte(4); Int((int)(long)value); break;
                    case "smallint": Byte(2); UShort((short)(long)value); break;
                    case "tinyint": Byte(1); Byte((byte)(long)value); break;
                    case "bigint": Byte(8); Long((long)value); break;
                    case "bit": Byte(1); Byte((byte)((bool)value ? 1 : 0)); break;
                    case "float": Byte(8); Bytes(BitConverter.GetBytes((double)value)); break;
                    case "money":
                        long money = (long)decimal.Round((decimal)value * 10000m);
                        Byte(8);
                        Int((int)(money >> 32));
                        Int((int)money);
                        break;
                    case "datetime":
                        DateTime date = (DateTime)value;
                        Byte(8);
                        long ticks = date.TimeOfDay.Ticks;
                        for (int b = 0; b < 5; b++) Byte((byte)(ticks >> (8 * b)));
                        int days = (int)(date.Date - DateTime.MinValue).TotalDays;
                        for (int b = 0; b < 3; b++) Byte((byte)(days >> (8 * b)));
                        break;
                    default:
                        byte[] text = Encoding.Unicode.GetBytes((string)value);
                        Long(text.Length);
                        if (text.Length > 0)
                        {
                            Int(text.Length);
                            Bytes(text);
                        }
                        Int(0);
                        break;
                }
            }
        }
    }

    public class ParameterReader
    {
        private readonly byte[] m_Data;
        private int m_Position;

        public ParameterReader(byte[] data, int position)
        {
            m_Data = data;
            m_Position = position;
        }

        public bool AtEnd
        {
            get { return m_Position >= m_Data.Length; }
        }

        public int UShort()
        {
            int value = BitConverter.ToUInt16(m_Data, m_Position);
            m_Position += 2;
            return value;
        }

        private byte Byte()
        {
            return m_Data[m_Position++];
        }

        private byte[] Bytes(int count)
        {
            byte[] value = new byte[count];
            Buffer.BlockCopy(m_Data, m_Position, value, 0, count);
            m_Position += count;
            return value;
        }

        public string ProcedureName()
        {
            int length = UShort();
            if (length == 0xFFFF)
            {
                return "#" + UShort();
            }
            return Encoding.Unicode.GetString(Bytes(length * 2));
        }

        /// <summary>
        /// One parameter: name, status, type and value; SqlClient sends the program's string
        /// parameters as nvarchar, of up to 4000 characters or (max).
        /// </summary>
        public KeyValuePair<string, object> Parameter()
        {
            string name = Encoding.Unicode.GetString(Bytes(Byte() * 2));
            Byte();
            byte type = Byte();
            // Only nvarchar parameters are read, while SQL Server accepts every type. Any other
            // type throws NotSupportedException, which TdsSession.Run does not catch.
            if (type != 0xE7)
            {
                throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
            int max = UShort();
            Bytes(5);
            byte[] text = max == 0xFFFF ? Plp() : Short();
            return new KeyValuePair<string, object>(name, text == null ? (object)DBNull.Value : Encoding.Unicode.GetString(text));
        }

        private byte[] Short()
        {
            int length = UShort();
            return length == 0xFFFF ? null : Bytes(length);
        }

        private byte[] Plp()
        {
            long total = BitConverter.ToInt64(m_Data, m_Position);
            m_Position += 8;
            if (total == -1)
            {
                return null;
            }
            MemoryStream value = new MemoryStream();
            int chunk;
            while ((chunk = BitConverter.ToInt32(m_Data, m_Position)) != 0)
            {
                m_Position += 4;
                value.Write(m_Data, m_Position, chunk);
                m_Position += chunk;
            }
            m_Position += 4;
            return value.ToArray();
        }
    }
}
