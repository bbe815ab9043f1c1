namespace SyveTix.Classes
{
    /// <summary>
    /// TrnEnvio
    /// </summary>
    public class TrnEnvio
    {
        /// <summary>
        /// Id
        /// </summary>
        public int Id { get; set; }
        /// <summary>
        /// Cupom fiscal
        /// </summary>
        public string CupomFiscal { get; set; } = string.Empty;
        /// <summary>
        /// DataFiscal
        /// </summary>
        public string DataFiscal { get; set; } = string.Empty;
        /// <summary>
        /// HoraFiscal
        /// </summary>
        public string HoraFiscal { get; set; } = string.Empty;
        /// <summary>
        /// CodigoAutorizacao
        /// </summary>
        public string CodigoAutorizacao { get; set; } = string.Empty;
        /// <summary>
        /// Nsu
        /// </summary>
        public string Nsu { get; set; } = string.Empty;
        /// <summary>
        /// NsuHost
        /// </summary>
        public string NsuHost { get; set; } = string.Empty;
        /// <summary>
        /// Valor
        /// </summary>
        public string Valor { get; set; } = string.Empty;

        /// <summary>
        /// Data
        /// </summary>
        public string Data { get; set; } = string.Empty;
        /// <summary>
        /// Parcelas
        /// </summary>
        public string Parcelas { get; set; } = "0";
        /// <summary>
        /// CodigoResposta
        /// </summary>
        public string CodigoResposta { get; set; } = string.Empty;
        /// <summary>
        /// Codigo serviço
        /// </summary>
        public string CodigoServico { get; set; } = string.Empty;
        /// <summary>
        /// Serviço
        /// </summary>
        public string Servico { get; set; } = string.Empty;
        /// <summary>
        /// MensagemErro
        /// </summary>
        public string MensagemErro { get; set; } = string.Empty;
        /// <summary>
        /// Pdv
        /// </summary>
        public string Pdv { get; set; } = string.Empty;
        /// <summary>
        /// CodigoEmpresa
        /// </summary>
        public string CodigoEmpresa { get; set; } = string.Empty;
        /// <summary>
        /// CodigoFilial
        /// </summary>
        public string CodigoFilial { get; set; } = string.Empty;
        /// <summary>
        /// Origem
        /// </summary>
        public string Origem { get; set; } = string.Empty;
        /// <summary>
        /// Tecnologia
        /// </summary>
        public string Tecnologia { get; set; } = string.Empty;
        /// <summary>
        /// TecnologiaIdentificacao
        /// </summary>
        public string TecnologiaIdentificacao { get; set; } = string.Empty;
        /// <summary>
        /// BandeiraNome
        /// </summary>
        public string BandeiraNome { get; set; } = string.Empty;
        /// <summary>
        /// RedeNome
        /// </summary>
        public string RedeNome { get; set; } = string.Empty;

        /// <summary>
        /// CNPJ
        /// </summary>
        public string Cnpj { get; set; } = string.Empty;
        /// <summary>
        /// CodigoEstabelecimento
        /// </summary>
        public string CodigoEstabelecimento { get; set; } = string.Empty;
        /// <summary>
        /// NumeroCartao
        /// </summary>
        public string NumeroCartao { get; set; } = string.Empty;
        /// <summary>
        /// CodigoRede
        /// </summary>
        public string CodigoRede { get; set; } = string.Empty;
        /// <summary>
        /// DataHora
        /// </summary>
        public string DataHora { get; set; } = string.Empty;
        /// <summary>
        /// PrePago (1 = Sim / 0 = Não)
        /// </summary>
        public string PrePago { get; set; } = string.Empty;
        /// <summary>
        /// CodigoBandeira
        /// </summary>
        public string CodigoBandeira { get; set; } = string.Empty;
        /// <summary>
        /// TransacaoEnviada
        /// </summary>
        public string TransacaoEnviada { get; set; } = "0";
        /// <summary>
        /// TransacaoCancelada
        /// </summary>
        public string TransacaoCancelada { get; set; } = "0";
        /// <summary>
        /// GRUPOSERVICO
        /// </summary>
        public string GrupoServico { get; set; } = string.Empty;

        /// <summary>
        /// ISCANCELAMENTO
        /// </summary>
        public bool IsCancelamento { get; set; }

    }
}
