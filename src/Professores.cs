/*
 * Exports teacher records as CSV. The constructor resolves the database names and sets temPessoal
 * when the Pessoal database answers and its pessoal table has rows. GetCSV then takes one of two
 * paths. With Pessoal, it joins teacher identity to personnel data and fills the
 * academic-formation columns from each person's qualifications through CalculaHabilitacao. Without
 * it, it exports identity fields only, with the same columns left blank. temPessoal is set only at
 * construction, so an instance keeps the state the database had when it was created.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class Professores
    {
        /// <summary>
        /// False unless the constructor's check succeeds; a failed connection, an exception or an
        /// empty pessoal table all leave it false.
        /// </summary>
        Boolean temPessoal;
        private string dbPessoal;
        private string dbIdent;

        /// <summary>
        /// Groups of qualification codes reported as one level; CalculaHabilitacao checks them from
        /// Doutoramento down to Bacharelato and the first group that matches wins.
        /// </summary>
        private static List<int> Doutoramento = new List<int> { 5 };
        private static List<int> Mestrado = new List<int> { 4, 14, 15, 16 };
        private static List<int> Pos = new List<int> { 3 };
        private static List<int> Licenciatura = new List<int> { 1, 17, 18, 19 };
        private static List<int> Bacharelato = new List<int> { 2, 20, 21, 22 };

        public Professores()
        {

            dbIdent = SQL.GetBdName(BdItem.Identidade) + ".dbo.";
            dbPessoal = SQL.GetBdName(BdItem.Pessoal) + ".dbo.";


            // verifica se existe base de dados Pessoal
            try
            {
                if (SQL.CanConnectTo(BdItem.Pessoal))
                {
                    // verifica se tem docentes
                    temPessoal = SQL.Q(BdItem.Pessoal, "select pk_pessoal from pessoal", SQL.EmptyParam).Rows.Count > 0;
                }

            }
            catch (Exception) { }
        }

        public string GetCSV()
        {
            System.Data.DataTable dtDados;
            if (temPessoal)
            {
                dtDados = SQL.Q(BdItem.Pessoal, GetSQLDadosDocente(), SQL.EmptyParam);
                // All qualifications of all staff are read in one query and then filtered per
                // teacher in memory.
                System.Data.DataTable dtDadosHab = SQL.Q(BdItem.Pessoal, GetSQLDadosDocenteHabilitacoes(), SQL.EmptyParam);

                // These columns come from '' literals, so they are made writable and widened to
                // take the code and name from CalculaHabilitacao.
                dtDados.Columns["COD_FORM_ACADEMICA_PROF"].ReadOnly = false;
                dtDados.Columns["COD_FORM_ACADEMICA_PROF"].MaxLength = 6;
                dtDados.Columns["NOME_FORM_ACADEMICA_PROF"].ReadOnly = false;
                dtDados.Columns["NOME_FORM_ACADEMICA_PROF"].MaxLength = 100;

                foreach (System.Data.DataRow dr in dtDados.Rows)
                {
                    // Filters by the row's PK_Pessoal; a teacher with no qualifications keeps the
                    // empty formation columns.
                    System.Data.DataRow[] aHab = dtDadosHab.Select("FK_Pessoal = " + dr["PK_Pessoal"]);
                    if (aHab.Length > 0)
                    {
                        var habilitacoes = CalculaHabilitacao(dr, aHab);

                        dr["COD_FORM_ACADEMICA_PROF"] = habilitacoes.Item1;
                        dr["NOME_FORM_ACADEMICA_PROF"] = habilitacoes.Item2;

                    }
                }
            }
            else
            {
                dtDados = SQL.Q(BdItem.Identidade, GetSQLDadosDocenteSemPessoal(), SQL.EmptyParam);
            }

            return Utils.CriaCSV(dtDados, 1);
        }

        /// <summary>
        /// Returns one code and name for the person's highest-ranked qualification: first the five
        /// groups in order, then single codes 6 to 11, 13 and 23 to 25 in that order, else
        /// "12"/"Outra". Codes {1, 4} match Mestrado before Licenciatura and give "4"; {26} matches
        /// nothing and gives "12".
        /// </summary>
        private Tuple<string, string> CalculaHabilitacao(System.Data.DataRow linhaPessoal, System.Data.DataRow[] hab)
        {

            // Field<int> expects Habilitacao to be a non-null integer column.
            List<int> lHab = hab.Select(row => row.Field<int>("Habilitacao")).ToList();

            // Verifica se é Doutoramento
            var rTD = TemHabilitacao(lHab, Doutoramento, "5", "Doutoramento");
            if (rTD != null) return rTD;

            // Verifica se é Mestrado
            var rTM = TemHabilitacao(lHab, Mestrado, "4", "Mestrado");
            if (rTM != null) return rTM;


            // Verifica se é Pos-Graduacao
            var rPG = TemHabilitacao(lHab, Pos, "3", "Pós graducação");
            if (rPG != null) return rPG;


            // Verifica se é Licenciatura
            var rLic = TemHabilitacao(lHab, Licenciatura, "1", "Licenciatura");
            if (rLic != null) return rLic;


            // Verifica se é BACHARELATO
            var rBacharelato = TemHabilitacao(lHab, Bacharelato, "2", "Bacharelato");
            if (rBacharelato != null) return rBacharelato;

            if (lHab.Contains(6)) return Tuple.Create("6", "Diploma de Estudos Superiores Especializados");
            if (lHab.Contains(7)) return Tuple.Create("7", "Magistério Primário/Educadores de Infância");
            if (lHab.Contains(8)) return Tuple.Create("8", "Secundário");
            if (lHab.Contains(9)) return Tuple.Create("9", "Básico (3º ciclo)");
            if (lHab.Contains(10)) return Tuple.Create("10", "Básico (2º ciclo)");
            if (lHab.Contains(11)) return Tuple.Create("11", " Básico (1º ciclo)");
            if (lHab.Contains(13)) return Tuple.Create("13", "Sem Habilitação");
            if (lHab.Contains(23)) return Tuple.Create("23", "Outros + Formação Complementar");
            if (lHab.Contains(24)) return Tuple.Create("24", "Curso de Estudos Superiores Especializados");
            if (lHab.Contains(25)) return Tuple.Create("25", "Curso de Promotora em Educação de Infância");


            return Tuple.Create("12", "Outra");
        }

        /// <summary>
        /// Returns the given code and name when any of the person's codes is in lstCodigos, and
        /// null otherwise, so the caller can try the next group.
        /// </summary>
        private static Tuple<string, string> TemHabilitacao(List<int> lhab, List<int> lstCodigos, string codHab, string descrHab)
        {
            var t = lhab.Intersect(lstCodigos);

            if ((t == null) || (t.Count() == 0)) return null;

            return Tuple.Create(codHab, descrHab);
        }

        /// <summary>
        /// Links each D_Professor in Identidade to a Pessoal row by matching the NIF to P.CF; a
        /// non-numeric NIF is replaced by -9999. The joins are inner, so teachers without a
        /// matching person, postal code, vinculo or category are left out. The postal code is
        /// Codigo + '-' + CP3, with '000' for a missing CP3. PK_Pessoal is returned so GetCSV can
        /// match qualifications.
        /// </summary>
        private string GetSQLDadosDocente()
        {
            return string.Format(@"
select 
    PK_Professor 'ERPPK_PROF', DP.Nome 'NOME_PROF', DP.NumeroContribuinte 'NIF_PROF', 
    P.Sexo 'SEXO_PROF', CONVERT(datetime, P.DATA_NAS, 102) 'DATA_NASC_PROF', '' 'NATURALIDADE_COD_PAIS_PROF', 
    '' 'NATURALIDADE_NOME_PAIS_PROF', P.MORADA 'MORADA_PROF', CP.Codigo + '-' + ISNULL(CP.CP3, '000')  'MORADA_CPOSTAL_PROF', 
    CP.Localidade 'MORADA_CPOSTAL_DESC_PROF', '' 'MORADA_COD_PAIS_PROF', '' 'MORADA_NOME_PAIS_PROF', 
    DP.EMAIL 'MAIL_PROF', DP.Telefone 'TELEFONE_PROF', '' 'COD_FORM_ACADEMICA_PROF', 
    '' 'NOME_FORM_ACADEMICA_PROF', '' 'COD_AREA_PROFISSIONAL_PROF', '' 'NOME_AREA_PROFISSIONAL_PROF', 
    AC.PK_MEAcessos 'COD_VINCULO_PROF', AC.VinculoContinente 'NOME_VINCULO_PROF', P.DATAINIC 'DATA_INICIO_VINCULO_PROF', 
    ID_Categoria 'COD_STATUS_VINCULO_PROF', CPP.CATEGORIA 'NOME_STATUS_VINCULO_PROF', P.PK_Pessoal
from {0}D_Professor DP 
join {1}Pessoal P ON P.CF = case when isnumeric(NumeroContribuinte) = 1 then NumeroContribuinte else -9999 end 
join {1}T_CODIGOS_POSTAIS CP ON CP.PK_CodigoPostal = P.ID_CodPostal 
    join {1}ME_Acessos AC ON AC.PK_MEAcessos = Vinculo 
    join {1}CategoriaProfissional CPP ON CPP.PK_CategoriaProfissional = ID_Categoria ", dbIdent, dbPessoal);
        }

        /// <summary>
        /// Returns the same column names in the same order as GetSQLDadosDocente, blank where
        /// Pessoal is needed, so the CSV has one shape on both paths.
        /// </summary>
        private string GetSQLDadosDocenteSemPessoal()
        {
            return string.Format(@"
select  
    PK_Professor 'ERPPK_PROF', DP.Nome 'NOME_PROF', DP.NumeroContribuinte 'NIF_PROF',  
    '' 'SEXO_PROF', '' 'DATA_NASC_PROF', '' 'NATURALIDADE_COD_PAIS_PROF',  
    '' 'NATURALIDADE_NOME_PAIS_PROF', '' 'MORADA_PROF', ''  'MORADA_CPOSTAL_PROF', 
    '' 'MORADA_CPOSTAL_DESC_PROF', '' 'MORADA_COD_PAIS_PROF', '' 'MORADA_NOME_PAIS_PROF', 
    DP.EMAIL 'MAIL_PROF', DP.Telefone 'TELEFONE_PROF', '' 'COD_FORM_ACADEMICA_PROF', 
    '' 'NOME_FORM_ACADEMICA_PROF', '' 'COD_AREA_PROFISSIONAL_PROF', '' 'NOME_AREA_PROFISSIONAL_PROF', 
    '' 'COD_VINCULO_PROF', '' 'NOME_VINCULO_PROF', '' 'DATA_INICIO_VINCULO_PROF', 
    '' 'COD_STATUS_VINCULO_PROF', '' 'NOME_STATUS_VINCULO_PROF', '' 'PK_Pessoal' 
from {0}D_Professor DP ", dbIdent);
        }

        /// <summary>
        /// Sorted by FK_Pessoal; the inner join to ME_FormacaoAcademica drops qualification codes
        /// that have no entry there.
        /// </summary>
        private string GetSQLDadosDocenteHabilitacoes()
        {
            return string.Format(@"
select FK_Pessoal, Habilitacao, FA.FormacaoAcademica  
from {0}PessoalHabilitacoes PH 
    join {0}ME_FormacaoAcademica FA on FA.PK_FormacaoAcademica = PH.Habilitacao 
order by FK_Pessoal", dbPessoal);
        }
    }
}
