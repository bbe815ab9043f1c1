/*
 * Wraps each payment-library export behind a static method that returns the library's status code
 * and hands back the transaction control number. Every method follows the same sequence. It first
 * assigns its out values, loads the library and returns 11 if that fails. It then converts each
 * argument to text in a StringBuilder or byte buffer and binds the export by name into a shared
 * static delegate field. After the call it reads back the control number and any other outputs,
 * but only when the status is 0. Finally it unloads the library unless TEFd.bManterDLLCarregada
 * asks to keep it loaded. Because TEFd is static and partial, the delegate fields and that flag
 * are shared by every caller across all parts of the class.
 */
using System;
using System.Text;
using SyveTix.Classes;

namespace SyveTix
{
    public static partial class TEFd
    {
        /// <summary>
        /// TRANSAÇÃO CARTÃO VOUCHER COMPLETA 
        /// Função utilizada para realizar venda com Cartão Voucher. 
        /// </summary>
        /// <param name="dValorTransacao">Valor da transação</param>
        /// <param name="iNumeroCupom">Número do cupom fiscal para identificação do movimento na rede</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação</param>
        /// <param name="sReservado">String com informações complementares para a transação. Nesta função o campo é utilizado para enviar a Cor do Voucher e o Número do documento do beneficiário.</param>
        /// <returns>0 - Sucesso. !=0 - Erro</returns>
        public static int TransacaoCartaoVoucherCompleta(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, ref string sReservado)
        {
            // Out parameters must be assigned before any return. The control number therefore
            // starts at 0 and stays 0 on the load-failure path and whenever the library returns a
            // nonzero status.
            iNumeroControle = 0;

            // If CarregaDLL reports failure, the method returns 11 at once. No argument is
            // formatted, no export is looked up and the unload step is not reached.
            if (!CarregaDLL())
                return 11;

            // The export is looked up by name and cast to its delegate type. The result goes into
            // a shared static field and is fetched again on every call after loading, rather than
            // reusing a delegate bound during an earlier load.
            dllTransacaoCartaoVoucherCompleta = (_TransacaoCartaoVoucherCompleta)GetDelegateFromDLL("TransacaoCartaoVoucherCompleta", typeof(_TransacaoCartaoVoucherCompleta));

            // The amount is converted by FormataValorDPOS with 12 as its first argument and false
            // as its last. Every monetary or points field in this class that uses that helper
            // passes the same pair.
            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            // The d6 format pads with leading zeros to at least six digits, so coupon 42 becomes
            // "000042". It never shortens, so 1234567 is sent as all seven digits.
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            // Seven zero digits seed the control-number field. The library writes the control
            // number into this builder, and its text is read only when the status is 0.
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            // The reserved text is left-aligned and padded with spaces to 187 characters, so
            // "AZUL" becomes AZUL followed by 183 spaces. A null value gives 187 spaces, and a
            // longer value is passed at its full length. Encoding.ASCII turns every character
            // above 127 into a question mark, so accented letters reach the library as question
            // marks.
            Byte[] bReservado = Encoding.ASCII.GetBytes(String.Format("{0,-187}", sReservado).ToCharArray());

            // The call returns only when the library function returns. The three builders and the
            // byte array are the only way data comes back from it.
            int iRetorno = dllTransacaoCartaoVoucherCompleta(sbValorTransacao, sbNumeroCupom, sbNumeroControle, bReservado);

            if (iRetorno == 0)
            {
                // The control-number text is converted with Util.ToIntDef, with 0 passed as its
                // default.
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);
                // On success the whole reserved buffer is decoded back into sReservado. The caller
                // therefore receives whatever the library left in those bytes, including any
                // padding it did not overwrite.
                sReservado = Encoding.ASCII.GetString(bReservado);
            }

