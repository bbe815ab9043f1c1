using System;

namespace SyveTix.Classes
{
    /// <summary>
    /// Transacao
    /// </summary>
    public class Transacao
    {
        /// <summary>
        /// RedeNome
        /// </summary>
        public string RedeNome { get; set; }
        /// <summary>
        /// BandeiraNome
        /// </summary>
        public string BandeiraNome { get; set; }
        /// <summary>
        /// ServicoDescricao
        /// </summary>
        public string ServicoDescricao { get; set; }
        /// <summary>
        /// TransacaoNSU
        /// </summary>
        public string TransacaoNSU { get; set; }
        /// <summary>
        /// TransacaoDataHoraEstabelecimento
        /// </summary>
        public DateTime? TransacaoDataHoraEstabelecimento { get; set; }
        /// <summary>
        /// TransacaoDataHoraAdministradora
        /// </summary>
        public DateTime? TransacaoDataHoraAdministradora { get; set; }
        /// <summary>
        /// TransacaoValor
        /// </summary>
        public decimal TransacaoValor { get; set; }
        /// <summary>
        /// TransacaoValorTaxaServico
        /// </summary>
        public int TransacaoValorTaxaServico { get; set; }
        /// <summary>
        /// TransacaoNumeroConta
        /// </summary>
        public string TransacaoNumeroConta { get; set; }
        /// <summary>
        /// TransacaoCodigoAutorizacao
        /// </summary>
        public string TransacaoCodigoAutorizacao { get; set; }
        /// <summary>
        /// TransacaoNsuHost
        /// </summary>
        public string TransacaoNsuHost { get; set; }
        /// <summary>
        /// TransacaoCodResposta
        /// </summary>
        public string TransacaoCodResposta { get; set; }
        /// <summary>
        /// TransacaoQtdParcelas
        /// </summary>
        public int TransacaoQtdParcelas { get; set; }
        /// <summary>
        /// TransacaoTerminal
        /// </summary>
        public string TransacaoTerminal { get; set; }
    }
}
