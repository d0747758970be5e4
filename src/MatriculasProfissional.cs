/*
 * Exports the enrolments of one school year from the Profissional database as CSV text, and
 * records each row's student and guardian keys. GetCSV first checks the connection and works out
 * the current school year from the clock. It then runs the query built by GetSQL, refills
 * lPkAlunos and lPKEE in row order, and hands the table to Utils.CriaCSV. The two public lists are
 * shared state that only a call returning rows overwrites. A call that cannot connect, or that
 * finds no rows, returns "" and leaves the lists as the previous call left them.
 */
using InovarMais.Core;
using InovarMais.Core.Shared;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace selneLor
{
    public class MatriculasProfissional
    {
        /// <summary>
        /// One entry per result row, in query order, so index i belongs to row i; a key that does
        /// not parse is stored as 0 rather than skipped, which keeps the two lists aligned.
        /// </summary>
        public List<int> lPkAlunos = new List<int>();
        public List<int> lPKEE = new List<int>();

        public string GetCSV(int anoLetivo)
        {
            if (!SQL.CanConnectTo(BdItem.Profissional))
                return "";

            int anoLetivoAtual;

            // The school year rolls over in September: January to August belong to the year that
            // began in the previous calendar year, so March 2024 gives 2023 and October 2024 gives
            // 2024.
            if (DateTime.Now.Month <= 8)
            { anoLetivoAtual = DateTime.Now.Year - 1; }
            else
            { anoLetivoAtual = DateTime.Now.Year; }

            // 1 - executar query
            var result = SQL.Q(BdItem.Profissional, this.GetSQL(anoLetivo, anoLetivoAtual), SQL.EmptyParam);

            // Returning before the Clear calls keeps the lists from any earlier call.
            if (result.Rows.Count == 0)
                return "";

            lPkAlunos.Clear();
            lPKEE.Clear();
            // actualiza lista de pkAlunos e pkEE
            foreach (DataRow r in result.Rows)
            {
                int pkAluno = 0;
                // trata o caso em que as matriculas ja são registadas com o prefixo
                int.TryParse(r["ERPPK_ALUNO"].ToString().Replace("PROF_",""), out pkAluno);
                lPkAlunos.Add(pkAluno);

                int pkEE = 0;
                // GetSQL builds ERPPK_EE as 'PROF_' plus the guardian number, so the prefix must
                // be stripped here; a null guardian makes the SQL concatenation null under SQL
                // Server's default setting, ToString gives "" and 0 is stored.
                int.TryParse(r["ERPPK_EE"].ToString().Replace("PROF_",""), out pkEE);
                lPKEE.Add(pkEE);
            }

            return Utils.CriaCSV(result, 0);
        }

        /// <summary>
        /// {2} is the requested year and {3} the current one. When they are equal, rows without an
        /// averbamento get 'N/A' as their result; otherwise FK_Ano 16 gives 'Concluiu' and any
        /// other value gives 'Transita'. The LMS and LMT subqueries ignore lines with situation 5
        /// and keep one status and one shift offer per enrolment (the minimum ids), so an enrolment
        /// whose lines are all situation 5 is dropped. CICLO spans Anolectivo+14-FK_Ano to
        /// Anolectivo+17-FK_Ano: year 2023 with FK_Ano 15 gives "2022-2025". ESCGlobal joins one
        /// D_ESCOLA row to every row as the fallback agrupamento.
        /// </summary>
        public string GetSQL(int anoLetivo, int anoLetivoAtual)
        {
            string dbName = SQL.GetBdName(BdItem.Profissional) + ".dbo.";
            string dbIdent = SQL.GetBdName(BdItem.Identidade) + ".dbo.";

            return string.Format(@"
select distinct 
    'PROF_' + cast(m.pk_matricula as varchar) ERPPK_MATRICULA, 
    m.FK_Aluno ERPPK_ALUNO, 
    t.AnoLectivo ANO_LECTIVO_MATRICULA, 
    s.Abreviatura COD_STATUS_MATRICULA, 
    s.Descricao NOME_STATUS_MATRICULA, 
    m.DataMatricula DATA_STATUS_MATRICULA, 
    '' COD_RESULTADO_MATRICULA, 
    CASE WHEN averb.Averbamento IS NOT NULL THEN averb.Averbamento 
    WHEN {2} = {3} then 'N/A' 
	When t.FK_Ano  = 16 THEN 'Concluiu' 
	WHEN t.FK_Ano  <> 16 THEN  'Transita'
    ELSE 'N/A' END as NOME_RESULTADO_MATRICULA,
    '' DATA_RESULTADO_MATRICULA, 
    isnull(ESCGlobal.CodigoEscola, ESC.CodigoEscola) COD_AGRUPAMENTO, 
    isnull(ESCGlobal.NomeEscola, ESC.NomeEscola) NOME_AGRUPAMENTO, 
    ESC.CodigoEscola COD_ESCOLA, 
    ESC.NomeEscola NOME_ESCOLA,  
    'PROF_' + cast(t.PK_Turma as varchar) COD_TURMA, 
    cast(anEsc.designacao as varchar) + 'º Ano ' + cast(t.Designacao as varchar) NOME_TURMA, 
    anesc.PK_NomeAnoEscolar COD_NIVEL_ESCOLAR, 
    anesc.Designacao NOME_NIVEL_ESCOLAR, 
    C.FK_NivelEnsino COD_NIVEL_ESCOLAR_GRUPO, 
    case anEsc.FK_NivelEnsino WHEN 5 THEN 'SEC' ELSE cast(anEsc.FK_NivelEnsino as varchar) + 'º Ciclo' END NOME_NIVEL_ESCOLAR_GRUPO, 
    'PROF_' + cast(c.PK_Curso as varchar) COD_CURSO, 
    c.Nome NOME_CURSO, 
    isnull(M.EscalaoAse, '--') COD_ASE, 
    isnull(M.EscalaoAse, '--') NOME_ASE, 
    '' DATA_INICIO_ASE, '' VALOR_RENDIMENTO, '' VALOR_HABITACAO, '' VALOR_DESPESAS_SAUDE, 
    i.NElementosAgregado NR_PESSOAS_AGREGADO, 
    'N' TEM_ENSINO_ARTICULADO, 
    CASE ISNULL(m.TemComputador, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_COMPUTADOR, 
    CASE ISNULL(m.TemInternet, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_INTERNET, 
    CASE ISNULL(m.UsaTransporte, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_TRANSPORTE_ESCOLAR, 
    CASE ISNULL(m.AutorizaSairLivre, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_LIVRE, 
    CASE ISNULL(m.AutorizaSairAlmoco, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ALMOCO, 
    CASE ISNULL(m.AutorizaSairTempo, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ULT_TEMPO, 
    'PROF_' + cast(m.EncarregadoEducacao as varchar) ERPPK_EE,
	CASE ISNULL(m.AlunoComNEE, 0) WHEN 1 THEN 'S' ELSE 'N' END NEE, 
	CASE ISNULL(m.AlunoCEI, 0) WHEN 1 THEN 'S' ELSE 'N' END CEI,
	m.NumeroOrdemTurma NUMERO_NA_TURMA,
    cast(Anolectivo + (14 - FK_Ano) as varchar) + '-' + cast(Anolectivo + (17 - FK_Ano) as varchar) CICLO
    from {0}M_Matricula M 
    join (select FK_Matricula, min(FK_SituacaoMatricula) FK_SituacaoMatricula
        from {0}M_LinhaMatricula
        where FK_SituacaoMatricula <> 5
        group by FK_Matricula) LMS on LMS.FK_Matricula = PK_Matricula
    join (select FK_Matricula, min(Fk_OfertaTurno) Fk_OfertaTurno
        from {0}M_LinhaMatricula
        where FK_SituacaoMatricula <> 5
        group by FK_Matricula) LMT on LMT.FK_Matricula = PK_Matricula
    left join {0}D_Averbamento averb on pk_averbamento = M.fk_averbamento
    join {0}M_OfertaTurno on PK_OfertaTurno = LMT.FK_OfertaTurno
    join {0}M_OfertaCurricular on PK_OfertaCurricular = FK_OfertaCurricular 
    join {0}M_Turma T on PK_Turma = FK_Turma 
    join {0}C_DistribuicaoCurricular on PK_DistribuicaoCurricular = FK_DistribuicaoCurricular 
    join {0}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {0}C_Curso C on PK_Curso = FK_Curso 
    join {0}D_SituacaoMatricula s on PK_SituacaoMatricula = LMS.FK_SituacaoMatricula
    join {1}I_IdentAluno I on PK_IdentAluno = m.FK_Aluno 
    join {0}D_NomeAnoEscolar anEsc on anEsc.PK_NomeAnoEscolar = t.FK_Ano 
    join {1}D_EscolasAgrupamento ESC on T.FK_EscolaAgrupamento = PK_EscolaAgrupamento
    join (select top 1 * from {1}D_ESCOLA) AS ESCGlobal ON 1 = 1 
where t.AnoLectivo = {2}", /*0*/dbName, /*1*/dbIdent, /*2*/anoLetivo, anoLetivoAtual );
        }

    }
}
