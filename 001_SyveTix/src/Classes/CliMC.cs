namespace SyveTix.Classes
{
    /// <summary>
    /// Configurações lidas do arquivo CliMC.ini (ver winPrincipal.CarregaArquivoCliMC): as do CliSiTef.ini e mais estas
    /// </summary>
    public class CliMC : CliSitef
    {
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
