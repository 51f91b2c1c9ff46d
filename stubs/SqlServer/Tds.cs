// TDS wire formats: the packet/token writer for responses, the reader for requests
// (TYPE_INFO and values of RPC parameters and bulk-load rows), and the column description
// that MariaDB result columns are mapped to.
using System.Buffers.Binary;
using System.Numerics;
using System.Text;

namespace SqlServerStub;

/// <summary>
/// Encodes and decodes the TDS wire format for a SQL Server endpoint. TdsWriter appends response
/// tokens to one growing buffer. Each token method first calls Begin, so a held-back DONE goes out
/// with MORE set, and then calls Commit, which sends every full packet of PacketSize and keeps the
/// remainder for later. Finish writes the last DONE and sends the final packet with its
/// end-of-message status. TdsReader walks one reassembled request by Pos, reading a TYPE_INFO and
/// then the matching value, which Decode turns into CLR objects. Col and TypeInfo carry the type
/// codes kept in T.
/// </summary>
static class T
{
    public const byte IntN = 0x26, BitN = 0x68, DecimalN = 0x6A, FltN = 0x6D, DateTimeN = 0x6F,
        GuidN = 0x24, TimeN = 0x29, NVarChar = 0xE7, VarBinary = 0xA5;
    public const byte Done = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    public const ushort More = 0x01, Error = 0x02, Count = 0x10, Attn = 0x20;
    public const ushort Select = 0xC1, Insert = 0xC3;
    public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 }; // SQL_Latin1_General_CP1_CI_AS
    public const string CollationName = "SQL_Latin1_General_CP1_CI_AS";
    public static readonly DateTime Base1900 = new(1900, 1, 1);
}

/// <summary>A result column as sent in COLMETADATA. Len is the TYPE_INFO max length (0xFFFF = MAX/PLP).</summary>
sealed class Col
{
    public string Name = "";
    public byte Type;
    public int Len;
    public byte Prec, Scale;
    public bool Identity;
    public bool Plp => (Type == T.NVarChar || Type == T.VarBinary) && Len == 0xFFFF;
}

/// <summary>Writes response tokens and sends them as packets of the negotiated size. Only whole tokens
/// (up to the last Commit) are ever sent; Rollback drops a half-written one. The last DONE-type token is held
/// back so it can get the MORE bit if anything follows it.</summary>
sealed class TdsWriter(Stream net, ushort spid)
{
    public int PacketSize = 4096;
    byte[] buf = new byte[8192];
    int len, committed;
    byte packetId = 1;
    (byte tok, ushort status, ushort cmd, long count)? pending;

