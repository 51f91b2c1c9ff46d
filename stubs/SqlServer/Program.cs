// Stand-in for SQL Server: a small TDS server that hands the SQL to MariaDB.
// It speaks enough TDS 7.4 for Mono's System.Data.SqlClient (login, SQL batches, RPC calls, transactions,
// SqlBulkCopy) and runs every statement on MariaDB through MySqlConnector, one MariaDB connection per client
// connection; the results go back as TDS tokens. It keeps no data of its own.
// Usage: SqlServer [port]   port also from env TDS_PORT (default 14330); MariaDB from env MARIADB_CONN;
// env TDS_TRACE=1 prints every packet sent (hex) for debugging.

using System.Data;
using System.Data.Common;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using MySqlConnector;

namespace SqlServerStub;

static class Program
{
    static void Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int port = args.Length > 0 ? int.Parse(args[0])
            : int.TryParse(Environment.GetEnvironmentVariable("TDS_PORT"), out var p) ? p : 14330;
        string conn = Environment.GetEnvironmentVariable("MARIADB_CONN")
            ?? "Server=/run/mysqld/mysqld.sock;Protocol=Unix;User ID=root;AllowUserVariables=true;ConvertZeroDateTime=true";
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.WriteLine($"SQL Server stand-in (TDS -> MariaDB) listening on 127.0.0.1:{port}");
        for (int spid = 51; ; spid = spid >= 30000 ? 51 : spid + 1)
        {
            var session = new Session(listener.AcceptTcpClient(), conn, (ushort)spid);
            new Thread(session.Run) { IsBackground = true }.Start();
        }
    }
}

/// <summary>One client connection and its MariaDB connection.</summary>
sealed class Session(TcpClient client, string baseConn, ushort spid)
{
    const string ServerName = "mariadb-tds";
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static readonly Regex BulkMetaSql = new(@"^\s*select\s+@@trancount\s*;?\s*set\s+fmtonly\s+on\s+select\s+\*\s+from\s+(.+?)\s+set\s+fmtonly\s+off\b", I);
    static readonly Regex InsertBulkSql = new(@"^\s*insert\s+bulk\s+(.+?)\s*\(", I);
    static readonly Regex TranSql = new(@"^\s*(begin|commit|rollback)(?:\s+tran(?:saction)?)?(?:\s+\w+)?\s*;?\s*$", I);
    static readonly Regex UseSql = new(@"^\s*use\s+(\S+?)\s*;?\s*$", I);
    static readonly Regex FmtOnlySql = new(@"\bset\s+fmtonly\s+(on|off)\b", I);
    static readonly Regex SetOptionSql = new(@"\bset\s+(?:fmtonly|no_browsetable)\s+(?:on|off)\s*;?", I);
    static readonly Regex ExecSql = new(@"(?<![\w@#.])exec(?:ute)?\s+(?!\()([^\s;(]+)[ \t]*([^;\r\n]*)", I);

    readonly Stream net = client.GetStream();
    readonly TdsWriter w = new(client.GetStream(), spid);
    MySqlConnection db;
    string database = "", loginDatabase = "", bulkTable;
    bool inTran;
    long tranId;

    public void Run()
    {
        try
        {
            client.NoDelay = true;
            while (ReadMessage(out byte type, out byte status, out byte[] data))
            {
                if ((status & 0x08) != 0) ResetConnection();
                if (!Handle(type, data)) break;
            }
        }
        catch (Exception e) when (e is IOException or SocketException) { }
        catch (Exception e) { Console.Error.WriteLine($"[spid {spid}] {e}"); }
        finally { db?.Dispose(); client.Dispose(); }
    }

