// SQL Server stand-in, TDS front end: one client connection (MS-TDS 7.4 as spoken by System.Data.SqlClient).
// Packets, PRELOGIN, LOGIN7, SQL batches, RPC calls, attention, and the three steps of SqlBulkCopy.
// It checks no user name or password: any login is accepted. No TLS: PRELOGIN answers "encryption not supported".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;

namespace SqlServerStandIn
{
    sealed class TdsConnection
    {
        /// <summary>All engine calls of all connections run under this lock.</summary>
        static readonly object EngineLock = new object();
        const string DatabaseName = "Project_Monitor";
        const byte PktBatch = 1, PktRpc = 3, PktReply = 4, PktAttention = 6, PktBulk = 7, PktTxn = 14, PktLogin = 16, PktPrelogin = 18;

        readonly TcpClient client;
        readonly Stream net;
        readonly Engine engine;
        readonly ushort spid;
        int packetSize = 4096;
        Session? session;
        string? bulkTable;                 // table named by the last "insert bulk", for the BULKLOAD that follows
        readonly Dictionary<int, (string sql, string decl)> prepared = new Dictionary<int, (string, string)>();
        int nextHandle = 1;

        public TdsConnection(TcpClient client, Engine engine, ushort spid)
        {
            this.client = client; this.engine = engine; this.spid = spid;
            net = client.GetStream();
        }

        public void Run()
        {
            try
            {
                while (ReadMessage(out byte type, out byte status, out byte[] data))
                {
                    var reply = new TdsBuf();
                    if ((status & 0x18) != 0 && session != null) ResetSession(reply); // RESETCONNECTION(SKIPTRAN): pooled connection reused
                    switch (type)
                    {
                        case PktPrelogin: Send(PreloginReply()); continue;
                        case PktLogin: Login(data); continue;
                        case PktBatch: SqlBatch(data, reply); break;
                        case PktRpc: Rpc(data, reply); break;
                        case PktBulk: BulkLoad(data, reply); break;
                        case PktAttention: TdsSink.WriteDoneToken(reply, TdsSink.DoneAttn); break;
                        // Every transaction manager request, commit and rollback included, gets
                        // this error and no transaction is begun; real SQL Server carries these
                        // requests out.
                        case PktTxn:
                            var sink = new TdsSink(reply, null, ServerName);
                            sink.Error(40000, 16, "Transactions (BeginTransaction) are not supported by this SQL Server stand-in.");
                            sink.Finish(false);
                            break;
                        default: throw new InvalidDataException($"unexpected TDS packet type {type}");
                    }
                    Send(reply.ToArray());
                }
            }
            catch (Exception e) when (e is IOException or SocketException or InvalidDataException or ObjectDisposedException)
            {
                if (e is InvalidDataException) Console.Error.WriteLine($"spid {spid}: {e.Message}");
            }
            catch (Exception e) { Console.Error.WriteLine($"spid {spid}: {e}"); }
            finally
            {
                if (session != null) lock (EngineLock) session.Dispose();
                client.Close();
            }
        }

        static string ServerName => Environment.MachineName;
        static readonly bool Trace = Environment.GetEnvironmentVariable("SQLSERVER_TRACE") == "1";
        void Log(string what) { if (Trace) Console.Error.WriteLine($"spid {spid}: {what}"); }

        // ---- packets ----

        bool ReadFull(byte[] buf, int n)
        {
            for (int off = 0; off < n;)
            {
                int k = net.Read(buf, off, n - off);
                if (k <= 0) return false;
                off += k;
            }
            return true;
        }

        /// <summary>Reads one message (one or more packets up to END OF MESSAGE).</summary>
        bool ReadMessage(out byte type, out byte status, out byte[] data)
        {
            var ms = new MemoryStream(); var hdr = new byte[8];
            type = 0; status = 0; data = Array.Empty<byte>();
            for (bool first = true; ; first = false)
            {
                if (!ReadFull(hdr, 8)) return false;
                if (first) { type = hdr[0]; status = hdr[1]; }
                int len = hdr[2] << 8 | hdr[3];
                if (len < 8) throw new InvalidDataException("bad TDS packet length");
                var body = new byte[len - 8];
                if (!ReadFull(body, body.Length)) return false;
                if (hdr[0] == PktAttention && !first) { type = PktAttention; status = hdr[1]; ms.SetLength(0); } // cancel while sending
                ms.Write(body);
                if ((hdr[1] & 1) != 0) break;
            }
            data = ms.ToArray();
            return true;
        }

