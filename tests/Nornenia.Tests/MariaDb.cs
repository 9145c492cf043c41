using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using MySqlConnector;
using Nornenia.DB;

namespace Nornenia.Tests
{
    /// <summary>
    /// The database of the tests: one MariaDB server per test process (mariadb-install-db + mariadbd in a temp folder of
    /// its own, on a unix socket, sql_mode=ORACLE, lower_case_table_names=1), started on first use. A watcher ends it and
    /// removes its folder when the test process is gone. NewSchema gives each test class a database of its own, holding
    /// the Oracle dictionary views of stubs/Oracle.ManagedDataAccess/setup.sql.
    /// </summary>
    public static class MariaDb
    {
        private static readonly Lazy<string> socket = new Lazy<string>(Start, LazyThreadSafetyMode.ExecutionAndPublication);
        private static int schemaCount;

        public static string ConnectionString(string schema) =>
            "Server=" + socket.Value + ";Protocol=Unix;User ID=root;Database=" + schema + ";Pooling=false";

        /// <summary>A new, empty database (an Oracle schema) with the dictionary views; its name in upper case.</summary>
        public static string NewSchema()
        {
            string schema = "T" + Interlocked.Increment(ref schemaCount);
            using (var c = new MySqlConnection(ConnectionString("mysql")))
            {
                c.Open();
                new MySqlCommand("CREATE DATABASE " + schema, c).ExecuteNonQuery();
                c.ChangeDatabase(schema);
                new MySqlCommand(File.ReadAllText(FindSetupScript()), c).ExecuteNonQuery();
            }
            return schema;
        }

        /// <summary>An opened DatabaseType.ORACLE connection to the schema.</summary>
        public static DBAccess.NorneniaDBConnection Connect(string schema)
        {
            var connection = new DBAccess.NorneniaDBConnection(ConnectionString(schema), DatabaseType.ORACLE);
            connection.Open();
            return connection;
        }

        private static string FindSetupScript()
        {
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string path = Path.Combine(dir.FullName, "stubs", "Oracle.ManagedDataAccess", "setup.sql");
                if (File.Exists(path)) return path;
            }
            throw new FileNotFoundException("stubs/Oracle.ManagedDataAccess/setup.sql");
        }

        private static string Start()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nornenia-mariadb-" + Process.GetCurrentProcess().Id + "-" + Guid.NewGuid().ToString("N").Substring(0, 6));
            string data = Path.Combine(dir, "data"), sock = Path.Combine(dir, "mysqld.sock");
            Directory.CreateDirectory(dir);
            Run("mariadb-install-db", $"--no-defaults --datadir={data} --auth-root-authentication-method=normal --skip-test-db", dir);
            string server = $"mariadbd --no-defaults --datadir={data} --socket={sock} --skip-networking --user={Environment.UserName} " +
                $"--sql-mode=ORACLE --lower-case-table-names=1 --tmpdir={dir} --log-error={dir}/error.log --pid-file={dir}/mariadbd.pid";
            // The watcher outlives nothing: it stops the server and removes the folder once the test process has ended.
            string watcher = $"{server} & m=$!; while kill -0 {Process.GetCurrentProcess().Id} 2>/dev/null && kill -0 $m 2>/dev/null; do sleep 1; done; " +
                $"kill $m 2>/dev/null; wait $m; rm -rf {dir}";
            Process.Start(new ProcessStartInfo("/bin/sh", "-c \"" + watcher + "\"") { UseShellExecute = false, WorkingDirectory = dir });
            string cs = "Server=" + sock + ";Protocol=Unix;User ID=root;Pooling=false";
            for (int i = 0; ; i++)
            {
                try
                {
                    using (var c = new MySqlConnection(cs)) c.Open();
                    return sock;
                }
                catch (Exception) when (i < 300)
                {
                    Thread.Sleep(100);
                }
            }
        }

        private static void Run(string file, string args, string dir)
        {
            var p = Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true, WorkingDirectory = dir });
            string output = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new InvalidOperationException(file + " failed: " + output);
        }
    }
}
