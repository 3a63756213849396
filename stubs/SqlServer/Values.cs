// Stand-in for SQL Server: a small TDS server that hands stored procedure calls on to PostgreSQL (test/example infrastructure, not part of the library).
// This file: conversions of values PostgreSQL returns, and the TDS column type chosen for each PostgreSQL column.
using System.Globalization;
using System.Text;
using Npgsql;

namespace SqlServerStandIn;

static class Values
{
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    /// <summary>The TDS type of a result column; the rows are already buffered, so string widths and decimal scales are known.</summary>
    public static TdsType ColumnType(NpgsqlDataReader reader, int i, List<object?[]> rows)
    {
        Type t = reader.GetFieldType(i);
        string pgType = reader.GetDataTypeName(i);
        if (t == typeof(short)) return new TdsType(TdsType.IntN, 2);
        if (t == typeof(int)) return new TdsType(TdsType.IntN, 4);
        if (t == typeof(long) || t == typeof(uint)) return new TdsType(TdsType.IntN, 8);
        if (t == typeof(bool)) return new TdsType(TdsType.BitN, 1);
        if (t == typeof(float)) return new TdsType(TdsType.FltN, 4);
        if (t == typeof(double)) return new TdsType(TdsType.FltN, 8);
        if (t == typeof(Guid)) return new TdsType(TdsType.Guid, 16);
        // PostgreSQL date values go out as an 8-byte datetime with a midnight time, whereas SQL
        // Server describes a date column with its own date type.
        if (t == typeof(DateTime) || t == typeof(DateOnly)) return new TdsType(TdsType.DateTimN, 8);
        if (t == typeof(DateTimeOffset)) return new TdsType(TdsType.DateTimeOffsetN, scale: 7);
        if (t == typeof(TimeOnly) || (t == typeof(TimeSpan) && pgType.StartsWith("time", StringComparison.Ordinal))) return new TdsType(TdsType.TimeN, scale: 7);
        if (t == typeof(decimal))
        {
            if (pgType == "money") return new TdsType(TdsType.MoneyN, 8);
            int scale = rows.Select(r => r[i] is decimal d ? d.Scale : 0).DefaultIfEmpty(0).Max();
            // Precision is always 38, and the scale is the largest one seen in the buffered rows
            // (0 when there are none). SQL Server instead reports the column's declared precision
            // and scale.
            return new TdsType(TdsType.DecimalN, 17, 38, (byte)scale);
        }
        if (t == typeof(byte[]))
            return new TdsType(TdsType.BigVarBinary, 8000, plp: rows.Any(r => r[i] is byte[] b && b.Length > 8000));
        return new TdsType(TdsType.NVarChar, 8000, plp: rows.Any(r => r[i] is not (null or DBNull) && ToText(r[i]!).Length > 4000));
    }

    public static bool ToBool(object v) => v switch
    {
        bool b => b,
        string s => s.Trim().ToLowerInvariant() is "1" or "t" or "true" or "y" or "yes" or "on",
        _ => Convert.ToDecimal(v, Inv) != 0,
    };

    public static decimal ToDecimal(object v) => v switch
    {
        bool b => b ? 1 : 0,
        string s => decimal.Parse(s, NumberStyles.Float, Inv),
        _ => Convert.ToDecimal(v, Inv),
    };

    public static DateTime ToDateTime(object v) => v switch
    {
        DateTime d => d,
        DateTimeOffset o => o.DateTime,
        DateOnly d => d.ToDateTime(TimeOnly.MinValue),
        string s => DateTime.Parse(s, Inv),
        _ => Convert.ToDateTime(v, Inv),
    };

    public static TimeSpan ToTime(object v) => v switch
    {
        TimeSpan t => t,
        TimeOnly t => t.ToTimeSpan(),
        DateTime d => d.TimeOfDay,
        _ => TimeSpan.Parse(ToText(v), Inv),
    };

    public static DateTimeOffset ToDateTimeOffset(object v) => v switch
    {
        DateTimeOffset o => o,
        DateTime d => new DateTimeOffset(DateTime.SpecifyKind(d, DateTimeKind.Unspecified), TimeSpan.Zero),
        _ => DateTimeOffset.Parse(ToText(v), Inv),
    };

    public static Guid ToGuid(object v) => v is Guid g ? g : Guid.Parse(ToText(v));

    public static byte[] ToBytes(object v) => v switch
    {
        byte[] b => b,
        Guid g => g.ToByteArray(),
        _ => Encoding.UTF8.GetBytes(ToText(v)),
    };

    public static string ToText(object v) => v switch
    {
        string s => s,
        bool b => b ? "1" : "0",
        DateTime d => d.ToString("yyyy-MM-dd HH:mm:ss.fff", Inv),
        byte[] b => "0x" + Convert.ToHexString(b),
        Array a => "{" + string.Join(",", a.Cast<object?>().Select(x => x is null or DBNull ? "NULL" : ToText(x))) + "}",
        IFormattable f => f.ToString(null, Inv),
        _ => v.ToString() ?? "",
    };
}
