/*
 * Exposes exported functions of a natively loaded payment library as static methods that confirm,
 * undo and finalize card transactions, configure the terminal and read back messages, logs and
 * receipts. Each method follows the same order: CarregaDLL must return true, GetDelegateFromDLL
 * binds the named export into a static delegate field, the export is called, and DescarregaDLL
 * runs afterwards unless the shared bManterDLLCarregada flag is set. When CarregaDLL returns
 * false, int-returning methods return 11 and void methods return with their outputs untouched or
 * emptied. Numbers go out as zero-padded text in StringBuilders, text goes out as space-padded
 * strings or ASCII byte buffers, and results are read back from those buffers after the call.
 */
using System;
using System.Text;
using SyveTix.Classes;

namespace SyveTix
{
    public static partial class TEFd
    {
        /// <summary>
        /// Sends the control number as zero-padded text and returns the export's code unchanged.
        /// The d6 format sets a minimum width only, so 42 becomes "000042", 1234567 stays "1234567"
        /// and -42 becomes "-000042".
        /// </summary>
        public static int ConfirmaCartaoFrota(int iNumeroControle)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            // The library may be unloaded at the end of every call, so the export is looked up
            // again after each load rather than reusing the delegate stored by an earlier call.
            dllConfirmaCartaoFrota = (_ConfirmaCartaoFrota)GetDelegateFromDLL("ConfirmaCartaoFrota", typeof(_ConfirmaCartaoFrota));
            int iRetorno = dllConfirmaCartaoFrota(sNumeroControle);

