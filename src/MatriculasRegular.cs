/*
 * Exports the enrolments of one school year from the Regular database as CSV, rewriting each row's
 * result through Utils.CalculaSituacao and recording its student and guardian keys. GetCSV runs
 * the query from GetSQL, makes the two result columns writable, and rewrites them row by row. In
 * the same pass it fills lPkAlunos and lPKEE in row order, then passes the table to Utils.CriaCSV.
 * An empty result returns "" and leaves the lists from the previous call untouched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using InovarMais.Core;
using InovarMais.Core.Shared;
using System.Data;

namespace selneLor
{
    public class MatriculasRegular 
    {
        /// <summary>
        /// Both lists are created in the constructor, so they are never null; each holds one value
        /// per exported row, with 0 where parsing fails.
        /// </summary>
        public List<int> lPkAlunos;
        public List<int> lPKEE;

        public MatriculasRegular()
        {
            lPkAlunos = new List<int>();
            lPKEE = new List<int>();
        }
        public string GetCSV(int anoLetivo)
        {

            var result = SQL.Q(BdItem.Regular, GetSQL(anoLetivo), SQL.EmptyParam);

            if (result.Rows.Count == 0)
                return "";

            lPkAlunos.Clear();
            lPKEE.Clear();

            // Both columns are filled by the query from literals or CASE text, so they are made
            // writable and allowed up to 50 characters before the loop stores the codes and
            // descriptions from CalculaSituacao.
            result.Columns["COD_RESULTADO_MATRICULA"].ReadOnly = false;
            result.Columns["NOME_RESULTADO_MATRICULA"].ReadOnly = false;
            result.Columns["COD_RESULTADO_MATRICULA"].MaxLength = 50;
            result.Columns["NOME_RESULTADO_MATRICULA"].MaxLength = 50;

            // verifica o nivel de ensino do resultado e calcula para validar resultados requeridos pela DGEEC
            foreach (System.Data.DataRow r in result.Rows)
            {
                // COD_NIVEL_ESCOLAR_GRUPO comes from m.fk_nivel; a null or non-numeric value
                // leaves nivel at 0, and that 0 is still passed to CalculaSituacao.
                int nivel = 0;
                int.TryParse(r["COD_NIVEL_ESCOLAR_GRUPO"].ToString(), out nivel);
                string nomeSituacao = r["NOME_RESULTADO_MATRICULA"].ToString().Trim();
                // The SQL already turns null or '' into 'N/A'; this also catches text made only of
                // spaces, which is empty after Trim.
                if (string.IsNullOrEmpty(nomeSituacao))
                    nomeSituacao = "N/A";
                Situacao s = Utils.CalculaSituacao(nomeSituacao, nivel);

                // The computed Situacao replaces the text from the query, so the CSV carries its
                // Codigo and Descricao, not TransitaExtenso or the evaluation.
                r["COD_RESULTADO_MATRICULA"] = s.Codigo;
                r["NOME_RESULTADO_MATRICULA"] = s.Descricao;


                // pkAluno e pkEE
                int pkAluno = 0;
                // trata o caso em que as matriculas ja são registadas com o prefixo
                int.TryParse(r["ERPPK_ALUNO"].ToString().Replace("REG_", ""), out pkAluno);
                lPkAlunos.Add(pkAluno);

                int pkEE = 0;
                // ERPPK_EE is built in SQL as 'REG_' plus the guardian number, so the prefix is
                // removed before parsing; ERPPK_ALUNO above is the bare FK_Aluno unless already
                // prefixed.
                int.TryParse(r["ERPPK_EE"].ToString().Replace("REG_", ""), out pkEE);
                lPKEE.Add(pkEE);
            }


            return Utils.CriaCSV(result, 0);

        }

        /// <summary>
        /// {0} is the Regular database, {1} MISI and {2} Identidade, which also holds
        /// D_EscolasAgrupamento, D_NomeAnoEscolar and I_IdentAluno. The result is TransitaExtenso
        /// when present, else the matched evaluation, else 'N/A'. The status date falls back to
        /// DataMatricula. The school and agrupamento come from MISI through left joins, with the
        /// agrupamento falling back to the school. Every M_LinhaMatricula line is joined without a
        /// filter, so DISTINCT merges only identical rows. An enrolment whose lines differ in
        /// course yields several rows, and therefore several list entries.
        /// </summary>
        public string GetSQL(int anoLetivo)
        {

            string dbName = SQL.GetBdName(BdItem.Regular) + ".dbo.";
            string dbIdent = SQL.GetBdName(BdItem.Identidade) + ".dbo.";
            string dbMisi = SQL.GetBdName(BdItem.MISI) + ".dbo.";


            return string.Format(
@"
select distinct 
    'REG_' + cast(m.pk_matricula as varchar) ERPPK_MATRICULA, 
    m.FK_Aluno ERPPK_ALUNO, 
    t.AnoLectivo ANO_LECTIVO_MATRICULA, 
    s.Abreviatura COD_STATUS_MATRICULA, 
    s.Descricao NOME_STATUS_MATRICULA, 
    ISNULL(convert(datetime,m.DataSituacaoDaMatricula, 102), convert(datetime,m.DataMatricula,102)) 'DATA_STATUS_MATRICULA', 
    '' 'COD_RESULTADO_MATRICULA', 
    case when (TransitaExtenso is null or TransitaExtenso ='') then 
	case when (AM.Avaliacao is null or AM.Avaliacao ='') then 'N/A' Else Am.avaliacao end 
	else TransitaExtenso end as NOME_RESULTADO_MATRICULA,
    '' DATA_RESULTADO_MATRICULA, 
    isnull(agrpMisi.Cod_Agrupamento, escMisi.Cod_Escola) COD_AGRUPAMENTO, 
    isnull(agrpMisi.Nome_Agrupamento, escMisi.Nome) NOME_AGRUPAMENTO, 
    escMisi.Cod_Escola COD_ESCOLA, 
    escMisi.Nome NOME_ESCOLA, 
    'REG_' + cast(t.PK_Turma as varchar) COD_TURMA, 
    anesc.NomeAbreviadoParaTurma + ' ' + t.Designacao collate database_default NOME_TURMA, 
    anesc.PK_NomeAnoEscolar COD_NIVEL_ESCOLAR, 
    anesc.Designacao NOME_NIVEL_ESCOLAR, 
    m.fk_nivel COD_NIVEL_ESCOLAR_GRUPO, 
    case anEsc.FK_NivelEnsino WHEN 5 THEN 'SEC' ELSE anEsc.NomeExtensoParaTurma END NOME_NIVEL_ESCOLAR_GRUPO, 
    'REG_' + cast(c.PK_Curso as varchar) COD_CURSO, 
    c.Nome + ' ' + c.DecretoLei NOME_CURSO, 
    isnull(M.EscalaoAse, '--') COD_ASE, 
    isnull(M.EscalaoAse, '--') NOME_ASE, 
    '' DATA_INICIO_ASE, '' VALOR_RENDIMENTO, '' VALOR_HABITACAO, '' VALOR_DESPESAS_SAUDE, 
    i.NElementosAgregado NR_PESSOAS_AGREGADO, 
    CASE ISNULL(m.AlunoComEnsinoArticulado, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_ENSINO_ARTICULADO, 
    CASE ISNULL(m.TemComputador, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_COMPUTADOR, 
    CASE ISNULL(m.TemInternet, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_INTERNET, 
    CASE ISNULL(m.UsaTransporte, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_TRANSPORTE_ESCOLAR, 
    CASE ISNULL(m.AutorizaSairLivre, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_LIVRE, 
    CASE ISNULL(m.AutorizaSairAlmoco, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ALMOCO, 
    CASE ISNULL(m.AutorizaSairTempo, 0) WHEN 1 THEN 'S' ELSE 'N' END TEM_SAIDA_ULT_TEMPO, 
    'REG_' + cast(m.FK_EncarregadoEducacao as varchar) ERPPK_EE,
	CASE ISNULL(m.AlunoComNEE, 0) WHEN 1 THEN 'S' ELSE 'N' END NEE, 
	CASE ISNULL(m.CEI, 0) WHEN 1 THEN 'S' ELSE 'N' END CEI,
	m.NumeroOrdemTurma NUMERO_NA_TURMA,
    'N/A' CICLO
from {0}M_Matricula M 
    join {0}m_turma t on PK_Turma = FK_Turma 
    join {1}[SituacaoMatricula] s on FK_SituacaoDaMatricula = PK_SituacaoMatricula 
    join {2}D_EscolasAgrupamento escAgrp on PK_EscolaAgrupamento = T.FK_Escola 
    left join {1}Escolas_MISI escMisi on escMisi.Cod_Escola = escAgrp.CodigoEscolaMISI 
    left join {1}Agrupamentos_MISI agrpMisi on agrpMisi.Cod_Agrupamento = escMisi.Agrup_ID 
    join {2}D_NomeAnoEscolar anEsc on anEsc.PK_NomeAnoEscolar = M.FK_AnoNaTurma 
    join {0}M_LinhaMatricula on PK_Matricula = FK_Matricula 
    join {0}M_OfertaTurno on PK_OfertaTurno = FK_OfertaTurno 
    join {0}M_OfertaCurricular on PK_OfertaCurricular = FK_OfertaCurricular 
    join {0}C_MatrizCurricular on PK_MatrizCurricular = FK_MatrizCurricular 
    join {0}C_Curso c on PK_Curso = FK_Curso 
    join {2}I_IdentAluno I on PK_IdentAluno = m.FK_Aluno
    left join {0}M_AvaliacaoMatriculaTurma AMT on AMT.FK_Matricula = m.PK_Matricula AND AMT.FK_Turma = m.FK_Turma
    left join {0}D_AvaliacaoMatricula AM on AM.PK_AvaliacaoMatricula = AMT.FK_AvaliacaoMatricula
where t.AnoLectivo = {3} ", /*0*/dbName, /*1*/dbMisi, /*2*/dbIdent, /*3*/anoLetivo);
        }
    }
}
