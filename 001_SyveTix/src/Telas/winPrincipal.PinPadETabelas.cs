/*
 * Runs several headless operations of the main form and reports each outcome to a calling
 * application as a message built by RetornaMensagemAplicacaoSemTela and sent with
 * RetornaComunicacaoAplicacao. The operations are checking whether the PIN pad answers, refreshing
 * PIN pad tables, fetching a POS card receipt from a remote API, and fetching helper executables.
 * Device paths first put TEFd in no-screen mode with this form as its manager. The receipt flow
 * reads ParamTransacoes.dat, validates it, queries the API and may ask the caller for an
 * authorization code or a menu choice through Aguardar and sRespEntraString. The ClientM download
 * links its completion handler and its waiting method through marker files on disk.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using SyveTix.Classes;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Security;
using System.Threading.Tasks;
using System.Globalization;
using System.Text;

namespace SyveTix.Telas
{
    public partial class winPrincipal : Form, IGerenciadorSemTelas
    {
        #region VerificaPresencaPinPad

        /// <summary>
        /// Rewrites the port in dposlocal.ini, switches TEFd to no-screen mode and asks the device
        /// for its information. A non-empty info string counts as a connected PIN pad. When
        /// RetornaDados is false, only the default message is shown and nothing is sent back to the
        /// caller, which is how VerificarEmail uses it. Any exception is logged and reported as an
        /// error, and the exchange is then aborted with code 11.
        /// </summary>
        public void VerificaPresencaPinPad(bool RetornaDados = true)
        {
            // The port rewrite runs before any TEFd call, so the device query uses the value just
            // written to dposlocal.ini.
            AtualizaPortaDposlocal();
            // This form is registered as the no-screen manager before InformacaoPinPad, so the
            // query runs in no-screen mode with this form as its manager.
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);
            string sPinPadInfo = "";
            string sRetornoAplicacao = "";
            try
            {
                TEFd.InformacaoPinPad(out sPinPadInfo);
                if (!RetornaDados)
                {
                    TEFd.ExibeMsgTela(objCliMC.MensagemPadrao);
                }
                else
                {
                    if (!string.IsNullOrEmpty(sPinPadInfo))
                    {
                        TEFd.ExibeMsgTela(objCliMC.MensagemPadrao);
                        // The Req001 and Resp001 files are removed only on a successful detection,
                        // before PINPAD OK is reported. The not-connected and error paths leave
                        // them in place.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"Req\Req001.txt"))
                        {
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"Req\Req001.txt");
                        }
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"Resp\Resp001.txt"))
                        {
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + @"Resp\Resp001.txt");
                        }
                        sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, "PINPAD OK", "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    }
                    else
                    {
                        sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, "PINPAD NAO CONECTADO", "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(sRetornoAplicacao);
                    }
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog(ex.Message);
                sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, "ERRO AO VERIFICAR STATUS DO PINPAD", "", "", 0, 0, 0, 0, 0);
                RetornaComunicacaoAplicacao(sRetornoAplicacao);
                AbortarComunicacaoAplicacao(11);
            }
        }

        /// <summary>
        /// Copies objCliMC.Porta into the Porta= line of dposlocal.ini, one lower than configured.
        /// For example, Porta "3" is written as Porta=2. A value such as "COM3" fails TryParse,
        /// which sets numPorta to 0, so nothing is written. A missing file is only logged, and
        /// exceptions are logged and not rethrown, so the PIN pad check always goes on.
        /// </summary>
        private void AtualizaPortaDposlocal()
        {
            try
            {
                var pathArquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dposlocal.ini");

                if (File.Exists(pathArquivo))
                {
                    if (!string.IsNullOrWhiteSpace(objCliMC?.Porta))
                    {
                        var numPorta = -1;
                        int.TryParse(objCliMC?.Porta, out numPorta);

                        // Only positive numbers are written, so the decremented value is never
                        // below zero. A port of 1 becomes Porta=0.
                        if (numPorta > 0)
                        {
                            numPorta--;
                            Util.SubstituirLinha(pathArquivo, "Porta=", $"Porta={numPorta}");
                        }
                    }
                }
                else
                {
                    Util.AdicionaLog($"Não foi encontrado o arquivo: {pathArquivo}");
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("AtualizaPortaDposlocal() - Erro: " + ex.Message, ex.StackTrace);
            }

        }
        #endregion

        #region frmPrincipal Waiting
        /// <summary>
        /// Hides the window by making it fully transparent instead of minimizing it. The tOcultar
        /// tick below restores it and stops the timer, so the window stays invisible for one timer
        /// interval.
        /// </summary>
        private void bOcultarTela_Click(object sender, EventArgs e)
        {
            Opacity = 0;
            tOcultar.Start();
        }

        private void tOcultar_Tick(object sender, EventArgs e)
        {
            Opacity = 1;
            tOcultar.Stop();
        }
        #endregion

        #region EMAIL
        /// <summary>
        /// Returns true when Email.exe exists at the end, downloading and extracting email.zip
        /// first if it is missing. A download, extraction or delete error is caught and logged and
        /// returns false. So does a file that vanishes after extraction, for example one removed by
        /// antivirus quarantine.
        /// </summary>
        private bool VerificarEmail()
        {
            Util.AdicionaLog("Verificando se existe o email.exe");
            var localEmail = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Email.exe");
            var localEmailZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "email.zip");
            try
            {
                if (!File.Exists(localEmail))
                {
                    Util.AdicionaLog("Será realizado o Download do email.exe");
                    // A leftover email.zip is removed first, so the File.Exists wait below can
                    // only see the new download.
                    if (File.Exists(localEmailZip))
                    {
                        Util.AdicionaLog("Removendo email.zip");
                        File.Delete(localEmailZip);
                    }

                    #region Download

                    var wc = new System.Net.WebClient();
                    // The download URL comes from the winPrincipal.urlEmailZip app setting and
                    // falls back to the fixed address when that key is absent.
                    wc.DownloadFile(System.Configuration.ConfigurationManager.AppSettings["winPrincipal.urlEmailZip"] ?? "https://arquivos.example/sistema/email.zip", localEmailZip);

                    int i = 0;
                    // WebClient.DownloadFile is synchronous, so this loop normally exits at once.
                    // It still waits up to 300 one-second sleeps, about five minutes, for the zip
                    // to appear.
                    while (!File.Exists(localEmailZip) && i < 300)
                    {
                        Thread.Sleep(1000);
                        i++;
                        Util.AdicionaLog("Aguardando o download do email.exe");
                    }

                    Util.AdicionaLog("Extraindo arquivo");
                    // ExtractToDirectory throws if any entry already exists in the base directory.
                    // The catch below then turns that into a false result.
                    System.IO.Compression.ZipFile.ExtractToDirectory(localEmailZip, AppDomain.CurrentDomain.BaseDirectory);

                    Util.AdicionaLog("Removendo email.zip");
                    File.Delete(localEmailZip);
                    // After a fresh download, only the default message is shown on the device
                    // (RetornaDados false). No PIN pad status is reported.
                    VerificaPresencaPinPad(false);
                    #endregion

                    #region Verifica
                    if (!File.Exists(localEmail))
                    {
                        Util.AdicionaLog("O Download do email.exe falhou ou o arquivo foi para quarentena!");
                        return false;
                    }
                    else
                    {
                        Util.AdicionaLog("Existe o email.exe!!!");
                    }
                    #endregion
                }
                else
                {
                    Util.AdicionaLog("Existe o email.exe!!!");
                    // When Email.exe is already present, the device message is refreshed only for
                    // the DownloadEmail operation.
                    if (objParametro.Operacao == enOperacao.DownloadEmail)
                    {
                        VerificaPresencaPinPad(false);
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("VerificarEmail() - ERRO: " + ex.Message, ex.StackTrace);
                return false;
            }
        }
        #endregion

        #region ATUALIZAR TABELAS
        /// <summary>
        /// Refreshes PIN pad tables in either of two reporting styles. In hidden mode it sends a
        /// start message, then a Retorno of SUCESSO or FALHA. In screen mode the same words go
        /// through GeraRetorno instead.
        /// </summary>
        private void AtualizarTabelas()
        {
            Util.AdicionaLog("AtualizaTabelas");
            if (objParametro.IsModoEscondido)
            {
                // No-screen mode and the manager are set only in hidden mode. The screen-mode
                // branch calls AtualizaTabelasPinPad with whatever mode TEFd already has.
                TEFd.setSemTelas(true);
                TEFd.setGerenciadorSemTelas(this);

                var retornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "INICIANDO ATUALIZACAO DE TABELAS", "", "", 0, 0, 0, 0, 0);
                RetornaComunicacaoAplicacao(retornoAplicacao);

                var retorno = (TEFd.AtualizaTabelasPinPad());

                Util.AdicionaLog($"Retorno atualizacao de tabelas: {retorno}", null, true);
                if (retorno)
                {
                    retornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, "SUCESSO", "", "", 0, 0, 0, 0, 0);
                    RetornaComunicacaoAplicacao(retornoAplicacao);
                }
                else
                {
                    retornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, "FALHA", "", "", 0, 0, 0, 0, 0);
                    RetornaComunicacaoAplicacao(retornoAplicacao);
                }
            }
            else
            {
                Util.AdicionaLog("Atualizacao Modo Tela", null, true);
                var retorno = (TEFd.AtualizaTabelasPinPad()) ? "SUCESSO" : "FALHA";
                GeraRetorno(retorno);
            }
        }

        /// <summary>
        /// Optionally erases the PIN pad tables on the configured port, then runs a credit sale to
        /// trigger the table download. A failed erase or any exception is reported to the caller as
        /// an ErroDisplay FALHA, and the sale is skipped.
        /// </summary>
        private void AtualizacaoTabelas(bool LimparTb)
        {
            var retorno = true;
            try
            {
                if (LimparTb)
                {
                    Util.AdicionaLog("Realizando limpeza antes de atualizar as tabelas");
                    // Only the digits of objCliMC.Porta are passed, so a value such as "COM3" is
                    // sent as "3".
                    retorno = TEFd.ApagaTabelasPinPad(Util.SoNumeros(objCliMC.Porta));
                }

                if (retorno)
                {
                    Util.AdicionaLog("Simulando uma Venda Credito para realizar a atualização de tabelas");
                    // Both flags are cleared so the simulated sale starts with no pending key
                    // press and no cancellation.
                    bTeclaPressionada = false;
                    bOperacaoCancelada = false;
                    VendeCredito();
                }
                else
                {
                    Util.AdicionaLog("Erro ao realizar a limpeza de tabelas");
                    var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, "FALHA", "", "", 0, 0, 0, 0, 0);
                    RetornaComunicacaoAplicacao(sRetornoAplicacao);
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("AtualizacaoTabelas() - ERRO: " + ex.Message, ex.StackTrace);
                var sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, "FALHA", "", "", 0, 0, 0, 0, 0);
                RetornaComunicacaoAplicacao(sRetornoAplicacao);
            }

        }

        #endregion

        #region Verifica Comprovante

        /// <summary>
        /// Builds a card receipt for a POS transaction found through the remote API and returns it
        /// to the caller as a field string. The parameters come from ParamTransacoes.dat, and the
        /// file is deleted once it has been read. With one match and an authorization or NSU
        /// filter, the receipt is sent directly. With several matches, the caller picks one from a
        /// menu. A missing file, invalid parameters, API failures and ownership mismatches all end
        /// with an ErroAbortar message.
        /// </summary>
        private void ComprovanteVendaPosTEF()
        {
            Util.AdicionaLog("Comprovante Venda POS TEF");

            string arquivo = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ParamTransacoes.dat");

            // The CNPJ defaults to the selected company and is overridden by the first line of
            // cnpj.dat when that file exists. This read sits outside the try block, so an empty
            // cnpj.dat makes cnpj[0] throw out of the method.
            VendaPosTef objVendaTef = new VendaPosTef() { Cnpj = objParametro.EmpresaSelecionada };

            //Lê Cnpj do Arquivo cnpj.dat
            if (System.IO.File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"cnpj.dat"))
            {
                string[] cnpj = File.ReadAllLines(AppDomain.CurrentDomain.BaseDirectory + @"cnpj.dat");
                objVendaTef.Cnpj = cnpj[0];
            }

            long idTransacao = -1;
            List<String> ListaIdTransacao = new List<String>();

            string arquivoConteudo = string.Empty;

            if (File.Exists(arquivo))
            {
                try
                {
                    string retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "CONSULTANDO TRANSACOES...", "", "", 0, 0, 0, 0, 0);
                    RetornaComunicacaoAplicacao(retorno);

                    using (StreamReader sr = new StreamReader(arquivo, Encoding.Default))
                    {
                        arquivoConteudo = sr.ReadToEnd();
                        sr.Close();
                    }

                    // Entries are separated by '¬' and read as KEY=VALUE. Keys are matched with
                    // Contains, so any entry whose text includes a key name is taken for that key.
                    // Only the part between the first and second '=' is kept, and an entry without
                    // '=' throws into the catch. For example, "NSU=123,456" gives Nsu
                    // ["123","456"].
                    foreach (string linha in arquivoConteudo.Split('¬'))
                    {
                        if (linha.Contains("DATAINICIO"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.DataInicio = linhaSeparada[1];
                        }

                        if (linha.Contains("DATAFIM"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.DataFim = linhaSeparada[1];
                        }

                        if (linha.Contains("HORAINICIO"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.HoraInicio = linhaSeparada[1];
                        }

                        if (linha.Contains("HORAFIM"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.HoraFim = linhaSeparada[1];
                        }

                        if (linha.Contains("PAGINA"))
                        {
                            var linhaSeparada = linha.Split('=');
                            // A blank PAGINA defaults to 1 and a blank QTDEREGISTROS to 100. A
                            // non-numeric value makes Convert.ToInt32 throw, which ends in the
                            // generic error.
                            objVendaTef.Pagina = string.IsNullOrWhiteSpace(linhaSeparada[1])
                                                    ? 1
                                                    : Convert.ToInt32(linhaSeparada[1]);
                        }

                        if (linha.Contains("QTDEREGISTROS"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.QtdeRegistros = string.IsNullOrWhiteSpace(linhaSeparada[1])
                                                        ? 100
                                                        : Convert.ToInt32(linhaSeparada[1]);
                        }

                        if (linha.Contains("NSU"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.Nsu = linhaSeparada[1].Split(',').ToList();
                        }

                        if (linha.Contains("AUTORIZACAO"))
                        {
                            var linhaSeparada = linha.Split('=');
                            objVendaTef.Autorizacao = linhaSeparada[1].Split(',').ToList();
                        }

                        if (linha.Contains("IDTRANSACAO"))
                        {
                            var linhaSeparada = linha.Split('=');
                            ListaIdTransacao = linhaSeparada[1].Split(',').ToList();
                        }
                    }

                    Util.AdicionaLog("Removendo arquivo de parametros");
                    // The file is deleted before validation, so every rejected request needs a new
                    // parameter file.
                    File.Delete(arquivo);

                    var variaveisVaziasOuNulas = Util.ObterNomesDeVariaveisVaziasOuNulas(objVendaTef);

                    // Empty or null fields only block the query when no IDTRANSACAO list was
                    // given.
                    if (variaveisVaziasOuNulas.Count > 0 && ListaIdTransacao.Count() == 0)
                    {
                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "NAO FOI POSSIVEL OBTER TRANSACOES, AS SEGUINTES INFORMACOES ESTAO AUSENTES: " + string.Join(",", variaveisVaziasOuNulas.ToArray()), "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                        return;
                    }

                    // Dates and times are validated in their separate dd/MM/yyyy and HH:mm:ss
                    // forms. They are combined by ConverteDataHora only after this check passes.
                    if (!ValidarDataHora(objVendaTef))
                    {
                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "FORMATO DE DATA OU HORA INVALIDO", "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                        return;
                    }

                    // Without a usable first authorization code, the caller is asked for one.
                    // MODO_ENTRA_STRING is set before the question so the answer is taken as free
                    // text, and it is read from sRespEntraString after Aguardar. A blank answer
                    // leaves the list unchanged. If the first element was blank, the new code is
                    // appended after it, giving for example ["", "123456"].
                    if (objVendaTef.Autorizacao == null || objVendaTef != null && objVendaTef.Autorizacao.Count == 0  || string.IsNullOrWhiteSpace(objVendaTef?.Autorizacao.ElementAt(0)))
                    {
                        modo = ModoOperacao.MODO_ENTRA_STRING;
                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, "INFORME O CODIGO DE AUTORIZACAO", "", "STRING", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                        Aguardar(false, "ComprovanteVendaPosTEF()", false);

                        var entraString = sRespEntraString;
                        if (!string.IsNullOrWhiteSpace(entraString))
                        {
                            objVendaTef.Autorizacao.Add(entraString);
                        }
                    }
                    objVendaTef.DataInicio = Util.ConverteDataHora(objVendaTef.DataInicio, objVendaTef.HoraInicio);
                    objVendaTef.DataFim = Util.ConverteDataHora(objVendaTef.DataFim, objVendaTef.HoraFim);
                    var res = MelnovoApi.GetTransacoesPos(objVendaTef, IdentSyveTix);

                    if (res == null)
                    {
                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "ERRO AO OBTER TRANSACOES, TENTE NOVAMENTE", "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                        return;
                    }

                    // Zero results are reported, but the method does not return here. Since zero
                    // matches neither the single-item branch nor the many-item branch, nothing
                    // more is sent.
                    if (res.quantidadeTotalDeItens == 0)
                    {
                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, "NAO FORAM ENCONTRADAS TRANSACOES", "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                    }

                    // A single match produces a receipt directly only when an authorization or NSU
                    // filter was given. A single match with neither filter reaches no branch
                    // below, so nothing more is sent.
                    if (objVendaTef.Autorizacao.Count > 0 || objVendaTef.Nsu.Count > 0)
                    {
                        if (res.quantidadeTotalDeItens == 1)
                        {
                            var trnComprovante = MelnovoApi.GetTransacaoComprovante(res.data.ElementAt(0).id);

                            if (trnComprovante == null)
                            {
                                retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "ERRO AO OBTER COMPROVANTE, TENTE NOVAMENTE", "", "", 0, 0, 0, 0, 0);
                                RetornaComunicacaoAplicacao(retorno);
                                return;
                            }

                            // The receipt's CNPJ, reduced to digits, must equal the selected
                            // company. The check is skipped when the selected company equals the
                            // fixed CNPJ value in this condition.
                            if (objParametro.EmpresaSelecionada != Util.SoNumeros(trnComprovante.cnpj) && objParametro.EmpresaSelecionada != "60177876000130")
                            {
                                retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "A TRANSACAO SELECIONADA NAO PERTENCE AO ESTABELECIMENTO", "", "", 0, 0, 0, 0, 0);
                                RetornaComunicacaoAplicacao(retorno);
                                return;
                            }
                            string comprovante = GerarComprovanteVendaPosTef(trnComprovante);

                            retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, comprovante, "", "", 0, 0, 0, 0, 0);
                            RetornaComunicacaoAplicacao(retorno);
                            return;
                        }
                    }

                    // For several matches, the menu is built from ConverteTrnSimples, which also
                    // takes objParametro.Valor. The chosen index is then looked up in the list
                    // built from the full result by ConverteTrn.
                    if (res.quantidadeTotalDeItens > 1)
                    {
                        var aguardaResp = true;
                        modo = ModoOperacao.MODO_ENTRA_STRING;
                        var listaTransacoes = TrnPosTef.ConverteTrnSimples(res, objParametro.Valor);
                        var listaTransacaoComprovante = TrnPosTef.ConverteTrn(res);

                        if (listaTransacoes.Count == 0)
                        {
                            retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, "NAO FORAM ENCONTRADAS TRANSACOES", "", "", 0, 0, 0, 0, 0);
                            RetornaComunicacaoAplicacao(retorno);
                            return;
                        }

                        string menu = Util.ConverterTrnMenu(listaTransacoes);
                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Menu, "INFORME A TRANSACAO DESEJADA PARA A IMPRESSAO DO COMPROVANTE", menu, "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                        Aguardar(false, "ComprovanteVendaPosTEF", false);

                        int indice = -1;
                        // The loop re-prompts until the answer names an existing Indice. TryParse
                        // sets 0 on failure, so an answer such as "abc" becomes 0 and is rejected
                        // as INDICE INVALIDO. The answer "2" is rejected too when no transaction
                        // has Indice "2".
                        while (aguardaResp)
                        {
                            int.TryParse(sRespEntraString, out indice);
                            if (indice == -1  || indice <= 0)
                            {
                                retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "INDICE INVALIDO", "", "", 0, 0, 0, 0, 0);
                                RetornaComunicacaoAplicacao(retorno);
                                Aguardar(false, "ComprovanteVendaPosTEF", false);
                            }
                            else
                            {
                                var transacao = listaTransacaoComprovante.Transacoes.Where(x => x.Indice == indice.ToString()).FirstOrDefault();
                                if (transacao == null)
                                {
                                    retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "INDICE INVALIDO", "", "", 0, 0, 0, 0, 0);
                                    RetornaComunicacaoAplicacao(retorno);
                                    Aguardar(false, "ComprovanteVendaPosTEF", false);
                                }
                                else
                                {
                                    idTransacao = transacao.Id;
                                    aguardaResp = false;
                                }
                            }
                        }

                        // The receipt for the chosen transaction goes through the same null and
                        // ownership checks as the single-match path.
                        var trnComprovante = MelnovoApi.GetTransacaoComprovante(idTransacao);

                        if (trnComprovante == null)
                        {
                            retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "ERRO AO OBTER COMPROVANTE, TENTE NOVAMENTE", "", "", 0, 0, 0, 0, 0);
                            RetornaComunicacaoAplicacao(retorno);
                            return;
                        }

                        if (objParametro.EmpresaSelecionada != Util.SoNumeros(trnComprovante.cnpj) && objParametro.EmpresaSelecionada != "60177876000130")
                        {
                            retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "A TRANSACAO SELECIONADA NAO PERTENCE AO ESTABELECIMENTO", "", "", 0, 0, 0, 0, 0);
                            RetornaComunicacaoAplicacao(retorno);
                            return;
                        }

                        string comprovante = GerarComprovanteVendaPosTef(trnComprovante);

                        retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, comprovante, "", "", 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(retorno);
                        return;
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from parsing, the API calls or receipt building ends here with
                    // an ErroAbortar message.
                    Util.AdicionaLog("VendaPosTEF() - ERRO: " + ex.Message, ex.StackTrace);
                    string retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "ERRO AO OBTER COMPROVANTE, SE O ERRO PERSISTIR ENTRE EM CONTATO COM O SUPORTE TECNICO", "", "", 0, 0, 0, 0, 0);
                    RetornaComunicacaoAplicacao(retorno);
                    return;
                }
            }
            else
            {
                // Without ParamTransacoes.dat there is nothing to query, so the request is
                // rejected outright.
                string retorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "OS PARAMETROS INFORMADOS ESTAO INCORRETOS", "", "", 0, 0, 0, 0, 0);
                RetornaComunicacaoAplicacao(retorno);
                return;
            }
        }

        /// <summary>
        /// Checks only the format of the four fields, using exact parsing with the invariant
        /// culture, and returns false at the first failure. Times are checked before dates. HH
        /// needs two digits, so "9:05:00" fails. An impossible date such as "31/02/2024" also
        /// fails. The start and end values are not compared with each other.
        /// </summary>
        private bool ValidarDataHora(VendaPosTef vendaPosTef)
        {
            Util.AdicionaLog("ValidarDataHora()");
            string formatoHora = "HH:mm:ss";
            string formatoData = "dd/MM/yyyy";
            CultureInfo culture = CultureInfo.InvariantCulture;

            // Validar HoraInicio
            DateTime resultadoHoraInicio;
            if (!DateTime.TryParseExact(vendaPosTef.HoraInicio, formatoHora, culture, DateTimeStyles.None, out resultadoHoraInicio))
            {
                Util.AdicionaLog("HoraInicio no formato inválido: " + vendaPosTef.HoraInicio);
                return false;
            }

            // Validar HoraFim
            DateTime resultadoHoraFim;
            if (!DateTime.TryParseExact(vendaPosTef.HoraFim, formatoHora, culture, DateTimeStyles.None, out resultadoHoraFim))
            {
                Util.AdicionaLog("HoraFim no formato inválido: " + vendaPosTef.HoraFim);
                return false;
            }

            // Validar DataInicio
            DateTime resultadoDataInicio;
            if (!DateTime.TryParseExact(vendaPosTef.DataInicio, formatoData, culture, DateTimeStyles.None, out resultadoDataInicio))
            {
                Util.AdicionaLog("DataInicio no formato inválido: " + vendaPosTef.DataInicio);
                return false;
            }

            // Validar DataFim
            DateTime resultadoDataFim;
            if (!DateTime.TryParseExact(vendaPosTef.DataFim, formatoData, culture, DateTimeStyles.None, out resultadoDataFim))
            {
                Util.AdicionaLog("DataFim no formato inválido: " + vendaPosTef.DataFim);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Returns the receipt as '¬'-separated CAMPO fields for the caller. CAMPO122 carries the
        /// API receipt text, and CAMPO0121 carries a shorter receipt built here with '|' between
        /// its lines.
        /// </summary>
        private string GerarComprovanteVendaPosTef(TransacaoComprovantePOS ObjTrn)
        {
            StringBuilder ret = new StringBuilder();

            //BIN CARTAO
            String Bin = (!String.IsNullOrWhiteSpace(ObjTrn.cartao.numero)) ? ObjTrn?.cartao?.numero.PadRight(16, '0').Substring(0, 6) : "000000";
            String Final = (!String.IsNullOrWhiteSpace(ObjTrn.cartao.numero)) ? ObjTrn?.cartao?.numero.PadRight(16, '0').Substring(12, 4) : "0000";

            // Both value formats below use the current culture. With a "." separator, 1234.5
            // becomes "1234.50". Otherwise, for example under pt-BR, it becomes "1.234,50".
            string sSeparador = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;


            #region COMPROVANTE

            // Real newline characters and literal backslash-n sequences both become '|', so the
            // receipt text fits on one field line.
            var comprovante = ObjTrn.comprovante.Replace('\n', '|').Replace("\\n", "|");

            ret.Append("CAMPO0160=¬");
            if (sSeparador == ".")
            {
                ret.Append("CAMPO0002=" + ObjTrn.valor.ToString("0.00") + "¬");
            }
            else
            {
                ret.Append("CAMPO0002=" + ObjTrn.valor.ToString("#,##0.00") + "¬");
            }
            ret.Append($"CAMPO0132={ObjTrn.bandeira.id}¬");
            ret.Append($"CAMPO0131={ObjTrn.adquirente.id}¬");
            ret.Append("CAMPO0135=" + ObjTrn.autorizacao + "¬");
            ret.Append("CAMPO0133=" + ObjTrn.nsu + "¬");
            ret.Append($"CAMPO0505={ObjTrn.parcela}¬");
            // "###0.00" always prints two decimals and no group separator. For example, 2.5
            // becomes "2.50" or "2,50", depending on the culture.
            ret.Append("CAMPO0504=" + ObjTrn.valorTaxa.ToString("###0.00") + "¬");
            ret.Append("CAMPO0136=" + Bin + "¬");
            ret.Append("CAMPO1190=" + Final + "¬");
            ret.Append("CAMPO0950=" + Util.RetornaCnpjAutorizadora(ObjTrn.adquirente.nome.ToUpper()) + "¬");
            ret.Append("CAMPO1003=¬");
            ret.Append("CAMPO0134=" + ObjTrn.nsuHost + "¬");
            ret.Append($"CAMPO0513={ObjTrn.cartao.vencimento}¬");
            // From here on, each field is prefixed with '¬' instead of suffixed, so CAMPO122 is
            // followed by exactly one separator.
            ret.Append("CAMPO122=" + comprovante);
            ret.Append("¬CAMPO0003=1");
            ret.Append("¬CAMPO9999=" + ObjTrn.bandeira.nome);
            ret.Append("¬CAMPO9998=" + ObjTrn.adquirente.nome);
            ret.Append("¬CAMPO4221=N");
            ret.Append($"¬CAMPO0100={ObjTrn.servico.id}");
            ret.Append("¬CAMPO0101=" + ObjTrn.servico.nome);

            // CAMPO2620 is included only when the transaction has a payment id.
            if (!String.IsNullOrEmpty(ObjTrn.pagamentoId))
            {
                ret.Append("¬CAMPO2620=" + ObjTrn.pagamentoId);
            }

            #endregion

            #region Gerar ComprovanteVendaPosTef

            StringBuilder strComp = new StringBuilder();

            // A non-null dataComprovante marks the receipt as a reprint. A CANCELADO status adds a
            // cancellation header after it.
            if (ObjTrn.dataComprovante != null)
            {
                strComp.Append($"*** REIMPRESSAO ***|");
            }

            if (ObjTrn.status.id == Status.CANCELADO)
            {
                strComp.Append($"CANCELAMENTO DE TRANSACAO|");
            }

            strComp.Append($"{ObjTrn.adquirente.nome}  {ObjTrn.bandeira.nome}|");
            strComp.Append($"************{Final}|");
            strComp.Append($"CV: {ObjTrn.nsu}   AUTO: {ObjTrn.autorizacao}|");
            // The installment count is padded to two digits, so 3 prints as "03". The value here
            // always uses the grouped format, unlike CAMPO0002.
            strComp.Append($"VALOR: R$ {ObjTrn.valor.ToString("#,##0.00")}  QTDE PARC: {ObjTrn.parcela.ToString().PadLeft(2, '0')}|");
            strComp.Append($"CUPOM FISCAL:    PDV: {ObjTrn.pdv}|");
            // The printed CNPJ comes from the selected company, not from the transaction's own
            // cnpj field.
            strComp.Append($"CNPJ EMITENTE: {Util.FormataCnpj(objParametro.EmpresaSelecionada)}|");
            strComp.Append($"{ObjTrn.dataAdministradora}  {ObjTrn.servico.nome}");
            ret.Append($"¬CAMPO0121={strComp}");

            #endregion

            return ret.ToString();
        }



        #endregion



        #region Responsaveis por baixar o ClientM

        #region DOWNLOAD CLIENTM
        /// <summary>
        /// Stores the result of DownloadClientM in RetDownloadClientM. DownloadClientM contains no
        /// await, so it completes before the first await here resumes. The field is therefore set
        /// by the time this call returns.
        /// </summary>
        private async void BaixarClientM()
        {
            if (await DownloadClientM())
            {
                RetDownloadClientM = true;
            }
            else
            {
                RetDownloadClientM = false;
            }
        }

        /// <summary>
        /// Starts an asynchronous download of ClientM.zip, then spins until
        /// DownloadClientMConcluido creates either fimDownload.dat or errDownload.dat. It returns
        /// false on a start error or an error marker, and true otherwise. Each marker is deleted
        /// once read, so a later run does not see a stale result.
        /// </summary>
        private async Task<bool> DownloadClientM()
        {
            Util.AdicionaLog("Realizando Download do ClientM.zip");

            var destinoZip = AppDomain.CurrentDomain.BaseDirectory + "ClientM.zip";
            var endFim = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fimDownload.dat");
            var endErr = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errDownload.dat");

            try
            {
                var wc = new System.Net.WebClient();
                // The URL comes from the winPrincipal.urlClientMZip app setting, with a fixed
                // fallback address.
                var fileUri = new Uri(System.Configuration.ConfigurationManager.AppSettings["winPrincipal.urlClientMZip"] ?? "https://arquivos.example/sistema/clientM.zip");
                wc.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadClientMConcluido);
                wc.DownloadProgressChanged += new System.Net.DownloadProgressChangedEventHandler(Download.DownloadProgresso);

                // Task.Run(...).Wait() only waits for the download to start, not to finish.
                // Starting it on a thread-pool thread leaves no UI synchronization context to
                // capture, so the completion handler runs while this thread spins below.
                Task.Run(() => wc.DownloadFileAsync(fileUri, destinoZip)).Wait();
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro: " + ex.Message);
                return false;
            }

            // This loop has no sleep or timeout. It ends only when the completion handler writes a
            // marker file.
            while (!File.Exists(endFim) && !File.Exists(endErr))
            {
                Console.WriteLine("Baixando....");
            }

            // The error path reports through RetornaComunicacao, not RetornaComunicacaoAplicacao
            // as the other operations in this class do.
            if (File.Exists(endErr))
            {
                string sRetornoAplicacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "ERRO NO DOWNLOAD DOS ARQUIVOS, TENTE NOVAMENTE", "", "", 0, 0, 0, 0, 0);
                RetornaComunicacao(sRetornoAplicacao);
                Util.AdicionaLog($"Excluindo arquivo: errDownload.dat");
                File.Delete(endErr);

                return false;
            }
            else if (File.Exists(endFim))
            {
                Util.AdicionaLog($"Excluindo arquivo: fimDownload.dat");
                File.Delete(endFim);
                return true;
            }
            else
            {
                return true;
            }
        }


        /// <summary>
        /// Turns the download outcome into a marker file for DownloadClientM. On success it
        /// extracts the zip, deletes it, replaces ClientM.exe with the copy from the extracted
        /// ClientM folder and removes that folder. The success marker is created only after these
        /// steps, so the waiter never proceeds early. Cancellation, error, a missing zip or any
        /// exception writes errDownload.dat, so the waiting loop always gets a marker.
        /// </summary>
        private static void DownloadClientMConcluido(object sender, AsyncCompletedEventArgs e)
        {
            // The handler is static and cannot see the waiter's local paths, so it rebuilds the
            // same three paths from the base directory.
            var destinoZip = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM.zip");
            var endFim = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fimDownload.dat");
            var endErr = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errDownload.dat");

            try
            {
                if (e.Cancelled || e.Error != null)
                {
                    Util.AdicionaLog(e.Cancelled ? "Download do Arquivo Cancelado!" : "Erro no Download do Arquivo!");
                    if (e.Error != null)
                    {
                        Util.AdicionaLog(e.Error.ToString());
                    }
                    File.Create(endErr).Close();
                }
                else
                {
                    if (File.Exists(destinoZip))
                    {
                        Util.AdicionaLog("Extrair ClientM.zip");

                        Util.ExtractZip(destinoZip, AppDomain.CurrentDomain.BaseDirectory ?? "");

                        File.Delete(destinoZip);

                        // File.Move throws when the destination exists, so the old ClientM.exe is
                        // deleted first.
                        if (File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM.exe")))
                        {
                            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM.exe"));
                        }

                        // The zip must contain a ClientM folder holding ClientM.exe. Otherwise
                        // Move throws, and the catch writes the error marker.
                        File.Move(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM", "ClientM.exe"), Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM.exe"));
                        Directory.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM"), true);

                        Util.AdicionaLog("ClientM baixado, arquivo zip e pasta excluida");
                        File.Create(endFim).Close();
                    }
                    else
                        File.Create(endErr).Close();
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO DOWNLOAD - " + ex.Message, ex.StackTrace, true);
                File.Create(endErr).Close();
            }
        }

        #endregion


        #endregion
    }
}
