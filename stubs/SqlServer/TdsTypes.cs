// SQL Server stand-in, TDS front end: byte buffers and the TDS data types (TYPE_INFO and values, MS-TDS 2.2.5).
using System;
using System.Globalization;
using System.IO;
using System.Numerics;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>Little-endian writer of TDS data.</summary>
    sealed class TdsBuf
    {
        public readonly MemoryStream S = new MemoryStream();
        public long Length => S.Length;
        public void U8(int v) => S.WriteByte((byte)v);
        public void U16(int v) { U8(v); U8(v >> 8); }
        public void I32(int v) { U16(v); U16(v >> 16); }
        public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
        public void Raw(byte[] b) => S.Write(b, 0, b.Length);
        public void BVar(string s) { if (s.Length > 255) s = s.Substring(0, 255); U8(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public void USVar(string s) { if (s.Length > 65535) s = s.Substring(0, 65535); U16(s.Length); Raw(Encoding.Unicode.GetBytes(s)); }
        public void PatchU16(long at, int v) { var b = S.GetBuffer(); b[at] = (byte)v; b[at + 1] = (byte)(v >> 8); }
        public byte[] ToArray() => S.ToArray();
    }

    /// <summary>Little-endian reader over one request message.</summary>
    sealed class TdsIn
    {
        public readonly byte[] D; public int P;
        public TdsIn(byte[] d, int p = 0) { D = d; P = p; }
        public bool Eof => P >= D.Length;
        void Need(int n) { if (P + n > D.Length) throw new InvalidDataException("TDS message too short"); }
        public byte U8() { Need(1); return D[P++]; }
        public int U16() { Need(2); int v = D[P] | D[P + 1] << 8; P += 2; return v; }
        public int I32() { Need(4); int v = BitConverter.ToInt32(D, P); P += 4; return v; }
        public long I64() { Need(8); long v = BitConverter.ToInt64(D, P); P += 8; return v; }
        public byte[] Bytes(int n) { Need(n); var b = new byte[n]; Buffer.BlockCopy(D, P, b, 0, n); P += n; return b; }
        public string Chars(int n) { Need(2 * n); var s = Encoding.Unicode.GetString(D, P, 2 * n); P += 2 * n; return s; }
        public string BVar() => Chars(U8());
        public string USVar() => Chars(U16());
    }

    /// <summary>A TYPE_INFO as read from the client (RPC parameter or bulk-load column).</summary>
    sealed class TypeInfo
    {
        public byte Type; public int MaxLen; public byte Prec, Scale; public bool Plp;
        public SqlKind Kind = SqlKind.NVarChar;
        public int Length; // characters for strings, bytes for binary, -1 for max
    }

    static class TdsTypes
    {
        // SQL_Latin1_General_CP1_CI_AS: LCID 0x0409, case/accent/kana/width flags, sort id 52 (code page 1252).
        public static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        /// <summary>
        /// Every string column and parameter is described with this one collation, and varchar data
        /// is encoded in code page 1252; real SQL Server uses each column's own collation and code
        /// page.
        /// </summary>
        public const string CollationName = "SQL_Latin1_General_CP1_CI_AS";
        public static readonly Encoding Ansi = GetAnsi();
        static Encoding GetAnsi() { Encoding.RegisterProvider(CodePagesEncodingProvider.Instance); return Encoding.GetEncoding(1252); }
        static readonly DateTime Base1900 = new DateTime(1900, 1, 1);

        // ---- reading what the client sends ----

        public static TypeInfo ReadTypeInfo(TdsIn r)
        {
            var t = new TypeInfo { Type = r.U8() };
            switch (t.Type)
            {
                case 0x1F: t.MaxLen = 0; break;                                   // NULLTYPE
                case 0x30: t.MaxLen = 1; t.Kind = SqlKind.TinyInt; break;       // INT1
                case 0x32: t.MaxLen = 1; t.Kind = SqlKind.Bit; break;           // BIT
                case 0x34: t.MaxLen = 2; t.Kind = SqlKind.SmallInt; break;      // INT2
                case 0x38: t.MaxLen = 4; t.Kind = SqlKind.Int; break;           // INT4
                case 0x7F: t.MaxLen = 8; t.Kind = SqlKind.BigInt; break;        // INT8
                case 0x3A: t.MaxLen = 4; t.Kind = SqlKind.DateTime; break;      // DATETIM4
                case 0x3D: t.MaxLen = 8; t.Kind = SqlKind.DateTime; break;      // DATETIME
                case 0x3B: t.MaxLen = 4; t.Kind = SqlKind.Float; break;         // FLT4
                case 0x3E: t.MaxLen = 8; t.Kind = SqlKind.Float; break;         // FLT8
                case 0x3C: t.MaxLen = 8; t.Kind = SqlKind.Money; break;         // MONEY
                case 0x7A: t.MaxLen = 4; t.Kind = SqlKind.Money; break;         // MONEY4
                case 0x26: // INTN
                    t.MaxLen = r.U8();
                    t.Kind = t.MaxLen switch { 1 => SqlKind.TinyInt, 2 => SqlKind.SmallInt, 8 => SqlKind.BigInt, _ => SqlKind.Int };
                    break;
                case 0x68: t.MaxLen = r.U8(); t.Kind = SqlKind.Bit; break;      // BITN
                case 0x6D: t.MaxLen = r.U8(); t.Kind = SqlKind.Float; break;    // FLTN
                case 0x6E: t.MaxLen = r.U8(); t.Kind = SqlKind.Money; break;    // MONEYN
                case 0x6F: t.MaxLen = r.U8(); t.Kind = SqlKind.DateTime; break; // DATETIMN
                case 0x24: t.MaxLen = r.U8(); t.Kind = SqlKind.UniqueIdentifier; break; // GUID
                case 0x6A: case 0x6C: case 0x37: case 0x3F:                     // DECIMALN, NUMERICN, DECIMAL, NUMERIC
                    t.MaxLen = r.U8(); t.Prec = r.U8(); t.Scale = r.U8(); t.Kind = SqlKind.Decimal; break;
                case 0x28: t.Kind = SqlKind.Date; break;                        // DATEN
                case 0x29: case 0x2A: case 0x2B:                                // TIMEN, DATETIME2N, DATETIMEOFFSETN
                    // A time value is kept as the text of a TimeSpan under an nvarchar kind, and
                    // datetime2 and datetimeoffset become plain DateTime; real SQL Server keeps
                    // time, datetime2 and datetimeoffset as types of their own.
                    t.Scale = r.U8(); t.Kind = t.Type == 0x29 ? SqlKind.NVarChar : SqlKind.DateTime; break;
                case 0x25: case 0x2D: t.MaxLen = r.U8(); t.Kind = SqlKind.VarBinary; t.Length = t.MaxLen; break;
                case 0x27: case 0x2F: t.MaxLen = r.U8(); t.Kind = t.Type == 0x27 ? SqlKind.VarChar : SqlKind.Char; t.Length = t.MaxLen; break;
                case 0xA5: case 0xAD:                                           // BIGVARBIN, BIGBINARY
                    t.MaxLen = r.U16(); t.Plp = t.MaxLen == 0xFFFF; t.Kind = SqlKind.VarBinary; t.Length = t.Plp ? -1 : t.MaxLen; break;
                case 0xA7: case 0xAF: case 0xE7: case 0xEF:                     // BIGVARCHR, BIGCHAR, NVARCHAR, NCHAR
                    t.MaxLen = r.U16(); r.Bytes(5); t.Plp = t.MaxLen == 0xFFFF;
                    bool uni = t.Type >= 0xE7;
                    t.Kind = t.Type switch { 0xA7 => SqlKind.VarChar, 0xAF => SqlKind.Char, 0xE7 => SqlKind.NVarChar, _ => SqlKind.NChar };
                    if (t.Plp && t.Kind == SqlKind.Char) t.Kind = SqlKind.VarChar;
                    if (t.Plp && t.Kind == SqlKind.NChar) t.Kind = SqlKind.NVarChar;
                    t.Length = t.Plp ? -1 : uni ? t.MaxLen / 2 : t.MaxLen;
                    break;
                case 0x23: case 0x63: t.MaxLen = r.I32(); r.Bytes(5); t.Kind = t.Type == 0x23 ? SqlKind.Text : SqlKind.NText; t.Length = -1; break;
                case 0x22: t.MaxLen = r.I32(); t.Kind = SqlKind.VarBinary; t.Length = -1; break; // IMAGE
                case 0xF1: // XML: schema present?
                    if (r.U8() != 0) { r.BVar(); r.BVar(); r.USVar(); }
                    // An xml value is kept as ntext, and any schema collection named for it is
                    // read and dropped; real SQL Server keeps xml as its own type and validates it
                    // against that schema.
                    t.Plp = true; t.Kind = SqlKind.NText; t.Length = -1; break;
                // Type codes not listed here, such as sql_variant, CLR user types and table-valued
                // parameters, are rejected; real SQL Server accepts them.
                default: throw new NotSupportedException($"TDS data type 0x{t.Type:X2} is not supported by this stand-in");
            }
            return t;
        }

        /// <summary>Reads one value (TYPE_VARBYTE). In a bulk-load row, text/ntext/image values carry a text pointer.</summary>
        public static object? ReadValue(TdsIn r, TypeInfo t, bool bulk)
        {
            byte[]? b;
            switch (t.Type)
            {
                case 0x1F: return null;
                case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3A: case 0x3D: case 0x3B: case 0x3E: case 0x3C: case 0x7A:
                    b = r.Bytes(t.MaxLen); break;
                case 0x22: case 0x23: case 0x63:
                    if (bulk) { int ptr = r.U8(); if (ptr == 0) return null; r.Bytes(ptr + 8); }
                    { int n = r.I32(); b = n == -1 ? null : r.Bytes(n); }
                    break;
                case 0xA5: case 0xAD: case 0xA7: case 0xAF: case 0xE7: case 0xEF:
                    if (t.Plp) b = ReadPlp(r);
                    else { int n = r.U16(); b = n == 0xFFFF ? null : r.Bytes(n); }
                    break;
                case 0xF1: b = ReadPlp(r); break;
                default: { int n = r.U8(); b = n == 0 ? null : r.Bytes(n); } break;
            }
            return b == null ? null : Decode(t, b);
        }

        static byte[]? ReadPlp(TdsIn r)
        {
            long total = r.I64();
            if (total == -1) return null;
            var ms = new MemoryStream();
            for (int n; (n = r.I32()) != 0;) ms.Write(r.Bytes(n));
            return ms.ToArray();
        }

        static object Decode(TypeInfo t, byte[] b)
        {
            switch (t.Kind)
            {
                case SqlKind.TinyInt: case SqlKind.SmallInt: case SqlKind.Int: case SqlKind.BigInt:
                    return b.Length switch { 1 => (object)b[0], 2 => BitConverter.ToInt16(b, 0), 4 => BitConverter.ToInt32(b, 0), _ => BitConverter.ToInt64(b, 0) };
                case SqlKind.Bit: return b[0] != 0;
                case SqlKind.Float: return b.Length == 4 ? (double)BitConverter.ToSingle(b, 0) : BitConverter.ToDouble(b, 0);
                case SqlKind.Money:
                    return b.Length == 4 ? BitConverter.ToInt32(b, 0) / 10000m
                        : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                case SqlKind.Decimal: return ToDecimal(b[0] == 1, new BigInteger(b.AsSpan(1), isUnsigned: true), t.Scale);
                case SqlKind.UniqueIdentifier: return new Guid(b);
                case SqlKind.VarBinary: return b;
                case SqlKind.VarChar: case SqlKind.Char: case SqlKind.Text: return Ansi.GetString(b);
                case SqlKind.Date: return DateTime.MinValue.AddDays(b[0] | b[1] << 8 | b[2] << 16);
                case SqlKind.DateTime:
                    if (t.Type == 0x3A || (t.Type == 0x6F && b.Length == 4))
                        return Base1900.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    if (t.Type == 0x3D || t.Type == 0x6F)
                        return Base1900.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds((long)(BitConverter.ToUInt32(b, 4) / 0.3 + 0.5));
                    return DecodeDateTime2(t, b);
                default:
                    if (t.Type == 0x29) return TimeSpan.FromTicks(TimeUnits(b, 0, b.Length, t.Scale)).ToString();
                    return Encoding.Unicode.GetString(b);
            }
        }

        static long TimeUnits(byte[] b, int off, int len, int scale)
        {
            long v = 0;
            for (int i = len - 1; i >= 0; i--) v = v << 8 | b[off + i];
            for (int s = scale; s < 7; s++) v *= 10;
            return v; // 100 ns ticks
        }

        static DateTime DecodeDateTime2(TypeInfo t, byte[] b)
        {
            int tl = t.Scale <= 2 ? 3 : t.Scale <= 4 ? 4 : 5;
            int days = b[tl] | b[tl + 1] << 8 | b[tl + 2] << 16;
            var dt = DateTime.MinValue.AddDays(days).AddTicks(TimeUnits(b, 0, tl, t.Scale));
            // The offset is applied and then dropped, so the result is local wall-clock time with
            // no offset attached; real SQL Server keeps datetimeoffset values together with their
            // offset.
            if (t.Type == 0x2B) dt = dt.AddMinutes(BitConverter.ToInt16(b, tl + 3)); // UTC stored; show local offset time
            return dt;
        }

        static decimal ToDecimal(bool positive, BigInteger mag, int scale)
        {
            var max = (BigInteger.One << 96) - 1;
            // Magnitudes beyond the 96 bits of a .NET decimal lose their lowest digits here, while
            // SQL Server holds up to 38 digits exactly.
            while (mag > max && scale > 0) { mag /= 10; scale--; }
            var bytes = new byte[12];
            mag.TryWriteBytes(bytes, out _, isUnsigned: true);
            return new decimal(BitConverter.ToInt32(bytes, 0), BitConverter.ToInt32(bytes, 4), BitConverter.ToInt32(bytes, 8), !positive, (byte)scale);
        }

        // ---- writing what the server sends ----

        /// <summary>The wire type for a column: type byte and max length (0xFFFF means PLP for the var types).
        /// As SQL Server does, NOT NULL numbers and datetimes go as fixed-length types (the client reads them so).</summary>
        static (byte type, int len) Wire(ColumnInfo c)
        {
            int n = c.Length;
            bool f = !c.Nullable;
            switch (c.Kind)
            {
                case SqlKind.Int: return (f ? (byte)0x38 : (byte)0x26, 4);
                case SqlKind.BigInt: return (f ? (byte)0x7F : (byte)0x26, 8);
                case SqlKind.SmallInt: return (f ? (byte)0x34 : (byte)0x26, 2);
                case SqlKind.TinyInt: return (f ? (byte)0x30 : (byte)0x26, 1);
                case SqlKind.Bit: return (f ? (byte)0x32 : (byte)0x68, 1);
                case SqlKind.Float: return (f ? (byte)0x3E : (byte)0x6D, 8);
                case SqlKind.Money: return (f ? (byte)0x3C : (byte)0x6E, 8);
                // Every date-and-time kind goes out as the old datetime type, in steps of 1/300
                // second; real SQL Server sends datetime2 and datetimeoffset columns in their own
                // types with their full precision.
                case SqlKind.DateTime: return (f ? (byte)0x3D : (byte)0x6F, 8);
                case SqlKind.Date: return (0x28, 3);
                case SqlKind.UniqueIdentifier: return (0x24, 16);
                // Decimal columns always go out with length 17, the size for precision 29 to 38;
                // real SQL Server sends the smaller length that fits the column's precision.
                case SqlKind.Decimal: return (0x6A, 17);
                case SqlKind.NVarChar: case SqlKind.NChar: case SqlKind.NText:
                    if (c.Kind == SqlKind.NText || n <= 0 || n > 4000) return (0xE7, 0xFFFF);
                    return (c.Kind == SqlKind.NChar ? (byte)0xEF : (byte)0xE7, n * 2);
                case SqlKind.VarChar: case SqlKind.Char: case SqlKind.Text:
                    if (c.Kind == SqlKind.Text || n <= 0 || n > 8000) return (0xA7, 0xFFFF);
                    return (c.Kind == SqlKind.Char ? (byte)0xAF : (byte)0xA7, n);
                default: // VarBinary
                    return n <= 0 || n > 8000 ? ((byte)0xA5, 0xFFFF) : ((byte)0xA5, n);
            }
        }

        static (byte prec, byte scale) DecimalShape(ColumnInfo c)
        {
            byte p = c.Precision is >= 1 and <= 38 ? c.Precision : (byte)38;
            return (p, Math.Min(c.Scale, p));
        }

        public static void WriteTypeInfo(TdsBuf w, ColumnInfo c)
        {
            var (t, len) = Wire(c);
            w.U8(t);
            switch (t)
            {
                case 0x28: case 0x30: case 0x32: case 0x34: case 0x38: case 0x7F: case 0x3E: case 0x3C: case 0x3D: break;
                case 0x6A: { var (p, s) = DecimalShape(c); w.U8(len); w.U8(p); w.U8(s); break; }
                case 0xE7: case 0xEF: case 0xA7: case 0xAF: w.U16(len); w.Raw(Collation); break;
                case 0xA5: w.U16(len); break;
                default: w.U8(len); break;
            }
        }

        public static void WriteValue(TdsBuf w, ColumnInfo c, object? v)
        {
            if (v is DBNull) v = null;
            var (t, len) = Wire(c);
            var inv = CultureInfo.InvariantCulture;
            if (len == 0xFFFF || t >= 0xA5)
            {
                byte[]? b = v == null ? null
                    : t == 0xA5 ? (v as byte[] ?? Encoding.Unicode.GetBytes(Convert.ToString(v, inv) ?? ""))
                    : t >= 0xE7 ? Encoding.Unicode.GetBytes(AsString(v)) : Ansi.GetBytes(AsString(v));
                if (len != 0xFFFF) { if (b == null) w.U16(0xFFFF); else { w.U16(b.Length); w.Raw(b); } return; }
                if (b == null) { w.I64(-1); return; }
                w.I64(b.Length);
                if (b.Length > 0) { w.I32(b.Length); w.Raw(b); }
                w.I32(0);
                return;
            }
            bool isFixed = t is 0x30 or 0x32 or 0x34 or 0x38 or 0x7F or 0x3E or 0x3C or 0x3D;
            if (v == null && !isFixed) { w.U8(0); return; }
            if (!isFixed) w.U8(len);
            v ??= 0; // a NULL in a NOT NULL column: TdsSink makes such columns nullable first
            switch (t)
            {
                case 0x26: case 0x30: case 0x34: case 0x38: case 0x7F: { long x = Convert.ToInt64(v, inv); for (int i = 0; i < len; i++) w.U8((int)(x >> (8 * i))); break; }
                case 0x68: case 0x32: w.U8(Convert.ToBoolean(v, inv) ? 1 : 0); break;
                case 0x6D: case 0x3E: w.I64(BitConverter.DoubleToInt64Bits(Convert.ToDouble(v, inv))); break;
                case 0x6E: case 0x3C: { long m = (long)Math.Round(Convert.ToDecimal(v, inv) * 10000m, MidpointRounding.AwayFromZero); w.I32((int)(m >> 32)); w.I32((int)m); break; }
                case 0x6F: case 0x3D:
                    {
                        var d = AsDateTime(v);
                        int days = (d.Date - Base1900).Days;
                        long ticks = (long)Math.Round(d.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
                        if (ticks >= 300L * 86400) { days++; ticks = 0; }
                        w.I32(days); w.I32((int)ticks); break;
                    }
                case 0x28: { int days = (AsDateTime(v).Date - DateTime.MinValue).Days; w.U8(days); w.U8(days >> 8); w.U8(days >> 16); break; }
                case 0x24: w.Raw(v is Guid g ? g.ToByteArray() : Guid.Parse(Convert.ToString(v, inv)!).ToByteArray()); break;
                case 0x6A:
                    {
                        var (_, scale) = DecimalShape(c);
                        decimal d = Math.Round(Convert.ToDecimal(v, inv), scale, MidpointRounding.AwayFromZero);
                        int[] bits = decimal.GetBits(d);
                        var mag = new BigInteger((uint)bits[0]) | new BigInteger((uint)bits[1]) << 32 | new BigInteger((uint)bits[2]) << 64;
                        mag *= BigInteger.Pow(10, scale - ((bits[3] >> 16) & 0xFF));
                        var mb = new byte[16];
                        mag.TryWriteBytes(mb, out _, isUnsigned: true);
                        w.U8(d < 0 ? 0 : 1); w.Raw(mb); break;
                    }
            }
        }

        static string AsString(object v) => v switch
        {
            string s => s,
            DateTime d => d.ToString(d.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture),
            bool b => b ? "1" : "0",
            _ => Convert.ToString(v, CultureInfo.InvariantCulture) ?? "",
        };

        static DateTime AsDateTime(object v) => v switch
        {
            DateTime d => d,
            DateTimeOffset o => o.DateTime,
            _ => DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture)!, CultureInfo.InvariantCulture),
        };
    }
}