        /// <summary>Sends a reply message, split into packets of the negotiated size.</summary>
        void Send(byte[] data)
        {
            int max = packetSize - 8, off = 0; byte id = 1;
            var pkt = new byte[packetSize];
            do
            {
                int n = Math.Min(max, data.Length - off);
                bool last = off + n >= data.Length;
                pkt[0] = PktReply; pkt[1] = (byte)(last ? 1 : 0);
                pkt[2] = (byte)((n + 8) >> 8); pkt[3] = (byte)(n + 8);
                pkt[4] = (byte)(spid >> 8); pkt[5] = (byte)spid; pkt[6] = id++; pkt[7] = 0;
                Buffer.BlockCopy(data, off, pkt, 8, n);
                net.Write(pkt, 0, n + 8);
                off += n;
            } while (off < data.Length);
            net.Flush();
        }

        // ---- PRELOGIN and LOGIN7 ----

        static byte[] PreloginReply()
        {
            // options: VERSION, ENCRYPTION, INSTOPT, THREADID, MARS; then the data
            var opts = new (byte token, byte[] value)[]
            {
                (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), // 15.0.2000
                (1, new byte[] { 2 }),                        // ENCRYPT_NOT_SUP: the connection stays plain
                (2, new byte[] { 0 }),
                (3, Array.Empty<byte>()),
                (4, new byte[] { 0 }),                        // no MARS
            };
            var w = new TdsBuf();
            int off = opts.Length * 5 + 1;
            foreach (var (token, value) in opts)
            {
                w.U8(token); w.U8(off >> 8); w.U8(off); w.U8(value.Length >> 8); w.U8(value.Length);
                off += value.Length;
            }
            w.U8(0xFF);
            foreach (var (_, value) in opts) w.Raw(value);
            return w.ToArray();
        }

        void Login(byte[] d)
        {
            // LOGIN7: the requested packet size is at offset 8; user, password and database are not checked.
            int asked = BitConverter.ToInt32(d, 8);
            int size = asked is >= 512 and <= 32767 ? asked : 4096;
            lock (EngineLock) session = engine.NewSession();
            var w = new TdsBuf();
            // The login reply always names this fixed database, whatever database the LOGIN7 asked
            // for; real SQL Server switches to the requested database, or fails the login if it
            // cannot open it.
            EnvChange(w, 1, DatabaseName, "master");
            EnvChange(w, 2, "us_english", "");
            w.U8(0xE3); w.U16(3 + TdsTypes.Collation.Length); w.U8(7); w.U8(TdsTypes.Collation.Length); w.Raw(TdsTypes.Collation); w.U8(0);
            EnvChange(w, 4, size.ToString(), packetSize.ToString());
            var ack = new TdsBuf();
            ack.U8(1); ack.Raw(new byte[] { 0x74, 0x00, 0x00, 0x04 }); // TDS 7.4, big-endian
            ack.BVar("Microsoft SQL Server"); ack.Raw(new byte[] { 15, 0, 0x07, 0xD0 });
            w.U8(0xAD); w.U16((int)ack.Length); w.Raw(ack.ToArray());
            TdsSink.WriteDoneToken(w, 0);
            Send(w.ToArray());
            packetSize = size;
        }

        static void EnvChange(TdsBuf w, int type, string newValue, string oldValue)
        {
            w.U8(0xE3); w.U16(3 + 2 * (newValue.Length + oldValue.Length)); w.U8(type); w.BVar(newValue); w.BVar(oldValue);
        }

        void ResetSession(TdsBuf reply)
        {
            lock (EngineLock) { session!.Dispose(); session = engine.NewSession(); }
            prepared.Clear(); bulkTable = null;
            reply.U8(0xE3); reply.U16(3); reply.U8(18); reply.U8(0); reply.U8(0); // ENVCHANGE: reset connection acknowledged
        }

        Session S => session ?? throw new InvalidDataException("request before LOGIN7");

        // ---- SQL batch ----

        static int SkipAllHeaders(byte[] d)
        {
            if (d.Length < 4) return 0;
            int total = BitConverter.ToInt32(d, 0);
            return total >= 4 && total <= d.Length ? total : 0;
        }

