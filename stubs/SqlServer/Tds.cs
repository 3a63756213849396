// Stand-in for SQL Server: a small TDS server that hands stored procedure calls on to PostgreSQL (test/example infrastructure, not part of the library).
// This file: byte-level reading and writing of TDS messages and of typed values ([MS-TDS] TYPE_INFO / TYPE_VARBYTE).
using System.Buffers.Binary;
using System.Globalization;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn;

/// <summary>Reads little-endian TDS data from one reassembled message.</summary>
sealed class TdsReader(byte[] data)
{
    public int Pos;
    public bool AtEnd => Pos >= data.Length;
    public int Remaining => data.Length - Pos;
    public byte Peek() => data[Pos];
    public byte U8() => data[Pos++];
    public ushort U16() { var v = BinaryPrimitives.ReadUInt16LittleEndian(data.AsSpan(Pos)); Pos += 2; return v; }
    public uint U32() { var v = BinaryPrimitives.ReadUInt32LittleEndian(data.AsSpan(Pos)); Pos += 4; return v; }
    public ulong U64() { var v = BinaryPrimitives.ReadUInt64LittleEndian(data.AsSpan(Pos)); Pos += 8; return v; }
    public byte[] Bytes(int n) { var b = data.AsSpan(Pos, n).ToArray(); Pos += n; return b; }
    public byte[] Slice(int from, int to) => data.AsSpan(from, to - from).ToArray();
    public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));
    public string BVarChar() => Unicode(U8());
    public string UsVarChar() => Unicode(U16());

    /// <summary>Skips ALL_HEADERS (present in SQL batch, RPC and transaction manager requests).</summary>
    public void SkipAllHeaders()
    {
        // All the headers, such as the transaction descriptor, are stepped over unread, whereas
        // SQL Server uses them to tie the request to an open transaction; a total length that is
        // below 4 or larger than the message leaves the position at the start instead of failing.
        if (data.Length < 4) return;
        int total = (int)BinaryPrimitives.ReadUInt32LittleEndian(data);
        if (total >= 4 && total <= data.Length) Pos = total;
    }
}

/// <summary>Builds a TDS response message (tokens), later cut into packets.</summary>
sealed class TdsWriter
{
    readonly MemoryStream ms = new();
    public int Length => (int)ms.Length;
    public byte[] ToArray() => ms.ToArray();
    public void Truncate(int len) => ms.SetLength(len);
    public void U8(byte v) => ms.WriteByte(v);
    public void U16(int v) { Span<byte> b = stackalloc byte[2]; BinaryPrimitives.WriteUInt16LittleEndian(b, (ushort)v); ms.Write(b); }
    public void U32(uint v) { Span<byte> b = stackalloc byte[4]; BinaryPrimitives.WriteUInt32LittleEndian(b, v); ms.Write(b); }
    public void I32(int v) => U32((uint)v);
    public void U64(ulong v) { Span<byte> b = stackalloc byte[8]; BinaryPrimitives.WriteUInt64LittleEndian(b, v); ms.Write(b); }
    public void Bytes(ReadOnlySpan<byte> b) => ms.Write(b);
    public void Unicode(string s) => Bytes(Encoding.Unicode.GetBytes(s));
    public void BVarChar(string s) { U8((byte)s.Length); Unicode(s); }
    public void UsVarChar(string s) { U16(s.Length); Unicode(s); }
    public void UIntN(ulong v, int n) { for (int i = 0; i < n; i++) { U8((byte)v); v >>= 8; } }

    /// <summary>Writes a token with a two-byte length that covers what <paramref name="body"/> writes.</summary>
    public void Token(byte token, Action<TdsWriter> body)
    {
        U8(token);
        long lenPos = ms.Position;
        U16(0);
        body(this);
        long end = ms.Position;
        ms.Position = lenPos;
        U16((int)(end - lenPos - 2));
        ms.Position = end;
    }

    public void Done(byte token, int status, int curCmd, long rows) { U8(token); U16(status); U16(curCmd); U64((ulong)rows); }
}

