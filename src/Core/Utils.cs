using InovarMais.Core.Shared;
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;

namespace InovarMais.Core
{
    public static class Utils
    {
        /// <summary>
        /// Writes the table as CSV: a header with the column names, then one line per row, ';'
        /// between fields and "\r\n" after each line. The last colunasOcultas columns are
        /// internal keys and are left out.
        /// </summary>
        public static string CriaCSV(DataTable dados, int colunasOcultas)
        {
            int colunas = dados.Columns.Count - colunasOcultas;
            var csv = new StringBuilder();
            csv.Append(string.Join(";", dados.Columns.Cast<DataColumn>().Take(colunas).Select(c => Campo(c.ColumnName)))).Append("\r\n");
            foreach (DataRow r in dados.Rows)
            {
                var campos = r.ItemArray.Take(colunas).Select(v => v is DateTime data
                    ? data.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)
                    : Convert.ToString(v, CultureInfo.InvariantCulture));
                csv.Append(string.Join(";", campos.Select(Campo))).Append("\r\n");
            }
            return csv.ToString();
        }

        // A field holding ';', '"' or a line break goes between quotes, with inner quotes doubled.
        private static string Campo(string texto)
        {
            if (texto.IndexOfAny(new[] { ';', '"', '\r', '\n' }) < 0)
                return texto;
            return "\"" + texto.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Maps a result text to the result the statistics office takes. Only levels 1, 2, 3 and
        /// 5 report a result; any other level, and any unknown text, gives N/A.
        /// </summary>
        public static Situacao CalculaSituacao(string nome, int nivel)
        {
            if (nivel == 1 || nivel == 2 || nivel == 3 || nivel == 5)
            {
                switch (nome.Trim().ToLowerInvariant())
                {
                    case "transitou":
                    case "transita":
                        return new Situacao("T", "Transitou");
                    case "não transitou":
                    case "não transita":
                    case "retido":
                        return new Situacao("NT", "Não Transitou");
                    case "aprovado":
                        return new Situacao("A", "Aprovado");
                    case "não aprovado":
                        return new Situacao("NA", "Não Aprovado");
                    case "concluiu":
                        return new Situacao("C", "Concluiu");
                    case "não concluiu":
                        return new Situacao("NC", "Não Concluiu");
                }
            }
            return new Situacao("N/A", "N/A");
        }
    }
}
