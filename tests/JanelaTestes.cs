using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using SyveTix.Classes;
using SyveTix.Telas;
using Xunit;

// O modo janela (campo 7 = 0) como uma pessoa o usa. Duas maneiras de dirigir a janela, ambas pelo código do programa:
// - JanelaNoProcesso: a winPrincipal de verdade aberta neste processo; a pergunta da biblioteca roda numa thread de trabalho,
//   como em IniciaOperacao, e o teste dispara os handlers dos controles (teclas, cliques) enquanto bombeia as mensagens.
// - Programa: o SyveTix.exe numa cópia temporária da pasta (o stand-in guarda ali o seu estado), com a tela do teste (xvfb-run),
//   dirigido por teclas e cliques do xdotool; as perguntas e o resultado aparecem em Req\Req001.txt, como o programa os grava.
public class JanelaTestes
{
    const string Cartao = "4111111111111111";
    static readonly string sPastaTestes = AppDomain.CurrentDomain.BaseDirectory;
    static string PastaStubs => Path.GetFullPath(Path.Combine(sPastaTestes, "..", "..", "..", "..", "stubs"));

    static string Parametros(int iOperacao, string sNsu = "0", string sCnpj = "12345678000195", string sArquivoConfiguracao = "0") =>
        $"{iOperacao}¬{sCnpj}¬1¬123¬10,00¬{sNsu}¬20261218¬0¬001¬0001¬{sArquivoConfiguracao}¬0";

    static bool Espera(Func<bool> condicao, int iMilissegundos = 30000, bool blnBombeia = false)
    {
        var cronometro = Stopwatch.StartNew();
        while (!condicao())
        {
            if (cronometro.ElapsedMilliseconds > iMilissegundos)
                return false;
            if (blnBombeia)
                Application.DoEvents();
            Thread.Sleep(20);
        }
        return true;
    }

    sealed class JanelaNoProcesso : IDisposable
    {
        public readonly winPrincipal Form;
        readonly CultureInfo culturaAnterior = Thread.CurrentThread.CurrentCulture;
        readonly string sArquivoReq = Path.Combine(sPastaTestes, "Req", "Req001.txt");
        readonly string sReqAnterior;

        public JanelaNoProcesso(int iOperacao)
        {
            Thread.CurrentThread.CurrentCulture = new CultureInfo("pt-BR");
            sReqAnterior = File.Exists(sArquivoReq) ? File.ReadAllText(sArquivoReq) : null;
            File.Delete(sArquivoReq);
            Form = new winPrincipal(Parametros(iOperacao));
            Form.Show();
            Bombeia(300);
        }

        public T Controle<T>(string sNome) where T : Control => (T)typeof(winPrincipal).GetField(sNome, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(Form);
        public ListBox Lista => Controle<ListBox>("lstMensagem");
        public TextBox CaixaDeValor => Controle<TextBox>("txtValor");

        public void Handler(string sNome, EventArgs e) => typeof(winPrincipal).GetMethod(sNome, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Form, new object[] { null, e });

        public void Bombeia(int iMilissegundos) => Espera(() => false, iMilissegundos, true);
        public bool EsperaBombeando(Func<bool> condicao, int iMilissegundos = 10000) => Espera(condicao, iMilissegundos, true);

        // A pergunta gravada em Req001.txt vem logo antes de Aguardar: dali em diante a janela a espera.
        public bool EsperaPergunta(string sMensagem)
        {
            bool blnChegou = EsperaBombeando(() => File.Exists(sArquivoReq) && File.ReadAllText(sArquivoReq).Contains("\"Mensagem\":\"" + sMensagem + "\""));
            Bombeia(300);
            return blnChegou;
        }

        // O que o TextBox faz com cada tecla que txtValor_KeyPress não tratou (e.Handled).
        public void Digita(string sTexto)
        {
            foreach (char c in sTexto)
            {
                var e = new KeyPressEventArgs(c);
                Handler("txtValor_KeyPress", e);
                if (e.Handled)
                    continue;
                if (c == '\b')
                    CaixaDeValor.Text = CaixaDeValor.Text.Substring(0, Math.Max(0, CaixaDeValor.Text.Length - 1));
                else if (CaixaDeValor.Text.Length < CaixaDeValor.MaxLength)
                    CaixaDeValor.AppendText(c.ToString());
            }
        }

        // KeyPreview: a tecla passa pelo KeyDown da janela e depois pelo do controle com o foco.
        public void Tecla(Keys tecla, string sHandlerControle = "txtValor_KeyDown")
        {
            var e = new KeyEventArgs(tecla);
            Handler("winPrincipal_KeyDown", e);
            if (!e.Handled)
                Handler(sHandlerControle, e);
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Bombeia(100);
            Thread.CurrentThread.CurrentCulture = culturaAnterior;
            if (sReqAnterior != null)
                File.WriteAllText(sArquivoReq, sReqAnterior);
            else
                File.Delete(sArquivoReq);
        }
    }

