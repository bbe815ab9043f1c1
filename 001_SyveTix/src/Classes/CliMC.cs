namespace SyveTix.Classes
{
    /// <summary>
    /// Configurações lidas do arquivo CliMC.ini (ver winPrincipal.CarregaArquivoCliMC)
    /// </summary>
    public class CliMC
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
        /// <summary>
        /// ConfirmacaoAutomatica
        /// </summary>
        public string ConfirmacaoAutomatica { get; set; }
        /// <summary>
        /// ExibirQrCode
        /// </summary>
        public string ExibirQrCode { get; set; }
        /// <summary>
        /// NomeImpressora
        /// </summary>
        public string NomeImpressora { get; set; }
        /// <summary>
        /// TimeoutPinpad
        /// </summary>
        public int TimeoutPinpad { get; set; }
        /// <summary>
        /// InfoPinpad
        /// </summary>
        public string InfoPinpad { get; set; }
    }
}
