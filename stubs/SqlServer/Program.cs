// Stand-in for SQL Server, for this machine only. It speaks the part of TDS that Mono's
// System.Data.SqlClient and Entity Framework 6 use here (PRELOGIN without encryption, LOGIN7 with
// any user, SQL batches, sp_executesql, transactions, attention) and hands every statement to
// SQLite on one data file attached as dbo, which does the real work.
// Arguments: port, data file, T-SQL scripts (GO-separated) to run at start.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

string dataFile = args[1];
using (var setup = Open(dataFile))
    foreach (string script in args.Skip(2))
        foreach (string batch in Regex.Split(File.ReadAllText(script), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            if (batch.Trim().Length > 0)
                using (var cmd = new SqliteCommand(Rewrite(batch), setup))
                    cmd.ExecuteNonQuery();

var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => Tds.Serve(client, Open(dataFile))) { IsBackground = true }.Start();
}

static SqliteConnection Open(string dataFile)
{
    var db = new SqliteConnection("Data Source=:memory:");
    db.Open();
    db.CreateFunction("getdate", () => DateTime.Now.ToString(Tds.DateFormat));
    using var cmd = new SqliteCommand("ATTACH @file AS dbo", db);
    cmd.Parameters.AddWithValue("@file", dataFile);
    cmd.ExecuteNonQuery();
    return db;
}

// The T-SQL that SQLite does not take: IDENTITY(n,m) becomes a trigger that sets the key from the
// rowid, and (max) is dropped.
static string Rewrite(string sql)
{
    var identity = Regex.Match(sql, @"CREATE\s+TABLE\s+(?:\[?dbo\]?\.)?\[?(\w+)\]?[\s\S]*?(\w+)\s+\w+\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", RegexOptions.IgnoreCase);
    sql = Regex.Replace(sql, @"IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)|\(\s*max\s*\)", "", RegexOptions.IgnoreCase);
    if (identity.Success)
    {
        string table = identity.Groups[1].Value, column = identity.Groups[2].Value;
        sql += $";\nCREATE TRIGGER dbo.{table}_IDENTITY AFTER INSERT ON {table} WHEN NEW.{column} IS NULL"
            + $" BEGIN UPDATE {table} SET {column} = NEW.rowid WHERE rowid = NEW.rowid; END";
    }
    return sql;
}

