/*
 * Opens SQL Server connections from the configured connection string and runs SQL text: getData
 * fills a table using the given parameters, while ExecuteNonQuery and ExecScal take no parameters.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

/// <summary>The site's database access on the connection string Project_monitorConnectionString.</summary>
public static class dbconnect
{
    public static SqlConnection getConnection()
    {
        return new SqlConnection(ConfigurationManager.ConnectionStrings["Project_monitorConnectionString"].ConnectionString);
    }

    public static DataTable getData(string sql, params SqlParameter[] parameters)
    {
        DataTable dt = new DataTable();
        // Fill opens a closed connection itself and closes it again afterwards, so no Open is
        // needed here.
        using (SqlDataAdapter da = new SqlDataAdapter(sql, getConnection()))
        {
            da.SelectCommand.Parameters.AddRange(parameters);
            da.Fill(dt);
        }
        return dt;
    }

    public static int ExecuteNonQuery(string sql)
    {
        using (SqlConnection cn = getConnection())
        using (SqlCommand cmd = new SqlCommand(sql, cn))
        {
            cn.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    public static string ExecScal(string sql)
    {
        using (SqlConnection cn = getConnection())
        using (SqlCommand cmd = new SqlCommand(sql, cn))
        {
            cn.Open();
            object o = cmd.ExecuteScalar();
            // ExecuteScalar gives null when there are no rows and DBNull for a NULL value;
            // ToString turns DBNull into an empty string.
            return o == null ? null : o.ToString();
        }
    }
}
