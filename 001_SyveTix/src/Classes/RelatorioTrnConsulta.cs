using System;
using System.Collections.Generic;

namespace SyveTix.Classes
{
    /// <summary>
    /// RelatorioTrnConsultas
    /// </summary>
    public class RelatorioTrnConsulta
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
        public List<TransacaoConsulta> Transacoes { get; set; }
    }
    /// <summary>
    /// TransacaoConsulta
    /// </summary>
    public class TransacaoConsulta
    {
        /// <summary>
        /// Origem
        /// </summary>
        public string Origem { get; set; }
        /// <summary>
        /// Empresa
        /// </summary>
        public int CodigoEmpresa { get; set; }
        /// <summary>
        /// RazaoSocial
        /// </summary>
        public string RazaoSocial { get; set; }
        /// <summary>
        /// NomeFantasia
        /// </summary>
        public string NomeFantasia { get; set; }
        /// <summary>
        /// CNPJ
        /// </summary>
        public string CNPJ { get; set; }
        /// <summary>
        /// CódigoRede
        /// </summary>
        public int RedeCodigo { get; set; }
        /// <summary>
        /// RedeNome
        /// </summary>
        public string RedeNome { get; set; }
        /// <summary>
        /// RedeDescrição
        /// </summary>
        public string RedeDescricao { get; set; }
        /// <summary>
        /// RedeNomeDicionário
        /// </summary>
        public string RedeNomeDicionario { get; set; }
        /// <summary>
        /// RedeConciliadorCódigo
        /// </summary>
        public int RedeConciliadorCodigo { get; set; }
        /// <summary>
        /// BandeiraCódigo
        /// </summary>
        public int BandeiraCodigo { get; set; }
        /// <summary>
        /// BandeiraNome
        /// </summary>
        public string BandeiraNome { get; set; }
        /// <summary>
        /// BandeiraNomeDicionário
        /// </summary>
        public string BandeiraNomeDicionario { get; set; }
        /// <summary>
        /// BandeiraConciliadorCódigo
        /// </summary>
        public int BandeiraConciliadorCodigo { get; set; }
        /// <summary>
        /// GrupoServicoCodigoOrigem
        /// </summary>
        public string GrupoServicoCodigoOrigem { get; set; }
        /// <summary>
        /// GrupoServicoDescricao
        /// </summary>
        public string GrupoServicoDescricao { get; set; }
        /// <summary>
        /// ServicoCódigo
        /// </summary>
        public int ServicoCodigo { get; set; }
        /// <summary>
        /// ServicoDescrição
        /// </summary>
        public string ServicoDescricao { get; set; }
        /// <summary>
        /// TransacaoCódigo
        /// </summary>
        public int TransacaoCodigo { get; set; }
        /// <summary>
        /// TransacaoDataBruta
        /// </summary>
        public int TransacaoDataBruta { get; set; }
        /// <summary>
        /// TransacaoDataMensagem
        /// </summary>
        public DateTime TransacaoDataMensagem { get; set; }
        /// <summary>
        /// TransacaoNSU
        /// </summary>
        public string TransacaoNSU { get; set; }
        /// <summary>
        /// TransacaoNsuOriginal
        /// </summary>
        public string TransacaoNsuOriginal { get; set; }
        /// <summary>
        /// TransacaoCodigoEstabelecimento
        /// </summary>
        public string TransacaoCodigoEstabelecimento { get; set; }
        /// <summary>
        /// TransacaoDataHoraEstabelecimento
        /// </summary>
        public DateTime TransacaoDataHoraEstabelecimento { get; set; }
        /// <summary>
        /// TransacaoDataHoraAdministradora
        /// </summary>
        public DateTime TransacaoDataHoraAdministradora { get; set; }
        /// <summary>
        /// TransacaoValor
        /// </summary>
        public double TransacaoValor { get; set; }
        /// <summary>
        /// TransacaoValorTaxaServico
        /// </summary>
        public double TransacaoValorTaxaServico { get; set; }
        /// <summary>
        /// TransacaoNumeroConta
        /// </summary>
        public string TransacaoNumeroConta { get; set; }
        /// <summary>
        /// TransacaoVencmentoCartao
        /// </summary>
        public string TransacaoVencmentoCartao { get; set; }
        /// <summary>
        /// TransacaoCodigoAutorizacao
        /// </summary>
        public string TransacaoCodigoAutorizacao { get; set; }
        /// <summary>
        /// TransacaoNsuHost
        /// </summary>
        public string TransacaoNsuHost { get; set; }
        /// <summary>
        /// TransacaoStatusMensagem
        /// </summary>
        public string TransacaoStatusMensagem { get; set; }
        /// <summary>
        /// TransacaoSituacaoMensagem
        /// </summary>
        public string TransacaoSituacaoMensagem { get; set; }
        /// <summary>
        /// TransacaoCodResposta
        /// </summary>
        public string TransacaoCodResposta { get; set; }
        /// <summary>
        /// TransacaoTipoCartao
        /// </summary>
        public string TransacaoTipoCartao { get; set; }
        /// <summary>
        /// TransacaoQtdParcelas
        /// </summary>
        public int TransacaoQtdParcelas { get; set; }
        /// <summary>
        /// TransacaoDataHoraGMT
        /// </summary>
        public DateTime TransacaoDataHoraGMT { get; set; }
        /// <summary>
        /// TransacaoTipoMensagem
        /// </summary>
        public string TransacaoTipoMensagem { get; set; }
        /// <summary>
        /// TransacaoCodProcessamento
        /// </summary>
        public string TransacaoCodProcessamento { get; set; }
        /// <summary>
        /// TransacaoDataHoraServer
        /// </summary>
        public DateTime TransacaoDataHoraServer { get; set; }
        /// <summary>
        /// TransacaoVersaoGrav
        /// </summary>
        public int TransacaoVersaoGrav { get; set; }
        /// <summary>
        /// TransacaoCodigoEmpresa
        /// </summary>
        public string TransacaoCodigoEmpresa { get; set; }
        /// <summary>
        /// TransacaoCodigoFilial
        /// </summary>
        public string TransacaoCodigoFilial { get; set; }
        /// <summary>
        /// TransacaoCodigoRede
        /// </summary>
        public string TransacaoCodigoRede { get; set; }
        /// <summary>
        /// TransacaoCodigoBandeira
        /// </summary>
        public string TransacaoCodigoBandeira { get; set; }
        /// <summary>
        /// TransacaoCodigoServico
        /// </summary>
        public int TransacaoCodigoServico { get; set; }
        /// <summary>
        /// TransacaoDigSenha
        /// </summary>
        public string TransacaoDigSenha { get; set; }
        /// <summary>
        /// TransacaoReservado
        /// </summary>
        public string TransacaoReservado { get; set; }
        /// <summary>
        /// TransacaoReservado2
        /// </summary>
        public string TransacaoReservado2 { get; set; }
        /// <summary>
        /// TransacaoMensagemDisplay
        /// </summary>
        public string TransacaoMensagemDisplay { get; set; }
        /// <summary>
        /// TransacaoReferencia
        /// </summary>
        public string TransacaoReferencia { get; set; }
        /// <summary>
        /// TransacaoScope
        /// </summary>
        public string TransacaoScope { get; set; }
        /// <summary>
        /// TransacaoTefPos
        /// </summary>
        public string TransacaoTefPos { get; set; }
        /// <summary>
        /// TransacaoTerminal
        /// </summary>
        public string TransacaoTerminal { get; set; }
        /// <summary>
        /// TransacaoTerminalPix
        /// </summary>
        public string TransacaoTerminalPix { get; set; }
        /// <summary>
        /// TransacaoHash
        /// </summary>
        public string TransacaoHash { get; set; }
        /// <summary>
        /// TransacaoEnviadaConciliador
        /// </summary>
        public bool TransacaoEnviadaConciliador { get; set; }
        /// <summary>
        /// TransacaoSistemaIntegrador
        /// </summary>
        public string TransacaoSistemaIntegrador { get; set; }
        /// <summary>
        /// TransacaoCodSituacaoSitef
        /// </summary>
        public int TransacaoCodSituacaoSitef { get; set; }
        /// <summary>
        /// TransacaoConciliacaoEDI
        /// </summary>
        public bool TransacaoConciliacaoEDI { get; set; }
        /// <summary>
        /// TransacaoMensagemErro
        /// </summary>
        public string TransacaoMensagemErro { get; set; }
        /// <summary>
        /// TransacaoHomologacao
        /// </summary>
        public bool TransacaoHomologacao { get; set; }
        /// <summary>
        /// TransacaoNsuFePas
        /// </summary>
        public string TransacaoNsuFePas { get; set; }
        /// <summary>
        /// TransacaoCodRespostaSITEF
        /// </summary>
        public string TransacaoCodRespostaSITEF { get; set; }
        /// <summary>
        /// TransacaoTecnologiaSalvou
        /// </summary>
        public string TransacaoTecnologiaSalvou { get; set; }
        /// <summary>
        /// TransacaoArquivoSalvou
        /// </summary>
        public string TransacaoArquivoSalvou { get; set; }

        /// <summary>
        /// CODIGO REFERENCIA
        /// </summary>
        public string CodigoReferencia { get; set; }

        /// <summary>
        /// ISSPLIT
        /// </summary>
        public bool IsSplit { get; set; }
        /// <summary>
        /// ISSPLITPRIMARIO
        /// </summary>
        public bool IsSplitPrimario { get; set; }
        /// <summary>
        /// SPLITHEADER
        /// </summary>
        public string SplitHeader { get; set; }
        /// <summary>
        /// IDENTIFICADOR (CODPAGTO)
        /// </summary>
        public string Identificador { get; set; }
        /// <summary>
        /// IDENTIFICADOR INTERNO
        /// </summary>
        public string IdentificadorInterno { get; set; }
    }
}