    // A pasta não leva DEBUG nem SYVETIX no caminho: é o que o programa tira dele para achar configuracoes_layout_tela.ocx,
    // que assim fica ao lado do SyveTix.exe.
    sealed class Programa : IDisposable
    {
        public readonly string Pasta = Path.Combine(Path.GetTempPath(), "janela_" + Guid.NewGuid().ToString("N"));
        Process processo;
        readonly StringBuilder sbSaida = new StringBuilder();
        string[] arrJanelasAnteriores = new string[0];

        public Programa()
        {
            Directory.CreateDirectory(Pasta);
            foreach (string sArquivo in new[] { "SyveTix.exe", "SyveTix.exe.config", "Newtonsoft.Json.dll", "QRCoder.dll", "configuracoes.json", "layout.json", "CliMC.ini", "CliSiTef.ini" })
                File.Copy(Path.Combine(sPastaTestes, sArquivo), Path.Combine(Pasta, sArquivo));
        }

        public void Inicia(string sParametros)
        {
            File.Delete(Path.Combine(Pasta, "Req", "Req001.txt"));
            File.Delete(Path.Combine(Pasta, "Log", "SyveTix_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"));
            arrJanelasAnteriores = Xdotool("search --onlyvisible --name .").Split('\n');
            var psi = new ProcessStartInfo("mono", "SyveTix.exe \"" + sParametros + "\"") { WorkingDirectory = Pasta, UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            psi.EnvironmentVariables["LANG"] = "pt_BR.UTF-8";
            psi.EnvironmentVariables["LD_LIBRARY_PATH"] = Path.Combine(PastaStubs, "bin");
            processo = Process.Start(psi);
            processo.OutputDataReceived += (s, e) => { lock (sbSaida) sbSaida.AppendLine(e.Data); };
            processo.ErrorDataReceived += (s, e) => { lock (sbSaida) sbSaida.AppendLine(e.Data); };
            processo.BeginOutputReadLine();
            processo.BeginErrorReadLine();
        }

        public string Saida { get { lock (sbSaida) return sbSaida.ToString(); } }
        public bool Rodando => !processo.HasExited;
        public int Termina(int iSegundos = 30)
        {
            Assert.True(processo.WaitForExit(iSegundos * 1000), "o programa não terminou");
            processo.WaitForExit();
            return processo.ExitCode;
        }

        public JObject Req => JObject.Parse(File.ReadAllText(Path.Combine(Pasta, "Req", "Req001.txt")));
        public string Log
        {
            get
            {
                string sArquivo = Path.Combine(Pasta, "Log", "SyveTix_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
                if (!File.Exists(sArquivo))
                    return "";
                using (var leitor = new StreamReader(new FileStream(sArquivo, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    return leitor.ReadToEnd();
            }
        }

        // Espera o programa parar em Aguardar depois de registrar a pergunta (o menu da janela não passa por Req001.txt,
        // só pelo log) e devolve o id da janela que a mostra.
        public string EsperaPergunta(string sNoLog)
        {
            Assert.True(Espera(() =>
            {
                string sLog = Log;
                int i = sLog.LastIndexOf(sNoLog);
                return i >= 0 && sLog.IndexOf("Entrou no Aguardar", i) > 0;
            }), "a pergunta " + sNoLog + " não veio; o log termina em " + Log.Substring(Math.Max(0, Log.Length - 600)));
            return EsperaJanela("^SyveTix$", 520, 420);
        }

        public string EsperaJanela(string sJanela, int iLargura, int iAltura)
        {
            string sId = null;
            Assert.True(Espera(() => (sId = Janela(sJanela, iLargura, iAltura)) != null, 20000), $"a janela {sJanela} {iLargura}x{iAltura} não apareceu");
            Thread.Sleep(300);
            return sId;
        }

        // Só as janelas que surgiram depois de iniciado o programa.
        public string Janela(string sJanela, int iLargura, int iAltura) =>
            Xdotool($"search --onlyvisible --name \"{sJanela}\"").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Except(arrJanelasAnteriores).FirstOrDefault(id => Xdotool("getwindowgeometry --shell " + id).Contains($"WIDTH={iLargura}\nHEIGHT={iAltura}\n"));

        public static void Teclas(string sJanela, string sTeclas)
        {
            Xdotool($"windowfocus {sJanela}");
            Thread.Sleep(100);
            Xdotool($"key --delay 80 {sTeclas}");
        }

        public static void Digita(string sJanela, string sTexto)
        {
            Xdotool($"windowfocus {sJanela}");
            Thread.Sleep(100);
            Xdotool($"type --delay 40 {sTexto}");
        }

        public static void Clica(string sJanela, int x, int y) => Xdotool($"mousemove --window {sJanela} {x} {y} click 1");

        public static string Xdotool(string sArgumentos)
        {
            using (var p = Process.Start(new ProcessStartInfo("xdotool", sArgumentos) { UseShellExecute = false, RedirectStandardOutput = true }))
            {
                string sSaida = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return sSaida;
            }
        }

        public void Dispose()
        {
            if (processo != null && !processo.HasExited)
                processo.Kill();
            processo?.WaitForExit();
            Directory.Delete(Pasta, true);
        }
    }

    static string Campo(JObject objRetorno, string sCampo) => Regex.Match((string)objRetorno["Mensagem"], sCampo + "=([^¬]*)").Groups[1].Value;

    // Pontos dos botões (centro), relativos à janela: pnCorpo em (12, 100), os botões na linha 240 do painel.
    const int XOk = 12 + 346 + 75, XCancelar = 12 + 190 + 75, YBotoes = 100 + 240 + 20;
    const string PerguntaCartao = "\"Tipo\":\"Pergunta\",\"Mensagem\":\"DIGITE O NUMERO DO CARTAO\"";

    #region 1. Abertura da janela

    [Fact]
    public void JanelaAbreComAEmpresaOValorEORodapeDaConfiguracaoEntregue()
    {
        using (var j = new JanelaNoProcesso(4))
        {
            Assert.Equal("12.345.678/0001-95 | EMPRESA DEMONSTRACAO LTDA", j.Controle<Label>("lbEmpresa").Text);
            Assert.Equal("10,00", j.Controle<TextBox>("txtInfoValor").Text);
            Assert.Equal("SyveTix - TEF", j.Controle<Label>("lbRodape").Text);

            // Débito não tem venda digitada: o botão some e o Cancelar fica visível no painel, ao lado do OK.
            Button btnCancelar = j.Controle<Button>("btnCancelar"), btnOK = j.Controle<Button>("btnOK");
            Assert.False(j.Controle<Button>("btnDigitada").Visible);
            Assert.True(btnCancelar.Visible && btnOK.Visible);
            Assert.True(j.Controle<Panel>("pnCorpo").ClientRectangle.Contains(btnCancelar.Bounds), "Cancelar fora do painel: " + btnCancelar.Bounds);
            Assert.False(btnCancelar.Bounds.IntersectsWith(btnOK.Bounds));
        }
    }

    [Fact]
    public void LayoutNovoPoeOsControlesOndeOArquivoMandaEAVendaSeguePorEles()
    {
        using (var programa = new Programa())
        {
            CriaImagensDoLayout(programa.Pasta);
            // O OK troca de lugar com o Cancelar: no lugar do Cancelar do Designer, o clique paga.
            File.WriteAllText(Path.Combine(programa.Pasta, "configuracoes_layout_tela.ocx"),
                "<TELAS><WINPRINCIAL_DTEF><arrTipos>" +
                "<type name=\"Label\"><name>lbTituloTela</name><Visible>true</Visible><Text>PAGAMENTO COM CARTAO</Text><Top>8</Top><Left>12</Left><Width>440</Width><Height>28</Height><BackColor>#191970</BackColor><ForeColor>#FFFFFF</ForeColor></type>" +
                "<type name=\"Button\"><name>bOcultarTela</name><Visible>true</Visible><pathImage>ocultar.png</pathImage><Top>8</Top><Left>468</Left><Width>40</Width><Height>28</Height></type>" +
                "<type name=\"Button\"><name>btnOK</name><Visible>true</Visible><Text>PAGAR</Text><Top>240</Top><Left>190</Left><Width>150</Width><Height>40</Height></type>" +
                "<type name=\"Button\"><name>btnCancelar</name><Visible>true</Visible><Top>240</Top><Left>346</Left><Width>150</Width><Height>40</Height></type>" +
                "</arrTipos></WINPRINCIAL_DTEF></TELAS>");

            programa.Inicia(Parametros(4));
            string sJanela = programa.EsperaPergunta(PerguntaCartao);
            Programa.Digita(sJanela, Cartao);
            Programa.Clica(sJanela, XCancelar, YBotoes);

            Assert.Equal(0, programa.Termina());
            Assert.Equal("Retorno", (string)programa.Req["Tipo"]);
            Assert.Contains("DEBITO", Campo(programa.Req, "CAMPO122"));
        }
    }

    // As imagens que o layout novo lê: o fundo (Imagens\venda\tela_credito.png) e a de um botão.
    static void CriaImagensDoLayout(string sPasta)
    {
        Directory.CreateDirectory(Path.Combine(sPasta, "Imagens", "venda"));
        using (var fundo = new Bitmap(520, 420))
        {
            using (var g = Graphics.FromImage(fundo))
            {
                g.Clear(Color.WhiteSmoke);
                g.FillRectangle(Brushes.MidnightBlue, 0, 0, 520, 44);
                g.FillRectangle(Brushes.MidnightBlue, 0, 392, 520, 28);
            }
            fundo.Save(Path.Combine(sPasta, "Imagens", "venda", "tela_credito.png"), ImageFormat.Png);
            fundo.Save(Path.Combine(sPasta, "ocultar.png"), ImageFormat.Png);
        }
    }

    [Theory]
    [InlineData("X¬12345678000195¬1¬123¬10,00¬0¬20261218¬0¬001¬0001¬0¬0", null, null, "Parâmetro 'operacao' inválido")]
    [InlineData("4¬99999999000199¬1¬123¬10,00¬0¬20261218¬0¬001¬0001¬0¬0", null, null, null)]
    [InlineData("4¬12345678000195¬1¬123¬10,00¬0¬20261218¬0¬001¬0001¬0¬0", "layout.json", "{ quebrado", "Erro ao carregar layout.json")]
    [InlineData("4¬12345678000195¬1¬123¬10,00¬0¬20261218¬0¬001¬0001¬0¬0", "configuracoes_layout_tela.ocx", "<TELAS><OUTRA /></TELAS>", null)]
    public void ErroNaAberturaMostraAMensagemDoProgramaEEncerraNoOk(string sParametros, string sArquivo, string sConteudo, string sNoLog)
    {
        using (var programa = new Programa())
        {
            if (sArquivo != null)
                File.WriteAllText(Path.Combine(programa.Pasta, sArquivo), sConteudo);
            CriaImagensDoLayout(programa.Pasta);

            programa.Inicia(sParametros);
            string sMensagem = programa.EsperaJanela("^SyveTix$", 400, 160);
            Thread.Sleep(500);
            Assert.True(programa.Rodando, "terminou sem esperar o OK da mensagem");

            Programa.Teclas(sMensagem, "Return");
            Assert.Equal(0, programa.Termina());
            if (sNoLog != null)
                Assert.Contains(sNoLog, programa.Log);
            Assert.DoesNotContain("ExecutaOperacao", programa.Log);
            Assert.DoesNotContain("Unhandled", programa.Saida);
        }
    }

    #endregion

    #region 2. Perguntas, teclas e botões

    [Theory]
    [InlineData("EntraString", "NOME DO CLIENTE", "Ana 2", Keys.Enter, 0, "Ana 2\0")]
    [InlineData("EntraNumero", "NSU", "12a3", Keys.F8, 0, "123")]
    [InlineData("EntraValor", "VALOR", "3300", Keys.Enter, 0, "33,00")]
    [InlineData("EntraDataValidade", "DATA DE VALIDADE", "1226", Keys.Enter, 0, "12/26")]
    [InlineData("EntraData", "DATA DA TRANSACAO", "010126", Keys.Enter, 0, "01/01/26")]
    [InlineData("EntraCodigoSeguranca", "CODIGO DE SEGURANCA", "1234", Keys.Enter, 0, "123")]
    [InlineData("EntraCartao", "DIGITE O NUMERO DO CARTAO", Cartao, Keys.Enter, 0, Cartao)]
    [InlineData("EntraCartao", "DIGITE O NUMERO DO CARTAO", "", Keys.F12, -1, null)]
    [InlineData("EntraString", "NOME DO CLIENTE", "Ana", Keys.Escape, -1, null)]
    [InlineData("EntraNumero", "NSU", "123", Keys.Escape, -1, null)]
    public void PerguntaDaBibliotecaApareceNaListaEACaixaDeValorARespondeComAsTeclas(string sPergunta, string sLabel, string sDigitado, Keys tecla, int iRetorno, string sResposta)
    {
        using (var j = new JanelaNoProcesso(1))
        {
            string sTexto = "";
            decimal dValor = 0;
            Func<int> pergunta;
            switch (sPergunta)
            {
                case "EntraString": pergunta = () => j.Form.EntraString(sLabel, ref sTexto, "20"); break;
                case "EntraNumero": pergunta = () => j.Form.EntraNumero(sLabel, ref sTexto, 0, 999999, 1, 6, 0); break;
                case "EntraValor": pergunta = () => j.Form.EntraValor(sLabel, ref dValor, 1, 1000); break;
                case "EntraDataValidade": pergunta = () => j.Form.EntraDataValidade(sLabel, ref sTexto); break;
                case "EntraData": sTexto = new string('\0', 9); pergunta = () => j.Form.EntraDataValidade(sLabel, ref sTexto); break;
                case "EntraCodigoSeguranca": pergunta = () => j.Form.EntraCodigoSeguranca(sLabel, ref sTexto, 3); break;
                default: pergunta = () => j.Form.EntraCartao(sLabel, ref sTexto); break;
            }
            Task<int> tarefa = Task.Run(pergunta);

            Assert.True(j.EsperaPergunta(sLabel));
            Assert.Equal(sLabel, (string)j.Lista.Items[0]);
            Assert.False(j.CaixaDeValor.ReadOnly);
            j.Digita(sDigitado);
            j.Tecla(tecla);

            Assert.True(j.EsperaBombeando(() => tarefa.IsCompleted), "a pergunta não foi respondida");
            Assert.Equal(iRetorno, tarefa.Result);
            if (sResposta != null)
                Assert.Equal(sResposta, sPergunta == "EntraValor" ? dValor.ToString("0.00") : sTexto);
            if (tecla == Keys.F12)
                Assert.True(j.Form.bDigitada && !j.Controle<Button>("btnDigitada").Visible);
        }
    }

    [Theory]
    [InlineData("(1,\"A VISTA\")#(2,\"PARCELADO ADM\")#(3,\"PARCELADO LOJA\")", "A VISTA|PARCELADO ADM|PARCELADO LOJA", 2, '\0', Keys.Enter, 0, 3)]
    [InlineData("(1,\"1-A VISTA\")#(2,\"2-PARCELADO ADM\")", "1-A VISTA|2-PARCELADO ADM", 0, '2', Keys.None, 0, 2)]
    [InlineData("(1,\"A VISTA\")#(2,\"PARCELADO ADM\")", "A VISTA|PARCELADO ADM", 1, '\0', Keys.Escape, -1, 0)]
    public void MenuDaBibliotecaNaListaEscolhidoComSetaEEnterPeloNumeroOuCancelado(string sOpcoes, string sLista, int iSeta, char cNumero, Keys tecla, int iRetorno, int iOpcao)
    {
        using (var j = new JanelaNoProcesso(1))
        {
            int iEscolhida = 0;
            Task<int> tarefa = Task.Run(() => j.Form.SelecionaOpcao("FORMA DE PAGAMENTO", sOpcoes, ref iEscolhida));

            Assert.True(j.EsperaBombeando(() => j.Lista.Items.Count > 0));
            j.Bombeia(300);
            Assert.Equal("FORMA DE PAGAMENTO", j.Controle<Label>("lbTituloOpcao").Text);
            Assert.Equal(sLista, string.Join("|", j.Lista.Items.Cast<object>()));
            j.Lista.SelectedIndex = iSeta;
            if (cNumero != '\0')
                j.Handler("lstMensagem_KeyPress", new KeyPressEventArgs(cNumero));
            else
                j.Tecla(tecla, "lstMensagem_KeyDown");

            Assert.True(j.EsperaBombeando(() => tarefa.IsCompleted), "o menu não foi respondido");
            Assert.Equal(iRetorno, tarefa.Result);
            Assert.Equal(iOpcao, iEscolhida);
            if (iRetorno == 0)
                Assert.Empty(j.Lista.Items);
        }
    }

    [Fact]
    public void OcultarTiraAJanelaDaVistaEOTimerATrazDeVolta()
    {
        using (var j = new JanelaNoProcesso(4))
        {
            j.Controle<Button>("bOcultarTela").PerformClick();
            Assert.Equal(0, j.Form.Opacity);

            Assert.True(j.EsperaBombeando(() => j.Form.Opacity == 1, 8000), "a janela não voltou");
            j.Bombeia(200);
            Assert.Equal(1, j.Form.Opacity);
        }
    }

    [Fact]
    public void MensagemAlertaMostraACaixaDeMensagemAteOOk()
    {
        using (var j = new JanelaNoProcesso(1))
        {
            Task tarefa = Task.Run(() => j.Form.MensagemAlerta("NUMERO MINIMO DE PARCELAS INVALIDO"));

            winMessageBox caixa = null;
            Assert.True(j.EsperaBombeando(() => (caixa = Application.OpenForms.Cast<Form>().ToList().OfType<winMessageBox>().FirstOrDefault(f => f.Visible)) != null));
            Assert.Contains(caixa.Controls.OfType<Label>(), l => l.Text == "NUMERO MINIMO DE PARCELAS INVALIDO");
            j.Bombeia(300);
            Assert.False(tarefa.IsCompleted);

            caixa.Invoke(new Action(() => ((Button)caixa.AcceptButton).PerformClick()));
            Assert.True(j.EsperaBombeando(() => tarefa.IsCompleted), "a mensagem não fechou no OK");
        }
    }

    #endregion

    #region 3. Crédito, débito e cancelamento com o stand-in

    [Fact]
    public void CreditoEDepoisOSeuCancelamentoCompletamNaJanelaEOResultadoVaiParaReq()
    {
        using (var programa = new Programa())
        {
            programa.Inicia(Parametros(1));
            Programa.Teclas(programa.EsperaPergunta("sLabel:FORMA DE PAGAMENTO"), "Return");
            string sJanela = programa.EsperaPergunta(PerguntaCartao);
            Programa.Digita(sJanela, Cartao);
            Programa.Teclas(sJanela, "Return");

            Assert.Equal(0, programa.Termina());
            JObject objVenda = programa.Req;
            Assert.Equal("Retorno", (string)objVenda["Tipo"]);
            Assert.Equal("10,00", Campo(objVenda, "CAMPO0002"));
            Assert.Contains("CREDITO A VISTA|VALOR: R$ 10,00|", Campo(objVenda, "CAMPO122"));
            string sNsu = Campo(objVenda, "CAMPO0133");

            programa.Inicia(Parametros(5, sNsu));
            sJanela = programa.EsperaPergunta(PerguntaCartao);
            Programa.Digita(sJanela, Cartao);
            Programa.Clica(sJanela, XOk, YBotoes);

            Assert.Equal(0, programa.Termina());
            Assert.Equal("Retorno", (string)programa.Req["Tipo"]);
            Assert.Contains("CANCELAMENTO|VALOR: R$ 10,00|", Campo(programa.Req, "CAMPO122"));
            Assert.Contains("NSU ORIGINAL: " + sNsu.PadLeft(6, '0'), Campo(programa.Req, "CAMPO122"));
        }
    }

    [Theory]
    [InlineData("OK", "Retorno")]
    [InlineData("CANCELAR", "ErroAbortar")]
    [InlineData("Escape", "ErroAbortar")]
    public void DebitoNaJanelaTerminaNoOkOuNoCancelar(string sAcao, string sTipo)
    {
        using (var programa = new Programa())
        {
            programa.Inicia(Parametros(4));
            string sJanela = programa.EsperaPergunta(PerguntaCartao);
            if (sAcao == "OK")
            {
                Programa.Digita(sJanela, Cartao);
                Programa.Clica(sJanela, XOk, YBotoes);
            }
            else if (sAcao == "CANCELAR")
                Programa.Clica(sJanela, XCancelar, YBotoes);
            else
                Programa.Teclas(sJanela, sAcao);

            Assert.Equal(0, programa.Termina());
            Assert.Equal(sTipo, (string)programa.Req["Tipo"]);
            if (sTipo == "Retorno")
                Assert.Contains("DEBITO|VALOR: R$ 10,00|", Campo(programa.Req, "CAMPO122"));
            else
                Assert.Equal("OPERACAO CANCELADA", (string)programa.Req["Mensagem"]);
        }
    }

    #endregion

    #region 4. Carteira digital com o QR code na janela

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void VendaEmCarteiraMostraOQrCodeQueFechaNoPagamentoOuNoSeuCancelar(bool blnPaga)
    {
        const int iPortaHttp = 8766, iPortaFtp = 2122;
        string sEstado = Path.Combine(Path.GetTempPath(), "servicos_janela_" + Guid.NewGuid().ToString("N"));
        using (var programa = new Programa())
        using (var servicos = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(PastaStubs, "servicos.py")}\" --porta-http {iPortaHttp} --porta-ftp {iPortaFtp} --estado \"{sEstado}\"") { UseShellExecute = false }))
        {
            try
            {
                Assert.True(Espera(() => { try { using (new TcpClient("127.0.0.1", iPortaHttp)) return true; } catch (SocketException) { return false; } }, 10000));
                File.WriteAllText(Path.Combine(programa.Pasta, "servicos.config"),
                    File.ReadAllText(Path.Combine(PastaStubs, "servicos.config")).Replace(":8765/", $":{iPortaHttp}/").Replace(":2121/", $":{iPortaFtp}/"));
                string sCliMC = Path.Combine(programa.Pasta, "CliMC.ini");
                File.WriteAllText(sCliMC, Regex.Replace(File.ReadAllText(sCliMC), "EXIBIRQRCODE=.*", "EXIBIRQRCODE=1"));

                programa.Inicia(Parametros(50, sArquivoConfiguracao: "1"));
                Programa.Teclas(programa.EsperaPergunta("sLabel:CARTEIRA DIGITAL"), "Return");
                string sQrCode = programa.EsperaJanela("^QR Code - PIX$", 320, 400);
                string sCodigo = Regex.Match(programa.Log, "Retorno Venda - \\{\"Codigo\": (\\d+)").Groups[1].Value;
                Assert.True(programa.Rodando);

                if (blnPaga)
                    using (var cliente = new WebClient())
                        cliente.UploadString($"http://127.0.0.1:{iPortaHttp}/pagar/{sCodigo}", "");
                else
                    Programa.Clica(sQrCode, 160, 380);

                Assert.Equal(0, programa.Termina());
                Assert.Null(programa.Janela("^QR Code - PIX$", 320, 400));
                if (blnPaga)
                {
                    Assert.Equal("Retorno", (string)programa.Req["Tipo"]);
                    Assert.Equal(sCodigo, Campo(programa.Req, "CAMPO0133"));
                }
                else
                    Assert.Equal("OPERACAO CANCELADA", (string)programa.Req["Mensagem"]);
            }
            finally
            {
                servicos.Kill();
                servicos.WaitForExit();
                if (Directory.Exists(sEstado))
                    Directory.Delete(sEstado, true);
            }
        }
    }

    [Fact]
    public void QrCodeDaJanelaCodificaOTextoDaVenda()
    {
        var venda = new VendaQrCode { Codigo = 7, Origem = "PIX", Valor = "10,00", qr_code = "00020101021226360014br.gov.bcb.pix0114123456780001955204000053039865405" + "10.005802BR5925EMPRESA DEMONSTRACAO LTDA6304ABCD" };
        string sImagem = Path.Combine(Path.GetTempPath(), "qrcode_" + Guid.NewGuid().ToString("N") + ".png");
        using (var janela = new winQrCode(venda, "12345678000195", "", "", "1", "1", "", "", "", false, new IdentificacaoSyveTix(), 8))
        {
            Assert.True(janela.janelaAtiva);
            Assert.Equal("QR Code - PIX", janela.Text);
            Assert.Contains(janela.Controls.OfType<Label>(), l => l.Text == "Valor: R$ 10,00");
            Assert.Contains(janela.Controls.OfType<Button>(), b => b.Text == "Cancelar");
            janela.Controls.OfType<PictureBox>().Single().Image.Save(sImagem, ImageFormat.Png);
        }
        try
        {
            using (var zbar = Process.Start(new ProcessStartInfo("zbarimg", $"--raw -q \"{sImagem}\"") { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true }))
            {
                string sLido = zbar.StandardOutput.ReadToEnd();
                zbar.WaitForExit();
                Assert.Equal(venda.qr_code, sLido.TrimEnd('\n'));
            }
        }
        finally
        {
            File.Delete(sImagem);
        }
    }

    #endregion

    #region Regras da janela

    [Theory]
    [InlineData("1-SEM FINANC. LOJA", "1-A VISTA|2-FINANC. ADM")]
    [InlineData("2-SEM FINANC. ADM", "1-A VISTA|3-FINANC. LOJA")]
    [InlineData("4-SO A VISTA", "1-A VISTA")]
    [InlineData("3-TODAS", "1-A VISTA|2-FINANC. ADM|3-FINANC. LOJA|4-CREDIARIO FIN.")]
    [InlineData("", "1-A VISTA|2-FINANC. ADM|3-FINANC. LOJA|4-CREDIARIO FIN.")]
    public void AjustaBoxOpcoesFiltraOFinanciamentoPorOPCOESPARCELAMENTO(string sOpcoesParcelamento, string sLista)
    {
        using (var j = new JanelaNoProcesso(1))
        {
            string sAnterior = Util.Configuracoes.OPCOESPARCELAMENTO;
            Util.Configuracoes.OPCOESPARCELAMENTO = sOpcoesParcelamento;
            try
            {
                j.Form.AjustaBoxOpcoes("TIPO DE FINANCIAMENTO", "(1,\"1-A VISTA\")#(2,\"2-FINANC. ADM\")#(3,\"3-FINANC. LOJA\")#(4,\"4-CREDIARIO FIN.\")");
            }
            finally
            {
                Util.Configuracoes.OPCOESPARCELAMENTO = sAnterior;
            }
            Assert.Equal(sLista, string.Join("|", j.Lista.Items.Cast<object>()));
            Assert.Equal(0, j.Lista.SelectedIndex);
        }
    }

    [Theory]
    [InlineData(ModoOperacao.MODO_ENTRA_VALOR, 8, "1234", "12,34")]
    [InlineData(ModoOperacao.MODO_ENTRA_VALOR, 8, "1234\b\b5x", "1,25")]
    [InlineData(ModoOperacao.MODO_ENTRA_DATA, 8, "010126", "01/01/26")]
    [InlineData(ModoOperacao.MODO_ENTRA_DATAVALIDADE, 5, "1226", "12/26")]
    [InlineData(ModoOperacao.MODO_ENTRA_NUMERO, 100, "1a2.3", "123")]
    [InlineData(ModoOperacao.MODO_ENTRA_CARTAO, 19, "4111 x1\b2", "41112")]
    [InlineData(ModoOperacao.MODO_ENTRA_CODIGO_SEGURANCA, 3, "12345", "123")]
    [InlineData(ModoOperacao.MODO_ENTRA_STRING, 100, "Ana 1", "Ana 1")]
    public void CaixaDeValorAceitaEFormataCadaTeclaConformeAPergunta(ModoOperacao modo, int iTamanhoMaximo, string sTeclas, string sTexto)
    {
        using (var j = new JanelaNoProcesso(1))
        {
            j.Form.modo = modo;
            j.Form.iNumeroCasasValor = 2;
            j.CaixaDeValor.ReadOnly = false;
            j.CaixaDeValor.MaxLength = iTamanhoMaximo;
            j.Digita(sTeclas);
            Assert.Equal(sTexto, j.CaixaDeValor.Text);
        }
    }

    #endregion
}
