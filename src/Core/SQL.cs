using InovarMais.Core.Shared;
using Microsoft.Data.SqlClient;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace InovarMais.Core
{
    /// <summary>
    /// Runs queries against the program's databases. The caller sets the provider and one
    /// connection string per database; all databases live on one server, so a query can reach
    /// another one as name.dbo.table.
    /// </summary>
    public static class SQL
    {
        public static DbProviderFactory Fornecedor = SqlClientFactory.Instance;
        public static Dictionary<BdItem, string> Ligacoes = new Dictionary<BdItem, string>();

        public static readonly DbParameter[] EmptyParam = new DbParameter[0];

        /// <summary>
        /// The database that bd's connection string names (Database or Initial Catalog).
        /// </summary>
        public static string GetBdName(BdItem bd)
        {
            var ligacao = new DbConnectionStringBuilder { ConnectionString = Ligacoes[bd] };
            object nome;
            if (!ligacao.TryGetValue("Database", out nome))
                ligacao.TryGetValue("Initial Catalog", out nome);
            return (string)nome;
        }

        /// <summary>
        /// False when a connection to bd cannot be opened, whatever the reason.
        /// </summary>
        public static bool CanConnectTo(BdItem bd)
        {
            try
            {
                using (Abre(bd)) return true;
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Runs sql on a connection to bd and returns its rows, with the column schema the
        /// reader gives.
        /// </summary>
        public static DataTable Q(BdItem bd, string sql, DbParameter[] param)
        {
            using (var ligacao = Abre(bd))
            using (var cmd = ligacao.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.Parameters.AddRange(param);
                var dados = new DataTable();
                using (var leitor = cmd.ExecuteReader())
                    dados.Load(leitor);
                return dados;
            }
        }

        private static DbConnection Abre(BdItem bd)
        {
            var ligacao = Fornecedor.CreateConnection();
            ligacao.ConnectionString = Ligacoes[bd];
            ligacao.Open();
            return ligacao;
        }
    }
}