            // Unloading comes after all result handling in this method. When bManterDLLCarregada
            // is true, the library stays loaded after the call returns.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Esta função permite realizar uma transação de compra somente com Vale Gás. 
        /// Na realização da transação o sistema authorizador irá identificar o correto fornecedor de gás licenciado pelo beneficiário verificando o cadastro do comercio e dados do QRCode do comprovante do beneficiário.
        /// </summary>
        /// <param name="dValorTransacao">Valor da transação</param>
        /// <param name="iNumeroCupom">Número do cupom para identificação do movimento na rede</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação</param>
        /// <param name="iNumeroValeGas">Parâmetro de entrada e retorno da função contendo o número do voucher que deverá ser informado pelo cliente e validado com a leitura com QRCode pelo leitor do pinpad</param>
        /// <returns>0 - Sucesso. !=0 - Erro</returns>
        public static int TransacaoeValeGas(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, int iNumeroValeGas)
        {
            // Zeroed first so the out value is defined on every exit, including the early return
            // 11.
            iNumeroControle = 0;

            // A load failure ends the gas-voucher sale with 11 before the voucher number is
            // formatted.
            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");
            // The voucher number is zero-padded to at least seven digits, so 123 becomes
            // "0000123". Larger numbers are sent in full.
            StringBuilder sbNumeroValeGas = new StringBuilder(String.Format("{0:d7}", iNumeroValeGas));

            // Here the export is bound after the arguments are formatted. The order makes no
            // difference, because nothing between the two steps touches the library.
            dllTransacaoeValeGas = (_TransacaoeValeGas)GetDelegateFromDLL("TransacaoeValeGas", typeof(_TransacaoeValeGas));

            // Only status 0 causes the control number to be read. Every other code returned by the
            // library leaves iNumeroControle at 0.
            int iRetorno = dllTransacaoeValeGas(sbValorTransacao, sbNumeroCupom, sbNumeroControle, sbNumeroValeGas);

            // The library is released before the control number is read. The builder is a managed
            // object, so its text is still available once the call has returned.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// Esta função permite realizar uma transação de consulta de Vale Gás somente com Vale Gás.
        /// </summary>
        /// <param name="dValorTransacao">Valor da transação</param>
        /// <param name="iNumeroCupom">Número do cupom para identificação do movimento na rede</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação</param>
        /// <param name="iNumeroValeGas">Parâmetro de retorno da função contendo o número do vale gás lido pelo leitor de QRCode</param>
        /// <param name="sDadosRetorno">Parâmetro de retorno da função contendo o CNPJ do comercio autorizado a receber o valor da venda e o nome do comerciante</param>
        /// <returns>0 - Sucesso. 11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoConsultaeValeGas(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, ref int iNumeroValeGas, out string sDadosRetorno)
        {
            // Both out values get defaults first. On any failure sDadosRetorno stays an empty
            // string and the control number stays 0.
            iNumeroControle = 0;
            sDadosRetorno = "";

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");
            // The incoming ref voucher number is sent as seven zero-padded digits, so 0 becomes
            // "0000000". The text left in this builder is parsed back into iNumeroValeGas on
            // success.
            StringBuilder sbNumeroValeGas = new StringBuilder(String.Format("{0:d7}", iNumeroValeGas));
            // A 256-byte buffer receives the returned data. .NET creates it filled with zero
            // bytes, so any part the library does not write stays zero.
            byte[] btDadosRetorno = new byte[256];

            dllTransacaoConsultaeValeGas = (_TransacaoConsultaeValeGas)GetDelegateFromDLL("TransacaoConsultaeValeGas", typeof(_TransacaoConsultaeValeGas));

            // Five arguments are passed positionally, in the order the _TransacaoConsultaeValeGas
            // delegate declares. Position is the only thing that maps each one to a parameter.
            int iRetorno = dllTransacaoConsultaeValeGas(sbValorTransacao, sbNumeroCupom, sbNumeroControle, sbNumeroValeGas, btDadosRetorno);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                // The voucher number is replaced only on status 0. On failure the caller keeps the
                // value it passed in.
                iNumeroValeGas = Util.ToIntDef(sbNumeroValeGas.ToString(), 0);
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);
                // Encoding.ASCII decodes all 256 bytes. The returned string always has 256
                // characters, and any bytes left zero appear as NUL characters at its end.
                sDadosRetorno = Encoding.ASCII.GetString(btDadosRetorno);
            }

            return iRetorno;
        }

        /// <summary>
        /// Essa função possibilita realizar transação de cancelamento com entrada de dados via POS.
        /// </summary>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação</param>
        /// <returns>0 - Sucesso. 11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoCancelamentoPadrao(out int iNumeroControle)
        {
            // The cancellation takes no data from the caller; only the control number comes back.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            // This seven-digit builder is the only value that crosses the boundary in this call.
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoCancelamentoPadrao = (_TransacaoCancelamentoPadrao)GetDelegateFromDLL("TransacaoCancelamentoPadrao", typeof(_TransacaoCancelamentoPadrao));

            int iRetorno = dllTransacaoCancelamentoPadrao(sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // The control number is read after the unload step. It comes from the managed builder,
            // so the order is harmless.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// Possibilita consultar os valores disponíveis para realização de transação de recarga de celular.
        /// </summary>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma outra anterior. Retorna o número de controle da transação realizada</param>
        /// <param name="sMensagemOperador">Retorna uma mensagem do sistema para ser exibida para o operador do caixa antes da confirmação da transação.</param>
        /// <returns>0 - Sucesso. 11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int ConsultaValoresPrePago(out int iNumeroControle, out string sMensagemOperador)
        {
            // Both outputs get defaults first, so a failure leaves control number 0 and no message.
            iNumeroControle = 0;
            sMensagemOperador = "";

            if (!CarregaDLL())
                return 11;

            StringBuilder sbNumeroControle = new StringBuilder("0000000");
            // A 64-byte buffer for the operator message. As with the gas-voucher data, every byte
            // is decoded, so the message always has 64 characters and any unwritten tail is NUL
            // characters.
            byte[] btpMsgOperador = new byte[64];

            dllConsultaValoresPrePago = (_ConsultaValoresPrePago)GetDelegateFromDLL("ConsultaValoresPrePago", typeof(_ConsultaValoresPrePago));

            // Only the control-number builder and the message buffer are passed; the query sends
            // no amount or coupon.
            int iRetorno = dllConsultaValoresPrePago(sbNumeroControle, btpMsgOperador);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);
                // The message is decoded only on status 0. On any other code sMensagemOperador
                // stays empty, even if the library wrote into the buffer.
                sMensagemOperador = Encoding.ASCII.GetString(btpMsgOperador);
            }

            return iRetorno;
        }

