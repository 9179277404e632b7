// Stand-in for SQL Server: speaks TDS 7.4 to Mono's System.Data.SqlClient and runs each statement
// for real on an in-memory SQLite database (Microsoft.Data.Sqlite). It answers PRELOGIN (encryption
// not supported, so LOGIN7 comes in the clear), LOGIN7, SQL batches and sp_executesql RPC calls, and
// sends every value back as nvarchar text.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

/// <summary>
/// Listens on a TCP port and serves each connection on its own task: it reads one TDS message at a
/// time, answers according to its packet type, and writes the reply split into packets of the size
/// the client asked for at login. All connections share one in-memory SQLite connection, and
/// statements run one at a time under a lock, unlike SQL Server, which runs sessions side by side.
/// </summary>
class SqlServer
{
    const byte DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    readonly SqliteConnection database = new SqliteConnection("Data Source=:memory:");
    readonly object gate = new object();

    public SqlServer(string schemaFile, IEnumerable<string> dataFiles)
    {
        database.Open();
        // T-SQL types as SQLite understands them: an identity column numbers itself, and a bit
        // column compares with 'true' / 'false' in any case, as SQL Server converts them.
        string schema = File.ReadAllText(schemaFile);
        schema = Regex.Replace(schema, @"\bint\s+IDENTITY\s*\(\s*1\s*,\s*1\s*\)", "INTEGER", RegexOptions.IgnoreCase);
        schema = Regex.Replace(schema, @"\bbit\b", "bit COLLATE NOCASE", RegexOptions.IgnoreCase);
        Execute(schema);
        foreach (string dataFile in dataFiles)
        {
            Execute(File.ReadAllText(dataFile));
        }
    }

    void Execute(string sql)
    {
        using (var command = new SqliteCommand(sql, database))
        {
            command.ExecuteNonQuery();
        }
    }