        static readonly Regex BulkMetaQuery = new Regex(@"^\s*select @@trancount; SET FMTONLY ON select \* from (.+?) SET FMTONLY OFF",
            RegexOptions.IgnoreCase | RegexOptions.Singleline);
        static readonly Regex InsertBulk = new Regex(@"^\s*insert bulk\s+(.+?)\s*\(", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        void SqlBatch(byte[] d, TdsBuf reply)
        {
            int p = SkipAllHeaders(d);
            string sql = Encoding.Unicode.GetString(d, p, d.Length - p);
            Log("batch: " + sql);
            var sink = new TdsSink(reply, null, ServerName);
            Match m;
            // The SqlBulkCopy metadata batch is recognised by its text and answered with made-up
            // results, and insert bulk only records the table for the next BULKLOAD; real SQL
            // Server executes both statements.
            if ((m = BulkMetaQuery.Match(sql)).Success) BulkMetadata(m.Groups[1].Value, sink);
            else if ((m = InsertBulk.Match(sql)).Success) { bulkTable = m.Groups[1].Value; sink.StatementDone(); }
            else Execute(sink, () => S.ExecuteBatch(sql, Array.Empty<Param>(), sink));
            sink.Finish(false);
        }

        static void Execute(TdsSink sink, Action action)
        {
            lock (EngineLock)
            {
                try { action(); }
                catch (Exception e) when (e is not OutOfMemoryException)
                {
                    // Any engine failure becomes error 50000 with the exception text; real SQL
                    // Server raises its own numbered error for each kind of failure.
                    sink.Error(50000, 16, e.Message);
                }
            }
        }

        // ---- RPC ----

        static readonly string[] ProcIds = { "", "sp_cursor", "sp_cursoropen", "sp_cursorprepare", "sp_cursorexecute",
            "sp_cursorprepexec", "sp_cursorunprepare", "sp_cursorfetch", "sp_cursoroption", "sp_cursorclose",
            "sp_executesql", "sp_prepare", "sp_execute", "sp_prepexec", "sp_prepexecrpc", "sp_unprepare" };

        void Rpc(byte[] d, TdsBuf reply)
        {
            var r = new TdsIn(d, SkipAllHeaders(d));
            while (!r.Eof)
            {
                int nameLen = r.U16();
                string proc;
                if (nameLen == 0xFFFF) { int id = r.U16(); proc = id < ProcIds.Length ? ProcIds[id] : "proc" + id; }
                else proc = r.Chars(nameLen);
                r.U16(); // option flags
                var ps = new List<Param>();
                while (!r.Eof && r.D[r.P] != 0xFF && r.D[r.P] != 0xFE && r.D[r.P] != 0x80)
                {
                    string name = r.BVar();
                    byte status = r.U8();
                    var ti = TdsTypes.ReadTypeInfo(r);
                    var v = TdsTypes.ReadValue(r, ti, false);
                    ps.Add(new Param
                    {
                        Name = name.Length == 0 ? "" : name.StartsWith("@") ? name : "@" + name,
                        Kind = ti.Kind, Value = v, IsOutput = (status & 1) != 0, IsDefault = (status & 2) != 0,
                        Length = ti.Length, Precision = ti.Prec, Scale = ti.Scale,
                    });
                }
                bool more = !r.Eof;
                if (more) r.U8(); // batch separator
                more = more && !r.Eof;
                if (Trace) Log("rpc " + proc + " " + string.Join(", ", ps.Select(x => $"{x.Name} {x.Kind}({x.Length}){(x.IsOutput ? " OUTPUT" : "")} = {x.Value ?? "NULL"}")));
                var sink = new TdsSink(reply, proc, ServerName, ps);
                CallProcedure(proc, ps, sink);
                sink.Finish(more);
            }
        }

        void CallProcedure(string proc, List<Param> ps, TdsSink sink)
        {
            string bare = proc.Split('.').Last().Trim('[', ']');
            string Text(int i) => i < ps.Count ? Convert.ToString(ps[i].Value) ?? "" : "";
            switch (bare.ToLowerInvariant())
            {
                case "sp_executesql": // @stmt, @params, then the values (none may be DEFAULT: the declarations have no defaults)
                    if (ps.Skip(2).FirstOrDefault(x => x.IsDefault) is { } missing)
                        sink.Error(8178, 16, $"The parameterized query '({Text(1)}){Text(0)}' expects the parameter '{missing.Name}', which was not supplied.");
                    else Execute(sink, () => S.ExecuteBatch(Text(0), ps.Skip(2).ToList(), sink));
                    break;
                case "sp_prepexec": // @handle OUTPUT, @params, @stmt, values
                case "sp_prepare":  // @handle OUTPUT, @params, @stmt, @options
                    {
                        int h = nextHandle++;
                        prepared[h] = (Text(2), Text(1));
                        ps[0].Value = h; ps[0].Kind = SqlKind.Int;
                        if (bare.Equals("sp_prepexec", StringComparison.OrdinalIgnoreCase))
                            Execute(sink, () => S.ExecuteBatch(Text(2), ps.Skip(3).ToList(), sink));
                        sink.ReturnValue(ps[0]);
                        break;
                    }
                case "sp_execute": // @handle, values
                    if (ps.Count > 0 && prepared.TryGetValue(Convert.ToInt32(ps[0].Value), out var st))
                        Execute(sink, () => S.ExecuteBatch(st.sql, ps.Skip(1).ToList(), sink));
                    else sink.Error(8179, 16, "Could not find prepared statement with handle " + Text(0) + ".");
                    break;
                case "sp_unprepare":
                    if (ps.Count > 0) prepared.Remove(Convert.ToInt32(ps[0].Value));
                    break;
                default:
                    Execute(sink, () => S.ExecuteProcedure(proc, ps, sink));
                    break;
            }
        }

        // ---- SqlBulkCopy: metadata query, "insert bulk", then the BULKLOAD message ----

        static string BareName(string table)
        {
            // [db].[dbo].[T] or dbo.T -> T
            var parts = Regex.Matches(table.Trim(), @"\[(?:[^\]]|\]\])*\]|[^.\s]+").Select(x => x.Value).ToList();
            string last = parts.Count > 0 ? parts[^1] : table;
            return last.StartsWith("[") ? last.Substring(1, last.Length - 2).Replace("]]", "]") : last;
        }

        void BulkMetadata(string table, TdsSink sink)
        {
            Execute(sink, () =>
            {
                var cols = S.DescribeTable(BareName(table));
                // @@trancount is always reported as 0, since no transaction can be opened here;
                // real SQL Server reports the session's actual count.
                sink.ResultSet(new[] { new ColumnInfo { Name = "", Kind = SqlKind.Int } }, new[] { new object?[] { 0 } }); // @@trancount
                sink.ResultSet(cols, Array.Empty<object?[]>());                                                           // FMTONLY: columns only
                var collCols = new[]
                {
                    new ColumnInfo { Name = "colid", Kind = SqlKind.Int },
                    new ColumnInfo { Name = "name", Kind = SqlKind.NVarChar, Length = 128 },
                    new ColumnInfo { Name = "tds_collation", Kind = SqlKind.VarBinary, Length = 5 },
                    new ColumnInfo { Name = "collation_name", Kind = SqlKind.NVarChar, Length = 128 },
                };
                sink.ResultSet(collCols, cols.Select((c, i) =>
                {
                    bool text = c.Kind is SqlKind.NVarChar or SqlKind.VarChar or SqlKind.NChar or SqlKind.Char or SqlKind.NText or SqlKind.Text;
                    // Every text column is given the one fixed collation; real SQL Server reports
                    // each column's own collation.
                    return new object?[] { i + 1, c.Name, text ? TdsTypes.Collation : null, text ? TdsTypes.CollationName : null };
                }).ToList());
            });
        }

        void BulkLoad(byte[] d, TdsBuf reply)
        {
            var sink = new TdsSink(reply, null, ServerName);
            try
            {
                var r = new TdsIn(d);
                if (r.U8() != 0x81) throw new InvalidDataException("BULKLOAD without COLMETADATA");
                int n = r.U16();
                var types = new TypeInfo[n]; var names = new string[n];
                for (int i = 0; i < n; i++)
                {
                    r.I32(); r.U16(); // UserType, Flags
                    types[i] = TdsTypes.ReadTypeInfo(r);
                    if (types[i].Type is 0x22 or 0x23 or 0x63) { int parts = r.U8(); for (int k = 0; k < parts; k++) r.USVar(); }
                    names[i] = r.BVar();
                }
                var rows = new List<object?[]>();
                while (!r.Eof)
                {
                    byte token = r.U8();
                    if (token == 0xD1)
                    {
                        var row = new object?[n];
                        for (int i = 0; i < n; i++) row[i] = TdsTypes.ReadValue(r, types[i], true);
                        rows.Add(row);
                    }
                    else if (token == 0xFD) break; // DONE
                    else throw new InvalidDataException($"unexpected token 0x{token:X2} in BULKLOAD");
                }
                Log($"bulk load: {rows.Count} rows into {bulkTable} ({string.Join(", ", names)})");
                string table = BareName(bulkTable ?? throw new InvalidDataException("BULKLOAD without insert bulk"));
                Execute(sink, () => { S.BulkInsert(table, names, rows); sink.RowCount(rows.Count); });
            }
            catch (Exception e) when (e is InvalidDataException or NotSupportedException)
            {
                sink.Error(4815, 16, "Bulk load: " + e.Message);
            }
            sink.Finish(false);
        }
    }
}
