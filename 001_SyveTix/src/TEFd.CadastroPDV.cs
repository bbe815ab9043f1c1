/*
 * Declares the delegate types that mirror a native TEF library's callback and export signatures,
 * and wraps a few of those exports for PDV registration and PIN pad work. Each wrapper follows the
 * same sequence: call CarregaDLL, bind the named export with GetDelegateFromDLL into a static dll*
 * field, invoke it, and decode any ASCII output buffer only when the native code returned 0. Each
 * wrapper then calls DescarregaDLL unless the shared bManterDLLCarregada flag is set. A failed
 * CarregaDLL yields 11 from the int-returning wrappers and false from the bool one. The three cb*
 * fields hold callback delegate instances for as long as the class lives.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using SyveTix.Classes;

namespace SyveTix
{

    public static partial class TEFd
    {
        /// <summary>
        /// Callback delegates carry no UnmanagedFunctionPointer attribute, so the runtime's default
        /// platform calling convention applies when they are handed to native code. Their IntPtr
        /// parameters arrive as raw native addresses, so any answer must be written into that
        /// memory rather than returned as a managed string; the int return is the status the native
        /// side reads.
        /// </summary>
        public delegate int _CallBackPDVEntraNumero(StringBuilder label, IntPtr numero, StringBuilder numeroMinimo, StringBuilder numeroMaximo, int minimoDigitos, int maximoDigitos, int digitosExatos);
        /// <summary>
        /// The maximum length arrives as text in a StringBuilder, not as an int, so a handler must
        /// parse it before using it to bound what it writes through pString.
        /// </summary>
        public delegate int _CallBackPDVEntraString(StringBuilder label, IntPtr pString, StringBuilder tamanhoMaximo);
        public delegate int _CallBackPDVEntraCodigoBarras(StringBuilder label, IntPtr campo);
        public delegate int _CallBackPDVEtraCodigoBarrasLido(StringBuilder label, IntPtr campo);
        public delegate int _CallBackPDVEntraCodigoSeguranca(StringBuilder label, IntPtr entraCodigoSeguranca, int tamanhoMax);
        public delegate int _CallBackPDVEntraDataValidade(StringBuilder label, IntPtr dataValidade);
        public delegate int _CallBackPDVEntraValor(StringBuilder label, IntPtr valor, StringBuilder valorMinimo, StringBuilder valorMaximo);
        public delegate int _CallBackPDVEntraValorEspecial(StringBuilder label, IntPtr valor, StringBuilder parametros);
        /// <summary>
        /// The ref int is marshaled as a pointer to an int, so the index a handler assigns to
        /// opcaoSelecionada is written back into native memory when the callback returns.
        /// </summary>
        public delegate int _CallBackPDVSelecionaOpcao(StringBuilder label, StringBuilder opcoes, ref int opcaoSelecionada);
        /// <summary>
        /// Display and message callbacks return void, so the native side gets no status from them;
        /// they only receive text to show.
        /// </summary>
        public delegate void _CallBackPDVDisplayTerminal(StringBuilder mensagem);
        public delegate void _CallBackPDVDisplayErro(StringBuilder mensagem);
        public delegate void _CallBackPDVMensagem(StringBuilder mensagem);
        public delegate void _CallBackPDVMensagemAlerta(StringBuilder mensagemAlerta);
        public delegate void _CallBackPDVBeep();
        /// <summary>
        /// MarshalAs I1 marshals the flag as a single byte rather than the default four-byte Win32
        /// BOOL, so native code must read exactly one byte.
        /// </summary>
        public delegate void _CallBackPDVSetaOperacaoCancelada([MarshalAs(UnmanagedType.I1)] bool cancelada);
        /// <summary>
        /// Takes no arguments and returns an int, so native code can poll the application for a
        /// cancel state instead of having it pushed through the bool-taking callback above.
        /// </summary>
        public delegate int _CallBackOperacaoCancelada();
        public delegate int _CallBackPDVSolicitaConfirmacao(StringBuilder mensagem);
        public delegate int _CallBackPDVMensagemAdicional(StringBuilder mensagemAdicional);
        public delegate int _CallBackPDVImagemAdicional(int indiceImagem);
        public delegate int _CallBackPDVComandos(StringBuilder pDadosEntrada, IntPtr pRetorno);
        public delegate void _CallBackPDVProcessaMensagem();
        /// <summary>
        /// Every output value, including valorMinimoParcela, is a raw IntPtr, so a handler reads
        /// and writes each installment field through native memory while the counts and codes
        /// arrive as plain ints.
        /// </summary>
        public delegate int _CallBackPDVSelecionaPlanos(int codigoRede, int codigoTransacao, int tipoFinanciamento, int maximoParcelas, IntPtr valorMinimoParcela, int maxDiasPreDatado, IntPtr numeroParcelas, IntPtr valorTransacao, IntPtr valorParcela, IntPtr valorEntrada, IntPtr data);
        public delegate int _CallBackPDVSelecionaPlanosEx(StringBuilder solicitacao, IntPtr retorno);
        public delegate int _CallBackEntraCartao(StringBuilder label, IntPtr cartao);
        public delegate int _CallBackEntraData(StringBuilder label, IntPtr dataValidade);
        /// <summary>
        /// All seven address fields are raw pointers with no length arguments, so the buffer sizes
        /// come from the native caller alone.
        /// </summary>
        public delegate int _CallBackPDVConsultaAVS(IntPtr endereco, IntPtr numero, IntPtr apto, IntPtr bloco, IntPtr CEP, IntPtr bairro, IntPtr CPF);
        public delegate int _CallBackPDVPreviewComprovante(StringBuilder comprovante);
        public delegate int _CallBackPDVDadosHistorico(StringBuilder parte1, int tamParte1, StringBuilder parte2, int tamParte2);

        /// <summary>
        /// These static fields keep three callback delegates reachable. A delegate passed to native
        /// code as a function pointer must stay uncollected for as long as native code may call it,
        /// and a static field satisfies that for the life of the process.
        /// </summary>
        public static _CallBackPDVEntraString cbEntraString = new _CallBackPDVEntraString(CallBackPDVEntraString);
        public static _CallBackPDVDisplayTerminal cbDisplayTerminal = new _CallBackPDVDisplayTerminal(CallBackPDVDisplayTerminal);
        public static _CallBackPDVEntraNumero cbEntraNumero = new _CallBackPDVEntraNumero(CallBackPDVEntraNumero);

        /// <summary>
        /// The _Reg* delegates type native exports that take a callback; passing a delegate
        /// instance through one of them marshals it to a function pointer that the library stores.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVDisplayTerminal(_CallBackPDVDisplayTerminal cbDisplayTerminal);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVDisplayErro(_CallBackPDVDisplayErro cbDisplayErro);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVEntraCodigoBarras(_CallBackPDVEntraCodigoBarras cbPDVEntraCodigoBarras);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVEntraCodigoBarrasLido(_CallBackPDVEtraCodigoBarrasLido cbPDVEntraCodigoBarrasLido);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVEntraCartao(_CallBackEntraCartao cbEntraCartao);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVEntraCodigoSeguranca(_CallBackPDVEntraCodigoSeguranca cbEntraCodigoSeguranca);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVEntraData(_CallBackEntraData bcEntraData);

        /// <summary>
        /// Export delegates use StdCall explicitly. With the attribute's default ANSI character
        /// set, each StringBuilder is marshaled as an in/out char buffer whose capacity limits what
        /// the library may write back. Each byte[] is a blittable array pinned for the call, so
        /// bytes the library writes there are visible afterwards.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _CadastraPDV();
        /// <summary>
        /// Most exports return an int status; the wrappers below treat 0 as success and only then
        /// read output buffers.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ApagaTabelasPinPad(StringBuilder pinpad);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _BuscaTabelaDTEF(int tipoTabela, StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ColetaCartaoDebito(StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder parametrosTEF, StringBuilder mensagemOperador);
        /// <summary>
        /// Mixes a StringBuilder input with a byte[] output, the pattern used throughout for
        /// operator messages that the library fills in.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ColetaSenhaCartaoDebito(StringBuilder numeroControle, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ColetaPlanoPagamento(StringBuilder descricaoFormaPagamento, StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder tipoFormaPagamento, StringBuilder numeroControle, StringBuilder numeroParcelas, StringBuilder valorAcrescimo, StringBuilder valorEntrada, StringBuilder valorTotal, StringBuilder codigoPlano, StringBuilder plano, StringBuilder parcelas);
        /// <summary>
        /// Both arguments are raw byte arrays, so the caller must size them for whatever the
        /// library writes; nothing in the signature conveys a length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ColetaChequesPre(byte[] descricaoPlanoPagamento, byte[] parcelas);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfiguraDPOS();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfiguraEmpresaLojaPDV(StringBuilder numeroEmpresa, StringBuilder numeroLoja, StringBuilder numeroPDV);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfiguraFluxoExternoDTEF5();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfiguraModoTeleMarketing(StringBuilder modo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartao(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartaoCredito(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartaoDebito(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartaoFidelidade(StringBuilder numeroCupom);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartaoFrota(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartaoTeleMarketing(StringBuilder multiLoja, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder numeroControle, byte[] mensagemTEF, StringBuilder reservado);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaCartaoVoucher(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaConvenio(StringBuilder numeroCupom);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaDebitoBeneficiario(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfirmaVendaPBM(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsisteDadosCartaoDebito(StringBuilder ultimosDigitos, StringBuilder codigoSeguranca, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaCadastroPDV(byte[] Mensagem);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaCadastroPDVTelemarketing(StringBuilder numeroEmpresa, StringBuilder numeroLoja, StringBuilder numeroPDV, byte[] mensagemTEF);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaChequesGarantidos(byte[] tipoDocumento, byte[] numeroDocumento, byte[] dataInicialConsulta, byte[] dataFinalConsulta, StringBuilder numeroControle);
        /// <summary>
        /// Eighteen positional arguments: the StringBuilder ones carry inputs and the numero
        /// controle, and the byte[] ones at the end receive the TEF message, print flag and
        /// parameter blocks, so argument order must match the native export exactly.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaPagamentoCB(StringBuilder tipoConta, StringBuilder codigoBarrasDigitado, StringBuilder codigoBarrasLido, StringBuilder valorTitulo, StringBuilder valorDesconto, StringBuilder valorAcrescimo, StringBuilder dataVencimento, StringBuilder formaDePagamento, StringBuilder trilhaDoCartao, StringBuilder tipoSenha, StringBuilder senha, StringBuilder NSUcartao, StringBuilder tipoCMC7, StringBuilder numeroControle, byte[] mensagemTEF, byte[] imprimeComprovante, byte[] parametros, byte[] parametros2);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaParametrosCB(byte[] parametros);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaParametrosPBM(StringBuilder numeroCupom, byte[] quantidadeRedes, byte[] dadosRedes, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaParametrosPBM_TeleMarketing(StringBuilder numeroEmpresa, StringBuilder multiLoja, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder numeroCupom, byte[] quantidadeRedes, byte[] dadosRedes, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaParametrosTeledata(byte[] dadosTeledata, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaProdutosPBM(StringBuilder numeroCupom, StringBuilder redePBM, StringBuilder trilha1, StringBuilder trilha2, StringBuilder digitado, StringBuilder autorizacao, byte[] dadosCRM, int tipoVenda, byte[] valorTotalMedicamentos, byte[] valorVista, byte[] valorCartao, byte[] codigoCredenciado, byte[] quantidadeMedicamentos, byte[] medicamentos, byte[] reservado, StringBuilder numeroControle, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaProdutosPBM_TeleMarketing(StringBuilder numeroEmpresa, StringBuilder multiLoja, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder numeroCupom, StringBuilder redePBM, StringBuilder trilha1, StringBuilder trilha2, StringBuilder digitado, StringBuilder autorizacao, StringBuilder dadosCRM, byte[] tipoVenda, byte[] valorTotalMedicamentos, byte[] valorVista, byte[] valorCartao, byte[] codigoCredenciado, byte[] quantidadeMedicamentos, byte[] medicamentos, byte[] reservado, StringBuilder numeroControle, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaTabelasValeGas(StringBuilder numeroControle, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaTransacao(StringBuilder numeroEmpresa, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder solicitacao, byte[] resposta, byte[] mensagemErro);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConsultaValoresPrePago(StringBuilder numeroControle, byte[] mensagemOperador);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _DadosUltimaTransacaoCB(byte[] logTitulo);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _DadosUltimaTransacaoDiscada(byte[] dadosUltimaTransacaoDiscada);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DadosUltimaTransacaoNaoAprovada(byte[] dadosTransacaoNaoAprovada);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DefineBandeiraTransacao(StringBuilder codigoBandeira);
        /// <summary>
        /// The explicit tamanhoParametro tells the library how many characters of valorParametro to
        /// use, independent of the StringBuilder's own length.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DefineParametroTransacao(int codigoParametro, StringBuilder valorParametro, int tamanhoParametro);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DefineRedeTransacao(StringBuilder codigoRede);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DesfazCartao(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _DesfazCartaoTeleMarketing(StringBuilder multiLoja, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder numeroControle, byte[] mensagemTEF, StringBuilder reservado);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _EstornoPreAutorizacaoRedecard(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _EstornoRecebimentoAutorizadorDirecao(StringBuilder valorTransacao, StringBuilder numeroCartao, StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ExportaPlanos();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ExtratoCartaoAutorizadorDirecao(StringBuilder numeroCartao, StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _FinalizaDPOS();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _FinalizaSessaoCB(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _FinalizaTransacao();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ForcaAtualizacaoTabelasPinpad();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _IdentificacaoAutomacaoComercial(StringBuilder nomeAutomacao, StringBuilder versaoAutomacao, StringBuilder reservado);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _InformaDadosMedicamentos(StringBuilder indicativoReceita, StringBuilder registroProfissional, StringBuilder listaMedicamentos);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _InicializaDPOS();
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _InicializaSessaoCB(StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _LeIdentificacaoPinPad(byte[] pDados);
        /// <summary>
        /// The first argument is a StringBuilder and the second a byte[], so the code goes in as
        /// text and the decoded result comes back through the array.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _ObtemCodigoRetorno(StringBuilder iCodigoRetorno, byte[] pCodigoRetorno);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _ObtemComprovanteTransacao(StringBuilder numeroControle, byte[] comprovante, byte[] comprovanteReduzido);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ObtemInfTransacaoDebitoParcelado(byte[] dadosParcelas);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _ObtemLogUltimaTransacao(byte[] logUltimaTransacao);
        /// <summary>
        /// Identical to _ObtemLogUltimaTransacao apart from the leading int PDV number, which
        /// selects whose log is returned.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _ObtemLogUltimaTransacaoTeleMarketing(int numeroPDV, byte[] logUltimaTransacao);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _ObtemLogUltimaTransacaoTeleMarketingMultiLoja(StringBuilder numeroEmpresa, StringBuilder numeroLoja, StringBuilder numeroPDV, byte[] logUltimaTransacao);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ObtemUltimoErro(byte[] erro);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _PreAutorizacaoCreditoConfirmada(StringBuilder multiLoja, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder valorTransacao, StringBuilder numeroCupom, StringBuilder numeroControle, StringBuilder numeroCartao, StringBuilder dataVencimento, StringBuilder CVV2, StringBuilder valorTaxaServico, StringBuilder numeroAutorizacao, byte[] mensagemTEF, byte[] reservado);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ProcuraPinPad(byte[] dados);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _RecebimentoAutorizadorDirecao(StringBuilder valorTransacao, StringBuilder numeroCartao, StringBuilder numeroControle);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _RecebimentoCarneAutorizadorDirecao(StringBuilder valorTransacao, StringBuilder numeroCartao, StringBuilder dataVencimento, StringBuilder numeroControle);
        /// <summary>
        /// Registration exports for beep, commands, AVS lookup and history data follow the same
        /// callback-passing pattern as the _Reg* delegates above.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVBeep(_CallBackPDVBeep cbPDVBeep);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVComandos(_CallBackPDVComandos cbPDVComandos);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVConsultaAVS(_CallBackPDVConsultaAVS cbConsultaAVS);
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void _RegPDVDadosHistorico(_CallBackPDVDadosHistorico cbDadosHistorico);

        /// <summary>
        /// Typed target for the CadastraPDVTelemarketing wrapper below: three identifying strings
        /// in and a byte buffer that receives the TEF message.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _CadastraPDVTelemarketing(StringBuilder numeroEmpresa, StringBuilder numeroLoja, StringBuilder numeroPDV, byte[] mensagemTEF);

        /// <summary>
        /// Método que carrega a DLL e retorna reposta da requisição.
        /// </summary>
        public static int CadastraPDVTelemarketing(int iNumeroEmpresa, string numeroLoja, int numeroPDV, out string mensagemPDV)
        {
            // Assigned before any other step so the out parameter has a value on every exit,
            // including the early return of 11.
            mensagemPDV = "";

            // 11 is the code this wrapper hands back when the library cannot be loaded, the same
            // code CadastraPDV and InformacaoPinPad use.
            if (!CarregaDLL())
            {
                return 11;
            }

            StringBuilder numeroEmpresa = new StringBuilder();
            // The d4 format pads to at least four digits, so 7 becomes "0007"; it never truncates,
            // so 12345 stays "12345", and -5 becomes "-0005".
            numeroEmpresa.AppendFormat("{0:d4}", iNumeroEmpresa);
            // The store number is passed through as given; a null string yields an empty builder,
            // so the library then receives an empty string.
            StringBuilder sbNumeroLoja = new StringBuilder(numeroLoja);
            // Unlike the company number, the PDV number is not padded: 3 is sent as "3".
            StringBuilder sbNumeroPDV = new StringBuilder(numeroPDV.ToString());

            // Fixed 64-byte buffer that the library fills; the array is pinned during the call, so
            // its contents are read directly afterwards.
            byte[] bMensagemTEF = new byte[64];

            // The export is bound again on every call and stored in the shared static field, so
            // the field always refers to the copy from the latest load.
            dllCadastraPDVTelemarketing = (_CadastraPDVTelemarketing)GetDelegateFromDLL("CadastraPDVTelemarketing", typeof(_CadastraPDVTelemarketing));
            var iRetorno = dllCadastraPDVTelemarketing(numeroEmpresa, sbNumeroLoja, sbNumeroPDV, bMensagemTEF);


            // Only a zero status causes the buffer to be read; on any other code mensagemPDV stays
            // an empty string.
            if (iRetorno == 0)
            {
                // All 64 bytes are decoded, so trailing NUL bytes remain in the string as '\0'
                // characters, and any byte above 127 becomes '?' under ASCII decoding.
                mensagemPDV = Encoding.ASCII.GetString(bMensagemTEF);
            }

            // The library is released after the call unless bManterDLLCarregada asks for it to
            // stay loaded across calls.
            if (!bManterDLLCarregada)
                DescarregaDLL();

            return iRetorno;
        }

        public static int CadastraPDV(bool dllCarregada = false)
        {
            // When the caller passes true it has already loaded the library, so loading is skipped
            // here; with false, a failed load returns 11.
            if (!dllCarregada && !CarregaDLL())
            {
                return 11;
            }

            // Binds and calls an export that takes no arguments, so the int status is the only
            // result.
            dllCadastraPDV = (_CadastraPDV)GetDelegateFromDLL("CadastraPDV", typeof(_CadastraPDV));
            var iRetorno = dllCadastraPDV();

            // Unloading happens only when this method did the loading and the shared flag does not
            // ask to keep it. For example, CadastraPDV(true) never unloads, leaving ownership with
            // the caller.
            if (!dllCarregada && !bManterDLLCarregada)
                DescarregaDLL();

            return iRetorno;
        }

        public static int InformacaoPinPad(out string sMensagem)
        {
            sMensagem = "";
            // Unlike CadastraPDV, this always loads the library itself and offers no way to reuse
            // an already loaded one.
            if (!CarregaDLL())
            {
                return 11;
            }

            try
            {
                // 101-byte buffer for the PIN pad identification, written by the library while
                // pinned for the call.
                byte[] bIdentificacao = new byte[101];
                dllLeIdentificacaoPinPad = (_LeIdentificacaoPinPad)GetDelegateFromDLL("LeIdentificacaoPinPad", typeof(_LeIdentificacaoPinPad));
                var iRetorno = dllLeIdentificacaoPinPad(bIdentificacao);
                if (iRetorno == 0)
                {
                    // Decodes the full 101 bytes, so unused trailing bytes appear as '\0'
                    // characters and non-ASCII bytes as '?'.
                    sMensagem = Encoding.ASCII.GetString(bIdentificacao);
                }

                // Reached only when binding and the call finish without throwing; the catch path
                // below returns without this unload step.
                if (!bManterDLLCarregada)
                    DescarregaDLL();

                return iRetorno;
            }
            catch (Exception)
            {
                // Any exception maps to 11, the same value as a failed load, so a caller cannot
                // tell a load failure from a failure inside the call.
                return 11;
            }
        }

        /// <summary>
        /// Método que atualiza tabelas no PinPad
        /// </summary>
        public static bool AtualizaTabelasPinPad()
        {
            // Logs entry before anything else, so every attempt leaves a log line even when
            // loading fails.
            Util.AdicionaLog("AtualizaTabelasPinPad()");
            bool bRetorno = false;
            // setSemTelas(true) runs before the load attempt, so it takes effect even on the early
            // return, and this method never sets it back to false.
            setSemTelas(true);

            // Unlike the int-returning wrappers, a failed load yields false here, so the caller
            // learns only success or failure, with no code.
            if (!CarregaDLL())
            {
                return bRetorno;
            }

            try
            {
                // Binds and calls an export that takes no arguments; its int status is the only
                // information returned.
                dllForcaAtualizacaoTabelasPinpad = (_ForcaAtualizacaoTabelasPinpad)GetDelegateFromDLL("ForcaAtualizacaoTabelasPinpad", typeof(_ForcaAtualizacaoTabelasPinpad));
                var iResult = dllForcaAtualizacaoTabelasPinpad();
                // Zero is success and maps to true; any other status is logged with its value and
                // leaves the result false.
                if (iResult == 0)
                {
                    Util.AdicionaLog("Atualização forçada de tabelas OK");
                    bRetorno = true;
                }
                else
                {
                    Util.AdicionaLog($"Atualização forçada de tabelas com erro: {iResult}");
                }

                // Unloads before the final log line, so the return value is logged after the
                // library has been released unless bManterDLLCarregada keeps it loaded.
                if (!bManterDLLCarregada)
                    DescarregaDLL();

                // Logs the raw native status alongside the bool so the exact code survives in the
                // log even though the caller sees only true or false.
                Util.AdicionaLog($"Retorno: {iResult}", null, true);
                return bRetorno;
            }
            catch (Exception exception)
            {
                // Logs the exception message with its stack trace and reports false, the same
                // value as a native failure or a failed load.
                Util.AdicionaLog("ERRO - AtualizaTabelasPinPad(): " + exception.Message, exception.StackTrace);

                return false;
            }
        }

        /// <summary>
        /// Unlike _PreAutorizacaoCreditoConfirmada, this signature adds dataPreAutor, tipoOperacao
        /// and numeroParcelas and drops valorTaxaServico and numeroAutorizacao, so the two
        /// delegates are not interchangeable. Fourteen positional arguments end with the byte
        /// buffers for the TEF message and the reserved block.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int _ConfPreAutorizacaoCreditoConfirmada(StringBuilder multiLoja, StringBuilder numeroLoja, StringBuilder numeroPDV, StringBuilder valorTransacao, StringBuilder numeroCupom,
                                                     StringBuilder numeroControle, StringBuilder dataPreAutor, StringBuilder numeroCartao, StringBuilder dataVencimento, StringBuilder CVV2, StringBuilder tipoOperacao, StringBuilder numeroParcelas,
                                                     byte[] mensagemTEF, byte[] reservado);
    }
}
