using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SyveTix
{
    public static partial class TEFd
    {


        public delegate int _ApagaTabelasPinPad();
        public static _ApagaTabelasPinPad dllApagaTabelasPinpad;

        public delegate int _VersaoDPOS([Out] StringBuilder dpos);
        public static _VersaoDPOS dllVersaoDPOS;


        public delegate void _TransacaoCartaoFrota(int transacao, StringBuilder data, int udf);
        public static _TransacaoCartaoFrota dllTransacaoCartaoFrota;


        public delegate void _ConfirmaCartaoFrota();
        public static _ConfirmaCartaoFrota dllConfirmaCartaoFrota;


        public delegate void _TransacaoCartaoFrotaCompleta(int transacao, StringBuilder data, int udf);
        public static _TransacaoCartaoFrotaCompleta dllTransacaoCartaoFrotaCompleta;


        public delegate void _TransacaoCartaoCredito(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCredito dllTransacaoCartaoCredito;


        public delegate void _TransacaoCartaoDebito(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoDebito dllTransacaoCartaoDebito;


        public delegate void _TransacaoCartaoParceleMais(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoParceleMais dllTransacaoCartaoParceleMais;


        public delegate void _TransacaoCartaoParceleMaisCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoParceleMaisCompleta dllTransacaoCartaoParceleMaisCompleta;


        public delegate void _TransacaoCartaoVoucher(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoVoucher dllTransacaoCartaoVoucher;


        public delegate void _TransacaoCheque(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCheque dllTransacaoCheque;


        public delegate void _TransacaoCelular(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCelular dllTransacaoCelular;


        public delegate void _TransacaoCancelamentoCelular(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoCelular dllTransacaoCancelamentoCelular;


        public delegate void _TransacaoCancelamentoGarantiaCheque(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoGarantiaCheque dllTransacaoCancelamentoGarantiaCheque;


        public delegate void _TransacaoCancelamentoPagamento(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoPagamento dllTransacaoCancelamentoPagamento;


        public delegate void _EstornoPreAutorizacaoRedecard(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _EstornoPreAutorizacaoRedecard dllEstornoPreAutorizacaoRedecard;


        public delegate void _TransacaoConfirmacaoPreAutorizacao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConfirmacaoPreAutorizacao dllTransacaoConfirmacaoPreAutorizacao;


        public delegate void _TransacaoCancelamentoPagamentoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoPagamentoCompleta dllTransacaoCancelamentoPagamentoCompleta;


        public delegate void _ConfirmaCartaoCredito();
        public static _ConfirmaCartaoCredito dllConfirmaCartaoCredito;


        public delegate void _ConfirmaCartaoDebito();
        public static _ConfirmaCartaoDebito dllConfirmaCartaoDebito;


        public delegate void _ConfirmaCartaoVoucher();
        public static _ConfirmaCartaoVoucher dllConfirmaCartaoVoucher;


        public delegate void _ConfirmaDebitoBeneficiario(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ConfirmaDebitoBeneficiario dllConfirmaDebitoBeneficiario;


        public delegate void _ConfirmaCartao();
        public static _ConfirmaCartao dllConfirmaCartao;


        public delegate void _DesfazCartao();
        public static _DesfazCartao dllDesfazCartao;


        public delegate void _FinalizaTransacao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _FinalizaTransacao dllFinalizaTransacao;


        public delegate void _TransacaoConsultaParcelas(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaParcelas dllTransacaoConsultaParcelas;


        public delegate void _TransacaoConsultaParcelasCredito(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaParcelasCredito dllTransacaoConsultaParcelasCredito;


        public delegate void _TransacaoConsultaParcelasCelular(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaParcelasCelular dllTransacaoConsultaParcelasCelular;


        public delegate void _TransacaoPreAutorizacao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacao dllTransacaoPreAutorizacao;


        public delegate void _TransacaoPreAutorizacaoCartaoCredito(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacaoCartaoCredito dllTransacaoPreAutorizacaoCartaoCredito;


        public delegate void _TransacaoPreAutorizacaoCartaoFrota(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacaoCartaoFrota dllTransacaoPreAutorizacaoCartaoFrota;


        public delegate void _TransacaoFuncaoEspecial(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoFuncaoEspecial dllTransacaoFuncaoEspecial;


        public delegate void _TransacaoResumoVendas();
        public static _TransacaoResumoVendas dllTransacaoResumoVendas;


        public delegate int _ObtemCodigoRetorno();
        public static _ObtemCodigoRetorno dllObtemCodigoRetorno;


        public delegate int _ObtemLogUltimaTransacao(bool salvaLog);
        public static _ObtemLogUltimaTransacao dllObtemLogUltimaTransacao;


        public delegate void _ObtemLogUltimaTransacaoTeleMarketing();
        public static _ObtemLogUltimaTransacaoTeleMarketing dllObtemLogUltimaTransacaoTeleMarketing;


        public delegate void _ObtemLogUltimaTransacaoTeleMarketingMultiLoja(int loja);
        public static _ObtemLogUltimaTransacaoTeleMarketingMultiLoja dllObtemLogUltimaTransacaoTeleMarketingMultiLoja;


        public delegate int _ObtemComprovanteTransacao(int parOpcao, int via, bool imprimir);
        public static _ObtemComprovanteTransacao dllObtemComprovanteTransacao;


        public delegate int _DadosUltimaTransacaoDiscada(StringBuilder rede, StringBuilder nsu, int hora, int minuto, int segundo, int dia, int mes, int ano);
        public static _DadosUltimaTransacaoDiscada dllDadosUltimaTransacaoDiscada;


        public delegate int _DadosUltimaTransacaoCB(StringBuilder instituicao, StringBuilder nsu, int hora, int minuto, int segundo, int dia, int mes, int ano);
        public static _DadosUltimaTransacaoCB dllDadosUltimaTransacaoCB;


        public delegate void _TransacaoCartaoCreditoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoCompleta dllTransacaoCartaoCreditoCompleta;


        public delegate void _TransacaoCartaoDebitoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoDebitoCompleta dllTransacaoCartaoDebitoCompleta;


        public delegate void _TransacaoCartaoVoucherCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoVoucherCompleta dllTransacaoCartaoVoucherCompleta;


        public delegate void _TransacaoChequeCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoChequeCompleta dllTransacaoChequeCompleta;


        public delegate void _TransacaoCartaoPrivateLabelCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoPrivateLabelCompleta dllTransacaoCartaoPrivateLabelCompleta;


        public delegate void _TransacaoSimulacaoPrivateLabel(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSimulacaoPrivateLabel dllTransacaoSimulacaoPrivateLabel;


        public delegate void _TransacaoConsultaPrivateLabel(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaPrivateLabel dllTransacaoConsultaPrivateLabel;


        public delegate void _TransacaoPagamentoPrivateLabel(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoPrivateLabel dllTransacaoPagamentoPrivateLabel;


        public delegate void _TransacaoDebitoBeneficiario(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoDebitoBeneficiario dllTransacaoDebitoBeneficiario;


        public delegate void _ObtemInfTransacaoDebitoParcelado(StringBuilder rede, StringBuilder nsuTef, StringBuilder nsuOriginal, StringBuilder nsuHost);
        public static _ObtemInfTransacaoDebitoParcelado dllObtemInfTransacaoDebitoParcelado;


        public delegate void _ConsultaParametrosCB();
        public static _ConsultaParametrosCB dllConsultaParametrosCB;


        public delegate void _ConsultaPagamentoCB(StringBuilder valor, StringBuilder data, int udf);
        public static _ConsultaPagamentoCB dllConsultaPagamentoCB;


        public delegate void _TransacaoPagamentoCB(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoCB dllTransacaoPagamentoCB;


        public delegate void _TransacaoCancelamentoCB(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoCB dllTransacaoCancelamentoCB;


        public delegate void _InicializaSessaoCB();
        public static _InicializaSessaoCB dllInicializaSessaoCB;


        public delegate void _FinalizaSessaoCB();
        public static _FinalizaSessaoCB dllFinalizaSessaoCB;


        public delegate void _TransacaoResumoRecebimentosCB(StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoResumoRecebimentosCB dllTransacaoResumoRecebimentosCB;


        public delegate int _UltimaMensagemTEF();
        public static _UltimaMensagemTEF dllUltimaMensagemTEF;


        public delegate void _TransacaoReimpressaoCupom();
        public static _TransacaoReimpressaoCupom dllTransacaoReimpressaoCupom;


        public delegate void _ConfiguraDPOS(bool pLimpaDados);
        public static _ConfiguraDPOS dllConfiguraDPOS;


        public delegate void _InicializaDPOS();
        public static _InicializaDPOS dllInicializaDPOS;


        public delegate void _FinalizaDPOS();
        public static _FinalizaDPOS dllFinalizaDPOS;


        public delegate void _TransacaoFechamento(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoFechamento dllTransacaoFechamento;


        public delegate int _ObtemUltimoErro();
        public static _ObtemUltimoErro dllObtemUltimoErro;


        public delegate int _DadosUltimaTransacaoNaoAprovada(StringBuilder redeOrigem, StringBuilder nsuOrigem);
        public static _DadosUltimaTransacaoNaoAprovada dllDadosUltimaTransacaoNaoAprovada;


        public delegate void _TransacaoColeta(StringBuilder dados);
        public static _TransacaoColeta dllTransacaoColeta;


        public delegate void _TransacaoColetaCartao(StringBuilder dados);
        public static _TransacaoColetaCartao dllTransacaoColetaCartao;


        public delegate void _TransacaoColetaSenha(StringBuilder dados);
        public static _TransacaoColetaSenha dllTransacaoColetaSenha;


        public delegate void _TransacaoColetaSenhaCartao();
        public static _TransacaoColetaSenhaCartao dllTransacaoColetaSenhaCartao;


        public delegate void _ColetaPlanoPagamento();
        public static _ColetaPlanoPagamento dllColetaPlanoPagamento;


        public delegate void _TransacaoAdministrativaTEFDiscado();
        public static _TransacaoAdministrativaTEFDiscado dllTransacaoAdministrativaTEFDiscado;


        public delegate void _ExportaPlanos();
        public static _ExportaPlanos dllExportaPlanos;


        public delegate void _ColetaChequesPre();
        public static _ColetaChequesPre dllColetaChequesPre;


        public delegate void _TransacaoQuantidade(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoQuantidade dllTransacaoQuantidade;


        public delegate void _TransacaoValor(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoValor dllTransacaoValor;


        public delegate void _TransacaoCartaoCreditoConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoConfirmada dllTransacaoCartaoCreditoConfirmada;


        public static IntPtr dllHandle;


        public delegate void _TransacaoCancelamentoConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoCancelamentoConfirmada dllTransacaoCancelamentoConfirmada;


        public delegate void _PreAutorizacaoCreditoConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _PreAutorizacaoCreditoConfirmada dllPreAutorizacaoCreditoConfirmada;


        public delegate void _ConfPreAutorizacaoCreditoConfirmada();
        public static _ConfPreAutorizacaoCreditoConfirmada dllConfPreAutorizacaoCreditoConfirmada;


        public delegate void _TransacaoManualPOSCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoManualPOSCompleta dllTransacaoManualPOSCompleta;


        public delegate void _TransacaoCartaoFidelidade(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoCartaoFidelidade dllTransacaoCartaoFidelidade;


        public delegate void _TransacaoDebitoFidelidade(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoDebitoFidelidade dllTransacaoDebitoFidelidade;


        public delegate void _ExtratoCartaoAutorizadorDirecao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ExtratoCartaoAutorizadorDirecao dllExtratoCartaoAutorizadorDirecao;


        public delegate void _ConfirmaCartaoFidelidade(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _ConfirmaCartaoFidelidade dllConfirmaCartaoFidelidade;


        public delegate void _RecebimentoAutorizadorDirecao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _RecebimentoAutorizadorDirecao dllRecebimentoAutorizadorDirecao;


        public delegate void _EstornoRecebimentoAutorizadorDirecao(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _EstornoRecebimentoAutorizadorDirecao dllEstornoRecebimentoAutorizadorDirecao;


         public delegate void _RecebimentoCarneAutorizadorDirecao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _RecebimentoCarneAutorizadorDirecao dllRecebimentoCarneAutorizadorDirecao;


        public delegate void _TransacaoPagamentoConvenio(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoConvenio dllTransacaoPagamentoConvenio;


        public delegate void _ConfirmaConvenio();
        public static _ConfirmaConvenio dllConfirmaConvenio;


        public delegate void _TransacaoSaqueRedecard(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueRedecard dllTransacaoSaqueRedecard;


        public delegate void _TransacaoSaque(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaque dllTransacaoSaque;


        public delegate void _TransacaoCDC1MIN(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCDC1MIN dllTransacaoCDC1MIN;


        public delegate void _TransacaoSIMparcelado(int transacao, StringBuilder valor, StringBuilder data, int udf, StringBuilder nroParcelas);
        public static _TransacaoSIMparcelado dllTransacaoSIMparcelado;


        public delegate void _TransacaoCartaoCreditoIATA(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoIATA dllTransacaoCartaoCreditoIATA;


        public delegate void _TransacaoCartaoCreditoIATAConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoIATAConfirmada dllTransacaoCartaoCreditoIATAConfirmada;


        public delegate void _TransacaoCartaoPrivateLabel(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoPrivateLabel dllTransacaoCartaoPrivateLabel;


        public delegate void _TransacaoConsultaSaldo(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaSaldo dllTransacaoConsultaSaldo;


        public delegate void _TransacaoConsultaSaldoCelular(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaSaldoCelular dllTransacaoConsultaSaldoCelular;


        public delegate void _TransacaoConsultaSaldoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaSaldoCompleta dllTransacaoConsultaSaldoCompleta;


        public delegate int _ColetaCartaoDebito(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ColetaCartaoDebito dllColetaCartaoDebito;


        public delegate int _ConsisteDadosCartaoDebito(StringBuilder valor, StringBuilder data, int udf);
        public static _ConsisteDadosCartaoDebito dllConsisteDadosCartaoDebito;


        public delegate void _ColetaSenhaCartaoDebito();
        public static _ColetaSenhaCartaoDebito dllColetaSenhaCartaoDebito;


        public delegate void _ConsultaParametrosPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ConsultaParametrosPBM dllConsultaParametrosPBM;


        public delegate void _ConsultaProdutosPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ConsultaProdutosPBM dllConsultaProdutosPBM;


        public delegate void _TransacaoVendaPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoVendaPBM dllTransacaoVendaPBM;


        public delegate void _ConfirmaVendaPBM();
        public static _ConfirmaVendaPBM dllConfirmaVendaPBM;


        public delegate void _TransacaoReimpressaoVendaPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoReimpressaoVendaPBM dllTransacaoReimpressaoVendaPBM;


        public delegate void _TransacaoCancelamentoVendaPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoVendaPBM dllTransacaoCancelamentoVendaPBM;


        public delegate void _TransacaoCancelamentoPreAutorizacaoPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoPreAutorizacaoPBM dllTransacaoCancelamentoPreAutorizacaoPBM;


        public delegate void _TransacaoElegibilidadePBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoElegibilidadePBM dllTransacaoElegibilidadePBM;


        public delegate void _TransacaoPreAutorizacaoPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacaoPBM dllTransacaoPreAutorizacaoPBM;


        public delegate void _TransacaoCancelamentoPreAutorizacaoPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoPreAutorizacaoPBM_TeleMarketing dllTransacaoCancelamentoPreAutorizacaoPBM_TeleMarketing;


        public delegate void _TransacaoElegibilidadePBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoElegibilidadePBM_TeleMarketing dllTransacaoElegibilidadePBM_TeleMarketing;


        public delegate void _TransacaoPreAutorizacaoPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacaoPBM_TeleMarketing dllTransacaoPreAutorizacaoPBM_TeleMarketing;


        public delegate void _ConsultaParametrosPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ConsultaParametrosPBM_TeleMarketing dllConsultaParametrosPBM_TeleMarketing;


        public delegate void _ConsultaProdutosPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ConsultaProdutosPBM_TeleMarketing dllConsultaProdutosPBM_TeleMarketing;


        public delegate void _TransacaoVendaPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoVendaPBM_TeleMarketing dllTransacaoVendaPBM_TeleMarketing;


        public delegate void _TransacaoCancelamentoVendaPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoVendaPBM_TeleMarketing dllTransacaoCancelamentoVendaPBM_TeleMarketing;


        public delegate void _TransacaoAberturaVendaPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoAberturaVendaPBM_TeleMarketing dllTransacaoAberturaVendaPBM_TeleMarketing;


        public delegate void _TransacaoVendaProdutoPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoVendaProdutoPBM_TeleMarketing dllTransacaoVendaProdutoPBM_TeleMarketing;


        public delegate void _TransacaoFechamentoVendaPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoFechamentoVendaPBM_TeleMarketing dllTransacaoFechamentoVendaPBM_TeleMarketing;


        public delegate void _InformaDadosMedicamentos();
        public static _InformaDadosMedicamentos dllInformaDadosMedicamentos;


        public delegate void _TransacaoSaqueSaldo(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueSaldo dllTransacaoSaqueSaldo;


        public delegate void _TransacaoSaqueExtrato(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueExtrato dllTransacaoSaqueExtrato;


        public delegate void _TransacaoConsultaAVS(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaAVS dllTransacaoConsultaAVS;


        public delegate void _TransacaoConsultaAVSConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaAVSConfirmada dllTransacaoConsultaAVSConfirmada;


        public delegate void _TransacaoPagamentoContasVisanet(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoContasVisanet dllTransacaoPagamentoContasVisanet;


        public delegate void _TransacaoEspecial(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoEspecial dllTransacaoEspecial;


        public delegate void _ConsultaValoresPrePago();
        public static _ConsultaValoresPrePago dllConsultaValoresPrePago;


        public delegate void _TransacaoRecargaCelular(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoRecargaCelular dllTransacaoRecargaCelular;


        public delegate void _ConsultaParametrosTeledata();
        public static _ConsultaParametrosTeledata dllConsultaParametrosTeledata;


        public delegate void _ConsultaChequesGarantidos(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _ConsultaChequesGarantidos dllConsultaChequesGarantidos;


        public delegate void _TransacaoSaqueCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueCompleta dllTransacaoSaqueCompleta;


        public delegate void _TransacaoCartaoCompraSaque(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCompraSaque dllTransacaoCartaoCompraSaque;


        public delegate void _TransacaoCartaoCompraSaqueCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCompraSaqueCompleta dllTransacaoCartaoCompraSaqueCompleta;


        public delegate void _TesteRedeAtiva();
        public static _TesteRedeAtiva dllTesteRedeAtiva;


        public delegate void _TransacaoCadastraSenha(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCadastraSenha dllTransacaoCadastraSenha;


        public delegate void _ConfiguraFluxoExternoDTEF5(StringBuilder valor);
        public static _ConfiguraFluxoExternoDTEF5 dllConfiguraFluxoExternoDTEF5;


        public delegate void _TrataDesfazimento();
        public static _TrataDesfazimento dllTrataDesfazimento;


        public delegate void _ConsultaTransacao(uint referencia, uint nsu, uint hora, uint min, uint seg, uint dia, uint mes, uint ano, StringBuilder valor);
        public static _ConsultaTransacao dllConsultaTransacao;


        public delegate void _TransacaoeValeGas(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoeValeGas dllTransacaoeValeGas;


        public delegate void _TransacaoConsultaeValeGas(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaeValeGas dllTransacaoConsultaeValeGas;


        public delegate void _TransacaoCancelamentoPadrao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoPadrao dllTransacaoCancelamentoPadrao;


        public delegate void _ConfiguraModoTeleMarketing();
        public static _ConfiguraModoTeleMarketing dllConfiguraModoTeleMarketing;


        public delegate void _ConfirmaCartaoTeleMarketing();
        public static _ConfirmaCartaoTeleMarketing dllConfirmaCartaoTeleMarketing;


        public delegate void _DesfazCartaoTeleMarketing();
        public static _DesfazCartaoTeleMarketing dllDesfazCartaoTeleMarketing;


        public delegate void _TransacaoEstatistica(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoEstatistica dllTransacaoEstatistica;


        public delegate void _TransacaoInjecaoChaves(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoInjecaoChaves dllTransacaoInjecaoChaves;


        public delegate void _TransacaoTrocoSurpresa(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoTrocoSurpresa dllTransacaoTrocoSurpresa;


        public delegate void _IdentificacaoAutomacaoComercial(uint numPdv, uint loja, StringBuilder pNomeAplicativo, StringBuilder pVersaoAplicativo, StringBuilder numSerieTerminal, StringBuilder dPos);
        public static _IdentificacaoAutomacaoComercial dllIdentificacaoAutomacaoComercial;


        public delegate void _ConsultaTabelasValeGas();
        public static _ConsultaTabelasValeGas dllConsultaTabelasValeGas;


        public delegate void _DefineBandeiraTransacao(int codBandeira);
        public static _DefineBandeiraTransacao dllDefineBandeiraTransacao;


        public delegate void _DefineRedeTransacao(int codigoRede);
        public static _DefineRedeTransacao dllDefineRedeTransacao;


        public delegate void _TransacaoAbreLote();
        public static _TransacaoAbreLote dllTransacaoAbreLote;


        public delegate void _TransacaoFechaLote();
        public static _TransacaoFechaLote dllTransacaoFechaLote;


        public delegate void _ConfiguraEmpresaLojaPDV(StringBuilder empresa, StringBuilder loja, StringBuilder pdv);
        public static _ConfiguraEmpresaLojaPDV dllConfiguraEmpresaLojaPDV;


        public delegate void _TransacaoResgatePremio(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoResgatePremio dllTransacaoResgatePremio;


        public delegate void _TransacaoVendaPOS(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoVendaPOS dllTransacaoVendaPOS;


        public delegate void _TransacaoEstornoVendaPOS(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoEstornoVendaPOS dllTransacaoEstornoVendaPOS;


        public delegate void _BuscaTabelaDTEF();
        public static _BuscaTabelaDTEF dllBuscaTabelaDTEF;


        public delegate void _TransacaoContratacao();
        public static _TransacaoContratacao dllTransacaoContratacao;


        public delegate void _TransacaoPrimeiraCompra();
        public static _TransacaoPrimeiraCompra dllTransacaoPrimeiraCompra;


        public delegate void _TransacaoCadastro(int transacao);
        public static _TransacaoCadastro dllTransacaoCadastro;


        public delegate void _ProcuraPinPad();
        public static _ProcuraPinPad dllProcuraPinPad;

#region Versão 106
        public delegate void _TransacaoFuncoesAdministrativas(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoFuncoesAdministrativas dllTransacaoFuncoesAdministrativas;
#endregion

        public delegate void _TransacaoQuitacaoCartaFrete(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoQuitacaoCartaFrete dllTransacaoQuitacaoCartaFrete;


        public delegate void _TransacaoQuitacaoCartaFreteCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoQuitacaoCartaFreteCompleta dllTransacaoQuitacaoCartaFreteCompleta;


        public delegate void _TransacaoCartaoCrediario(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCrediario dllTransacaoCartaoCrediario;


        public delegate void _TransacaoSimulacaoCrediario(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSimulacaoCrediario dllTransacaoSimulacaoCrediario;


        public delegate void _TransacaoPagamentoPrivateLabelCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoPrivateLabelCompleta dllTransacaoPagamentoPrivateLabelCompleta;

#region Versão 101
        public delegate void _TransacaoCargaCartao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCargaCartao dllTransacaoCargaCartao;
#endregion

#region Versão 102
        public delegate void _TransacaoRecargaCartao(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoRecargaCartao dllTransacaoRecargaCartao;
#endregion

#region Versão 103
        public delegate void _CadastraPDV(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _CadastraPDV dllCadastraPDV;
#endregion

#region Versão 104
        public delegate void _CadastraPDVTelemarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _CadastraPDVTelemarketing dllCadastraPDVTelemarketing;
#endregion

#region Versão 105
        public delegate void _TransacaoCartaoCrediarioCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCrediarioCompleta dllTransacaoCartaoCrediarioCompleta;
#endregion

#region Versão 106
        public delegate void _TransacaoConsultaPlanos();
        public static _TransacaoConsultaPlanos dllTransacaoConsultaPlanos;
#endregion

#region Versão 123
        public delegate void _ConsultaCadastroPDV();
        public static _ConsultaCadastroPDV dllConsultaCadastroPDV;
#endregion

#region Versão 125
        public delegate void _ConsultaCadastroPDVTelemarketing();
        public static _ConsultaCadastroPDVTelemarketing dllConsultaCadastroPDVTelemarketing;

#endregion

#region Versão 126
        public delegate void _TransacaoSimulacaoSaque(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSimulacaoSaque dllTransacaoSimulacaoSaque;
#endregion

#region Versão 127
        public delegate void _TransacaoBloqueioCartao(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoBloqueioCartao dllTransacaoBloqueioCartao;


        public delegate void _TransacaoDesbloqueioCartao(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoDesbloqueioCartao dllTransacaoDesbloqueioCartao;
        
#endregion

#region Versão 149
        public delegate void _TransacaoConsultaCadastroCPFCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaCadastroCPFCompleta dllTransacaoConsultaCadastroCPFCompleta;
#endregion

#region Versão 155
        public delegate void _TransacaoDepositoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoDepositoCompleta dllTransacaoDepositoCompleta;
#endregion

#region Versão 157
        public delegate void _TransacaoSaqueDomesticoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueDomesticoCompleta dllTransacaoSaqueDomesticoCompleta;
#endregion

#region Versão 166
        public delegate void _TransacaoAlteraSenhaUsuarioDTEF(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoAlteraSenhaUsuarioDTEF dllTransacaoAlteraSenhaUsuarioDTEF;
#endregion

#region Versão 170
        public delegate void _DefineParametroTransacao(int codigo, StringBuilder valor);
        public static _DefineParametroTransacao dllDefineParametroTransacao;
#endregion

#region Versão 189
        public delegate void _TransacaoQRCode(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoQRCode dllTransacaoQRCode;
#endregion

#region Versão 293
        public delegate void _LeIdentificacaoPinPad(StringBuilder dadosPinPad);
        public static _LeIdentificacaoPinPad dllLeIdentificacaoPinPad;

        public static _TransacaoCartaoCredito dllTransacaoPagamentoCartaoPresente;
#endregion

#region Versão 308
        public delegate void _ForcaAtualizacaoTabelasPinpad();
        public static _ForcaAtualizacaoTabelasPinpad dllForcaAtualizacaoTabelasPinpad;
#endregion

#region Regs Call Back Funcoes
        public delegate void _RegPDVDisplayTerminal(StringBuilder mensagem);
        public static _RegPDVDisplayTerminal dllRegPDVDisplayTerminal;
        public static GCHandle gcHandleDisplayTerminal;


        public delegate void _RegPDVDisplayErro(StringBuilder mensagem);
        public static _RegPDVDisplayErro dllRegPDVDisplayErro;
        public static GCHandle gcHandleDisplayErro;


        public delegate void _RegPDVMensagem(StringBuilder mensagem);
        public static _RegPDVMensagem dllRegPDVMensagem;
        public static GCHandle gcHandleMensagem;


        public delegate void _RegPDVBeep();
        public static _RegPDVBeep dllRegPDVBeep;
        public static GCHandle gcHandleBeep;


        public delegate int _RegPDVSolicitaConfirmacao(StringBuilder mensagem);
        public static _RegPDVSolicitaConfirmacao dllRegPDVSolicitaConfirmacao;
        public static GCHandle gcHandleSolicitaConfirmacao;


        public delegate int _RegPDVEntraCartao([Optional(), In] StringBuilder label, [Optional(), Out] IntPtr cartao);
        public static _RegPDVEntraCartao dllRegPDVEntraCartao;
        public static GCHandle gcHandleEntraCartao;


        public delegate int _RegPDVEntraDataValidade(StringBuilder data, [Out] IntPtr dataValidade);
        public static _RegPDVEntraDataValidade dllRegPDVEntraDataValidade;
        public static GCHandle gcHandleEntraDataValidade;


        public delegate int _RegPDVEntraData(string label, IntPtr data);
        public static _RegPDVEntraData dllRegPDVEntraData;
        public static GCHandle gcHandleEntraData;

        public delegate int _RegPDVEntraCodigoSeguranca([Optional(), In] StringBuilder label, [Out] IntPtr entraCodigoSeguranca, int tamanhoMax);
        public static _RegPDVEntraCodigoSeguranca dllRegPDVEntraCodigoSeguranca;
        public static GCHandle gcHandleEntraCodigoSeguranca;


        public delegate int _RegPDVSelecionaOpcao(StringBuilder label, StringBuilder opcoes, [Optional(), In, Out] ref int opcaoSelecionada);
        public static _RegPDVSelecionaOpcao dllRegPDVSelecionaOpcao;
        public static GCHandle gcHandleSelecionaOpcao;


        public delegate int _RegPDVEntraValor(StringBuilder label, [Optional(), In, Out] ref int valor, int numeroDig);
        public static _RegPDVEntraValor dllRegPDVEntraValor;
        public static GCHandle gcHandleEntraValor;


        public delegate int _RegPDVEntraValorEspecial(StringBuilder label, StringBuilder valor, bool bUsaVirgula);
        public static _RegPDVEntraValorEspecial dllRegPDVEntraValorEspecial;
        public static GCHandle gcHandleEntraValorEspecial;


        public delegate void _RegPDVComandos([Optional(), In] ref int comandos);
        public static _RegPDVComandos dllRegPDVComandos;
        public static GCHandle gcHandleComandos;


        public delegate int _RegPDVEntraNumero(StringBuilder label, ref int numero, int numeroDig);
        public static _RegPDVEntraNumero dllRegPDVEntraNumero;
        public static GCHandle gcHandleEntraNumero;


        public delegate void _RegPDVOperacaoCancelada(StringBuilder operacao);
        public static _RegPDVOperacaoCancelada dllRegPDVOperacaoCancelada;
        public static GCHandle gcHandleOperacaoCancelada;


        public delegate void _RegPDVSetaOperacaoCancelada();
        public static _RegPDVSetaOperacaoCancelada dllRegPDVSetaOperacaoCancelada;
        public static GCHandle gcHandleSetaOperacaoCancelada;


        public delegate void _RegPDVProcessaMensagens();
        public static _RegPDVProcessaMensagens dllRegPDVProcessaMensagens;
        public static GCHandle gcHandleProcessaMensagem;


        public delegate int _RegPDVEntraString(StringBuilder mensagem, StringBuilder texto, int tamMax);
        public static _RegPDVEntraString dllRegPDVEntraString;
        public static GCHandle gcHandleEntraString;


        public delegate int _RegPDVConsultaAVS(StringBuilder dados);
        public static _RegPDVConsultaAVS dllRegPDVConsultaAVS;
        public static GCHandle gcHandleConsultaAVS;


        public delegate void _RegPDVMensagemAdicional(StringBuilder mensagem);
        public static _RegPDVMensagemAdicional dllRegPDVMensagemAdicional;
        public static GCHandle gcHandleMensagemAdicional;


        public delegate void _RegPDVImagemAdicional(StringBuilder dados);
        public static _RegPDVImagemAdicional dllRegPDVImagemAdicional;
        public static GCHandle gcHandleImagemAdicional;


        public delegate int _RegPDVEntraCodigoBarras(StringBuilder label, StringBuilder codigoBarras, int tamanhoMaximo);
        public static _RegPDVEntraCodigoBarras dllRegPDVEntraCodigoBarras;
        public static GCHandle gcHandleEntraCodigoBarras;


        public delegate int _RegPDVEntraCodigoBarrasLido(StringBuilder label, StringBuilder codigoBarrasLido, int tamanhoMaximo);
        public static _RegPDVEntraCodigoBarrasLido dllRegPDVEntraCodigoBarrasLido;
        public static GCHandle gcHandleEntraCodigoBarrasLido;


        public delegate void _RegPDVMensagemAlerta(StringBuilder pMensagem, uint comandos);
        public static _RegPDVMensagemAlerta dllRegPDVMensagemAlerta;
        public static GCHandle gcHandleMensagemAlerta;


        public delegate void _RegPDVPreviewComprovante(StringBuilder pMensagem);
        public static _RegPDVPreviewComprovante dllRegPDVPreviewComprovante;
        public static GCHandle gcHandlePreviewComprovante;


        public delegate int _RegPDVSelecionaPlanos(StringBuilder label, StringBuilder dados, ref uint pOpcaoSelecionada);
        public static _RegPDVSelecionaPlanos dllRegPDVSelecionaPlanos;
        public static GCHandle gcHandleSelecionaPlanos;


        public delegate int _RegPDVSelecionaPlanosEx(StringBuilder label, StringBuilder dados, ref int pOpcaoSelecionada);
        public static _RegPDVSelecionaPlanosEx dllRegPDVSelecionaPlanosEx;
        public static GCHandle gcHandleSelecionaPlanosEx;


        public delegate void _RegPDVDadosHistorico(int processMessageId, int trn, StringBuilder dadosHistorico);
        public static _RegPDVDadosHistorico dllRegPDVDadosHistorico;
        public static GCHandle gcHandleDadosHistorico;
#endregion


        private static bool bSemTelas = false;
        private static bool bManterDLLCarregada = false;
        private static IGerenciadorSemTelas oGerenciadorSemTelas = null;


        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string pFilename);


        [DllImport("kernel32")]
        public static extern IntPtr FreeLibrary(IntPtr pDll);

        [DllImport("kernel32")]
        public static extern IntPtr GetProcAddress(IntPtr pDll, string pFunction);

        static string sNomeDLL
        {
            get
            {
                return "DPOSDRV.DLL";
            }
        }


        public static void Dispose()
        {
            Util.AdicionaLog("PASSOU NO DESTRUTOR", null);
            if (gcHandleDisplayTerminal.IsAllocated)
            {
                gcHandleDisplayTerminal.Free();
            }
            if (gcHandleDisplayErro.IsAllocated)
            {
                gcHandleDisplayErro.Free();
            }
            if (gcHandleMensagem.IsAllocated)
            {
                gcHandleMensagem.Free();
            }
            if (gcHandleBeep.IsAllocated)
            {
                gcHandleBeep.Free();
            }
            if (gcHandleSolicitaConfirmacao.IsAllocated)
            {
                gcHandleSolicitaConfirmacao.Free();
            }
            if (gcHandleEntraCartao.IsAllocated)
            {
                gcHandleEntraCartao.Free();
            }
            if (gcHandleEntraDataValidade.IsAllocated)
            {
                gcHandleEntraDataValidade.Free();
            }
            if (gcHandleEntraData.IsAllocated)
            {
                gcHandleEntraData.Free();
            }
            if (gcHandleEntraCodigoSeguranca.IsAllocated)
            {
                gcHandleEntraCodigoSeguranca.Free();
            }
            if (gcHandleSelecionaOpcao.IsAllocated)
            {
                gcHandleSelecionaOpcao.Free();
            }
            if (gcHandleEntraValor.IsAllocated)
            {
                gcHandleEntraValor.Free();
            }
            if (gcHandleEntraValorEspecial.IsAllocated)
            {
                gcHandleEntraValorEspecial.Free();
            }
            if (gcHandleComandos.IsAllocated)
            {
                gcHandleComandos.Free();
            }
            if (gcHandleEntraNumero.IsAllocated)
            {
                gcHandleEntraNumero.Free();
            }
            if (gcHandleOperacaoCancelada.IsAllocated)
            {
                gcHandleOperacaoCancelada.Free();
            }
            if (gcHandleSetaOperacaoCancelada.IsAllocated)
            {
                gcHandleSetaOperacaoCancelada.Free();
            }
            if (gcHandleProcessaMensagem.IsAllocated)
            {
                gcHandleProcessaMensagem.Free();
            }
            if (gcHandleEntraString.IsAllocated)
            {
                gcHandleEntraString.Free();
            }
            if (gcHandleConsultaAVS.IsAllocated)
            {
                gcHandleConsultaAVS.Free();
            }
            if (gcHandleMensagemAdicional.IsAllocated)
            {
                gcHandleMensagemAdicional.Free();
            }
            if (gcHandleImagemAdicional.IsAllocated)
            {
                gcHandleImagemAdicional.Free();
            }
            if (gcHandleEntraCodigoBarras.IsAllocated)
            {
                gcHandleEntraCodigoBarras.Free();
            }
            if (gcHandleEntraCodigoBarrasLido.IsAllocated)
            {
                gcHandleEntraCodigoBarrasLido.Free();
            }
            if (gcHandleMensagemAlerta.IsAllocated)
            {
                gcHandleMensagemAlerta.Free();
            }
            if (gcHandlePreviewComprovante.IsAllocated)
            {
                gcHandlePreviewComprovante.Free();
            }
            if (gcHandleSelecionaPlanos.IsAllocated)
            {
                gcHandleSelecionaPlanos.Free();
            }
            if (gcHandleSelecionaPlanosEx.IsAllocated)
            {
                gcHandleSelecionaPlanosEx.Free();
            }
            if (gcHandleDadosHistorico.IsAllocated)
            {
                gcHandleDadosHistorico.Free();
            }
        }



        public static void CallBackPDVDisplayTerminal(StringBuilder mensagem)
        {
            oGerenciadorSemTelas.DisplayTerminal(mensagem.ToString());
        }


        public static void CallBackPDVDisplayErro(StringBuilder mensagem)
        {
            oGerenciadorSemTelas.DisplayErro(mensagem.ToString());
        }


        public static void CallBackPDVMensagem(StringBuilder mensagem)
        {
            oGerenciadorSemTelas.Mensagem(mensagem.ToString());
        }


        public static void CallBackPDVBeep()
        {
            oGerenciadorSemTelas.Beep();
        }


        public static int CallBackPDVSolicitaConfirmacao(StringBuilder mensagem)
        {
            return oGerenciadorSemTelas.SolicitaConfirmacao(mensagem.ToString());
        }


        public static int CallBackPDVEntraCartao(StringBuilder label, IntPtr cartao)
        {
            string lb = label.ToString();

            string  cart="";
            int retorno = oGerenciadorSemTelas.EntraCartao(lb, ref cart);
            if (retorno == 0)
            {
                byte[] array = new byte[cart.Length + 1];
                array = Encoding.ASCII.GetBytes((cart + "\0").ToCharArray());
                Marshal.Copy(array, 0, cartao, array.Length);
            }

            return retorno;
        }


        public static int CallBackEntraDataValidade(StringBuilder label, IntPtr dataValidade)
        {
            string lb = label.ToString();
            byte[] array = new byte[5];

            Marshal.Copy(dataValidade, array, 0, array.Length);

            string data = Encoding.ASCII.GetString(array);

            int retorno = oGerenciadorSemTelas.EntraDataValidade(lb, ref data);
            if (retorno == 0)
            {
                array = Encoding.ASCII.GetBytes((data + "\0").ToCharArray());
                Marshal.Copy(array, 0, dataValidade, array.Length);
            }

            return retorno;
        }


        public static int CallBackEntraData(StringBuilder label, IntPtr dataValidade)
        {
            string lb = label.ToString();
            byte[] array = new byte[9];

            Marshal.Copy(dataValidade, array, 0, array.Length);
            string data = Encoding.ASCII.GetString(array);
            int retorno = oGerenciadorSemTelas.EntraDataValidade(lb, ref data);
            if (retorno == 0)
            {
                array = Encoding.ASCII.GetBytes((data + "\0").ToCharArray());
                Marshal.Copy(array, 0, dataValidade, array.Length);
            }
            return retorno;
        }


        public static int CallBackPDVEntraCodigoSeguranca(StringBuilder label, IntPtr entraCodigoSeguranca, int tamanhoMax)
        {
            string lb = label.ToString();
            byte[] array = new byte[tamanhoMax + 1];
            string codigoSeguranca = Encoding.ASCII.GetString(array);

            int retorno = oGerenciadorSemTelas.EntraCodigoSeguranca(lb, ref codigoSeguranca, tamanhoMax);
            if (retorno == 0)
            {
                array = Encoding.ASCII.GetBytes((codigoSeguranca + "\0").ToCharArray());
                Marshal.Copy(array, 0, entraCodigoSeguranca, array.Length);
            }
            return retorno;
        }


        public static int CallBackPDVSelecionaOpcao(StringBuilder label, StringBuilder opcoes, ref int opcaoSelecionada)
        {
            string lb = label.ToString();
            string op = opcoes.ToString();
            int opSel = opcaoSelecionada;

            int retorno = oGerenciadorSemTelas.SelecionaOpcao(lb, op, ref opSel);
            if (retorno == 0)
            {
                opcaoSelecionada = opSel;
            }
            return retorno;

        }
    }
}
