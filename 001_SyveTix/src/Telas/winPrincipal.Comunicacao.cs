using SyveTix.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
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
            if (!IsComunicaocaoTxt)
                return;

            try
            {
                string sPastaReq = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Req");
                Directory.CreateDirectory(sPastaReq);

                string sArquivoTemp = Path.Combine(sPastaReq, "Req001.tmp");
                File.WriteAllText(sArquivoTemp, sMensagem);
                File.Copy(sArquivoTemp, Path.Combine(sPastaReq, "Req001.txt"), true);
                File.Delete(sArquivoTemp);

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
        private void GeraRetorno(string sLogTransacoes, string sLogEstendido = null, string[] vstrPrint = null, string sLogFamilia = null)
        {
            Util.AdicionaLog("GeraRetorno()", null, false);

            string sRetorno = sLogTransacoes ?? "";
            if (sLogEstendido != null || vstrPrint != null)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append($"CAMPO0160={objParametro.Cupom}¬");
                sb.Append($"CAMPO0002={objParametro.Valor:0.00}¬");
                sb.Append($"CAMPO0505={objParametro.QuantidadeParcelas}¬");
                if (File.Exists(sCaminho))
                    sb.Append($"CAMPO0133={File.ReadAllText(sCaminho).Trim()}¬");
                sb.Append($"LOGTRANSACAO={(sLogTransacoes ?? "").Trim().TrimEnd('\0')}¬");
                sb.Append($"LOGESTENDIDO={(sLogEstendido ?? "").Trim().TrimEnd('\0')}¬");
                sb.Append($"LOGFAMILIA={(sLogFamilia ?? "").Trim().TrimEnd('\0')}¬");
                sb.Append("CAMPO122=" + string.Join("|", vstrPrint ?? new string[0]) + "¬");
                sRetorno = sb.ToString();

                if (File.Exists(sCaminho))
                    AtualizarTrn(File.ReadAllText(sCaminho).Trim(), objParametro.Operacao == enOperacao.Cancelamento ? "78" : "00", DateTime.Now.ToString("yyyyMMddHHmmss"));
            }

            RetornaComunicacaoAplicacao(RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, sRetorno));
            blnMatarExecucaoSemExibicao = true;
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
            blnMatarExecucaoSemExibicao = true;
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

        private void VendeCredito()
        {
            Util.AdicionaLog("VendeCredito()", null, false, true);

            int DadosAdicionaisRet = 0;
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            if (File.Exists(sCaminho))
                File.Delete(sCaminho);

            int retorno = TEFd.TransacaoCartaoCredito(objParametro.Valor, objParametro.Cupom, out DadosAdicionaisRet);

            AbortarComunicacaoAplicacao(retorno);

            if (retorno == 0)
            {
                File.WriteAllText(sCaminho, DadosAdicionaisRet.ToString());
                bOperacaoCancelada = false;

                FinalizaTransacao(DadosAdicionaisRet);
            }
            else
            {
                bOperacaoCancelada = true;
                GeraRetornoErro();
            }

            if (bCadastrarPdv)
                CadastraPdv(false);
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
        private void RetornaDadosTrnsacoesCompleta(string sTipo, ref string sRedeAutorizadora, ref int iHostCodigoResposta, ref int iRedeCodigoResposta,
            ref DateTime dtHoraTransacao, ref decimal dValorTransacao, ref string sRedeAutorizadoraCliente)
        {
            Util.AdicionaLog($"RetornaDadosTrnsacoesCompleta({sTipo})", null, false);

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