            // While bManterDLLCarregada is true the library stays resident across calls. The
            // return code was captured before this point, so unloading cannot change it.
            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Same sequence as ConfirmaCartaoFrota, with the six-digit control number sent to the
        /// credit export.
        /// </summary>
        public static int ConfirmaCartaoCredito(int iNumeroControle)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            dllConfirmaCartaoCredito = (_ConfirmaCartaoCredito)GetDelegateFromDLL("ConfirmaCartaoCredito", typeof(_ConfirmaCartaoCredito));
            int iRetorno = dllConfirmaCartaoCredito(sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Same sequence as ConfirmaCartaoFrota, with the six-digit control number sent to the
        /// debit export.
        /// </summary>
        public static int ConfirmaCartaoDebito(int iNumeroControle)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            dllConfirmaCartaoDebito = (_ConfirmaCartaoDebito)GetDelegateFromDLL("ConfirmaCartaoDebito", typeof(_ConfirmaCartaoDebito));
            int iRetorno = dllConfirmaCartaoDebito(sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Same sequence as ConfirmaCartaoFrota, with the six-digit control number sent to the
        /// voucher export.
        /// </summary>
        public static int ConfirmaCartaoVoucher(int iNumeroControle)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            dllConfirmaCartaoVoucher = (_ConfirmaCartaoVoucher)GetDelegateFromDLL("ConfirmaCartaoVoucher", typeof(_ConfirmaCartaoVoucher));
            int iRetorno = dllConfirmaCartaoVoucher(sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Same sequence as ConfirmaCartaoFrota, with the six-digit control number sent to the
        /// beneficiary debit export.
        /// </summary>
        public static int ConfirmaDebitoBeneficiario(int iNumeroControle)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            dllConfirmaDebitoBeneficiario = (_ConfirmaDebitoBeneficiario)GetDelegateFromDLL("ConfirmaDebitoBeneficiario", typeof(_ConfirmaDebitoBeneficiario));
            int iRetorno = dllConfirmaDebitoBeneficiario(sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Unlike the type-specific confirmations above, this one also writes a summary log line
        /// after the export returns.
        /// </summary>
        public static int ConfirmaCartao(int iNumeroControle)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            dllConfirmaCartao = (_ConfirmaCartao)GetDelegateFromDLL("ConfirmaCartao", typeof(_ConfirmaCartao));
            int iRetorno = dllConfirmaCartao(sNumeroControle);           

            // The log uses the padded text rather than the int, so control number 42 with result 0
            // is logged as NSU 000042 - RETORNO 0.
            Util.AdicionaLog(string.Format("CONFIRMACAO DE TRANSACAO NSU {0} - RETORNO {1}", sNumeroControle.ToString(), iRetorno));

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        public static int DesfazCartao(int iNumeroControle)
        {
            // The entry line is written before CarregaDLL, so an undo attempt is recorded even
            // when loading fails and 11 is returned.
            Util.AdicionaLog(string.Format("DesfazCartao() ----> Entrada: {0}", iNumeroControle), null, false, true);

            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder(string.Format("{0:d6}", iNumeroControle));

            dllDesfazCartao = (_DesfazCartao)GetDelegateFromDLL("DesfazCartao", typeof(_DesfazCartao));
            int iRetorno = dllDesfazCartao(sNumeroControle);

            // Two lines follow the call: the tagged exit line with the same extra arguments as the
            // entry line, then a plain summary with the padded control number.
            Util.AdicionaLog(string.Format("DesfazCartao() ----> Saida: {0}", iRetorno), null, false, true);

            Util.AdicionaLog(string.Format("DESFAZIMENTO DE TRANSACAO NSU {0} - RETORNO {1}", sNumeroControle.ToString(), iRetorno));

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Takes no control number. The exit and summary logs are written after the optional
        /// unload, and both carry the code the export returned.
        /// </summary>
        public static int FinalizaTransacao()
        {
            Util.AdicionaLog("FinalizaTransacao() ----> Entrada", null, false, true);

            // On a load failure only the entry line has been written, so the log shows no exit or
            // summary line for the 11 result.
            if (!CarregaDLL()) return 11;

            dllFinalizaTransacao = (_FinalizaTransacao)GetDelegateFromDLL("FinalizaTransacao", typeof(_FinalizaTransacao));
            int iRetorno = dllFinalizaTransacao();

            if (!bManterDLLCarregada) DescarregaDLL();

            Util.AdicionaLog(string.Format("FinalizaTransacao() ----> Saida: {0}", iRetorno), null, false, true);

            Util.AdicionaLog(string.Format("FINALIZACAO DE TRANSACAO - RETORNO {0}", iRetorno));

            return iRetorno;
        }

        public static int UltimaMensagemTEF(out string sMensagem)
        {
            // Assigned first so the out parameter holds a value on every path, including the 11
            // return.
            sMensagem = "";
            if (!CarregaDLL()) return 11;

            // The export fills this 21-byte buffer. On a 0 result the whole buffer is decoded, so
            // the message is always 21 characters long, and any unused trailing zero bytes become
            // '\0' characters.
            Byte[] bMensagem = new Byte[21];

            dllUltimaMensagemTEF = (_UltimaMensagemTEF)GetDelegateFromDLL("UltimaMensagemTEF", typeof(_UltimaMensagemTEF));
            int iRetorno = dllUltimaMensagemTEF(bMensagem);

            if (iRetorno == 0)
            {
                sMensagem = Encoding.ASCII.GetString(bMensagem);
            }

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }       

        /// <summary>
        /// Takes no arguments and returns 11 on a load failure, otherwise the export's code.
        /// </summary>
        public static int TransacaoReimpressaoCupom()
        {
            if (!CarregaDLL()) return 11;

            dllTransacaoReimpressaoCupom = (_TransacaoReimpressaoCupom)GetDelegateFromDLL("TransacaoReimpressaoCupom", typeof(_TransacaoReimpressaoCupom));
            int iRetorno = dllTransacaoReimpressaoCupom();

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Takes no arguments and returns 11 on a load failure, otherwise the export's code.
        /// </summary>
        public static int ConfiguraDPOS()
        {
            if (!CarregaDLL()) return 11;

            dllConfiguraDPOS = (_ConfiguraDPOS)GetDelegateFromDLL("ConfiguraDPOS", typeof(_ConfiguraDPOS));
            int iRetorno = dllConfiguraDPOS();

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Takes no arguments and returns 11 on a load failure, otherwise the export's code.
        /// </summary>
        public static int InicializaDPOS()
        {
            if (!CarregaDLL()) return 11;

            dllInicializaDPOS = (_InicializaDPOS)GetDelegateFromDLL("InicializaDPOS", typeof(_InicializaDPOS));
            int iRetorno = dllInicializaDPOS();

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Takes no arguments and returns 11 on a load failure, otherwise the export's code.
        /// </summary>
        public static int FinalizaDPOS()
        {
            if (!CarregaDLL()) return 11;

            dllFinalizaDPOS = (_FinalizaDPOS)GetDelegateFromDLL("FinalizaDPOS", typeof(_FinalizaDPOS));
            int iRetorno = dllFinalizaDPOS();

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Returns nothing, so a load failure and a nonzero export result both leave sErro as "".
        /// </summary>
        public static void ObtemUltimoErro(out string sErro)
        {
            sErro = "";

            if (!CarregaDLL()) return;

            // These 256 zeroed bytes are decoded whole after a 0 result, so the error text is
            // followed by '\0' characters up to 256 characters in total.
            Byte[] bErro = new Byte[256];

            dllObtemUltimoErro = (_ObtemUltimoErro)GetDelegateFromDLL("ObtemUltimoErro", typeof(_ObtemUltimoErro));
            if (dllObtemUltimoErro(bErro) == 0)
            {
                sErro = Encoding.ASCII.GetString(bErro);
            }

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void DadosUltimaTransacaoNaoAprovada(ref string sDadosTransacaoNaoAprovada)
        {
            sDadosTransacaoNaoAprovada = "";

            if (!CarregaDLL()) return;

            // The ref string was set to "" just before, so this buffer always starts as 512 ASCII
            // spaces whatever the caller passed. After a 0 result, all 512 bytes are decoded back
            // into it.
            Byte[] bDadosTransacaoNaoAprovada = Encoding.ASCII.GetBytes(string.Format("{0,-512}", sDadosTransacaoNaoAprovada).ToCharArray());

            dllDadosUltimaTransacaoNaoAprovada = (_DadosUltimaTransacaoNaoAprovada)GetDelegateFromDLL("DadosUltimaTransacaoNaoAprovada", typeof(_DadosUltimaTransacaoNaoAprovada));
            if (dllDadosUltimaTransacaoNaoAprovada(bDadosTransacaoNaoAprovada) == 0)
            {
                sDadosTransacaoNaoAprovada = Encoding.ASCII.GetString(bDadosTransacaoNaoAprovada);
            }

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static int TransacaoEspecial(int iCodigoTransacao, ref string sDados)
        {
            // The request is encoded before CarregaDLL, and sDados is cleared afterwards, so the
            // caller gets "" on a load failure or a nonzero result. {0,-2048} pads to at least
            // 2048 characters and never truncates: a 3000-character input gives a 3000-byte
            // buffer. Characters outside ASCII become '?'.
            Byte[] bDados = Encoding.ASCII.GetBytes(string.Format("{0,-2048}", sDados).ToCharArray());

            sDados = "";

            if (!CarregaDLL()) return 11;

            dllTransacaoEspecial = (_TransacaoEspecial)GetDelegateFromDLL("TransacaoEspecial", typeof(_TransacaoEspecial));
            int iRetorno = dllTransacaoEspecial(iCodigoTransacao, bDados);

            // Only a 0 result replaces sDados, and it does so with the whole buffer, trailing
            // padding included.
            if (iRetorno == 0)
            {
                sDados = Encoding.ASCII.GetString(bDados);
            }

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Any value the export returns is discarded, and nothing signals a load failure to the
        /// caller.
        /// </summary>
        public static void ConfiguraFluxoExternoDTEF5()
        {
            if (!CarregaDLL()) return;

            dllConfiguraFluxoExternoDTEF5 = (_ConfiguraFluxoExternoDTEF5)GetDelegateFromDLL("ConfiguraFluxoExternoDTEF5", typeof(_ConfiguraFluxoExternoDTEF5));
            dllConfiguraFluxoExternoDTEF5();

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        /// <summary>
        /// iTratar is passed straight through as an int, and the export's code is returned as is.
        /// </summary>
        public static int TrataDesfazimento(int iTratar)
        {
            if (!CarregaDLL()) return 11;

            dllTrataDesfazimento = (_TrataDesfazimento)GetDelegateFromDLL("TrataDesfazimento", typeof(_TrataDesfazimento));
            int iRetorno = dllTrataDesfazimento(iTratar);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Both outputs start empty and are decoded only after a 0 result. On any other code the
        /// caller therefore gets "" for both, sMensagemErro included.
        /// </summary>
        public static int ConsultaTransacao(int iNumeroEmpresa, int iNumeroLoja, int iNumeroPDV, string sSolicitacao, out string sResposta, out string sMensagemErro)
        {
            sResposta = "";
            sMensagemErro = "";

            if (!CarregaDLL()) return 11;

            // Company and store go out as four digits and the PDV as three, so 7, 15 and 3 become
            // "0007", "0015" and "003".
            StringBuilder sNumeroEmpresa = new StringBuilder(String.Format("{0:d4}", iNumeroEmpresa));
            StringBuilder sNumeroLoja = new StringBuilder(String.Format("{0:d4}", iNumeroLoja));
            StringBuilder sNumeroPDV = new StringBuilder(String.Format("{0:d3}", iNumeroPDV));
            // The request is left-aligned and space-padded to at least 102 characters. A null
            // sSolicitacao formats as empty and becomes 102 spaces.
            StringBuilder sDadosSolicitacao = new StringBuilder(String.Format("{0,-102}", sSolicitacao));

            // The sizes are fixed here: a 102-byte response and a 64-byte error text, each decoded
            // at full length.
            Byte[] bDadosResposta = new Byte[102];
            Byte[] bMensagemErro = new Byte[64];

            dllConsultaTransacao = (_ConsultaTransacao)GetDelegateFromDLL("ConsultaTransacao", typeof(_ConsultaTransacao));
            int iRetorno = dllConsultaTransacao(sNumeroEmpresa, sNumeroLoja, sNumeroPDV, sDadosSolicitacao, bDadosResposta, bMensagemErro);

            if (iRetorno == 0)
            {
                sResposta = Encoding.ASCII.GetString(bDadosResposta);
                sMensagemErro = Encoding.ASCII.GetString(bMensagemErro);
            }

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Identifies the calling application to the library. The name and version are padded to 20
        /// characters each and the reserved text to 256. Longer values pass whole, because the
        /// alignment sets only a minimum width.
        /// </summary>
        public static int IdentificacaoAutomacaoComercial(string sNomeAutomacao, string sVersaoAutomacao, string sReservado)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNome = new StringBuilder(String.Format("{0,-20}", sNomeAutomacao));
            StringBuilder sVersao = new StringBuilder(String.Format("{0,-20}", sVersaoAutomacao));
            StringBuilder sResrv = new StringBuilder(String.Format("{0,-256}", sReservado));

            dllIdentificacaoAutomacaoComercial = (_IdentificacaoAutomacaoComercial)GetDelegateFromDLL("IdentificacaoAutomacaoComercial", typeof(_IdentificacaoAutomacaoComercial));
            int iRetorno = dllIdentificacaoAutomacaoComercial(sNome, sVersao, sResrv);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        public static int DefineBandeiraTransacao(string sCodigoBandeira)
        {
            if (!CarregaDLL()) return 11;

            // The code string goes out unpadded. A null value gives an empty StringBuilder.
            StringBuilder sBandeira = new StringBuilder(sCodigoBandeira);

            dllDefineBandeiraTransacao = (_DefineBandeiraTransacao)GetDelegateFromDLL("DefineBandeiraTransacao", typeof(_DefineBandeiraTransacao));
            int iRetorno = dllDefineBandeiraTransacao(sBandeira);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        public static int DefineRedeTransacao(string sCodigoRede)
        {
            if (!CarregaDLL()) return 11;

            // The code string goes out unpadded, as in DefineBandeiraTransacao.
            StringBuilder sRede = new StringBuilder(sCodigoRede);

            dllDefineRedeTransacao = (_DefineRedeTransacao)GetDelegateFromDLL("DefineRedeTransacao", typeof(_DefineRedeTransacao));
            int iRetorno = dllDefineRedeTransacao(sRede);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Uses the same widths as ConsultaTransacao (4, 4 and 3 digits) for company, store and
        /// PDV, and returns the export's code.
        /// </summary>
        public static int ConfiguraEmpresaLojaPDV(int iNumeroEmpresa, int iNumeroLoja, int iNumeroPDV)
        {
            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroEmpresa = new StringBuilder(String.Format("{0:d4}", iNumeroEmpresa));
            StringBuilder sNumeroLoja = new StringBuilder(String.Format("{0:d4}", iNumeroLoja));
            StringBuilder sNumeroPDV = new StringBuilder(String.Format("{0:d3}", iNumeroPDV));

            dllConfiguraEmpresaLojaPDV = (_ConfiguraEmpresaLojaPDV)GetDelegateFromDLL("ConfiguraEmpresaLojaPDV", typeof(_ConfiguraEmpresaLojaPDV));
            int iRetorno = dllConfiguraEmpresaLojaPDV(sNumeroEmpresa, sNumeroLoja, sNumeroPDV);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        public static int BuscaTabelaDTEF(int iTipoTabela, out int iNumeroControle)
        {
            iNumeroControle = 0;

            if (!CarregaDLL()) return 11;

            // The export writes the control number into this seven-character builder seeded with
            // "0000000". The same pattern recurs in the transaction methods below.
            StringBuilder sNumeroControle = new StringBuilder("0000000");

            dllBuscaTabelaDTEF = (_BuscaTabelaDTEF)GetDelegateFromDLL("BuscaTabelaDTEF", typeof(_BuscaTabelaDTEF));
            int iRetorno = dllBuscaTabelaDTEF(iTipoTabela, sNumeroControle);

            // Unloading before reading the control number leaves it intact, because it lives in a
            // managed StringBuilder.
            if (!bManterDLLCarregada) DescarregaDLL();

            // iNumeroControle is parsed only after a 0 result, so it stays 0 on a load failure or
            // any other code.
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

        public static int ProcuraPinPad(out string sDados)
        {
            sDados = "";
            if (!CarregaDLL()) return 11;

            // The 590-byte buffer is decoded whole after a 0 result, so sDados is 590 characters
            // long including any trailing '\0' characters.
            Byte[] bDados = new Byte[590];

            dllProcuraPinPad = (_ProcuraPinPad)GetDelegateFromDLL("ProcuraPinPad", typeof(_ProcuraPinPad));
            int iRetorno = dllProcuraPinPad(bDados);
            if (iRetorno == 0)
            {
                sDados = Encoding.ASCII.GetString(bDados);                
            }

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        public static int TransacaoFuncoesAdministrativas(decimal dValorTransacao, long iNumeroCupom, out int iNumeroControle, string sReservado)
        {
            iNumeroControle = 0;

            if (!CarregaDLL()) return 11;

            // FormataValorDPOS turns the amount into text, with 12 and false as its other
            // arguments.
            StringBuilder sValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            // The coupon is a long here but is formatted the same way: 123 becomes "000123".
            StringBuilder sNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sNumeroControle = new StringBuilder("0000000");
            // The reserved text is space-padded to at least 128 characters. A null value becomes
            // 128 spaces.
            StringBuilder sReservadoParam = new StringBuilder(String.Format("{0,-128}", sReservado));
            

            dllTransacaoFuncoesAdministrativas = (_TransacaoFuncoesAdministrativas)GetDelegateFromDLL("TransacaoFuncoesAdministrativas", typeof(_TransacaoFuncoesAdministrativas));
            int iRetorno = dllTransacaoFuncoesAdministrativas(sValorTransacao, sNumeroCupom, sNumeroControle, sReservadoParam);

            if (!bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

        public static int DefineParametroTransacao(int iCodigoParametro, string sValorParametro, int iTamanhoParametro)
        {
            if (!CarregaDLL()) return 11;

            // The length goes to the export exactly as the caller gave it. It is not derived from
            // or checked against sValorParametro.
            StringBuilder sValor = new StringBuilder(sValorParametro);

            dllDefineParametroTransacao = (_DefineParametroTransacao)GetDelegateFromDLL("DefineParametroTransacao", typeof(_DefineParametroTransacao));
            int iRetorno = dllDefineParametroTransacao(iCodigoParametro, sValor, iTamanhoParametro);

            if (!bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }
        
        public static void VersaoDPOS(out string sVersao)
        {
            sVersao = "";

            if (!CarregaDLL()) return;

            // The export writes into this empty builder. Its text after the call becomes sVersao,
            // and the export's return value is not examined.
            StringBuilder _sVersao = new StringBuilder();

            dllVersaoDPOS = (_VersaoDPOS)GetDelegateFromDLL("VersaoDPOS", typeof(_VersaoDPOS));
            dllVersaoDPOS(_sVersao);

            sVersao = _sVersao.ToString();

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void ObtemLogUltimaTransacao(ref string sLogUltimaTransacao)
        {
            if (!CarregaDLL()) return;

            // The caller's text is padded to at least 256 characters and used as the buffer. The
            // decoded buffer then overwrites the ref string whatever the export did. A null string
            // throws NullReferenceException at PadRight.
            Byte[] bLogUltimaTransacao = Encoding.ASCII.GetBytes(sLogUltimaTransacao.PadRight(256).ToCharArray());

            dllObtemLogUltimaTransacao = (_ObtemLogUltimaTransacao)GetDelegateFromDLL("ObtemLogUltimaTransacao", typeof(_ObtemLogUltimaTransacao));
            dllObtemLogUltimaTransacao(bLogUltimaTransacao);
            sLogUltimaTransacao = Encoding.ASCII.GetString(bLogUltimaTransacao);

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void ObtemLogUltimaTransacao(ref string sLogUltimaTransacao, ref string sLogUltimaTransacaoEstendido, ref string sLogUltimaTransacaoAdicional)
        {
            if (!CarregaDLL()) return;

            // These literals become the starting contents of the extended and additional buffers.
            // The values the caller passed in those ref parameters are not used.
            sLogUltimaTransacaoEstendido = "LOGESTENDIDO";
            sLogUltimaTransacaoAdicional = "LOGADICIONAL";

            // The same export is called once per buffer, in this order: main (257), extended
            // (257), then additional (4096).
            Byte[] bLogUltimaTransacao = Encoding.ASCII.GetBytes(sLogUltimaTransacao.PadRight(257).ToCharArray());
            Byte[] bLogUltimaTransacaoEstendido = Encoding.ASCII.GetBytes(sLogUltimaTransacaoEstendido.PadRight(257).ToCharArray());
            Byte[] bLogUltimaTransacaoAdicional = Encoding.ASCII.GetBytes(sLogUltimaTransacaoAdicional.PadRight(4096).ToCharArray());

            dllObtemLogUltimaTransacao = (_ObtemLogUltimaTransacao)GetDelegateFromDLL("ObtemLogUltimaTransacao", typeof(_ObtemLogUltimaTransacao));
            dllObtemLogUltimaTransacao(bLogUltimaTransacao);
            dllObtemLogUltimaTransacao(bLogUltimaTransacaoEstendido);
            // Only the third call is guarded. An exception there is logged with its stack trace
            // and the method goes on, so the additional log decodes to whatever the buffer then
            // holds. Exceptions from the first two calls propagate.
            try
            {
                dllObtemLogUltimaTransacao(bLogUltimaTransacaoAdicional);
            }
            catch (Exception e)
            {
                Util.AdicionaLog("Erro na Leitura do log Adicional: " + e.Message, e.StackTrace);
            }

            // All three buffers are decoded at full length, so the strings are at least 257, 257
            // and 4096 characters long.
            sLogUltimaTransacao = Encoding.ASCII.GetString(bLogUltimaTransacao);
            sLogUltimaTransacaoEstendido = Encoding.ASCII.GetString(bLogUltimaTransacaoEstendido);
            sLogUltimaTransacaoAdicional = Encoding.ASCII.GetString(bLogUltimaTransacaoAdicional);
            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void ObtemLogUltimaTransacaoTeleMarketing(int iNumeroPDV, ref string sLogUltimaTransacao)
        {
            if (!CarregaDLL()) return;

            // This works like the single-buffer log read, but the buffer is padded to 257 and the
            // PDV number goes to the export as a plain int, not as text.
            Byte[] bLogUltimaTransacao = Encoding.ASCII.GetBytes(sLogUltimaTransacao.PadRight(257).ToCharArray());

            dllObtemLogUltimaTransacaoTeleMarketing = (_ObtemLogUltimaTransacaoTeleMarketing)GetDelegateFromDLL("ObtemLogUltimaTransacaoTeleMarketing", typeof(_ObtemLogUltimaTransacaoTeleMarketing));
            dllObtemLogUltimaTransacaoTeleMarketing(iNumeroPDV, bLogUltimaTransacao);
            sLogUltimaTransacao = Encoding.ASCII.GetString(bLogUltimaTransacao);

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void ObtemLogUltimaTransacaoTeleMarketingMultiLoja(int iNumeroEmpresa, int iNumeroLoja, int iNumeroPDV, ref string sLogUltimaTransacao)
        {
            if (!CarregaDLL()) return;

            // Company, store and PDV go out as 4-, 4- and 3-digit text. The log buffer is padded
            // to 257 as in the telemarketing variant.
            StringBuilder sNumeroEmpresa = new StringBuilder(String.Format("{0:d4}", iNumeroEmpresa));
            StringBuilder sNumeroLoja = new StringBuilder(String.Format("{0:d4}", iNumeroLoja));
            StringBuilder sNumeroPDV = new StringBuilder(String.Format("{0:d3}", iNumeroPDV));

            Byte[] bLogUltimaTransacao = Encoding.ASCII.GetBytes(sLogUltimaTransacao.PadRight(257).ToCharArray());

            dllObtemLogUltimaTransacaoTeleMarketingMultiLoja = (_ObtemLogUltimaTransacaoTeleMarketingMultiLoja)GetDelegateFromDLL("ObtemLogUltimaTransacaoTeleMarketingMultiLoja", typeof(_ObtemLogUltimaTransacaoTeleMarketingMultiLoja));
            dllObtemLogUltimaTransacaoTeleMarketingMultiLoja(sNumeroEmpresa, sNumeroLoja, sNumeroPDV, bLogUltimaTransacao);
            sLogUltimaTransacao = Encoding.ASCII.GetString(bLogUltimaTransacao);

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void ObtemComprovanteTransacao(int iNumeroControle, out string sComprovante, out string sComprovanteReduzido)
        {
            sComprovante = "";
            sComprovanteReduzido = "";

            if (!CarregaDLL()) return;

            // The export's return value is not checked. Both zero-initialized buffers are always
            // decoded, giving strings of 2048 and 320 characters, which are all '\0' if the export
            // writes nothing.
            Byte[] bComprovante = new Byte[2048];
            Byte[] bComprovanteReduzido = new Byte[320];

            StringBuilder sNumeroControle = new StringBuilder(String.Format("{0:d6}", iNumeroControle));
            
            dllObtemComprovanteTransacao = (_ObtemComprovanteTransacao)GetDelegateFromDLL("ObtemComprovanteTransacao", typeof(_ObtemComprovanteTransacao));
            dllObtemComprovanteTransacao(sNumeroControle, bComprovante, bComprovanteReduzido);
            sComprovante = Encoding.ASCII.GetString(bComprovante);
            sComprovanteReduzido = Encoding.ASCII.GetString(bComprovanteReduzido);

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void DadosUltimaTransacaoDiscada(out string sDadosUltimaTransacaoDiscada)
        {
            sDadosUltimaTransacaoDiscada = "";

            if (!CarregaDLL()) return;

            // The 512 zeroed bytes are decoded whole whatever the export returns, so the result is
            // always 512 characters long.
            Byte[] bDadosUltimaTransacaoDiscada = new Byte[512];

            dllDadosUltimaTransacaoDiscada = (_DadosUltimaTransacaoDiscada)GetDelegateFromDLL("DadosUltimaTransacaoDiscada", typeof(_DadosUltimaTransacaoDiscada));
            dllDadosUltimaTransacaoDiscada(bDadosUltimaTransacaoDiscada);
            sDadosUltimaTransacaoDiscada = Encoding.ASCII.GetString(bDadosUltimaTransacaoDiscada);

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static void DadosUltimaTransacaoCB(ref string sDadosUltimaTranLogTitulo)
        {
            if (!CarregaDLL()) return;

            // The caller's text, padded to at least 256 characters, seeds the buffer. The decoded
            // buffer is then written back into the same ref string.
            Byte[] bDadosUltimaTranTitulo = Encoding.ASCII.GetBytes(string.Format("{0,-256}", sDadosUltimaTranLogTitulo).ToCharArray());

            dllDadosUltimaTransacaoCB = (_DadosUltimaTransacaoCB)GetDelegateFromDLL("DadosUltimaTransacaoCB", typeof(_DadosUltimaTransacaoCB));
            dllDadosUltimaTransacaoCB(bDadosUltimaTranTitulo);

            if (bDadosUltimaTranTitulo != null)
            {
                sDadosUltimaTranLogTitulo = Encoding.ASCII.GetString(bDadosUltimaTranTitulo);
            }

            if (!bManterDLLCarregada) DescarregaDLL();
        }

        public static int TransacaoBloqueioCartao(int iNumeroCupom, out int iNumeroControle)
        {
            iNumeroControle = 0;

            if (!CarregaDLL()) return 11;

            // The coupon goes out as six zero-padded digits. The control number comes back through
            // the seven-character buffer and is parsed only after a 0 result.
            StringBuilder sNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sNumeroControle = new StringBuilder("0000000");

            dllTransacaoBloqueioCartao = (_TransacaoBloqueioCartao)GetDelegateFromDLL("TransacaoBloqueioCartao", typeof(_TransacaoBloqueioCartao));
            int iRetorno = dllTransacaoBloqueioCartao(sNumeroCupom, sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

        /// <summary>
        /// Same flow as TransacaoBloqueioCartao, through the unblock export.
        /// </summary>
        public static int TransacaoDesbloqueioCartao(int iNumeroCupom, out int iNumeroControle)
        {
            iNumeroControle = 0;

            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sNumeroControle = new StringBuilder("0000000");

            dllTransacaoDesbloqueioCartao = (_TransacaoDesbloqueioCartao)GetDelegateFromDLL("TransacaoDesbloqueioCartao", typeof(_TransacaoDesbloqueioCartao));
            int iRetorno = dllTransacaoDesbloqueioCartao(sNumeroCupom, sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

        /// <summary>
        /// Only the control number is exchanged. It stays 0 unless the export returns 0.
        /// </summary>
        public static int TransacaoConsultaAVS(out int iNumeroControle)
        {
            iNumeroControle = 0;

            if (!CarregaDLL()) return 11;

            StringBuilder sNumeroControle = new StringBuilder("0000000");

            dllTransacaoConsultaAVS = (_TransacaoConsultaAVS)GetDelegateFromDLL("TransacaoConsultaAVS", typeof(_TransacaoConsultaAVS));
            int iRetorno = dllTransacaoConsultaAVS(sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

        /// <summary>
        /// Combines the amount formatting of TransacaoFuncoesAdministrativas with the coupon and
        /// control-number handling of TransacaoBloqueioCartao, using an int coupon.
        /// </summary>
        public static int TransacaoSimulacaoSaque(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            iNumeroControle = 0;

            if (!CarregaDLL()) return 11;

            StringBuilder sValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sNumeroControle = new StringBuilder("0000000");

            dllTransacaoSimulacaoSaque = (_TransacaoSimulacaoSaque)GetDelegateFromDLL("TransacaoSimulacaoSaque", typeof(_TransacaoSimulacaoSaque));
            int iRetorno = dllTransacaoSimulacaoSaque(sValorTransacao, sNumeroCupom, sNumeroControle);

            if (!bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

        public static int TransacaoConsultaSaldoCompleta(long numeroCupom, out int iNumeroControle, string tipoCartao, bool permiteAlteracao, ref string reservado)
        {
            iNumeroControle = 0;

            if (!CarregaDLL())
            {
                return 11;
            }

            StringBuilder sNumeroCupom = new StringBuilder();
            // AppendFormat gives the same text as String.Format elsewhere: 42 becomes "000042".
            sNumeroCupom.AppendFormat("{0:d6}", numeroCupom);

            StringBuilder sNumeroControle = new StringBuilder("0000000");

            StringBuilder sTipoCartao = new StringBuilder(tipoCartao);
            // bool.ToString yields "True" or "False", so the export receives that word, not a
            // digit.
            StringBuilder sPermiteAlteracao = new StringBuilder(permiteAlteracao.ToString());
            // The reserved text is padded to at least 158 bytes, and a null value becomes 158
            // spaces. On a nonzero result, reservado keeps the caller's original value.
            Byte[] bReservado = Encoding.ASCII.GetBytes(string.Format("{0,-158}", reservado).ToCharArray());

            dllTransacaoConsultaSaldoCompleta = (_TransacaoConsultaSaldoCompleta)GetDelegateFromDLL("TransacaoConsultaSaldoCompleta", typeof(_TransacaoConsultaSaldoCompleta));
            int iRetorno = dllTransacaoConsultaSaldoCompleta(sNumeroCupom, sNumeroControle, sTipoCartao, sPermiteAlteracao, bReservado);

            if (!bManterDLLCarregada) DescarregaDLL();

            // Both outputs are updated together and only after a 0 result. The reserved string
            // comes back at the full buffer length.
            if (iRetorno == 0)
            {
                reservado = Encoding.ASCII.GetString(bReservado);
                iNumeroControle = Util.ToIntDef(sNumeroControle.ToString(), 0);
            }

            return iRetorno;
        }

    }
}
