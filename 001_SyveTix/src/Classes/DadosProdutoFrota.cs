namespace SyveTix.Classes
{
    /// <summary>
    /// Item (produto) de uma venda frota, recebido em Parametro.ArrItens
    /// </summary>
    public class DadosProdutoFrota
    {
    }
}