static class Tds
{
    public const string DateFormat = "yyyy-MM-dd HH:mm:ss.fff";
    static readonly DateTime BaseDate = new DateTime(1900, 1, 1);
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };

    public static void Serve(TcpClient client, SqliteConnection db)
    {
        using (client)
        using (db)
        using (var stream = client.GetStream())
        {
            try
            {
                while (true)
                {
                    byte[] message = ReadMessage(stream, out byte type, out bool reset);
                    // The reset flag only rolls back an open transaction here; SQL Server resets
                    // the whole session, including temporary tables and SET options.
                    if (reset)
                        Execute(db, "ROLLBACK", null, null);
                    var reply = new MemoryStream();
                    var w = new BinaryWriter(reply, Encoding.Unicode);
                    switch (type)
                    {
                        case 0x12: // PRELOGIN: only ENCRYPTION = 2, not supported
                            w.Write(new byte[] { 0x01, 0x00, 0x06, 0x00, 0x01, 0xFF, 0x02 });
                            break;
                        case 0x10: // LOGIN7: any user; collation, LOGINACK as SQL Server 10.50
                            w.Write(new byte[] { 0xE3, 0x08, 0x00, 0x07, 0x05 });
                            w.Write(Collation);
                            w.Write((byte)0);
                            const string name = "SQL Server stand-in";
                            w.Write((byte)0xAD);
                            w.Write((ushort)(10 + 2 * name.Length));
                            w.Write(new byte[] { 0x01, 0x74, 0x00, 0x00, 0x04 });
                            BVarChar(w, name);
                            w.Write(new byte[] { 10, 50, 0x06, 0x40 });
                            Done(w, 0, 0);
                            break;
                        case 0x01: // SQL batch
                            int skip = BitConverter.ToInt32(message, 0);
                            Execute(db, Encoding.Unicode.GetString(message, skip, message.Length - skip), null, w);
                            break;
                        case 0x03: // RPC: sp_executesql
                            Rpc(db, message, w);
                            break;
                        case 0x0E: // transaction manager: 5 begin, 7 commit, 8 rollback
                            ushort request = BitConverter.ToUInt16(message, BitConverter.ToInt32(message, 0));
                            // Any request other than 5 or 7 runs as ROLLBACK here, whereas SQL
                            // Server handles each transaction request type, such as a save point,
                            // on its own terms.
                            Execute(db, request == 5 ? "BEGIN" : request == 7 ? "COMMIT" : "ROLLBACK", null, w);
                            break;
                        case 0x06: // attention
                            // Attention is only acknowledged, because each statement has already
                            // run to its end before the next message is read; SQL Server cancels
                            // the request in progress.
                            Done(w, 0x20, 0);
                            break;
                    }
                    Send(stream, reply.ToArray());
                }
            }
            catch (IOException)
            {
            }
        }
    }

    static byte[] ReadMessage(Stream stream, out byte type, out bool reset)
    {
        var message = new MemoryStream();
        var header = new byte[8];
        reset = false;
        while (true)
        {
            stream.ReadExactly(header);
            type = header[0];
            reset |= (header[1] & 0x08) != 0;
            var body = new byte[(header[2] << 8 | header[3]) - 8];
            stream.ReadExactly(body);
            message.Write(body);
            if ((header[1] & 0x01) != 0)
                return message.ToArray();
        }
    }

    static void Send(Stream stream, byte[] payload)
    {
        byte packetId = 1;
        for (int offset = 0; offset < payload.Length; offset += 4088)
        {
            int length = Math.Min(4088, payload.Length - offset);
            byte status = (byte)(offset + length == payload.Length ? 1 : 0);
            stream.Write(new byte[] { 0x04, status, (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packetId++, 0 });
            stream.Write(payload, offset, length);
        }
    }

    // sp_executesql: the statement, its declarations, then the named parameters.
    static void Rpc(SqliteConnection db, byte[] message, BinaryWriter w)
    {
        var r = new BinaryReader(new MemoryStream(message), Encoding.Unicode);
        r.BaseStream.Position = r.ReadInt32();
        ushort nameLength = r.ReadUInt16();
        // The procedure name or id is skipped without a check, so every RPC runs as sp_executesql;
        // SQL Server runs the procedure the client names.
        r.ReadBytes(nameLength == 0xFFFF ? 2 : 2 * nameLength);
        r.ReadUInt16();
        var values = new List<KeyValuePair<string, object>>();
        try
        {
            while (r.BaseStream.Position < r.BaseStream.Length)
            {
                string name = Encoding.Unicode.GetString(r.ReadBytes(2 * r.ReadByte()));
                r.ReadByte();
                values.Add(new KeyValuePair<string, object>(name.StartsWith('@') ? name : "@" + name, ReadValue(r)));
            }
        }
        catch (NotSupportedException ex)
        {
            Error(w, ex.Message);
            return;
        }
        Execute(db, (string)values[0].Value, values.Skip(2), w);
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0x26: // INTN
            case 0x68: // BITN
            case 0x6F: // DATETIMN
                r.ReadByte();
                byte[] data = r.ReadBytes(r.ReadByte());
                if (data.Length == 0)
                    return null;
                if (type == 0x6F)
                    return BaseDate.AddDays(BitConverter.ToInt32(data, 0)).AddMilliseconds(BitConverter.ToInt32(data, 4) / 0.3).ToString(DateFormat);
                return data.Length switch { 1 => data[0], 2 => BitConverter.ToInt16(data), 4 => BitConverter.ToInt32(data), _ => BitConverter.ToInt64(data) };
            case 0xE7: // NVARCHAR
            case 0xA5: // BIGVARBINARY
                bool plp = r.ReadUInt16() == 0xFFFF;
                if (type == 0xE7)
                    r.ReadBytes(5);
                byte[] bytes = plp ? ReadPlp(r) : r.ReadUInt16() is var length && length == 0xFFFF ? null : r.ReadBytes(length);
                return type == 0xA5 || bytes == null ? bytes : Encoding.Unicode.GetString(bytes);
            case 0x63: // NTEXT
                r.ReadInt32();
                r.ReadBytes(5);
                int size = r.ReadInt32();
                return size < 0 ? null : Encoding.Unicode.GetString(r.ReadBytes(size));
            default:
                throw new NotSupportedException($"Parameter type 0x{type:X2} is not supported by the stand-in.");
        }
    }

    static byte[] ReadPlp(BinaryReader r)
    {
        if (r.ReadUInt64() == ulong.MaxValue)
            return null;
        var data = new MemoryStream();
        for (int chunk = r.ReadInt32(); chunk != 0; chunk = r.ReadInt32())
            data.Write(r.ReadBytes(chunk));
        return data.ToArray();
    }

    // Runs one statement on SQLite and writes its result set or row count, or an ERROR token.
    static void Execute(SqliteConnection db, string sql, IEnumerable<KeyValuePair<string, object>> parameters, BinaryWriter w)
    {
        try
        {
            using var cmd = new SqliteCommand(sql, db);
            foreach (var parameter in parameters ?? [])
                cmd.Parameters.AddWithValue(parameter.Key, parameter.Value ?? DBNull.Value);
            using var reader = cmd.ExecuteReader();
            if (w == null)
                return;
            if (reader.FieldCount == 0)
            {
                Done(w, 0x10, Math.Max(0, reader.RecordsAffected));
                return;
            }
            // Only the first result set is sent; SQL Server sends one for each SELECT in a batch.
            var rows = new List<object[]>();
            var types = new string[reader.FieldCount];
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                reader.GetValues(row);
                rows.Add(row);
                for (int i = 0; i < row.Length; i++)
                    if (types[i] == null && row[i] != DBNull.Value)
                        types[i] = reader.GetDataTypeName(i);
            }
            for (int i = 0; i < types.Length; i++)
                types[i] = Kind(types[i] ?? reader.GetDataTypeName(i));

            w.Write((byte)0x81);
            w.Write((ushort)types.Length);
            for (int i = 0; i < types.Length; i++)
            {
                w.Write(0);
                w.Write((ushort)1);
                w.Write(types[i] switch { "B" => new byte[] { 0x68, 1 }, "d" => new byte[] { 0x6F, 8 }, "n" => new byte[] { 0xE7, 0xFF, 0xFF }, "x" => new byte[] { 0xA5, 0xFF, 0xFF }, _ => new byte[] { 0x26, (byte)int.Parse(types[i]) } });
                if (types[i] == "n")
                    w.Write(Collation);
                BVarChar(w, reader.GetName(i));
            }
            foreach (var row in rows)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < row.Length; i++)
                    WriteValue(w, types[i], row[i] == DBNull.Value ? null : row[i]);
            }
            Done(w, 0x10, rows.Count);
        }
        catch (SqliteException ex)
        {
            if (w != null)
                Error(w, ex.Message);
        }
    }

    // Column kinds: "8", "4", "2" integers of that size, "B" bit, "d" datetime, "x" binary, "n" text.
    static string Kind(string declared)
    {
        declared = declared.ToLowerInvariant();
        // Declared types that match none of these, such as decimal, float or money, go out as
        // nvarchar text; SQL Server sends them as their own numeric types.
        return declared.Contains("bigint") || declared == "integer" ? "8"
            : declared.Contains("smallint") ? "2"
            : declared.Contains("bit") ? "B"
            : declared.Contains("int") ? "4"
            : declared.Contains("date") ? "d"
            : declared.Contains("binary") || declared == "blob" ? "x"
            : "n";
    }

    static void WriteValue(BinaryWriter w, string kind, object value)
    {
        switch (kind)
        {
            case "n":
            case "x":
                byte[] data = value == null ? null : value as byte[] ?? (kind == "n" ? Encoding.Unicode : Encoding.UTF8).GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
                w.Write(data == null ? ulong.MaxValue : (ulong)data.Length);
                if (data == null)
                    return;
                if (data.Length > 0)
                {
                    w.Write(data.Length);
                    w.Write(data);
                }
                w.Write(0);
                return;
            case "d":
                w.Write((byte)(value == null ? 0 : 8));
                if (value == null)
                    return;
                DateTime time = DateTime.Parse(Convert.ToString(value, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                w.Write((time.Date - BaseDate).Days);
                w.Write((int)Math.Round(time.TimeOfDay.TotalMilliseconds * 0.3));
                return;
            default:
                int size = kind == "B" ? 1 : int.Parse(kind);
                w.Write((byte)(value == null ? 0 : size));
                if (value != null)
                    w.Write(BitConverter.GetBytes(kind == "B" ? (Convert.ToInt64(value) != 0 ? 1L : 0L) : Convert.ToInt64(value)), 0, size);
                return;
        }
    }

    static void BVarChar(BinaryWriter w, string text)
    {
        w.Write((byte)text.Length);
        w.Write(Encoding.Unicode.GetBytes(text));
    }

    static void Done(BinaryWriter w, ushort status, long count)
    {
        w.Write((byte)0xFD);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    static void Error(BinaryWriter w, string message)
    {
        const string server = "stand-in";
        w.Write((byte)0xAA);
        w.Write((ushort)(14 + 2 * (message.Length + server.Length)));
        // Every error goes out as number 50000, severity 16, state 1; SQL Server sends the real
        // error number, so SqlException.Number is always 50000 here.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)message.Length);
        w.Write(Encoding.Unicode.GetBytes(message));
        BVarChar(w, server);
        w.Write((byte)0);
        w.Write(0);
        Done(w, 0x02, 0);
    }
}
