using System.Linq;
using Dapper;
using Npgsql;

namespace WcfDataLayer
{
    public static class DataManagerMaestro
    {
        public static string ConnectionStringMaestro { get; set; }

        // The connection string of the country database that the login serves, opened with that login; null for an unknown login
        public static string GetLogin(string login, string password)
        {
            using (var cn = new NpgsqlConnection(ConnectionStringMaestro))
            {
                var db = cn.Query("select server, port, database from ws_login where login = @login", new { login }).FirstOrDefault();
                if (db == null)
                    return null;
                return new NpgsqlConnectionStringBuilder
                {
                    Host = db.server,
                    Port = db.port,
                    Database = db.database,
                    Username = login,
                    Password = password
                }.ConnectionString;
            }
        }
    }
}
