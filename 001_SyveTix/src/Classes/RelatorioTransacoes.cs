using System.Collections.Generic;

namespace SyveTix.Classes
{
    /// <summary>
    /// RelatorioTransacoes
    /// </summary>
    public class RelatorioTransacoes
    {
        /// <summary>
        /// PaginaAtual
        /// </summary>
        public int PaginaAtual { get; set; }
        /// <summary>
        /// UltimaPagina
        /// </summary>
        public int UltimaPagina { get; set; }
        /// <summary>
        /// QtdeRegistrosPorPagina
        /// </summary>
        public int QtdeRegistrosPorPagina { get; set; }
        /// <summary>
        /// Transacoes
        /// </summary>
        public List<Transacao> Transacoes { get; set; }

    }
}
