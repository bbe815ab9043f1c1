/*
 * Runs one payment-terminal session for the point-of-sale program that launches it, configured
 * from a single parameter string. The constructor sets up the session in a fixed order: it parses
 * the parameters, builds the PDV identification, and in hidden (no-window) mode builds an
 * in-memory configuration and re-identifies the installation when its cached record is missing or
 * stale. It then validates the company, possibly downloads an update, loads layout and
 * configuration, and clears the request and response files. In hidden mode a 100 ms timer drives
 * Procs, which reads the calling program's answer from Resp\Resp001.txt and stores it in the field
 * that matches the current modo. Procs then sets bTeclaPressionada, the flag that tells waiting
 * code an answer has arrived.
 */
using SyveTix.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.Threading;
using System.Timers;
using System.Windows.Forms;

namespace SyveTix.Telas
{
    public partial class winPrincipal : Form, IGerenciadorSemTelas
    {
        private const string imgFundo = "fundo_mc.png";
        private const string imgSplash = "splash_mc.png";
        private string urlBase = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Folder named "cupons" directly under the application's base directory.
        /// </summary>
        private string diretorioCupons = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cupons");
        /// <summary>
        /// The constructor dereferences this right after CarregaParametros returns true, so it must
        /// be set by then; nearly every later decision reads Operacao, IsModoEscondido or
        /// ArquivoConfiguracao from it.
        /// </summary>
        public Parametro objParametro;
        public CliSitef objCliSitef;
        /// <summary>
        /// Filled by CarregaArquivoCliMC when ArquivoConfiguracao is 1; its ConfirmacaoAutomatica
        /// value replaces the EFA setting, and its InfoPinpad value decides whether the pinpad is
        /// queried during the installation check.
        /// </summary>
        public CliMC objCliMC;
        public bool bAguardandoQualquerTecla;
        /// <summary>
        /// Procs sets this to true each time it consumes a response file, whatever the answer was.
        /// </summary>
        public bool bTeclaPressionada;
        /// <summary>
        /// Procs sets this when the response file contains ABORTAR in any letter case.
        /// </summary>
        public bool bOperacaoCancelada;
        public bool bCartaoDigitado;
        public bool bDigitada;
        public bool bSolicitouCartao;
        public bool bTransacaoFitCard;
        /// <summary>
        /// Holds the answer from Procs for any modo without a dedicated case, parsed as a long and
        /// cast to int; an unparsable answer gives 0.
        /// </summary>
        private int iOpcaoSelecionada;
        /// <summary>
        /// Chooses how Procs interprets the next answer: as text, number, formatted value, date or
        /// card data, or as a menu option by default.
        /// </summary>
        public ModoOperacao modo;
        public int iNumeroCasasValor;
        private Thread threadOperacao;
        private bool bPodeMatarExe;
        private bool bCadastrarPdv;

        //VARIÁVEIS UTILIZADAS QUANDO SEM TELA -- INICIO
        public bool blnMatarExecucaoSemExibicao { get; set; }
        public bool blnFinalizaTransacao { get; set; }
        public string sUltimoErro { get; set; }

        /// <summary>
        /// Procs resets this and bPassouMensagem to false after each consumed answer.
        /// </summary>
        public bool bIgnoraMensagem;
        public bool bPassouMensagem;
        /// <summary>
        /// Receives text answers, including dates, card data and formatted values; a value answer
        /// that does not parse leaves the previous content in place.
        /// </summary>
        private string sRespEntraString = "";
        /// <summary>
        /// Receives numeric answers; long.TryParse leaves 0 when the text is not a number.
        /// </summary>
        private long iRespEntraNumero = 0;
        /// <summary>
        /// Number of decimal places Procs uses to format a value answer; Procs resets it to 0 after
        /// each answer, so every value prompt has to set it again.
        /// </summary>
        private int iCasasDecimaisValor;
        /// <summary>
        /// Created only in hidden mode; each tick runs one Procs pass.
        /// </summary>
        private System.Windows.Forms.Timer tmTrocaMensagens;

        private string sCaminho = AppDomain.CurrentDomain.BaseDirectory + @"\ultimoControle.txt";
        private string strToken = "<API_TOKEN>";
        /// <summary>
        /// Read from the application settings key, with the literal URL as the fallback when the
        /// key is absent; the constructor reads it again on entry.
        /// </summary>
        private string urlApi = System.Configuration.ConfigurationManager.AppSettings["winPrincipal.urlApi"] ?? "https://api.pagamentos.example/Api/VendasQrCode/";
        private bool bMsgParcela = false;
        private string sCnpjMelnovoPay = "11222333000181";

        public string sCaminhoConfirmacao = AppDomain.CurrentDomain.BaseDirectory + @"\Confirmacao";
        public string sCaminhoDesfazimento = AppDomain.CurrentDomain.BaseDirectory + @"\Desfazimento";
        //VARIÁVEIS UTILIZADAS QUANDO SEM TELA -- FIM

