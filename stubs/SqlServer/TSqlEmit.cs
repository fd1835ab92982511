// SQL Server stand-in, T-SQL engine: translation of queries, DML and expressions into SQLite SQL, with type inference
// (column, variable and parameter types, literals, CAST/CONVERT targets) that decides conversions, collation and
// whether '+' concatenates or adds. Variable values are inlined as literals, so each statement is translated when it runs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace SqlServerStandIn
{
    /// <summary>A translated expression: SQLite text, T-SQL type (null if unknown), and its value when it is a constant.</summary>
    sealed record E(string S, TT? T, bool Const = false, object? V = null, bool CS = false);

    sealed class OutCol { public string Name = ""; public TT? T; public bool NotNull; public string Sql = ""; public string? Assign; }
    sealed class Src
    {
        public string Alias = ""; public List<ColDef> Cols = new();
        public ColDef? Find(string n) => Cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
    }
    sealed class Scope { public Scope? Up; public List<Src> Srcs = new(); }

    sealed class Emitter
    {
        readonly Session ses; readonly Frame fr;
        public Emitter(Session s, Frame f) { ses = s; fr = f; }

        public static string Q(string n) => "\"" + n.Replace("\"", "\"\"") + "\"";
        static bool Eq(string a, string b) => a.Equals(b, StringComparison.OrdinalIgnoreCase);
        static string Str(string s) => "'" + s.Replace("'", "''") + "'";
        static E Const(object? v, TT? t) => new(Val.Literal(v), t, true, v);
        static readonly TT BitT = TT.Bit;

        // ---------------- expressions
        public E X(Expr e, Scope? sc)
        {
            switch (e)
            {
                case Lit l: return Const(l.V, l.T);
                case VarRef v: return VarE(v.Name);
                case ColRef c: return Col(c, sc);
                case Bin b: return BinE(b, sc);
                case Unary u:
                    {
                        var x = X(u.E, sc);
                        if (u.Op == "NOT") return new E($"(NOT {x.S})", BitT);
                        if (u.Op == "-") { if (x.T?.IsStr == true) x = To(x, TT.Float); return new E($"(-{x.S})", x.T); }
                        return new E($"(~{x.S})", x.T);
                    }
                case Between bt:
                    {
                        var x = X(bt.E, sc); var (a, lo, s1) = Unify(x, X(bt.Lo, sc)); var (a2, hi, s2) = Unify(a, X(bt.Hi, sc));
                        return new E($"({a2.S}{Coll(s1 || s2, a2, lo)} {(bt.Not ? "NOT " : "")}BETWEEN {lo.S} AND {hi.S})", BitT);
                    }
                case InList il: return InE(il, sc);
                case Like lk:
                    {
                        var x = X(lk.E, sc); if (x.T != null && !x.T.IsStr) x = To(x, TT.VarChar);
                        var p = X(lk.Pat, sc);
                        var esc = lk.Esc != null ? " ESCAPE " + X(lk.Esc, sc).S : "";
                        return new E($"({x.S} {(lk.Not ? "NOT " : "")}LIKE {p.S}{esc})", BitT);
                    }
                case IsNullE n: return new E($"({X(n.E, sc).S} IS {(n.Not ? "NOT " : "")}NULL)", BitT);
                case Exists ex: return new E($"(EXISTS ({Query(ex.Q, sc).Sql}))", BitT);
                case SubQ sq: { var (sql, outs) = Query(sq.Q, sc); return new E($"({sql})", outs[0].T); }
                case CaseE c: return CaseX(c, sc);
                case CastE c:
                    {
                        var x = X(c.E, sc);
                        int style = -1;
                        if (c.Style != null) { var st = X(c.Style, sc); style = st.Const && st.V is long sl ? (int)sl : throw new TSqlException(102, "The style of CONVERT must be a constant."); }
                        if (x.Const) return Const(Val.Conv(x.V, x.T, c.T, style, ses.DateFormat), c.T);
                        return new E($"tsql_convert({x.S},{Str(x.T?.ToString() ?? "")},{Str(c.T.ToString())},{(style < 0 ? "NULL" : style.ToString())})", c.T);
                    }
                case CollateE c:
                    {
                        // Names containing _CS and names containing BIN both become SQLite BINARY,
                        // and every other name becomes TSQL. This stub therefore takes only case
                        // sensitivity from a collation name, unlike SQL Server, where a BIN
                        // collation orders by code point, a _CS one by linguistic rules, and the
                        // name also sets accent sensitivity.
                        var x = X(c.E, sc); bool cs = c.Name.Contains("_CS", StringComparison.OrdinalIgnoreCase) || c.Name.Contains("BIN", StringComparison.OrdinalIgnoreCase);
                        return new E($"({x.S} COLLATE {(cs ? "BINARY" : "TSQL")})", x.T, false, null, cs);
                    }
                case Func f: return FuncX(f, sc);
                case Star: throw new TSqlException(102, "Incorrect syntax near '*'.");
            }
            throw new TSqlException(102, "Unsupported expression.");
        }

        E VarE(string name)
        {
            // In this stub @@FETCH_STATUS is always -1 and @@SPID always 51, whatever id the
            // connection was given. @@DATEFIRST is always 7 and @@LANGUAGE always us_english. In
            // SQL Server these follow the last cursor fetch, the session, and its SET DATEFIRST
            // and SET LANGUAGE options.
            if (name.StartsWith("@@"))
                return name.ToUpperInvariant() switch
                {
                    "@@IDENTITY" => Const(ses.Identity, TT.Ident),
                    "@@ROWCOUNT" => Const(ses.RowCount, TT.Int),
                    "@@ERROR" => Const((long)ses.ErrNum, TT.Int),
                    "@@TRANCOUNT" => Const((long)ses.TranCount, TT.Int),
                    "@@FETCH_STATUS" => Const(-1L, TT.Int),
                    "@@SPID" => Const(51L, new TT(SqlKind.SmallInt)),
                    "@@DATEFIRST" => Const(7L, new TT(SqlKind.TinyInt)),
                    "@@VERSION" => Const("Microsoft SQL Server stand-in (SQLite)", TT.NVarChar),
                    "@@SERVERNAME" or "@@SERVICENAME" => Const("MSSQLSERVER", TT.NVarChar),
                    "@@LANGUAGE" => Const("us_english", TT.NVarChar),
                    _ => throw new TSqlException(137, $"Must declare the scalar variable \"{name}\".")
                };
            var v = fr.Find(name);
            if (v == null || v.Table != null) throw new TSqlException(137, $"Must declare the scalar variable \"{name}\".");
            return Const(v.V, v.T);
        }

        E Col(ColRef c, Scope? sc)
        {
            var col = c.Parts[^1];
            if (c.Parts.Count == 1)
            {
                for (var s = sc; s != null; s = s.Up)
                {
                    Src? found = null; ColDef? cd = null;
                    foreach (var src in s.Srcs)
                    {
                        var d = src.Find(col);
                        if (d == null) continue;
                        if (found != null) throw new TSqlException(209, $"Ambiguous column name '{col}'.");
                        found = src; cd = d;
                    }
                    if (found != null) return new E($"{Q(found.Alias)}.{Q(cd!.Name)}", cd.T);
                }
                throw new TSqlException(207, $"Invalid column name '{col}'.");
            }
            var qual = c.Parts[^2];
            for (var s = sc; s != null; s = s.Up)
                foreach (var src in s.Srcs)
                    if (Eq(src.Alias, qual))
                    {
                        var d = src.Find(col) ?? throw new TSqlException(207, $"Invalid column name '{col}'.");
                        return new E($"{Q(src.Alias)}.{Q(d.Name)}", d.T);
                    }
            throw new TSqlException(4104, $"The multi-part identifier \"{string.Join(".", c.Parts)}\" could not be bound.");
        }

        /// <summary>Converts an expression to a type (constants now, others through tsql_convert).</summary>
        public E To(E x, TT to)
        {
            if (x.Const) return Const(Val.Conv(x.V, x.T, to, -1, ses.DateFormat), to);
            return new E($"tsql_convert({x.S},{Str(x.T?.ToString() ?? "")},{Str(to.ToString())},NULL)", to);
        }

        /// <summary>Prepares two operands for comparison: the lower-precedence one is converted across type families; str tells that both are strings.</summary>
        (E, E, bool) Unify(E a, E b)
        {
            if (a.Const && a.V == null || b.Const && b.V == null) return (a, b, false);
            if (a.T == null || b.T == null) return (a, b, (a.T ?? b.T)?.IsStr == true);
            if (a.T.IsStr && b.T.IsStr) return (a, b, true);
            if (a.T.Family != b.T.Family)
            {
                if (a.T.Prec >= b.T.Prec) b = To(b, a.T); else a = To(a, b.T);
            }
            return (a, b, false);
        }
        static string Coll(bool str, E a, E b) => str && !a.CS && !b.CS ? " COLLATE TSQL" : "";

        E BinE(Bin b, Scope? sc)
        {
            var l = X(b.L, sc); var r = X(b.R, sc);
            switch (b.Op)
            {
                case "AND": case "OR": return new E($"({l.S} {b.Op} {r.S})", BitT);
                case "=": case "<>": case "!=": case "<": case ">": case "<=": case ">=": case "!<": case "!>":
                    {
                        var op = b.Op switch { "!=" => "<>", "!<" => ">=", "!>" => "<=", var o => o };
                        var (x, y, str) = Unify(l, r);
                        return new E($"({x.S} {op} {y.S}{Coll(str, x, y)})", BitT);
                    }
                default: return Arith(b.Op, l, r);
            }
        }

        public E Arith(string op, E l, E r)
        {
            if (l.Const && l.V == null || r.Const && r.V == null) return new E("NULL", l.T ?? r.T, true, null);
            if (op == "+" && l.T?.IsStr == true && r.T?.IsStr == true)
            {
                bool uni = l.T.IsUnicode || r.T.IsUnicode; int cap = uni ? 4000 : 8000;
                int len = l.T.Len < 0 || r.T.Len < 0 ? -1 : Math.Min(cap, Math.Max(1, l.T.Len) + Math.Max(1, r.T.Len));
                if (l.Const && r.Const) return Const((string)l.V! + (string)r.V!, new TT(uni ? SqlKind.NVarChar : SqlKind.VarChar, len));
                return new E($"({l.S} || {r.S})", new TT(uni ? SqlKind.NVarChar : SqlKind.VarChar, len));
            }
            if (l.T == null || r.T == null || op == "^")
                return new E($"tsql_arith('{op}',{l.S},{r.S})", l.T?.IsNum == true && r.T?.IsNum != false ? l.T : r.T?.IsNum == true && l.T == null ? r.T : null);
            if (op is "+" or "-" && l.T.IsDate && (r.T.IsNum || r.T.IsStr))
                return new E($"tsql_dateadd('day',{(op == "-" ? "-" : "")}({To(r, TT.Float).S}),{l.S})", l.T);
            if (op == "+" && r.T.IsDate && l.T.IsNum) return new E($"tsql_dateadd('day',{l.S},{r.S})", r.T);
            if (l.T.IsDate || r.T.IsDate) return new E($"tsql_arith('{op}',{l.S},{r.S})", null);
            if (l.T.IsStr) l = To(l, r.T.IsStr ? TT.Float : r.T);
            if (r.T.IsStr) r = To(r, l.T!);
            var t = NumType(op, l.T!, r.T!);
            if (op is "&" or "|") return new E($"({l.S} {op} {r.S})", t);
            if (op == "/") return new E($"tsql_arith('/',{l.S},{r.S})", t);
            if (op == "%" && !(l.T!.IsInt && r.T!.IsInt)) return new E($"tsql_arith('%',{l.S},{r.S})", t);
            return new E($"({l.S} {op} {r.S})", t);
        }

        /// <summary>Result type of numeric arithmetic (SQL Server's precision/scale rules, simplified).</summary>
        static TT NumType(string op, TT a, TT b)
        {
            if (a.K == SqlKind.Float || b.K == SqlKind.Float) return TT.Float;
            if (a.IsInt && b.IsInt) return a.Prec >= b.Prec ? (a.K == SqlKind.Bit ? TT.Int : a) : (b.K == SqlKind.Bit ? TT.Int : b);
            if ((a.K == SqlKind.Money || a.IsInt) && (b.K == SqlKind.Money || b.IsInt)) return new TT(SqlKind.Money, 0, 19, 4);
            var (p1, s1) = a.DecPS; var (p2, s2) = b.DecPS; int p, s;
            switch (op)
            {
                case "*": p = p1 + p2 + 1; s = s1 + s2; break;
                case "/": s = Math.Max(6, s1 + p2 + 1); p = p1 - s1 + s2 + s; break;
                default: s = Math.Max(s1, s2); p = Math.Max(p1 - s1, p2 - s2) + s + 1; break;
            }
            if (p > 38) { s = Math.Max(Math.Min(s, 6), s - (p - 38)); p = 38; }
            return new TT(SqlKind.Decimal, 0, (byte)p, (byte)s);
        }

        E InE(InList il, Scope? sc)
        {
            var x = X(il.E, sc); string not = il.Not ? "NOT " : "";
            if (il.Sub != null)
            {
                var (sql, outs) = Query(il.Sub, sc);
                var st = outs[0].T;
                if (x.T != null && st != null && x.T.Family != st.Family)
                {
                    if (x.T.Prec >= st.Prec) sql = $"SELECT tsql_convert(\"__in\".{Q(outs[0].Name)},{Str(st.ToString())},{Str(x.T.ToString())},NULL) FROM ({sql}) AS \"__in\"";
                    else x = To(x, st);
                }
                return new E($"({x.S}{Coll(x.T?.IsStr == true && st?.IsStr == true, x, x)} {not}IN ({sql}))", BitT);
            }
            var items = il.Items!.Select(i => X(i, sc)).ToList();
            var hi = items.Select(i => i.T).Aggregate(x.T, TT.Max);
            if (hi != null && !hi.IsStr)
            {
                if (x.T != null && x.T.Family != hi.Family) x = To(x, hi);
                items = items.Select(i => i.T != null && i.T.Family != hi.Family ? To(i, hi!) : i).ToList();
            }
            bool str = hi?.IsStr == true || (x.T == null && items.Any(i => i.T?.IsStr == true));
            return new E($"({x.S}{Coll(str, x, x)} {not}IN ({string.Join(", ", items.Select(i => i.S))}))", BitT);
        }

        E CaseX(CaseE c, Scope? sc)
        {
            var op = c.Operand != null ? X(c.Operand, sc) : null;
            var conds = new List<string>(); var vals = new List<E>();
            foreach (var (w, th) in c.Whens)
            {
                var we = X(w, sc);
                if (op != null) { var (a, b, str) = Unify(op, we); conds.Add($"{a.S} = {b.S}{Coll(str, a, b)}"); } else conds.Add(we.S);
                vals.Add(X(th, sc));
            }
            var el = c.Else != null ? X(c.Else, sc) : null;
            var t = vals.Select(v => v.T).Aggregate(el?.T, TT.Max);
            string V(E v) => t != null && v.T != null && v.T.Family != t.Family ? To(v, t).S : v.S;
            var sb = new StringBuilder("(CASE");
            for (int k = 0; k < conds.Count; k++) sb.Append(" WHEN ").Append(conds[k]).Append(" THEN ").Append(V(vals[k]));
            if (el != null) sb.Append(" ELSE ").Append(V(el));
            return new E(sb.Append(" END)").ToString(), t);
        }

        static string PartName(Expr e) => e switch
        {
            ColRef c => Val.Part(c.Parts[^1]), Lit { V: string s } => Val.Part(s),
            _ => throw new TSqlException(155, "Invalid datepart.")
        };

        E DateArg(Expr e, Scope? sc) { var x = X(e, sc); return x.T != null && !x.T.IsDate ? To(x, TT.DateTime) : x; }
        E StrArg(Expr e, Scope? sc) { var x = X(e, sc); return x.T != null && !x.T.IsStr ? To(x, TT.VarChar) : x; }
        static TT StrT(E x) => x.T?.IsStr == true ? x.T : TT.VarChar;

        E FuncX(Func f, Scope? sc)
        {
            var n = f.Name.ToUpperInvariant(); var a = f.Args;
            void Need(int min, int max) { if (a.Count < min || a.Count > max) throw new TSqlException(174, $"The {f.Name.ToLowerInvariant()} function requires {min} argument(s)."); }
            string Args(IEnumerable<E> xs) => string.Join(",", xs.Select(x => x.S));
            if (f.Over != null) return Window(f, sc);
            if (!f.Qualified)
                switch (n)
                {
                    // SYSDATETIME and SYSUTCDATETIME are typed DateTime here, like GETDATE, unlike
                    // SQL Server, which types them datetime2(7). Conversions, unification and
                    // column stores after this point treat their values as datetime.
                    case "GETDATE": case "SYSDATETIME": case "GETUTCDATE": case "SYSUTCDATETIME":
                        return new E($"tsql_getdate({(n.Contains("UTC") ? 1 : 0)})", TT.DateTime);
                    case "ISNULL":
                        {
                            Need(2, 2); var x = X(a[0], sc); var y = X(a[1], sc);
                            if (x.T != null && y.T != null && (x.T.Family != y.T.Family || x.T.K != y.T.K && x.T.IsNum)) y = To(y, x.T);
                            return new E($"ifnull({x.S},{y.S})", x.T ?? y.T);
                        }
                    case "COALESCE":
                        {
                            var xs = a.Select(x => X(x, sc)).ToList(); var t = xs.Select(x => x.T).Aggregate((TT?)null, TT.Max);
                            return new E($"coalesce({Args(xs.Select(x => t != null && x.T != null && x.T.Family != t.Family ? To(x, t) : x))})", t);
                        }
                    case "NULLIF": { Need(2, 2); var x = X(a[0], sc); var (p, q, _) = Unify(x, X(a[1], sc)); return new E($"nullif({p.S},{q.S})", x.T); }
                    case "IIF":
                        return CaseX(new CaseE { Whens = { (a[0], a[1]) }, Else = a[2] }, sc);
                    case "DATEADD": Need(3, 3); { var d = DateArg(a[2], sc); return new E($"tsql_dateadd('{PartName(a[0])}',{X(a[1], sc).S},{d.S})", d.T ?? TT.DateTime); }
                    case "DATEDIFF": Need(3, 3); return new E($"tsql_datediff('{PartName(a[0])}',{DateArg(a[1], sc).S},{DateArg(a[2], sc).S})", TT.Int);
                    case "DATEPART": Need(2, 2); return new E($"tsql_datepart('{PartName(a[0])}',{DateArg(a[1], sc).S})", TT.Int);
                    case "YEAR": case "MONTH": case "DAY": Need(1, 1); return new E($"tsql_datepart('{n.ToLowerInvariant()}',{DateArg(a[0], sc).S})", TT.Int);
                    case "DATENAME": Need(2, 2); return new E($"tsql_datename('{PartName(a[0])}',{DateArg(a[1], sc).S})", new TT(SqlKind.NVarChar, 30));
                    case "LTRIM": case "RTRIM": case "TRIM": case "UPPER": case "LOWER":
                        { Need(1, 1); var x = StrArg(a[0], sc); return new E($"{n.ToLowerInvariant()}({x.S})", StrT(x)); }
                    case "LEN": Need(1, 1); return new E($"length(rtrim({StrArg(a[0], sc).S}))", TT.Int);
                    // Unicode strings count two bytes per SQLite character. A character outside
                    // the Basic Multilingual Plane therefore counts 2 here, unlike SQL Server,
                    // where its surrogate pair takes 4 bytes.
                    case "DATALENGTH": Need(1, 1); { var x = X(a[0], sc); return new E(x.T?.IsUnicode == true ? $"(2*length({x.S}))" : $"length({x.S})", TT.Int); }
                    case "SUBSTRING": { Need(3, 3); var x = StrArg(a[0], sc); return new E($"substr({x.S},{X(a[1], sc).S},{X(a[2], sc).S})", StrT(x)); }
                    // A negative length goes to SQLite substr, which counts backwards from
                    // position 1 and so gives an empty string. SQL Server's LEFT raises an invalid
                    // length error instead.
                    case "LEFT": { Need(2, 2); var x = StrArg(a[0], sc); return new E($"substr({x.S},1,{X(a[1], sc).S})", StrT(x)); }
                    case "RIGHT": { Need(2, 2); var x = StrArg(a[0], sc); return new E($"tsql_right({x.S},{X(a[1], sc).S})", StrT(x)); }
                    case "REPLACE":
                        {
                            Need(3, 3); var xs = a.Select(x => StrArg(x, sc)).ToList();
                            return new E($"tsql_replace({Args(xs)},{(xs.Any(x => x.CS) ? 1 : 0)})", new TT(xs.Any(x => x.T?.IsUnicode == true) ? SqlKind.NVarChar : SqlKind.VarChar, xs[0].T?.Len < 0 ? -1 : 8000));
                        }
                    case "CHARINDEX":
                        {
                            Need(2, 3); var x = StrArg(a[0], sc); var y = StrArg(a[1], sc);
                            return new E($"tsql_charindex({x.S},{y.S},{(a.Count > 2 ? X(a[2], sc).S : "1")},{(x.CS || y.CS ? 1 : 0)})", TT.Int);
                        }
                    // REPLICATE and SPACE are typed VarChar whatever the input's type, so an
                    // nvarchar argument still yields VarChar. In SQL Server, REPLICATE returns the
                    // type of its string argument.
                    case "REPLICATE": Need(2, 2); return new E($"tsql_replicate({StrArg(a[0], sc).S},{X(a[1], sc).S})", TT.VarChar);
                    case "SPACE": Need(1, 1); return new E($"tsql_replicate(' ',{X(a[0], sc).S})", TT.VarChar);
                    case "REVERSE": Need(1, 1); return new E($"tsql_reverse({StrArg(a[0], sc).S})", StrT(X(a[0], sc)));
                    case "STUFF": { Need(4, 4); var x = StrArg(a[0], sc); return new E($"tsql_stuff({x.S},{X(a[1], sc).S},{X(a[2], sc).S},{StrArg(a[3], sc).S})", StrT(x)); }
                    case "CHAR": case "NCHAR": Need(1, 1); return new E($"char({X(a[0], sc).S})", new TT(n == "CHAR" ? SqlKind.Char : SqlKind.NChar, 1));
                    // ASCII and UNICODE both become SQLite unicode(), which gives the code point.
                    // For a character outside ASCII, this stub's ASCII can differ from SQL
                    // Server's, which returns the character's code in the string's code page.
                    case "ASCII": case "UNICODE": Need(1, 1); return new E($"unicode({StrArg(a[0], sc).S})", TT.Int);
                    case "STR": { var x = X(a[0], sc); return new E($"tsql_str({x.S},{(a.Count > 1 ? X(a[1], sc).S : "10")},{(a.Count > 2 ? X(a[2], sc).S : "0")})", TT.VarChar); }
                    case "ROUND": { Need(2, 3); var x = X(a[0], sc); return new E($"tsql_round({x.S},{X(a[1], sc).S},{(a.Count > 2 ? X(a[2], sc).S : "0")})", x.T); }
                    case "ABS": case "SIGN": { Need(1, 1); var x = X(a[0], sc); return new E($"{n.ToLowerInvariant()}({x.S})", x.T); }
                    case "CEILING": case "FLOOR": { Need(1, 1); var x = X(a[0], sc); return new E($"tsql_math('{n}',{x.S},NULL)", x.T?.K == SqlKind.Decimal ? new TT(SqlKind.Decimal, 0, x.T.P, 0) : x.T); }
                    // All six are typed Float, including POWER. In SQL Server, POWER returns the
                    // type of its first argument, so POWER(2, 3) is an int there but a float here.
                    case "POWER": case "SQRT": case "LOG": case "EXP": case "LOG10": case "PI":
                        return new E($"tsql_math('{n}',{(a.Count > 0 ? X(a[0], sc).S : "NULL")},{(a.Count > 1 ? X(a[1], sc).S : "NULL")})", TT.Float);
                    case "ISNUMERIC": Need(1, 1); return new E($"tsql_isnumeric({X(a[0], sc).S})", TT.Int);
                    case "ISDATE": Need(1, 1); return new E($"tsql_isdate({X(a[0], sc).S})", TT.Int);
                    case "NEWID": return new E("tsql_newid()", TT.Guid);
                    case "SCOPE_IDENTITY": return Const(fr.ScopeIdentity, TT.Ident);
                    case "IDENT_CURRENT": { var t = ses.Table(new List<string> { (string)X(a[0], sc).V! }, fr); return new E($"(SELECT seq FROM {(t.Temp ? "temp" : "main")}.sqlite_sequence WHERE name = {Str(t.Sql.Split('.')[1].Trim('"'))})", TT.Ident); }
                    case "OBJECT_ID":
                        {
                            // This stub rejects, with error 102, any name that is not a constant
                            // after translation, such as a column value. SQL Server's OBJECT_ID
                            // takes any string expression. A variable still works here, because
                            // VarE returns variable values as constants. Any second, object-type
                            // argument is ignored.
                            var nm = X(a[0], sc); if (!nm.Const) throw new TSqlException(102, "OBJECT_ID needs a constant name.");
                            return Const(ses.ObjectId((string?)nm.V), TT.Int);
                        }
                    case "ERROR_MESSAGE": return Const(ses.ErrMsg, TT.NVarChar);
                    case "ERROR_NUMBER": return Const((long)ses.ErrNum, TT.Int);
                    // In this stub ERROR_SEVERITY is always 16, ERROR_STATE and ERROR_LINE are
                    // always 1, and ERROR_PROCEDURE is always NULL. In SQL Server they describe
                    // the error caught by the CATCH block. Only ERROR_MESSAGE and ERROR_NUMBER
                    // come from the session here.
                    case "ERROR_SEVERITY": return Const(16L, TT.Int);
                    case "ERROR_STATE": case "ERROR_LINE": return Const(1L, TT.Int);
                    case "ERROR_PROCEDURE": return Const(null, TT.NVarChar);
                    // DB_NAME always gives Project_Monitor and ignores any database id argument,
                    // and the user-name functions always give dbo. In SQL Server these report the
                    // current or named database and the actual login or database user.
                    case "DB_NAME": return Const("Project_Monitor", TT.NVarChar);
                    case "USER_NAME": case "SUSER_SNAME": case "SUSER_NAME": case "CURRENT_USER": return Const("dbo", TT.NVarChar);
                    case "COUNT": case "COUNT_BIG":
                        return new E(f.StarArg ? "count(*)" : $"count({(f.Distinct ? "DISTINCT " : "")}{X(a[0], sc).S})", n == "COUNT" ? TT.Int : TT.BigInt);
                    case "SUM": case "AVG": case "MIN": case "MAX":
                        {
                            Need(1, 1); var x = X(a[0], sc); var d = f.Distinct ? "DISTINCT " : "";
                            if (n is "SUM" or "AVG" && x.T?.IsStr == true) x = To(x, TT.Float);
                            var t = x.T;
                            if (n is "SUM" or "AVG" && t != null)
                                t = t.K switch
                                {
                                    SqlKind.Decimal => new TT(SqlKind.Decimal, 0, 38, n == "AVG" ? Math.Max(t.S, (byte)6) : t.S),
                                    SqlKind.TinyInt or SqlKind.SmallInt or SqlKind.Bit => TT.Int, _ => t
                                };
                            var sql = $"{n.ToLowerInvariant()}({d}{x.S})";
                            if (n == "AVG" && t?.IsInt == true) sql = $"CAST({sql} AS INTEGER)";
                            return new E(sql, t);
                        }
                }
            if (ses.Eng.Funcs.TryGetValue(f.Name, out var fn))
            {
                if (a.Count != fn.Params.Count)
                    throw new TSqlException(a.Count < fn.Params.Count ? 313 : 8144, a.Count < fn.Params.Count
                        ? $"An insufficient number of arguments were supplied for the procedure or function {f.Name}."
                        : $"Procedure or function {f.Name} has too many arguments specified.");
                var xs = a.Select((x, k) => { var e = X(x, sc); var pt = fn.Params[k].T; return e.T != null && e.T.Family != pt.Family ? To(e, pt) : e; });
                return new E($"tsql_udf({Str(fn.Name[^1])}{string.Concat(xs.Select(x => "," + x.S))})", fn.Returns);
            }
            if (f.Qualified) throw new TSqlException(4121, $"Cannot find either column \"dbo\" or the user-defined function or aggregate \"dbo.{f.Name}\", or the name is ambiguous.");
            throw new TSqlException(195, $"'{f.Name}' is not a recognized built-in function name.");
        }

        E Window(Func f, Scope? sc)
        {
            var n = f.Name.ToUpperInvariant();
            var inner = n is "ROW_NUMBER" or "RANK" or "DENSE_RANK" ? new E($"{n.ToLowerInvariant()}()", TT.BigInt)
                : FuncX(new Func { Name = f.Name, Args = f.Args, StarArg = f.StarArg, Distinct = f.Distinct }, sc);
            var parts = new List<string>();
            if (f.Over!.Partition.Count > 0) parts.Add("PARTITION BY " + string.Join(", ", f.Over.Partition.Select(p => X(p, sc).S)));
            if (f.Over.Order.Count > 0) parts.Add("ORDER BY " + string.Join(", ", f.Over.Order.Select(o => { var x = X(o.E, sc); return x.S + Coll(x.T?.IsStr == true, x, x) + (o.Desc ? " DESC" : ""); })));
            return new E($"{inner.S} OVER ({string.Join(" ", parts)})", inner.T);
        }

        // ---------------- queries
        public (string Sql, List<OutCol> Outs) Query(Query q, Scope? up, IList<TT>? targets = null)
        {
            if (q is Select s) return SelectQ(s, up, targets);
            var u = (Union)q; var sb = new StringBuilder(); List<OutCol>? outs = null;
            for (int k = 0; k < u.Parts.Count; k++)
            {
                var (sql, o) = SelectQ(u.Parts[k], up, targets);
                if (u.Parts[k].Top != null || u.Parts[k].OrderBy != null) sql = $"SELECT * FROM ({sql})";
                if (k > 0) sb.Append(' ').Append(u.Ops[k - 1]).Append(' ');
                sb.Append(sql);
                if (outs == null) outs = o;
                else if (outs.Count != o.Count) throw new TSqlException(205, "All queries combined using a UNION, INTERSECT or EXCEPT operator must have an equal number of expressions in their target lists.");
                else for (int c = 0; c < o.Count; c++) outs[c].T = TT.Max(outs[c].T, o[c].T);
            }
            if (u.OrderBy != null)
                sb.Append(" ORDER BY ").Append(string.Join(", ", u.OrderBy.Select(o =>
                {
                    int idx = o.E switch
                    {
                        Lit { V: long n } => (int)n - 1,
                        ColRef c => outs!.FindIndex(x => Eq(x.Name, c.Parts[^1])),
                        _ => -1
                    };
                    if (idx < 0 || idx >= outs!.Count) throw new TSqlException(104, "ORDER BY items must appear in the select list if the statement contains a UNION, INTERSECT or EXCEPT operator.");
                    return $"{idx + 1}{(outs[idx].T?.IsStr == true ? " COLLATE TSQL" : "")}{(o.Desc ? " DESC" : "")}";
                })));
            return (sb.ToString(), outs!);
        }

        (string, List<OutCol>) SelectQ(Select s, Scope? up, IList<TT>? targets)
        {
            var sc = new Scope { Up = up };
            var from = s.From.Count == 0 ? "" : " FROM " + string.Join(", ", s.From.Select(f => Source(f, sc)));
            var outs = new List<OutCol>();
            foreach (var it in s.Items)
            {
                if (it.E is Star st)
                {
                    var srcs = st.Qual == null ? sc.Srcs : sc.Srcs.Where(x => Eq(x.Alias, st.Qual[^1])).ToList();
                    if (srcs.Count == 0) throw st.Qual == null ? new TSqlException(263, "Must specify table to select from.")
                        : new TSqlException(4104, $"The multi-part identifier \"{string.Join(".", st.Qual)}\" could not be bound.");
                    foreach (var src in srcs)
                        foreach (var c in src.Cols) outs.Add(new OutCol { Name = c.Name, T = c.T, NotNull = c.NotNull, Sql = $"{Q(src.Alias)}.{Q(c.Name)}" });
                    continue;
                }
                var x = X(it.E, sc);
                outs.Add(new OutCol { Name = it.Alias ?? (it.E is ColRef c2 ? c2.Parts[^1] : ""), T = x.T, Sql = x.S, Assign = it.AssignVar });
            }
            if (targets != null)
            {
                if (targets.Count != outs.Count) throw new TSqlException(120, "The select list for the INSERT statement contains " + (outs.Count < targets.Count ? "fewer" : "more") + " items than the insert list. The number of SELECT values must match the number of INSERT columns.");
                for (int k = 0; k < outs.Count; k++) { outs[k].Sql = Store(new E(outs[k].Sql, outs[k].T), targets[k]); outs[k].T = targets[k]; }
            }
            var sb = new StringBuilder("SELECT ");
            if (s.Distinct) sb.Append("DISTINCT ");
            sb.Append(string.Join(", ", outs.Select((o, k) => $"{o.Sql} AS {Q(o.Name.Length > 0 ? o.Name : "__c" + k)}")));
            sb.Append(from);
            if (s.Where != null) sb.Append(" WHERE ").Append(X(s.Where, sc).S);
            if (s.GroupBy.Count > 0) sb.Append(" GROUP BY ").Append(string.Join(", ", s.GroupBy.Select(g => { var x = X(g, sc); return x.S + Coll(x.T?.IsStr == true, x, x); })));
            if (s.Having != null) sb.Append(" HAVING ").Append(X(s.Having, sc).S);
            if (s.OrderBy != null)
                sb.Append(" ORDER BY ").Append(string.Join(", ", s.OrderBy.Select(o =>
                {
                    string term; TT? t;
                    int idx = o.E is ColRef { Parts.Count: 1 } c ? outs.FindIndex(x => Eq(x.Name, c.Parts[0])) : -1;
                    if (o.E is Lit { V: long n }) { term = n.ToString(); t = n >= 1 && n <= outs.Count ? outs[(int)n - 1].T : null; }
                    else if (idx >= 0) { term = (idx + 1).ToString(); t = outs[idx].T; }
                    else { var x = X(o.E, sc); term = x.S; t = x.T; }
                    return term + (t?.IsStr == true ? " COLLATE TSQL" : "") + (o.Desc ? " DESC" : "");
                })));
            if (s.Top != null) sb.Append(" LIMIT ").Append(X(s.Top, sc).S);
            return (sb.ToString(), outs);
        }

        string Source(Source f, Scope sc)
        {
            switch (f)
            {
                case TableSrc ts:
                    {
                        var td = ses.Table(ts.Name, fr);
                        var alias = ts.Alias ?? ts.Name[^1];
                        sc.Srcs.Add(new Src { Alias = alias, Cols = td.Cols });
                        return $"{td.Sql} AS {Q(alias)}";
                    }
                case DerivedSrc d:
                    {
                        var (sql, outs) = Query(d.Q, sc.Up);
                        sc.Srcs.Add(new Src { Alias = d.Alias, Cols = outs.Select((o, k) => new ColDef { Name = o.Name.Length > 0 ? o.Name : "__c" + k, T = o.T! }).ToList() });
                        return $"({sql}) AS {Q(d.Alias)}";
                    }
                case JoinSrc j:
                    {
                        var l = Source(j.L, sc); var r = Source(j.R, sc);
                        if (j.R is JoinSrc) r = "(" + r + ")";
                        return $"{l} {j.Kind} {r}" + (j.On != null ? " ON " + X(j.On, sc).S : "");
                    }
            }
            throw new InvalidOperationException();
        }

        /// <summary>SQL of a value being stored into a column or variable of type <paramref name="to"/>.</summary>
        public string Store(E x, TT to)
        {
            if (x.Const) return Val.Literal(Val.Conv(x.V, x.T, to, -1, ses.DateFormat));
            if (x.T != null && (x.T.K == to.K && (to.K != SqlKind.Decimal || x.T.S == to.S) || x.T.IsInt && to.IsInt && to.K != SqlKind.Bit && x.T.Prec <= to.Prec || x.T.IsStr && to.IsStr && to.K != SqlKind.UniqueIdentifier))
                return x.S;
            return To(x, to).S;
        }

        // ---------------- DML
        public string Insert(InsertStmt s, TableDef td, out bool returnsIdentity)
        {
            var cols = (s.Cols ?? td.Cols.Where(c => !c.Identity).Select(c => c.Name).ToList())
                .Select(n => td.Col(n) ?? throw new TSqlException(207, $"Invalid column name '{n}'.")).ToList();
            returnsIdentity = td.Identity != null;
            var head = $"INSERT INTO {td.Sql} ({string.Join(", ", cols.Select(c => Q(c.Name)))}) ";
            if (s.DefaultValues) return $"INSERT INTO {td.Sql} DEFAULT VALUES";
            if (s.Values != null)
            {
                var rows = s.Values.Select(row =>
                {
                    if (row.Count != cols.Count) throw new TSqlException(110, row.Count < cols.Count
                        ? "There are more columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement."
                        : "There are fewer columns in the INSERT statement than values specified in the VALUES clause. The number of values in the VALUES clause must match the number of columns specified in the INSERT statement.");
                    return "(" + string.Join(", ", row.Select((v, k) => Store(X(v, null), cols[k].T))) + ")";
                });
                return head + "VALUES " + string.Join(", ", rows);
            }
            var (sql, _) = Query(s.Sel!, null, cols.Select(c => c.T).ToList());
            return head + sql;
        }

        public string Update(UpdateStmt s)
        {
            var sc = new Scope();
            if (s.From == null)
            {
                var td = ses.Table(s.Table, fr); var alias = s.Table[^1];
                sc.Srcs.Add(new Src { Alias = alias, Cols = td.Cols });
                var sets = string.Join(", ", s.Sets.Select(st => SetSql(st, td, sc, alias)));
                var where = s.Where != null ? " WHERE " + X(s.Where, sc).S : "";
                if (s.Top != null) where = $" WHERE _rowid_ IN (SELECT _rowid_ FROM {td.Sql} AS {Q(alias)}{where} LIMIT {X(s.Top, sc).S})";
                return $"UPDATE {td.Sql} AS {Q(alias)} SET {sets}{where}";
            }
            var (tdef, talias, from) = Target(s.Table, s.From, sc);
            var vals = s.Sets.Select((st, k) => $"{Value(st, tdef, sc, talias)} AS \"__v{k}\"");
            var inner = $"SELECT {Q(talias)}._rowid_ AS \"__rid\", {string.Join(", ", vals)} FROM {from}" + (s.Where != null ? " WHERE " + X(s.Where, sc).S : "");
            if (s.Top != null) inner += " LIMIT " + X(s.Top, sc).S;
            var setl = string.Join(", ", s.Sets.Select((st, k) => $"{Q(tdef.Col(st.Col[^1])!.Name)} = \"__s\".\"__v{k}\""));
            return $"UPDATE {tdef.Sql} AS \"__t\" SET {setl} FROM ({inner}) AS \"__s\" WHERE \"__t\"._rowid_ = \"__s\".\"__rid\"";
        }

        string Value((List<string> Col, string Op, Expr E) st, TableDef td, Scope sc, string alias)
        {
            var cd = td.Col(st.Col[^1]) ?? throw new TSqlException(207, $"Invalid column name '{st.Col[^1]}'.");
            var x = X(st.E, sc);
            if (st.Op != "=") x = Arith(st.Op[..1], new E($"{Q(alias)}.{Q(cd.Name)}", cd.T), x);
            return Store(x, cd.T);
        }
        string SetSql((List<string> Col, string Op, Expr E) st, TableDef td, Scope sc, string alias) =>
            $"{Q(td.Col(st.Col[^1])?.Name ?? st.Col[^1])} = {Value(st, td, sc, alias)}";

        (TableDef, string, string) Target(List<string> name, List<Source> from, Scope sc)
        {
            var fromSql = string.Join(", ", from.Select(f => Source(f, sc)));
            var src = sc.Srcs.FirstOrDefault(x => Eq(x.Alias, name[^1]));
            TableDef? td = null;
            if (src != null) td = FindTableOf(from, src.Alias);
            if (td == null)
            {   // the target is not named in FROM: it joins implicitly
                td = ses.Table(name, fr);
                sc.Srcs.Add(new Src { Alias = name[^1], Cols = td.Cols });
                fromSql = $"{td.Sql} AS {Q(name[^1])}, " + fromSql;
                return (td, name[^1], fromSql);
            }
            return (td, src!.Alias, fromSql);
        }

        TableDef? FindTableOf(List<Source> from, string alias)
        {
            foreach (var f in from)
            {
                var stack = new Stack<Source>(); stack.Push(f);
                while (stack.Count > 0)
                {
                    var s = stack.Pop();
                    if (s is JoinSrc j) { stack.Push(j.L); stack.Push(j.R); }
                    else if (s is TableSrc t && Eq(t.Alias ?? t.Name[^1], alias)) return ses.Table(t.Name, fr);
                }
            }
            return null;
        }

        public string Delete(DeleteStmt s)
        {
            var sc = new Scope();
            if (s.From == null)
            {
                var td = ses.Table(s.Table, fr); var alias = s.Table[^1];
                sc.Srcs.Add(new Src { Alias = alias, Cols = td.Cols });
                var where = s.Where != null ? " WHERE " + X(s.Where, sc).S : "";
                if (s.Top != null) return $"DELETE FROM {td.Sql} WHERE _rowid_ IN (SELECT _rowid_ FROM {td.Sql} AS {Q(alias)}{where} LIMIT {X(s.Top, sc).S})";
                return $"DELETE FROM {td.Sql} AS {Q(alias)}{where}";
            }
            var (tdef, talias, from) = Target(s.Table, s.From, sc);
            var inner = $"SELECT {Q(talias)}._rowid_ FROM {from}" + (s.Where != null ? " WHERE " + X(s.Where, sc).S : "") + (s.Top != null ? " LIMIT " + X(s.Top, sc).S : "");
            return $"DELETE FROM {tdef.Sql} WHERE _rowid_ IN ({inner})";
        }

        /// <summary>SQL of a column default in CREATE TABLE.</summary>
        public string Default(Expr e, TT to) => Store(X(e, null), to);
    }
}
