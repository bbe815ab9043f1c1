namespace SyveTix.Classes
{
    /// <summary>
    /// Configurações lidas do arquivo CliSiTef.ini (ver winPrincipal.CarregaArquivoSitef)
    /// </summary>
    public class CliSitef
    {
        /// <summary>
        /// HabilitaRedeCTF
        /// </summary>
        public string HabilitaRedeCTF { get; set; }
        /// <summary>
        /// HabilitaRedeConductor
        /// </summary>
        public string HabilitaRedeConductor { get; set; }
        /// <summary>
        /// HabilitaRedeTricard
        /// </summary>
        public string HabilitaRedeTricard { get; set; }
        /// <summary>
        /// HabilitaRedeSenff
        /// </summary>
        public string HabilitaRedeSenff { get; set; }
        /// <summary>
        /// HabilitaRedeStarfiche
        /// </summary>
        public string HabilitaRedeStarfiche { get; set; }
        /// <summary>
        /// Porta
        /// </summary>
        public string Porta { get; set; }
        /// <summary>
        /// MensagemPadrao
        /// </summary>
        public string MensagemPadrao { get; set; }
        /// <summary>
        /// TransacoesAdicionaisHabilitadas
        /// </summary>
        public string TransacoesAdicionaisHabilitadas { get; set; }
    }
}
