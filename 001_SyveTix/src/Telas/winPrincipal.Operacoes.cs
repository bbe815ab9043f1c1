/*
 * Drives the terminal-side payment operations for the main form in a windowless mode, where every
 * prompt and result is sent back to the calling application instead of being shown on screen.
 * Card, voucher and QR sales, cancellations, administrative functions and reprints each follow the
 * same flow: switch TEFd to windowless mode, run the transaction, call AbortarComunicacaoAplicacao
 * with its return code, then either call FinalizaTransacao or mark the operation as cancelled.
 * Sales store their control number in the file at sCaminho, and ConfirmarVenda later reads it back
 * to confirm. The wallet QR methods register the store and the till once each, using marker files,
 * and they can replace the company CNPJ when IsMelnovoPay is set. VerificaMelnovoPay gates the
 * wallet operations and loads LstParametrosEspeciais.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SyveTix.Classes;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Threading;
using System.Net.NetworkInformation;
using System.Diagnostics;
using System.Globalization;

namespace SyveTix.Telas
{
    public partial class winPrincipal : Form, IGerenciadorSemTelas
    {
        #region Métodos Pay
        /// <summary>
        /// Registers the store with QrMelnovo once per installation. It returns "OK" on success or
        /// when the marker file already exists, "Cadastre o Caixa" when the service reports the
        /// external id as already assigned, and otherwise the service error text or the exception
        /// message.
        /// </summary>
        private string CadastrarLoja(string CarteiraDigital)
        {
            Util.AdicionaLog($"CadastrarLoja()", null, false, true);
            Util.AdicionaLog("CadastrarLoja()");

            string CnpjCompleto = objParametro.EmpresaSelecionada;
            string Caixa = objParametro.Pdv;
            string Lat = "-22.1276";
            string Lon = "-51.3856";
            string Cnpj = Util.SoNumeros(CnpjCompleto);
            string NomeFantasia = $"CAIXA { Caixa} | {CnpjCompleto}";
            string CodigoUnico = $"{Caixa}{CnpjCompleto}";

            // Opening hours are sent as one string of DAY|open|close segments, each ending with
            // '¬'. The SEXTA segment carries two intervals. No segment is built for Sunday.
            string Horarios = $"SEGUNDA|08:00|18:00¬";
            Horarios += $"TERÇA|08:00|18:00¬";
            Horarios += $"QUARTA|08:00|18:00¬";
            Horarios += $"QUINTA|08:00|18:00¬";
            Horarios += $"SEXTA|08:00|12:00|14:00|18:00¬";
            Horarios += $"SABADO|08:00|18:00¬";

            // This override runs after Cnpj, NomeFantasia and CodigoUnico were computed, so those
            // values still come from EmpresaSelecionada, while the replaced CnpjCompleto is what
            // goes to QrMelnovo.CadastrarLoja.
            if (IsMelnovoPay)
                CnpjCompleto = sCnpjMelnovoPay;

            try
            {
                // The marker file short-circuits the remote call. It is written only after a
                // successful registration, so any failed attempt is retried on the next call.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat"))
                {
                    return "OK";
                }

                var result = QrMelnovo.CadastrarLoja(CnpjCompleto, Cnpj, CarteiraDigital, Lat, Lon, Horarios, IdentSyveTix);

                // Any reply containing "[ERRO]" counts as a failure. The one message matched
                // case-insensitively is turned into a prompt to register the till, and no marker
                // is written in that case.
                if (result.Contains("[ERRO]"))
                {
                    if (!result.ToLower().Contains("external_id is already assigned to this user"))
                        return result;
                    else
                        return "Cadastre o Caixa";
                }

                // Disposing the FileStream returned by File.Create releases the handle before
                // AppendAllText reopens the same file to write the timestamped success line.
                File.Create(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat").Dispose();
                File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat", $"QR Melnovo Inicializado com Sucesso - {DateTime.Now}");

                return "OK";
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - CadastrarLoja() - " + ex.Message, null, false);
                Util.AdicionaLog(ex.StackTrace ?? "");
                return ex.Message;
            }
        }
        /// <summary>
        /// Registers the till (point of sale) once, guarded by its own marker file. It accepts only
        /// one wallet identifier. A reply saying the point of sale already exists is reported as
        /// "OK" but leaves the marker unwritten, so the service is queried again next time.
        /// </summary>
        private string CadastrarCaixa(string CarteiraDigital)
        {
            Util.AdicionaLog($"CadastrarCaixa()", null, false, true);
            Util.AdicionaLog("CadastrarCaixa()");

            string CnpjCompleto = objParametro.EmpresaSelecionada;
            string Caixa = objParametro.Pdv;
            // LojaId is whatever Util.SoNumeros returns for the company value, from index 8
            // onward. This line sits outside the try, so an exception from it reaches the caller
            // instead of being returned as a message.
            string LojaId = Util.SoNumeros(CnpjCompleto).Substring(8);
            string Nome = "CAIXA " + Caixa + " | " + CnpjCompleto;
            string codigo = Caixa + CnpjCompleto;

            if (IsMelnovoPay)
                CnpjCompleto = sCnpjMelnovoPay;

            try
            {
                // The wallet check happens before the marker-file check, so a wrong wallet is
                // rejected even on an installation that is already registered.
                if (CarteiraDigital != "MERCADOPAGO")
                {
                    Util.AdicionaLog("ERRO - CadastrarCaixa() Carteira digital incorreta: " + CarteiraDigital, null, false);
                    return "ERRO - A Carteira digital informada deve ser MERCADOPAGO";
                }

                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat"))
                {
                    return "OK";
                }

                var result = QrMelnovo.CadastrarCaixa(CnpjCompleto, LojaId, CarteiraDigital, Nome, codigo, IdentSyveTix);

                // When the error reply is not the "already exists" message, it is returned
                // unchanged. When it is, control falls through to the final "OK" without creating
                // the marker.
                if (result.Contains("[ERRO]"))
                {
                    if (!result.ToLower().Contains("point of sale with corresponding user and id exists"))
                        return result;
                }
                else
                {
                    File.Create(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat").Dispose();
                    File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat", $"Caixa Cadastrado com Sucesso - {DateTime.Now}");
                }

                return "OK";
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - CadastrarCaixa() - " + ex.Message, null, false);
                Util.AdicionaLog(ex.StackTrace ?? "");
                return ex.Message;
            }
        }
        /// <summary>
        /// Reprints the receipt of a wallet/QR transaction identified by objParametro.Nsu. It asks
        /// QrMelnovo for the sale status and, if no error comes back, builds the receipt and sends
        /// it to the application as a Retorno message. Otherwise it sends an ErroDisplay message
        /// and aborts the communication.
        /// </summary>
        private void ReimpressaoCarteiraDigital()
        {
            Util.AdicionaLog("ReimpressaoCarteiraDigital()");

            RetornoTransacaoQrCode retorno = null;
            string sRetornoMensagemTransacaoQrMelnovo = string.Empty;
            string cnpjEc = objParametro.EmpresaSelecionada;
            string cnpjAutomacao = "";
            string sNsu = objParametro.Nsu.ToString();

            // In the IsMelnovoPay case the two CNPJs swap roles: the fixed sCnpjMelnovoPay becomes
            // the establishment and the selected company is passed as the automation CNPJ.
            // Otherwise the automation CNPJ stays empty.
            if (IsMelnovoPay)
            {
                cnpjEc = sCnpjMelnovoPay;
                cnpjAutomacao = objParametro.EmpresaSelecionada;
            }

            retorno = QrMelnovo.StatusVendaQrCode(sNsu, cnpjEc, cnpjAutomacao, IdentSyveTix, true);

            // An empty or whitespace Erro is the only success signal checked here. The receipt
            // text passes through RetornaMensagemAplicacaoSemTela before it is sent.
            if (string.IsNullOrWhiteSpace(retorno.Erro))
            {
                sRetornoMensagemTransacaoQrMelnovo = GerarComprovanteQrMelnovo(retorno, true);
                sRetornoMensagemTransacaoQrMelnovo = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, sRetornoMensagemTransacaoQrMelnovo ?? "");
                RetornaComunicacaoAplicacao(sRetornoMensagemTransacaoQrMelnovo);
                Thread.Sleep(250);
            }
            else
            {
                Util.AdicionaLog("ERRO - " + retorno.Erro, null, false);
                sRetornoMensagemTransacaoQrMelnovo = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, $"Erro ao Realizar Reimpressão da Transação - {retorno.Erro}");
                RetornaComunicacaoAplicacao(sRetornoMensagemTransacaoQrMelnovo);
                // Unlike the success branch, the error branch ends the exchange with the
                // application through AbortarComunicacaoAplicacao(11) after the error message is
                // sent.
                AbortarComunicacaoAplicacao(11);
            }
        }
        /// <summary>
        /// Returns true only when the operation belongs to the wallet/PIX family and
        /// ConsultaContratoAtivo reports "OK" in its error output, compared case-insensitively.
        /// Along the way it may send an abort message and set blnMatarExecucaoSemExibicao, and on
        /// every path past the first two checks it fills LstParametrosEspeciais.
        /// </summary>
        private bool VerificaMelnovoPay()
        {
            Util.AdicionaLog("VerificaMelnovoPay()");

            string CNPJ = objParametro.EmpresaSelecionada;

            //QR CODE MELNOVO
            if (objParametro.EmpresaSelecionada == "60177876000130" && !File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\melnovopay.tef"))
            {
                return false;
            }
            else if (objParametro.Operacao != enOperacao.PIX && objParametro.Operacao != enOperacao.CarteiraDigital && objParametro.Operacao != enOperacao.CancelarVendaCarteira && objParametro.Operacao != enOperacao.StatusVendaCarteira && objParametro.Operacao != enOperacao.RemoverVendaCarteira && objParametro.Operacao != enOperacao.ReimpressaoCarteiraDigital)
            {
                return false;
            }
            else
            {
                string sCotaQrCode = string.Empty;
                string erro = string.Empty;
                // The lookup reports through three out values. Only existe and erro are used
                // below; sCotaQrCode is discarded.
                ConsultaContratoAtivo("91", out sCotaQrCode, out bool existe, out erro);

                if (existe)
                {
                    // When existe is true, five of the six operations are aborted with an error
                    // sent to the application. ReimpressaoCarteiraDigital is not in this list, so
                    // a reprint continues to the checks below.
                    if (objParametro.Operacao == enOperacao.PIX || objParametro.Operacao == enOperacao.CarteiraDigital || objParametro.Operacao == enOperacao.CancelarVendaCarteira || objParametro.Operacao == enOperacao.StatusVendaCarteira || objParametro.Operacao == enOperacao.RemoverVendaCarteira)
                    {
                        Util.AdicionaLog("Erro Ao Verificar se tem o produto PIX Melnovo Pay", null, false);
                        var errorView = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao Verificar Informações da Empresa");
                        RetornaComunicacaoAplicacao(errorView);
                        blnMatarExecucaoSemExibicao = true;
                        return false;
                    }
                }

                // The special parameters are loaded before the final "OK" test, so they are filled
                // even when this method then returns false.
                VerificarParametrosEspeciais();

                if (erro.ToUpper() == "OK")
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Loads key/value pairs for the selected company from MelnovoApi.GetParametrosEspeciais.
        /// Pairs are separated by '|' and key from value by '¬'; for example "A¬1|B¬2|C" adds (A,1)
        /// and (B,2) and skips "C". Entries are appended without clearing the list first, so
        /// repeated calls add duplicates. Any exception is logged and swallowed, and pairs added
        /// before it stay in the list.
        /// </summary>
        private void VerificarParametrosEspeciais()
        {
            try
            {
                string retorno = MelnovoApi.GetParametrosEspeciais(objParametro.EmpresaSelecionada);

                if (!string.IsNullOrWhiteSpace(retorno))
                {
                    string[] split = retorno.Split('|');

                    foreach (string item in split)
                    {
                        string[] kvp = item.Split('¬');

                        if (kvp.Length == 2)
                            LstParametrosEspeciais.Add(new KeyValuePair<string, string>(kvp[0], kvp[1]));
                    }
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro - VerificarParametrosEspeciais(): " + ex.Message, ex.StackTrace, false);
            }
        }

        #endregion

        #region Métodos não Utilizados
        /// <summary>
        /// Part of the windowless manager contract. The incoming text is only logged; the reply
        /// sent back is a Mensagem built without it.
        /// </summary>
        public void RetornaComunicacao(string sMensagem)
        {
            Util.AdicionaLog("ENVIADO -> " + sMensagem + " - Retorna Comunicação", null, true);
            var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem);
            RetornaComunicacaoAplicacao(sRetornoAplicacao);

        }

        #endregion 

        #region Métodos Internos
        /// <summary>
        /// Runs a QR code sale through TEFd. The control number is saved to sCaminho only on
        /// success, so a later ConfirmarVenda called without a number can pick it up.
        /// </summary>
        private void VendeQrCode()
        {
            int iNumeroControleRet = 0;
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            // Deleting the previous control-number file first ensures that a failed sale cannot
            // leave an older number behind for ConfirmarVenda to confirm.
            if (File.Exists(sCaminho))
            {
                File.Delete(sCaminho);
            }
            string serial = "0100000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
            int retorno = 0;

            // The return code of the identification call is overwritten by the next line and never
            // checked.
            retorno = TEFd.IdentificacaoAutomacaoComercial("TEFExpress", "1.0", serial);

            retorno = TEFd.TransacaoQRCode(objParametro.Valor, (int)objParametro.Cupom, out iNumeroControleRet, ref serial);

            // AbortarComunicacaoAplicacao receives the return code on both success and failure,
            // before the branch below runs.
            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
            {
                File.WriteAllText(sCaminho, iNumeroControleRet.ToString());
                bOperacaoCancelada = false;

                FinalizaTransacao(iNumeroControleRet);
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            // Every sale, cancellation and admin path ends with the same optional PDV registration
            // step, whatever the outcome.
            if (bCadastrarPdv)
                CadastraPdv(false);

        }
        /// <summary>
        /// Runs a full debit sale. Network response data is first gathered by
        /// RetornaDadosTransacoesCompleta and then passed to TEFd along with an identification
        /// string chosen per network.
        /// </summary>
        private void VendeDebitoCompleto()
        {
            Util.AdicionaLog("VendeDebitoCompleto()", null, false, true);

            int iNumeroControleRet = 0;
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            if (File.Exists(sCaminho))
                File.Delete(sCaminho);

            string sRspRedeAutorizadora = string.Empty;
            int iRspHostCodigoResposta = 0;
            int iRspRedeCodigoResposta = 0;
            DateTime dtRspHoraTransacao = DateTime.MinValue;
            decimal dRspValorTransacao = 0;
            string sRspRedeAutorizadoraCliente = string.Empty;

            // The "DEBITO" call fills the six ref values, which are passed straight into
            // TransacaoCartaoDebitoCompleta below.
            RetornaDadosTransacoesCompleta("DEBITO", ref sRspRedeAutorizadora, ref iRspHostCodigoResposta, ref iRspRedeCodigoResposta, ref dtRspHoraTransacao, ref dRspValorTransacao, ref sRspRedeAutorizadoraCliente);

            string sidenVenda = string.Empty;

            // Only two network names select an identification string. Any other value, including
            // empty, leaves sidenVenda empty.
            switch (sRspRedeAutorizadoraCliente)
            {
                case "QUALIDADE":
                    {
                        sidenVenda = "000000000000000000000000000003000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
                        break;
                    }
                case "METTACARD":
                    {
                        sidenVenda = "000000000000000000000000000004000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";
                        break;
                    }
            }

            int retorno = TEFd.TransacaoCartaoDebitoCompleta(objParametro.Valor, (int)objParametro.Cupom, out iNumeroControleRet, sRspRedeAutorizadora, iRspHostCodigoResposta, iRspRedeCodigoResposta, dtRspHoraTransacao, 0, dRspValorTransacao, true, ref sidenVenda);

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
            {
                File.WriteAllText(sCaminho, iNumeroControleRet.ToString());
                bOperacaoCancelada = false;

                FinalizaTransacao(iNumeroControleRet);
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            if (bCadastrarPdv)
                CadastraPdv(false);
        }
        /// <summary>
        /// Voucher sale following the same flow as the other sales: clear sCaminho, run, abort with
        /// the code, and on success write the control number and finalize.
        /// </summary>
        private void VendeVoucher()
        {
            Util.AdicionaLog("VendeVoucher()", null, false, true);

            int iNumeroControleRet = 0;
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            if (File.Exists(sCaminho))
            {
                File.Delete(sCaminho);
            }

            // Cupom is passed here without the int cast used by the QR and debit calls.
            int retorno = TEFd.TransacaoCartaoVoucher(objParametro.Valor, objParametro.Cupom, out iNumeroControleRet);

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
            {
                File.WriteAllText(sCaminho, iNumeroControleRet.ToString());
                bOperacaoCancelada = false;

                FinalizaTransacao(iNumeroControleRet);
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            if (bCadastrarPdv)
                CadastraPdv(false);
        }
        /// <summary>
        /// Cancels a prior payment identified by objParametro.Nsu and Valor. In hidden mode,
        /// missing values are first requested from the application. Unlike the sales, it never
        /// writes sCaminho, so its control number reaches confirmation only inside
        /// FinalizaTransacao.
        /// </summary>
        private void CancelaTransacao(bool blnCancelamentoCompleto)
        {
            Util.AdicionaLog($"CancelaTransacao() ----> Entrada: {blnCancelamentoCompleto}", null, false, true);

            int iNumeroControleRet = 0;
            string sDataOriginal = string.Empty;
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            #region Entradas
            // A zero NSU or value counts as "not provided" and triggers a question to the
            // application. Values that are already set are never asked for.
            if (objParametro.IsModoEscondido)
            {
                if (objParametro.Nsu == 0)
                {
                    var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, "INFORME O NSU", "", "INT");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    // Aguardar blocks this flow until the answer arrives, and the answer is then
                    // read from iOpcaoSelecionada for the NSU or from sRespEntraString for the
                    // value.
                    Aguardar(false, "CancelaTransacao");
                    objParametro.Nsu = iOpcaoSelecionada;
                }
                if (objParametro.Valor == 0)
                {
                    modo = ModoOperacao.MODO_ENTRA_VALOR;
                    var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, "INFORME O VALOR DA TRANSAÇÃO", "", "DECIMAL");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    Aguardar(false, "CancelaTransacao(NSU)");
                    // A text that fails to parse leaves result at 0, so the cancellation proceeds
                    // with value 0. Parsing follows the current culture's decimal separator.
                    decimal.TryParse(sRespEntraString, out decimal result);
                    objParametro.Valor = result;
                }
            }
            #endregion

            // For a full cancellation, sDataOriginal is a network digit followed by the
            // transaction date plus one day in yyyyMMdd, nine characters in all, such as "3" plus
            // eight date digits for the first named network. Any network value other than the
            // three listed leaves it empty, as does a non-complete cancellation.
            if (blnCancelamentoCompleto)
            {
                string sRspRedeAutorizadora = string.Empty;
                int iRspHostCodigoResposta = 0;
                int iRspRedeCodigoResposta = 0;
                DateTime dtRspHoraTransacao = DateTime.MinValue;
                decimal dRspValorTransacao = 0;
                string sRspRedeAutorizadoraCliente = string.Empty;

                RetornaDadosTransacoesCompleta("CANCELAMENTO", ref sRspRedeAutorizadora, ref iRspHostCodigoResposta, ref iRspRedeCodigoResposta, ref dtRspHoraTransacao, ref dRspValorTransacao, ref sRspRedeAutorizadoraCliente);

                switch (sRspRedeAutorizadoraCliente)
                {
                    case "QUALIDADE":
                        sDataOriginal = "3" + objParametro.Data.AddDays(1).ToString("yyyyMMdd");
                        break;
                    case "METTACARD":
                        sDataOriginal = "4" + objParametro.Data.AddDays(1).ToString("yyyyMMdd");
                        break;
                    case "OUTROS":
                        sDataOriginal = "0" + objParametro.Data.AddDays(1).ToString("yyyyMMdd");
                        break;
                }
            }

            // The false argument and sDataOriginal are passed on to TEFd as they stand.
            int retorno = TEFd.TransacaoCancelamentoPagamentoCompleta(objParametro.Valor, objParametro.Cupom, objParametro.Nsu, out iNumeroControleRet, false, sDataOriginal);

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
            {
                bOperacaoCancelada = false;

                FinalizaTransacao(iNumeroControleRet);
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            if (bCadastrarPdv)
                CadastraPdv(false);
        }
        /// <summary>
        /// Confirms the last card sale with TEFd.ConfirmaCartao. The default -1 means "read the
        /// control number from sCaminho". Without that file it falls back to checking a QR sale. It
        /// also requires a non-empty Interno folder, and when manual confirmation is configured it
        /// reports the outcome to the application. Exceptions are logged and swallowed.
        /// </summary>
        private void ConfirmarVenda(int iNumeroControle = -1)
        {
            Util.AdicionaLog($"ConfirmarVenda() ----> Entrada: {iNumeroControle}", null, false, true);

            try
            {
                Util.AdicionaLog($"ENTROU - ConfirmarVenda() - iNumeroControle: {iNumeroControle}", null, true);

                TEFd.setSemTelas(true);
                TEFd.setGerenciadorSemTelas(this);

                // A missing sCaminho file means no card sale left a control number, so the QR path
                // is checked instead and the method returns whatever that check reports.
                if (!File.Exists(sCaminho))
                {
                    Util.AdicionaLog("Nao Encontrou o NSU da ultima transacao", null, false, true);
                    Util.AdicionaLog("Nao Encontrou o NSU da ultima transacao", null, false);
                    Util.AdicionaLog("Vai verificar se houve uma transação de QR Melnovo", null, false);
                    if (VerificaConfirmacaoQrMelnovo())
                    {
                        Util.AdicionaLog("Transação QR Melnovo Confirmada", null, false);
                    }
                    else
                    {
                        Util.AdicionaLog("Transação QR Melnovo ERRO ao Confirmar", null, false);
                    }
    
                    return;
                }

                // Both Interno checks return silently, without confirming and without running the
                // PDV registration step at the end.
                string sCaminhoInterno = AppDomain.CurrentDomain.BaseDirectory + "Interno";
                if (!Directory.Exists(sCaminhoInterno))
                {
                    Util.AdicionaLog("Nao Encontrou a pasta Interno", null, false, true);
                    Util.AdicionaLog("Nao Encontrou pasta Interno", null, false);
                    return;
                }

                if (Directory.GetFiles(sCaminhoInterno).ToList().Count == 0)
                {
                    Util.AdicionaLog("Nao Encontrou comprovantes na pasta Interno", null, false, true);
                    Util.AdicionaLog("Nao Encontrou comprovantes na pasta Interno", null, false);
                    return;
                }

                // A control number of -1 or 0 both end up being read from the file. If the text is
                // not a valid integer, TryParse leaves 0 and the second block rereads the file and
                // gives up when it is still 0.
                if (iNumeroControle == -1)
                {
                    iNumeroControle = 0;
                    int.TryParse(File.ReadAllText(sCaminho), out iNumeroControle);
                }

                // An explicit 0 from the caller also falls back to the file. For example, a file
                // holding "123" turns 0 into 123, while a file holding text that is not a number
                // returns here without confirming.
                if (iNumeroControle == 0)
                {
                    Util.AdicionaLog("NSU nao informado", null, false, true);
                    Util.AdicionaLog("NSU nao informado", null, false);

                    Util.AdicionaLog("Recuperando o NSU do arquivo: " + sCaminho, null, false);
                    iNumeroControle = 0;
                    int.TryParse(File.ReadAllText(sCaminho), out iNumeroControle);
                    Util.AdicionaLog($"NSU retornado pelo arquivo: {iNumeroControle}", null, false);
                    if (iNumeroControle == 0)
                        return;

                }

                Util.AdicionaLog($"ConfirmarVenda() - iNumeroControle: {iNumeroControle}", null, true);
                // The confirmation result is kept for the status message below. FinalizaTransacao
                // on TEFd runs only when blnFinalizaTransacao is set.
                int retorno = TEFd.ConfirmaCartao(iNumeroControle);
                Util.AdicionaLog($"ConfirmaVenda() - Status blnFinalizaTransacao: {blnFinalizaTransacao}", null, true);

                if (blnFinalizaTransacao)
                {
                    Util.AdicionaLog("ConfirmaVenda() - Finalizando Transação", null, true);
                    TEFd.FinalizaTransacao();

                    // For this one company in hidden mode, a ConfirmarVenda operation also records
                    // status "00" through AtualizarTrn.
                    if (objParametro.EmpresaSelecionada == "60177876000130" && objParametro.IsModoEscondido)
                    {
                        Util.AdicionaLog("Atualização de status das transações - Homologação", null, false);
                        if (objParametro.Operacao == enOperacao.ConfirmarVenda)
                            AtualizarTrn(iNumeroControle.ToString(), "00", DateTime.Now.ToString());
                    }
                }

                if (bCadastrarPdv)
                    CadastraPdv(false);
                else
                {
                    Util.AdicionaLog($"ConfirmaVenda() - Status bCadastrarPdv: {bCadastrarPdv}", null, true);
                }

                if (objCliMC != null)
                {
                    // Only a ConfirmacaoAutomatica of NAO or NÃO makes this method report back.
                    // The QR check runs first, so a confirmed QR sale reports success even if
                    // ConfirmaCartao failed. Every message quotes objParametro.Nsu, not the number
                    // that was confirmed.
                    if (objCliMC?.ConfirmacaoAutomatica.ToUpper() == "NAO" || objCliMC?.ConfirmacaoAutomatica.ToUpper() == "NÃO")
                    {
                        Util.AdicionaLog("Retorno do Status da Transacao", null, true);
                        string mensagem;
                        if (VerificaUltimaVendaQrMelnovo(iNumeroControle.ToString(), isConfirm: false)) //Verificar QR Melnovo
                        {
                            mensagem = $"TRANSACAO NSU={objParametro.Nsu} CONFIRMADA COM SUCESSO";
                        }
                        else if (retorno ==0)
                        {
                            mensagem = $"TRANSACAO NSU={objParametro.Nsu} CONFIRMADA COM SUCESSO";
                        }
                        else
                        {
                            mensagem = $"TRANSACAO NSU={objParametro.Nsu} HOUVE ERROS AO CONFIRMAR";
                        } 

                        // Req001.txt is deleted before the reply is sent.
                        string sCaminhoArquivoReq= AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt";
                        if (File.Exists(sCaminhoArquivoReq))
                            File.Delete(sCaminhoArquivoReq);
                        var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, mensagem);
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - ConfirmaVenda(): " + ex.Message, null, false);
                Util.AdicionaLog("ERRO - ConfirmaVenda(): " + ex.Message, ex.StackTrace, true);
            }

        }
        /// <summary>
        /// Used when no card control number is on file. It returns false without replying when
        /// objCliMC is null or automatic confirmation is enabled. Otherwise it checks the QR sale
        /// for objParametro.Nsu, deletes Req001.txt, and always sends a success or error message
        /// before returning the check result.
        /// </summary>
        private bool VerificaConfirmacaoQrMelnovo()
        {
            if (objCliMC != null)
            {
                if (objCliMC?.ConfirmacaoAutomatica.ToUpper() == "NAO" || objCliMC?.ConfirmacaoAutomatica.ToUpper() == "NÃO")
                {
                    Util.AdicionaLog("Retorno do Status da Transacao", null, true);
                    string mensagem = $"TRANSACAO NSU={objParametro.Nsu} HOUVE ERROS AO CONFIRMAR";
                    bool bConfirmada = VerificaUltimaVendaQrMelnovo(objParametro.Nsu.ToString(), isConfirm: false); //Verificar QR Melnovo
                    if (bConfirmada)
                    {
                        mensagem = $"TRANSACAO NSU={objParametro.Nsu} CONFIRMADA COM SUCESSO";
                    }
                    string sCaminhoArquivoReq = AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt";
                    if (File.Exists(sCaminhoArquivoReq))
                        File.Delete(sCaminhoArquivoReq);
                    var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, mensagem);
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    return bConfirmada;
                }
            }

            return false;
        }
        /// <summary>
        /// Earlier confirmation flow that takes the control number directly, with no fallback to
        /// sCaminho or to QR. It writes the ConfirmaCartao return code to a per-transaction file
        /// named after the control number and the PDV.
        /// </summary>
        private void ConfirmarVenda_old(int iNumeroControle)
        {
            Util.AdicionaLog($"ConfirmaVenda({iNumeroControle})", null, false);

            TEFd.setSemTelas(true);            //HABILITA OPERAÇÃO DO TEF SEM TELAS
            TEFd.setGerenciadorSemTelas(this); //HABILITA O ENVIO DE MENSAGEM DO TEF PARA ESSE FORMULÁRIO

            string sCaminhoInterno = AppDomain.CurrentDomain.BaseDirectory + "Interno";
            if (!Directory.Exists(sCaminhoInterno))
            {
                return;
            }
            else if (Directory.GetFiles(sCaminhoInterno).ToList().Count == 0)
            {
                return;
            }

            //CONFIRMAÇÃO REQUERIDA POR LEI
            int retorno = TEFd.ConfirmaCartao(iNumeroControle);
            try
            {
                if (!Directory.Exists(sCaminhoConfirmacao))
                    Directory.CreateDirectory(sCaminhoConfirmacao);
                // The file name is control number, underscore, PDV, for example "123_05.txt" in
                // sCaminhoConfirmacao. It holds only the numeric return code. Failures writing it
                // are logged and do not stop the PDV step.
                File.WriteAllText($"{sCaminhoConfirmacao}\\{iNumeroControle}_{objParametro.Pdv}.txt", $"{retorno}");
                ExecutouSyveTix();
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ConfirmaVenda() - Salvar Confirmação - " + ex.Message, ex.StackTrace, false);
            }

            if (bCadastrarPdv)
                CadastraPdv(false); //FINALIZA O CADASTRAMENTO E ENVIA EVENTO p/ O SITEDELOJAS OU GERENCIADOR.
            else
                Util.AdicionaLog($"ConfirmaVenda() - Status bCadastrarPdv: {bCadastrarPdv}", null, true);
        }
        /// <summary>
        /// Runs a TEFd administrative function selected by sParametro. On success,
        /// FinalizaTransacao is called with the returned NSU before bOperacaoCancelada is cleared,
        /// which is the reverse of the order used in the sale methods.
        /// </summary>
        private void FuncoesAdministrativas(string sParametro)
        {
            Util.AdicionaLog("FuncoesAdministrativas() ----> Entrada: " + sParametro, null, false, true);

            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);
            int iNumeroControleRet; //NSU é retornado como número de controle
            int iRetornoOperacao = TEFd.TransacaoFuncoesAdministrativas(objParametro.Valor, objParametro.Cupom, out iNumeroControleRet, sParametro);

            AbortarComunicacaoAplicacao(iRetornoOperacao);

            if (iRetornoOperacao == 0)
            {
                FinalizaTransacao(iNumeroControleRet);

                bOperacaoCancelada = false;
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            if (bCadastrarPdv)
                CadastraPdv(false); //FINALIZA O CADASTRAMENTO E ENVIA EVENTO p/ O SITEDELOJAS OU GERENCIADOR.

        }
        /// <summary>
        /// Reprints the last receipt by letting TEFd regenerate ULTIMO.PRN and sending its lines
        /// through GeraRetorno.
        /// </summary>
        private void Reimpressao()
        {
            Util.AdicionaLog("Reimpressao()", null, false, true);

            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            try
            {
                // The old ULTIMO.PRN is removed first so that a reprint which writes nothing
                // cannot resend a stale receipt. A failed delete is only logged.
                File.Delete(Path.Combine(diretorioCupons, "ULTIMO.PRN"));
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro ao excluir o arquivo ULTIMO.PRN. Erro: " + ex.Message, ex.StackTrace, false);
            }

            int retorno = TEFd.TransacaoReimpressaoCupom();

            AbortarComunicacaoAplicacao(retorno);

            // On failure, a fixed FALHA line is written to a RetornoD_ file named with the NSU
            // padded to six digits (NSU 42 gives RetornoD_000042.txt). The method then returns
            // early, skipping the PDV step.
            if (retorno != 0)
            {
                string respApp = $"S;0;FALHA";
                File.WriteAllText(urlBase + @"\\RetornoD_" + objParametro.Nsu.ToString("000000") + ".txt", respApp);
                Util.AdicionaLog("Reimpressao() ----> Saida: " + respApp, null, false, true);
                return;
            }

            try
            {
                // If ULTIMO.PRN cannot be read, the exception is swallowed and no GeraRetorno call
                // is made, but the PDV step still runs.
                string[] vstrPrint = File.ReadAllLines(Path.Combine(diretorioCupons, "ULTIMO.PRN"));
                GeraRetorno(null, null, vstrPrint);
            }
            catch (Exception) { }

            if (bCadastrarPdv)
                CadastraPdv(false); //FINALIZA O CADASTRAMENTO E ENVIA EVENTO p/ O SITEDELOJAS OU GERENCIADOR.
        }
        /// <summary>
        /// Collects the receipt file and the last transaction logs for a control number, confirms
        /// the transaction when configuration or the operation requires it, and always ends by
        /// handing everything to GeraRetorno.
        /// </summary>
        private void FinalizaTransacao(int controle)
        {
            Util.AdicionaLog($"FinalizaTransacao() ----> Entrada: {controle}", null, false, true);
            Util.AdicionaLog($"ENTROU FinalizaTransacao({controle})", null, true);

            #region Montar caminho do arquivo dos logs
            string[] vstrPrint = null;
            try
            {
                // The receipt is the first file in diretorioCupons whose name contains the control
                // number padded to six digits followed by a dot; for example 123 matches
                // "000123.". With no match, FirstOrDefault yields null, the exception is logged
                // and vstrPrint stays null.
                vstrPrint = File.ReadAllLines(new DirectoryInfo(diretorioCupons).GetFiles().Where(f => f.Name.Contains(controle.ToString("000000") + ".")).FirstOrDefault().FullName);
            }
            catch (Exception ex)
            {
                Util.AdicionaLog(string.Format("Não foi possível obter o cupom de controle {0}. Erro: {1}", controle, ex.Message), ex.StackTrace, false);
            }
            #endregion

            #region Consultar último log de transação
            string logEstendido = string.Empty;
            string logTransacoes = string.Empty;
            string logFamilia = string.Empty;
            DateTime dataLogEstendido = default(DateTime);

            TEFd.ObtemLogUltimaTransacao(ref logTransacoes, ref logEstendido, ref logFamilia);

            try
            {
                // The extended log is read by fixed positions: characters 13–20 as ddMMyyyy and
                // 21–26 as HHmmss. A shorter string throws and is logged, and a parse failure
                // leaves the default DateTime.
                string data = logEstendido.Substring(13, 8);
                string hora = logEstendido.Substring(21, 6);
                DateTime.TryParseExact(data + ' ' + hora, "ddMMyyyy HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out dataLogEstendido);
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro ao obter data do log estendido", null, false);
                Util.AdicionaLog(ex.Message, ex.StackTrace, false);
            }
            #endregion

            // Immediate confirmation happens when the EFA setting is SIM or for the Cancelamento
            // and FuncaoAdmBRPremia operations. Otherwise confirmation is left to a later
            // ConfirmarVenda call.
            if (Util.Configuracoes.EFA.ToUpper() == "SIM" || objParametro.Operacao == enOperacao.Cancelamento || objParametro.Operacao == enOperacao.FuncaoAdmBRPremia)
            {
                ExibeMensagem("CONFIRMANDO TRANSACAO...");
                if (objParametro.IsModoEscondido)
                {
                    var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "CONFIRMANDO TRANSACAO...");
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                }
                TEFd.ConfirmaCartao(controle);
                TEFd.FinalizaTransacao();

                // For this company in hidden mode, the operation picks the status code stored by
                // AtualizarTrn. A cancellation is recorded under the original NSU, the other two
                // under the new control number.
                if (objParametro.EmpresaSelecionada == "60177876000130" && objParametro.IsModoEscondido)
                {
                    Util.AdicionaLog("Atualização de status das transações - Homologação", null, false);
                    if (objParametro.Operacao == enOperacao.Cancelamento)
                        AtualizarTrn(objParametro.Nsu.ToString(), "78", DateTime.Now.ToString());

                    if (objParametro.Operacao == enOperacao.ConfirmarVenda)
                        AtualizarTrn(controle.ToString(), "00", DateTime.Now.ToString());

                    if (objParametro.Operacao == enOperacao.CancelarVenda)
                        AtualizarTrn(controle.ToString(), "99", DateTime.Now.ToString());
                }

                if (objParametro.IsModoEscondido)
                {
                    Util.AdicionaLog("Confirmação adicional para a dll transaprente, substituindo a verificação de status", null, false);
                    TEFd.ConfirmaCartao(controle);
                    TEFd.FinalizaTransacao();
                }
            }

            // GeraRetorno receives the logs even if the confirmation block was skipped, and
            // vstrPrint may be null when no receipt file was found.
            GeraRetorno(logTransacoes, logEstendido, vstrPrint, logFamilia, controle.ToString());
        }
        #endregion
    }
}
