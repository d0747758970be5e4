/*
 * Checks the CSV text and key lists that the three exports produce when SQL.Fornecedor is
 * SqlServerStandIn and every BdItem maps to a schema of the same name. xUnit builds a new instance
 * for each test, so the constructor resets all five connection strings before every test. A test
 * that points one database at a schema that does not exist therefore leaves the next test
 * unaffected. Lines are checked with StartsWith, Contains and EndsWith on the ';'-joined text, so
 * column order matters but row order does not.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using selneLor;
using SqlServer;
using System;
using System.Data;
using System.Linq;
using Xunit;

// The tests change SQL.Ligacoes, so none runs beside another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace tests
{
    /// <summary>
    /// The three exports against the SQL Server stand-in and the rows of stubs/SqlServer/exemplo.sql.
    /// </summary>
    public class ExportacoesTests
    {
        public ExportacoesTests()
        {
            SQL.Fornecedor = SqlServerStandIn.Instance;
            // Each enum name becomes the schema name, which the provider lower-cases when the
            // connection string is set.
            foreach (BdItem bd in Enum.GetValues<BdItem>())
                SQL.Ligacoes[bd] = Ligacao(bd.ToString());
        }

        static string Ligacao(string bd) => "Host=/tmp/sqlserver-standin;Database=" + bd;

        /// <summary>
        /// Splits on "\r\n" as CriaCSV writes it; RemoveEmptyEntries drops the empty piece after
        /// the final line break, so the count is the header plus the data rows.
        /// </summary>
        static string[] Linhas(string csv) => csv.Split("\r\n", StringSplitOptions.RemoveEmptyEntries);

        [Fact]
        public void MatriculasRegular_uma_linha_por_matricula_com_resultado_normalizado()
        {
            var regular = new MatriculasRegular();
            var linhas = Linhas(regular.GetCSV(2024));

            Assert.StartsWith("ERPPK_MATRICULA;ERPPK_ALUNO;ANO_LECTIVO_MATRICULA;COD_STATUS_MATRICULA;", linhas[0]);
            // Four lines: the header and three enrolments, matching the three keys in each list
            // below.
            Assert.Equal(4, linhas.Length);
            Assert.Contains(linhas, l => l.StartsWith("REG_1;11;2024;") && l.Contains(";T;Transitou;;A1;Agrupamento do Monte;100;"));
            Assert.Contains(linhas, l => l.StartsWith("REG_2;12;2024;") && l.Contains(";2024-09-15;NT;Não Transitou;"));
            Assert.Contains(linhas, l => l.StartsWith("REG_3;13;2024;") && l.Contains(";N/A;N/A;;200;Escola Secundária do Rio;200;"));
            // OrderBy makes the comparison independent of the order in which the export added the
            // keys.
            Assert.Equal(new[] { 11, 12, 13 }, regular.lPkAlunos.OrderBy(k => k));
            Assert.Equal(new[] { 21, 22, 23 }, regular.lPKEE.OrderBy(k => k));
        }

        [Fact]
        public void MatriculasProfissional_resultado_ciclo_e_chaves()
        {
            var profissional = new MatriculasProfissional();
            var linhas = Linhas(profissional.GetCSV(2024));

            Assert.Equal(4, linhas.Length);
            Assert.Contains(linhas, l => l.StartsWith("PROF_1;31;") && l.Contains(";Concluiu;") && l.Contains(";PROF_11;12º Ano B;") && l.EndsWith(";2022-2025"));
            Assert.Contains(linhas, l => l.StartsWith("PROF_2;32;") && l.Contains(";Transita;") && l.Contains(";PROF_10;11º Ano A;") && l.EndsWith(";2023-2026"));
            Assert.Contains(linhas, l => l.StartsWith("PROF_3;33;") && l.Contains(";Transferido;"));
            Assert.Equal(new[] { 31, 32, 33 }, profissional.lPkAlunos.OrderBy(k => k));
            Assert.Equal(new[] { 41, 42, 43 }, profissional.lPKEE.OrderBy(k => k));

            // Runs GetSQL for 2024 directly through SQL.Q to see the raw NOME_RESULTADO_MATRICULA
            // values before any CSV step. The ordinal sort puts "N/A" before "Transferido" because
            // 'N' sorts before 'T'.
            var anoAtual = SQL.Q(BdItem.Profissional, profissional.GetSQL(2024, 2024), SQL.EmptyParam);
            Assert.Equal(new[] { "N/A", "N/A", "Transferido" },
                anoAtual.Rows.Cast<DataRow>().Select(r => (string)r["NOME_RESULTADO_MATRICULA"]).OrderBy(n => n, StringComparer.Ordinal));

            // A schema that does not exist makes Ligacao.Open throw, and the export must then
            // return an empty string rather than let the exception out.
            SQL.Ligacoes[BdItem.Profissional] = Ligacao("NaoExiste");
            Assert.Equal("", new MatriculasProfissional().GetCSV(2024));
        }

        [Fact]
        public void Professores_habilitacao_mais_alta_e_sem_Pessoal_so_identidade()
        {
            var linhas = Linhas(new Professores().GetCSV());

            Assert.EndsWith(";COD_STATUS_VINCULO_PROF;NOME_STATUS_VINCULO_PROF", linhas[0]);
            Assert.Equal(3, linhas.Length);
            Assert.Contains(linhas, l => l.StartsWith("1;Ana Silva;123456789;F;1980-05-17;") && l.Contains(";4;Mestrado;") && l.EndsWith(";Professor"));
            // The address holds a ';', so CriaCSV must write it between quotes.
            Assert.Contains(linhas, l => l.StartsWith("2;Bruno Costa;") && l.Contains(";\"Rua do Rio; 2\";") && l.Contains(";bruno@escola.pt;;;;;;1;"));

            // With Pessoal unreachable, the header must stay the same, Carla Dias must appear with
            // only identity fields filled, and the output must have four lines in all.
            SQL.Ligacoes[BdItem.Pessoal] = Ligacao("NaoExiste");
            var identidade = Linhas(new Professores().GetCSV());
            Assert.Equal(linhas[0], identidade[0]);
            Assert.Contains("3;Carla Dias;PT345678;;;;;;;;;;carla@escola.pt;910000003;;;;;;;;;", identidade);
            Assert.Equal(4, identidade.Length);
        }

        [Fact]
        public void Ano_sem_matriculas_mantem_as_listas_de_chaves()
        {
            var regular = new MatriculasRegular();
            var profissional = new MatriculasProfissional();
            regular.GetCSV(2024);
            profissional.GetCSV(2024);

            // A year with no enrolments gives an empty string with no header, and the key lists
            // filled by the 2024 calls must keep their entries.
            Assert.Equal("", regular.GetCSV(1999));
            Assert.Equal("", profissional.GetCSV(1999));
            Assert.Equal(3, regular.lPkAlunos.Count);
            Assert.Equal(3, profissional.lPKEE.Count);
        }
    }
}
