/*
 * Bridges managed code to the native library named by sNomeDLL. Each native function gets one
 * static delegate field, and LoadLibrary, GetProcAddress and FreeLibrary are imported from
 * kernel32 to load a module and find its exports by name. Each delegate type fixes how arguments
 * cross the boundary: mostly StringBuilder buffers the native side may write into, byte arrays
 * passed by pointer, and ints by value. The CallBack methods carry calls the other way: native
 * code calls them, they turn the incoming buffers into strings, pass them to the shared
 * oGerenciadorSemTelas, and on a zero result copy the answer back into native memory. Dispose
 * releases whichever GCHandle fields are allocated, and oGerenciadorSemTelas starts as null, so
 * any callback that runs before it is assigned throws NullReferenceException.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyveTix.Classes;

namespace SyveTix
{
    public static partial class TEFd
    {


        /// <summary>
        /// Every dll field in this class is null until assigned. Invoking one that is still null
        /// throws NullReferenceException, so each must be bound to a native function before its
        /// first call.
        /// </summary>
        public static _ApagaTabelasPinPad dllApagaTabelasPinpad;

        /// <summary>
        /// [Out] tells the marshaler not to copy the StringBuilder's current text in, only to copy
        /// the native result back. The buffer's capacity, not its length, limits how many
        /// characters can come back, so create it with room, for example new StringBuilder(256).
        /// </summary>
        public delegate int _VersaoDPOS([Out] StringBuilder dpos);
        /// <summary>
        /// The int the native function returns is passed back unchanged. Nothing in this class
        /// interprets it.
        /// </summary>
        public static _VersaoDPOS dllVersaoDPOS;


        /// <summary>
        /// Three-buffer shape shared by many payment calls. Each StringBuilder is passed as an
        /// in/out character buffer: its text goes in and whatever the native side writes comes
        /// back. Delegates without a CharSet attribute marshal strings as ANSI, so characters
        /// outside the system code page do not survive the trip.
        /// </summary>
        public delegate int _TransacaoCartaoFrota(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        /// <summary>
        /// Holds a delegate of the three-buffer shape. Calling it runs the native function
        /// synchronously on the calling thread and returns its int result.
        /// </summary>
        public static _TransacaoCartaoFrota dllTransacaoCartaoFrota;


        public static _ConfirmaCartaoFrota dllConfirmaCartaoFrota;


        /// <summary>
        /// Returns void, so the only data that can come back is what the native side writes into
        /// data. Both ints go in by value and cannot carry anything out.
        /// </summary>
        public delegate void _TransacaoCartaoFrotaCompleta(int transacao, StringBuilder data, int udf);
        public static _TransacaoCartaoFrotaCompleta dllTransacaoCartaoFrotaCompleta;


        /// <summary>
        /// Same parameter list as _TransacaoCartaoFrota, but it is a separate delegate type. C#
        /// does not convert between delegate types even when their signatures match, so a value of
        /// one cannot be stored in a field of the other.
        /// </summary>
        public delegate int _TransacaoCartaoCredito(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCartaoCredito dllTransacaoCartaoCredito;


        /// <summary>
        /// Another separate type with the three-buffer shape. It keeps this field typed apart from
        /// the credit and fleet ones.
        /// </summary>
        public delegate int _TransacaoCartaoDebito(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCartaoDebito dllTransacaoCartaoDebito;


        /// <summary>
        /// Adds a fourth buffer, tabela, to the three-buffer shape. All four are in/out, so each
        /// StringBuilder needs enough capacity for anything the native side may write into it.
        /// </summary>
        public delegate int _TransacaoCartaoParceleMais(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder tabela);
        public static _TransacaoCartaoParceleMais dllTransacaoCartaoParceleMais;


        /// <summary>
        /// Eight StringBuilders in positional order. Swapping two of them still compiles because
        /// they share one type, so callers must follow this declaration's order exactly.
        /// </summary>
        public delegate int _TransacaoCartaoParceleMaisCompleta(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder tabela, StringBuilder numeroParcelas, StringBuilder valorParcela, StringBuilder vencimentoPrimeiraParcela, StringBuilder permiteAlteracao);
        public static _TransacaoCartaoParceleMaisCompleta dllTransacaoCartaoParceleMaisCompleta;


        public delegate int _TransacaoCartaoVoucher(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCartaoVoucher dllTransacaoCartaoVoucher;


        /// <summary>
        /// Values such as qtdeCheques and dataPrimeiroCheque travel as text in StringBuilders, not
        /// as ints or dates. Callers format them as strings before the call and parse any text that
        /// comes back.
        /// </summary>
        public delegate int _TransacaoCheque(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder qtdeCheques, StringBuilder periodicidade, StringBuilder dataPrimeiroCheque, StringBuilder carenciaPrimeiro);
        public static _TransacaoCheque dllTransacaoCheque;


        public delegate int _TransacaoCelular(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCelular dllTransacaoCelular;


        /// <summary>
        /// Takes only numeroControle, which appears in most of the int-returning shapes. Here it is
        /// the single in/out buffer.
        /// </summary>
        public delegate int _TransacaoCancelamentoCelular(StringBuilder numeroControle);
        public static _TransacaoCancelamentoCelular dllTransacaoCancelamentoCelular;


        /// <summary>
        /// Two buffers, valorTransacao then numeroControle. Both share the StringBuilder type, so
        /// their order is not checked by the compiler.
        /// </summary>
        public delegate int _TransacaoCancelamentoGarantiaCheque(StringBuilder valorTransacao, StringBuilder numeroControle);
        public static _TransacaoCancelamentoGarantiaCheque dllTransacaoCancelamentoGarantiaCheque;


        public delegate int _TransacaoCancelamentoPagamento(StringBuilder numeroControle);
        public static _TransacaoCancelamentoPagamento dllTransacaoCancelamentoPagamento;


        public static _EstornoPreAutorizacaoRedecard dllEstornoPreAutorizacaoRedecard;


        public delegate int _TransacaoConfirmacaoPreAutorizacao(StringBuilder numeroControle);
        public static _TransacaoConfirmacaoPreAutorizacao dllTransacaoConfirmacaoPreAutorizacao;


        /// <summary>
        /// reservado is a byte array, and byte is blittable, so the marshaler passes a pointer to
        /// the array's first element instead of a copy. A null array is passed as a null pointer.
        /// No length goes with it.
        /// </summary>
        public delegate int _TransacaoCancelamentoPagamentoCompleta(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder permiteAlteracao, byte[] reservado);
        public static _TransacaoCancelamentoPagamentoCompleta dllTransacaoCancelamentoPagamentoCompleta;


        public static _ConfirmaCartaoCredito dllConfirmaCartaoCredito;


        public static _ConfirmaCartaoDebito dllConfirmaCartaoDebito;


        public static _ConfirmaCartaoVoucher dllConfirmaCartaoVoucher;


        public static _ConfirmaDebitoBeneficiario dllConfirmaDebitoBeneficiario;


        public static _ConfirmaCartao dllConfirmaCartao;


        public static _DesfazCartao dllDesfazCartao;


        public static _FinalizaTransacao dllFinalizaTransacao;


        /// <summary>
        /// The same single-buffer shape is declared again under several names below. Each name is a
        /// distinct delegate type even though the signatures match.
        /// </summary>
        public delegate int _TransacaoConsultaParcelas(StringBuilder numeroControle);
        public static _TransacaoConsultaParcelas dllTransacaoConsultaParcelas;


        public delegate int _TransacaoConsultaParcelasCredito(StringBuilder numeroControle);
        public static _TransacaoConsultaParcelasCredito dllTransacaoConsultaParcelasCredito;


        public delegate int _TransacaoConsultaParcelasCelular(StringBuilder numeroControle);
        public static _TransacaoConsultaParcelasCelular dllTransacaoConsultaParcelasCelular;


        public delegate int _TransacaoPreAutorizacao(StringBuilder numeroControle);
        public static _TransacaoPreAutorizacao dllTransacaoPreAutorizacao;


        public delegate int _TransacaoPreAutorizacaoCartaoCredito(StringBuilder numeroControle);
        public static _TransacaoPreAutorizacaoCartaoCredito dllTransacaoPreAutorizacaoCartaoCredito;


        public delegate int _TransacaoPreAutorizacaoCartaoFrota(StringBuilder numeroControle);
        public static _TransacaoPreAutorizacaoCartaoFrota dllTransacaoPreAutorizacaoCartaoFrota;


        /// <summary>
        /// No arguments. The native function gets no input from the caller, and only its int result
        /// comes back.
        /// </summary>
        public delegate int _TransacaoFuncaoEspecial();
        public static _TransacaoFuncaoEspecial dllTransacaoFuncaoEspecial;


        public delegate int _TransacaoResumoVendas(StringBuilder numeroControle);
        public static _TransacaoResumoVendas dllTransacaoResumoVendas;


        public static _ObtemCodigoRetorno dllObtemCodigoRetorno;


        public static _ObtemLogUltimaTransacao dllObtemLogUltimaTransacao;


        public static _ObtemLogUltimaTransacaoTeleMarketing dllObtemLogUltimaTransacaoTeleMarketing;


        public static _ObtemLogUltimaTransacaoTeleMarketingMultiLoja dllObtemLogUltimaTransacaoTeleMarketingMultiLoja;


        public static _ObtemComprovanteTransacao dllObtemComprovanteTransacao;


        public static _DadosUltimaTransacaoDiscada dllDadosUltimaTransacaoDiscada;


        public static _DadosUltimaTransacaoCB dllDadosUltimaTransacaoCB;


        /// <summary>
        /// Nine positional arguments: eight StringBuilders followed by the reservado byte array,
        /// which is passed as a pointer.
        /// </summary>
        public delegate int _TransacaoCartaoCreditoCompleta(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder tipoOperacao, StringBuilder numeroParcelas, StringBuilder valorParcela, StringBuilder valorTaxaServico, StringBuilder permiteAlteracao, byte[] reservado);
        public static _TransacaoCartaoCreditoCompleta dllTransacaoCartaoCreditoCompleta;


        /// <summary>
        /// Eleven arguments, the longest of the card shapes. The ten StringBuilders can only be
        /// told apart by position.
        /// </summary>
        public delegate int _TransacaoCartaoDebitoCompleta(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder tipoOperacao, StringBuilder numeroParcelas, StringBuilder sequenciaParcela, StringBuilder dataDebito, StringBuilder valorParcela, StringBuilder valorTaxaServico, StringBuilder permiteAlteracao, byte[] reservado);
        public static _TransacaoCartaoDebitoCompleta dllTransacaoCartaoDebitoCompleta;


        /// <summary>
        /// Three buffers plus a trailing byte array that goes by pointer, like reservado above.
        /// </summary>
        public delegate int _TransacaoCartaoVoucherCompleta(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, byte[] reservado);
        public static _TransacaoCartaoVoucherCompleta dllTransacaoCartaoVoucherCompleta;


        /// <summary>
        /// Void shape with int, valor, data and int, reused by many functions below. The two ints
        /// go in by value, so only valor and data can carry text back.
        /// </summary>
        public delegate void _TransacaoChequeCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoChequeCompleta dllTransacaoChequeCompleta;


        public delegate void _TransacaoCartaoPrivateLabelCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoPrivateLabelCompleta dllTransacaoCartaoPrivateLabelCompleta;


        public delegate int _TransacaoSimulacaoPrivateLabel(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSimulacaoPrivateLabel dllTransacaoSimulacaoPrivateLabel;


        public delegate int _TransacaoConsultaPrivateLabel(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoConsultaPrivateLabel dllTransacaoConsultaPrivateLabel;


        public delegate int _TransacaoPagamentoPrivateLabel(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoPagamentoPrivateLabel dllTransacaoPagamentoPrivateLabel;


        public delegate void _TransacaoDebitoBeneficiario(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoDebitoBeneficiario dllTransacaoDebitoBeneficiario;


        public static _ObtemInfTransacaoDebitoParcelado dllObtemInfTransacaoDebitoParcelado;


        public static _ConsultaParametrosCB dllConsultaParametrosCB;


        public static _ConsultaPagamentoCB dllConsultaPagamentoCB;


        /// <summary>
        /// Same four-argument void shape. Because no status is returned, success or failure has to
        /// be found through data or another call.
        /// </summary>
        public delegate void _TransacaoPagamentoCB(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoCB dllTransacaoPagamentoCB;


        public delegate void _TransacaoCancelamentoCB(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoCB dllTransacaoCancelamentoCB;


        public static _InicializaSessaoCB dllInicializaSessaoCB;


        public static _FinalizaSessaoCB dllFinalizaSessaoCB;


        /// <summary>
        /// Drops the leading int from the four-argument shape: two buffers and one trailing int by
        /// value.
        /// </summary>
        public delegate void _TransacaoResumoRecebimentosCB(StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoResumoRecebimentosCB dllTransacaoResumoRecebimentosCB;


        /// <summary>
        /// The message comes back as raw bytes in the caller's array, not as a string. The caller
        /// decodes them and must size the array for whatever the native side may write, because no
        /// length is passed.
        /// </summary>
        public delegate int _UltimaMensagemTEF(byte[] mensagem);
        public static _UltimaMensagemTEF dllUltimaMensagemTEF;


        /// <summary>
        /// No arguments and an int result.
        /// </summary>
        public delegate int _TransacaoReimpressaoCupom();
        public static _TransacaoReimpressaoCupom dllTransacaoReimpressaoCupom;


        public static _ConfiguraDPOS dllConfiguraDPOS;


        public static _InicializaDPOS dllInicializaDPOS;


        public static _FinalizaDPOS dllFinalizaDPOS;


        /// <summary>
        /// Four-argument void shape again. Its int arguments and the two buffers are passed
        /// positionally, like the others.
        /// </summary>
        public delegate void _TransacaoFechamento(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoFechamento dllTransacaoFechamento;


        public static _ObtemUltimoErro dllObtemUltimoErro;


        public static _DadosUltimaTransacaoNaoAprovada dllDadosUltimaTransacaoNaoAprovada;


        /// <summary>
        /// One StringBuilder and no result. Anything the native side produces can only return by
        /// being written into dados.
        /// </summary>
        public delegate void _TransacaoColeta(StringBuilder dados);
        public static _TransacaoColeta dllTransacaoColeta;


        public delegate void _TransacaoColetaCartao(StringBuilder dados);
        public static _TransacaoColetaCartao dllTransacaoColetaCartao;


        public delegate void _TransacaoColetaSenha(StringBuilder dados);
        public static _TransacaoColetaSenha dllTransacaoColetaSenha;


        /// <summary>
        /// No arguments and no result, so the call has no managed-visible effect apart from side
        /// effects inside the native library.
        /// </summary>
        public delegate void _TransacaoColetaSenhaCartao();
        public static _TransacaoColetaSenhaCartao dllTransacaoColetaSenhaCartao;


        public static _ColetaPlanoPagamento dllColetaPlanoPagamento;


        public delegate void _TransacaoAdministrativaTEFDiscado();
        public static _TransacaoAdministrativaTEFDiscado dllTransacaoAdministrativaTEFDiscado;


        public static _ExportaPlanos dllExportaPlanos;


        public static _ColetaChequesPre dllColetaChequesPre;


        /// <summary>
        /// Four-argument void shape shared with _TransacaoValor below. The two are still distinct
        /// types.
        /// </summary>
        public delegate void _TransacaoQuantidade(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoQuantidade dllTransacaoQuantidade;


        public delegate void _TransacaoValor(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoValor dllTransacaoValor;


        public delegate void _TransacaoCartaoCreditoConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoConfirmada dllTransacaoCartaoCreditoConfirmada;


        /// <summary>
        /// Holds an IntPtr, the kind of value LoadLibrary returns and GetProcAddress and
        /// FreeLibrary take. It is IntPtr.Zero until assigned.
        /// </summary>
        public static IntPtr dllHandle;


        /// <summary>
        /// Four-argument void shape plus a trailing int trn by value. No extra data can come back
        /// through it.
        /// </summary>
        public delegate void _TransacaoCancelamentoConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoCancelamentoConfirmada dllTransacaoCancelamentoConfirmada;


        public static _PreAutorizacaoCreditoConfirmada dllPreAutorizacaoCreditoConfirmada;


        public static _ConfPreAutorizacaoCreditoConfirmada dllConfPreAutorizacaoCreditoConfirmada;


        /// <summary>
        /// Five-argument void shape, identical to _TransacaoCancelamentoConfirmada above.
        /// </summary>
        public delegate void _TransacaoManualPOSCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoManualPOSCompleta dllTransacaoManualPOSCompleta;


        public delegate void _TransacaoCartaoFidelidade(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoCartaoFidelidade dllTransacaoCartaoFidelidade;


        public delegate void _TransacaoDebitoFidelidade(int transacao, StringBuilder valor, StringBuilder data, int udf, int trn);
        public static _TransacaoDebitoFidelidade dllTransacaoDebitoFidelidade;


        public static _ExtratoCartaoAutorizadorDirecao dllExtratoCartaoAutorizadorDirecao;


        public static _ConfirmaCartaoFidelidade dllConfirmaCartaoFidelidade;


        public static _RecebimentoAutorizadorDirecao dllRecebimentoAutorizadorDirecao;


        public static _EstornoRecebimentoAutorizadorDirecao dllEstornoRecebimentoAutorizadorDirecao;


        public static _RecebimentoCarneAutorizadorDirecao dllRecebimentoCarneAutorizadorDirecao;


        public delegate void _TransacaoPagamentoConvenio(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoConvenio dllTransacaoPagamentoConvenio;


        public static _ConfirmaConvenio dllConfirmaConvenio;


        /// <summary>
        /// Three-buffer int shape, like the card transactions near the top.
        /// </summary>
        public delegate int _TransacaoSaqueRedecard(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSaqueRedecard dllTransacaoSaqueRedecard;


        public delegate int _TransacaoSaque(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSaque dllTransacaoSaque;


        public delegate void _TransacaoCDC1MIN(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCDC1MIN dllTransacaoCDC1MIN;


        /// <summary>
        /// Four-argument void shape with an extra StringBuilder, nroParcelas, at the end. That
        /// buffer is in/out like valor and data.
        /// </summary>
        public delegate void _TransacaoSIMparcelado(int transacao, StringBuilder valor, StringBuilder data, int udf, StringBuilder nroParcelas);
        public static _TransacaoSIMparcelado dllTransacaoSIMparcelado;


        public delegate void _TransacaoCartaoCreditoIATA(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoIATA dllTransacaoCartaoCreditoIATA;


        public delegate void _TransacaoCartaoCreditoIATAConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCreditoIATAConfirmada dllTransacaoCartaoCreditoIATAConfirmada;


        public delegate int _TransacaoCartaoPrivateLabel(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCartaoPrivateLabel dllTransacaoCartaoPrivateLabel;


        /// <summary>
        /// Two buffers without valorTransacao: numeroCupom then numeroControle.
        /// </summary>
        public delegate int _TransacaoConsultaSaldo(StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoConsultaSaldo dllTransacaoConsultaSaldo;


        public delegate int _TransacaoConsultaSaldoCelular(StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoConsultaSaldoCelular dllTransacaoConsultaSaldoCelular;


        /// <summary>
        /// Four buffers plus reservado as a byte-array pointer. tipoCartao and permiteAlteracao
        /// travel as text.
        /// </summary>
        public delegate int _TransacaoConsultaSaldoCompleta(StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder tipoCartao, StringBuilder permiteAlteracao, byte[] reservado);
        public static _TransacaoConsultaSaldoCompleta dllTransacaoConsultaSaldoCompleta;


        public static _ColetaCartaoDebito dllColetaCartaoDebito;


        public static _ConsisteDadosCartaoDebito dllConsisteDadosCartaoDebito;


        public static _ColetaSenhaCartaoDebito dllColetaSenhaCartaoDebito;


        public static _ConsultaParametrosPBM dllConsultaParametrosPBM;


        public static _ConsultaProdutosPBM dllConsultaProdutosPBM;


        /// <summary>
        /// Four-argument void shape, repeated across the PBM and TeleMarketing functions that
        /// follow.
        /// </summary>
        public delegate void _TransacaoVendaPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoVendaPBM dllTransacaoVendaPBM;


        public static _ConfirmaVendaPBM dllConfirmaVendaPBM;


        public delegate void _TransacaoReimpressaoVendaPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoReimpressaoVendaPBM dllTransacaoReimpressaoVendaPBM;


        public delegate void _TransacaoCancelamentoVendaPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoVendaPBM dllTransacaoCancelamentoVendaPBM;


        /// <summary>
        /// Single-buffer int shape, unlike the void shapes around it.
        /// </summary>
        public delegate int _TransacaoCancelamentoPreAutorizacaoPBM(StringBuilder numeroControle);
        public static _TransacaoCancelamentoPreAutorizacaoPBM dllTransacaoCancelamentoPreAutorizacaoPBM;


        public delegate void _TransacaoElegibilidadePBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoElegibilidadePBM dllTransacaoElegibilidadePBM;


        public delegate void _TransacaoPreAutorizacaoPBM(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacaoPBM dllTransacaoPreAutorizacaoPBM;


        /// <summary>
        /// Four-argument void shape. The _TeleMarketing suffix is only part of the type name and
        /// changes nothing in the signature.
        /// </summary>
        public delegate void _TransacaoCancelamentoPreAutorizacaoPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCancelamentoPreAutorizacaoPBM_TeleMarketing dllTransacaoCancelamentoPreAutorizacaoPBM_TeleMarketing;


        public delegate void _TransacaoElegibilidadePBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoElegibilidadePBM_TeleMarketing dllTransacaoElegibilidadePBM_TeleMarketing;


        public delegate void _TransacaoPreAutorizacaoPBM_TeleMarketing(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPreAutorizacaoPBM_TeleMarketing dllTransacaoPreAutorizacaoPBM_TeleMarketing;


        public static _ConsultaParametrosPBM_TeleMarketing dllConsultaParametrosPBM_TeleMarketing;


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


        public static _InformaDadosMedicamentos dllInformaDadosMedicamentos;


        /// <summary>
        /// Three-buffer int shape.
        /// </summary>
        public delegate int _TransacaoSaqueSaldo(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSaqueSaldo dllTransacaoSaqueSaldo;


        public delegate int _TransacaoSaqueExtrato(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSaqueExtrato dllTransacaoSaqueExtrato;


        /// <summary>
        /// Single-buffer int shape.
        /// </summary>
        public delegate int _TransacaoConsultaAVS(StringBuilder numeroControle);
        public static _TransacaoConsultaAVS dllTransacaoConsultaAVS;


        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoConsultaAVSConfirmada(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaAVSConfirmada dllTransacaoConsultaAVSConfirmada;


        public delegate void _TransacaoPagamentoContasVisanet(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoContasVisanet dllTransacaoPagamentoContasVisanet;


        /// <summary>
        /// The operation is selected by an int code passed by value, and dados goes by pointer to
        /// its first element. No length is passed with dados.
        /// </summary>
        public delegate int _TransacaoEspecial(int codigoTransacao, byte[] dados);
        public static _TransacaoEspecial dllTransacaoEspecial;


        public static _ConsultaValoresPrePago dllConsultaValoresPrePago;


        /// <summary>
        /// Three buffers in this order: codigoArea, numeroTelefone, numeroControle. All are in/out
        /// text.
        /// </summary>
        public delegate int _TransacaoRecargaCelular(StringBuilder codigoArea, StringBuilder numeroTelefone, StringBuilder numeroControle);
        public static _TransacaoRecargaCelular dllTransacaoRecargaCelular;


        public static _ConsultaParametrosTeledata dllConsultaParametrosTeledata;


        public static _ConsultaChequesGarantidos dllConsultaChequesGarantidos;


        /// <summary>
        /// Four-argument void shape, shared with the two CompraSaque delegates below.
        /// </summary>
        public delegate void _TransacaoSaqueCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueCompleta dllTransacaoSaqueCompleta;


        public delegate void _TransacaoCartaoCompraSaque(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCompraSaque dllTransacaoCartaoCompraSaque;


        public delegate void _TransacaoCartaoCompraSaqueCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCompraSaqueCompleta dllTransacaoCartaoCompraSaqueCompleta;


        /// <summary>
        /// No arguments and no result.
        /// </summary>
        public delegate void _TesteRedeAtiva();
        public static _TesteRedeAtiva dllTesteRedeAtiva;


        public delegate void _TransacaoCadastraSenha(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCadastraSenha dllTransacaoCadastraSenha;


        public static _ConfiguraFluxoExternoDTEF5 dllConfiguraFluxoExternoDTEF5;


        /// <summary>
        /// One int in by value and an int result. Nothing else crosses the boundary.
        /// </summary>
        public delegate int _TrataDesfazimento(int tratar);
        public static _TrataDesfazimento dllTrataDesfazimento;


        public static _ConsultaTransacao dllConsultaTransacao;


        /// <summary>
        /// Three-buffer shape plus numeroValeGas, a fourth in/out buffer.
        /// </summary>
        public delegate int _TransacaoeValeGas(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder numeroValeGas);
        public static _TransacaoeValeGas dllTransacaoeValeGas;


        /// <summary>
        /// Four buffers followed by dadosRetorno, a byte array passed by pointer. The caller sizes
        /// it, because no length goes with it.
        /// </summary>
        public delegate int _TransacaoConsultaeValeGas(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder numeroValeGas, byte[] dadosRetorno);
        public static _TransacaoConsultaeValeGas dllTransacaoConsultaeValeGas;


        public delegate int _TransacaoCancelamentoPadrao(StringBuilder numeroControle);
        public static _TransacaoCancelamentoPadrao dllTransacaoCancelamentoPadrao;


        public static _ConfiguraModoTeleMarketing dllConfiguraModoTeleMarketing;


        public static _ConfirmaCartaoTeleMarketing dllConfirmaCartaoTeleMarketing;


        public static _DesfazCartaoTeleMarketing dllDesfazCartaoTeleMarketing;


        /// <summary>
        /// Single-buffer int shape.
        /// </summary>
        public delegate int _TransacaoEstatistica(StringBuilder numeroControle);
        public static _TransacaoEstatistica dllTransacaoEstatistica;


        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoInjecaoChaves(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoInjecaoChaves dllTransacaoInjecaoChaves;


        public delegate void _TransacaoTrocoSurpresa(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoTrocoSurpresa dllTransacaoTrocoSurpresa;


        public static _IdentificacaoAutomacaoComercial dllIdentificacaoAutomacaoComercial;


        public static _ConsultaTabelasValeGas dllConsultaTabelasValeGas;


        public static _DefineBandeiraTransacao dllDefineBandeiraTransacao;


        public static _DefineRedeTransacao dllDefineRedeTransacao;


        /// <summary>
        /// No arguments and no result, like _TransacaoFechaLote below.
        /// </summary>
        public delegate void _TransacaoAbreLote();
        public static _TransacaoAbreLote dllTransacaoAbreLote;


        public delegate void _TransacaoFechaLote();
        public static _TransacaoFechaLote dllTransacaoFechaLote;


        public static _ConfiguraEmpresaLojaPDV dllConfiguraEmpresaLojaPDV;


        /// <summary>
        /// Two-buffer int shape, numeroCupom then numeroControle.
        /// </summary>
        public delegate int _TransacaoResgatePremio(StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoResgatePremio dllTransacaoResgatePremio;


        /// <summary>
        /// Thirteen StringBuilders passed positionally. Amounts such as dValor and dSaldoPontos are
        /// text here, and numeroControle is last rather than third as in the shorter shapes.
        /// </summary>
        public delegate int _TransacaoVendaPOS(StringBuilder cnpj, StringBuilder numeroSerie, StringBuilder codigoFrentista, StringBuilder cpfcnpj, StringBuilder pagamentoTEF, StringBuilder cartaoProprio, StringBuilder dValor, StringBuilder telefoneCliente, StringBuilder codigoOrigem, StringBuilder dSaldoPontos, StringBuilder codigoPesquisa, StringBuilder reservado, StringBuilder numeroControle);
        public static _TransacaoVendaPOS dllTransacaoVendaPOS;


        /// <summary>
        /// Nine StringBuilders, again with numeroControle last. Fields such as dtEstorno and
        /// nsuEstorno are text, not typed values.
        /// </summary>
        public delegate int _TransacaoEstornoVendaPOS(StringBuilder cnpj, StringBuilder numeroSerie, StringBuilder codigoFrentista, StringBuilder cpfcnpj, StringBuilder dtEstorno, StringBuilder nsuEstorno, StringBuilder autorizacaoEstorno, StringBuilder saldoPontos, StringBuilder numeroControle);
        public static _TransacaoEstornoVendaPOS dllTransacaoEstornoVendaPOS;


        public static _BuscaTabelaDTEF dllBuscaTabelaDTEF;


        public delegate void _TransacaoContratacao();
        public static _TransacaoContratacao dllTransacaoContratacao;


        public delegate void _TransacaoPrimeiraCompra();
        public static _TransacaoPrimeiraCompra dllTransacaoPrimeiraCompra;


        /// <summary>
        /// One int in by value and no result.
        /// </summary>
        public delegate void _TransacaoCadastro(int transacao);
        public static _TransacaoCadastro dllTransacaoCadastro;


        public static _ProcuraPinPad dllProcuraPinPad;

#region Versão 106
        /// <summary>
        /// Three-buffer shape plus reservadoParam, which here is a StringBuilder rather than a byte
        /// array.
        /// </summary>
        public delegate int _TransacaoFuncoesAdministrativas(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder reservadoParam);
        public static _TransacaoFuncoesAdministrativas dllTransacaoFuncoesAdministrativas;
#endregion

        /// <summary>
        /// Three-buffer int shape.
        /// </summary>
        public delegate int _TransacaoQuitacaoCartaFrete(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoQuitacaoCartaFrete dllTransacaoQuitacaoCartaFrete;


        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoQuitacaoCartaFreteCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoQuitacaoCartaFreteCompleta dllTransacaoQuitacaoCartaFreteCompleta;


        /// <summary>
        /// Three-buffer int shape, the same as _TransacaoSimulacaoCrediario below.
        /// </summary>
        public delegate int _TransacaoCartaoCrediario(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCartaoCrediario dllTransacaoCartaoCrediario;


        public delegate int _TransacaoSimulacaoCrediario(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSimulacaoCrediario dllTransacaoSimulacaoCrediario;


        public delegate void _TransacaoPagamentoPrivateLabelCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoPagamentoPrivateLabelCompleta dllTransacaoPagamentoPrivateLabelCompleta;

#region Versão 101
        /// <summary>
        /// Three-buffer int shape.
        /// </summary>
        public delegate int _TransacaoCargaCartao(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoCargaCartao dllTransacaoCargaCartao;
#endregion

#region Versão 102
        /// <summary>
        /// Three-buffer int shape.
        /// </summary>
        public delegate int _TransacaoRecargaCartao(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoRecargaCartao dllTransacaoRecargaCartao;
#endregion

#region Versão 103
        public static _CadastraPDV dllCadastraPDV;
#endregion

#region Versão 104
        public static _CadastraPDVTelemarketing dllCadastraPDVTelemarketing;
#endregion

#region Versão 105
        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoCartaoCrediarioCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoCartaoCrediarioCompleta dllTransacaoCartaoCrediarioCompleta;
#endregion

#region Versão 106
        /// <summary>
        /// The buffer order differs from the three-buffer shape: numeroControle comes second and
        /// planos last. Callers must follow this order.
        /// </summary>
        public delegate int _TransacaoConsultaPlanos(StringBuilder valorTransacao, StringBuilder numeroControle, StringBuilder reservado, StringBuilder planos);
        public static _TransacaoConsultaPlanos dllTransacaoConsultaPlanos;
#endregion

#region Versão 123
        public static _ConsultaCadastroPDV dllConsultaCadastroPDV;
#endregion

#region Versão 125
        public static _ConsultaCadastroPDVTelemarketing dllConsultaCadastroPDVTelemarketing;

#endregion

#region Versão 126
        /// <summary>
        /// Three-buffer int shape.
        /// </summary>
        public delegate int _TransacaoSimulacaoSaque(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoSimulacaoSaque dllTransacaoSimulacaoSaque;
#endregion

#region Versão 127
        /// <summary>
        /// Two-buffer int shape, shared with _TransacaoDesbloqueioCartao below.
        /// </summary>
        public delegate int _TransacaoBloqueioCartao(StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoBloqueioCartao dllTransacaoBloqueioCartao;


        public delegate int _TransacaoDesbloqueioCartao(StringBuilder numeroCupom, StringBuilder numeroControle);
        public static _TransacaoDesbloqueioCartao dllTransacaoDesbloqueioCartao;
        
#endregion

#region Versão 149
        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoConsultaCadastroCPFCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoConsultaCadastroCPFCompleta dllTransacaoConsultaCadastroCPFCompleta;
#endregion

#region Versão 155
        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoDepositoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoDepositoCompleta dllTransacaoDepositoCompleta;
#endregion

#region Versão 157
        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoSaqueDomesticoCompleta(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoSaqueDomesticoCompleta dllTransacaoSaqueDomesticoCompleta;
#endregion

#region Versão 166
        /// <summary>
        /// Four-argument void shape.
        /// </summary>
        public delegate void _TransacaoAlteraSenhaUsuarioDTEF(int transacao, StringBuilder valor, StringBuilder data, int udf);
        public static _TransacaoAlteraSenhaUsuarioDTEF dllTransacaoAlteraSenhaUsuarioDTEF;
#endregion

#region Versão 170
        public static _DefineParametroTransacao dllDefineParametroTransacao;
#endregion

#region Versão 189
        /// <summary>
        /// Three buffers plus reservado by pointer, the same layout as
        /// _TransacaoCartaoVoucherCompleta.
        /// </summary>
        public delegate int _TransacaoQRCode(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, byte[] reservado);
        public static _TransacaoQRCode dllTransacaoQRCode;
#endregion

#region Versão 293
        public static _LeIdentificacaoPinPad dllLeIdentificacaoPinPad;

        /// <summary>
        /// Typed with the credit-card delegate, so it takes the same three buffers and returns int.
        /// The type fixes only the signature, and the field can hold any function with that shape.
        /// </summary>
        public static _TransacaoCartaoCredito dllTransacaoPagamentoCartaoPresente;
#endregion

#region Versão 308
        public static _ForcaAtualizacaoTabelasPinpad dllForcaAtualizacaoTabelasPinpad;
#endregion

#region Regs Call Back Funcoes
        /// <summary>
        /// Each registration delegate in this region is paired with a GCHandle field that Dispose
        /// frees.
        /// </summary>
        public static _RegPDVDisplayTerminal dllRegPDVDisplayTerminal;
        /// <summary>
        /// GCHandle is a struct, so this field starts unallocated with IsAllocated false. Dispose
        /// checks that before calling Free, because Free on an unallocated handle throws
        /// InvalidOperationException.
        /// </summary>
        public static GCHandle gcHandleDisplayTerminal;


        public static _RegPDVDisplayErro dllRegPDVDisplayErro;
        public static GCHandle gcHandleDisplayErro;


        /// <summary>
        /// Takes a managed delegate. The runtime gives native code a function pointer for it, and
        /// that pointer only stays valid while the delegate object is reachable. A GCHandle on the
        /// delegate keeps it reachable.
        /// </summary>
        public delegate void _RegPDVMensagem(_CallBackPDVMensagem cbMensagem);
        public static _RegPDVMensagem dllRegPDVMensagem;
        public static GCHandle gcHandleMensagem;


        public static _RegPDVBeep dllRegPDVBeep;
        public static GCHandle gcHandleBeep;


        /// <summary>
        /// Registers a callback that returns a value, like CallBackPDVSolicitaConfirmacao, whose
        /// int result goes back to the native caller.
        /// </summary>
        public delegate void _RegPDVSolicitaConfirmacao(_CallBackPDVSolicitaConfirmacao cbSolicitaConfirmacao);
        public static _RegPDVSolicitaConfirmacao dllRegPDVSolicitaConfirmacao;
        public static GCHandle gcHandleSolicitaConfirmacao;


        public static _RegPDVEntraCartao dllRegPDVEntraCartao;
        public static GCHandle gcHandleEntraCartao;


        /// <summary>
        /// Registers the expiry-date callback. CallBackEntraDataValidade in this class has the
        /// matching label-and-pointer form.
        /// </summary>
        public delegate void _RegPDVEntraDataValidade(_CallBackPDVEntraDataValidade cbEntraDataValidade);
        public static _RegPDVEntraDataValidade dllRegPDVEntraDataValidade;
        public static GCHandle gcHandleEntraDataValidade;


        public static _RegPDVEntraData dllRegPDVEntraData;
        public static GCHandle gcHandleEntraData;

        public static _RegPDVEntraCodigoSeguranca dllRegPDVEntraCodigoSeguranca;
        public static GCHandle gcHandleEntraCodigoSeguranca;


        /// <summary>
        /// Registers the option-selection callback. CallBackPDVSelecionaOpcao below writes the
        /// chosen index back through a ref int.
        /// </summary>
        public delegate void _RegPDVSelecionaOpcao(_CallBackPDVSelecionaOpcao cbSelecionaOpcao);
        public static _RegPDVSelecionaOpcao dllRegPDVSelecionaOpcao;
        public static GCHandle gcHandleSelecionaOpcao;


        /// <summary>
        /// Registers a callback for amounts. Its delegate type, _CallBackPDVEntraValor, fixes the
        /// parameters.
        /// </summary>
        public delegate void _RegPDVEntraValor(_CallBackPDVEntraValor cbEntraValor);
        public static _RegPDVEntraValor dllRegPDVEntraValor;
        public static GCHandle gcHandleEntraValor;


        public delegate void _RegPDVEntraValorEspecial(_CallBackPDVEntraValorEspecial cbEntraValorEspecial);
        public static _RegPDVEntraValorEspecial dllRegPDVEntraValorEspecial;
        public static GCHandle gcHandleEntraValorEspecial;


        public static _RegPDVComandos dllRegPDVComandos;
        public static GCHandle gcHandleComandos;


        public delegate void _RegPDVEntraNumero(_CallBackPDVEntraNumero cbEntraNumero);
        public static _RegPDVEntraNumero dllRegPDVEntraNumero;
        public static GCHandle gcHandleEntraNumero;


        /// <summary>
        /// Takes a _CallBackOperacaoCancelada. Unlike the surrounding types, that name has no PDV
        /// after CallBack.
        /// </summary>
        public delegate void _RegPDVOperacaoCancelada(_CallBackOperacaoCancelada cbOperacaoCancelada);
        public static _RegPDVOperacaoCancelada dllRegPDVOperacaoCancelada;
        public static GCHandle gcHandleOperacaoCancelada;


        public delegate void _RegPDVSetaOperacaoCancelada(_CallBackPDVSetaOperacaoCancelada cbSetaOperacaoCancelada);
        public static _RegPDVSetaOperacaoCancelada dllRegPDVSetaOperacaoCancelada;
        public static GCHandle gcHandleSetaOperacaoCancelada;


        /// <summary>
        /// Registers a callback of type _CallBackPDVProcessaMensagem. Native code can call it at
        /// any point while the registration is in force.
        /// </summary>
        public delegate void _RegPDVProcessaMensagens(_CallBackPDVProcessaMensagem cbProcessaMensagem);
        public static _RegPDVProcessaMensagens dllRegPDVProcessaMensagens;
        public static GCHandle gcHandleProcessaMensagem;


        public delegate void _RegPDVEntraString(_CallBackPDVEntraString cbEntraString);
        public static _RegPDVEntraString dllRegPDVEntraString;
        public static GCHandle gcHandleEntraString;


        public static _RegPDVConsultaAVS dllRegPDVConsultaAVS;
        public static GCHandle gcHandleConsultaAVS;


        public delegate void _RegPDVMensagemAdicional(_CallBackPDVMensagemAdicional cbMensagemAdicional);
        public static _RegPDVMensagemAdicional dllRegPDVMensagemAdicional;
        public static GCHandle gcHandleMensagemAdicional;


        /// <summary>
        /// Unlike the other Reg delegates, this takes a StringBuilder instead of a callback
        /// delegate, so only text crosses the boundary.
        /// </summary>
        public delegate void _RegPDVImagemAdicional(StringBuilder dados);
        public static _RegPDVImagemAdicional dllRegPDVImagemAdicional;
        public static GCHandle gcHandleImagemAdicional;


        public static _RegPDVEntraCodigoBarras dllRegPDVEntraCodigoBarras;
        public static GCHandle gcHandleEntraCodigoBarras;


        public static _RegPDVEntraCodigoBarrasLido dllRegPDVEntraCodigoBarrasLido;
        public static GCHandle gcHandleEntraCodigoBarrasLido;


        public delegate void _RegPDVMensagemAlerta(_CallBackPDVMensagemAlerta cbMensagemAlerta);
        public static _RegPDVMensagemAlerta dllRegPDVMensagemAlerta;
        public static GCHandle gcHandleMensagemAlerta;


        /// <summary>
        /// Also takes a StringBuilder rather than a callback, passed as an in/out ANSI buffer.
        /// </summary>
        public delegate void _RegPDVPreviewComprovante(StringBuilder pMensagem);
        public static _RegPDVPreviewComprovante dllRegPDVPreviewComprovante;
        public static GCHandle gcHandlePreviewComprovante;


        /// <summary>
        /// ref uint passes the address of the caller's variable, so the native side reads and
        /// writes the selection in place. The int result is returned as-is.
        /// </summary>
        public delegate int _RegPDVSelecionaPlanos(StringBuilder label, StringBuilder dados, ref uint pOpcaoSelecionada);
        public static _RegPDVSelecionaPlanos dllRegPDVSelecionaPlanos;
        public static GCHandle gcHandleSelecionaPlanos;


        /// <summary>
        /// Same as _RegPDVSelecionaPlanos except the selection is a ref int instead of a ref uint.
        /// </summary>
        public delegate int _RegPDVSelecionaPlanosEx(StringBuilder label, StringBuilder dados, ref int pOpcaoSelecionada);
        public static _RegPDVSelecionaPlanosEx dllRegPDVSelecionaPlanosEx;
        public static GCHandle gcHandleSelecionaPlanosEx;


        public static _RegPDVDadosHistorico dllRegPDVDadosHistorico;
        public static GCHandle gcHandleDadosHistorico;
#endregion


        private static bool bSemTelas = false;
        private static bool bManterDLLCarregada = false;
        /// <summary>
        /// Target of every CallBack method in this class. It starts as null, and each callback
        /// dereferences it without a check, so it must be set before native code can invoke any of
        /// them.
        /// </summary>
        private static IGerenciadorSemTelas oGerenciadorSemTelas = null;


        /// <summary>
        /// Without a CharSet the string is marshaled as ANSI, and because ExactSpelling is false
        /// the runtime binds to LoadLibraryA. The result is IntPtr.Zero when the module cannot be
        /// loaded.
        /// </summary>
        [DllImport("kernel32", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string pFilename);


        /// <summary>
        /// The Win32 function returns nonzero when the module is released. Here that result arrives
        /// as an IntPtr.
        /// </summary>
        [DllImport("kernel32")]
        public static extern IntPtr FreeLibrary(IntPtr pDll);

        /// <summary>
        /// Returns IntPtr.Zero when the module has no export with that name. The name is marshaled
        /// as ANSI, which matches the only form Win32 GetProcAddress accepts.
        /// </summary>
        [DllImport("kernel32")]
        public static extern IntPtr GetProcAddress(IntPtr pDll, string pFunction);

        /// <summary>
        /// Always yields "DPOSDRV.DLL", a bare file name with no folder, so LoadLibrary would look
        /// for it through the standard DLL search order.
        /// </summary>
        static string sNomeDLL
        {
            get
            {
                return "DPOSDRV.DLL";
            }
        }


        /// <summary>
        /// Releases the GCHandle fields only. It does not call FreeLibrary, touch dllHandle or
        /// clear any dll delegate field, so those keep their values.
        /// </summary>
        public static void Dispose()
        {
            // Writes a log entry before anything is released, so the log shows the call even if a
            // later step throws.
            Util.AdicionaLog("PASSOU NO DESTRUTOR", null);
            // Each IsAllocated check lets Dispose run more than once. Free resets the handle
            // stored in the field, so a second call sees IsAllocated false and skips it.
            if (gcHandleDisplayTerminal.IsAllocated)
            {
                // After Free, whatever object the handle referenced is no longer kept alive by it.
                // If that object is a callback delegate, native code must not call it afterwards.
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
            // The same check-then-Free step repeats for every handle. Adding a new GCHandle field
            // without a matching block here leaves it allocated.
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
            // Last handle in the sequence. The order of the frees has no effect, because each
            // block is independent of the others.
            if (gcHandleDadosHistorico.IsAllocated)
            {
                gcHandleDadosHistorico.Free();
            }
        }



        /// <summary>
        /// ToString copies the native buffer's text into an ordinary string, so the manager gets a
        /// value that stays valid after this callback returns.
        /// </summary>
        public static void CallBackPDVDisplayTerminal(StringBuilder mensagem)
        {
            oGerenciadorSemTelas.DisplayTerminal(mensagem.ToString());
        }


        /// <summary>
        /// Same forwarding pattern as CallBackPDVDisplayTerminal, sent to DisplayErro. Nothing is
        /// written back to native memory.
        /// </summary>
        public static void CallBackPDVDisplayErro(StringBuilder mensagem)
        {
            oGerenciadorSemTelas.DisplayErro(mensagem.ToString());
        }


        /// <summary>
        /// Forwards the text to Mensagem and returns nothing to the native caller.
        /// </summary>
        public static void CallBackPDVMensagem(StringBuilder mensagem)
        {
            oGerenciadorSemTelas.Mensagem(mensagem.ToString());
        }


        /// <summary>
        /// Has no parameters. It only forwards the call to Beep.
        /// </summary>
        public static void CallBackPDVBeep()
        {
            oGerenciadorSemTelas.Beep();
        }


        /// <summary>
        /// The manager's int answer goes back to native code unchanged. The callback adds no
        /// meaning to the value.
        /// </summary>
        public static int CallBackPDVSolicitaConfirmacao(StringBuilder mensagem)
        {
            return oGerenciadorSemTelas.SolicitaConfirmacao(mensagem.ToString());
        }


        /// <summary>
        /// cartao is a raw pointer to native memory. The answer is written there as ASCII bytes
        /// only when the manager returns 0.
        /// </summary>
        public static int CallBackPDVEntraCartao(StringBuilder label, IntPtr cartao)
        {
            string lb = label.ToString();

            // Starts empty, so the manager receives no prior card value from native memory.
            string  cart="";
            int retorno = oGerenciadorSemTelas.EntraCartao(lb, ref cart);
            // Zero is the only result that triggers a write. For any other value the native buffer
            // is left untouched and that value is returned.
            if (retorno == 0)
            {
                // Appending "\0" adds a terminator. For example, "1234" becomes 5 bytes: 31 32 33
                // 34 00. Encoding.ASCII turns any non-ASCII character into '?'.
                byte[] bufferEntrada = Encoding.ASCII.GetBytes((cart + "\0").ToCharArray());
                // Marshal.Copy writes exactly bufferEntrada.Length bytes starting at cartao. The
                // native buffer must have room for the answer plus its terminator.
                Marshal.Copy(bufferEntrada, 0, cartao, bufferEntrada.Length);
            }

            return retorno;
        }


        /// <summary>
        /// Reads the current 5-byte contents of dataValidade as the starting value, lets the
        /// manager edit it, and writes the result back on success.
        /// </summary>
        public static int CallBackEntraDataValidade(StringBuilder label, IntPtr dataValidade)
        {
            string lb = label.ToString();
            // Fixed at 5 bytes, so exactly five bytes are read from dataValidade whatever it
            // holds.
            byte[] bufferEntrada = new byte[5];

            // Copies from native memory into the managed array, the opposite direction from the
            // write-back below.
            Marshal.Copy(dataValidade, bufferEntrada, 0, bufferEntrada.Length);

            // GetString does not stop at a zero byte, so any '\0' inside the five bytes becomes
            // part of the string. For example, bytes 31 32 32 35 00 give "1225\0", five
            // characters.
            string data = Encoding.ASCII.GetString(bufferEntrada);

            // The manager may replace data through ref. Its int result decides whether anything is
            // written back.
            int retorno = oGerenciadorSemTelas.EntraDataValidade(lb, ref data);
            if (retorno == 0)
            {
                // If the manager returns the five-character "1225\0" unchanged, the appended
                // terminator makes six bytes, one more than were read.
                bufferEntrada = Encoding.ASCII.GetBytes((data + "\0").ToCharArray());
                // The write length follows the answer's length, not the 5 bytes read earlier.
                Marshal.Copy(bufferEntrada, 0, dataValidade, bufferEntrada.Length);
            }

            return retorno;
        }


        /// <summary>
        /// Same flow as CallBackEntraDataValidade, but it reads 9 bytes. It also forwards to
        /// EntraDataValidade, so the manager gets both kinds of date request through that one
        /// method.
        /// </summary>
        public static int CallBackEntraData(StringBuilder label, IntPtr dataValidade)
        {
            string lb = label.ToString();
            // Nine bytes are read here, against five in CallBackEntraDataValidade. That is the
            // only difference in how the two callbacks read their starting value.
            byte[] bufferEntrada = new byte[9];

            Marshal.Copy(dataValidade, bufferEntrada, 0, bufferEntrada.Length);
            string data = Encoding.ASCII.GetString(bufferEntrada);
            // The call is to EntraDataValidade, not to a separate date method, so that method
            // handles both lengths.
            int retorno = oGerenciadorSemTelas.EntraDataValidade(lb, ref data);
            if (retorno == 0)
            {
                // The terminator is added as before. For example, an 8-character answer is written
                // as 9 bytes.
                bufferEntrada = Encoding.ASCII.GetBytes((data + "\0").ToCharArray());
                Marshal.Copy(bufferEntrada, 0, dataValidade, bufferEntrada.Length);
            }
            return retorno;
        }


        /// <summary>
        /// Unlike the date callbacks, this one does not read the native buffer first. The manager
        /// receives tamanhoMax and a placeholder string instead.
        /// </summary>
        public static int CallBackPDVEntraCodigoSeguranca(StringBuilder label, IntPtr entraCodigoSeguranca, int tamanhoMax)
        {
            string lb = label.ToString();
            // Sized tamanhoMax + 1, for example 4 bytes when tamanhoMax is 3.
            byte[] bufferEntrada = new byte[tamanhoMax + 1];
            // Decodes the freshly allocated buffer, not native memory, so the starting string
            // holds only what a new byte array contains.
            string codigoSeguranca = Encoding.ASCII.GetString(bufferEntrada);

            // tamanhoMax is passed on so the manager knows the limit. This method itself does not
            // trim the answer to that limit.
            int retorno = oGerenciadorSemTelas.EntraCodigoSeguranca(lb, ref codigoSeguranca, tamanhoMax);
            if (retorno == 0)
            {
                // The answer plus "\0" is encoded as ASCII. A 3-character code becomes 4 bytes.
                bufferEntrada = Encoding.ASCII.GetBytes((codigoSeguranca + "\0").ToCharArray());
                // Writes the whole encoded answer to entraCodigoSeguranca. The byte count follows
                // the answer's length, not tamanhoMax.
                Marshal.Copy(bufferEntrada, 0, entraCodigoSeguranca, bufferEntrada.Length);
            }
            return retorno;
        }


        /// <summary>
        /// opcaoSelecionada arrives by reference, so assigning to it changes the native caller's
        /// variable directly.
        /// </summary>
        public static int CallBackPDVSelecionaOpcao(StringBuilder label, StringBuilder opcoes, ref int opcaoSelecionada)
        {
            string lb = label.ToString();
            string op = opcoes.ToString();
            // Works on a local copy so the manager's changes do not reach the native side unless
            // the result is 0.
            int opSel = opcaoSelecionada;

            int retorno = oGerenciadorSemTelas.SelecionaOpcao(lb, op, ref opSel);
            // For any nonzero result the caller's opcaoSelecionada keeps the value it had on
            // entry.
            if (retorno == 0)
            {
                // Only on success is the manager's choice copied into the caller's variable. For
                // example, opSel 2 is written back when retorno is 0.
                opcaoSelecionada = opSel;
            }
            return retorno;

        }
    }
}
