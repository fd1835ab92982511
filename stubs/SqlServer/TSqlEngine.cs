// SQL Server stand-in, T-SQL engine: Engine (the SQLite file and its catalog of tables, procedures and functions),
// Session (one client connection: variables, temp tables, table variables, identity, NOCOUNT) and the interpreter
// of control flow (IF/WHILE/DECLARE/SET/EXEC/RETURN); each query or DML statement runs as SQLite SQL (TSqlEmit.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn
{
    sealed class TableDef
    {
        public string Name = "", Sql = ""; public List<ColDef> Cols = new(); public bool Temp; public long Seed = 1;
        public ColDef? Identity => Cols.FirstOrDefault(c => c.Identity);
        public ColDef? Col(string n) => Cols.FirstOrDefault(c => c.Name.Equals(n, StringComparison.OrdinalIgnoreCase));
    }
    sealed class Var { public TT T = null!; public object? V; public TableDef? Table; }
    sealed class Frame
    {
        public readonly Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
        public object? ScopeIdentity, Ret; public TT? RetT; public int Id; public bool IsProc;
        public List<TableDef> TableVars = new(); public List<string> Temps = new();
        public Var? Find(string n) => Vars.TryGetValue(n, out var v) ? v : null;
    }
    enum Flow { Next, Break, Continue, Return }

    public sealed class Engine
    {
        internal readonly string Path;
        internal readonly Dictionary<string, TableDef> Tables = new(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, CreateRoutineStmt> Procs = new(StringComparer.OrdinalIgnoreCase), Funcs = new(StringComparer.OrdinalIgnoreCase);
        readonly Session sys;
        internal int FrameSeq;

        /// <summary>True when the file did not exist or holds no tables.</summary>
        public bool IsNew { get; }

        public Engine(string sqlitePath)
        {
            Path = System.IO.Path.GetFullPath(sqlitePath);
            bool existed = File.Exists(Path);
            sys = new Session(this);
            sys.Exec("CREATE TABLE IF NOT EXISTS main.__tsql_catalog (name TEXT PRIMARY KEY COLLATE NOCASE, type TEXT, text TEXT)");
            foreach (var row in sys.Rows("SELECT name, type, text FROM main.__tsql_catalog ORDER BY rowid"))
            {
                var stmt = new Parser((string)row[2]!).ParseBatch().Single();
                if (stmt is CreateTableStmt ct) Tables[ct.Name[^1]] = sys.TableFrom(ct.Name[^1], ct.Cols, false, null);
                else if (stmt is CreateRoutineStmt r) (r.IsFunction ? Funcs : Procs)[r.Name[^1]] = r;
            }
            IsNew = !existed || Tables.Count == 0;
        }

        /// <summary>Runs a T-SQL script whose batches are separated by lines of GO; throws TSqlException on the first error.</summary>
        public void RunScript(string text)
        {
            int k = 0;
            foreach (var (batch, line) in Lexer.SplitBatches(text))
            {
                k++;
                var sink = new ScriptSink();
                sys.ExecuteBatch(batch, Array.Empty<Param>(), sink);
                if (sink.Message != null) throw new TSqlException(sink.Number, $"Batch {k} (line {line}): {sink.Message}");
            }
        }

        public Session NewSession() => new Session(this);

        sealed class ScriptSink : IResultSink
        {
            public string? Message; public int Number;
            public void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object?[]> rows) { }
            public void RowCount(long count) { }
            public void StatementDone() { }
            public void Error(int number, byte severity, string message) { Message ??= message; Number = number; }
            public void ReturnStatus(int status) { }
            public void ReturnValue(Param output) { }
        }
    }

    public sealed class Session : IDisposable
    {
        internal readonly Engine Eng; readonly SqliteConnection cn;
        internal bool NoCount, FmtOnly; internal string DateFormat = "mdy";
        internal object? Identity; internal long RowCount; internal int TranCount, ErrNum; internal string ErrMsg = "";
        internal readonly Dictionary<string, TableDef> Temps = new(StringComparer.OrdinalIgnoreCase);
        Exception? pending; IResultSink sink = null!;

        internal Session(Engine e)
        {
            Eng = e;
            cn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = e.Path, Pooling = false }.ToString());
            cn.Open();
            Register();
            Exec("PRAGMA journal_mode=WAL; PRAGMA synchronous=NORMAL; PRAGMA busy_timeout=10000");
        }

        public void Dispose() => cn.Dispose();

        // ---------------- SQLite access
        internal int Exec(string sql)
        {
            using var c = cn.CreateCommand(); c.CommandText = sql;
            pending = null;
            try { return c.ExecuteNonQuery(); } catch (SqliteException ex) { throw Map(ex); }
        }
        internal List<object?[]> Rows(string sql)
        {
            using var c = cn.CreateCommand(); c.CommandText = sql;
            pending = null;
            var list = new List<object?[]>();
            try
            {
                using var r = c.ExecuteReader();
                while (r.Read()) { var row = new object?[r.FieldCount]; for (int k = 0; k < row.Length; k++) row[k] = Val.Norm(r.GetValue(k)); list.Add(row); }
            }
            catch (SqliteException ex) { throw Map(ex); }
            return list;
        }
        object? Scalar(string sql) { var r = Rows(sql); return r.Count > 0 ? r[0][0] : null; }

        Exception Map(SqliteException ex)
        {
            if (pending != null) { var p = pending; pending = null; return p; }
            var m = ex.Message; int i = m.IndexOf(": '", StringComparison.Ordinal);
            var msg = i >= 0 ? m.Substring(i + 3).TrimEnd('.', '\'') : m;
            string Tail(string pfx) => msg.Substring(msg.IndexOf(pfx, StringComparison.Ordinal) + pfx.Length).Trim();
            if (msg.Contains("no such table:")) return new TSqlException(208, $"Invalid object name '{Tail("no such table:")}'.");
            if (msg.Contains("no such column:")) return new TSqlException(207, $"Invalid column name '{Tail("no such column:").Split('.').Last()}'.");
            if (msg.Contains("NOT NULL constraint failed:"))
            {
                var tc = Tail("NOT NULL constraint failed:").Split('.');
                return new TSqlException(515, $"Cannot insert the value NULL into column '{tc.Last()}', table 'Project_Monitor.dbo.{tc[0]}'; column does not allow nulls. INSERT fails.");
            }
            // Every UNIQUE failure from SQLite is reported as error 2627 naming a PRIMARY KEY
            // constraint 'PK_<table>', even when a UNIQUE column or constraint caused it. The
            // duplicate key value is not included. SQL Server names the constraint that actually
            // failed, calling it a UNIQUE KEY constraint where that applies, and appends the
            // duplicate key value.
            if (msg.Contains("UNIQUE constraint failed:"))
            {
                var t = Tail("UNIQUE constraint failed:").Split('.')[0];
                return new TSqlException(2627, $"Violation of PRIMARY KEY constraint 'PK_{t}'. Cannot insert duplicate key in object 'dbo.{t}'.");
            }
            return new TSqlException(50000, msg);
        }

        void F(string name, Func<object?[], object?> f, bool det = true) =>
            cn.CreateFunction(name, (object?[] a) =>
            {
                for (int k = 0; k < a.Length; k++) a[k] = Val.Norm(a[k]);
                try { return f(a) ?? DBNull.Value; }
                catch (Exception ex) { pending = ex; throw; }
            }, det);

        static long L(object? v) => Convert.ToInt64(Val.Number(v!), System.Globalization.CultureInfo.InvariantCulture);
        static string? S(object? v) => v == null ? null : v as string ?? Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture);

        void Register()
        {
            cn.CreateCollation("TSQL", (a, b) => Val.Cmp(a, b));
            F("tsql_convert", a => Val.Conv(a[0], TT.Parse(a[1] as string), TT.Parse((string)a[2]!)!, a[3] is long st ? (int)st : -1, DateFormat));
            F("tsql_getdate", a => Val.Fmt(a[0] is 1L ? DateTime.UtcNow : DateTime.Now), false);
            F("tsql_dateadd", a => a[1] == null || a[2] == null ? null : Val.Fmt(Val.DateAdd((string)a[0]!, Convert.ToDouble(Val.Number(a[1]!)), Val.AsDate(a[2]!, DateFormat))));
            F("tsql_datediff", a => a[1] == null || a[2] == null ? null : Val.DateDiff((string)a[0]!, Val.AsDate(a[1]!, DateFormat), Val.AsDate(a[2]!, DateFormat)));
            F("tsql_datepart", a => a[1] == null ? null : Val.DatePart((string)a[0]!, Val.AsDate(a[1]!, DateFormat)));
            F("tsql_datename", a => a[1] == null ? null : Val.DateName((string)a[0]!, Val.AsDate(a[1]!, DateFormat)));
            F("tsql_right", a => a[0] == null || a[1] == null ? null : S(a[0]) is var s && L(a[1]) is var n && n >= s!.Length ? s : s!.Substring(s.Length - (int)Math.Max(0, n)));
            F("tsql_replace", a => a[0] == null || a[1] == null || a[2] == null ? null : Val.Replace(S(a[0])!, S(a[1])!, S(a[2])!, a[3] is 1L));
            F("tsql_charindex", a => a[0] == null || a[1] == null ? null : (long)(Val.IndexOf(S(a[1])!, S(a[0])!, (int)Math.Max(1, L(a[2] ?? 1L)) - 1, a[3] is 1L) + 1));
            F("tsql_replicate", a => a[0] == null || a[1] == null || L(a[1]) < 0 ? null : string.Concat(Enumerable.Repeat(S(a[0]), (int)L(a[1]))));
            F("tsql_reverse", a => a[0] == null ? null : new string(S(a[0])!.Reverse().ToArray()));
            F("tsql_stuff", a =>
            {
                if (a[0] == null || a[1] == null || a[2] == null) return null;
                var s = S(a[0])!; int st = (int)L(a[1]) - 1, n = (int)L(a[2]);
                if (st < 0 || st > s.Length || n < 0) return null;
                return s.Substring(0, st) + (S(a[3]) ?? "") + s.Substring(Math.Min(s.Length, st + n));
            });
            F("tsql_str", a => a[0] == null ? null : Convert.ToDouble(Val.Number(a[0]!)).ToString("F" + L(a[2]), System.Globalization.CultureInfo.InvariantCulture) is var r && r.Length > L(a[1]) ? new string('*', (int)L(a[1])) : r.PadLeft((int)L(a[1])));
            F("tsql_round", a =>
            {
                if (a[0] == null || a[1] == null) return null;
                var v = Val.Number(a[0]!); int d = (int)L(a[1]); bool trunc = a[2] is long t && t != 0;
                if (v is long lv && d >= 0) return lv;
                double x = Convert.ToDouble(v), f = Math.Pow(10, d);
                double r = trunc ? Math.Truncate(x * f) / f : d >= 0 ? (double)Math.Round((decimal)x, Math.Min(d, 28), MidpointRounding.AwayFromZero) : Math.Round(x * f, MidpointRounding.AwayFromZero) / f;
                return v is long ? (object)(long)r : r;
            });
            F("tsql_math", a =>
            {
                var fn = (string)a[0]!; var v = a[1] == null ? null : Val.Number(a[1]!);
                if (fn == "PI") return Math.PI;
                if (v == null) return null;
                if (v is long lv && fn is "CEILING" or "FLOOR") return lv;
                double x = Convert.ToDouble(v);
                return fn switch
                {
                    "CEILING" => Math.Ceiling(x), "FLOOR" => Math.Floor(x), "SQRT" => Math.Sqrt(x), "LOG" => Math.Log(x), "LOG10" => Math.Log10(x),
                    "EXP" => Math.Exp(x), "POWER" => a[2] == null ? null : Math.Pow(x, Convert.ToDouble(Val.Number(a[2]!))), _ => null
                };
            });
            F("tsql_arith", a => Val.Arith((string)a[0]!, a[1], a[2]));
            F("tsql_isnumeric", a => Val.IsNumeric(a[0]) ? 1L : 0L);
            F("tsql_isdate", a => { try { return a[0] is string s && s.Trim().Length > 0 && Val.AsDate(s, DateFormat) > DateTime.MinValue ? 1L : 0L; } catch (TSqlException) { return 0L; } });
            F("tsql_newid", a => Guid.NewGuid().ToString().ToUpperInvariant(), false);
            F("tsql_udf", a => CallUdf((string)a[0]!, a.Skip(1).ToArray()), false);
        }

        // ---------------- the API used by the TDS front end
        /// <summary>Runs a SQL batch; parameters come from sp_executesql (empty for a plain batch).</summary>
        public void ExecuteBatch(string sql, IReadOnlyList<Param> parameters, IResultSink sink)
        {
            this.sink = sink; Frame? fr = null;
            try
            {
                var stmts = new Parser(sql).ParseBatch();
                fr = NewFrame(false);
                foreach (var p in parameters)
                {
                    var t = TT.FromParam(p);
                    fr.Vars[ParamName(p.Name)] = new Var { T = t, V = Val.Conv(Val.FromNet(p.Value), null, t, -1, DateFormat) };
                }
                // Any error ends the whole batch here, unless a TRY block catches it. In SQL
                // Server, statement-level errors such as a constraint violation end only that
                // statement by default, and the batch goes on.
                RunList(stmts, fr);
                foreach (var p in parameters)
                    if (p.IsOutput) { var v = fr.Vars[ParamName(p.Name)]; sink.ReturnValue(OutParam(p, v.V, v.T)); }
            }
            catch (Exception ex) { Report(ex); }
            finally { if (fr != null) EndFrame(fr); }
        }

        /// <summary>RPC call of a stored procedure by name; output parameters and the return status go to the sink after it.</summary>
        public void ExecuteProcedure(string name, IReadOnlyList<Param> parameters, IResultSink sink)
        {
            this.sink = sink;
            try
            {
                var pname = SplitName(name)[^1];
                if (pname.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase)) { ExecuteSql(parameters, sink); return; }
                var def = Eng.Procs.TryGetValue(pname, out var d) ? d : throw new TSqlException(2812, $"Could not find stored procedure '{pname}'.");
                var args = parameters.Select(p => (Name: (string?)(p.Name.Length > 0 ? ParamName(p.Name) : null), V: Val.FromNet(p.Value), T: (TT?)TT.FromParam(p), Out: p.IsOutput, Default: p.IsDefault)).ToList();
                int status = CallProc(def, args, out var outs);
                foreach (var (k, v, t) in outs) sink.ReturnValue(OutParam(parameters[k], v, t));
                sink.ReturnStatus(status);
            }
            catch (Exception ex) { Report(ex); }
        }

        void ExecuteSql(IReadOnlyList<Param> ps, IResultSink sink)
        {
            var stmt = ps.Count > 0 ? Val.Norm(ps[0].Value) as string : null;
            if (stmt == null) throw new TSqlException(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
            var defs = ps.Count > 1 ? Val.Norm(ps[1].Value) as string : null;
            var declared = string.IsNullOrWhiteSpace(defs) ? new List<ParamDef>()
                : ((CreateRoutineStmt)new Parser("CREATE PROCEDURE p " + defs + " AS RETURN").ParseBatch()[0]).Params;
            var rest = ps.Skip(2).Select((p, k) =>
            {
                var dp = p.Name.Length > 0 ? declared.FirstOrDefault(x => x.Name.Equals(ParamName(p.Name), StringComparison.OrdinalIgnoreCase)) : k < declared.Count ? declared[k] : null;
                if (dp == null) return p;
                return new Param { Name = dp.Name, Kind = dp.T.K, Length = dp.T.Len, Precision = dp.T.P, Scale = dp.T.S, Value = p.Value, IsOutput = p.IsOutput };
            }).ToList();
            ExecuteBatch(stmt, rest, sink);
            sink.ReturnStatus(0);
        }

        /// <summary>Rows for SqlBulkCopy (columns in order); throws TSqlException on an error.</summary>
        public void BulkInsert(string table, IReadOnlyList<string> columns, IEnumerable<object?[]> rows)
        {
            var td = Table(SplitName(table), new Frame());
            var cols = columns.Select(n => td.Col(SplitName(n)[^1]) ?? throw new TSqlException(207, $"Invalid column name '{n}'.")).ToList();
            var keep = Enumerable.Range(0, cols.Count).Where(k => !cols[k].Identity).ToList();
            using var c = cn.CreateCommand();
            c.CommandText = $"INSERT INTO {td.Sql} ({string.Join(", ", keep.Select(k => Emitter.Q(cols[k].Name)))}) VALUES ({string.Join(", ", keep.Select(k => "$p" + k))})";
            foreach (var k in keep) c.Parameters.Add(new SqliteParameter("$p" + k, null));
            Exec("BEGIN");
            try
            {
                foreach (var row in rows)
                {
                    foreach (var k in keep) c.Parameters["$p" + k].Value = Val.Conv(Val.FromNet(k < row.Length ? row[k] : null), null, cols[k].T, -1, DateFormat) ?? DBNull.Value;
                    pending = null;
                    try { c.ExecuteNonQuery(); } catch (SqliteException ex) { throw Map(ex); }
                }
                Exec("COMMIT");
            }
            catch { Exec("ROLLBACK"); throw; }
        }

        /// <summary>Column names and types of a table (for SqlBulkCopy's metadata); throws TSqlException if there is none.</summary>
        public IReadOnlyList<ColumnInfo> DescribeTable(string table) =>
            Table(SplitName(table), new Frame()).Cols.Select(c => c.T.Column(c.Name, !c.NotNull)).ToList();

        // ---------------- names and objects
        static string ParamName(string n) => n.StartsWith("@") ? n : "@" + n;

        internal static List<string> SplitName(string s)
        {
            var parts = new List<string>(); var sb = new StringBuilder(); char close = '\0';
            foreach (var c in s.Trim())
            {
                if (close != '\0') { if (c == close) close = '\0'; else sb.Append(c); }
                else if (c == '[') close = ']';
                else if (c == '"') close = '"';
                else if (c == '.') { parts.Add(sb.ToString()); sb.Clear(); }
                else sb.Append(c);
            }
            parts.Add(sb.ToString());
            return parts;
        }

        internal TableDef Table(List<string> parts, Frame fr)
        {
            var n = parts[^1];
            if (n.StartsWith("@"))
                return fr.Find(n)?.Table ?? throw new TSqlException(1087, $"Must declare the table variable \"{n}\".");
            if (n.StartsWith("#") ? Temps.TryGetValue(n, out var t) : Eng.Tables.TryGetValue(n, out t)) return t;
            throw new TSqlException(208, $"Invalid object name '{string.Join(".", parts)}'.");
        }

        /// <summary>
        /// In this stub the id is computed from the hash of the upper-cased name and is given only
        /// for tables, temp tables, procedures and functions. SQL Server instead returns the
        /// object_id its catalog assigned, and also resolves other object kinds.
        /// </summary>
        internal long? ObjectId(string? name)
        {
            if (name == null) return null;
            var n = SplitName(name)[^1];
            bool found = n.StartsWith("#") ? Temps.ContainsKey(n) : Eng.Tables.ContainsKey(n) || Eng.Procs.ContainsKey(n) || Eng.Funcs.ContainsKey(n);
            return found ? 1 + Math.Abs((long)n.ToUpperInvariant().GetHashCode()) % (int.MaxValue - 1) : null;
        }

        internal TableDef TableFrom(string name, List<ColDef> cols, bool temp, string? sqlName) => new TableDef
        {
            Name = name, Cols = cols, Temp = temp, Sql = (temp ? "temp." : "main.") + Emitter.Q(sqlName ?? name),
            Seed = cols.FirstOrDefault(c => c.Identity)?.Seed ?? 1
        };

        TableDef CreateTable(string name, List<ColDef> cols, List<string> pk, List<List<string>> uniques, bool temp, string? sqlName, Frame fr)
        {
            var td = TableFrom(name, cols, temp, sqlName);
            var em = new Emitter(this, fr);
            var id = td.Identity;
            if (cols.GroupBy(c => c.Name, StringComparer.OrdinalIgnoreCase).FirstOrDefault(g => g.Count() > 1) is { } dup)
                throw new TSqlException(2705, $"Column names in each table must be unique. Column name '{dup.Key}' in table '{name}' is specified more than once.");
            var keys = pk.Count > 0 ? pk : cols.Where(c => c.PrimaryKey).Select(c => c.Name).ToList();
            var defs = cols.Select(c =>
            {
                var aff = c.T.IsInt || c == id ? "INTEGER" : c.T.IsNum ? "REAL" : c.T.K == SqlKind.VarBinary ? "BLOB" : "TEXT";
                var sb = new StringBuilder(Emitter.Q(c.Name) + " " + aff);
                if (c == id) sb.Append(" PRIMARY KEY AUTOINCREMENT");
                if (c.T.IsStr) sb.Append(" COLLATE TSQL");
                if (c.NotNull) sb.Append(" NOT NULL");
                if (c.Default != null) sb.Append(" DEFAULT (").Append(em.Default(c.Default, c.T)).Append(')');
                if (c.Unique) sb.Append(" UNIQUE");
                return sb.ToString();
            }).ToList();
            if (keys.Count > 0 && !(id != null && keys.Count == 1 && keys[0].Equals(id.Name, StringComparison.OrdinalIgnoreCase)))
                defs.Add((id != null ? "UNIQUE (" : "PRIMARY KEY (") + string.Join(", ", keys.Select(Emitter.Q)) + ")");
            foreach (var u in uniques) defs.Add("UNIQUE (" + string.Join(", ", u.Select(Emitter.Q)) + ")");
            Exec($"CREATE {(temp ? "TEMP " : "")}TABLE {td.Sql} ({string.Join(", ", defs)})");
            if (id != null && td.Seed != 1) Exec($"INSERT INTO {(temp ? "temp" : "main")}.sqlite_sequence (name, seq) VALUES ({Val.Literal(sqlName ?? name)}, {td.Seed - 1})");
            return td;
        }

        // ---------------- frames, procedures, functions
        Frame NewFrame(bool proc) => new Frame { Id = ++Eng.FrameSeq, IsProc = proc };

        void EndFrame(Frame fr)
        {
            try
            {
                foreach (var t in fr.TableVars) Exec($"DROP TABLE IF EXISTS {t.Sql}");
                foreach (var n in fr.Temps) if (Temps.Remove(n, out var t)) Exec($"DROP TABLE IF EXISTS {t.Sql}");
            }
            catch (Exception) { }
        }

        int CallProc(CreateRoutineStmt def, List<(string? Name, object? V, TT? T, bool Out, bool Default)> args, out List<(int Arg, object? V, TT T)> outs)
        {
            var fr = NewFrame(true); bool saved = NoCount; var pname = def.Name[^1];
            outs = new();
            try
            {
                var bound = new Dictionary<ParamDef, int>(); int pos = 0; bool named = false;
                for (int k = 0; k < args.Count; k++)
                {
                    ParamDef p;
                    if (args[k].Name == null)
                    {
                        if (named) throw new TSqlException(119, $"Must pass parameter number {k + 1} and subsequent parameters as '@name = value'. After the form '@name = value' has been used, all subsequent parameters must be passed in the form '@name = value'.");
                        if (pos >= def.Params.Count) throw new TSqlException(8144, $"Procedure or function {pname} has too many arguments specified.");
                        p = def.Params[pos++];
                    }
                    else
                    {
                        named = true;
                        p = def.Params.FirstOrDefault(x => x.Name.Equals(args[k].Name, StringComparison.OrdinalIgnoreCase))
                            ?? throw new TSqlException(8145, $"{args[k].Name} is not a parameter for procedure {pname}.");
                    }
                    bound[p] = k;
                }
                foreach (var p in def.Params)
                {
                    object? v;
                    if (bound.TryGetValue(p, out var k) && !args[k].Default) v = Val.Conv(args[k].V, args[k].T, p.T, -1, DateFormat);
                    else if (p.Default != null) { var (dv, dt) = Eval(p.Default, fr); v = Val.Conv(dv, dt, p.T, -1, DateFormat); }
                    else throw new TSqlException(201, $"Procedure or function '{pname}' expects parameter '{p.Name}', which was not supplied.");
                    fr.Vars[p.Name] = new Var { T = p.T, V = v };
                }
                RunList(def.Body, fr);
                foreach (var p in def.Params)
                    if (p.Output && bound.TryGetValue(p, out var k) && args[k].Out) outs.Add((k, fr.Vars[p.Name].V, p.T));
                return fr.Ret == null ? 0 : (int)(long)Val.Conv(fr.Ret, fr.RetT, TT.Int, -1, DateFormat)!;
            }
            finally { NoCount = saved; EndFrame(fr); }
        }

        object? CallUdf(string name, object?[] args)
        {
            var def = Eng.Funcs[name]; var fr = NewFrame(true);
            try
            {
                for (int k = 0; k < def.Params.Count; k++)
                    fr.Vars[def.Params[k].Name] = new Var { T = def.Params[k].T, V = Val.Conv(k < args.Length ? args[k] : null, null, def.Params[k].T, -1, DateFormat) };
                RunList(def.Body, fr);
                return Val.Conv(fr.Ret, fr.RetT, def.Returns!, -1, DateFormat);
            }
            finally { EndFrame(fr); }
        }

        Param OutParam(Param caller, object? v, TT from)
        {
            var t = TT.FromParam(caller);
            var cv = Val.Conv(v, from, t, -1, DateFormat);
            return new Param { Name = caller.Name, Kind = caller.Kind, Length = caller.Length, Precision = caller.Precision, Scale = caller.Scale, IsOutput = true, Value = Val.ToNet(cv, t) };
        }

        /// <summary>
        /// Each error is sent at severity 16, whatever its number or a RAISERROR severity. SQL
        /// Server reports each error with its own severity.
        /// </summary>
        void Report(Exception ex)
        {
            var (n, m) = ErrorOf(ex);
            ErrNum = n; ErrMsg = m;
            sink.Error(n, 16, m);
        }
        static (int, string) ErrorOf(Exception ex) => ex switch
        {
            TSqlException t => (t.Number, t.Message),
            SqliteException s => (50000, s.Message),
            _ => (50000, ex.GetType().Name + ": " + ex.Message)
        };

        // ---------------- the interpreter
        Flow RunList(List<Stmt> list, Frame fr)
        {
            foreach (var s in list) { var f = Run(s, fr); if (f != Flow.Next) return f; }
            return Flow.Next;
        }

        internal (object?, TT?) Eval(Expr e, Frame fr)
        {
            var x = new Emitter(this, fr).X(e, null);
            return x.Const ? (x.V, x.T) : (Scalar("SELECT " + x.S), x.T);
        }
        bool Cond(Expr e, Frame fr) => Scalar($"SELECT CASE WHEN {new Emitter(this, fr).X(e, null).S} THEN 1 ELSE 0 END") is 1L;

        void Done(long n) { RowCount = n; if (NoCount) sink.StatementDone(); else sink.RowCount(n); }

        Flow Run(Stmt s, Frame fr)
        {
            switch (s)
            {
                case SelectStmt ss: RunSelect(ss.Q, fr); break;
                case InsertStmt ins:
                    {
                        var td = Table(ins.Table, fr);
                        if (ins.Exec != null) { InsertExec(ins, td, fr); break; }
                        var sql = new Emitter(this, fr).Insert(ins, td, out var ident);
                        if (FmtOnly) break;
                        int n = Exec(sql);
                        if (ident && n > 0) Identity = fr.ScopeIdentity = Scalar("SELECT last_insert_rowid()");
                        Done(n); break;
                    }
                case UpdateStmt up: { var sql = new Emitter(this, fr).Update(up); if (!FmtOnly) Done(Exec(sql)); break; }
                case DeleteStmt de: { var sql = new Emitter(this, fr).Delete(de); if (!FmtOnly) Done(Exec(sql)); break; }
                case DeclareStmt d:
                    foreach (var v in d.Vars)
                    {
                        if (fr.Vars.ContainsKey(v.Name)) throw new TSqlException(134, $"The variable name '{v.Name}' has already been declared. Variable names must be unique within a query batch or stored procedure.");
                        if (v.TableCols != null)
                        {
                            var td = CreateTable(v.Name, v.TableCols, v.Keys.FirstOrDefault() ?? new List<string>(), v.Keys.Skip(1).ToList(), true, $"{v.Name}_{fr.Id}", fr);
                            fr.TableVars.Add(td); fr.Vars[v.Name] = new Var { T = TT.Int, Table = td };
                        }
                        else
                        {
                            object? val = null;
                            if (v.Init != null) { var (iv, it) = Eval(v.Init, fr); val = Val.Conv(iv, it, v.T!, -1, DateFormat); }
                            fr.Vars[v.Name] = new Var { T = v.T!, V = val };
                        }
                    }
                    break;
                case SetVarStmt sv:
                    {
                        var v = fr.Find(sv.Name);
                        if (v == null || v.Table != null) throw new TSqlException(137, $"Must declare the scalar variable \"{sv.Name}\".");
                        var e = sv.Op == "=" ? sv.E : new Bin(sv.Op[..1], new VarRef(sv.Name), sv.E);
                        var (val, t) = Eval(e, fr);
                        v.V = Val.Conv(val, t, v.T, -1, DateFormat);
                        break;
                    }
                case SetOptStmt so: SetOption(so.Words, fr); break;
                case IfStmt i:
                    if (Cond(i.Cond, fr)) return Run(i.Then, fr);
                    if (i.Else != null) return Run(i.Else, fr);
                    break;
                case WhileStmt w:
                    while (Cond(w.Cond, fr))
                    {
                        var f = Run(w.Body, fr);
                        if (f == Flow.Break) break;
                        if (f == Flow.Return) return f;
                    }
                    break;
                case BlockStmt b: return RunList(b.Body, fr);
                case TryStmt t:
                    try { return RunList(t.Try, fr); }
                    catch (Exception ex) { (ErrNum, ErrMsg) = ErrorOf(ex); return RunList(t.Catch, fr); }
                case ReturnStmt r:
                    if (r.E != null) (fr.Ret, fr.RetT) = Eval(r.E, fr);
                    return Flow.Return;
                case FlowStmt fs: return fs.Kind == "BREAK" ? Flow.Break : Flow.Continue;
                case ExecStmt ex: RunExec(ex, fr, null); break;
                // PRINT is parsed and dropped in this stub, so the client gets no message. SQL
                // Server sends the text to the client as an informational message.
                case PrintStmt: break;
                case RaiseStmt rs:
                    {
                        var msg = Convert.ToString(Eval(rs.Msg, fr).Item1) ?? "";
                        long sev = rs.Severity != null ? Convert.ToInt64(Eval(rs.Severity, fr).Item1 ?? 16L) : 16;
                        // RAISERROR with severity below 11 does nothing here. SQL Server sends
                        // such a message to the client as information, without an error.
                        if (sev >= 11) throw new TSqlException(rs.Number, msg);
                        break;
                    }
                // Only @@TRANCOUNT bookkeeping happens here; no SQLite transaction is opened, so
                // ROLLBACK undoes no changes. SQL Server rolls back all work done since the
                // outermost BEGIN TRAN.
                case TranStmt tr:
                    if (tr.Kind == "BEGIN") TranCount++;
                    else if (tr.Kind == "COMMIT") TranCount = Math.Max(0, TranCount - 1);
                    else if (tr.Kind == "ROLLBACK") TranCount = 0;
                    break;
                case NoopStmt: break;
                case CreateTableStmt ct:
                    {
                        var name = ct.Name[^1]; bool temp = name.StartsWith("#");
                        if (temp ? Temps.ContainsKey(name) : Eng.Tables.ContainsKey(name) || Eng.Procs.ContainsKey(name) || Eng.Funcs.ContainsKey(name))
                            throw new TSqlException(2714, $"There is already an object named '{name}' in the database.");
                        var td = CreateTable(name, ct.Cols, ct.PKey, ct.Uniques, temp, null, fr);
                        if (temp) { Temps[name] = td; if (fr.IsProc) fr.Temps.Add(name); }
                        else { Eng.Tables[name] = td; Catalog(name, "U", ct.Text); }
                        break;
                    }
                case CreateRoutineStmt cr:
                    {
                        var name = cr.Name[^1]; var dict = cr.IsFunction ? Eng.Funcs : Eng.Procs;
                        if (!cr.Alter && (dict.ContainsKey(name) || Eng.Tables.ContainsKey(name)))
                            throw new TSqlException(2714, $"There is already an object named '{name}' in the database.");
                        if (cr.Alter && !dict.ContainsKey(name) && !cr.Text.TrimStart().StartsWith("CREATE", StringComparison.OrdinalIgnoreCase))
                            throw new TSqlException(208, $"Invalid object name '{name}'.");
                        dict[name] = cr; Catalog(name, cr.IsFunction ? "FN" : "P", cr.Text);
                        break;
                    }
                case DropStmt dr: Drop(dr, fr); break;
                case TruncateStmt tt:
                    {
                        var td = Table(tt.Table, fr);
                        Exec($"DELETE FROM {td.Sql}");
                        if (td.Identity != null)
                        {
                            var schema = td.Temp ? "temp" : "main"; var raw = td.Sql.Substring(schema.Length + 1).Trim('"').Replace("\"\"", "\"");
                            Exec($"DELETE FROM {schema}.sqlite_sequence WHERE name = {Val.Literal(raw)}");
                            if (td.Seed != 1) Exec($"INSERT INTO {schema}.sqlite_sequence (name, seq) VALUES ({Val.Literal(raw)}, {td.Seed - 1})");
                        }
                        break;
                    }
            }
            return Flow.Next;
        }

        void Catalog(string name, string type, string text) =>
            Exec($"INSERT OR REPLACE INTO main.__tsql_catalog (name, type, text) VALUES ({Val.Literal(name)}, {Val.Literal(type)}, {Val.Literal(text)})");

        void Drop(DropStmt d, Frame fr)
        {
            foreach (var parts in d.Names)
            {
                var name = parts[^1];
                switch (d.Kind)
                {
                    case "TABLE":
                        if (name.StartsWith("#") ? Temps.Remove(name, out var t) : Eng.Tables.Remove(name, out t))
                        {
                            Exec($"DROP TABLE {t!.Sql}");
                            if (!t.Temp) Exec($"DELETE FROM main.__tsql_catalog WHERE name = {Val.Literal(name)}");
                        }
                        else if (!d.IfExists) throw new TSqlException(3701, $"Cannot drop the table '{name}', because it does not exist or you do not have permission.");
                        break;
                    case "PROCEDURE": case "FUNCTION":
                        if ((d.Kind == "FUNCTION" ? Eng.Funcs : Eng.Procs).Remove(name)) Exec($"DELETE FROM main.__tsql_catalog WHERE name = {Val.Literal(name)}");
                        else if (!d.IfExists) throw new TSqlException(3701, $"Cannot drop the {d.Kind.ToLowerInvariant()} '{name}', because it does not exist or you do not have permission.");
                        break;
                    // DROP INDEX, VIEW and STATISTICS are accepted and do nothing in this stub,
                    // even for names that do not exist. SQL Server drops the object, or raises an
                    // error if it is missing.
                    case "INDEX": case "VIEW": case "STATISTICS": break;
                    default: throw new TSqlException(102, $"Incorrect syntax near '{d.Kind}'.");
                }
            }
        }

        void SetOption(List<string> w, Frame fr)
        {
            var on = w[^1] == "ON";
            switch (w[0])
            {
                case "NOCOUNT": NoCount = on; break;
                case "FMTONLY": FmtOnly = on; break;
                case "DATEFORMAT":
                    {
                        var v = w[1].StartsWith("@") ? Convert.ToString(fr.Find(w[1])?.V) ?? "mdy" : w[1];
                        DateFormat = v.ToLowerInvariant();
                        break;
                    }
                // SET IDENTITY_INSERT only checks that the table exists; the ON or OFF setting is
                // not recorded anywhere. In SQL Server it allows explicit values for the identity
                // column while it is ON.
                case "IDENTITY_INSERT": Table(new List<string> { w[1] }, fr); break;
            }
        }

        void RunSelect(Query q, Frame fr)
        {
            var em = new Emitter(this, fr);
            if (q is Select s && s.Items.Any(it => it.AssignVar != null))
            {
                if (s.Items.Any(it => it.AssignVar == null)) throw new TSqlException(141, "A SELECT statement that assigns a value to a variable must not be combined with data-retrieval operations.");
                var (sql, outs) = em.Query(q, null);
                var rows = Rows(sql);
                if (rows.Count > 0)
                    for (int k = 0; k < outs.Count; k++)
                    {
                        var v = fr.Find(outs[k].Assign!);
                        if (v == null || v.Table != null) throw new TSqlException(137, $"Must declare the scalar variable \"{outs[k].Assign}\".");
                        v.V = Val.Conv(rows[^1][k], outs[k].T, v.T, -1, DateFormat);
                    }
                RowCount = rows.Count;
                return;
            }
            if (q is Select { Into: not null } si)
            {
                var into = si.Into; si.Into = null;
                try
                {
                    var (sql, outs) = em.Query(q, null);
                    var name = into[^1]; bool temp = name.StartsWith("#");
                    if (temp ? Temps.ContainsKey(name) : Eng.Tables.ContainsKey(name)) throw new TSqlException(2714, $"There is already an object named '{name}' in the database.");
                    var cols = outs.Select((o, k) => new ColDef { Name = o.Name.Length > 0 ? o.Name : "__c" + k, T = o.T ?? TT.NVarChar }).ToList();
                    var td = CreateTable(name, cols, new List<string>(), new List<List<string>>(), temp, null, fr);
                    if (temp) { Temps[name] = td; if (fr.IsProc) fr.Temps.Add(name); }
                    else
                    {
                        Eng.Tables[name] = td;
                        Catalog(name, "U", $"CREATE TABLE {Emitter.Q(name)} ({string.Join(", ", cols.Select(c => $"[{c.Name}] {c.T}"))})");
                    }
                    Done(Exec($"INSERT INTO {td.Sql} ({string.Join(", ", cols.Select(c => Emitter.Q(c.Name)))}) {sql}"));
                }
                finally { si.Into = into; }
                return;
            }
            var (qsql, qouts) = em.Query(q, null);
            var data = FmtOnly ? new List<object?[]>() : Rows(qsql);
            var types = qouts.Select((o, k) => o.T ?? Infer(data.Select(r => r[k]))).ToList();
            var colsInfo = qouts.Select((o, k) => types[k].Column(o.Name, !o.NotNull)).ToList();
            foreach (var r in data) for (int k = 0; k < r.Length; k++) r[k] = Val.ToNet(r[k], types[k]);
            sink.ResultSet(colsInfo, data);   // the sink counts the rows itself: no RowCount follows
            RowCount = data.Count;
        }

        static TT Infer(IEnumerable<object?> vals)
        {
            bool d = false, s = false, b = false, big = false; int len = 1;
            foreach (var v in vals)
                switch (v)
                {
                    case long l: if (l < int.MinValue || l > int.MaxValue) big = true; break;
                    case double: d = true; break;
                    case string str: s = true; len = Math.Max(len, str.Length); break;
                    case byte[]: b = true; break;
                }
            return s ? new TT(SqlKind.NVarChar, len > 4000 ? -1 : Math.Max(len, 30)) : b ? new TT(SqlKind.VarBinary, -1) : d ? TT.Float : big ? TT.BigInt : TT.Int;
        }

        void RunExec(ExecStmt e, Frame fr, IResultSink? capture)
        {
            var saved = sink;
            if (capture != null) sink = capture;
            try
            {
                if (e.Dynamic != null)
                {
                    var sql = Convert.ToString(Eval(e.Dynamic, fr).Item1) ?? "";
                    // The frame for EXEC of a string is not a procedure frame, so #temp tables
                    // created inside it stay in the session after it ends. SQL Server drops temp
                    // tables created in dynamic SQL when that EXEC finishes.
                    var dfr = NewFrame(false);
                    try { RunList(new Parser(sql).ParseBatch(), dfr); } finally { EndFrame(dfr); }
                    return;
                }
                var pname = e.Proc![^1];
                var args = e.Args.Select(a =>
                {
                    if (a.Default) return (Name: a.Name, V: (object?)null, T: (TT?)null, Out: a.Output, Default: true);
                    var (v, t) = Eval(a.E!, fr);
                    if (a.Output && a.E is not VarRef) throw new TSqlException(179, "Cannot use the OUTPUT option when passing a constant to a stored procedure.");
                    return (Name: a.Name, V: v, T: t, Out: a.Output, Default: false);
                }).ToList();
                if (pname.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase))
                {
                    var ps = args.Select((a, k) => new Param { Name = a.Name ?? "", Kind = a.T?.K ?? SqlKind.NVarChar, Length = a.T?.Len ?? 0, Precision = a.T?.P ?? 0, Scale = a.T?.S ?? 0, Value = a.T != null ? Val.ToNet(a.V, a.T) : a.V, IsOutput = a.Out }).ToList();
                    var dfr = NewFrame(false);
                    try
                    {
                        var stmt = (string?)args.ElementAtOrDefault(0).V ?? throw new TSqlException(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
                        var defs = args.Count > 1 ? (string?)args[1].V : null;
                        var declared = string.IsNullOrWhiteSpace(defs) ? new List<ParamDef>() : ((CreateRoutineStmt)new Parser("CREATE PROCEDURE p " + defs + " AS RETURN").ParseBatch()[0]).Params;
                        for (int k = 2; k < args.Count; k++)
                        {
                            var dp = args[k].Name != null ? declared.FirstOrDefault(x => x.Name.Equals(args[k].Name, StringComparison.OrdinalIgnoreCase)) : declared.ElementAtOrDefault(k - 2);
                            if (dp == null) throw new TSqlException(8145, $"{args[k].Name} is not a parameter for procedure sp_executesql.");
                            dfr.Vars[dp.Name] = new Var { T = dp.T, V = Val.Conv(args[k].V, args[k].T, dp.T, -1, DateFormat) };
                        }
                        RunList(new Parser(stmt).ParseBatch(), dfr);
                        for (int k = 2; k < args.Count; k++)
                            if (args[k].Out && e.Args[k].E is VarRef vr && dfr.Vars.TryGetValue(args[k].Name ?? declared[k - 2].Name, out var ov))
                                Assign(vr.Name, ov.V, ov.T, fr);
                    }
                    finally { EndFrame(dfr); }
                    return;
                }
                var def = Eng.Procs.TryGetValue(pname, out var d) ? d : throw new TSqlException(2812, $"Could not find stored procedure '{pname}'.");
                int status = CallProc(def, args, out var outs);
                foreach (var (k, v, t) in outs) Assign(((VarRef)e.Args[k].E!).Name, v, t, fr);
                if (e.RetVar != null) Assign(e.RetVar, (long)status, TT.Int, fr);
            }
            finally { sink = saved; }
        }

        void Assign(string name, object? v, TT? t, Frame fr)
        {
            var var = fr.Find(name);
            if (var == null || var.Table != null) throw new TSqlException(137, $"Must declare the scalar variable \"{name}\".");
            var.V = Val.Conv(v, t, var.T, -1, DateFormat);
        }

        void InsertExec(InsertStmt ins, TableDef td, Frame fr)
        {
            var cap = new CaptureSink();
            RunExec(ins.Exec!, fr, cap);
            var cols = (ins.Cols ?? td.Cols.Where(c => !c.Identity).Select(c => c.Name).ToList()).Select(n => td.Col(n) ?? throw new TSqlException(207, $"Invalid column name '{n}'.")).ToList();
            long n = 0;
            foreach (var row in cap.Rows)
            {
                if (row.Length != cols.Count) throw new TSqlException(213, "Column name or number of supplied values does not match table definition.");
                Exec($"INSERT INTO {td.Sql} ({string.Join(", ", cols.Select(c => Emitter.Q(c.Name)))}) VALUES ({string.Join(", ", row.Select((v, k) => Val.Literal(Val.Conv(Val.FromNet(v), null, cols[k].T, -1, DateFormat))))})");
                n++;
            }
            if (td.Identity != null && n > 0) Identity = fr.ScopeIdentity = Scalar("SELECT last_insert_rowid()");
            Done(n);
        }

        sealed class CaptureSink : IResultSink
        {
            public List<object?[]> Rows = new();
            public void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object?[]> rows) => Rows.AddRange(rows);
            public void RowCount(long count) { }
            public void StatementDone() { }
            public void Error(int number, byte severity, string message) => throw new TSqlException(number, message);
            public void ReturnStatus(int status) { }
            public void ReturnValue(Param output) { }
        }
    }
}
