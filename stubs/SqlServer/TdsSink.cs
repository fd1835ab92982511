// SQL Server stand-in, TDS front end: turns what the engine produces into TDS tokens (MS-TDS 2.2.7).
// DONE tokens are held back one step, so that each gets DONE_MORE when anything follows it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SqlServerStandIn
{
    sealed class TdsSink : IResultSink
    {
        const byte DONE = 0xFD, DONEPROC = 0xFE, DONEINPROC = 0xFF;
        public const int DoneMore = 0x01, DoneError = 0x02, DoneCount = 0x10, DoneAttn = 0x20;
        const int CmdSelect = 0xC1, CmdInsert = 0xC3;

        public readonly TdsBuf W;
        readonly string? proc;        // procedure name when answering an RPC, else null (SQL batch)
        readonly string serverName;
        (int status, int cmd, long count)? pending; // the last statement's DONE, not yet written
        readonly List<(Param p, int ordinal)> returnValues = new List<(Param, int)>();
        readonly Dictionary<string, int> ordinals;
        bool statusWritten;
        public bool HadError { get; private set; }

        public TdsSink(TdsBuf w, string? proc, string serverName, IReadOnlyList<Param>? rpcParams = null)
        {
            W = w; this.proc = proc; this.serverName = serverName;
            ordinals = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
            if (rpcParams != null)
                for (int i = 0; i < rpcParams.Count; i++) ordinals.TryAdd(rpcParams[i].Name, i);
        }

        void FlushPending()
        {
            if (pending is { } d) { WriteDone(proc == null ? DONE : DONEINPROC, d.status | DoneMore, d.cmd, d.count); pending = null; }
        }

        void WriteDone(byte token, int status, int cmd, long count)
        {
            W.U8(token); W.U16(status); W.U16(cmd); W.I64(count);
        }

        public void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object?[]> rows)
        {
            FlushPending();
            var list = rows as IList<object?[]> ?? rows.ToList();
            var cols = columns.ToArray();
            for (int i = 0; i < cols.Length; i++) // a NULL in a column said NOT NULL: send the column as nullable
                if (!cols[i].Nullable && list.Any(r => i >= r.Length || r[i] == null || r[i] is DBNull))
                    cols[i] = new ColumnInfo { Name = cols[i].Name, Kind = cols[i].Kind, Length = cols[i].Length, Precision = cols[i].Precision, Scale = cols[i].Scale };
            columns = cols;
            WriteColMetadata(W, columns);
            long n = 0;
            foreach (var row in list)
            {
                W.U8(0xD1); // ROW
                for (int i = 0; i < columns.Count; i++) TdsTypes.WriteValue(W, columns[i], i < row.Length ? row[i] : null);
                n++;
            }
            pending = (DoneCount, CmdSelect, n);
        }

        public static void WriteColMetadata(TdsBuf w, IReadOnlyList<ColumnInfo> columns)
        {
            w.U8(0x81); w.U16(columns.Count);
            foreach (var c in columns)
            {
                w.I32(0);                          // UserType
                // Columns are never marked case-sensitive, identity or computed, and updateability
                // is always sent as unknown; real SQL Server sets these flags from the column
                // definition.
                w.U16((c.Nullable ? 0x01 : 0) | 0x08); // fNullable, usUpdateable = unknown
                TdsTypes.WriteTypeInfo(w, c);
                w.BVar(c.Name);
            }
        }

        public void RowCount(long count)
        {
            FlushPending();
            pending = (DoneCount, CmdInsert, count);
        }

        public void StatementDone()
        {
            if (pending == null) pending = (0, 0, 0);
        }

        public void Error(int number, byte severity, string message)
        {
            FlushPending();
            bool info = severity <= 10;
            var body = new TdsBuf();
            body.I32(number); body.U8(1); body.U8(info ? severity : Math.Max(severity, (byte)11));
            // State and line number are always 1; real SQL Server sends the actual error state and
            // the line of the batch that raised it.
            body.USVar(message); body.BVar(serverName); body.BVar(proc ?? ""); body.I32(1);
            W.U8(info ? 0xAB : 0xAA); W.U16((int)body.Length); W.Raw(body.ToArray());
            if (!info) { HadError = true; pending = (DoneError, 0, 0); }
        }

        public void ReturnStatus(int status)
        {
            FlushPending();
            W.U8(0x79); W.I32(status); // RETURNSTATUS
            statusWritten = true;
            foreach (var (p, o) in returnValues) WriteReturnValue(p, o);
            returnValues.Clear();
        }

        public void ReturnValue(Param output)
        {
            int ordinal = ordinals.TryGetValue(output.Name, out var o) ? o : 0;
            if (statusWritten) WriteReturnValue(output, ordinal); else returnValues.Add((output, ordinal));
        }

        void WriteReturnValue(Param p, int ordinal)
        {
            var c = new ColumnInfo { Name = p.Name, Kind = p.Kind, Length = p.Length, Precision = p.Precision, Scale = p.Scale };
            if (c.Kind == SqlKind.Decimal && c.Precision == 0) c.Precision = 38;
            W.U8(0xAC); W.U16(ordinal); W.BVar(p.Name.StartsWith("@") ? p.Name : "@" + p.Name);
            W.U8(0x01);   // output parameter
            W.I32(0); W.U16(0x01);
            TdsTypes.WriteTypeInfo(W, c);
            TdsTypes.WriteValue(W, c, p.Value);
        }

        /// <summary>Ends the reply for this batch or procedure call; more = another RPC of the same request follows.</summary>
        public void Finish(bool more)
        {
            int m = more ? DoneMore : 0;
            if (proc == null)
            {
                var d = pending ?? (0, 0, 0);
                WriteDone(DONE, d.status | m, d.cmd, d.count);
                pending = null;
                return;
            }
            FlushPending();
            if (!statusWritten) ReturnStatus(0);
            WriteDone(DONEPROC, m | (HadError ? DoneError : 0), 0, 0);
        }

        public static void WriteDoneToken(TdsBuf w, int status, long count = 0, int cmd = 0)
        {
            w.U8(DONE); w.U16(status); w.U16(cmd); w.I64(count);
        }
    }
}
