namespace InovarMais.Core.Shared
{
    /// <summary>
    /// An enrolment result as a code and its description, e.g. "T" / "Transitou".
    /// </summary>
    public class Situacao
    {
        public string Codigo { get; }
        public string Descricao { get; }

        public Situacao(string codigo, string descricao)
        {
            Codigo = codigo;
            Descricao = descricao;
        }
    }
}