/// <summary>One TDS data type (the normalised, nullable form) with its TYPE_INFO facets.</summary>
sealed class TdsType
{
    public const byte IntN = 0x26, BitN = 0x68, DecimalN = 0x6A, NumericN = 0x6C, FltN = 0x6D, MoneyN = 0x6E, DateTimN = 0x6F,
        DateN = 0x28, TimeN = 0x29, DateTime2N = 0x2A, DateTimeOffsetN = 0x2B, Guid = 0x24,
        BigVarBinary = 0xA5, BigVarChar = 0xA7, BigBinary = 0xAD, BigChar = 0xAF, NVarChar = 0xE7, NChar = 0xEF,
        Text = 0x23, NText = 0x63, Image = 0x22, Xml = 0xF1;

    public static readonly byte[] DefaultCollation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // Latin1_General_CI_AS, LCID 1033
    public static readonly Encoding Ansi;
    static TdsType() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); Ansi = Encoding.GetEncoding(1252); }

    public byte Id;
    public int Length;          // byte length (BYTELEN / USHORTLEN types)
    public byte Precision, Scale;
    public bool Plp;            // (MAX) types, sent as partially length-prefixed data
    bool fixedLen;              // value has no length prefix (INT4, DATETIME, ...)
    bool longLen;               // TEXT / NTEXT / IMAGE: four-byte length prefix
    byte[] collation = DefaultCollation;

    public TdsType(byte id, int length = 0, byte precision = 0, byte scale = 0, bool plp = false)
    { Id = id; Length = length; Precision = precision; Scale = scale; Plp = plp; }

    public bool IsAnsi => Id is BigVarChar or BigChar;
    public bool IsUnicode => Id is NVarChar or NChar or Xml;
    public bool IsBinary => Id is BigVarBinary or BigBinary;
    public bool CanEchoRaw => !fixedLen && !longLen; // the raw request value is valid as this type's response value

    /// <summary>Reads TYPE_INFO as a client sends it for an RPC parameter.</summary>
    public static TdsType Read(TdsReader r)
    {
        byte id = r.U8();
        switch (id)
        {
            // fixed-length types, mapped onto their nullable forms
            case 0x30: return Fixed(IntN, 1);
            case 0x34: return Fixed(IntN, 2);
            case 0x38: return Fixed(IntN, 4);
            case 0x7F: return Fixed(IntN, 8);
            case 0x32: return Fixed(BitN, 1);
            case 0x3B: return Fixed(FltN, 4);
            case 0x3E: return Fixed(FltN, 8);
            case 0x7A: return Fixed(MoneyN, 4);
            case 0x3C: return Fixed(MoneyN, 8);
            case 0x3A: return Fixed(DateTimN, 4);
            case 0x3D: return Fixed(DateTimN, 8);
            case IntN or BitN or FltN or MoneyN or DateTimN or Guid: return new TdsType(id, r.U8());
            case DecimalN or NumericN or 0x37 or 0x3F:
                return new TdsType(id is 0x37 ? DecimalN : id is 0x3F ? NumericN : id, r.U8(), r.U8(), r.U8());
            case DateN: return new TdsType(DateN);
            case TimeN or DateTime2N or DateTimeOffsetN: return new TdsType(id, 0, 0, r.U8());
            case BigVarChar or BigChar or NVarChar or NChar:
            {
                int len = r.U16();
                return new TdsType(id, len, plp: len == 0xFFFF) { collation = r.Bytes(5) };
            }
            case BigVarBinary or BigBinary:
            {
                int len = r.U16();
                return new TdsType(id, len, plp: len == 0xFFFF);
            }
            case Text or NText:
            {
                r.U32();
                return new TdsType(id == Text ? BigVarChar : NVarChar, 0xFFFF, plp: true) { longLen = true, collation = r.Bytes(5) };
            }
            case Image: r.U32(); return new TdsType(BigVarBinary, 0xFFFF, plp: true) { longLen = true };
            case Xml:
                // The XML schema collection names are read and dropped, so a typed XML parameter
                // is never checked against its schema as SQL Server would check it, and the value
                // is then passed on as plain text.
                if (r.U8() != 0) { r.BVarChar(); r.BVarChar(); r.UsVarChar(); }
                return new TdsType(Xml, 0xFFFF, plp: true);
            // Types missing from this switch, for example sql_variant, user-defined types or
            // table-valued parameters, which SQL Server accepts, end the call with an error here.
            default: throw new TdsException($"The stand-in does not support TDS parameter type 0x{id:X2}.");
        }
    }

    static TdsType Fixed(byte id, int len) => new(id, len) { fixedLen = true };

    /// <summary>Writes TYPE_INFO (COLMETADATA and RETURNVALUE).</summary>
    public void Write(TdsWriter w)
    {
        w.U8(Id);
        switch (Id)
        {
            case IntN or BitN or FltN or MoneyN or DateTimN or Guid: w.U8((byte)Length); break;
            case DecimalN or NumericN: w.U8((byte)Length); w.U8(Precision); w.U8(Scale); break;
            case DateN: break;
            case TimeN or DateTime2N or DateTimeOffsetN: w.U8(Scale); break;
            case BigVarChar or BigChar or NVarChar or NChar: w.U16(Plp ? 0xFFFF : Length); w.Bytes(collation); break;
            case BigVarBinary or BigBinary: w.U16(Plp ? 0xFFFF : Length); break;
            case Xml: w.U8(0); break;
        }
    }

    /// <summary>Reads one parameter value and returns it as PostgreSQL input text (null for NULL).</summary>
    public string? ReadAsText(TdsReader r)
    {
        byte[]? b;
        if (Plp) b = longLen ? ReadLong(r) : ReadPlp(r);
        else if (fixedLen) b = r.Bytes(Length);
        else if (Id is BigVarChar or BigChar or NVarChar or NChar or BigVarBinary or BigBinary)
        {
            int n = r.U16();
            b = n == 0xFFFF ? null : r.Bytes(n);
        }
        else
        {
            int n = r.U8();
            b = n == 0 ? null : r.Bytes(n);
        }
        return b == null ? null : Decode(b);
    }

    static byte[]? ReadLong(TdsReader r)
    {
        uint n = r.U32();
        return n == 0xFFFFFFFF ? null : r.Bytes((int)n);
    }

    static byte[]? ReadPlp(TdsReader r)
    {
        if (r.U64() == ulong.MaxValue) return null;
        var ms = new MemoryStream();
        for (uint n; (n = r.U32()) != 0;) ms.Write(r.Bytes((int)n));
        return ms.ToArray();
    }

    static readonly DateTime Base1900 = new(1900, 1, 1);
    const string DateTimeText = "yyyy-MM-dd HH:mm:ss.ffffff";

    string Decode(byte[] b)
    {
        var inv = CultureInfo.InvariantCulture;
        switch (Id)
        {
            case IntN:
                return b.Length switch
                {
                    1 => b[0].ToString(inv),
                    2 => BinaryPrimitives.ReadInt16LittleEndian(b).ToString(inv),
                    4 => BinaryPrimitives.ReadInt32LittleEndian(b).ToString(inv),
                    _ => BinaryPrimitives.ReadInt64LittleEndian(b).ToString(inv),
                };
            case BitN: return b[0] != 0 ? "1" : "0";
            case FltN: return b.Length == 4 ? BinaryPrimitives.ReadSingleLittleEndian(b).ToString("R", inv) : BinaryPrimitives.ReadDoubleLittleEndian(b).ToString("R", inv);
            case MoneyN:
            {
                long v = b.Length == 4 ? BinaryPrimitives.ReadInt32LittleEndian(b)
                    : ((long)BinaryPrimitives.ReadInt32LittleEndian(b) << 32) | BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(4));
                return (v / 10000m).ToString(inv);
            }
            case DecimalN or NumericN:
            {
                var digits = new BigInteger(b.AsSpan(1), isUnsigned: true).ToString(inv).PadLeft(Scale + 1, '0');
                var text = Scale == 0 ? digits : digits[..^Scale] + "." + digits[^Scale..];
                return b[0] == 0 ? "-" + text : text;
            }
            case DateTimN:
                if (b.Length == 4)
                    return Base1900.AddDays(BinaryPrimitives.ReadUInt16LittleEndian(b)).AddMinutes(BinaryPrimitives.ReadUInt16LittleEndian(b.AsSpan(2))).ToString(DateTimeText, inv);
                return Base1900.AddDays(BinaryPrimitives.ReadInt32LittleEndian(b))
                    .AddMilliseconds(Math.Round(BinaryPrimitives.ReadUInt32LittleEndian(b.AsSpan(4)) / 0.3)).ToString(DateTimeText, inv);
            case DateN: return DateFrom(b).ToString("yyyy-MM-dd", inv);
            case TimeN: return new DateTime(TimeFrom(b)).ToString("HH:mm:ss.fffffff", inv);
            case DateTime2N: return DateFrom(b.AsSpan(b.Length - 3)).AddTicks(TimeFrom(b.AsSpan(0, b.Length - 3))).ToString("yyyy-MM-dd HH:mm:ss.fffffff", inv);
            case DateTimeOffsetN:
            {
                var utc = DateFrom(b.AsSpan(b.Length - 5, 3)).AddTicks(TimeFrom(b.AsSpan(0, b.Length - 5)));
                var offset = TimeSpan.FromMinutes(BinaryPrimitives.ReadInt16LittleEndian(b.AsSpan(b.Length - 2)));
                return new DateTimeOffset(utc, TimeSpan.Zero).ToOffset(offset).ToString("yyyy-MM-dd HH:mm:ss.fffffffzzz", inv);
            }
            case Guid: return new System.Guid(b).ToString();
            case BigVarChar or BigChar: return Ansi.GetString(b);
            case NVarChar or NChar or Xml: return Encoding.Unicode.GetString(b).TrimStart('\uFEFF');
            default: return "\\x" + Convert.ToHexString(b);
        }
    }

    static DateTime DateFrom(ReadOnlySpan<byte> b) => DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16);

    long TimeFrom(ReadOnlySpan<byte> b)
    {
        long v = 0;
        for (int i = b.Length - 1; i >= 0; i--) v = v << 8 | b[i];
        for (int s = Scale; s < 7; s++) v *= 10;
        return v;
    }

    int TimeBytes => Scale <= 2 ? 3 : Scale <= 4 ? 4 : 5;

    /// <summary>Writes one value (ROW data or RETURNVALUE), converting a value PostgreSQL returned to this type.</summary>
    public void WriteValue(TdsWriter w, object? v)
    {
        if (v is null or DBNull)
        {
            if (Plp) w.U64(ulong.MaxValue);
            else if (Id is BigVarChar or BigChar or NVarChar or NChar or BigVarBinary or BigBinary) w.U16(0xFFFF);
            else w.U8(0);
            return;
        }
        switch (Id)
        {
            case IntN: w.U8((byte)Length); w.UIntN((ulong)CheckedFit(Convert.ToInt64(v is string s ? long.Parse(s, CultureInfo.InvariantCulture) : v, CultureInfo.InvariantCulture)), Length); break;
            case BitN: w.U8(1); w.U8(Values.ToBool(v) ? (byte)1 : (byte)0); break;
            case FltN:
                w.U8((byte)Length);
                if (Length == 4) w.U32(BitConverter.SingleToUInt32Bits(Convert.ToSingle(v, CultureInfo.InvariantCulture)));
                else w.U64(BitConverter.DoubleToUInt64Bits(Convert.ToDouble(v, CultureInfo.InvariantCulture)));
                break;
            case MoneyN:
            {
                long m = (long)Math.Round(Values.ToDecimal(v) * 10000m);
                w.U8((byte)Length);
                if (Length == 4) w.I32(checked((int)m));
                else { w.I32((int)(m >> 32)); w.I32((int)m); }
                break;
            }
            case DecimalN or NumericN:
            {
                decimal d = Values.ToDecimal(v);
                if (Scale <= 28) d = Math.Round(d, Scale, MidpointRounding.AwayFromZero);
                int[] bits = decimal.GetBits(d);
                var mag = ((new BigInteger((uint)bits[2]) << 64) | (new BigInteger((uint)bits[1]) << 32) | (uint)bits[0])
                    * BigInteger.Pow(10, Math.Max(0, Scale - d.Scale));
                var bytes = mag.ToByteArray(isUnsigned: true);
                if (bytes.Length > Length - 1) throw new TdsException($"Value {d} does not fit into decimal({Precision},{Scale}).");
                w.U8((byte)Length); w.U8(d < 0 ? (byte)0 : (byte)1);
                w.Bytes(bytes); w.Bytes(new byte[Length - 1 - bytes.Length]);
                break;
            }
            case DateTimN:
            {
                var dt = Values.ToDateTime(v);
                w.U8((byte)Length);
                if (Length == 4)
                {
                    var t = dt.AddSeconds(30);
                    w.U16((int)(t.Date - Base1900).TotalDays); w.U16(t.Hour * 60 + t.Minute);
                }
                else
                {
                    // A value before 1753-01-01 is quietly moved to that date, whereas SQL Server
                    // reports a datetime out-of-range error for it.
                    if (dt < new DateTime(1753, 1, 1)) dt = new DateTime(1753, 1, 1);
                    long days = (long)(dt.Date - Base1900).TotalDays;
                    long ticks = (long)Math.Round(dt.TimeOfDay.Ticks * 300m / TimeSpan.TicksPerSecond);
                    if (ticks >= 300L * 86400) { days++; ticks = 0; }
                    w.I32((int)days); w.U32((uint)ticks);
                }
                break;
            }
            case DateN: w.U8(3); WriteDate(w, Values.ToDateTime(v)); break;
            case TimeN: w.U8((byte)TimeBytes); WriteTime(w, Values.ToTime(v).Ticks); break;
            case DateTime2N:
            {
                var dt = Values.ToDateTime(v);
                w.U8((byte)(TimeBytes + 3)); WriteTime(w, dt.TimeOfDay.Ticks); WriteDate(w, dt);
                break;
            }
            case DateTimeOffsetN:
            {
                var dto = Values.ToDateTimeOffset(v);
                var utc = dto.UtcDateTime;
                w.U8((byte)(TimeBytes + 5)); WriteTime(w, utc.TimeOfDay.Ticks); WriteDate(w, utc); w.U16((short)dto.Offset.TotalMinutes);
                break;
            }
            case Guid: w.U8(16); w.Bytes(Values.ToGuid(v).ToByteArray()); break;
            default:
            {
                byte[] b = IsBinary ? Values.ToBytes(v)
                    : IsAnsi ? Ansi.GetBytes(Values.ToText(v)) : Encoding.Unicode.GetBytes(Values.ToText(v));
                if (!Plp && b.Length > Length) b = b[..(Length & (IsAnsi || IsBinary ? ~0 : ~1))];
                if (!Plp && b.Length < Length && Id is BigChar or NChar or BigBinary)
                {
                    var padded = new byte[Length];
                    b.CopyTo(padded, 0);
                    if (Id == BigChar) padded.AsSpan(b.Length).Fill((byte)' ');
                    if (Id == NChar) for (int i = b.Length; i + 1 < Length; i += 2) padded[i] = (byte)' ';
                    b = padded;
                }
                if (Plp)
                {
                    w.U64((ulong)b.Length);
                    if (b.Length > 0) { w.U32((uint)b.Length); w.Bytes(b); }
                    w.U32(0);
                }
                else { w.U16(b.Length); w.Bytes(b); }
                break;
            }
        }
    }

    long CheckedFit(long v)
    {
        bool ok = Length switch { 1 => v is >= 0 and <= 255, 2 => v is >= short.MinValue and <= short.MaxValue, 4 => v is >= int.MinValue and <= int.MaxValue, _ => true };
        return ok ? v : throw new TdsException($"Value {v} does not fit into a {Length}-byte integer.");
    }

    static void WriteDate(TdsWriter w, DateTime d) => w.UIntN((ulong)(d.Date - DateTime.MinValue).Days, 3);

    void WriteTime(TdsWriter w, long ticks)
    {
        long div = (long)Math.Pow(10, 7 - Scale);
        ticks = (ticks + div / 2) / div;
        w.UIntN((ulong)ticks, TimeBytes);
    }
}

/// <summary>An error to be reported to the client as an ERROR token.</summary>
sealed class TdsException(string message) : Exception(message);
