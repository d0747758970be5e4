namespace InovarMais.Core.Shared
{
    /// <summary>
    /// The program's databases. Each one has its connection string in SQL.Ligacoes.
    /// </summary>
    public enum BdItem
    {
        Regular,
        Profissional,
        Identidade,
        MISI,
        Pessoal
    }
}