    /// <summary>A pooled connection handed out again (reset flag in the packet header): like sp_reset_connection,
    /// roll back an open transaction and go back to the login database.</summary>
    void ResetConnection()
    {
        if (inTran) { Exec("ROLLBACK"); inTran = false; }
        if (database != loginDatabase && loginDatabase.Length > 0) { Exec($"USE `{loginDatabase.Replace("`", "``")}`"); database = loginDatabase; }
    }

    /// <summary>Reads one message, joining its packets up to the one with the EOM bit.</summary>
    bool ReadMessage(out byte type, out byte status, out byte[] data)
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        type = status = 0; data = null;
        for (bool first = true; ; first = false)
        {
            if (net.ReadAtLeast(h, 8, throwOnEndOfStream: false) < 8) return false;
            if (first) { type = h[0]; status = h[1]; }
            var body = new byte[((h[2] << 8) | h[3]) - 8];
            net.ReadExactly(body);
            ms.Write(body);
            if ((h[1] & 0x01) != 0) break;
        }
        data = ms.ToArray();
        return true;
    }

    bool Handle(byte type, byte[] data)
    {
        if (type == 0x12) PreLogin();
        else if (type == 0x10) return Login(data);
        else if (type == 0x06) w.Done(T.Done, T.Attn);
        else
        {
            var r = new TdsReader(data);
            try
            {
                if (type == 0x01) { r.SkipAllHeaders(); Batch(r.Rest()); }
                else if (type == 0x03) { r.SkipAllHeaders(); Rpc(r); }
                else if (type == 0x0E) { r.SkipAllHeaders(); TransactionRequest(r); }
                else if (type == 0x07) BulkLoad(r);
                else throw new NotSupportedException($"TDS message type 0x{type:X2}");
            }
            catch (Exception e) when (e is not IOException and not SocketException)
            {
                w.Rollback();
                // MariaDB's own error numbers are passed through as SQL Server error numbers, and
                // any other failure is sent as 50000, so clients checking for specific SQL Server
                // numbers will not see them.
                w.Error(e is MySqlException me ? me.Number : 50000, e.Message, ServerName);
                w.Done(type == 0x03 ? T.DoneProc : T.Done, T.Error);
                // Unlike SQL Server, a failure that leaves the MariaDB connection closed ends the
                // client connection after the error is sent.
                if (db?.State != ConnectionState.Open) { w.Finish(); return false; }
            }
        }
        w.Finish();
        return true;
    }

    void PreLogin()
    {
        // VERSION, ENCRYPTION = not supported (so no TLS), INSTOPT, THREADID (empty), MARS off
        byte[][] opts = { new byte[] { 16, 0, 0x07, 0xD0, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0 }, Array.Empty<byte>(), new byte[] { 0 } };
        int off = opts.Length * 5 + 1;
        for (int i = 0; i < opts.Length; i++)
        {
            w.U8((byte)i); w.U8((byte)(off >> 8)); w.U8((byte)off); w.U8(0); w.U8((byte)opts[i].Length);
            off += opts[i].Length;
        }
        w.U8(0xFF);
        foreach (var o in opts) w.Bytes(o);
        w.Commit();
    }

    bool Login(byte[] data)
    {
        uint version = BitConverter.ToUInt32(data, 4);
        int packetSize = Math.Clamp(BitConverter.ToInt32(data, 8), 512, 32767);
        database = loginDatabase = Encoding.Unicode.GetString(data, BitConverter.ToUInt16(data, 68), BitConverter.ToUInt16(data, 70) * 2);
        try
        {
            var csb = new MySqlConnectionStringBuilder(baseConn) { AllowUserVariables = true };
            if (database.Length > 0) csb.Database = database;
            db = new MySqlConnection(csb.ConnectionString);
            db.Open();
        }
        catch (Exception e)
        {
            w.Error(4060, $"Cannot open database \"{database}\" requested by the login. {e.Message}", ServerName);
            w.Done(T.Done, T.Error);
            w.Finish();
            return false;
        }
        w.EnvChange(1, database, "master");
        w.EnvChange(2, "us_english", "");
        w.EnvChangeBytes(7, T.Collation, Array.Empty<byte>());
        // The login is acknowledged with the client's TDS version if it lies between 7.0 and 7.4,
        // else with 7.4, and nothing about the user or password is checked.
        w.LoginAck(version is >= 0x70000000 and <= 0x74000004 ? version : 0x74000004, "Microsoft SQL Server");
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(T.Done, 0);
        w.Finish();
        w.PacketSize = packetSize;
        return true;
    }

    // ---- SQL batch ----

    void Batch(string sql)
    {
        Match m;
        if ((m = BulkMetaSql.Match(sql)).Success) BulkMetadata(Translate(m.Groups[1].Value));
        else if ((m = InsertBulkSql.Match(sql)).Success) { bulkTable = Translate(m.Groups[1].Value); w.Done(T.Done, 0); }
        else if ((m = TranSql.Match(sql)).Success)
        {
            var verb = m.Groups[1].Value.ToLowerInvariant();
            if (verb == "begin") BeginTran(0); else if (verb == "commit") EndTran(true); else EndTran(false);
        }
        else
        {
            Run(Translate(sql), null, T.Done);
            if ((m = UseSql.Match(sql)).Success)
            {
                var old = database;
                database = Translate(m.Groups[1].Value).Trim('`');
                w.EnvChange(1, database, old);
            }
        }
        if (!w.HasPending) w.Done(T.Done, 0);
    }

    /// <summary>T-SQL to MariaDB, for the forms the clients send: EXEC proc args -> CALL proc(args),
    /// dbo. and [ ] dropped (brackets become backquotes), @@trancount. String literals stay as they are
    /// (only backslashes are doubled, since they are plain characters in T-SQL).</summary>
    string Translate(string sql)
    {
        var lits = new List<string>();
        var code = Regex.Replace(sql, @"'(?:[^']|'')*'", m => { lits.Add(m.Value.Replace("\\", "\\\\")); return $"\u0001{lits.Count - 1}\u0001"; });
        code = ExecSql.Replace(code, m => $"CALL {m.Groups[1].Value}({WithDefaults(m.Groups[1].Value, m.Groups[2].Value.TrimEnd())})");
        code = Regex.Replace(code, @"\[dbo\]\.|\bdbo\.", "", RegexOptions.IgnoreCase);
        code = Regex.Replace(code, @"\[((?:[^\]]|\]\])*)\]", m => "`" + m.Groups[1].Value.Replace("]]", "]").Replace("`", "``") + "`");
        code = Regex.Replace(code, @"(?<=[\w`])\.\.(?=[\w`])", ".");
        // @@trancount only becomes 0 or 1 here; SQL Server counts nested BEGIN TRANSACTIONs, so it
        // can be higher there.
        code = Regex.Replace(code, @"@@trancount\b", inTran ? "1" : "0", RegexOptions.IgnoreCase);
        return Regex.Replace(code, "\u0001(\\d+)\u0001", m => lits[int.Parse(m.Groups[1].Value)]);
    }

    /// <summary>EXEC arguments with NULL for the trailing parameters left out (SQL Server takes their defaults).</summary>
    string WithDefaults(string proc, string args)
    {
        int given = args.Trim().Length == 0 ? 0 : args.Split(',').Length;
        int declared = ProcParams(proc.Replace("[", "").Replace("]", "").Replace("dbo.", "")).Count;
        // A parameter that is left out gets NULL rather than the default its procedure declares,
        // unlike SQL Server.
        return given >= declared ? args : string.Join(", ", new[] { args }.Where(a => a.Trim().Length > 0).Concat(Enumerable.Repeat("NULL", declared - given)));
    }

    /// <summary>True when the SQL calls a procedure whose body says SET NOCOUNT ON (in a comment, as in
    /// SQL Server): its row counts are not sent, so ExecuteNonQuery gives -1.</summary>
    bool NoCount(string sql)
    {
        var m = Regex.Match(sql, @"^\s*CALL\s+([^\s(]+)", I);
        if (!m.Success) return false;
        var parts = m.Groups[1].Value.Replace("`", "").Split('.');
        using var cmd = new MySqlCommand("SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = COALESCE(@s, DATABASE()) " +
            "AND ROUTINE_NAME = @n AND ROUTINE_DEFINITION LIKE '%SET NOCOUNT ON%'", db);
        cmd.Parameters.AddWithValue("@s", parts.Length > 1 ? parts[^2] : DBNull.Value);
        cmd.Parameters.AddWithValue("@n", parts[^1]);
        return Convert.ToInt64(cmd.ExecuteScalar()) > 0;
    }

    /// <summary>Runs SQL on MariaDB and sends every result set, then the affected-row count.
    /// SET FMTONLY ON (CommandBehavior.SchemaOnly) sends the column metadata without rows.</summary>
    void Run(string sql, List<MySqlParameter> pars, byte doneToken)
    {
        bool metadataOnly = FmtOnlySql.Matches(sql).LastOrDefault()?.Groups[1].Value.Equals("on", StringComparison.OrdinalIgnoreCase) == true;
        sql = SetOptionSql.Replace(sql, "");
        if (sql.Trim().Length == 0) return;
        ushort count = NoCount(sql) ? (ushort)0 : T.Count;
        using var cmd = new MySqlCommand(sql, db);
        if (pars != null) cmd.Parameters.AddRange(pars.ToArray());
        using var rd = cmd.ExecuteReader();
        do
        {
            if (rd.FieldCount == 0) continue;
            var cols = rd.GetColumnSchema().Select(MapColumn).ToList();
            w.ColMetadata(cols);
            var values = new object[cols.Count];
            long n = 0;
            while (!metadataOnly && rd.Read()) { rd.GetValues(values); w.Row(cols, values); n++; }
            w.Done(doneToken, count, T.Select, n);
        } while (rd.NextResult());
        if (rd.RecordsAffected >= 0) w.Done(doneToken, count, T.Insert, rd.RecordsAffected);
    }

    void Exec(string sql)
    {
        using var cmd = new MySqlCommand(sql, db);
        cmd.ExecuteNonQuery();
    }

    /// <summary>The TDS type a MariaDB result column is sent as.</summary>
    static Col MapColumn(DbColumn c)
    {
        var col = new Col { Name = c.ColumnName ?? "", Identity = c.IsAutoIncrement ?? false };
        var t = c.DataType;
        int size = c.ColumnSize ?? -1;
        void Set(byte type, int len) { col.Type = type; col.Len = len; }
        if (t == typeof(bool) || ((c as MySqlDbColumn)?.ProviderType == MySqlDbType.Bit && size == 1)) Set(T.BitN, 1);
        else if (t == typeof(byte)) Set(T.IntN, 1);
        else if (t == typeof(sbyte) || t == typeof(short)) Set(T.IntN, 2);
        else if (t == typeof(ushort) || t == typeof(int)) Set(T.IntN, 4);
        else if (t == typeof(uint) || t == typeof(long)) Set(T.IntN, 8);
        else if (t == typeof(decimal) || t == typeof(ulong))
        {
            Set(T.DecimalN, 17);
            col.Prec = (byte)(t == typeof(ulong) ? 20 : Math.Clamp(c.NumericPrecision ?? 38, 1, 38));
            col.Scale = (byte)Math.Clamp(c.NumericScale ?? 0, 0, col.Prec);
        }
        else if (t == typeof(float) || t == typeof(double)) Set(T.FltN, 8);
        else if (t == typeof(DateTime) || t == typeof(DateTimeOffset)) Set(T.DateTimeN, 8);
        else if (t == typeof(TimeSpan)) { Set(T.TimeN, 5); col.Scale = 7; }
        else if (t == typeof(Guid)) Set(T.GuidN, 16);
        else if (t == typeof(byte[])) Set(T.VarBinary, size is > 0 and <= 8000 ? size : 0xFFFF);
        else Set(T.NVarChar, size is > 0 and <= 4000 ? size * 2 : 0xFFFF);
        return col;
    }

    // ---- RPC ----

    void Rpc(TdsReader r)
    {
        while (r.More)
        {
            int nameLen = r.U16();
            int procId = nameLen == 0xFFFF ? r.U16() : 0;
            string proc = nameLen == 0xFFFF ? (procId == 10 ? "sp_executesql" : null) : r.Str(nameLen);
            r.U16(); // option flags
            var pars = new List<(string Name, object Value)>();
            while (r.More && r.Peek is not (0x80 or 0xFE or 0xFF))
            {
                string name = r.BVarChar();
                r.U8(); // status flags (output parameters are passed as input)
                pars.Add((name, r.ReadValue(r.ReadTypeInfo())));
            }
            if (r.More) r.U8(); // batch separator
            if (proc == null) throw new NotSupportedException($"RPC procedure id {procId}");
            if (Regex.IsMatch(proc, @"^(\[?\w*\]?\.)*\[?sp_executesql\]?$", RegexOptions.IgnoreCase))
            {
                if (pars.Count == 0) throw new ArgumentException("sp_executesql needs a statement");
                var args = pars.Skip(2).Select(p => new MySqlParameter(p.Name, p.Value)).ToList();
                Run(Translate(Convert.ToString(pars[0].Value)), args, T.DoneInProc);
            }
            else CallProc(Translate(proc), pars);
            // The return status is always 0, whereas SQL Server sends the value the procedure
            // returned.
            w.ReturnStatus(0);
            w.Done(T.DoneProc, 0);
        }
    }

    /// <summary>CALL proc(?, ...) with the values as parameters: in the procedure's declared order when every
    /// name matches a declared parameter (missing ones NULL), else in the order sent.</summary>
    void CallProc(string proc, List<(string Name, object Value)> pars)
    {
        static string Key(string n) => n.TrimStart('@').ToLowerInvariant();
        var values = pars.Select(p => p.Value).ToList();
        var declared = ProcParams(proc);
        if (declared.Count > 0 && pars.Count > 0 && pars.All(p => declared.Contains(Key(p.Name))))
            values = declared.Select(d => pars.Find(p => Key(p.Name) == d).Value ?? DBNull.Value).ToList();
        var names = values.Select((_, i) => "@__p" + i).ToList();
        Run($"CALL {proc}({string.Join(", ", names)})", values.Select((v, i) => new MySqlParameter(names[i], v)).ToList(), T.DoneInProc);
    }

    List<string> ProcParams(string proc)
    {
        var parts = proc.Replace("`", "").Split('.');
        using var cmd = new MySqlCommand("SELECT PARAMETER_NAME FROM information_schema.PARAMETERS WHERE SPECIFIC_SCHEMA = COALESCE(@s, DATABASE()) " +
            "AND SPECIFIC_NAME = @n AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 ORDER BY ORDINAL_POSITION", db);
        cmd.Parameters.AddWithValue("@s", parts.Length > 1 ? parts[^2] : DBNull.Value);
        cmd.Parameters.AddWithValue("@n", parts[^1]);
        var list = new List<string>();
        using var rd = cmd.ExecuteReader();
        while (rd.Read()) list.Add(rd.GetString(0).ToLowerInvariant());
        return list;
    }

    // ---- transactions ----

    void TransactionRequest(TdsReader r)
    {
        int request = r.U16();
        switch (request)
        {
            case 5: BeginTran(r.U8()); break;                       // TM_BEGIN_XACT: isolation level, name
            case 7:                                                 // TM_COMMIT_XACT: name, flags (begin a new one)
            case 8:                                                 // TM_ROLLBACK_XACT: name (= savepoint), flags
                var name = r.BVarChar();
                if (request == 8 && name.Length > 0) Exec($"ROLLBACK TO SAVEPOINT `{name}`");
                else EndTran(request == 7);
                if (r.More && (r.U8() & 1) != 0) BeginTran(r.More ? r.U8() : 0);
                break;
            case 9: Exec($"SAVEPOINT `{r.BVarChar()}`"); break;   // TM_SAVE_XACT
            default: throw new NotSupportedException($"transaction manager request {request}");
        }
        w.Done(T.Done, 0);
    }

    void BeginTran(int isolation)
    {
        var level = isolation switch { 1 => "READ UNCOMMITTED", 2 => "READ COMMITTED", 3 or 5 => "REPEATABLE READ", 4 => "SERIALIZABLE", _ => null };
        if (level != null) Exec("SET TRANSACTION ISOLATION LEVEL " + level);
        // A BEGIN inside an open transaction starts a new MariaDB transaction, which commits the
        // open one, where SQL Server would nest it and raise @@trancount.
        Exec("START TRANSACTION");
        inTran = true;
        w.EnvChangeBytes(8, BitConverter.GetBytes(++tranId), Array.Empty<byte>());
    }

    void EndTran(bool commit)
    {
        Exec(commit ? "COMMIT" : "ROLLBACK");
        // A COMMIT or ROLLBACK with no open transaction still runs on MariaDB and ends quietly
        // with no transaction change sent, where SQL Server raises an error.
        if (!inTran) return;
        inTran = false;
        w.EnvChangeBytes(commit ? (byte)9 : (byte)10, Array.Empty<byte>(), BitConverter.GetBytes(tranId));
    }

    // ---- SqlBulkCopy ----

    /// <summary>Answers SqlBulkCopy's first batch: @@trancount, the table's columns (no rows), and
    /// sp_tablecollations_100's shape (colid, name, tds_collation, collation_name), one row per column.</summary>
    void BulkMetadata(string table)
    {
        var one = new List<Col> { new() { Type = T.IntN, Len = 4 } };
        w.ColMetadata(one);
        w.Row(one, new object[] { inTran ? 1 : 0 });
        w.Done(T.Done, T.Count, T.Select, 1);

        List<Col> cols;
        using (var cmd = new MySqlCommand($"SELECT * FROM {table} LIMIT 0", db))
        using (var rd = cmd.ExecuteReader())
            cols = rd.GetColumnSchema().Select(MapColumn).ToList();
        w.ColMetadata(cols);
        w.Done(T.Done, T.Count, T.Select, 0);

        var meta = new List<Col>
        {
            new() { Name = "colid", Type = T.IntN, Len = 4 }, new() { Name = "name", Type = T.NVarChar, Len = 256 },
            new() { Name = "tds_collation", Type = T.VarBinary, Len = 5 }, new() { Name = "collation_name", Type = T.NVarChar, Len = 256 },
        };
        w.ColMetadata(meta);
        for (int i = 0; i < cols.Count; i++)
        {
            bool text = cols[i].Type == T.NVarChar;
            // Every text column gets the same collation and collation name, whatever MariaDB
            // stores for it.
            w.Row(meta, new object[] { i + 1, cols[i].Name, text ? T.Collation : null, text ? T.CollationName : null });
        }
        w.Done(T.Done, T.Count, T.Select, cols.Count);
    }

    /// <summary>A BULK LOAD message (COLMETADATA, ROWs, DONE) for the table of the last INSERT BULK:
    /// inserted with multi-row INSERTs, only the columns sent.</summary>
    void BulkLoad(TdsReader r)
    {
        var table = bulkTable ?? throw new InvalidOperationException("bulk load data without INSERT BULK");
        bulkTable = null;
        var names = new List<string>();
        var types = new List<TypeInfo>();
        var rows = new List<object[]>();
        while (r.More)
        {
            byte token = r.U8();
            if (token == 0x81)
            {
                int n = r.U16();
                for (int i = 0; i < n; i++) { r.I32(); r.U16(); types.Add(r.ReadTypeInfo()); names.Add(r.BVarChar()); }
            }
            else if (token == 0xD1) rows.Add(types.Select(r.ReadValue).ToArray());
            else break; // DONE
        }
        var columns = string.Join(", ", names.Select(n => "`" + n.Replace("`", "``") + "`"));
        const int chunk = 500;
        for (int start = 0; start < rows.Count; start += chunk)
        {
            using var cmd = new MySqlCommand { Connection = db };
            var sql = new StringBuilder($"INSERT INTO {table} ({columns}) VALUES ");
            for (int i = start; i < Math.Min(rows.Count, start + chunk); i++)
            {
                sql.Append(i > start ? ", (" : "(");
                for (int j = 0; j < names.Count; j++)
                {
                    var p = $"@b{i - start}_{j}";
                    sql.Append(j > 0 ? ", " : "").Append(p);
                    cmd.Parameters.AddWithValue(p, rows[i][j]);
                }
                sql.Append(')');
            }
            cmd.CommandText = sql.ToString();
            cmd.ExecuteNonQuery();
        }
        w.Done(T.Done, T.Count, T.Insert, rows.Count);
    }
}
