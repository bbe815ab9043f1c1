/*
 * Data holders for the application configuration. dtoConfiguracao keeps every setting as a string
 * in general, email and SMS groups, plus a list of per-company entries of type
 * dtoConfiguracaoEmpresa. Nothing here parses or checks the values: flags, numbers, ports and
 * times all stay as text, and any code that reads them must do the conversion. The constructor
 * creates an empty company list so that a new instance starts with a non-null arrEmpresas.
 */
using System.Collections.Generic;

namespace SyveTix.Classes
{
    public class dtoConfiguracao
    {
        /// <summary>
        /// Only the list is initialised; every string property starts as null until something
        /// assigns it.
        /// </summary>
        public dtoConfiguracao()
        {
            arrEmpresas = new List<dtoConfiguracaoEmpresa>();
        }

        /// <summary>
        /// Company entries. Nothing in this class ties their number to QTDEEMPRESAS or their order
        /// to each entry's INDICE.
        /// </summary>
        public List<dtoConfiguracaoEmpresa> arrEmpresas { get; set; }
        public string ENDERECO { get; set; }
        public string PORTA { get; set; }
        public string MENSAGEM { get; set; }
        public string CAMINHO { get; set; }
        public string VIAS { get; set; }
        public string RESTART { get; set; }
        public string DESCONECTAAUTO { get; set; }
        public string GERARLOG { get; set; }
        public string CARTAODIGITADO { get; set; }
        public string POSICAOYCUPOMESTENDIDO { get; set; }
        public string CUPOMESTENDIDO { get; set; }
        public string PING { get; set; }
        public string ENDLOCAL { get; set; }
        public string MPORTAABERTA { get; set; }
        public string LOGINCONSULTA { get; set; }
        public string SENHACONSULTA { get; set; }
        public string MODULORELATORIO { get; set; }
        public string EFA { get; set; }
        public string POSICAOX { get; set; }
        public string POSICAOY { get; set; }
        public string PROXY { get; set; }
        public string LOGINRECARGA { get; set; }
        public string SENHARECARGA { get; set; }
        public string LOJARECARGA { get; set; }
        public string VENDACREDITO { get; set; }
        public string VENDADEBITO { get; set; }
        public string QTDEPARCELAS { get; set; }
        public string PARCELAMIN { get; set; }
        public string LAYOUT { get; set; }
        public string RECARGACREDITO { get; set; }
        public string RECARGADEBITO { get; set; }
        public string TAXARECCREDITO { get; set; }
        public string TAXARECDEBITO { get; set; }
        public string GERENCIARPINPAD { get; set; }
        public string SENHACONFIG { get; set; }


        //Configuração de Email

        public string EMAIL { get; set; }
        /// <summary>
        /// Like the other settings, the SMTP port and SSL switch are strings here and are converted
        /// by whoever reads them.
        /// </summary>
        public string LOGINEMAIL { get; set; }
        public string SENHAEMAIL { get; set; }
        public string SMTP { get; set; }
        public string SSL { get; set; }
        public string PORTASMTP { get; set; }
        public string EMAILFROM { get; set; }
        public string CHKTRANSCANCELADA { get; set; }
        public string CHKRESUMOVENDAS { get; set; }
        public string CHKTRANSACAOPENDENTE { get; set; }
        public string MSKHORAVENDAS { get; set; }
        public string MSKHORASRECARGAS { get; set; }

        //Configuração de SMS
        public string CELULARPRINCIPALSMS { get; set; }
        /// <summary>
        /// Both phone numbers are kept as free text with no format check here.
        /// </summary>
        public string CELULARSECUNDARIOSMS { get; set; }
        public string CHKTRANSCANCELADASMS { get; set; }
        public string CHKRESUMOVENDASSMS { get; set; }
        public string CHKTRANSACAOPENDENTESMS { get; set; }
        public string MSKHORAVENDASSMS { get; set; }
        public string SOLICITAACAOPINPAD { get; set; }
        public string SENHACANC { get; set; }
        /// <summary>
        /// Stored separately from arrEmpresas.Count, and nothing in this class keeps the two in
        /// step.
        /// </summary>
        public string QTDEEMPRESAS { get; set; }
        public string OPCOESPARCELAMENTO { get; set; }
        public string MODELOLEITORCARTAO { get; set; }
        public string INSTALLER { get; set; }
        public string TIMERAGUARDARSERVIDOR { get; set; }
        public string TEFHOUSE { get; set; }
    }

    public class dtoConfiguracaoEmpresa
    {
        /// <summary>
        /// INDICE is a string field on each entry; this class does not check it for uniqueness or
        /// sequence.
        /// </summary>
        public string INDICE { get; set; }
        public string CNPJ { get; set; }
        public string RAZAO { get; set; }
        public string EMPRESA { get; set; }
        public string FILIAL { get; set; }
        public string PDV { get; set; }
        public string SKT { get; set; }
        public string SKT2 { get; set; }
        public string SENHAVENDA { get; set; }
    }
}
