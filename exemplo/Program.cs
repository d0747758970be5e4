using InovarMais.Core;
using InovarMais.Core.Shared;
using selneLor;
using SqlServer;
using System;

namespace exemplo
{
    /// <summary>
    /// Plays the calling program: points the five databases at the SQL Server stand-in and prints
    /// the three exports for the school year given as the first argument.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            int anoLetivo = int.Parse(args[0]);

            SQL.Fornecedor = SqlServerStandIn.Instance;
            foreach (BdItem bd in Enum.GetValues<BdItem>())
                SQL.Ligacoes[bd] = "Host=/tmp/sqlserver-standin;Database=" + bd;

            var regular = new MatriculasRegular();
            Console.WriteLine("== Matrículas regular\n" + regular.GetCSV(anoLetivo));
            Console.WriteLine("Alunos: " + string.Join(",", regular.lPkAlunos) + "; EE: " + string.Join(",", regular.lPKEE) + "\n");

            var profissional = new MatriculasProfissional();
            Console.WriteLine("== Matrículas profissional\n" + profissional.GetCSV(anoLetivo));
            Console.WriteLine("Alunos: " + string.Join(",", profissional.lPkAlunos) + "; EE: " + string.Join(",", profissional.lPKEE) + "\n");

            Console.WriteLine("== Professores\n" + new Professores().GetCSV());
        }
    }
}