    public void Start(IPAddress address, int port)
    {
        var listener = new TcpListener(address, port);
        listener.Start();
        Console.WriteLine("SQL Server stand-in on " + address + "," + port);
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client = await listener.AcceptTcpClientAsync();
                _ = Task.Run(() => Serve(client));
            }
        });
    }

    void Serve(TcpClient client)
    {
        using (client)
        using (NetworkStream stream = client.GetStream())
        {
            int packetSize = 4096;
            try
            {
                while (true)
                {
                    byte type;
                    byte[] message = ReadMessage(stream, out type);
                    if (message == null)
                    {
                        return;
                    }
                    var reply = new BinaryWriter(new MemoryStream(), Encoding.Unicode);
                    if (type == 0x12)
                    {
                        PreLogin(reply);
                    }
                    else if (type == 0x10)
                    {
                        packetSize = BitConverter.ToInt32(message, 8);
                        // Any login is accepted without checking the user name or password, and
                        // the database is always reported as master, whereas SQL Server
                        // authenticates the login and uses the database it asks for.
                        Login(reply, packetSize);
                    }
                    else if (type == 0x01)
                    {
                        int headers = BitConverter.ToInt32(message, 0);
                        Run(reply, Encoding.Unicode.GetString(message, headers, message.Length - headers), new List<SqliteParameter>(), false);
                    }
                    else if (type == 0x03)
                    {
                        Rpc(reply, message);
                    }
                    else
                    {
                        Done(reply, 0xFD, 0x20, 0, 0);
                    }
                    Send(stream, ((MemoryStream)reply.BaseStream).ToArray(), packetSize);
                }
            }
            catch (IOException)
            {
            }
        }
    }

    static byte[] ReadMessage(Stream stream, out byte type)
    {
        var message = new MemoryStream();
        type = 0;
        while (true)
        {
            byte[] header = ReadExactly(stream, 8);
            if (header == null)
            {
                return null;
            }
            type = header[0];
            byte[] body = ReadExactly(stream, ((header[2] << 8) | header[3]) - 8);
            if (body == null)
            {
                return null;
            }
            message.Write(body);
            if ((header[1] & 0x01) != 0)
            {
                return message.ToArray();
            }
        }
    }

    static byte[] ReadExactly(Stream stream, int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0)
            {
                return null;
            }
            read += n;
        }
        return buffer;
    }

    static void Send(Stream stream, byte[] payload, int packetSize)
    {
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(packetSize - 8, payload.Length - offset);
            bool last = offset + length == payload.Length;
            byte[] header = { 0x04, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0x33, packetId++, 0 };
            stream.Write(header);
            stream.Write(payload, offset, length);
            offset += length;
        }
        while (offset < payload.Length);
        stream.Flush();
    }

    static void PreLogin(BinaryWriter reply)
    {
        // VERSION, ENCRYPTION = 2 (not supported), INSTOPT, MARS, then their data after the terminator.
        byte[] options = { 0x00, 0, 21, 0, 6, 0x01, 0, 27, 0, 1, 0x02, 0, 28, 0, 1, 0x04, 0, 29, 0, 1, 0xFF };
        reply.Write(options);
        reply.Write(new byte[] { 15, 0, 0x07, 0xD0, 0, 0, 0x02, 0x00, 0x00 });
    }

    static void Login(BinaryWriter reply, int packetSize)
    {
        EnvChange(reply, 1, "insAHMS", "master");
        reply.Write((byte)0xE3);
        reply.Write((ushort)(3 + Collation.Length));
        reply.Write((byte)7);
        reply.Write((byte)Collation.Length);
        reply.Write(Collation);
        reply.Write((byte)0);

        string program = "Microsoft SQL Server";
        reply.Write((byte)0xAD);
        reply.Write((ushort)(1 + 4 + 1 + program.Length * 2 + 4));
        reply.Write((byte)1);
        reply.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        BVarChar(reply, program);
        reply.Write(new byte[] { 15, 0, 0x07, 0xD0 });

        EnvChange(reply, 4, packetSize.ToString(), packetSize.ToString());
        Done(reply, 0xFD, 0, 0, 0);
    }

    static void EnvChange(BinaryWriter reply, byte type, string newValue, string oldValue)
    {
        reply.Write((byte)0xE3);
        reply.Write((ushort)(3 + (newValue.Length + oldValue.Length) * 2));
        reply.Write(type);
        BVarChar(reply, newValue);
        BVarChar(reply, oldValue);
    }

    static void BVarChar(BinaryWriter writer, string text)
    {
        writer.Write((byte)text.Length);
        writer.Write(Encoding.Unicode.GetBytes(text));
    }

    static void Done(BinaryWriter reply, byte token, ushort status, ushort command, long rows)
    {
        reply.Write(token);
        reply.Write(status);
        reply.Write(command);
        reply.Write(rows);
    }

    void Rpc(BinaryWriter reply, byte[] message)
    {
        var reader = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
        reader.BaseStream.Position = reader.ReadInt32();
        // The procedure name or id is read and thrown away, so every RPC call is run as
        // sp_executesql, unlike SQL Server, which runs the procedure that was named.
        ushort nameLength = reader.ReadUInt16();
        if (nameLength == 0xFFFF)
        {
            reader.ReadUInt16();
        }
        else
        {
            reader.ReadBytes(nameLength * 2);
        }
        reader.ReadUInt16();

        // sp_executesql: the statement, the declaration of its parameters, then their values.
        var values = new List<object>();
        var parameters = new List<SqliteParameter>();
        string missing = null;
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
            byte status = reader.ReadByte();
            object value = ReadValue(reader);
            if (values.Count >= 2 && (status & 0x02) != 0)
            {
                missing = missing ?? name;
            }
            else if (values.Count >= 2)
            {
                parameters.Add(new SqliteParameter(name, value ?? DBNull.Value));
            }
            values.Add(value);
        }
        if (missing != null)
        {
            Error(reply, 8178, "The parameterized query expects the parameter '" + missing + "', which was not supplied.", 0xFE);
            return;
        }
        Run(reply, (string)values[0], parameters, true);
    }

    static object ReadValue(BinaryReader reader)
    {
        byte type = reader.ReadByte();
        switch (type)
        {
            case 0xE7:
            case 0xEF:
                {
                    ushort maxLength = reader.ReadUInt16();
                    reader.ReadBytes(5);
                    if (maxLength == 0xFFFF)
                    {
                        return ReadPlp(reader);
                    }
                    ushort length = reader.ReadUInt16();
                    return length == 0xFFFF ? null : Encoding.Unicode.GetString(reader.ReadBytes(length));
                }
            case 0x26:
            case 0x68:
            case 0x6D:
            case 0x6F:
                {
                    reader.ReadByte();
                    byte length = reader.ReadByte();
                    if (length == 0)
                    {
                        return null;
                    }
                    byte[] data = reader.ReadBytes(length);
                    if (type == 0x68)
                    {
                        return data[0] != 0 ? "True" : "False";
                    }
                    if (type == 0x6D)
                    {
                        return length == 4 ? BitConverter.ToSingle(data, 0) : BitConverter.ToDouble(data, 0);
                    }
                    if (type == 0x6F)
                    {
                        DateTime date = new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(data, 0)).AddMilliseconds(BitConverter.ToUInt32(data, 4) * 10 / 3.0);
                        return date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);
                    }
                    return length == 1 ? data[0] : length == 2 ? BitConverter.ToInt16(data, 0) : length == 4 ? BitConverter.ToInt32(data, 0) : BitConverter.ToInt64(data, 0);
                }
            default:
                // Only these parameter types can be read, where SQL Server accepts every TDS type.
                // This exception is not an IOException, so it ends Serve's task and closes that
                // connection.
                throw new NotSupportedException("TDS type 0x" + type.ToString("X2"));
        }
    }

    static string ReadPlp(BinaryReader reader)
    {
        if (reader.ReadUInt64() == ulong.MaxValue)
        {
            return null;
        }
        var text = new MemoryStream();
        for (int chunk = reader.ReadInt32(); chunk > 0; chunk = reader.ReadInt32())
        {
            text.Write(reader.ReadBytes(chunk));
        }
        return Encoding.Unicode.GetString(text.ToArray());
    }

    void Run(BinaryWriter reply, string sql, List<SqliteParameter> parameters, bool rpc)
    {
        byte doneToken = rpc ? (byte)0xFF : (byte)0xFD;
        try
        {
            lock (gate)
            {
                using (var command = new SqliteCommand(sql, database))
                {
                    command.Parameters.AddRange(parameters);
                    using (SqliteDataReader reader = command.ExecuteReader())
                    {
                        if (reader.FieldCount == 0)
                        {
                            Done(reply, doneToken, (ushort)(DoneCount | (rpc ? DoneMore : 0)), 0, Math.Max(reader.RecordsAffected, 0));
                        }
                        else
                        {
                            Columns(reply, reader);
                            long rows = 0;
                            while (reader.Read())
                            {
                                Row(reply, reader);
                                rows++;
                            }
                            Done(reply, doneToken, (ushort)(DoneCount | (rpc ? DoneMore : 0)), 0xC1, rows);
                        }
                    }
                }
            }
        }
        catch (SqliteException e)
        {
            Error(reply, 50000, e.Message, rpc ? (byte)0xFE : (byte)0xFD);
            return;
        }
        if (rpc)
        {
            reply.Write((byte)0x79);
            reply.Write(0);
            Done(reply, 0xFE, 0, 0, 0);
        }
    }

    static void Columns(BinaryWriter reply, SqliteDataReader reader)
    {
        reply.Write((byte)0x81);
        reply.Write((ushort)reader.FieldCount);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            reply.Write(0);
            reply.Write((ushort)0x0001);
            reply.Write((byte)0xE7);
            reply.Write((ushort)8000);
            reply.Write(Collation);
            BVarChar(reply, reader.GetName(i));
        }
    }

    static void Row(BinaryWriter reply, SqliteDataReader reader)
    {
        reply.Write((byte)0xD1);
        for (int i = 0; i < reader.FieldCount; i++)
        {
            if (reader.IsDBNull(i))
            {
                reply.Write((ushort)0xFFFF);
                continue;
            }
            byte[] text = Encoding.Unicode.GetBytes(Convert.ToString(reader.GetValue(i), CultureInfo.InvariantCulture));
            reply.Write((ushort)text.Length);
            reply.Write(text);
        }
    }

    static void Error(BinaryWriter reply, int number, string message, byte doneToken)
    {
        string server = "RBSApi stand-in";
        reply.Write((byte)0xAA);
        reply.Write((ushort)(4 + 1 + 1 + 2 + message.Length * 2 + 1 + server.Length * 2 + 1 + 4));
        reply.Write(number);
        reply.Write((byte)1);
        reply.Write((byte)16);
        reply.Write((ushort)message.Length);
        reply.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(reply, server);
        reply.Write((byte)0);
        reply.Write(1);
        Done(reply, doneToken, DoneError, 0, 0);
    }
}