    void Ensure(int n) { if (len + n > buf.Length) Array.Resize(ref buf, Math.Max(buf.Length * 2, len + n)); }
    public void U8(byte v) { Ensure(1); buf[len++] = v; }
    public void U16(int v) { Ensure(2); BinaryPrimitives.WriteUInt16LittleEndian(buf.AsSpan(len), (ushort)v); len += 2; }
    public void I32(int v) { Ensure(4); BinaryPrimitives.WriteInt32LittleEndian(buf.AsSpan(len), v); len += 4; }
    public void I64(long v) { Ensure(8); BinaryPrimitives.WriteInt64LittleEndian(buf.AsSpan(len), v); len += 8; }
    public void Bytes(ReadOnlySpan<byte> b) { Ensure(b.Length); b.CopyTo(buf.AsSpan(len)); len += b.Length; }
    public void BVarChar(string s) { U8((byte)s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public void UsVarChar(string s) { U16(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }

    /// <summary>Start a token: a held-back DONE goes out first, with MORE set.</summary>
    void Begin() { if (pending is { } p) { pending = null; WriteDone(p.tok, (ushort)(p.status | T.More), p.cmd, p.count); } }

    void WriteDone(byte tok, ushort status, ushort cmd, long count) { U8(tok); U16(status); U16(cmd); I64(count); Commit(); }

    public void Done(byte tok, ushort status, ushort cmd = 0, long count = 0) { Begin(); pending = (tok, status, cmd, count); }
    public bool HasPending => pending != null;

    public void Commit()
    {
        committed = len;
        int payload = PacketSize - 8, off = 0;
        while (committed - off > payload) { Send(off, payload, false); off += payload; }
        if (off > 0) { Buffer.BlockCopy(buf, off, buf, 0, len - off); len -= off; committed -= off; }
    }

    public void Rollback() { len = committed; }

    /// <summary>Ends the response: the held-back DONE goes out as final, then the last packet with EOM.</summary>
    public void Finish(byte type = 0x04)
    {
        if (pending is { } p) { pending = null; WriteDone(p.tok, p.status, p.cmd, p.count); }
        len = committed;
        Send(0, len, true, type);
        len = committed = 0;
        net.Flush();
    }

    void Send(int off, int n, bool last, byte type = 0x04)
    {
        Span<byte> h = stackalloc byte[8];
        h[0] = type; h[1] = (byte)(last ? 1 : 0);
        BinaryPrimitives.WriteUInt16BigEndian(h[2..], (ushort)(n + 8));
        BinaryPrimitives.WriteUInt16BigEndian(h[4..], spid);
        h[6] = packetId++; h[7] = 0;
        net.Write(h);
        net.Write(buf, off, n);
        if (Environment.GetEnvironmentVariable("TDS_TRACE") != null) Console.WriteLine("OUT " + Convert.ToHexString(h) + " " + Convert.ToHexString(buf, off, Math.Min(n, 400)));
    }

    // ---- tokens ----
    public void Error(int number, string msg, string server, string proc = "")
    {
        if (msg.Length > 4000) msg = msg[..4000];
        Begin();
        U8(0xAA); U16(4 + 1 + 1 + 2 + msg.Length * 2 + 1 + server.Length * 2 + 1 + proc.Length * 2 + 4);
        // The class is always 16, the state always 1 and the line number always 1, whatever the
        // error, whereas SQL Server sends each error's own severity, state and line.
        I32(number); U8(1); U8(16); UsVarChar(msg); BVarChar(server); BVarChar(proc); I32(1);
        Commit();
    }

    public void EnvChange(byte type, string newValue, string oldValue)
    {
        Begin();
        U8(0xE3); U16(3 + (newValue.Length + oldValue.Length) * 2); U8(type); BVarChar(newValue); BVarChar(oldValue);
        Commit();
    }

    public void EnvChangeBytes(byte type, byte[] newValue, byte[] oldValue)
    {
        Begin();
        U8(0xE3); U16(3 + newValue.Length + oldValue.Length); U8(type);
        U8((byte)newValue.Length); Bytes(newValue); U8((byte)oldValue.Length); Bytes(oldValue);
        Commit();
    }

    public void LoginAck(uint tdsVersion, string progName)
    {
        Begin();
        U8(0xAD); U16(1 + 4 + 1 + progName.Length * 2 + 4); U8(1);
        Ensure(4); BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(len), tdsVersion); len += 4;
        BVarChar(progName); Bytes(new byte[] { 16, 0, 0x07, 0xD0 });
        Commit();
    }

    public void ReturnStatus(int v) { Begin(); U8(0x79); I32(v); Commit(); }

    public void ColMetadata(IReadOnlyList<Col> cols)
    {
        Begin();
        U8(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            I32(0);
            // always nullable: Mono's SqlClient reads a non-nullable INTN/FLTN/... column as the fixed-length type
            U16(0x01 | 0x04 | (c.Identity ? 0x10 : 0));
            U8(c.Type);
            switch (c.Type)
            {
                case T.DecimalN: U8(17); U8(c.Prec); U8(c.Scale); break;
                case T.TimeN: U8(c.Scale); break;
                case T.NVarChar: U16(c.Len); Bytes(T.Collation); break;
                case T.VarBinary: U16(c.Len); break;
                default: U8((byte)c.Len); break;
            }
            BVarChar(c.Name);
        }
        Commit();
    }

    public void Row(IReadOnlyList<Col> cols, object[] values)
    {
        Begin();
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++) Value(cols[i], values[i]);
        Commit();
    }

    void Value(Col c, object v)
    {
        if (v == null || v is DBNull)
        {
            if (c.Plp) I64(-1);
            else if (c.Type is T.NVarChar or T.VarBinary) U16(0xFFFF);
            else U8(0);
            return;
        }
        switch (c.Type)
        {
            case T.IntN:
                long x = v is bool b ? (b ? 1 : 0) : Convert.ToInt64(v);
                U8((byte)c.Len);
                if (c.Len == 1) U8((byte)x); else if (c.Len == 2) U16((ushort)(short)x); else if (c.Len == 4) I32((int)x); else I64(x);
                break;
            case T.BitN: U8(1); U8(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
            case T.FltN: U8(8); I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v))); break;
            case T.GuidN: U8(16); Bytes(((Guid)v).ToByteArray()); break;
            case T.DateTimeN:
                var d = v is DateTimeOffset o ? o.DateTime : Convert.ToDateTime(v);
                int days = (d.Date - T.Base1900).Days;
                long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                if (ticks >= 300L * 86400) { days++; ticks = 0; }
                U8(8); I32(days); I32((int)ticks);
                break;
            case T.TimeN:
                long t = ((TimeSpan)v).Ticks % TimeSpan.TicksPerDay;
                if (t < 0) t += TimeSpan.TicksPerDay;
                U8(5); Span<byte> tb = stackalloc byte[8]; BinaryPrimitives.WriteInt64LittleEndian(tb, t); Bytes(tb[..5]);
                break;
            case T.DecimalN: WriteDecimal(Convert.ToDecimal(v), c.Scale); break;
            case T.NVarChar: Blob(c, Encoding.Unicode.GetBytes(AsString(v))); break;
            case T.VarBinary: Blob(c, v as byte[] ?? Encoding.UTF8.GetBytes(AsString(v))); break;
            default: throw new NotSupportedException($"column type 0x{c.Type:X2}");
        }
    }

    static string AsString(object v) => v switch
    {
        string s => s,
        byte[] b => Encoding.UTF8.GetString(b),
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF").TrimEnd('.'),
        IFormattable f => f.ToString(null, System.Globalization.CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };

    void Blob(Col c, byte[] data)
    {
        if (!c.Plp) { U16(data.Length); Bytes(data); return; }
        I64(data.Length);
        if (data.Length > 0) { I32(data.Length); Bytes(data); }
        I32(0);
    }

    void WriteDecimal(decimal d, int scale)
    {
        d = Math.Round(d, Math.Min(scale, 28), MidpointRounding.AwayFromZero);
        int[] bits = decimal.GetBits(d);
        int sc = (bits[3] >> 16) & 0xFF;
        var m = new BigInteger((uint)bits[0]) | (new BigInteger((uint)bits[1]) << 32) | (new BigInteger((uint)bits[2]) << 64);
        if (sc < scale) m *= BigInteger.Pow(10, scale - sc);
        var mag = new byte[16];
        m.TryWriteBytes(mag, out _, isUnsigned: true);
        U8(17); U8(bits[3] < 0 ? (byte)0 : (byte)1); Bytes(mag);
    }
}

