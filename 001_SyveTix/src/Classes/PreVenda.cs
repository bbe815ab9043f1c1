/*
 * Data shapes for a pre-sale. PreVenda extends Venda with preVendaIdentificador.
 * RetornoTransacaoPreVenda groups a pre-sale's valor, parcelas, tipoPagamento, status, produtos
 * and vendas.
 */
using System.Collections.Generic;

namespace SyveTix.Classes
{
    public class RetornoCadastroPreVenda
    {
        public int Id { get; set; }
    }

    public class PreVenda : Venda
    {
        public string preVendaIdentificador { get; set; }
    }

    public class RetornoTransacaoPreVenda
    {
        public int id { get; set; }
        public string identificador { get; set; }
        public string descricao { get; set; }
        public decimal valor { get; set; }
        public int parcelas { get; set; }
        public int tipoPagamento { get; set; }
        /// <summary>
        /// status is a StatusPreVenda object that pairs an integer key with a text value, not an
        /// enum.
        /// </summary>
        public StatusPreVenda status { get; set; }
        public List<Produto> produtos { get; set; }
        /// <summary>
        /// Each entry is a PreVenda, so it carries every Venda field plus preVendaIdentificador.
        /// </summary>
        public List<PreVenda> vendas { get; set; }
    }

    public class StatusPreVenda
    {
        public int key { get; set; }
        public string value { get; set; }
    }
}