        private bool IsMelnovoPay = false;

        //VARIAVÉIS BALCAO PLUS
        private IdentificacaoSyveTix IdentSyveTix;


        //VARIAVÉIS EFA
        private StreamReader srArqDll;

        //VARIAVÉIS IMPEDIMENTO PIXUP
        private bool SolicitaTelefone;

        /// <summary>
        /// Started as the first statement of the constructor, so it measures time from the moment
        /// the form object is created.
        /// </summary>
        Stopwatch stopwatch;
        TimeSpan ts;
        private string sRazao = "";
        private string ParametrosInicializacao;

        private List<KeyValuePair<string, string>> LstParametrosEspeciais = new List<KeyValuePair<string, string>>();
        private bool blnPodeExecutarKeyPress = true;

        /// <summary>
        /// First line of TefClientMC.dat, or empty when that file does not exist; compared against
        /// the cached installation record and split into its four dot-separated parts during the
        /// update check.
        /// </summary>
        private string VersaoTefClientMc = "";

        /// <summary>
        /// Read right after BaixarClientM to choose between the completion message and the
        /// download-error message.
        /// </summary>
        public bool RetDownloadClientM;

        private System.ComponentModel.IContainer components;
        private Panel pnCorpo;
        private Label lbEmpresa;
        private Label label1;
        private TextBox txtInfoValor;
        private Label lbTituloTela;
        private Button btnCancelar;
        private Button btnOK;
        private Label lbRodape;
        private TextBox txtValor;
        private Label lbSegundosTransacao;
        public ListBox lstMensagem;
        private Button btnDigitada;
        private Label lbTituloOpcao;
        private Button bOcultarTela;
        private ToolTip toolTip1;
        private System.Windows.Forms.Timer tOcultar;
        private Label lOcultar;

        /// <summary>
        /// Fixed to true, regardless of mode or parameters.
        /// </summary>
        public bool IsComunicacaoTxt
        {
            get { return true; }
        }

        /// <summary>
        /// Control.DoubleBuffered is protected, so it is reached through reflection with NonPublic
        /// | Instance, which lets it be set on any control passed in.
        /// </summary>
        public static void SetDoubleBuffered(Control c)
        {
            //Taxes: Remote Desktop Connection and painting
            //http://blogs.msdn.com/oldnewthing/archive/2006/01/03/508694.aspx
            if (SystemInformation.TerminalServerSession)
                return;

            PropertyInfo aProp =
                  typeof(Control).GetProperty(
                        "DoubleBuffered",
                        BindingFlags.NonPublic | BindingFlags.Instance);

            aProp.SetValue(c, true, null);
        }