/// <summary>Type of an incoming value (RPC parameter or bulk-load column).</summary>
record struct TypeInfo(byte Type, int Len, byte Prec, byte Scale);

/// <summary>Reads a reassembled request message.</summary>
sealed class TdsReader(byte[] data)
{
    public int Pos;
    static readonly Encoding Ansi = Encoding.GetEncoding(1252);
    public bool More => Pos < data.Length;
    public byte Peek => data[Pos];
    ReadOnlySpan<byte> Take(int n) { var s = data.AsSpan(Pos, n); Pos += n; return s; }
    public byte U8() => data[Pos++];
    public ushort U16() => BinaryPrimitives.ReadUInt16LittleEndian(Take(2));
    public int I32() => BinaryPrimitives.ReadInt32LittleEndian(Take(4));
    public long I64() => BinaryPrimitives.ReadInt64LittleEndian(Take(8));
    public byte[] Bytes(int n) => Take(n).ToArray();
    public string Str(int chars) => Encoding.Unicode.GetString(Take(chars * 2));
    public string BVarChar() => Str(U8());
    public string Rest() => Encoding.Unicode.GetString(Take(data.Length - Pos));
    public void SkipAllHeaders() { int total = BinaryPrimitives.ReadInt32LittleEndian(data.AsSpan(Pos)); Pos += total; }

    /// <summary>
    /// Any type code not listed here, such as sql_variant, CLR UDT or table-valued parameters,
    /// throws NotSupportedException, whereas SQL Server accepts those in requests.
    /// </summary>
    public TypeInfo ReadTypeInfo()
    {
        byte t = U8();
        switch (t)
        {
            case 0x1F: return new(t, 0, 0, 0);                          // NULLTYPE
            case 0x30: case 0x32: return new(t, 1, 0, 0);               // INT1, BIT
            case 0x34: return new(t, 2, 0, 0);                          // INT2
            case 0x38: case 0x3A: case 0x3B: case 0x7A: return new(t, 4, 0, 0); // INT4, DATETIM4, FLT4, MONEY4
            case 0x3C: case 0x3D: case 0x3E: case 0x7F: return new(t, 8, 0, 0); // MONEY, DATETIME, FLT8, INT8
            case 0x24: case 0x26: case 0x68: case 0x6D: case 0x6E: case 0x6F: // GUID, INTN, BITN, FLTN, MONEYN, DATETIMN
            case 0x25: case 0x2D: case 0x27: case 0x2F: return new(t, U8(), 0, 0); // legacy (VAR)BINARY, (VAR)CHAR
            case 0x37: case 0x3F: case 0x6A: case 0x6C: return new(t, U8(), U8(), U8()); // DECIMAL(N), NUMERIC(N)
            case 0x28: return new(t, 3, 0, 0);                          // DATE
            case 0x29: case 0x2A: case 0x2B: return new(t, 0, 0, U8()); // TIME, DATETIME2, DATETIMEOFFSET
            case 0xA5: case 0xAD: return new(t, U16(), 0, 0);           // BIGVARBINARY, BIGBINARY
            case 0xA7: case 0xAF: case 0xE7: case 0xEF: { var ti = new TypeInfo(t, U16(), 0, 0); Pos += 5; return ti; } // char types + collation
            case 0x22: return new(t, I32(), 0, 0);                      // IMAGE
            case 0x23: case 0x63: { var ti = new TypeInfo(t, I32(), 0, 0); Pos += 5; return ti; } // TEXT, NTEXT
            case 0xF1:                                                  // XML
                if (U8() != 0) { BVarChar(); BVarChar(); Str(U16()); }
                return new(t, 0xFFFF, 0, 0);
            default: throw new NotSupportedException($"TDS type 0x{t:X2}");
        }
    }

