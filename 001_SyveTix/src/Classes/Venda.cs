/*
 * Sale record with identifiers, a decimal valor, comprovante, status, transacoes and pinPdv.
 * PreVenda derives from it, so fields added here also appear there.
 */
using System.Collections.Generic;

namespace SyveTix.Classes
{
    public class Venda
    {
        public string identificador { get; set; }
        public string posVendaIdentificador { get; set; }
        public decimal valor { get; set; }
        public string comprovante { get; set; }
        public StatusVenda status { get; set; }
        public List<TransacaoPosTef> transacoes { get; set; }
        public PinPdv pinPdv { get; set; }
    }
}
