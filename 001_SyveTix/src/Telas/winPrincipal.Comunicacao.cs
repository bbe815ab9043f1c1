using SyveTix.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SyveTix.Telas
{
    public partial class winPrincipal : Form, IGerenciadorSemTelas
    {
        #region Comunicação com a aplicação (Req\Req001.txt e Resp\Resp001.txt)

        /// <summary>
        /// Monta a mensagem para a aplicação chamadora: um objeto JSON com o tipo e cada argumento.
        /// </summary>
        public string RetornaMensagemAplicacaoSemTela(enRetornoAplicacao enTipo, string sMensagem = "", string sOpcoes = "", string sTipoDado = "",
            int iMinimoDigitos = 0, int iMaximoDigitos = 0, decimal dValorMinimo = 0, decimal dValorMaximo = 0, int iCasasDecimais = 0)
        {
            return Util.ToJson(new
            {
                Tipo = enTipo.ToString(),
                Mensagem = sMensagem ?? "",
                Opcoes = sOpcoes ?? "",
                TipoDado = sTipoDado ?? "",
                MinimoDigitos = iMinimoDigitos,
                MaximoDigitos = iMaximoDigitos,
                ValorMinimo = dValorMinimo,
                ValorMaximo = dValorMaximo,
                CasasDecimais = iCasasDecimais
            });
        }

        /// <summary>
        /// Entrega a mensagem à aplicação chamadora em Req\Req001.txt (as respostas chegam em Resp\Resp001.txt, lidas por Procs).
        /// </summary>
        public void RetornaComunicacaoAplicacao(string sMensagem)
        {
            if (!IsComunicacaoTxt)
                return;

            try
            {
                string sPastaReq = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Req");
                Directory.CreateDirectory(sPastaReq);

                string sArquivoTemp = Path.Combine(sPastaReq, "Req001.tmp");
                File.WriteAllText(sArquivoTemp, sMensagem);
                string sArquivoReq = Path.Combine(sPastaReq, "Req001.txt");
                if (File.Exists(sArquivoReq))
                    File.Replace(sArquivoTemp, sArquivoReq, null); // troca de uma vez: a aplicação nunca lê o arquivo pela metade
                else
                    File.Move(sArquivoTemp, sArquivoReq);

                Util.AdicionaLog("ENVIADO Req001.txt: " + sMensagem, null, false);
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO ao gravar Req001.txt: " + ex.Message, ex.StackTrace, false);
            }
        }

        /// <summary>
        /// Encerra a troca de perguntas com a aplicação; um retorno diferente de 0 lhe é informado como erro.
        /// </summary>
        public void AbortarComunicacaoAplicacao(int iRetorno)
        {
            Util.AdicionaLog($"AbortarComunicacaoAplicacao({iRetorno})", null, false);

            modo = ModoOperacao.MODO_DEFAULT;

            if (iRetorno == 0)
                return;

            sUltimoErro = iRetorno == 11 ? "OPERACAO CANCELADA" : $"TRANSACAO NAO REALIZADA - RETORNO {iRetorno}";
            RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, sUltimoErro));
        }

        /// <summary>
        /// Entrega à aplicação o resultado: um texto simples, ou os dados da transação (CAMPOxxxx=valor¬) com o comprovante.
        /// </summary>
        private void GeraRetorno(string sLogTransacoes, string sLogEstendido = null, string[] vstrPrint = null, string sLogFamilia = null, string sControle = null)
        {
            Util.AdicionaLog("GeraRetorno()", null, false);

            string sRetorno = sLogTransacoes ?? "";
            if (sLogEstendido != null || vstrPrint != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append($"CAMPO0160={objParametro.Cupom}¬");
                sb.Append($"CAMPO0002={objParametro.Valor:0.00}¬");
                sb.Append($"CAMPO0505={objParametro.QuantidadeParcelas}¬");
                if (sControle != null)
                    sb.Append($"CAMPO0133={sControle}¬");
                sb.Append($"LOGTRANSACAO={(sLogTransacoes ?? "").Trim().TrimEnd('\0')}¬");
                sb.Append($"LOGESTENDIDO={(sLogEstendido ?? "").Trim().TrimEnd('\0')}¬");
                sb.Append($"LOGFAMILIA={(sLogFamilia ?? "").Trim().TrimEnd('\0')}¬");
                sb.Append("CAMPO122=" + string.Join("|", vstrPrint ?? new string[0]) + "¬");
                sRetorno = sb.ToString();

                bool blnCancelamento = objParametro.Operacao == enOperacao.Cancelamento || objParametro.Operacao == enOperacao.CancelarCompleto;
                if (sLogEstendido != null && (blnCancelamento || sControle != null))
                    AtualizarTrn(blnCancelamento ? objParametro.Nsu.ToString() : sControle, blnCancelamento ? "78" : "00", DateTime.Now.ToString());
            }

            RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, sRetorno));
        }

        /// <summary>
        /// Entrega à aplicação o erro da transação, com a última mensagem da biblioteca quando houver.
        /// </summary>
        private void GeraRetornoErro()
        {
            string sMensagemTEF;
            TEFd.UltimaMensagemTEF(out sMensagemTEF);
            sMensagemTEF = (sMensagemTEF ?? "").Trim('\0', ' ');

            string sErro = !string.IsNullOrWhiteSpace(sMensagemTEF) ? sMensagemTEF : (sUltimoErro ?? "TRANSACAO NAO REALIZADA");
            Util.AdicionaLog("GeraRetornoErro() - " + sErro, null, false);

            RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, sErro));
        }

        /// <summary>
        /// Informa à API a situação de uma transação (TrnEnvio por MelnovoApi.EnviarTransacao).
        /// </summary>
        private void AtualizarTrn(string sNsu, string sCodigoResposta, string sDataHora)
        {
            Util.AdicionaLog($"AtualizarTrn({sNsu}, {sCodigoResposta}, {sDataHora})", null, false);

            TrnEnvio objTrn = new TrnEnvio
            {
                Cnpj = objParametro.EmpresaSelecionada,
                CodigoEmpresa = objParametro.CodigoTefEmpresa,
                Pdv = objParametro.Pdv,
                CupomFiscal = objParametro.Cupom.ToString(),
                Valor = objParametro.Valor.ToString("0.00"),
                Parcelas = objParametro.QuantidadeParcelas.ToString(),
                Nsu = sNsu,
                CodigoResposta = sCodigoResposta,
                DataHora = sDataHora,
                CodigoServico = sCodigoResposta == "78" ? "3" : "",
                IsCancelamento = sCodigoResposta == "78"
            };

            MelnovoApi.EnviarTransacao(objTrn);
        }

        #endregion

        #region Operações

        private delegate int TransacaoTEF(out int iNumeroControle);

        /// <summary>
        /// Roda a operação pedida (objParametro.Operacao) na thread de trabalho threadOperacao, para que a janela siga respondendo
        /// enquanto as perguntas aguardam em Aguardar, e fecha o programa quando ela termina.
        /// </summary>
        public void IniciaOperacao()
        {
            threadOperacao = new Thread(() =>
            {
                ExecutaOperacao();
                Util.AdicionaLog("Operação concluída, fechando o programa", null, false, true);
                Environment.Exit(0);
            }) { IsBackground = true };
            threadOperacao.SetApartmentState(ApartmentState.STA);
            threadOperacao.Start();
        }

        private void ExecutaOperacao()
        {
            Util.AdicionaLog($"ExecutaOperacao() - {(int)objParametro.Operacao} {objParametro.Operacao}", null, false, true);
            try
            {
                switch (objParametro.Operacao)
                {
                    case enOperacao.CreditoAvista:
                    case enOperacao.Credito:
                    case enOperacao.CreditoParceladoLoja:
                    case enOperacao.CreditoParceladoAdm:
                        VendeCredito();
                        break;
                    case enOperacao.CreditoCompleto:
                        VendeCreditoCompleto();
                        break;
                    case enOperacao.Debito:
                        ExecutaTransacaoTEF((out int c) => TEFd.TransacaoCartaoDebito(objParametro.Valor, objParametro.Cupom, out c));
                        break;
                    case enOperacao.DebitoAVista:
                    case enOperacao.DebitoCompleto:
                        VendeDebitoCompleto();
                        break;
                    case enOperacao.Cancelamento:
                        CancelaTransacao(false);
                        break;
                    case enOperacao.CancelarCompleto:
                        CancelaTransacao(true);
                        break;
                    case enOperacao.Reimpressao:
                        Reimpressao();
                        break;
                    case enOperacao.ConsultaSaldoCredito:
                    case enOperacao.ConsultaSaldoDebito:
                    case enOperacao.ConsultaSaldoPrivate:
                        ExecutaTransacaoTEF((out int c) => TEFd.TransacaoConsultaSaldo((int)objParametro.Cupom, out c));
                        break;
                    case enOperacao.ConsultaSaldoGeral:
                    case enOperacao.ConsultaSaldoCPF:
                        string sReservadoSaldo = "";
                        string sTipoCartao = objParametro.Operacao == enOperacao.ConsultaSaldoCPF ? "CPF" : "GERAL";
                        ExecutaTransacaoTEF((out int c) => TEFd.TransacaoConsultaSaldoCompleta(objParametro.Cupom, out c, sTipoCartao, true, ref sReservadoSaldo));
                        break;
                    case enOperacao.Frota:
                    case enOperacao.ListarFrota:
                    case enOperacao.FrotaCompleto:
                        ExecutaTransacaoTEF((out int c) => TEFd.TransacaoCartaoFrota(objParametro.Valor, objParametro.Cupom, out c));
                        break;
                    case enOperacao.PreAutorizacao:
                        ExecutaTransacaoTEF(TEFd.TransacaoPreAutorizacao);
                        break;
                    case enOperacao.ConfirmaPreAutorizacao:
                        ExecutaTransacaoTEF(TEFd.TransacaoConfirmacaoPreAutorizacao);
                        break;
                    case enOperacao.CancelaPreAutorizacao:
                        ExecutaTransacaoTEF(TEFd.TransacaoCancelamentoPreAutorizacao);
                        break;
                    case enOperacao.Voucher:
                        VendeVoucher();
                        break;
                    case enOperacao.CDC:
                        ExecutaTransacaoTEF((out int c) => TEFd.TransacaoCartaoCrediario(objParametro.Valor, (int)objParametro.Cupom, out c));
                        break;
                    case enOperacao.QrCode:
                        VendeQrCode();
                        break;
                    case enOperacao.CartaoPresente:
                        ExecutaTransacaoTEF((out int c) => TEFd.TransacaoPagamentoCartaoPresente(objParametro.Valor, objParametro.Cupom, out c));
                        break;
                    case enOperacao.CarteiraDigital:
                    case enOperacao.PIX:
                    case enOperacao.MercadoPago:
                    case enOperacao.PicPay:
                        VendeCarteiraDigital();
                        break;
                    case enOperacao.CancelarVendaCarteira:
                        CancelarVendaCarteiraDigital();
                        break;
                    case enOperacao.RemoverVendaCarteira:
                        RemoverVendaCarteiraDigital();
                        break;
                    case enOperacao.StatusVendaCarteira:
                        StatusVendaCarteiraDigital();
                        break;
                    case enOperacao.CadastrarLoja:
                        GeraRetorno(CadastrarLoja(SelecionaCarteiraDigital()));
                        break;
                    case enOperacao.CadastrarCaixa:
                        GeraRetorno(CadastrarCaixa(SelecionaCarteiraDigital()));
                        break;
                    case enOperacao.ReimpressaoCarteiraDigital:
                        ReimpressaoCarteiraDigital();
                        break;
                    case enOperacao.ConfirmarVenda:
                        ConfirmarVenda(objParametro.Nsu);
                        break;
                    case enOperacao.CancelarVenda:
                        DesfazVenda();
                        break;
                    case enOperacao.AtualizaTabelas:
                        AtualizarTabelas();
                        break;
                    case enOperacao.LimpezaDeTabelas:
                        AtualizacaoTabelas(true);
                        break;
                    case enOperacao.FuncaoAdmBRPremia:
                        FuncoesAdministrativas("");
                        break;
                    case enOperacao.InformaCPF:
                    case enOperacao.InformaCNPJ:
                        TEFd.setGerenciadorSemTelas(this);
                        string sDocumento = TEFd.ColetaCpfCnpj();
                        if (string.IsNullOrWhiteSpace(sDocumento))
                            GeraRetornoErro();
                        else
                            GeraRetorno(TEFd.ExibeDadosColeta(sDocumento.Trim(), objParametro.Operacao == enOperacao.InformaCNPJ) ? sDocumento.Trim() : "");
                        break;
                    case enOperacao.RelatorioTransacao:
                    case enOperacao.StatusTransacao:
                        string sData = objParametro.Data.ToString("dd/MM/yyyy");
                        GeraRetorno(MelnovoApi.GetTransacoes(objParametro.EmpresaSelecionada, sData, sData, "00:00:00", "23:59:59", objParametro.Pdv, "1", "", "S",
                            objParametro.Operacao == enOperacao.StatusTransacao ? objParametro.Nsu.ToString() : ""));
                        break;
                    case enOperacao.ComprovanteVendaPosTEF:
                        ComprovanteVendaPosTEF();
                        break;
                    case enOperacao.LimparTela:
                        GeraRetorno(TEFd.ExibeMsgTela(objCliMC.MensagemPadrao) ? "SUCESSO" : "FALHA");
                        break;
                    case enOperacao.InfoPinPad:
                    case enOperacao.InfoPinPadTransacao:
                    case enOperacao.InfoPinPadTrn:
                        LeIdentificacaoPinpad(objParametro.Operacao != enOperacao.InfoPinPad);
                        break;
                    case enOperacao.PresencaPinPad:
                    case enOperacao.PresencaPinPadTrn:
                        VerificaPresencaPinPad();
                        break;
                    case enOperacao.DownloadEmail:
                        GeraRetorno(VerificarEmail() ? "SUCESSO" : "FALHA");
                        break;
                    case enOperacao.BaixaCertificado:
                        GeraRetorno(BaixarCertificados() ? "SUCESSO" : "FALHA");
                        break;
                    case enOperacao.CadastraPdv:
                        CadastraPdv(false);
                        break;
                    default:
                        Util.AdicionaLog($"Operação {(int)objParametro.Operacao} sem rotina no programa", null, false, true);
                        RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Parâmetro 'operação' inválido"));
                        break;
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - ExecutaOperacao(): " + ex.Message, ex.StackTrace, false, true);
                RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, ex.Message));
            }
        }

        /// <summary>
        /// Caminho único das operações que só têm o invólucro do TEFd: o que os handlers fazem depois do seu.
        /// </summary>
        private void ExecutaTransacaoTEF(TransacaoTEF transacao)
        {
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            if (File.Exists(sCaminho))
                File.Delete(sCaminho);

            int iNumeroControle;
            int retorno = transacao(out iNumeroControle);

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
            {
                File.WriteAllText(sCaminho, iNumeroControle.ToString());
                bOperacaoCancelada = false;

                FinalizaTransacao(iNumeroControle);
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            if (bCadastrarPdv)
                CadastraPdv(false);
        }

        private void VendeCreditoCompleto()
        {
            string sRspRedeAutorizadora = string.Empty;
            int iRspHostCodigoResposta = 0;
            int iRspRedeCodigoResposta = 0;
            DateTime dtRspHoraTransacao = DateTime.MinValue;
            decimal dRspValorTransacao = 0;
            string sRspRedeAutorizadoraCliente = string.Empty;

            RetornaDadosTransacoesCompleta("CREDITO", ref sRspRedeAutorizadora, ref iRspHostCodigoResposta, ref iRspRedeCodigoResposta, ref dtRspHoraTransacao, ref dRspValorTransacao, ref sRspRedeAutorizadoraCliente);

            string sReservado = "";
            ExecutaTransacaoTEF((out int c) => TEFd.TransacaoCartaoCreditoCompleta(objParametro.Valor, (int)objParametro.Cupom, out c, sRspRedeAutorizadora,
                objParametro.QuantidadeParcelas, objParametro.Valor / Math.Max(1, objParametro.QuantidadeParcelas), 0, true, ref sReservado));
        }

        /// <summary>
        /// Desfaz a transação do número de controle dado (NSU) ou, sem ele, a última (ultimoControle.txt).
        /// </summary>
        private void DesfazVenda()
        {
            Util.AdicionaLog("DesfazVenda()", null, false, true);

            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            int iNumeroControle = objParametro.Nsu;
            if (iNumeroControle == 0 && File.Exists(sCaminho))
                int.TryParse(File.ReadAllText(sCaminho), out iNumeroControle);

            int retorno = TEFd.DesfazCartao(iNumeroControle);

            Directory.CreateDirectory(sCaminhoDesfazimento);
            File.WriteAllText($"{sCaminhoDesfazimento}\\{iNumeroControle}_{objParametro.Pdv}.txt", $"{retorno}");

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
                GeraRetorno($"TRANSACAO NSU={iNumeroControle} DESFEITA COM SUCESSO");
            else
                GeraRetornoErro();
        }

        /// <summary>
        /// A carteira digital da operação (1 PIX, 2 MERCADOPAGO, 3 PICPAY) ou, sem ela, a escolhida no menu.
        /// </summary>
        private int OpcaoCarteiraDigital(enOperacao operacao)
        {
            if (operacao == enOperacao.PIX)
                return 1;
            if (operacao == enOperacao.MercadoPago)
                return 2;
            if (operacao == enOperacao.PicPay)
                return 3;

            int iOpcao = 0;
            SelecionaOpcao("CARTEIRA DIGITAL", "(1,\"PIX\")#(2,\"MERCADOPAGO\")#(3,\"PICPAY\")", ref iOpcao);
            return iOpcao;
        }

        private string SelecionaCarteiraDigital()
        {
            string[] arrCarteiras = { "PIX", "MERCADOPAGO", "PICPAY" };
            int iOpcao = OpcaoCarteiraDigital(objParametro.Operacao);
            return iOpcao >= 1 && iOpcao <= arrCarteiras.Length ? arrCarteiras[iOpcao - 1] : "";
        }

        private void VendeCredito()
        {
            Util.AdicionaLog("VendeCredito()", null, false, true);

            ExecutaTransacaoTEF((out int c) => TEFd.TransacaoCartaoCredito(objParametro.Valor, objParametro.Cupom, out c));
        }

        private void CadastraPdv(bool blnDllCarregada)
        {
            Util.AdicionaLog($"CadastraPdv({blnDllCarregada})", null, false, true);

            TEFd.setGerenciadorSemTelas(this);
            int retorno = TEFd.CadastraPDV(blnDllCarregada);
            bCadastrarPdv = false;

            if (objParametro.Operacao != enOperacao.CadastraPdv)
                return;

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
                GeraRetorno("PDV CADASTRADO");
            else
                GeraRetornoErro();
        }

        /// <summary>
        /// Pergunta a rede autorizadora das transações completas e devolve os dados de resposta que elas levam.
        /// </summary>
        private void RetornaDadosTransacoesCompleta(string sTipo, ref string sRedeAutorizadora, ref int iHostCodigoResposta, ref int iRedeCodigoResposta,
            ref DateTime dtHoraTransacao, ref decimal dValorTransacao, ref string sRedeAutorizadoraCliente)
        {
            Util.AdicionaLog($"RetornaDadosTransacoesCompleta({sTipo})", null, false);

            string[] arrRedes = { "QUALIDADE", "METTACARD", "OUTROS" };
            int iOpcao = 0;
            if (SelecionaOpcao("REDE AUTORIZADORA - " + sTipo, "(1,\"QUALIDADE\")#(2,\"METTACARD\")#(3,\"OUTROS\")", ref iOpcao) != 0 || iOpcao < 1 || iOpcao > arrRedes.Length)
                iOpcao = arrRedes.Length;

            sRedeAutorizadoraCliente = arrRedes[iOpcao - 1];
            sRedeAutorizadora = sRedeAutorizadoraCliente;
            iHostCodigoResposta = 0;
            iRedeCodigoResposta = 0;
            dtHoraTransacao = DateTime.Now;
            dValorTransacao = objParametro.Valor;
        }

        #endregion

        #region Certificados VPN

        /// <summary>
        /// Baixa da API o pacote de certificados VPN do PDV (Base64 de um zip) e extrai os *.key ao lado do programa.
        /// </summary>
        private bool BaixarCertificado()
        {
            Util.AdicionaLog("BaixarCertificado()", null, false);
            try
            {
                string sResultado = ApiRequest.RequestStatusCodeHeader(Util.RetornaURLOnline(), new { Nome = objParametro.Nome, Descricao = objParametro.Descricao }, "GetCertificado", false, "", IdentSyveTix);
                if (string.IsNullOrWhiteSpace(sResultado) || sResultado.StartsWith("[ERRO]"))
                {
                    Util.AdicionaLog("BaixarCertificado() - Retorno: " + sResultado, null, false);
                    return false;
                }

                string sArquivoTxt = AppDomain.CurrentDomain.BaseDirectory + "arq64.txt";
                File.WriteAllText(sArquivoTxt, sResultado.Trim().Trim('"'));
                return ExtraiCertificado(Convert.FromBase64String(File.ReadAllText(sArquivoTxt)));
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - BaixarCertificado(): " + ex.Message, ex.StackTrace, false);
                return false;
            }
        }

        /// <summary>
        /// Segunda via: baixa o pacote de certificados do FTP (MelnovoApi.urlFtp) quando a API falhou.
        /// </summary>
        private bool BaixarCertificadoFtpMelnovo()
        {
            Util.AdicionaLog("BaixarCertificadoFtpMelnovo()", null, false);
            try
            {
                using (WebClient wc = new WebClient())
                    return ExtraiCertificado(wc.DownloadData(MelnovoApi.urlFtp + objParametro.Nome + ".zip"));
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - BaixarCertificadoFtpMelnovo(): " + ex.Message, ex.StackTrace, false);
                return false;
            }
        }

        private bool ExtraiCertificado(byte[] arrZip)
        {
            string sArquivoZip = AppDomain.CurrentDomain.BaseDirectory + "arq64.zip";
            File.WriteAllBytes(sArquivoZip, arrZip);
            Util.ExtractZip(sArquivoZip, AppDomain.CurrentDomain.BaseDirectory);
            File.Delete(sArquivoZip);

            return new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).GetFiles("*.key").Length > 0;
        }

        #endregion

        #region Métodos TEFd (IGerenciadorSemTelas)

        public void DisplayTerminal(string sMensagem)
        {
            Util.AdicionaLog("DisplayTerminal: " + sMensagem, null, false);
            ExibeMensagem(sMensagem);
            RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, sMensagem));
        }

        public void DisplayErro(string sMensagem)
        {
            Util.AdicionaLog("DisplayErro: " + sMensagem, null, false);
            sUltimoErro = sMensagem;
            ExibeMensagem(sMensagem);
            RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, sMensagem));
        }

        public void Mensagem(string sMensagem)
        {
            DisplayTerminal(sMensagem);
        }

        public void Beep()
        {
            if (!objParametro.IsModoEscondido)
                System.Media.SystemSounds.Beep.Play();
        }

        public int SolicitaConfirmacao(string sMensagem)
        {
            Util.AdicionaLog("ENTROU SolicitaConfirmacao " + sMensagem, null, false);

            int iOpcao = 0;
            if (SelecionaOpcao(sMensagem, "(1,\"SIM\")#(2,\"NAO\")", ref iOpcao) != 0)
                return -1;

            return iOpcao == 1 ? 0 : 1;
        }

        public int EntraCartao(string sLabel, ref string sCartao)
        {
            Util.AdicionaLog("ENTROU EntraCartao LABEL " + sLabel, null, false);

            bSolicitouCartao = true;
            modo = ModoOperacao.MODO_ENTRA_CARTAO;
            ExibeMensagem(sLabel);
            HabilitaDesabilitaEntradaDados(false);
            SetaValorControl(txtValor, 19, true);

            string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "STRING", 0, 19, 0, 0);
            RetornaComunicacaoAplicacao(sPerguntaEntra);

            Aguardar(false, "EntraCartao");

            if (bOperacaoCancelada)
            {
                bOperacaoCancelada = false;
                return -1;
            }

            sCartao = !objParametro.IsModoEscondido ? txtValor.Text : sRespEntraString;
            bCartaoDigitado = true;

            HabilitaDesabilitaEntradaDados(true);
            HabilitaDesabilitaBotoes(false);
            modo = ModoOperacao.MODO_DEFAULT;

            Util.AdicionaLog("SAIU EntraCartao", null, false);

            return 0;
        }

        #endregion
    }
}
