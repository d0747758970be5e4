-- Stand-in for SQL Server: the five databases as schemas of one PostgreSQL database, with the tables and
-- columns that the exports read (bit -> smallint, datetime -> timestamp), and T-SQL's string + and isnumeric.
create operator + (leftarg = text, rightarg = text, function = textcat);
create function isnumeric(text) returns int language sql immutable as $$ select case when $1 ~ '^\s*[0-9]+\s*$' then 1 else 0 end $$;
create schema Regular;
create schema Profissional;
create schema Identidade;
create schema MISI;
create schema Pessoal;

create table Regular.M_Matricula (PK_Matricula int, FK_Aluno int, FK_Turma int, FK_SituacaoDaMatricula int, FK_AnoNaTurma int, FK_Nivel int, DataMatricula timestamp, DataSituacaoDaMatricula timestamp, TransitaExtenso varchar, EscalaoAse varchar, AlunoComEnsinoArticulado smallint, TemComputador smallint, TemInternet smallint, UsaTransporte smallint, AutorizaSairLivre smallint, AutorizaSairAlmoco smallint, AutorizaSairTempo smallint, FK_EncarregadoEducacao int, AlunoComNEE smallint, CEI smallint, NumeroOrdemTurma int);
create table Regular.M_Turma (PK_Turma int, AnoLectivo int, FK_Escola int, Designacao varchar);
create table Regular.M_LinhaMatricula (FK_Matricula int, FK_OfertaTurno int);
create table Regular.M_OfertaTurno (PK_OfertaTurno int, FK_OfertaCurricular int);
create table Regular.M_OfertaCurricular (PK_OfertaCurricular int, FK_MatrizCurricular int);
create table Regular.C_MatrizCurricular (PK_MatrizCurricular int, FK_Curso int);
create table Regular.C_Curso (PK_Curso int, Nome varchar, DecretoLei varchar);
create table Regular.M_AvaliacaoMatriculaTurma (FK_Matricula int, FK_Turma int, FK_AvaliacaoMatricula int);
create table Regular.D_AvaliacaoMatricula (PK_AvaliacaoMatricula int, Avaliacao varchar);

create table Profissional.M_Matricula (PK_Matricula int, FK_Aluno int, FK_Averbamento int, DataMatricula timestamp, EscalaoAse varchar, TemComputador smallint, TemInternet smallint, UsaTransporte smallint, AutorizaSairLivre smallint, AutorizaSairAlmoco smallint, AutorizaSairTempo smallint, EncarregadoEducacao int, AlunoComNEE smallint, AlunoCEI smallint, NumeroOrdemTurma int);
create table Profissional.M_LinhaMatricula (FK_Matricula int, FK_SituacaoMatricula int, FK_OfertaTurno int);
create table Profissional.D_Averbamento (PK_Averbamento int, Averbamento varchar);
create table Profissional.M_OfertaTurno (PK_OfertaTurno int, FK_OfertaCurricular int);
create table Profissional.M_OfertaCurricular (PK_OfertaCurricular int, FK_Turma int, FK_DistribuicaoCurricular int);
create table Profissional.M_Turma (PK_Turma int, AnoLectivo int, FK_Ano int, Designacao varchar, FK_EscolaAgrupamento int);
create table Profissional.C_DistribuicaoCurricular (PK_DistribuicaoCurricular int, FK_MatrizCurricular int);
create table Profissional.C_MatrizCurricular (PK_MatrizCurricular int, FK_Curso int);
create table Profissional.C_Curso (PK_Curso int, Nome varchar, FK_NivelEnsino int);
create table Profissional.D_SituacaoMatricula (PK_SituacaoMatricula int, Abreviatura varchar, Descricao varchar);
create table Profissional.D_NomeAnoEscolar (PK_NomeAnoEscolar int, Designacao varchar, FK_NivelEnsino int);

create table Identidade.D_EscolasAgrupamento (PK_EscolaAgrupamento int, CodigoEscolaMISI varchar, CodigoEscola varchar, NomeEscola varchar);
create table Identidade.D_ESCOLA (CodigoEscola varchar, NomeEscola varchar);
create table Identidade.D_NomeAnoEscolar (PK_NomeAnoEscolar int, Designacao varchar, NomeAbreviadoParaTurma varchar, NomeExtensoParaTurma varchar, FK_NivelEnsino int);
create table Identidade.I_IdentAluno (PK_IdentAluno int, NElementosAgregado int);
create table Identidade.D_Professor (PK_Professor int, Nome varchar, NumeroContribuinte varchar, EMAIL varchar, Telefone varchar);

create table MISI.SituacaoMatricula (PK_SituacaoMatricula int, Abreviatura varchar, Descricao varchar);
create table MISI.Escolas_MISI (Cod_Escola varchar, Nome varchar, Agrup_ID varchar);
create table MISI.Agrupamentos_MISI (Cod_Agrupamento varchar, Nome_Agrupamento varchar);

create table Pessoal.Pessoal (PK_Pessoal int, CF bigint, Sexo varchar, DATA_NAS timestamp, MORADA varchar, ID_CodPostal int, DATAINIC timestamp, Vinculo int, ID_Categoria int);
create table Pessoal.T_CODIGOS_POSTAIS (PK_CodigoPostal int, Codigo varchar, CP3 varchar, Localidade varchar);
create table Pessoal.ME_Acessos (PK_MEAcessos int, VinculoContinente varchar);
create table Pessoal.CategoriaProfissional (PK_CategoriaProfissional int, CATEGORIA varchar);
create table Pessoal.PessoalHabilitacoes (FK_Pessoal int, Habilitacao int);
create table Pessoal.ME_FormacaoAcademica (PK_FormacaoAcademica int, FormacaoAcademica varchar);
