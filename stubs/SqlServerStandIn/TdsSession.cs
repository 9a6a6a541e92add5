// Part of the stand-in for SQL Server: one client connection, speaking the TDS 7.4 messages that
// SqlClient sends (PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql, attention) and answering with
// the tokens it reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        private const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttention = 0x20;
        private static readonly byte[] m_Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

        private readonly TcpClient m_Client;
        private readonly Stream m_Stream;
        private readonly string m_DataFolder;
        private Catalog m_Catalog;
        private int m_PacketSize = 4096;

        public TdsSession(TcpClient client, string dataFolder)
        {
            m_Client = client;
            m_Stream = client.GetStream();
            m_DataFolder = dataFolder;
        }

        public void Run()
        {
            try
            {
                byte type;
                byte[] message;
                while ((message = ReadMessage(out type)) != null)
                {
                    switch (type)
                    {
                        case 0x12:
                            PreLogin();
                            break;
                        case 0x10:
                            if (!Login(message))
                            {
                                return;
                            }
                            break;
                        case 0x01:
                            Batch(message);
                            break;
                        case 0x03:
                            Rpc(message);
                            break;
                        case 0x06:
                            // Attention is acknowledged at once with the attention bit and nothing
                            // is cancelled: each request has run to its end before the next
                            // message is read. SQL Server stops the running request.
                            Send(Done(0xFD, DoneAttention, 0));
                            break;
                        default:
                            Send(Done(0xFD, 0, 0));
                            break;
                    }
                }
            }
            catch (IOException)
            {
            }
            catch (SocketException)
            {
            }
            finally
            {
                if (m_Catalog != null)
                {
                    m_Catalog.Dispose();
                }
                m_Client.Close();
            }
        }

        #region Messages

        private byte[] ReadMessage(out byte type)
        {
            MemoryStream message = new MemoryStream();
            type = 0;
            while (true)
            {
                byte[] header = ReadExactly(8);
                if (header == null)
                {
                    return null;
                }
                type = header[0];
                int length = (header[2] << 8) | header[3];
                byte[] payload = ReadExactly(length - 8);
                if (payload == null)
                {
                    return null;
                }
                message.Write(payload, 0, payload.Length);
                if ((header[1] & 0x01) != 0)
                {
                    return message.ToArray();
                }
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = m_Stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    return null;
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Sends a reply as tabular-result packets of the agreed packet size.
        /// </summary>
        private void Send(byte[] payload)
        {
            int chunk = m_PacketSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int length = Math.Min(chunk, payload.Length - offset);
                bool last = offset + length >= payload.Length;
                byte[] packet = new byte[length + 8];
                packet[0] = 0x04;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((length + 8) >> 8);
                packet[3] = (byte)(length + 8);
                // Bytes 4 and 5, where SQL Server puts the session id, always stay zero here.
                packet[6] = packetId++;
                Buffer.BlockCopy(payload, offset, packet, 8, length);
                m_Stream.Write(packet, 0, packet.Length);
                offset += length;
            }
            while (offset < payload.Length);
            m_Stream.Flush();
        }

        #endregion

        #region Login

        private void PreLogin()
        {
            // Options VERSION, ENCRYPTION (not supported), INSTOPT, THREADID and MARS, then their
            // data.
            byte[][] data =
            {
                new byte[] { 15, 0, 0x07, 0xD0, 0, 0 },
                new byte[] { 0x02 },
                new byte[] { 0x00 },
                new byte[] { 0, 0, 0, 0 },
                new byte[] { 0x00 }
            };
            TokenWriter writer = new TokenWriter();
            int offset = data.Length * 5 + 1;
            for (int i = 0; i < data.Length; i++)
            {
                writer.Byte((byte)i);
                writer.Byte((byte)(offset >> 8));
                writer.Byte((byte)offset);
                writer.Byte(0);
                writer.Byte((byte)data[i].Length);
                offset += data[i].Length;
            }
            writer.Byte(0xFF);
            foreach (byte[] option in data)
            {
                writer.Bytes(option);
            }
            Send(writer.ToArray());
        }

        private bool Login(byte[] login)
        {
            int requested = BitConverter.ToInt32(login, 8);
            string user = LoginString(login, 40);
            string password = DecodePassword(login, 44);
            string database = LoginString(login, 68);
            string path = Path.Combine(m_DataFolder, database + ".db");

            TokenWriter writer = new TokenWriter();
            if (user != Program.UserName || password != Program.Password)
            {
                writer.Error(18456, 14, "Login failed for user '" + user + "'.");
                writer.Bytes(Done(0xFD, DoneError, 0));
                Send(writer.ToArray());
                return false;
            }
            if (database.Length == 0 || database.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0 || !File.Exists(path))
            {
                writer.Error(4060, 11, "Cannot open database \"" + database + "\" requested by the login. The login failed.");
                writer.Bytes(Done(0xFD, DoneError, 0));
                Send(writer.ToArray());
                return false;
            }
            m_Catalog = new Catalog(path);

            writer.EnvChange(1, database, "master");
            writer.Byte(0xE3);
            writer.UShort(1 + 1 + m_Collation.Length + 1);
            writer.Byte(7);
            writer.Byte((byte)m_Collation.Length);
            writer.Bytes(m_Collation);
            writer.Byte(0);

            string program = "Microsoft SQL Server";
            writer.Byte(0xAD);
            writer.UShort(1 + 4 + 1 + program.Length * 2 + 4);
            writer.Byte(1);
            writer.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            writer.BVarChar(program);
            writer.Bytes(new byte[] { 15, 0, 0x07, 0xD0 });

            int packetSize = requested >= 512 && requested <= 32767 ? requested : 4096;
            writer.EnvChange(4, packetSize.ToString(), m_PacketSize.ToString());
            writer.Bytes(Done(0xFD, 0, 0));
            Send(writer.ToArray());
            m_PacketSize = packetSize;
            return true;
        }

        private static string LoginString(byte[] login, int at)
        {
            int offset = BitConverter.ToUInt16(login, at);
            int length = BitConverter.ToUInt16(login, at + 2);
            return Encoding.Unicode.GetString(login, offset, length * 2);
        }

        /// <summary>
        /// LOGIN7 hides each password byte: nibbles swapped, then XOR 0xA5.
        /// </summary>
        private static string DecodePassword(byte[] login, int at)
        {
            int offset = BitConverter.ToUInt16(login, at);
            int length = BitConverter.ToUInt16(login, at + 2) * 2;
            byte[] password = new byte[length];
            for (int i = 0; i < length; i++)
            {
                int b = login[offset + i] ^ 0xA5;
                password[i] = (byte)(((b & 0x0F) << 4) | (b >> 4));
            }
            return Encoding.Unicode.GetString(password);
        }

        #endregion

        #region Requests

        private static int SkipHeaders(byte[] message)
        {
            return BitConverter.ToInt32(message, 0);
        }

        private void Batch(byte[] message)
        {
            int start = SkipHeaders(message);
            string sql = Encoding.Unicode.GetString(message, start, message.Length - start);
            Execute(sql, null, false);
        }

        /// <summary>
        /// sp_executesql: the statement, the declarations, then the values by name.
        /// </summary>
        private void Rpc(byte[] message)
        {
            ParameterReader reader = new ParameterReader(message, SkipHeaders(message));
            // Whatever procedure is named, the request is run as sp_executesql. The declarations
            // (the second parameter) are skipped, whereas SQL Server runs the named procedure and
            // binds only the declared parameters.
            reader.ProcedureName();
            reader.UShort();
            List<KeyValuePair<string, object>> parameters = new List<KeyValuePair<string, object>>();
            while (!reader.AtEnd)
            {
                parameters.Add(reader.Parameter());
            }
            Dictionary<string, object> values = new Dictionary<string, object>();
            for (int i = 2; i < parameters.Count; i++)
            {
                values[parameters[i].Key] = parameters[i].Value;
            }
            Execute(parameters.Count > 0 ? Convert.ToString(parameters[0].Value) : "", values, true);
        }

        private void Execute(string sql, Dictionary<string, object> parameters, bool procedure)
        {
            List<Result> results = new List<Result>();
            Exception failure = null;
            try
            {
                m_Catalog.Execute(sql, parameters, results);
            }
            catch (Exception e)
            {
                failure = e;
            }

            TokenWriter writer = new TokenWriter();
            byte done = procedure ? (byte)0xFF : (byte)0xFD;
            for (int i = 0; i < results.Count; i++)
            {
                Result result = results[i];
                if (result.Names.Count > 0)
                {
                    writer.ColumnMetadata(result, m_Collation);
                    foreach (object[] row in result.Rows)
                    {
                        writer.Row(result, row);
                    }
                }
                bool more = procedure || failure != null || i < results.Count - 1;
                writer.Bytes(Done(done, (byte)((more ? DoneMore : 0) | (result.RowsAffected >= 0 ? DoneCount : 0)), result.RowsAffected, result.Names.Count > 0 ? 0xC1 : 0xC5));
            }
            if (failure != null)
            {
                // Only SQLite's missing-table and missing-column messages get SQL Server's numbers
                // 208 and 207. Every other failure goes out as 50000 with SQLite's own text.
                int number = failure.Message.Contains("no such table") ? 208 : failure.Message.Contains("no such column") ? 207 : 50000;
                writer.Error(number, 16, failure.Message);
                writer.Bytes(Done(done, (byte)(DoneError | (procedure ? DoneMore : 0)), 0));
            }
            if (procedure)
            {
                writer.Byte(0x79);
                writer.Int(0);
                writer.Bytes(Done(0xFE, failure != null ? DoneError : (byte)0, 0));
            }
            else if (results.Count == 0 && failure == null)
            {
                writer.Bytes(Done(0xFD, 0, 0));
            }
            Send(writer.ToArray());
        }

        /// <summary>
        /// DONE, DONEPROC or DONEINPROC; SqlClient counts the rows of a command other than SELECT
        /// (0xC1).
        /// </summary>
        private static byte[] Done(byte token, byte status, long rows, int command = 0xC1)
        {
            TokenWriter writer = new TokenWriter();
            writer.Byte(token);
            writer.UShort(status);
            writer.UShort(command);
            writer.Long(Math.Max(rows, 0));
            return writer.ToArray();
        }

        #endregion
    }
}
