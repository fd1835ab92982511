using Microsoft.Data.SqlClient;

namespace Project_Monitor.Tests;

/// <summary>Reads what a job stored, from the database the site uses (SQL_PORT, default 11433).</summary>
public static class Db
{
    static readonly string ConnectionString = "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("SQL_PORT") ?? "11433")
        + ";Initial Catalog=Project_Monitor;User ID=sa;Password=sa;Encrypt=false";

    public static object? Scalar(string sql)
    {
        using var cn = new SqlConnection(ConnectionString);
        cn.Open();
        using var cmd = new SqlCommand(sql, cn);
        return cmd.ExecuteScalar();
    }
}
