// Stand-in for SQL Server, not SQL Server itself: one PostgreSQL database in which each SQL Server
// database is a schema. It rewrites only the T-SQL that the exports send.
using Npgsql;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text.RegularExpressions;

namespace SqlServer
{
    /// <summary>
    /// Provider for connection strings such as "Host=/tmp/sqlserver-standin;Database=Regular",
    /// where Database is the SQL Server database, i.e. the schema.
    /// </summary>
    public class SqlServerStandIn : DbProviderFactory
    {
        public static readonly SqlServerStandIn Instance = new SqlServerStandIn();

        public override DbConnection CreateConnection() => new Ligacao();
    }

    /// <summary>
    /// A connection to the stand-in's database with search_path set to the schema. Opening fails
    /// when the schema does not exist, as SQL Server does for a missing database.
    /// </summary>
    internal class Ligacao : DbConnection
    {
        readonly NpgsqlConnection pg = new NpgsqlConnection();
        string ligacao, esquema;

        public override string ConnectionString
        {
            get => ligacao;
            set
            {
                ligacao = value;
                var b = new NpgsqlConnectionStringBuilder(value);
                esquema = b.Database.ToLowerInvariant();
                b.Database = "sqlserver";
                b.SearchPath = esquema + ",public";
                if (string.IsNullOrEmpty(b.Username)) b.Username = "postgres";
                pg.ConnectionString = b.ConnectionString;
            }
        }

        public override void Open()
        {
            pg.Open();
            using (var cmd = new NpgsqlCommand("select count(*) from pg_namespace where nspname = @esquema", pg))
            {
                cmd.Parameters.AddWithValue("esquema", esquema);
                if ((long)cmd.ExecuteScalar() == 0)
                {
                    pg.Close();
                    throw new InvalidOperationException("Cannot open database \"" + esquema + "\".");
                }
            }
        }

        public override void Close() => pg.Close();
        public override string Database => esquema;
        public override string DataSource => pg.DataSource;
        public override string ServerVersion => pg.ServerVersion;
        public override ConnectionState State => pg.State;
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();
        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => pg.BeginTransaction(isolationLevel);
        protected override DbCommand CreateDbCommand() => new Comando { Connection = pg };

        protected override void Dispose(bool disposing)
        {
            if (disposing) pg.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// Rewrites the T-SQL constructs that the exports use into PostgreSQL, and nothing more.
    /// </summary>
    internal class Comando : NpgsqlCommand
    {
        static readonly (string, string)[] Trocas =
        {
            (@"(\w+)\.dbo\.", "$1."),
            (@"\[(\w+)\]", "$1"),
            (@"\bisnull\(", "coalesce("),
            (@"\bconvert\(\s*datetime\s*,\s*([\w.]+)\s*,\s*102\s*\)", "cast($1 as timestamp)"),
            (@"\s+collate\s+database_default\b", ""),
            (@"\(select\s+top\s+(\d+)\s+([^()]*?)\s*\)", "(select $2 limit $1)"),
            (@"\bthen\s+(NumeroContribuinte)\s+else\s+-9999\b", "then cast($1 as bigint) else -9999"),
        };

        static readonly Regex From = new Regex(@"\G\sfrom\b", RegexOptions.IgnoreCase);

        public override string CommandText
        {
            get => base.CommandText;
            set
            {
                foreach (var (de, para) in Trocas)
                    value = Regex.Replace(value, de, para, RegexOptions.IgnoreCase);
                base.CommandText = AspasNosNomes(value);
            }
        }

        /// <summary>
        /// Puts the outer select list's aliases, bare or in single quotes, between double quotes, so
        /// the result columns keep the case in which the query writes them.
        /// </summary>
        static string AspasNosNomes(string sql)
        {
            var inicio = Regex.Match(sql, @"^\s*select\s+(distinct\s+)?", RegexOptions.IgnoreCase);
            if (!inicio.Success) return sql;
            var itens = new List<string>();
            int nivel = 0, comeco = inicio.Length, i = comeco;
            bool texto = false;
            for (; i < sql.Length; i++)
            {
                char c = sql[i];
                if (c == '\'') texto = !texto;
                if (texto) continue;
                if (c == '(') nivel++;
                else if (c == ')') nivel--;
                else if (nivel == 0 && c == ',')
                {
                    itens.Add(sql.Substring(comeco, i - comeco));
                    comeco = i + 1;
                }
                else if (nivel == 0 && From.IsMatch(sql, i))
                    break;
            }
            itens.Add(sql.Substring(comeco, i - comeco));
            for (int n = 0; n < itens.Count; n++)
                itens[n] = Regex.Replace(itens[n], @"(\S\s+(?:as\s+)?)'?(\w+)'?(\s*)$", "$1\"$2\"$3", RegexOptions.IgnoreCase);
            return inicio.Value + string.Join(",", itens) + sql.Substring(i);
        }
    }
}
