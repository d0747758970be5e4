-- Stand-in for SQL Server: sample rows for the school year 2024, a few a table, reaching each branch of the exports.
insert into MISI.SituacaoMatricula values (1, 'MA', 'Matriculado');
insert into MISI.Escolas_MISI values ('100', 'Escola Básica do Monte', 'A1'), ('200', 'Escola Secundária do Rio', null);
insert into MISI.Agrupamentos_MISI values ('A1', 'Agrupamento do Monte');

insert into Identidade.D_EscolasAgrupamento values (1, '100', 'E1', 'Escola Básica do Monte'), (2, '200', 'E2', 'Escola Secundária do Rio');
insert into Identidade.D_ESCOLA values ('AG1', 'Agrupamento do Monte');
insert into Identidade.D_NomeAnoEscolar values (6, '6º ano', '6º', 'Sexto ano', 2), (8, '8º ano', '8º', 'Oitavo ano', 3), (11, '11º ano', '11º', 'Décimo primeiro ano', 5);
insert into Identidade.I_IdentAluno values (11, 3), (12, 4), (13, 2), (31, 3), (32, 5), (33, 1);
insert into Identidade.D_Professor values (1, 'Ana Silva', '123456789', 'ana@escola.pt', '910000001'), (2, 'Bruno Costa', '234567890', 'bruno@escola.pt', null), (3, 'Carla Dias', 'PT345678', 'carla@escola.pt', '910000003');

insert into Regular.M_Turma values (1, 2024, 1, 'A'), (2, 2024, 2, 'B');
insert into Regular.M_Matricula values
    (1, 11, 1, 1, 6, 2, '2024-09-10', null, 'Transitou', 'A', 1, 1, 1, 0, 0, 0, 0, 21, 0, 0, 1),
    (2, 12, 1, 1, 8, 3, '2024-09-10', '2024-09-15', null, null, 0, 1, 0, 1, 0, 1, 0, 22, 1, 0, 2),
    (3, 13, 2, 1, 11, 5, '2024-09-11', null, '', 'B', 0, 0, 0, 0, 1, 1, 1, 23, 0, 1, 1);
insert into Regular.M_LinhaMatricula values (1, 1), (1, 2), (2, 1), (3, 3);
insert into Regular.M_OfertaTurno values (1, 1), (2, 1), (3, 2);
insert into Regular.M_OfertaCurricular values (1, 1), (2, 2);
insert into Regular.C_MatrizCurricular values (1, 1), (2, 2);
insert into Regular.C_Curso values (1, 'Ensino Básico', 'DL 55/2018'), (2, 'Ciências e Tecnologias', 'DL 55/2018');
insert into Regular.M_AvaliacaoMatriculaTurma values (1, 1, 1), (2, 1, 1);
insert into Regular.D_AvaliacaoMatricula values (1, 'Não Transitou');

insert into Profissional.D_SituacaoMatricula values (1, 'MA', 'Matriculado'), (5, 'AN', 'Anulada');
insert into Profissional.D_Averbamento values (1, 'Transferido');
insert into Profissional.D_NomeAnoEscolar values (15, '11', 5), (16, '12', 5);
insert into Profissional.C_Curso values (10, 'Técnico de Informática', 5);
insert into Profissional.C_MatrizCurricular values (10, 10);
insert into Profissional.C_DistribuicaoCurricular values (10, 10);
insert into Profissional.M_Turma values (10, 2024, 15, 'A', 1), (11, 2024, 16, 'B', 1);
insert into Profissional.M_OfertaCurricular values (10, 10, 10), (11, 11, 10);
insert into Profissional.M_OfertaTurno values (10, 10), (11, 11);
insert into Profissional.M_Matricula values
    (1, 31, null, '2022-09-05', null, 1, 1, 0, 0, 0, 0, 41, 0, 0, 1),
    (2, 32, null, '2023-09-04', 'A', 0, 1, 1, 0, 0, 0, 42, 1, 0, 2),
    (3, 33, 1, '2023-09-04', null, 1, 0, 0, 1, 1, 0, 43, 0, 1, 3);
insert into Profissional.M_LinhaMatricula values (1, 5, 10), (1, 1, 11), (2, 1, 10), (3, 1, 10);

insert into Pessoal.Pessoal values
    (1, 123456789, 'F', '1980-05-17', 'Rua do Monte, 1', 1, '2005-09-01', 1, 1),
    (2, 234567890, 'M', '1975-01-02', 'Rua do Rio; 2', 1, '2010-09-01', 1, 1),
    (3, 345678, 'F', '1990-03-04', 'Rua Nova, 3', 1, '2015-09-01', 1, 1);
insert into Pessoal.T_CODIGOS_POSTAIS values (1, '4000', null, 'Porto');
insert into Pessoal.ME_Acessos values (1, 'Quadro de Escola');
insert into Pessoal.CategoriaProfissional values (1, 'Professor');
insert into Pessoal.PessoalHabilitacoes values (1, 1), (1, 14);
insert into Pessoal.ME_FormacaoAcademica values (1, 'Licenciatura'), (14, 'Mestrado pré-Bolonha');