        /// <summary>
        /// Função utilizada para realizar carga de valores para recarga telefônica.É usada em conjunto com a função ConsultaValoresPrePago que retorna lista 
        /// de vaolres válidos para realização de recarga telefônica.
        /// </summary>
        /// <param name="iCodigoArea">Código da area do celular na qual será realizado a recarga.</param>
        /// <param name="sNumeroTelefone">Numero do celular que sera recarrgado.</param>
        /// <param name="iNumeroControle">ParParâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoRecargaCelular(int iCodigoArea, string sNumeroTelefone, out int iNumeroControle)
        {
            // Out value set before the load check, as in every wrapper here.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            // The d2 format pads the area code to two digits, so 5 becomes "05" and 11 stays "11".
            // A value with three or more digits is sent in full.
            StringBuilder sbCodigoArea = new StringBuilder(String.Format("{0:d2}", iCodigoArea));
            StringBuilder sbNumeroTelefone = new StringBuilder(String.Format("{0,-9}", sNumeroTelefone));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoRecargaCelular = (_TransacaoRecargaCelular)GetDelegateFromDLL("TransacaoRecargaCelular", typeof(_TransacaoRecargaCelular));

            // Area code, phone number and control number go to the export in that order.
            int iRetorno = dllTransacaoRecargaCelular(sbCodigoArea, sbNumeroTelefone, sbNumeroControle);
            // Here the control number is read before the unload step. The builder is managed, so
            // reading it before or after gives the same result.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Esta função valida um tíquete de resgate de prêmios de sorteio e caso ele seja valido, atualiza o status do tíquete para ‘RESGATADO’ e devolve a quantidade 
        /// dede prêmios que tem para receber.
        /// </summary>
        /// <param name="iNumeroCupom">Parâmetro de entrada contendo o número do tíquete a ser validado. Essa informação deve ser informada pelo operador,podendo também ser lida a partir do código de barras do tíquete de resgate. </param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação. </param>
        /// <returns>0 - Sucesso.  11 - Erro de DLL.  Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoResgatePremio(int iNumeroCupom, ref int iNumeroControle)
        {
            // Although iNumeroControle is a ref parameter, it is set to 0 on entry. The value the
            // caller passes in is replaced before anything else runs.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoResgatePremio = (_TransacaoResgatePremio)GetDelegateFromDLL("TransacaoResgatePremio", typeof(_TransacaoResgatePremio));

            int iRetorno = dllTransacaoResgatePremio(sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO VENDA POS
        /// Essa função possibilita realizar transação de venda com entrada de dados via POS.
        /// </summary>
        /// <param name="sCNPJ">CNPJ do PDV.</param>
        /// <param name="sNumeroSerie">Código utilizado para identificar o POS na rede. Esse número é criado no momento do credenciamento do estabelecimento. </param>
        /// <param name="sCodigoFrentista">Código utilizado para identificar o frentista. Lista de códigos de frentistas é criada durante o credenciamento do estabelecimento.  </param>
        /// <param name="sCPFCNPJ">O CPF/CNPJ do cliente no qual que utilizará o saldo do cartão de vantagens. Além de indicar que haverá utilização do cartão de vantagens, este campo é complementar para o pagamento com o Cartão Superior.</param>
        /// <param name="bPagamentoTEF">True caso o pagamento seja realizado com cartão bancário (TEF), false caso o cliente não queira realizar pagamento com cartão bancário, com isso será necessário realizar o pagamento com o Cartão Superior.</param>
        /// <param name="sCartaoProprio">Esse campo deve ser preenchido ou caso o cliente possua o Cartão de Fidelidade próprio da rede ou seja preenchido também quando for utilizado cartão Superior.</param>
        /// <param name="dValor">Valor de Venda</param>
        /// <param name="sTelefoneCliente"> Número de Contato do Cliente </param>
        /// <param name="sCodigoOrigem">Código de Origem</param>
        /// <param name="dSaldoPontos">Caso o cliente utilize Smart Point, nessa variável deve ser informada a quantidade de pontos que ele está utilizando para abater no valor da transação. O servidor da rede fará a validação com base no código do cliente e caso ele possua esta quantidade de Smart Point, será realizado o lançamento da utilização dos pontos e será abatido do valor da Venda.</param>
        /// <param name="sCodigoPesquisa">Código da Pesquisa</param>
        /// <param name="sReservado">String com informações complementares para a transação. Nesta função o campo deverá receber no formato String as duas últimas parcelas do CPF do cliente que fez o pagamento com o Cartão TEF Vantagens.</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoVendaPOS(   string sCNPJ, 
                                               string sNumeroSerie, 
                                               string sCodigoFrentista, 
                                               string sCPFCNPJ, 
                                               bool bPagamentoTEF,
                                               string sCartaoProprio,
                                               decimal dValor,
                                               string sTelefoneCliente,
                                               string sCodigoOrigem,
                                               decimal dSaldoPontos,
                                               string sCodigoPesquisa,
                                               string sReservado, 
                                               out int iNumeroControle)
        {
            // Out value zeroed before any exit, matching the other wrappers.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbCNPJ = new StringBuilder(String.Format("{0,-14}", sCNPJ));
            StringBuilder sbNumeroSerie = new StringBuilder(String.Format("{0,-11}", sNumeroSerie));
            StringBuilder sbCodigoFrentista = new StringBuilder(String.Format("{0,-5}", sCodigoFrentista));
            StringBuilder sbCPFCNPJ = new StringBuilder(String.Format("{0,-14}", sCPFCNPJ));
            // The payment-mode boolean is converted to text by FormataSimNaoDPOS, because every
            // argument passed to this export is a StringBuilder.
            StringBuilder sbPagamentoTEF = new StringBuilder(FormataSimNaoDPOS(bPagamentoTEF));            
            StringBuilder sbCartaoProprio = new StringBuilder(String.Format("{0,-6}", sCartaoProprio));
            // The sale value goes through FormataValorDPOS with width argument 12.
            StringBuilder sbDValor= new StringBuilder(FormataValorDPOS(12,dValor,false));
            StringBuilder sbTelefoneCliente = new StringBuilder(String.Format("{0,-10}", sTelefoneCliente));
            StringBuilder sbCodigoOrigem = new StringBuilder(String.Format("{0,-5}", sCodigoOrigem));
            // The points balance goes through the same amount formatter as the sale value, so both
            // are sent with the same call shape.
            StringBuilder sbDSaldoPontos = new StringBuilder(FormataValorDPOS(12, dSaldoPontos,false));
            StringBuilder sbCodigoPesquisa = new StringBuilder(String.Format("{0,-4}", sCodigoPesquisa));
            // The reserved field is left-aligned and padded with spaces to 250 characters. A null
            // value gives 250 spaces, and longer text is passed at its full length.
            StringBuilder sbReservado = new StringBuilder(String.Format("{0,-250}", sReservado));
            // Seven zeros seed the control number, as in the shorter wrappers.
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoVendaPOS = (_TransacaoVendaPOS)GetDelegateFromDLL("TransacaoVendaPOS", typeof(_TransacaoVendaPOS));

            // Thirteen builders are passed positionally, and their order must match the
            // _TransacaoVendaPOS delegate exactly. Swapping two same-typed arguments would still
            // compile but would send each value in the wrong field.
            int iRetorno = dllTransacaoVendaPOS(sbCNPJ,
                                                sbNumeroSerie,
                                                sbCodigoFrentista,
                                                sbCPFCNPJ,
                                                sbPagamentoTEF,
                                                sbCartaoProprio,
                                                sbDValor,
                                                sbTelefoneCliente,
                                                sbCodigoOrigem,
                                                sbDSaldoPontos,
                                                sbCodigoPesquisa,
                                                sbReservado,
                                                sbNumeroControle);

            // Unload runs before the control number is parsed. That is harmless, since only the
            // managed builder is read afterwards.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // A nonzero status leaves iNumeroControle at 0; the other builders are never read
            // back.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO ESTORNO VENDA POS 
        /// Função utilizada para realizar estorno de venda com entrada de dados via POS
        /// </summary>
        /// <param name="sCNPJ">CNPJ do PDV</param>
        /// <param name="sNumeroSerie">Código utilizado para identificar o POS na rede. Esse número é criado no momento do credenciamento do estabelecimento</param>
        /// <param name="sCodigoFrentista">Código utilizado para identificar o frentista. Lista de códigos de frentistas é criada durante o credenciamento do estabelecimento</param>
        /// <param name="sCPFCNPJ">O CPF/CNPJ do cliente no qual que utilizará o saldo do cartão de vantagens. Além de indicar que haverá utilização do cartão de vantagens, este campo é complementar para o pagamento com o Cartão Superior.</param>
        /// <param name="dtEstorno">Data da venda que está sendo estornada</param>
        /// <param name="iNSUEstorno">NSU da venda</param>
        /// <param name="sAutorizacaoEstorno">Numero de autorização da venda que está sendo estornada</param>
        /// <param name="dSaldoPontos">Quantidade de pontos que o cliente utilizou para abater no valor da transação</param>
        /// <param name="iNumeroControle">Numero de controle da transaçao</param>
        public static int TransacaoEstornoVendaPOS(string sCNPJ,
                                                   string sNumeroSerie,
                                                   string sCodigoFrentista,
                                                   string sCPFCNPJ,
                                                   DateTime dtEstorno,
                                                   int iNSUEstorno,
                                                   string sAutorizacaoEstorno,
                                                   decimal dSaldoPontos,
                                                   out int iNumeroControle)
        {
            // Zeroed first so the out value is set even when the load fails.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbCNPJ = new StringBuilder(String.Format("{0,-14}", sCNPJ));
            StringBuilder sbNumeroSerie = new StringBuilder(String.Format("{0,-11}", sNumeroSerie));
            StringBuilder sbCodigoFrentista = new StringBuilder(String.Format("{0,-5}", sCodigoFrentista));
            StringBuilder sbCPFCNPJ = new StringBuilder(String.Format("{0,-14}", sCPFCNPJ));
            // The date of the sale being reversed is converted to text by FormataDataDPOS.
            StringBuilder sbDtEstorno = new StringBuilder(FormataDataDPOS(dtEstorno));
            // The NSU of the original sale is zero-padded to at least six digits, so 987 becomes
            // "000987".
            StringBuilder sbNSUEstorno = new StringBuilder(String.Format("{0:d6}", iNSUEstorno));
            StringBuilder sbAutorizacaoEstorno = new StringBuilder(String.Format("{0,-8}", sAutorizacaoEstorno));
            // The points used in the original sale are formatted with the same helper and
            // arguments as in TransacaoVendaPOS.
            StringBuilder sbSaldoPontos = new StringBuilder(FormataValorDPOS(12, dSaldoPontos, false));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoEstornoVendaPOS = (_TransacaoEstornoVendaPOS)GetDelegateFromDLL("TransacaoEstornoVendaPOS", typeof(_TransacaoEstornoVendaPOS));

            // Nine builders are passed in the order of the _TransacaoEstornoVendaPOS delegate,
            // with the control-number builder last, as in the sale.
            int iRetorno = dllTransacaoEstornoVendaPOS(sbCNPJ,
                                                       sbNumeroSerie,
                                                       sbCodigoFrentista,
                                                       sbCPFCNPJ,
                                                       sbDtEstorno,
                                                       sbNSUEstorno,
                                                       sbAutorizacaoEstorno,
                                                       sbSaldoPontos,
                                                       sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // Only status 0 yields a control number for the reversal.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CARGA DE CARTÃO 
        /// Essa função possibilita realizar carga em cartão magnético TEF Vantagens.
        /// </summary>
        /// <param name="dValorTransacao">Valor para realizar carga em cartão magnético TEF Vantagens.</param>
        /// <param name="iNumeroCupom">Número único da transação.</param>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma outra anterior. Retorna o número de controle da transação realizada</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoCargaCartao(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            // The load amount uses the shared amount formatter, with 12 and false as in the sales.
            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoCargaCartao = (_TransacaoCargaCartao)GetDelegateFromDLL("TransacaoCargaCartao", typeof(_TransacaoCargaCartao));

            // Amount, coupon and control number are passed in that order, the same three-argument
            // shape many wrappers below also use.
            int iRetorno = dllTransacaoCargaCartao(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO RECARGA DE CARTÃO
        /// A transação de "Recarga de cartão" permite realizar débitos no cartão de fidelidade
        /// A transação de "Carga de cartão" é utilizada em tela de POS para que o operador possa fazer transferências entre cartões de fidelidade (Crédito em conta e débito no cartão) 
        /// </summary>
        /// <param name="valorTransacao">Valor para realizar recarga  em cartão magnético TEF Vantagens</param>
        /// <param name="numeroCupom">Número único da transação</param>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma outra anterior. Retorna o número de controle da transação realizada</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoRecargaCartao(decimal valorTransacao, string numeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder();
            // The amount is built here without FormataValorDPOS: it is multiplied by 100, cast to
            // int and zero-padded to 12 digits. For example, 12.34 becomes 1234 and then
            // "000000001234". The cast drops fractions, so 12.345 also gives 1234. A value whose
            // cents exceed the int range, above 21474836.47, makes the cast throw
            // OverflowException before the library is called.
            sbValorTransacao.AppendFormat("{0:d12}", ((int)(valorTransacao * 100)));

            StringBuilder sbNumeroCupom = new StringBuilder();
            sbNumeroCupom.Append(numeroCupom.PadLeft(6, '0'));

            // Control-number seed, seven zeros.
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoRecargaCartao = (_TransacaoRecargaCartao)GetDelegateFromDLL("TransacaoRecargaCartao", typeof(_TransacaoRecargaCartao));

            // The library is invoked once with the three builders.
            int iRetorno = dllTransacaoRecargaCartao(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // A successful recharge is the only case that sets the control number.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CONSULTA PLANOS 
        /// Essa função realiza consultas dos planos disponíveis para a emissão do carnê de pagamento.
        /// </summary>
        /// <param name="valorTransacao">Valor para realizar recarga em cartão magnético TEF Vantagens</param>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma outra anterior. Retorna o número de controle da transação realizada</param>
        /// <param name="reservado">String com informações complementares para a transação. Nesta função o campo é utilizado para enviar o codigo do crediário case queira re-emitir um carnê.</param>
        /// <param name="planos">Retorna o campo com a lista de planos disponíveis e limites para crediário. O campo será retornado no formado de json em base64. Ex: [{"plano": "IND", "descricao":"Crediario Individual", "limite":"000000000039900", "saldo_utilizado":"000000000005000"}]</param>
        /// <returns>0 - Sucesso.  11 - Erro de DLL.  Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoConsultaPlanos(decimal valorTransacao, out int iNumeroControle, string reservado, out string planos)
        {
            // Both outputs get defaults, so a failure leaves control number 0 and empty planos.
            iNumeroControle = 0;
            planos = "";

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder();
            // The cents are converted the same way as in TransacaoRecargaCartao: 399.00 becomes
            // 39900 and then "000000039900", and fractions of a cent are dropped.
            sbValorTransacao.AppendFormat("{0:d12}", ((int)(valorTransacao * 100)));

            StringBuilder sbNumeroControle = new StringBuilder("0000000");
            // The reserved text is sent exactly as given, with no padding. A null value produces
            // an empty builder.
            StringBuilder sbReservado = new StringBuilder(reservado);
            // The library writes the base64 plan list into this builder, so it gets room for 4096
            // characters rather than the default capacity.
            StringBuilder sbPlanos = new StringBuilder(planos, 4096);

            dllTransacaoConsultaPlanos = (_TransacaoConsultaPlanos)GetDelegateFromDLL("TransacaoConsultaPlanos", typeof(_TransacaoConsultaPlanos));

            // The query passes amount, control number, reserved text and the plans builder, in
            // that order.
            int iRetorno = dllTransacaoConsultaPlanos(sbValorTransacao, sbNumeroControle, sbReservado, sbPlanos);

            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);
                // On success planos takes the builder's text as the library left it. No decoding
                // happens here.
                planos = sbPlanos.ToString();
            }

            // Unload comes after the outputs are copied out.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CARTÃO FROTA 
        /// Essa função permite realizar transações com cartão magnético Frota.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda com cartão Frota</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda, se a numeração for superior a 6 dígitos provavelmente será apresentado e cortado os dígitos menos significativos dos últimos</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoCartaoFrota(decimal dValorTransacao, long iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            // The coupon is a long here. d6 still only pads, so a nine-digit coupon is sent with
            // all nine digits.
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoCartaoFrota = (_TransacaoCartaoFrota)GetDelegateFromDLL("TransacaoCartaoFrota", typeof(_TransacaoCartaoFrota));

            // Starts at 0 but is always either replaced by the call's result or bypassed by the
            // return in the catch block.
            int iRetorno = 0;
            try
            {
                // The three formatted arguments are written through Util.AdicionaLog before the
                // call. The entry is recorded even when the call then throws.
                Util.AdicionaLog(string.Format("dllTransacaoCartaoFrota({0}, {1}, {2})", sbValorTransacao, sbNumeroCupom, sbNumeroControle));
                // Among these wrappers, only this call is wrapped in try, catch and finally. An
                // exception raised during the call does not propagate to the caller.
                iRetorno = dllTransacaoCartaoFrota(sbValorTransacao, sbNumeroCupom, sbNumeroControle);
            }
            catch (Exception ex)
            {
                // The message combines the exception's text with one level of inner exception when
                // there is one. Deeper inner exceptions are not included.
                String Mensagem = ex.Message;
                if (ex.InnerException != null)
                    Mensagem += " - INNER: " + ex.InnerException.Message;

                // The stack trace is appended so the log shows where the exception surfaced.
                Util.AdicionaLog("ERRO EM dllTransacaoCartaoFrota(pValorTransacao, pNumeroCupom, pNumeroControle): " + Mensagem + " - Trace: " + ex.StackTrace);
                // Any exception from the call becomes status 11, so callers handle it through the
                // same branch as a load failure; the library is unloaded first unless kept loaded.
                if (!TEFd.bManterDLLCarregada) DescarregaDLL();
                return 11;
            }
            finally
            {
                // A finally block runs on both paths, including after the return 11 in the catch
                // block. Util.ResetFloatingPoint is therefore called after every attempt to invoke
                // the export.
                Util.ResetFloatingPoint();
            }

            // Reached only when the call returned normally; status 0 sets the control number.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            // The unload step is placed after the try block and after the control number is read.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CARTÃO CREDIÁRIO 
        /// Essa função permite realizar transações com cartão magnético do Crediário TEF Vantagens, lê a trilha do cartão e pesquisa seus dados.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda com cartão crediário</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoCartaoCrediario(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoCartaoCrediario = (_TransacaoCartaoCrediario)GetDelegateFromDLL("TransacaoCartaoCrediario", typeof(_TransacaoCartaoCrediario));

            // The credit-account sale passes the same three builders as the fleet sale, without
            // its logging or exception handling.
            int iRetorno = dllTransacaoCartaoCrediario(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // Control number set only on status 0.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO SIMULAÇÃO CREDIÁRIO  
        /// Essa função permite realizar simulações de crediário consultando a rede para verificar quais são as opções de parcelamento e movimentos que podem ser realizados.
        /// </summary>
        /// <param name="dValorTransacao">Valor da Venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoSimulacaoCrediario(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoSimulacaoCrediario = (_TransacaoSimulacaoCrediario)GetDelegateFromDLL("TransacaoSimulacaoCrediario", typeof(_TransacaoSimulacaoCrediario));

            // The simulation passes only amount, coupon and control number. No plan data comes
            // back through these arguments.
            int iRetorno = dllTransacaoSimulacaoCrediario(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // Status 0 is the only case that fills the control number.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO SIMULAÇÃO PRIVADE LABEL.  
        /// Essa função permite realizar simulações de fatura do private label verificando a quantidade de parcelas e o valor das mesmas. 
        /// Não realiza operações financeiras e não gera parcelas somente apresenta o valor total e a quantidade de parcelas conforme for informado pelo cliente.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda.</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoSimulacaoPrivateLabel(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            // In the private-label methods the export is bound before the builders are formatted.
            // Nothing runs in between, so the order has no effect.
            dllTransacaoSimulacaoPrivateLabel = (_TransacaoSimulacaoPrivateLabel)GetDelegateFromDLL("TransacaoSimulacaoPrivateLabel", typeof(_TransacaoSimulacaoPrivateLabel));

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            // The three builders go in amount, coupon, control order.
            int iRetorno = dllTransacaoSimulacaoPrivateLabel(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            // The control number is read before the unload step here. The builder is managed, so
            // the order makes no difference.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CONSULTA PRIVATE LABEL.
        /// Essa consulta serve para confirmar as regras de parcelamento e consultar no servidor da rede as alçadas disponíveis para emissão de faturas.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda.</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoConsultaPrivateLabel(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            dllTransacaoConsultaPrivateLabel = (_TransacaoConsultaPrivateLabel)GetDelegateFromDLL("TransacaoConsultaPrivateLabel", typeof(_TransacaoConsultaPrivateLabel));

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            // The private-label query uses the same three-builder call shape as the simulation.
            int iRetorno = dllTransacaoConsultaPrivateLabel(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            // The unload is skipped when bManterDLLCarregada is true.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO PAGAMENTO PRIVATE LABEL.
        /// Esta função emite a fatura do private label para impressão e envia no comprovante do cliente as alçadas confirmadas para pagamento e sua forma de utilização.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoPagamentoPrivateLabel(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            dllTransacaoPagamentoPrivateLabel = (_TransacaoPagamentoPrivateLabel)GetDelegateFromDLL("TransacaoPagamentoPrivateLabel", typeof(_TransacaoPagamentoPrivateLabel));

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            // The invoice payment call takes the same three builders; only the export differs.
            int iRetorno = dllTransacaoPagamentoPrivateLabel(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            // Only a zero status gives the caller a control number.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Esta função permite realizar as trasações de venda com cartão private label
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0:Transação aprovada
        ///          9:Retorna este código quando a transação TEF é realizada mas não tem a resposta, neste caso nenhuma ação do PDV deverá ser tomada com base 
        ///            na resposta da transação TEF.
        ///          10:Retorna este código quando a transação TEF é DESFEITA por algum motivo. Neste caso nenhum comprovante da rede foi impresso e nenhuma ação 
        ///             do PDV deverá ser tomada com base na resposta da transação TEF.
        ///          999:Retorna este código quando a transação NÃO CONTINUA porque houve erro recuperável(Ex. Problemas de comuicação) Neste caso perguntamos se o 
        ///             operador quer continuar com a comunicação ou se quer desfazer, ou seja, o operador tem a opção de fazer a transação de confirma ou desfaz, 
        ///             quando este erro acontece. Neste caso nenhuma ação do POS deverá ser tomada com base na resposta da transação TEF.</returns>
        public static int TransacaoCartaoPrivateLabel(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoCartaoPrivateLabel = (_TransacaoCartaoPrivateLabel)GetDelegateFromDLL("TransacaoCartaoPrivateLabel", typeof(_TransacaoCartaoPrivateLabel));

            // The status is returned unchanged. Codes such as 9, 10 and 999 listed above reach the
            // caller as they are, with the control number left at 0.
            int iRetorno = dllTransacaoCartaoPrivateLabel(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO SAQUE REDECARD
        /// Esta função disponibiliza no canal de TEF logista as bandeiras habilitadas para saque em espécie na modalidade débito.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoSaqueRedecard(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoSaqueRedecard = (_TransacaoSaqueRedecard)GetDelegateFromDLL("TransacaoSaqueRedecard", typeof(_TransacaoSaqueRedecard));

            // The withdrawal amount uses the shared formatter, and the call passes amount, coupon
            // and control.
            int iRetorno = dllTransacaoSaqueRedecard(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // Control number parsed only on status 0.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        //**************************************************************************************
        //TRANSAÇÃO DE SAQUE
        //Esta função disponibiliza no canal de TEF logista a opção de pagamento via cartão de 
        //débito e contém a opção de saque em espécie em valor único.
        //**************************************************************************************
        public static int TransacaoSaque(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoSaque = (_TransacaoSaque)GetDelegateFromDLL("TransacaoSaque", typeof(_TransacaoSaque));

            // The debit-with-cash-back call uses the same three-builder shape.
            int iRetorno = dllTransacaoSaque(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CONSULTA SALDO
        /// Esta função possibilita consultar o saldo e extrato em conta para impressão em comprovante via POS.
        /// </summary>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoConsultaSaldo(int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            // The balance query sends no amount, only the six-digit coupon.
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoConsultaSaldo = (_TransacaoConsultaSaldo)GetDelegateFromDLL("TransacaoConsultaSaldo", typeof(_TransacaoConsultaSaldo));

            // Two builders are passed, with the coupon first and the control number second.
            int iRetorno = dllTransacaoConsultaSaldo(sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO CONSULTA SALDO DE CELULAR
        /// Esta função possibilita consultar o saldo e extrato do celular cadastrado para impressão em comprovante via POS.
        /// </summary>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoConsultaSaldoCelular(int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoConsultaSaldoCelular = (_TransacaoConsultaSaldoCelular)GetDelegateFromDLL("TransacaoConsultaSaldoCelular", typeof(_TransacaoConsultaSaldoCelular));

            // Same two-builder shape as TransacaoConsultaSaldo, bound to a different export.
            int iRetorno = dllTransacaoConsultaSaldoCelular(sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO DE SAQUE SALDO.
        /// Esta função realiza débito em cartão de fidelidade TEF Vantagens no modo off-line e on-line. Modo offline só pode ser usado mediante a autorização da rede para clientes 
        /// que possuem um modelo específico de operação.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma
        ///  outra anterior. Retorna o número de controle da transação realizada</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoSaqueSaldo(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoSaqueSaldo = (_TransacaoSaqueSaldo)GetDelegateFromDLL("TransacaoSaqueSaldo", typeof(_TransacaoSaqueSaldo));

            // The debit call sends amount, coupon and control. The status alone tells the caller
            // whether it was approved.
            int iRetorno = dllTransacaoSaqueSaldo(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO SAQUE EXTRATO Realiza Saque Extrato Transações com cartão magnético Frota.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma
        ///  outra anterior. Retorna o número de controle da transação realizada</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoSaqueExtrato(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoSaqueExtrato = (_TransacaoSaqueExtrato)GetDelegateFromDLL("TransacaoSaqueExtrato", typeof(_TransacaoSaqueExtrato));

            // Same three-builder call shape, bound to the TransacaoSaqueExtrato export.
            int iRetorno = dllTransacaoSaqueExtrato(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO QUITAÇÃO DE CARTÃO FRETE 
        /// Esta função realiza quitação parcial ou total entre o cartão magnético frota e o cartão magnético frete também usado em transportadoras na rede.
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Número de controle da transação da DLL. Incrementa a cada chamada da DLL, para que o número de controle de uma operação não coincida com o de uma
        ///  outra anterior. Retorna o número de controle da transação realizada</param>
        /// <returns>0 - Sucesso.11 - Erro de DLL. Outros Códigos de Erros conforme manual oficial disponibilizado no site do Portal Fornecedores.</returns>
        public static int TransacaoQuitacaoCartaFrete(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            // Out value defined before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("0000000");

            dllTransacaoQuitacaoCartaFrete = (_TransacaoQuitacaoCartaFrete)GetDelegateFromDLL("TransacaoQuitacaoCartaFrete", typeof(_TransacaoQuitacaoCartaFrete));

            // The settlement amount, coupon and control builder are sent in the same order as the
            // other three-argument exports.
            int iRetorno = dllTransacaoQuitacaoCartaFrete(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            // Control number parsed only on status 0.
            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle.ToString(), 0);

            return iRetorno;
        }

        /// <summary>
        /// TRANSAÇÃO PAGAMENTO CARTÃO PRESENTE 
        /// </summary>
        /// <param name="dValorTransacao">Valor da venda</param>
        /// <param name="iNumeroCupom">Número do Cupom da venda</param>
        /// <param name="iNumeroControle">Parâmetro de retorno da função contendo o número de controle da transação.</param>
        /// <returns>0:Transação aprovada
        ///  9:Retorna este código quando a transação TEF é realizada mas não tem a resposta, neste caso nenhuma ação do PDV deverá ser tomada com base 
        ///    na resposta da transação TEF.
        /// 10:Retorna este código quando a transação TEF é DESFEITA por algum motivo. Neste caso nenhum comprovante da rede foi impresso e nenhuma ação 
        ///    do PDV deverá ser tomada com base na resposta da transação TEF.
        /// 999:Retorna este código quando a transação NÃO CONTINUA porque houve erro recuperável(Ex. Problemas de comuicação) Neste caso perguntamos se o 
        ///     operador quer continuar com a comunicação ou se quer desfazer, ou seja, o operador tem a opção de fazer a transação de confirma ou desfaz, 
        ///      quando este erro acontece. Neste caso nenhuma ação do POS deverá ser tomada com base na resposta da transação TEF.</returns>
        public static int TransacaoPagamentoCartaoPresente(decimal dValorTransacao, long iNumeroCupom, out int iNumeroControle)
        {
            // setSemTelas(true) is called before the load check, so it takes effect even when the
            // method returns 11. Nothing in this method resets it afterwards.
            setSemTelas(true);
            // Out value zeroed after setSemTelas and before any return.
            iNumeroControle = 0;

            if (!CarregaDLL())
                return 11;

            // The export TransacaoPagamentoCartaoPresente is bound through the
            // _TransacaoCartaoCredito delegate type. Its parameter list is therefore the one
            // declared for that type.
            dllTransacaoPagamentoCartaoPresente = (_TransacaoCartaoCredito)GetDelegateFromDLL("TransacaoPagamentoCartaoPresente", typeof(_TransacaoCartaoCredito));

            StringBuilder sbValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            // The long coupon number is zero-padded to at least six digits, as in the fleet sale.
            StringBuilder sbNumeroCupom = new StringBuilder(String.Format("{0:d6}", iNumeroCupom));
            StringBuilder sbNumeroControle = new StringBuilder("000000");

            // Amount, coupon and control builders are passed in that order.
            int iRetorno = dllTransacaoPagamentoCartaoPresente(sbValorTransacao, sbNumeroCupom, sbNumeroControle);

            if (iRetorno == 0)
                iNumeroControle = Util.ToIntDef(sbNumeroControle?.ToString(), 0);

            // The unload step runs after the result is read, unless bManterDLLCarregada is set.
            if (!TEFd.bManterDLLCarregada) DescarregaDLL();

            return iRetorno;
        }

        /// <summary>
        /// Binds the TransacaoCartaoCreditoConfirmada export into its shared delegate field and
        /// always returns an empty string. The delegate is not invoked inside this method.
        /// </summary>
        public static string TransacaoCartaoCreditoConfirmada()
        {
            dllTransacaoCartaoCreditoConfirmada = (_TransacaoCartaoCreditoConfirmada)GetDelegateFromDLL("TransacaoCartaoCreditoConfirmada", typeof(_TransacaoCartaoCreditoConfirmada));

            return "";
        }
    }
}
