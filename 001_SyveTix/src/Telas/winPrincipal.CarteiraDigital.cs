/*
 * Runs the digital-wallet QR-code payment flow for a form that talks to a calling application
 * without its own screens, covering sale, cancellation, removal and status queries. Each entry
 * point reads the request from objParametro, calls the static QrMelnovo service methods, and
 * replies through RetornaMensagemAplicacaoSemTela plus RetornaComunicacaoAplicacao, aborting with
 * code 11 where a flow is cancelled. A sale creates a QR charge, then waits for payment in one of
 * several display modes chosen by objCliMC.ExibirQrCode. It ends either by sending a text receipt
 * or by removing the charge. The receipts are pipe-separated lines wrapped in field=value pairs,
 * and the NSU of each receipt is written to a file so a later call can recognise the most recent
 * transaction.
 */
using SyveTix.Classes;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SyveTix.Telas
{
    public partial class winPrincipal : Form, IGerenciadorSemTelas
    {
        #region CARTEIRA DIGITAL QRCODE

        /// <summary>
        /// Creates a QR charge and blocks the caller until it is paid, cancelled or fails. It
        /// relies on shared form state: modo, sRespEntraString, iOpcaoSelecionada and
        /// bOperacaoCancelada are written here and read back after other handlers change them while
        /// this method waits or polls.
        /// </summary>
        private void VendeCarteiraDigital()
        {
            // Logs twice: once through the general channel and once to the text log, so the entry
            // shows in both.
            Util.AdicionaLog("VendeCarteiraDigital()", null, false, true);
            Util.AdicionaLog("VendeCarteiraDigital()", logaTXT: true);

            // Puts the TEF layer in no-screen mode and registers this form as its screenless
            // manager, so prompts go to the calling application.
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            Util.AdicionaLog(string.Format("Valor da Transação: {0}", objParametro.Valor), logaTXT: true);
            enOperacao operacao = objParametro.Operacao;

            string cnpjEc = objParametro.EmpresaSelecionada;
            string pdv = objParametro.Pdv;

            // Takes the text form of the amount with every dot turned into a comma, so a value
            // that prints as 12.50 is sent as "12,50".
            string valor = objParametro.Valor.ToString().Replace('.', ',');
            Util.AdicionaLog("Valor da Transação Enviado: " + valor, logaTXT: true);

            VendaQrCode venda = null;
            RetornoTransacaoQrCode retorno = null;


            // Reference sent with the sale, made by joining the PDV and the company CNPJ; for
            // example PDV "7" and CNPJ "123" give "7123".
            string ficha = pdv + cnpjEc;

            string cnpjAutomacao = "";

            bool emiteComprovante = false;

            string sRetornoAplicacao = "";
            var idEntrada = "";
            // Pinpad port handed to the QR window for the modes that draw on the pinpad.
            String PortaPinpad = objCliMC.Porta;

            // Without braces, the inner if binds to this one. An empty display mode aborts only in
            // hidden mode; otherwise the flow goes on with an empty mode, and none of the display
            // branches below match it.
            if (String.IsNullOrEmpty(objCliMC.ExibirQrCode))
                if (objParametro.IsModoEscondido)
                {
                    // se vier vazio em modo escondido, retornar mensagem de erro para a automação
                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Parametro de Exibição do QR CODE Ausente");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    AbortarComunicacaoAplicacao(11);
                    return;
                }

            // One-time service setup, skipped once the marker file checked by
            // IsQrMelnovoConfigurado exists. This method never creates that file itself.
            if (!IsQrMelnovoConfigurado())
            {
                Util.AdicionaLog("Configurando QR Melnovo");
                // Opening-hours string: each day is NAME|start|end with entries ended by '¬'.
                // Friday has two intervals (08:00-12:00 and 14:00-18:00), and there is no Sunday
                // entry.
                var horarios = "SEGUNDA|08:00|18:00¬";
                horarios += "TERÇA|08:00|18:00¬";
                horarios += "QUARTA|08:00|18:00¬";
                horarios += "QUINTA|08:00|18:00¬";
                horarios += "SEXTA|08:00|12:00|14:00|18:00¬";
                horarios += "SABADO|08:00|18:00¬";
                
                SyveTix.Classes.QrMelnovo.Configurar(operacao, horarios, cnpjEc, pdv, 
                    sCnpjMelnovoPay, IsMelnovoPay, IdentSyveTix);
            }

            // In this mode the charge is issued under sCnpjMelnovoPay, and the selected company is
            // moved into cnpjAutomacao. Both values are passed unchanged to every later service
            // call in this sale.
            if (IsMelnovoPay)
            {
                cnpjEc = sCnpjMelnovoPay;
                cnpjAutomacao = objParametro.EmpresaSelecionada;

                // With no special parameters at all, the phone prompt defaults to on.
                if (LstParametrosEspeciais.Count == 0)
                {
                    Util.AdicionaLog("Não Foram Retornados Parâmetros Especiais");
                    SolicitaTelefone = true;
                }
                else
                {
                    // FirstOrDefault on a KeyValuePair list returns a pair whose Value is null
                    // when the key is absent, which is why the next check tests Value rather than
                    // the pair.
                    KeyValuePair<string, string> kvSolicitarTelefone = LstParametrosEspeciais.Where(x => x.Key == "SOLICITARTELEFONEPIXMP").FirstOrDefault();

                    if (kvSolicitarTelefone.Value != null)
                    {
                        Util.AdicionaLog("Parâmetro: " + kvSolicitarTelefone.Key + ", Valor: " + kvSolicitarTelefone.Value);

                        // Only "NÃO" or "NAO" in any letter case turns the prompt off; any other
                        // value, including an empty one, keeps it on.
                        if (kvSolicitarTelefone.Value.ToUpper() == "NÃO" || kvSolicitarTelefone.Value.ToUpper() == "NAO")
                        {
                            SolicitaTelefone = false;
                        }
                        else
                        {
                            SolicitaTelefone = true;
                        }
                    }
                    else
                    {
                        SolicitaTelefone = true;
                    }

                    Util.AdicionaLog("SolicitaTelefone: " + SolicitaTelefone.ToString());
                }

                if (SolicitaTelefone)
                {
                    // essa parte so aparece para melnovo pay
                    modo = ModoOperacao.MODO_ENTRA_STRING;

                    sRetornoAplicacao = "Solicite o Telefone do Cliente";

                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sRetornoAplicacao, "", "STRING");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);

                    // Blocks until the application answers the phone question; the answer becomes
                    // idEntrada and is sent with the sale.
                    Aguardar(false, "VendeCarteiraDigital()");

                    idEntrada = sRespEntraString;
                }
            }

            // Asks which wallet to use. Only options 1, 2 and 3 issue a sale request; each one
            // passes a different origin string to VendaQrCode with otherwise identical arguments.
            iOpcaoSelecionada = OpcaoCarteiraDigital(operacao);

            switch (iOpcaoSelecionada)
            {
                case 1:
                    // PIX
                    Util.AdicionaLog("QR Melnovo - Opção Selecionada: PIX");
                    venda = SyveTix.Classes.QrMelnovo.VendaQrCode(cnpjEc, cnpjAutomacao, valor, "PIX", ficha, idEntrada, IdentSyveTix);
                    break;
                case 2:
                    // MERCADO PAGO
                    Util.AdicionaLog("QR Melnovo - Opção Selecionada: MERCADOPAGO");
                    venda = SyveTix.Classes.QrMelnovo.VendaQrCode(cnpjEc, cnpjAutomacao, valor, "MERCADOPAGO", ficha, idEntrada, IdentSyveTix);
                    break;
                case 3:
                    // PICPAY
                    Util.AdicionaLog("QR Melnovo - Opção Selecionada: PICPAY");
                    venda = SyveTix.Classes.QrMelnovo.VendaQrCode(cnpjEc, cnpjAutomacao, valor, "PICPAY", ficha, idEntrada, IdentSyveTix);
                    break;
            }

            // An empty Erro means the charge was created; any error text skips straight to the
            // error reply at the end of the method.
            if (string.IsNullOrWhiteSpace(venda.Erro))
            {
                // The QR window is built for every display mode, including "0", because the
                // disposal and cancellation check further down reads it. janelaAtiva reports
                // whether it could be set up.
                winQrCode _winQrCode = new winQrCode(venda, cnpjEc, cnpjAutomacao, strToken, objCliMC.ExibirQrCode, PortaPinpad, objCliMC.MensagemPadrao, 
                    objCliMC.NomeImpressora, sRazao, IsMelnovoPay, IdentSyveTix, objCliMC.TimeoutPinpad);

                // Modes "1" and "2" show the window modally. Only an APROVADO status is copied
                // into retorno; emiteComprovante comes from the window itself.
                if (objCliMC.ExibirQrCode == "1" || objCliMC.ExibirQrCode == "2")
                {
                    // E1|E2 - Tela/PinPad
                    Util.AdicionaLog("Exibir QR Code na tela e pinpad");
                    if (_winQrCode.janelaAtiva)
                    {
                        _winQrCode.blnBringToFront = true;
                        _winQrCode.ShowDialog(Owner);
                        emiteComprovante = _winQrCode.emiteComprovante;
                        if (_winQrCode?.RetornoStatus != null)
                        {
                            if (_winQrCode?.RetornoStatus.Status == "APROVADO")
                                retorno = _winQrCode?.RetornoStatus;
                        }
                    }
                    else
                    {
                        Util.AdicionaLog("ERRO - não foi possível continuar a instanciar o form do QR Code");

                        // If the window could not start, the created charge is removed silently
                        // (retMsg false), and an abort error is sent in its place.
                        CancelamentoProcessoQrMelnovo(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao,false);

                        // so vai ocorrer caso tenha pego a exception do form
                        sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao gerar QR Code da Transação PIX - não foi possível continuar a instanciar o form do QR Code");
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);

                        return;
                    }
                }

                // Mode "0": nothing is drawn here. The NSU, origin, value and QR payload go to the
                // application, and this method polls the service itself.
                if (objCliMC.ExibirQrCode == "0")
                {
                    // Apenas envia o QRCode na mensagem de Retorno do Comunic
                    Util.AdicionaLog("Retornar QR Code para aplicação");
                    var sOpcao = "";

                    // Enviar valor e Qr code via comunic
                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, 
                        $"NSU={venda.Codigo}|ORIGEM={venda.Origem}|VALOR={venda.Valor}|QRCODE={venda.qr_code}");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);

                    // intervalo para o qrcode ser renderizado
                    Thread.Sleep(300);
                    retorno = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, IdentSyveTix);

                    // Resets the exit signals before polling. A handler setting iOpcaoSelecionada
                    // to non-zero, sRespEntraString to "CANCELAR", or bOperacaoCancelada to true
                    // ends the loop, as does any status other than PENDENTE.
                    iOpcaoSelecionada = 0;
                    modo = ModoOperacao.MODO_ENTRA_STRING;
                    sRespEntraString = "";
                    while (retorno.Status == "PENDENTE"
                        && iOpcaoSelecionada == 0
                        && (sOpcao != "CANCELAR" && bOperacaoCancelada == false))
                    {
                        Util.AdicionaLog("Aguardando Status != PENDENTE ou Cancelar", logaTXT: true);
                        sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "AGUARDANDO PGTO - FRENTE DE CAIXA");
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);

                        retorno = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, IdentSyveTix);

                        // Each round sends a waiting message, queries the status and then sleeps 5
                        // s, so a cancel request can take up to about 5 s plus one service call to
                        // be noticed.
                        Thread.Sleep(5000);

                        sOpcao = sRespEntraString;
                    }

                    // A text or flag cancel removes the charge and aborts with 11. This is checked
                    // before the status, so a cancel that arrives together with a final status
                    // still aborts.
                    if (sOpcao == "CANCELAR" || bOperacaoCancelada)
                    {
                        Util.AdicionaLog("Cancelou exibição do QR Code na Aplicação - ABORTAR");
                        CancelamentoProcessoQrMelnovo(retorno.Codigo.ToString(), cnpjEc, cnpjAutomacao, false);

                        // enviar status 11 ABORTAR via comunic
                        AbortarComunicacaoAplicacao(11);

                        return;
                    }

                    // Option 1 chosen during the wait is treated as a cancel and takes the same
                    // remove-and-abort path.
                    if (iOpcaoSelecionada == 1)
                    {
                        Util.AdicionaLog("Cancelou exibição do QR Code na Aplicação");
                        CancelamentoProcessoQrMelnovo(retorno.Codigo.ToString(), cnpjEc, cnpjAutomacao, false);

                        // enviar status 11 ABORTAR via comunic
                        AbortarComunicacaoAplicacao(11);

                        return;
                    }

                    // Only APROVADO leads to a receipt; any other final status ends in the removal
                    // branch at the end.
                    if (retorno.Status == "APROVADO")
                    {
                        // no processo de emissão do comprovante, se ele estiver aqui, significa q ja foi aprovado
                        emiteComprovante = true;
                    }

                }

                // Mode "3": the code is shown only on the pinpad, and the winQrCode instance
                // drives it, so this loop reads its RetornoStatus and retPinPad instead of
                // querying the service each round.
                if (objCliMC.ExibirQrCode == "3")
                {
                    // Apenas no Pinpad
                    Util.AdicionaLog("Exibir QR Code no Pinpad");
                    Thread.Sleep(300);

                    var sOpcao = "";

                    // A window that failed to start means the pinpad cannot show the code, so the
                    // charge is removed and an abort error is returned.
                    if (!_winQrCode.janelaAtiva)
                    {
                        Util.AdicionaLog("ERRO - não foi possível continuar a instanciar o form do controlador do QR Code");
                        CancelamentoProcessoQrMelnovo(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, false);

                        // so vai ocorrer caso tenha pego a exception do form
                        sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                            "Erro ao gerar QR Code da Transação PIX - não foi possível exibir o QR Code no Pin Pad");
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);

                        return;
                    }

                    // Seeds RetornoStatus once, so the loop condition has a status to test on the
                    // first pass.
                    _winQrCode.RetornoStatus = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, IdentSyveTix);

                    iOpcaoSelecionada = 0;
                    modo = ModoOperacao.MODO_ENTRA_STRING;
                    sRespEntraString = "";
                    // Unlike mode "0", this mode also clears bOperacaoCancelada before waiting, so
                    // a flag left over from an earlier operation does not end the wait at once.
                    bOperacaoCancelada = false;
                    // Polls every 500 ms while the status is PENDENTE, the pinpad reports true in
                    // retPinPad and no cancel signal has arrived.
                    while (_winQrCode?.RetornoStatus.Status == "PENDENTE"
                        && iOpcaoSelecionada == 0
                        && _winQrCode.retPinPad == true
                        && (sOpcao != "CANCELAR" && bOperacaoCancelada == false))
                    {
                        Util.AdicionaLog("Aguardando Status != PENDENTE ou Cancelar", logaTXT: true);
                        sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "AGUARDANDO PAGAMENTO - PINPAD");
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);

                        sOpcao = sRespEntraString;

                        Thread.Sleep(500);
                    }

                    // Any cancel signal clears the pinpad, marks the window cancelled and triggers
                    // its cancellation token. The removal and the abort happen in the
                    // cancelled-window block below.
                    if (iOpcaoSelecionada == 1 || sOpcao == "CANCELAR" || bOperacaoCancelada)
                    {
                        Util.AdicionaLog("Cancelou exibição do QR Code no Pinpad");
                        _winQrCode.LimparTelaPinPad(objCliMC.MensagemPadrao);

                        _winQrCode.cancelado = true;
                        _winQrCode.tokenSource.Cancel();
                    }

                    if (_winQrCode?.RetornoStatus != null)
                    {
                        if (_winQrCode?.RetornoStatus.Status == "APROVADO")
                        {
                            retorno = _winQrCode.RetornoStatus;
                            emiteComprovante = true;
                        }
                    }

                }

                // For the displayed modes, a window flagged cancelled is closed and disposed. Its
                // last status is then used to remove the charge, and the flow aborts with 11.
                if (!_winQrCode.IsDisposed)
                    if (objCliMC.ExibirQrCode != "0")
                        if (_winQrCode.cancelado == true)
                        {
                            retorno = _winQrCode?.RetornoStatus;
                            _winQrCode.FecharJanela();
                            _winQrCode.Dispose();

                            Util.AdicionaLog("CancelamentoProcessoQrMelnovo: exibição do Qr Code encerrada e sem retorno por txt");

                            CancelamentoProcessoQrMelnovo(retorno.Codigo.ToString(), cnpjEc, cnpjAutomacao, false);

                            AbortarComunicacaoAplicacao(11);

                            return;
                        }


                Util.AdicionaLog($"VendeCarteiraDigital({operacao})", logaTXT: true);

                // On approval, the receipt is sent as the final Retorno message. In pay mode, a
                // background status check is also started first.
                if (emiteComprovante)
                {
                    // iniciar uma thread para validar o status da transação em segundo plano

                    if (IsMelnovoPay)
                    {
                        MelnovoApi.ExecutarSegundoPlano("vendasqrcode", "SetVendaQrCodeVerificaStatus", cnpjEc, IdentSyveTix);
                    }

                    var comp = GerarComprovanteQrMelnovo(retorno);

                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, comp);
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);

                    // intervalo para o getstatus
                    Thread.Sleep(250);

                    return;
                }
                else
                {
                    // Anything short of an approved receipt removes the charge without a message
                    // of its own.
                    Util.AdicionaLog("CancelamentoProcessoQrMelnovo: !emiteComprovante");
                    CancelamentoProcessoQrMelnovo(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, false);

                    return;
                }
            }

            // Reached only when the sale request came back with error text.
            Util.AdicionaLog("ERRO - " + venda.Erro, logaTXT: true);
            sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao gerar QR Code da Transação PIX -  " + venda.Erro);
            RetornaComunicacaoAplicacao(sRetornoAplicacao);

        }

        /// <summary>
        /// Asks the service to remove a charge and replies according to the status text it returns.
        /// The second and third parameters receive the caller's cnpjEc and cnpjAutomacao, in that
        /// order. retMsg only silences the success and failure replies: a charge found to be
        /// approved still produces a receipt.
        /// </summary>
        private void CancelamentoProcessoQrMelnovo(string Codigo, string Cnpj, string CnpjEc, bool retMsg = true)
        {
            Util.AdicionaLog("Entrou - CancelamentoProcessoQrMelnovo()", logaTXT: true);
            // Tells the application the removal is in progress before the blocking service call.
            var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "REMOVENDO TRANSACAO PIX");
            RetornaComunicacaoAplicacao(sRetornoAplicacao);

            var strRetorno = SyveTix.Classes.QrMelnovo.RemoveVendaQrCode(Codigo, Cnpj, CnpjEc, IdentSyveTix);
            // The reply is matched as raw text: "status: 86" is handled as removed, "status: 00"
            // as already approved, and anything else as an error.
            if (strRetorno.Contains("status: 86"))
            {
                Util.AdicionaLog("Retorno Status 86", logaTXT: true);

                if (retMsg)
                {
                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, $"TRANSAÇÃO NSU={Codigo} CANCELADA COM SUCESSO");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                }
            }
            else
            {
                // The removal found a paid charge, so the current status is fetched and a receipt
                // is sent instead. Callers that abort afterwards therefore send the receipt first
                // and then the abort.
                if (strRetorno.Contains("status: 00"))
                {
                    Util.AdicionaLog("Retorno Status 00 - A Transação está aprovada");
                    RetornoTransacaoQrCode retorno = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(Codigo, Cnpj, CnpjEc, IdentSyveTix);

                    if (IsMelnovoPay)
                    {
                        MelnovoApi.ExecutarSegundoPlano("vendasqrcode", "SetVendaQrCodeVerificaStatus", Cnpj, IdentSyveTix);
                    }

                    var strRetornoComp = GerarComprovanteQrMelnovo(retorno);

                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, strRetornoComp);
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);

                    // intervalo para o getstatus
                    Thread.Sleep(300);

                    return;
                }
                else
                {
                    Util.AdicionaLog("ERRO - " + strRetorno, logaTXT: true);

                    // The error text is sent only when retMsg is true; a null reply becomes an
                    // empty message.
                    if(retMsg)
                    {
                    sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                        strRetorno ?? "");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    }
                }

            }

        }

        /// <summary>
        /// Gera comprovante em TXT para ser impresso pela automação
        /// </summary>
        /// <param name="Transacao"></param>
        /// <returns></returns>
        private string GerarComprovanteQrMelnovo(RetornoTransacaoQrCode Transacao, bool IsReimpressao = false)
        {
            Util.AdicionaLog("GerarComprovanteQrMelnovo()", logaTXT: true);
            Retorno objRetorno = new Retorno();

            // The current culture's decimal separator decides the value format. With ".", a
            // service value of "10,50" is written as "10.50"; with "," it is left as is.
            var sSeparador = CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            Util.AdicionaLog("**** Separador de Decimal: " + sSeparador + " ****", logaTXT: true);

            objRetorno.cnpj = objParametro.EmpresaSelecionada;
            objRetorno.valor = Convert.ToDecimal(Transacao.Valor);
            objRetorno.autorizacao = Transacao.CodigoAutorizacao;
           
            StringBuilder sb = new StringBuilder();
            sb.Append($"CAMPO0160={objParametro.Cupom}¬");
            if (sSeparador == ".")
                sb.Append($"CAMPO0002={Transacao.Valor.Replace(',', '.')}¬");
            else
                sb.Append($"CAMPO0002={Transacao.Valor}¬");
            sb.Append($"CAMPO0132=000¬");
            sb.Append($"CAMPO0131=000¬");
            sb.Append($"CAMPO0133={Transacao.Codigo}¬");
            sb.Append($"CAMPO0135={Transacao.CodigoAutorizacao}¬");
            sb.Append($"CAMPO0505=1¬");
            sb.Append($"CAMPO0504=0.00¬");
            sb.Append($"CAMPO0136=000000xxxxxx0000¬");
            sb.Append($"CAMPO1190=0000¬");
            sb.Append($"CAMPO0950={Transacao.CnpjIntegrador}¬");
            sb.Append($"CAMPO1003=SEM NOME¬");
            sb.Append($"CAMPO0134={Transacao.Codigo}¬");
            sb.Append($"CAMPO0513=00/00¬");

            string strComp = string.Empty;
            string st = string.Empty;

            // The header depends on status: APROVADO gives a sale title and CANCELADA or DESFEITA
            // a cancellation title. Any other status leaves it empty, so an empty centred line is
            // added.
            if (Transacao.Status == "APROVADO")
                st = "VENDA PIX|";
            if (Transacao.Status == "CANCELADA" || Transacao.Status == "DESFEITA")
                st = "CANCELAMENTO PIX|";

            // The banners are centred with their trailing '|' included, so each becomes its own
            // receipt line.
            if (IsReimpressao)
                strComp += Util.CenterString("*** REIMPRESSÃO ***|");

            if(IsMelnovoPay)
                strComp += Util.CenterString("MELNOVO PAY|");

            strComp += Util.CenterString(st);
            strComp += "  |";
            strComp += sRazao.ToUpper() + "|";
            strComp += "  |";
            strComp += "DATA: " + Transacao.DataHora + "|";
            strComp += "AUT: " + Transacao.CodigoAutorizacao + "|";
            strComp += $"NSU: {Transacao.Codigo}|";
            // The payment id follows a separator, so it prints on the line after its label.
            strComp += "ID PGTO: |" + Transacao.PagamentoId + "|";
            if (sSeparador == ".")
                strComp += "VALOR TOTAL: R$ " + Transacao.Valor.Replace(',', '.') + "|";
            else
                strComp += "VALOR TOTAL: R$ " + Transacao.Valor + "|";
            strComp += "  |";
            strComp += $"CUPOM FISCAL: {objParametro.Cupom}        PDV: {objParametro.Pdv}|";
            strComp += "CNPJ EMITENTE: " + Util.FormataCnpj(objParametro.EmpresaSelecionada) + "|";
            strComp += DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + "|";
            // The last receipt entry is the literal CORTAR with no separator after it.
            strComp += "CORTAR";

            sb.Append($"CAMPO122=" + strComp + "¬");

            sb.Append("CAMPO2620=" + Transacao.PagamentoId + "¬");
            sb.Append("CAMPO0121=" + GerarComprovRedQrMelnovo(Transacao));

            // Logs the receipt with each '|' turned into a newline, so it reads as printed.
            Util.AdicionaLog("\n" + strComp.Replace("|", "\n"), logaTXT: true);

            // Every receipt, whether for a sale or a cancellation, becomes the last transaction
            // checked by VerificaUltimaVendaQrMelnovo.
            GravarUltimaVendaQrMelnovo(Transacao.Codigo.ToString());

            // A null Transacao or a value that Convert.ToDecimal cannot parse throws before this
            // point, and nothing here catches it.
            return sb.ToString();
        }

        /// <summary>
        /// Gera comprovante Reduzido em TXT para ser impresso pela automação
        /// </summary>
        /// <param name="Transacao"></param>
        /// <returns></returns>
        private string GerarComprovRedQrMelnovo(RetornoTransacaoQrCode Transacao)
        {
            StringBuilder sb = new StringBuilder();

            if (Transacao.Status == "APROVADO")
                sb.Append("VENDA PIX   " + Transacao.DataHora + "|");
            if (Transacao.Status == "CANCELADA" || Transacao.Status == "DESFEITA")
                sb.Append("CANCELAMENTO PIX    " + Transacao.DataHora + "|");

            sb.Append($"NSU: {Transacao.Codigo}    AUT: {Transacao.CodigoAutorizacao}|");
            sb.Append("VALOR: R$ " + Transacao.Valor + "|");
            sb.Append("ID: " + Transacao.PagamentoId + "|");
            sb.Append($"CUPOM FISCAL: {objParametro.Cupom}      PDV: {objParametro.Pdv}|");
            // The last line has no '|' after it, and the caller appends this string last without a
            // closing '¬'.
            sb.Append("CNPJ EMITENTE: " + Util.FormataCnpj(objParametro.EmpresaSelecionada));

            return sb.ToString();
        }

        /// <summary>
        /// Verifica se o QrMelnovo já foi configurado
        /// </summary>
        /// <returns></returns>
        private bool IsQrMelnovoConfigurado()
        {
            Util.AdicionaLog("IsQrMelnovoConfigurado()", logaTXT: true);
            string strFileConf = AppDomain.CurrentDomain.BaseDirectory + @"\" + "InitializedQRMelnovo.dat";
            if (File.Exists(strFileConf))
            {
                return true;
            }
            return false;
        }

        #endregion CARTEIRA DIGITAL QRCODE

        #region CANCELAR VENDA QRCODE MELNOVO

        /// <summary>
        /// Cancels a charge by NSU outside pay mode. It waits up to a bounded time for a cancelled
        /// status and answers with a cancellation receipt or an error.
        /// </summary>
        private void CancelarVendaCarteiraDigital()
        {
            Util.AdicionaLog("CancelarVendaCarteiraDigital()", null, false, true);
            Util.AdicionaLog("CancelarVendaCarteiraDigital()", logaTXT: true);

            RetornoTransacaoQrCode retorno = null;

            string cnpjEc = objParametro.EmpresaSelecionada;
            string cnpjAutomacao = "";

            string sNsu = objParametro.Nsu.ToString();

            string strRetorno = "";
            var err = string.Empty;
            int i = 0;

            // In pay mode, cancelling is refused at once, and the refusal is sent as a normal
            // Retorno message rather than an error.
            if(IsMelnovoPay)
            {
                Util.AdicionaLog("Pix Melnovo Pay", logaTXT: true);
                strRetorno = "Por questões de segurança as transações Pix não podem ser canceladas";
                strRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, strRetorno);
                RetornaComunicacaoAplicacao(strRetorno);

                return;
            }

            // Uses the request's company as cnpjEc with an empty cnpjAutomacao, since the pay-mode
            // swap done elsewhere does not apply here.
            retorno = SyveTix.Classes.QrMelnovo.CancelaVendaQrCode(sNsu, cnpjEc, cnpjAutomacao, IdentSyveTix);

            if (retorno == null)
            {
                Util.AdicionaLog("ERRO - Retorno NULL", logaTXT: true);
                strRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao realizar o estorno da transação");
                RetornaComunicacaoAplicacao(strRetorno);
                return;
            }

            if (string.IsNullOrWhiteSpace(retorno.Erro))
            {
                Util.AdicionaLog("Retorno sem erros", logaTXT: true);

                // CANCELADA and DESFEITA both count as cancelled, and either one produces the
                // cancellation receipt at once.
                if (retorno.Status == "CANCELADA" || retorno.Status == "DESFEITA")
                {
                    if (IsMelnovoPay)
                    {
                        MelnovoApi.ExecutarSegundoPlano("vendasqrcode", "SetVendaQrCodeVerificaStatus",cnpjEc, IdentSyveTix);
                    }

                    strRetorno = GerarComprovanteQrMelnovo(retorno);

                    strRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, strRetorno);
                    RetornaComunicacaoAplicacao(strRetorno);

                    // intervalo para o getstatus
                    Thread.Sleep(250);
                }
                else
                {
                    // i starts at 0 and the loop runs while i <= 30, so there are at most 31
                    // status queries, each followed by 3 s of sleep, roughly 93 s before giving
                    // up.
                    while(retorno.Status != "CANCELADA" && retorno.Status != "DESFEITA" && i <= 30)
                    {
                        Util.AdicionaLog("Aguardando Retornar o Status CANCELADA", logaTXT: true);
                        retorno = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(sNsu, cnpjEc, cnpjAutomacao, IdentSyveTix);

                        Thread.Sleep(3000);

                        i++;
                    } 
                    
                    if(retorno.Status == "CANCELADA" || retorno.Status == "DESFEITA")
                    {
                        if (IsMelnovoPay)
                        {
                            MelnovoApi.ExecutarSegundoPlano("vendasqrcode", "SetVendaQrCodeVerificaStatus", cnpjEc, IdentSyveTix);
                        }

                        strRetorno = GerarComprovanteQrMelnovo(retorno);

                        strRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, strRetorno);
                        RetornaComunicacaoAplicacao(strRetorno);

                        // intervalo para o getstatus
                        Thread.Sleep(250);
                    }
                    else
                    {
                        Util.AdicionaLog("Excedeu o numero de verificações do status da transacao apos realizar o cancelamento");

                        strRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                            "Nao foi Possivel Identificar se a transacao foi cancelada, Tente novamente");
                        RetornaComunicacaoAplicacao(strRetorno);

                    }

                }

            }
            else
            {
                Util.AdicionaLog("ERRO - " + retorno.Erro, logaTXT: true);

                // A null-reference message from the service, matched in lower case, is replaced
                // with a hint to check the parameters; any other error text is passed through.
                if (retorno.Erro.ToLower().Contains("referência de objeto não definida"))
                {
                    Util.AdicionaLog("Alterada Mensagem de Erro");
                    err = "Verifique os Parâmetros enviados para realizar o Cancelamento";
                }
                else
                {
                    err = retorno.Erro;
                }

                strRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                    "Erro ao Cancelar Venda PIX - " + err);
                RetornaComunicacaoAplicacao(strRetorno);
            }
        }

        /// <summary>
        /// Grava o codigo Nsu para identificar a ultima consulta em QrMelnovo
        /// </summary>
        /// <param name="sNsu"></param>
        private void GravarUltimaVendaQrMelnovo(string sNsu)
        {
            string strFileUltimoId = AppDomain.CurrentDomain.BaseDirectory + "ultimo_qrmelnovo.txt";
            try
            {
                if (File.Exists(strFileUltimoId))
                {
                    // Deleted first so the new StreamWriter always starts from an empty file.
                    File.Delete(strFileUltimoId);
                }

                StreamWriter sw = new StreamWriter(strFileUltimoId);
                sw.WriteLine(sNsu);
                sw.Close();
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("GravarUltimaVendaQrMelnovo(" + sNsu + ") -> ERRO: " + ex.Message, null, false, true);
                Util.AdicionaLog("GravarUltimaVendaQrMelnovo(" + sNsu + ")) -> ERRO: " + ex.Message, ex.StackTrace,
                    true);
            }
        }

        /// <summary>
        /// Verifica se o codigo do Nsu informado é da ultima transacao em QrMelnovo 
        /// </summary>
        /// <param name="sNsu"></param>
        /// <returns></returns>
        private bool VerificaUltimaVendaQrMelnovo(string sNsu, bool isConfirm = false)
        {
            Util.AdicionaLog("VerificaUltimaVendaQrMelnovo(" + sNsu + ") - Entrou");
            string sNsuTemp = string.Empty;
            string strFileUltimoId = AppDomain.CurrentDomain.BaseDirectory + "ultimo_qrmelnovo.txt";
            try
            {
                if (File.Exists(strFileUltimoId))
                {
                    StreamReader sr = new StreamReader(strFileUltimoId);
                    sNsuTemp = sr.ReadLine();
                    sr.Close();

                    if (sNsuTemp == sNsu)
                    {
                        Util.AdicionaLog("VerificaUltimaVendaQrMelnovo() - Saida: True");
                        return true;
                    }
                    else
                    {
                        Util.AdicionaLog("VerificaUltimaVendaQrMelnovo() - Saida: False");
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("VerificaUltimaVendaQrMelnovo(" + sNsu + ") -> ERRO: " + ex.Message, null, false, true);
                Util.AdicionaLog("VerificaUltimaVendaQrMelnovo(" + sNsu + ")) -> ERRO: " + ex.Message, ex.StackTrace,
                    true);
                return false;
            }

            return false;
        }
        #endregion CANCELAR VENDA QRCODE MELNOVO

        #region REMOVER VENDA QRCODE MELNOVO

        /// <summary>
        /// Removes a charge by NSU and reports the outcome with the status read back after the
        /// removal attempt.
        /// </summary>
        private void RemoverVendaCarteiraDigital()
        {
            Util.AdicionaLog("RemoverVendaCarteiraDigital()", null, false, true);
            Util.AdicionaLog("RemoverVendaCarteiraDigital()", logaTXT: true);

            RetornoTransacaoQrCode retorno = null;

            string cnpjEc = objParametro.EmpresaSelecionada;
            string cnpjAutomacao = "";
            string nsu = objParametro.Nsu.ToString();
            
            // Pay mode swaps the CNPJs in the same way as the sale, so the removal targets the
            // charge under the identity it was issued with.
            if (IsMelnovoPay)
            {
                cnpjEc = sCnpjMelnovoPay;
                cnpjAutomacao = objParametro.EmpresaSelecionada;
            }

            string strRetorno = SyveTix.Classes.QrMelnovo.RemoveVendaQrCode(nsu, cnpjEc, cnpjAutomacao, IdentSyveTix);

            // The status is read after the removal, so the STATUS reported below is the state the
            // charge is left in.
            retorno = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(nsu, cnpjEc, cnpjAutomacao, IdentSyveTix);

            // A reply mentioning "diferente de aguardando" (matched in lower case) means the
            // charge was not waiting, so the error quotes its current status.
            if (strRetorno.ToLower().Contains("diferente de aguardando"))
            {
                Util.AdicionaLog("ERRO - " + strRetorno, logaTXT: true);

                var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                    "NÃO FOI POSSÍVEL REMOVER, TRANSAÇÃO COM STATUS " + retorno.Status );
                RetornaComunicacaoAplicacao(sRetornoAplicacao);
                return;
            }

            // "status: 86" is reported as STATUS=REMOVIDA with the NSU and value taken from the
            // status query.
            if (strRetorno.Contains("status: 86"))
            {
                Util.AdicionaLog("Retorno Status 86", logaTXT: true);

                var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno,
                        $"NSU={retorno.Codigo}|VALOR={retorno.Valor}|STATUS=REMOVIDA" );
                RetornaComunicacaoAplicacao(sRetornoAplicacao);
            }
            else
            {
                Util.AdicionaLog("ERRO - " + retorno.Erro, logaTXT: true);

                var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                    "Erro ao Remover Venda PIX - " + strRetorno);
                RetornaComunicacaoAplicacao(sRetornoAplicacao);
            }
        }

        #endregion REMOVER VENDA QRCODE MELNOVO

        #region STATUS VENDA QRCODE MELNOVO

        /// <summary>
        /// Queries a charge by NSU and replies NSU|VALOR|STATUS. It uses the same pay-mode CNPJ
        /// swap as the sale and passes null and true where the other calls pass IdentSyveTix.
        /// </summary>
        private void StatusVendaCarteiraDigital()
        {
            Util.AdicionaLog("StatusVendaCarteiraDigital()", null, false, true);
            Util.AdicionaLog("StatusVendaCarteiraDigital()", logaTXT: true);

            RetornoTransacaoQrCode retorno = null;

            string cnpjEc = objParametro.EmpresaSelecionada;
            string cnpjAutomacao = "";
            string nsu = objParametro.Nsu.ToString();

            if (IsMelnovoPay)
            {
                cnpjEc = sCnpjMelnovoPay;
                cnpjAutomacao = objParametro.EmpresaSelecionada;
            }

            retorno = SyveTix.Classes.QrMelnovo.StatusVendaQrCode(nsu, cnpjEc, cnpjAutomacao, null, true);

            if (string.IsNullOrWhiteSpace(retorno.Erro))
            {
                Util.AdicionaLog("StatusVendaCarteiraDigital() - Retorno sem erros", logaTXT: true);

                var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno,
                    $"NSU={retorno.Codigo}|VALOR={retorno.Valor}|STATUS={retorno.Status}");
                RetornaComunicacaoAplicacao(sRetornoAplicacao);

            }
            else
            {
                Util.AdicionaLog("ERRO - " + retorno.Erro, logaTXT: true);

                // The error reply embeds the string form of the whole retorno object, while only
                // the log line uses retorno.Erro.
                var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar,
                    $"Erro ao Verificar Status da Transação - {retorno}");
                RetornaComunicacaoAplicacao(sRetornoAplicacao);
            }
        }

        #endregion STATUS VENDA QRCODE MELNOVO

    }
}
