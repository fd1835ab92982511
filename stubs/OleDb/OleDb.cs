// Stands in for System.Data.OleDb's Excel access: the Jet/ACE OLE DB providers run on Windows only, and
// Mono's OleDb needs libgda. Only the members that the Excel import calls. The connection string names
// the workbook (Data Source) and HDR (Extended Properties); the sheets are the tables ("Sheet1$"), and
// "SELECT * From [Sheet1$]" reads a whole sheet with ExcelDataReader (.xls and .xlsx): HDR=Yes takes
// the first row as the column names, else (and for an empty heading) they are F1, F2, ... as Jet names them.
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public static class OleDbSchemaGuid
    {
        public static readonly Guid Tables = new Guid("c8b52229-5cf3-11ce-ade5-00aa0044773d");
    }

    public sealed class OleDbConnection : IDisposable
    {
        public OleDbConnection(string connectionString) { ConnectionString = connectionString; }
        public string ConnectionString { get; set; }
        public void Open() { }
        public void Close() { }
        public void Dispose() { }

        /// <summary>The sheets in the workbook's order, as TABLE_NAME "name$" (only the Tables schema is asked for).</summary>
        public DataTable GetOleDbSchemaTable(Guid schema, object[] restrictions)
        {
            var tables = new DataTable();
            tables.Columns.Add("TABLE_NAME");
            foreach (DataTable sheet in Read().Tables) tables.Rows.Add(sheet.TableName + "$");
            return tables;
        }

        internal DataSet Read()
        {
            var settings = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            bool hdr = Regex.IsMatch(settings["Extended Properties"].ToString(), @"HDR\s*=\s*Yes", RegexOptions.IgnoreCase);
            var book = new DataSet();
            using (var stream = File.OpenRead(settings["Data Source"].ToString()))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
                do
                {
                    DataTable sheet = book.Tables.Add(reader.Name);
                    for (bool first = true; reader.Read(); first = false)
                    {
                        for (int i = sheet.Columns.Count; i < reader.FieldCount; i++)
                        {
                            string name = first && hdr ? Convert.ToString(reader.GetValue(i)).Trim() : "";
                            sheet.Columns.Add(name == "" || sheet.Columns.Contains(name) ? "F" + (i + 1) : name, typeof(object));
                        }
                        if (first && hdr) continue;
                        DataRow row = sheet.NewRow();
                        for (int i = 0; i < reader.FieldCount; i++) row[i] = reader.GetValue(i) ?? DBNull.Value;
                        sheet.Rows.Add(row);
                    }
                } while (reader.NextResult());
            return book;
        }
    }

    public sealed class OleDbCommand
    {
        public OleDbConnection Connection { get; set; }
        public string CommandText { get; set; }

        /// <summary>SELECT * From [name$]: the rows of that sheet.</summary>
        public OleDbDataReader ExecuteReader()
        {
            string name = Regex.Match(CommandText, @"\[(.*)\$\]").Groups[1].Value;
            return new OleDbDataReader(Connection.Read().Tables[name]);
        }
    }

    public sealed class OleDbDataAdapter
    {
        public OleDbCommand SelectCommand { get; set; }

        public int Fill(DataTable dataTable)
        {
            int count = dataTable.Rows.Count;
            dataTable.Load(SelectCommand.ExecuteReader());
            return dataTable.Rows.Count - count;
        }
    }

    /// <summary>A sheet's rows, read forward (the DbDataReader members over a DataTableReader).</summary>
    public sealed class OleDbDataReader : DbDataReader
    {
        readonly DataTableReader r;
        internal OleDbDataReader(DataTable sheet) { r = sheet.CreateDataReader(); }
        public override int Depth => r.Depth;
        public override int FieldCount => r.FieldCount;
        public override bool HasRows => r.HasRows;
        public override bool IsClosed => r.IsClosed;
        public override int RecordsAffected => r.RecordsAffected;
        public override object this[int i] => r[i];
        public override object this[string name] => r[name];
        public override void Close() => r.Close();
        public override DataTable GetSchemaTable() => r.GetSchemaTable();
        public override bool NextResult() => r.NextResult();
        public override bool Read() => r.Read();
        public override bool GetBoolean(int i) => r.GetBoolean(i);
        public override byte GetByte(int i) => r.GetByte(i);
        public override long GetBytes(int i, long offset, byte[] buffer, int at, int length) => r.GetBytes(i, offset, buffer, at, length);
        public override char GetChar(int i) => r.GetChar(i);
        public override long GetChars(int i, long offset, char[] buffer, int at, int length) => r.GetChars(i, offset, buffer, at, length);
        public override string GetDataTypeName(int i) => r.GetDataTypeName(i);
        public override DateTime GetDateTime(int i) => r.GetDateTime(i);
        public override decimal GetDecimal(int i) => r.GetDecimal(i);
        public override double GetDouble(int i) => r.GetDouble(i);
        public override Collections.IEnumerator GetEnumerator() => r.GetEnumerator();
        public override Type GetFieldType(int i) => r.GetFieldType(i);
        public override float GetFloat(int i) => r.GetFloat(i);
        public override Guid GetGuid(int i) => r.GetGuid(i);
        public override short GetInt16(int i) => r.GetInt16(i);
        public override int GetInt32(int i) => r.GetInt32(i);
        public override long GetInt64(int i) => r.GetInt64(i);
        public override string GetName(int i) => r.GetName(i);
        public override int GetOrdinal(string name) => r.GetOrdinal(name);
        public override string GetString(int i) => r.GetString(i);
        public override object GetValue(int i) => r.GetValue(i);
        public override int GetValues(object[] values) => r.GetValues(values);
        public override bool IsDBNull(int i) => r.IsDBNull(i);
    }
}
