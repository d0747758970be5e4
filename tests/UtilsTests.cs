/*
 * Checks how CalculaSituacao maps a result text and level to a code and description, and how
 * CriaCSV writes fields from a hand-built table.
 */
using InovarMais.Core;
using System;
using System.Data;
using Xunit;

namespace tests
{
    public class UtilsTests
    {
        /// <summary>
        /// Covers trimming, upper case with an accent ("NÃO" lower-cases to "não"), each of the
        /// four reporting levels, levels 0 and 4 outside them, and an unlisted text.
        /// </summary>
        [Theory]
        [InlineData("Transitou", 1, "T", "Transitou")]
        [InlineData(" transita ", 2, "T", "Transitou")]
        [InlineData("NÃO TRANSITOU", 3, "NT", "Não Transitou")]
        [InlineData("Não Transita", 5, "NT", "Não Transitou")]
        [InlineData("Retido", 1, "NT", "Não Transitou")]
        [InlineData("Aprovado", 2, "A", "Aprovado")]
        [InlineData("Não Aprovado", 3, "NA", "Não Aprovado")]
        [InlineData("Concluiu", 5, "C", "Concluiu")]
        [InlineData("Não Concluiu", 1, "NC", "Não Concluiu")]
        [InlineData("Transitou", 0, "N/A", "N/A")]
        [InlineData("Transitou", 4, "N/A", "N/A")]
        [InlineData("Desistiu", 2, "N/A", "N/A")]
        public void CalculaSituacao_por_resultado_e_nivel(string nome, int nivel, string codigo, string descricao)
        {
            var s = Utils.CalculaSituacao(nome, nivel);
            Assert.Equal(codigo, s.Codigo);
            Assert.Equal(descricao, s.Descricao);
        }

        [Fact]
        public void CriaCSV_oculta_as_ultimas_colunas_e_escreve_cada_campo()
        {
            var dados = new DataTable();
            dados.Columns.Add("Nome");
            dados.Columns.Add("Data", typeof(DateTime));
            dados.Columns.Add("Nota");
            dados.Columns.Add("Chave", typeof(int));
            dados.Rows.Add("a;b", new DateTime(2024, 9, 1, 10, 30, 0), DBNull.Value, 7);
            dados.Rows.Add("diz \"ola\"", DBNull.Value, "x", 8);

            // Hiding one column drops Chave. The DateTime keeps only its date, and DBNull becomes
            // an empty field. Fields holding ';' or '"' are quoted, with inner quotes doubled.
            Assert.Equal("Nome;Data;Nota\r\n\"a;b\";2024-09-01;\r\n\"diz \"\"ola\"\"\";;x\r\n", Utils.CriaCSV(dados, 1));
        }
    }
}
