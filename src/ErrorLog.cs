/*
 * Appends each exception, with a timestamp and its full text, to ErrorLog.txt in App_Data.
 */
using System;
using System.IO;
using System.Web.Hosting;

/// <summary>Writes the site's errors to App_Data/ErrorLog.txt.</summary>
public static class ErrorLog
{
    static readonly object sync = new object();

    public static void write(Exception ex)
    {
        // MapPath gives null outside ASP.NET hosting, so the base directory is used then.
        string dir = HostingEnvironment.MapPath("~/App_Data") ?? AppDomain.CurrentDomain.BaseDirectory;
        lock (sync)
        {
            Directory.CreateDirectory(dir);
            File.AppendAllText(Path.Combine(dir, "ErrorLog.txt"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + ex + Environment.NewLine);
        }
    }
}