    public object ReadValue(TypeInfo ti)
    {
        byte t = ti.Type;
        byte[] b;
        switch (t)
        {
            case 0x1F: return DBNull.Value;
            case 0x30 or 0x32 or 0x34 or 0x38 or 0x3A or 0x3B or 0x7A or 0x3C or 0x3D or 0x3E or 0x7F:
                b = Bytes(ti.Len); break;
            case 0xA5 or 0xAD or 0xA7 or 0xAF or 0xE7 or 0xEF or 0xF1:
                if (ti.Len == 0xFFFF) { b = ReadPlp(); if (b == null) return DBNull.Value; break; }
                int n = U16(); if (n == 0xFFFF) return DBNull.Value; b = Bytes(n); break;
            case 0x22 or 0x23 or 0x63:
                int ln = I32(); if (ln < 0) return DBNull.Value; b = Bytes(ln); break;
            default:
                int bl = U8(); if (bl == 0) return DBNull.Value; b = Bytes(bl); break;
        }
        return Decode(ti, b);
    }

    byte[] ReadPlp()
    {
        long total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Take(n));
        return ms.ToArray();
    }

    static object Decode(TypeInfo ti, byte[] b)
    {
        switch (ti.Type)
        {
            case 0x30 or 0x34 or 0x38 or 0x7F or 0x26:
                return b.Length switch { 1 => b[0], 2 => BitConverter.ToInt16(b), 4 => BitConverter.ToInt32(b), _ => BitConverter.ToInt64(b) };
            case 0x32 or 0x68: return b[0] != 0;
            case 0x3B or 0x3E or 0x6D: return b.Length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
            case 0x7A or 0x3C or 0x6E:
                long money = b.Length == 4 ? BitConverter.ToInt32(b) : ((long)BitConverter.ToInt32(b) << 32) | BitConverter.ToUInt32(b, 4);
                return money / 10000m;
            case 0x3A or 0x3D or 0x6F:
                if (b.Length == 4) return T.Base1900.AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2));
                return T.Base1900.AddDays(BitConverter.ToInt32(b)).AddTicks((long)Math.Round(BitConverter.ToUInt32(b, 4) * (TimeSpan.TicksPerSecond / 300.0)));
            case 0x37 or 0x3F or 0x6A or 0x6C:
                var m = new BigInteger(b.AsSpan(1), isUnsigned: true);
                if (b[0] == 0) m = -m;
                return (decimal)m / (decimal)Math.Pow(10, ti.Scale);
            case 0x24: return new Guid(b);
            case 0x28: return DateOf(b, 0);
            case 0x29: return new TimeSpan(TimeOf(b, b.Length, ti.Scale));
            case 0x2A: return DateOf(b, b.Length - 3).AddTicks(TimeOf(b, b.Length - 3, ti.Scale));
            case 0x2B:
                var utc = DateOf(b, b.Length - 5).AddTicks(TimeOf(b, b.Length - 5, ti.Scale));
                var off = TimeSpan.FromMinutes(BitConverter.ToInt16(b, b.Length - 2));
                return new DateTimeOffset(utc + off, off);
            case 0xE7 or 0xEF or 0x63 or 0xF1: return Encoding.Unicode.GetString(b).TrimStart('\uFEFF');
            case 0xA7 or 0xAF or 0x27 or 0x2F or 0x23: return Ansi.GetString(b);
            default: return b;                                          // binary types
        }
    }

    static DateTime DateOf(byte[] b, int at) => DateTime.MinValue.AddDays(b[at] | b[at + 1] << 8 | b[at + 2] << 16);

    static long TimeOf(byte[] b, int n, int scale)
    {
        long v = 0;
        for (int i = n - 1; i >= 0; i--) v = (v << 8) | b[i];
        for (int s = scale; s < 7; s++) v *= 10;
        return v;
    }
}
