// SQL Server stand-in, T-SQL engine: the tokenizer, the SQL error type and the type descriptor TT.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>An SQL error with SQL Server's number and message; the engine reports it through IResultSink.Error.</summary>
    public sealed class TSqlException : Exception
    {
        public int Number { get; }
        public TSqlException(int number, string message) : base(message) { Number = number; }
    }

    enum TK { Ident, QIdent, Var, Num, Str, Op, End }

    sealed record Tok(TK K, string S, int Pos, int End, bool N = false);

    static class Lexer
    {
        static readonly string[] Ops2 = { "<=", ">=", "<>", "!=", "!<", "!>", "+=", "-=", "*=", "/=", "%=", "&=", "|=", "^=" };

        public static List<Tok> Lex(string s)
        {
            var r = new List<Tok>();
            int i = 0, n = s.Length;
            while (true)
            {
                while (i < n)
                {
                    if (char.IsWhiteSpace(s[i])) i++;
                    else if (s[i] == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; }
                    else if (s[i] == '/' && i + 1 < n && s[i + 1] == '*')
                    {
                        // A block comment left open runs to the end of the text and ends lexing
                        // quietly in this stub; SQL Server instead reports a missing end comment
                        // mark.
                        int depth = 0;
                        do
                        {
                            if (i + 1 < n && s[i] == '/' && s[i + 1] == '*') { depth++; i += 2; }
                            else if (i + 1 < n && s[i] == '*' && s[i + 1] == '/') { depth--; i += 2; }
                            else i++;
                        } while (depth > 0 && i < n);
                    }
                    else break;
                }
                if (i >= n) { r.Add(new Tok(TK.End, "", n, n)); return r; }
                int st = i; char c = s[i];
                if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; r.Add(Str(s, ref i, st, true)); continue; }
                if (c == '\'') { r.Add(Str(s, ref i, st, false)); continue; }
                if (c == '[' || c == '"')
                {
                    char close = c == '[' ? ']' : '"'; var sb = new StringBuilder(); i++;
                    while (true)
                    {
                        if (i >= n) throw new TSqlException(105, $"Unclosed quotation mark after the character string '{sb}'.");
                        if (s[i] == close) { if (i + 1 < n && s[i + 1] == close) { sb.Append(close); i += 2; continue; } i++; break; }
                        sb.Append(s[i++]);
                    }
                    r.Add(new Tok(TK.QIdent, sb.ToString(), st, i)); continue;
                }
                // A hex constant such as 0x1F lexes here as the number 0 followed by the
                // identifier x1F, whereas SQL Server reads it as one binary constant.
                if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
                {
                    while (i < n && char.IsDigit(s[i])) i++;
                    if (i < n && s[i] == '.') { i++; while (i < n && char.IsDigit(s[i])) i++; }
                    if (i < n && (s[i] == 'e' || s[i] == 'E') && i + 1 < n && (char.IsDigit(s[i + 1]) || ((s[i + 1] == '+' || s[i + 1] == '-') && i + 2 < n && char.IsDigit(s[i + 2]))))
                    { i += 2; while (i < n && char.IsDigit(s[i])) i++; }
                    r.Add(new Tok(TK.Num, s.Substring(st, i - st), st, i)); continue;
                }
                if (char.IsLetter(c) || c == '_' || c == '#' || c == '@')
                {
                    i++;
                    while (i < n && (char.IsLetterOrDigit(s[i]) || s[i] == '_' || s[i] == '#' || s[i] == '@' || s[i] == '$')) i++;
                    var w = s.Substring(st, i - st);
                    r.Add(new Tok(c == '@' ? TK.Var : TK.Ident, w, st, i)); continue;
                }
                if (i + 1 < n && Array.IndexOf(Ops2, s.Substring(i, 2)) >= 0) { r.Add(new Tok(TK.Op, s.Substring(i, 2), st, i + 2)); i += 2; continue; }
                if ("=<>+-*/%&|^~(),.;!:".IndexOf(c) >= 0) { r.Add(new Tok(TK.Op, c.ToString(), st, i + 1)); i++; continue; }
                throw new TSqlException(102, $"Incorrect syntax near '{c}'.");
            }
        }

        static Tok Str(string s, ref int i, int st, bool nat)
        {
            var sb = new StringBuilder(); i++;
            while (true)
            {
                if (i >= s.Length) throw new TSqlException(105, $"Unclosed quotation mark after the character string '{sb}'.");
                if (s[i] == '\'') { if (i + 1 < s.Length && s[i + 1] == '\'') { sb.Append('\''); i += 2; continue; } i++; break; }
                sb.Append(s[i++]);
            }
            return new Tok(TK.Str, sb.ToString(), st, i, nat);
        }

        /// <summary>Splits a script into batches at lines that hold only GO.</summary>
        public static List<(string Text, int Line)> SplitBatches(string script)
        {
            var res = new List<(string, int)>(); var sb = new StringBuilder(); int line = 0, start = 1;
            foreach (var raw in script.Replace("\r\n", "\n").Split('\n'))
            {
                line++;
                // Only a bare GO ends a batch here; a line such as GO 5, which SQL Server's tools
                // take as a repeat count, stays inside the batch text.
                if (System.Text.RegularExpressions.Regex.IsMatch(raw, @"^\s*GO\s*(--.*)?$", System.Text.RegularExpressions.RegexOptions.IgnoreCase))
                { if (sb.ToString().Trim().Length > 0) res.Add((sb.ToString(), start)); sb.Clear(); start = line + 1; }
                else sb.Append(raw).Append('\n');
            }
            if (sb.ToString().Trim().Length > 0) res.Add((sb.ToString(), start));
            return res;
        }
    }

    /// <summary>A T-SQL data type: kind, length (-1 for max), precision and scale.</summary>
    sealed class TT
    {
        public readonly SqlKind K; public readonly int Len; public readonly byte P, S;
        public TT(SqlKind k, int len = 0, byte p = 0, byte s = 0) { K = k; Len = len; P = p; S = s; }

        public static readonly TT Int = new(SqlKind.Int), BigInt = new(SqlKind.BigInt), Bit = new(SqlKind.Bit),
            Float = new(SqlKind.Float), DateTime = new(SqlKind.DateTime), Date = new(SqlKind.Date),
            Ident = new(SqlKind.Decimal, 0, 38, 0), NVarChar = new(SqlKind.NVarChar, 4000), VarChar = new(SqlKind.VarChar, 8000),
            Guid = new(SqlKind.UniqueIdentifier);

        public bool IsStr => K is SqlKind.VarChar or SqlKind.NVarChar or SqlKind.Char or SqlKind.NChar or SqlKind.Text or SqlKind.NText or SqlKind.UniqueIdentifier;
        public bool IsInt => K is SqlKind.Int or SqlKind.BigInt or SqlKind.SmallInt or SqlKind.TinyInt or SqlKind.Bit;
        public bool IsNum => IsInt || K is SqlKind.Decimal or SqlKind.Money or SqlKind.Float;
        public bool IsDate => K is SqlKind.DateTime or SqlKind.Date;
        public bool IsUnicode => K is SqlKind.NVarChar or SqlKind.NChar or SqlKind.NText;
        public int Family => IsStr ? 1 : IsNum ? 2 : IsDate ? 3 : 4;

        /// <summary>SQL Server's data type precedence (higher wins).</summary>
        public int Prec => K switch
        {
            SqlKind.DateTime => 20, SqlKind.Date => 19, SqlKind.Float => 18, SqlKind.Decimal => 16, SqlKind.Money => 15,
            SqlKind.BigInt => 13, SqlKind.Int => 12, SqlKind.SmallInt => 11, SqlKind.TinyInt => 10, SqlKind.Bit => 9,
            SqlKind.NText => 8, SqlKind.Text => 7, SqlKind.UniqueIdentifier => 6, SqlKind.NVarChar => 5, SqlKind.NChar => 4,
            SqlKind.VarChar => 3, SqlKind.Char => 2, _ => 1
        };

        /// <summary>Precision and scale when the type takes part in decimal arithmetic.</summary>
        public (int p, int s) DecPS => K switch
        {
            SqlKind.Decimal => (P, S), SqlKind.Money => (19, 4), SqlKind.BigInt => (19, 0), SqlKind.Int => (10, 0),
            SqlKind.SmallInt => (5, 0), SqlKind.TinyInt => (3, 0), SqlKind.Bit => (1, 0), _ => (38, 6)
        };

        public static TT? Max(TT? a, TT? b) => a == null ? b : b == null ? a : a.Prec >= b.Prec ? a : b;

        public override string ToString()
        {
            var name = K switch
            {
                SqlKind.NVarChar => "nvarchar", SqlKind.VarChar => "varchar", SqlKind.NChar => "nchar", SqlKind.Char => "char",
                SqlKind.UniqueIdentifier => "uniqueidentifier", _ => K.ToString().ToLowerInvariant()
            };
            if (K == SqlKind.Decimal) return $"decimal({P},{S})";
            if (K is SqlKind.NVarChar or SqlKind.VarChar or SqlKind.NChar or SqlKind.Char or SqlKind.VarBinary)
                return Len < 0 ? name + "(max)" : Len > 0 ? $"{name}({Len})" : name;
            return name;
        }

        static readonly Dictionary<string, TT?> cache = new();
        /// <summary>Parses a type name as written in T-SQL (e.g. "decimal(10,2)", "varchar(max)"); unspecified lengths stay 0.</summary>
        public static TT? Parse(string? s)
        {
            if (string.IsNullOrEmpty(s)) return null;
            lock (cache)
            {
                if (cache.TryGetValue(s, out var t)) return t;
                var name = s; int a = 0, b = -1; bool max = false;
                int k = s.IndexOf('(');
                if (k > 0)
                {
                    name = s.Substring(0, k).Trim();
                    var args = s.Substring(k + 1).TrimEnd(')', ' ').Split(',');
                    if (args[0].Trim().Equals("max", StringComparison.OrdinalIgnoreCase)) max = true; else a = int.Parse(args[0].Trim(), CultureInfo.InvariantCulture);
                    if (args.Length > 1) b = int.Parse(args[1].Trim(), CultureInfo.InvariantCulture);
                }
                t = Make(name, a, b, max, k > 0);
                cache[s] = t; return t;
            }
        }

        public static TT? Make(string name, int a, int b, bool max, bool hasArgs)
        {
            switch (name.ToLowerInvariant())
            {
                case "int": case "integer": return Int;
                case "bigint": return BigInt;
                case "smallint": return new TT(SqlKind.SmallInt);
                case "tinyint": return new TT(SqlKind.TinyInt);
                case "bit": return Bit;
                case "decimal": case "numeric": case "dec":
                    // No upper bound is checked here, so decimal(40,2) is accepted, while SQL
                    // Server rejects a precision above 38.
                    return new TT(SqlKind.Decimal, 0, (byte)(hasArgs ? a : 18), (byte)(b < 0 ? 0 : b));
                case "money": return new TT(SqlKind.Money, 0, 19, 4);
                case "smallmoney": return new TT(SqlKind.Money, 0, 10, 4);
                case "float": case "real": case "double": return Float;
                // varchar(9000) is accepted here, while SQL Server rejects a length above 8000
                // that is not max.
                case "varchar": return new TT(SqlKind.VarChar, max ? -1 : a);
                case "nvarchar": case "sysname": return new TT(SqlKind.NVarChar, max ? -1 : name.Equals("sysname", StringComparison.OrdinalIgnoreCase) ? 128 : a);
                case "char": case "character": return new TT(SqlKind.Char, a);
                case "nchar": return new TT(SqlKind.NChar, a);
                case "text": return new TT(SqlKind.Text, -1);
                // xml is folded into ntext here, while SQL Server has a separate xml type.
                case "ntext": case "xml": return new TT(SqlKind.NText, -1);
                // All four names share one datetime type here, unlike SQL Server, where each is a
                // separate type with its own range and precision.
                case "datetime": case "smalldatetime": case "datetime2": case "datetimeoffset": return DateTime;
                case "date": return Date;
                // time becomes varchar(16) here, while SQL Server has a separate time type.
                case "time": return new TT(SqlKind.VarChar, 16);
                case "uniqueidentifier": return Guid;
                // binary, timestamp and rowversion all become variable-length varbinary here; in
                // SQL Server binary is fixed-length and rowversion is binary(8).
                case "varbinary": case "binary": case "image": case "timestamp": case "rowversion": return new TT(SqlKind.VarBinary, max || name.Equals("image", StringComparison.OrdinalIgnoreCase) ? -1 : a);
                default: return null;
            }
        }

        /// <summary>Fills in SQL Server's default length of a string type: 1 in declarations, 30 in CAST/CONVERT.</summary>
        public TT WithDefaultLen(int d) => (IsStr || K == SqlKind.VarBinary) && Len == 0 && K != SqlKind.UniqueIdentifier ? new TT(K, d, P, S) : this;

        public static TT FromParam(Param p)
        {
            int len = p.Length;
            if (p.Kind == SqlKind.Decimal)
            {
                byte prec = p.Precision, sc = p.Scale;
                if (prec == 0) { prec = 38; if (p.Value is decimal dv) sc = (byte)((decimal.GetBits(dv)[3] >> 16) & 0xFF); }
                return new TT(SqlKind.Decimal, 0, prec, sc);
            }
            var t = new TT(p.Kind, len, p.Precision, p.Scale);
            return t.IsStr && len == 0 ? new TT(p.Kind, p.Kind is SqlKind.VarChar or SqlKind.Char ? 8000 : 4000) : t;
        }

        public ColumnInfo Column(string name, bool nullable = true) => new ColumnInfo
        {
            Name = name, Kind = K, Nullable = nullable,
            Length = IsStr ? (Len == 0 ? 30 : Len) : K == SqlKind.VarBinary ? (Len == 0 ? 8000 : Len) : 0,
            Precision = K == SqlKind.Decimal ? P : K == SqlKind.Money ? (byte)19 : (byte)0,
            Scale = K is SqlKind.Decimal or SqlKind.Money ? S : (byte)0,
        };
    }
}