        /// <summary>
        /// Adds WS_EX_COMPOSITED to the extended window style, which makes Windows paint the form
        /// and all its child controls bottom to top into one off-screen buffer and so reduces
        /// flicker when many labels change at once.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                var cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;   // Turn on WS_EX_COMPOSITED
                return cp;
            }
        }

        /// <summary>
        /// The process ends through Environment.Exit when the parameters cannot be loaded, the PDV
        /// is registered to another computer, the layout or configuration fails to load, the
        /// company is not configured, or the hidden-mode API query fails. Company validation
        /// failures in hidden mode instead return early, leaving blnMatarExecucaoSemExibicao set to
        /// true.
        /// </summary>
        public winPrincipal(string parametros)
        {
            stopwatch = new Stopwatch();
            stopwatch.Start();
            urlApi = System.Configuration.ConfigurationManager.AppSettings["winPrincipal.urlApi"] ?? "https://api.pagamentos.example/Api/VendasQrCode/";
            Util.AdicionaLog("Parametros - " + parametros, null, false, false);
            this.DoubleBuffered = true;
            InitializeComponent();
            SetDoubleBuffered(this);
            bDigitada = false;
            bSolicitouCartao = false;
            ParametrosInicializacao = parametros;

            // When the parameter string cannot be loaded, the process ends with exit code 0 before
            // any window or file is touched.
            if (!CarregaParametros(parametros))
                Environment.Exit(0);

            string sInfoPinPad = string.Empty;
            try
            {
                // Left-pads the PDV number to three digits, for example "7" becomes "007"; a null
                // Pdv stays null because of the null-conditional operators.
                objParametro.Pdv = objParametro?.Pdv?.PadLeft(3, '0');
                IdentSyveTix = new IdentificacaoSyveTix();
                IdentSyveTix.Ip = "";
                IdentSyveTix.Cnpj = objParametro.EmpresaSelecionada;
                IdentSyveTix.NumeroEmpresa = objParametro.CodigoTefEmpresa;
                IdentSyveTix.IsDll = objParametro.IsModoEscondido;
                IdentSyveTix.Pdv = objParametro.Pdv;
                IdentSyveTix.Host = Environment.MachineName;
                IdentSyveTix.Versao = Util.GetVersaoAssembly();
                IdentSyveTix.InfoPinPad = sInfoPinPad.Replace("\r", "").Replace("\n", "").Replace("\0", "");

                // Only the first line of TefClientMC.dat is used, as the version; any exception in
                // this block is logged and construction continues.
                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "TefClientMC.dat"))
                {
                    srArqDll = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "TefClientMC.dat");
                    VersaoTefClientMc = srArqDll.ReadLine();
                    srArqDll.Close();
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro ao obter dados sobre a aplicacao: " + ex.Message, ex.StackTrace, false, false);
            }

            // Hidden mode skips the configuration file and builds a one-company configuration in
            // memory, index "01" bound to the selected CNPJ, with EFA defaulting to "SIM".
            if (objParametro.IsModoEscondido)
            {
                Util.Configuracoes = new dtoConfiguracao();
                Util.Configuracoes.arrEmpresas.Add(new dtoConfiguracaoEmpresa() { INDICE = "01", CNPJ = objParametro.EmpresaSelecionada });
                Util.Configuracoes.EFA = "SIM";
                Util.AdicionaLog("Carregou configurações", null, false, false);

                // ArquivoConfiguracao 0 loads the Sitef file and 1 loads the CliMC file; any other
                // value loads neither.
                if (objParametro.ArquivoConfiguracao == 0)
                    CarregaArquivoSitef();

                if (objParametro.ArquivoConfiguracao == 1)
                {
                    CarregaArquivoCliMC();
                    if (objCliMC != null)
                        Util.Configuracoes.EFA = objCliMC.ConfirmacaoAutomatica;
                    Util.AdicionaLog("STATUS CONFIRMACAO AUTOMATICA: " + objCliMC?.ConfirmacaoAutomatica, null, false, false);
                }

                // A full identification is sent when InitializedSyveTix.dat is missing, or when no
                // file named with the current day as ddMMyyyy followed by "_infos.dat" exists, so
                // it runs at least once a day; the listed administrative operations never trigger
                // it here.
                if (objParametro.Operacao != enOperacao.CancelarVenda
                    && objParametro.Operacao != enOperacao.ConfirmarVenda
                    && objParametro.Operacao != enOperacao.StatusTransacao
                    && objParametro.Operacao != enOperacao.InfoPinPad
                    && objParametro.Operacao != enOperacao.PresencaPinPad
                    && objParametro.Operacao != enOperacao.DownloadEmail
                    && (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + "InitializedSyveTix.dat")
                        || !File.Exists(AppDomain.CurrentDomain.BaseDirectory + DateTime.Now.ToString("ddMMyyyy") + "_infos.dat")))
                {
                    Util.AdicionaLog("Será Feita Identificação dos Dados do PDV", null, false, false);
                    // A false result means the PDV number is already registered to another
                    // computer, so the error is reported and the process ends; true or null lets
                    // construction continue.
                    bool? bInstalacao = DadosInstalacaopdv(null);
                    if (bInstalacao == false)
                    {
                        string sMensagemPdv = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, "O PDV: \"" + objParametro.Pdv + "\", JA FOI INSTALADO EM OUTRO COMPUTADOR, VERIFIQUE SE O NUMERO ESTA CORRETO OU ENTRE EM CONTATO COM SUPORTE", "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                        RetornaComunicacaoAplicacao(sMensagemPdv);
                        Environment.Exit(0);
                    }
                }
                else
                {
                    // With both files present, the cached record is compared with the current
                    // environment, and the PDV is re-identified only when something has changed.
                    try
                    {
                        StreamReader srInicializacao;
                        string sLinhaVersao = string.Empty;
                        string sLinhaVersaoDll = string.Empty;
                        string sLinhaIdentificador = string.Empty;
                        string sLinhaHost = string.Empty;
                        string sLinhaVersaoEmail = string.Empty;
                        string sLinhaPinPad = string.Empty;
                        string sHost = string.Empty;
                        string sVersaoEmail = string.Empty;
                        string sPinPad = string.Empty;
                        string sVersaoEmailAtual = string.Empty;
                        string sPinPadAtual = string.Empty;
                        string sVersao = string.Empty;
                        string sIdentificador = string.Empty;
                        string sVersaoDll = string.Empty;

                        // The record holds six encrypted lines in a fixed order: version, DLL
                        // version, identifier, host, email version and pinpad. A missing line
                        // leaves its value empty, and only non-blank lines are decrypted.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "InitializedSyveTix.dat")
                            && objParametro.Operacao != enOperacao.CancelarVenda
                            && objParametro.Operacao != enOperacao.ConfirmarVenda)
                        {
                            srInicializacao = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + "InitializedSyveTix.dat");

                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Email.exe"))
                                sVersaoEmailAtual = Util.GetFileVersion(AppDomain.CurrentDomain.BaseDirectory + "Email.exe", false);
                            sVersaoEmailAtual = sVersaoEmailAtual.Replace(",", ".").Replace(" ", "");

                            if (!srInicializacao.EndOfStream)
                                sLinhaVersao = srInicializacao.ReadLine();
                            if (!srInicializacao.EndOfStream)
                                sLinhaVersaoDll = srInicializacao.ReadLine();
                            if (!srInicializacao.EndOfStream)
                                sLinhaIdentificador = srInicializacao.ReadLine();
                            if (!srInicializacao.EndOfStream)
                                sLinhaHost = srInicializacao.ReadLine();
                            if (!srInicializacao.EndOfStream)
                                sLinhaVersaoEmail = srInicializacao.ReadLine();
                            if (!srInicializacao.EndOfStream)
                                sLinhaPinPad = srInicializacao.ReadLine();
                            srInicializacao.Close();

                            if (!string.IsNullOrWhiteSpace(sLinhaVersao))
                                sVersao = new Criptografia().Decrypt(sLinhaVersao);
                            if (!string.IsNullOrWhiteSpace(sLinhaIdentificador))
                                sIdentificador = new Criptografia().Decrypt(sLinhaIdentificador);
                            if (!string.IsNullOrWhiteSpace(sLinhaVersaoDll))
                                sVersaoDll = new Criptografia().Decrypt(sLinhaVersaoDll);
                            if (!string.IsNullOrWhiteSpace(sLinhaHost))
                                sHost = new Criptografia().Decrypt(sLinhaHost);
                            if (!string.IsNullOrWhiteSpace(sLinhaVersaoEmail))
                                sVersaoEmail = new Criptografia().Decrypt(sLinhaVersaoEmail);
                            if (!string.IsNullOrWhiteSpace(sLinhaPinPad))
                                sPinPad = new Criptografia().Decrypt(sLinhaPinPad);

                            // The pinpad is queried only when the CliMC InfoPinpad setting equals
                            // "SIM" after upper-casing. Otherwise a fixed marker text is used,
                            // which the stored pinpad line must equal for the comparison to pass.
                            if (objCliMC?.InfoPinpad.ToUpper() == "SIM")
                            {
                                try
                                {
                                    TEFd.InformacaoPinPad(out sPinPadAtual);
                                    // Removes only the exact sequence CR LF followed by three NUL
                                    // characters, not each of those characters on its own.
                                    sPinPadAtual = sPinPadAtual.Replace("\r\n\0\0\0", "");
                                }
                                catch (Exception)
                                {
                                    Util.AdicionaLog("Nao foi possivel obter a identificacao do pinpad", null, false, false);
                                    sPinPadAtual = "";
                                }
                            }
                            else
                            {
                                sPinPadAtual = "DESABILITADA A IDENTIFICACAO";
                            }

                            // Any single difference in version, DLL version, host name, Email.exe
                            // version or pinpad identity causes a re-identification that passes
                            // the previously stored identifier; unlike the first identification,
                            // its result is not checked here.
                            if (sVersao != IdentSyveTix.Versao
                                || sVersaoDll != VersaoTefClientMc
                                || sHost != Environment.MachineName
                                || sVersaoEmail != sVersaoEmailAtual
                                || sPinPad != sPinPadAtual)
                            {
                                if (objParametro.Operacao != enOperacao.CancelarVenda
                                    && objParametro.Operacao != enOperacao.ConfirmarVenda
                                    && objParametro.Operacao != enOperacao.StatusTransacao
                                    && objParametro.Operacao != enOperacao.InfoPinPad
                                    && objParametro.Operacao != enOperacao.PresencaPinPad)
                                {
                                    Util.AdicionaLog("Será Feita Identificação dos Dados do PDV", null, false, false);
                                    DadosInstalacaopdv(sIdentificador);
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Util.AdicionaLog("Não foi posível identificar os dados da instalação, o arquivo pode estar danificado, será feito um novo envio", null, false, false);
                        Util.AdicionaLog("ERRO: " + ex.Message, ex.StackTrace, false, false);
                    }
                }

                string sErroEmpresa = string.Empty;
                // ValidarDadosEmpresa's message text selects the path below: one specific text
                // starts the update flow, another also deletes tec.tef, and any other text is
                // reported as it is.
                if (!ValidarDadosEmpresa(out sErroEmpresa))
                {
                    string sRetorno;
                    if (sErroEmpresa == "Atualizacao Necessaria, Refaca a Transacao")
                    {
                        string[] arrVersaoDll = VersaoTefClientMc.Split(new char[] { '.' });
                        if (arrVersaoDll.Length == 4)
                        {
                            if (Convert.ToInt32(arrVersaoDll[3]) < 150)
                            {
                                Util.AdicionaLog("***************", null, false, false);
                                Util.AdicionaLog("ATENÇÃO - DLL TefClientMC desatualizada, versão utilizada: [" + VersaoTefClientMc + "]", null, false, false);
                                Util.AdicionaLog("***************", null, false, false);
                                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tec.tef"));
                                sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, "ATUALIZE A DLL TEFCLIENTMC PARA CONTINUAR", "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                                RetornaComunicacaoAplicacao(sRetorno);
                            }
                        }
                        else
                        {
                            Util.AdicionaLog("***************", null, false, false);
                            Util.AdicionaLog("ATENÇÃO - Não foi possível determinar a versão da DLL TefClientMC, verifique se está utilizando a partir da 2024.XX.XX.150", null, false, false);
                            Util.AdicionaLog("***************", null, false, false);
                            File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tec.tef"));
                            sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "NAO FOI POSSIVEL IDENTIFICAR A VERSAO DLL TEFCLIENTMC, UTILIZE A VERSAO ATUALIZADA", "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                            RetornaComunicacaoAplicacao(sRetorno);
                            Thread.Sleep(3000);
                        }

                        try
                        {
                            // An existing ClientM.exe is moved into CLIENTM_OLD under a
                            // yyyyMMddHHmmss timestamped name, so repeated updates never overwrite
                            // each other; a failed move is only logged and the download is still
                            // attempted.
                            string sArquivoClientM = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ClientM.exe");
                            if (File.Exists(sArquivoClientM))
                            {
                                Util.AdicionaLog("Movendo versão anterior do ClientM.exe", null, false, false);
                                Util.GetFileVersion(sArquivoClientM, false);
                                if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CLIENTM_OLD")))
                                {
                                    Util.AdicionaLog("Criando pasta para versão anterior do ClientM.exe", null, false, false);
                                    Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CLIENTM_OLD"));
                                }
                                string sDestino = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CLIENTM_OLD", "ClientM-" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".exe");
                                File.Move(sArquivoClientM, sDestino);
                            }
                        }
                        catch (Exception ex)
                        {
                            Util.AdicionaLog("Mover ClientM.exe - Erro: " + ex.Message, ex.StackTrace, false, false);
                        }

                        // The calling program is told a download is in progress, and the code
                        // waits 1 s before BaixarClientM runs.
                        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "AGUARDE, BAIXANDO ATUALIZACAO...", "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                        RetornaComunicacaoAplicacao(sRetorno);
                        Thread.Sleep(1000);
                        BaixarClientM();

                        // On success the PDV data is cleared through Util.LimparDadosPdv. In both
                        // outcomes an ErroAbortar message ends the operation and construction
                        // stops here.
                        if (RetDownloadClientM)
                        {
                            sRetorno = "Atualizacao Concluida, Refaca a Transacao";
                            Util.AdicionaLog("Limpando os dados do PDV", null, false, false);
                            Util.LimparDadosPdv();
                        }
                        else
                        {
                            sRetorno = "Erro ao baixar atualizacao, Tente Novamente, Peristindo o erro entre em contato com o Suporte Tecnico";
                        }

                        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, sRetorno, "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                        RetornaComunicacaoAplicacao(sRetorno);
                        blnMatarExecucaoSemExibicao = true;
                        return;
                    }

                    // This configuration error also deletes tec.tef before the generic error
                    // handling below.
                    if (sErroEmpresa == "Erro ao atualizar as configurações de TEF do Cliente")
                        File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tec.tef"));

                    // Hidden mode sends the validation text as an ErroAbortar answer to the
                    // calling program and stops construction without showing any window.
                    if (objParametro.IsModoEscondido)
                    {
                        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, sErroEmpresa, "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                        RetornaComunicacaoAplicacao(sRetorno);
                        blnMatarExecucaoSemExibicao = true;
                        return;
                    }

                    winMessageBox msgErroEmpresa = new winMessageBox(enTipoMessageBox.Ok, sErroEmpresa);
                    msgErroEmpresa.ShowDialog();
                    return;
                }
            }
            else if (objParametro.ArquivoConfiguracao == 1)
                CarregaArquivoCliMC(); // a janela também lê o CliMC.ini (EXIBIRQRCODE, porta e mensagem do pinpad da carteira digital)

            Util.AdicionaLog("Carregou Parametros", null, false, false);
            Util.AdicionaLog("Carregou Layout", null, true, false);

            // The layout file's path is the base directory plus configuracoes_layout_tela.ocx,
            // with every "DEBUG" removed when the path contains it and otherwise every "SYVETIX",
            // ignoring case. For example "C:\App\SyveTix\" becomes
            // "C:\App\\\configuracoes_layout_tela.ocx", which Windows normalises to the file in
            // C:\App.
            if (AppDomain.CurrentDomain.BaseDirectory.ToUpper().Contains("DEBUG"))
                Util.sCaminhoArqConfig = System.Text.RegularExpressions.Regex.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\configuracoes_layout_tela.ocx", "DEBUG", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            else
                Util.sCaminhoArqConfig = System.Text.RegularExpressions.Regex.Replace(AppDomain.CurrentDomain.BaseDirectory + "\\configuracoes_layout_tela.ocx", "SYVETIX", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);

            try
            {
                // A missing or broken icon resource is only logged.
                Icon = Resource.Icone;
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Não foi possível adicionar o ícone ao aplicativo. Erro: " + ex.Message, ex.StackTrace, false, false);
            }

            txtInfoValor.GotFocus += new EventHandler(txtInfoValor_GotFocus);

            // With a window and no layout file on disk, Util.CarregaLayout is called and a failure
            // ends the process; in every other case a default dtoLayout is used.
            if (!File.Exists(Util.sCaminhoArqConfig) && !objParametro.IsModoEscondido)
            {
                Util.AdicionaLog("LAYOUT (configuracoes_layout_tela.ocx) -> " + Util.sCaminhoArqConfig, null, false, false);
                if (!Util.CarregaLayout())
                {
                    winMessageBox msgLayout = new winMessageBox(enTipoMessageBox.Ok, "Erro ao carregar o arquivo de Layout. Por favor, acione o SUPORTE.");
                    msgLayout.ShowDialog();
                    Environment.Exit(0);
                }
            }
            else
            {
                Util.Layout = new dtoLayout();
            }

            // The configuration file is loaded only when a window is shown, because hidden mode
            // already built its configuration in memory.
            if (!objParametro.IsModoEscondido && !Util.CarregaConfiguracoes())
            {
                string sErroConfiguracao = "Erro ao carregar o arquivo de configuração. Por favor, acione o SUPORTE.";
                if (objParametro.IsModoEscondido)
                {
                    string sRetornoConfiguracao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, sErroConfiguracao, "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                    RetornaComunicacaoAplicacao(sRetornoConfiguracao);
                }
                else
                {
                    winMessageBox msgConfiguracao = new winMessageBox(enTipoMessageBox.Ok, sErroConfiguracao);
                    msgConfiguracao.ShowDialog();
                }
                Environment.Exit(0);
            }

            Util.AdicionaLog("Carregou configurações", null, false, false);

            // The selected CNPJ must be one of the configured companies, except for
            // LimpezaDeTabelas and BaixaCertificado, which run without a matching company.
            if (Util.Configuracoes.arrEmpresas.FirstOrDefault(p => p.CNPJ == objParametro.EmpresaSelecionada) == null
                && objParametro.Operacao != enOperacao.LimpezaDeTabelas
                && objParametro.Operacao != enOperacao.BaixaCertificado)
            {
                string sErroEmpresaNaoEncontrada = "A empresa definida não foi encontrada! Por favor, entre em contato com o suporte!";
                if (objParametro.IsModoEscondido)
                {
                    string sRetornoEmpresa = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, sErroEmpresaNaoEncontrada, "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                    RetornaComunicacaoAplicacao(sRetornoEmpresa);
                }
                else
                {
                    winMessageBox msgEmpresa = new winMessageBox(enTipoMessageBox.Ok, sErroEmpresaNaoEncontrada);
                    msgEmpresa.ShowDialog();
                }
                Util.AdicionaLog(sErroEmpresaNaoEncontrada, null, false, false);
                Environment.Exit(0);
            }

            Util.AdicionaLog("Carregou empresa", null, false, false);

            // When the layout file exists, AjustaLayout applies it; otherwise ConfiguraDadosTela
            // sets up the screen. BaixaCertificado skips both.
            if (File.Exists(Util.sCaminhoArqConfig))
            {
                if (objParametro?.Operacao != enOperacao.BaixaCertificado)
                    AjustaLayout();
            }
            else if (objParametro?.Operacao != enOperacao.BaixaCertificado)
            {
                ConfiguraDadosTela();
            }

            // In hidden mode the calling program's answers arrive only through this timer polling
            // Procs every 100 ms; a windowed LimpezaDeTabelas runs minimised.
            if (objParametro.IsModoEscondido)
            {
                tmTrocaMensagens = new System.Windows.Forms.Timer();
                tmTrocaMensagens.Interval = 100;
                tmTrocaMensagens.Tick += new EventHandler(TmTrocaMensagens_Tick);
                tmTrocaMensagens.Start();
                Util.AdicionaLog("Carregou timers sem exibicao", null, false, false);
            }
            else if (objParametro.Operacao == enOperacao.LimpezaDeTabelas)
            {
                WindowState = FormWindowState.Minimized;
            }

            txtValor.ReadOnly = true;
            // Shows the transaction amount from the parameters formatted as currency.
            txtInfoValor.Text = Util.FormataMoeda(objParametro.Valor);
            blnMatarExecucaoSemExibicao = false;

            if (objParametro.IsModoEscondido)
            {
                try
                {
                    Util.AdicionaLog("Carregando dados Tef sem tela", null, false, false);
                    string sRetornoDpos = string.Empty;

                    // Before any operation except DownloadEmail, leftover Req001.txt and
                    // Resp001.txt files are removed so that Procs cannot take an answer from an
                    // earlier run as the answer to this one.
                    if (objParametro.Operacao != enOperacao.DownloadEmail)
                    {
                        string sMensagemCaptura = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "CAPTURANDO INFORMACOES", "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                        RetornaComunicacaoAplicacao(sMensagemCaptura);

                        try
                        {
                            Thread.Sleep(50);
                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt"))
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt");
                            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Resp\\Resp001.txt"))
                                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Resp\\Resp001.txt");
                            Thread.Sleep(50);
                        }
                        catch (Exception ex)
                        {
                            Util.AdicionaLog("Erro ao excluir Arquivos da pasta Req e Resp", null, false, false);
                            Util.AdicionaLog(ex.Message ?? "", ex.StackTrace, false, false);
                        }

                        // The second deletion runs outside the inner try, so an error here is
                        // handled by the outer catch, which flags the run to stop.
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt"))
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt");
                        if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Resp\\Resp001.txt"))
                            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Resp\\Resp001.txt");

                        Util.AdicionaLog(string.Format("Arquivo de configuração: {0}", objParametro.ArquivoConfiguracao), null, false, false);
                    }

                    // CriaArquivoDpos runs only for operations outside this list, which leaves out
                    // the wallet, PIX, pinpad, register, confirm, cancel and status operations.
                    // When it fails, its message is sent as ErroDisplay and the process ends.
                    if (objParametro.Operacao != enOperacao.LimparTela
                        && objParametro.Operacao != enOperacao.InfoPinPad
                        && objParametro.Operacao != enOperacao.PresencaPinPad
                        && objParametro.Operacao != enOperacao.CarteiraDigital
                        && objParametro.Operacao != enOperacao.PIX
                        && objParametro.Operacao != enOperacao.MercadoPago
                        && objParametro.Operacao != enOperacao.PicPay
                        && objParametro.Operacao != enOperacao.CancelarVendaCarteira
                        && objParametro.Operacao != enOperacao.RemoverVendaCarteira
                        && objParametro.Operacao != enOperacao.StatusVendaCarteira
                        && objParametro.Operacao != enOperacao.CadastrarCaixa
                        && objParametro.Operacao != enOperacao.CadastrarLoja
                        && objParametro.Operacao != enOperacao.ReimpressaoCarteiraDigital
                        && objParametro.Operacao != enOperacao.ConfirmarVenda
                        && objParametro.Operacao != enOperacao.CancelarVenda
                        && objParametro.Operacao != enOperacao.StatusTransacao
                        && objParametro.Operacao != enOperacao.DownloadEmail)
                    {
                        Util.AdicionaLog("CONSULTA DADOS API (CAPTURANDO INFORMACOES)", null, false, false);
                        if (!CriaArquivoDpos(out sRetornoDpos, true, false))
                        {
                            Util.AdicionaLog("FINALIZANDO CONSULTA DADOS API (CAPTURANDO INFORMACOES)***", null, false, false);
                            sRetornoDpos = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroDisplay, sRetornoDpos, "", "", 0, 0, decimal.Zero, decimal.Zero, 0);
                            RetornaComunicacaoAplicacao(sRetornoDpos);
                            blnMatarExecucaoSemExibicao = true;
                            Util.AdicionaLog("Fechando Aplicativo forçadamente. ERRO: " + sRetornoDpos, null, false, false);
                            Environment.Exit(0);
                        }
                        Util.AdicionaLog("FINALIZANDO CONSULTA DADOS API (CAPTURANDO INFORMACOES)", null, false, false);
                    }
                }
                catch (Exception ex)
                {
                    Util.AdicionaLog("ERRO - " + ex.Message, ex.StackTrace, true, false);
                    blnMatarExecucaoSemExibicao = true;
                }
            }

            // The IsMelnovoPay flag comes from VerificaMelnovoPay for every operation except
            // screen clearing, the two pinpad queries and DownloadEmail, where it stays false.
            if (objParametro.Operacao != enOperacao.LimparTela
                && objParametro.Operacao != enOperacao.InfoPinPad
                && objParametro.Operacao != enOperacao.PresencaPinPad
                && objParametro.Operacao != enOperacao.DownloadEmail)
            {
                IsMelnovoPay = VerificaMelnovoPay();
            }
        }

        /// <summary>
        /// Ignores its input and returns a new 1024-byte buffer with a reported length of 0.
        /// </summary>
        public void Teste(byte[] _DataIn2, ushort _DataInLen, out byte[] _DataOut, out ushort _DataOutLen)
        {
            _DataOut = new byte[1024];
            _DataOutLen = 0;
        }

        /// <summary>
        /// The timer is stopped while Procs runs, so the 100 ms interval is counted from the end of
        /// each pass.
        /// </summary>
        private void TmTrocaMensagens_Tick(object sender, EventArgs e)
        {
            tmTrocaMensagens.Stop();
            Procs();
            tmTrocaMensagens.Start();
        }

        /// <summary>
        /// Each pass creates the Resp folder if needed and reads Resp001.txt when it exists. It
        /// waits 50 ms first so the writer can finish, and removes newlines from the text. Unless
        /// the answer is ABORTAR, it stores the answer according to modo, then signals and resets
        /// the waiting flags and deletes the file, so each answer is used exactly once.
        /// </summary>
        private void Procs()
        {
            string sPastaResp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resp");
            if (!Directory.Exists(sPastaResp))
                Directory.CreateDirectory(sPastaResp);

            string sConteudo = string.Empty;
            string sArquivoResp = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resp", "Resp001.txt");
            try
            {
                if (File.Exists(sArquivoResp) || !string.IsNullOrEmpty(sConteudo))
                {
                    if (string.IsNullOrEmpty(sConteudo))
                    {
                        Thread.Sleep(50);
                        try
                        {
                            // Only a denied read is caught here; the pass then continues with an
                            // empty answer, which becomes an empty string or zero according to
                            // modo.
                            sConteudo = File.ReadAllText(sArquivoResp).Replace(Environment.NewLine, "");
                        }
                        catch (UnauthorizedAccessException ex)
                        {
                            Util.AdicionaLog("ERRO: " + ex.Message, null, false, false);
                        }
                    }

                    Util.AdicionaLog("RETORNO LEITURA Resp001.txt: " + sConteudo, null, false, false);

                    if (sConteudo.ToUpper().Equals("ABORTAR"))
                    {
                        bOperacaoCancelada = true;
                    }
                    else
                    {
                        long lNumero = 0L;
                        decimal dValor = default(decimal);
                        switch (modo)
                        {
                            case ModoOperacao.MODO_ENTRA_STRING:
                                sRespEntraString = sConteudo;
                                break;
                            case ModoOperacao.MODO_ENTRA_NUMERO:
                                long.TryParse(sConteudo, out lNumero);
                                iRespEntraNumero = lNumero;
                                break;
                            case ModoOperacao.MODO_ENTRA_VALOR:
                            case ModoOperacao.MODO_ENTRA_VALOR_ESPECIAL:
                                // Parsing and formatting use the current culture. With
                                // iCasasDecimaisValor of 2 under pt-BR, "1234,5" is formatted as
                                // "1.234,50", and removing the dots gives "1234,50".
                                // "0".PadLeft(n, '0') produces n zeros for the format string.
                                if (decimal.TryParse(sConteudo, out dValor))
                                {
                                    if (iCasasDecimaisValor > 0)
                                    {
                                        string sCasas = "0".PadLeft(iCasasDecimaisValor, '0');
                                        sRespEntraString = dValor.ToString("#,##0." + sCasas).Replace(".", "");
                                    }
                                    else
                                    {
                                        sRespEntraString = sConteudo;
                                    }
                                }
                                break;
                            case ModoOperacao.MODO_ENTRA_DATA:
                                sRespEntraString = sConteudo;
                                break;
                            case ModoOperacao.MODO_ENTRA_DATAVALIDADE:
                                sRespEntraString = sConteudo;
                                break;
                            case ModoOperacao.MODO_ENTRA_CARTAO:
                            case ModoOperacao.MODO_ENTRA_CODIGO_SEGURANCA:
                                sRespEntraString = sConteudo;
                                break;
                            // Any other modo treats the answer as a menu option number, so an
                            // unparsable answer selects option 0.
                            default:
                                try
                                {
                                    long.TryParse(sConteudo, out lNumero);
                                    iOpcaoSelecionada = (int)lNumero;
                                }
                                catch (Exception ex)
                                {
                                    Util.AdicionaLog("COMANDO DEFAULT: " + ex.Message, null, false, false);
                                }
                                break;
                        }
                        Util.AdicionaLog("Leu o Retorno: " + sConteudo, null, false, false);
                    }

                    // Whatever the answer was, the waiting code is released through
                    // bTeclaPressionada; the file is deleted so the next tick does not read it
                    // again.
                    bTeclaPressionada = true;
                    bIgnoraMensagem = false;
                    bPassouMensagem = false;
                    iCasasDecimaisValor = 0;
                    Util.AdicionaLog("DELETANDO ARQUIVO Resp001.txt:", null, true, false);
                    File.Delete(sArquivoResp);
                    Util.AdicionaLog("Procs():", null, true, false);
                    Util.AdicionaLog(string.Format("bTeclaPressionada: {0}", bTeclaPressionada), null, false, false);
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO: " + ex.Message, null, false, false);
            }
        }

        /// <summary>
        /// Moves focus from the read-only amount display to txtValor as soon as the display
        /// receives it.
        /// </summary>
        private void txtInfoValor_GotFocus(object sender, EventArgs e)
        {
            txtValor.Focus();
        }

        private void winPrincipal_Load(object sender, EventArgs e)
        {
            // The window stays above all others for every operation except CarteiraDigital.
            if (objParametro.Operacao != enOperacao.CarteiraDigital)
                TopMost = true;
        }

        /// <summary>
        /// Focus goes to the form and then to the message list, with Application.DoEvents after
        /// each step so pending window messages are handled in between.
        /// </summary>
        private void winPrincipal_Activated(object sender, EventArgs e)
        {
            this.Focus();
            Application.DoEvents();
            lstMensagem.Focus();
            Application.DoEvents();
        }
    }
}
