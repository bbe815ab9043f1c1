namespace SyveTix.Classes
{
    /// <summary>
    /// Dados do comprovante de uma venda QR Code (ver winPrincipal.GerarComprovanteQrMelnovo)
    /// </summary>
    public class Retorno
    {
        /// <summary>
        /// cnpj
        /// </summary>
        public string cnpj { get; set; }
        /// <summary>
        /// valor
        /// </summary>
        public decimal valor { get; set; }
        /// <summary>
        /// autorizacao
        /// </summary>
        public string autorizacao { get; set; }
    }
}
