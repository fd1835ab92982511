// SQL Server stand-in: the types shared by the TDS front end (Tds.cs) and the T-SQL engine (TSql*.cs).
// The project's code talks to SQL Server through System.Data.SqlClient; this program stands in for the server.
using System;
using System.Collections.Generic;

namespace SqlServerStandIn
{
    /// <summary>SQL Server type of a column or parameter, as far as the project uses them.</summary>
    public enum SqlKind { Int, BigInt, SmallInt, TinyInt, Bit, Decimal, Float, Money, NVarChar, VarChar, NChar, Char, NText, Text, DateTime, Date, UniqueIdentifier, VarBinary }

    public sealed class ColumnInfo
    {
        public string Name = "";
        public SqlKind Kind = SqlKind.NVarChar;
        public int Length = 4000;     // characters for strings
        public byte Precision = 18, Scale = 0; // for Decimal
        public bool Nullable = true;
    }

    public sealed class Param
    {
        public string Name = "";      // with the leading @
        public SqlKind Kind = SqlKind.NVarChar;
        public object? Value;         // null or DBNull for NULL; .NET values: int, long, short, byte, bool, decimal, double, string, DateTime, Guid, byte[]
        public bool IsOutput, IsDefault; // IsDefault: sent with the DEFAULT flag (the client's Value was null)
        public int Length; public byte Precision, Scale;
    }

    /// <summary>Where the engine sends what a batch or procedure call produces, in order.</summary>
    public interface IResultSink
    {
        void ResultSet(IReadOnlyList<ColumnInfo> columns, IEnumerable<object?[]> rows); // values as .NET types matching Kind, null for NULL
        void RowCount(long count);            // one statement's rows affected (not sent under SET NOCOUNT ON)
        void StatementDone();                 // a statement finished without a count to report
        void Error(int number, byte severity, string message); // an SQL error; the batch stops after it
        void ReturnStatus(int status);        // a procedure's RETURN value (0 when it has none)
        void ReturnValue(Param output);       // an output parameter's final value
    }
}
