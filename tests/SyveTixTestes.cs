using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;
using SyveTix;
using SyveTix.Classes;
using SyveTix.Telas;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class SyveTixTestes
{
    static readonly string sPasta = AppDomain.CurrentDomain.BaseDirectory;
    static string ArquivoReq => Path.Combine(sPasta, "Req", "Req001.txt");
    static string ArquivoResp => Path.Combine(sPasta, "Resp", "Resp001.txt");

    public static string Idioma = "pt_BR.UTF-8";

    static string PastaStubs => Path.GetFullPath(Path.Combine(sPasta, "..", "..", "..", "..", "stubs", "bin"));

    // Executa o programa como a aplicação chamadora o faz: responde cada Pergunta/Menu de Req\Req001.txt com a
    // próxima resposta (ABORTAR quando acabam) em Resp\Resp001.txt; devolve a última mensagem e o log da execução.
    public static (JObject Retorno, string Log) ExecutaComoPdv(string sParametros, params string[] arrRespostas) => ExecutaComoPdv(sParametros, null, arrRespostas);

    public static (JObject Retorno, string Log) ExecutaComoPdv(string sParametros, Action<JObject> acaoMensagem, params string[] arrRespostas)
    {
        File.Delete(ArquivoReq);
        File.Delete(ArquivoResp);
        string sLog = Path.Combine(sPasta, "Log", "SyveTix_" + DateTime.Now.ToString("yyyyMMdd") + ".txt");
        File.Delete(sLog);

        var psi = new ProcessStartInfo("mono", "SyveTix.exe \"" + sParametros + "\"") { WorkingDirectory = sPasta, UseShellExecute = false };
        psi.EnvironmentVariables["MONO_IOMAP"] = "all";
        psi.EnvironmentVariables["LANG"] = Idioma;
        psi.EnvironmentVariables["LD_LIBRARY_PATH"] = PastaStubs;

        var filaRespostas = new System.Collections.Generic.Queue<string>(arrRespostas);
        JObject objUltima = null;
        DateTime dtUltima = DateTime.MinValue;
        using (var processo = Process.Start(psi))
        {
            var cronometro = Stopwatch.StartNew();
            while (!processo.HasExited)
            {
                if (cronometro.Elapsed.TotalSeconds > 60)
                {
                    processo.Kill();
                    Assert.Fail("o programa não terminou");
                }
                Thread.Sleep(30);
                if (!File.Exists(ArquivoReq) || File.GetLastWriteTimeUtc(ArquivoReq) == dtUltima)
                    continue;
                try
                {
                    dtUltima = File.GetLastWriteTimeUtc(ArquivoReq);
                    objUltima = JObject.Parse(File.ReadAllText(ArquivoReq));
                }
                catch (Exception)
                {
                    dtUltima = DateTime.MinValue;
                    continue;
                }
                acaoMensagem?.Invoke(objUltima);
                string sTipo = (string)objUltima["Tipo"];
                if ((sTipo == "Pergunta" || sTipo == "Menu") && !File.Exists(ArquivoResp)) // a resposta ainda não lida: a mesma pergunta relida
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(ArquivoResp));
                    File.WriteAllText(ArquivoResp, filaRespostas.Count > 0 ? filaRespostas.Dequeue() : "ABORTAR");
                }
            }
        }
        if (File.Exists(ArquivoReq))
            objUltima = JObject.Parse(File.ReadAllText(ArquivoReq));
        return (objUltima, File.Exists(sLog) ? File.ReadAllText(sLog) : "");
    }

    public static JObject ExecutaSyveTix(string sParametros) => ExecutaComoPdv(sParametros).Retorno;

    [Theory]
    [InlineData("X¬12345678000195¬1¬123¬10,00¬0¬20261218¬1¬001¬0001¬1¬0", "Parâmetro 'operação' inválido")]
    [InlineData("0¬12345678000195¬0¬123¬10,00¬0¬20261218¬1¬001¬0001¬1¬0", "Parâmetro 'PARCELAS' inválido")]
    [InlineData("0¬12345678000195¬1¬123¬0,00¬0¬20261218¬1¬001¬0001¬1¬0", "Parâmetro 'VALOR' inválido")]
    public void ParametroInvalidoERecusadoComSuaMensagem(string sParametros, string sMensagem)
    {
        JObject objRetorno = ExecutaSyveTix(sParametros);
        Assert.Equal("ErroAbortar", (string)objRetorno["Tipo"]);
        Assert.Equal(sMensagem, (string)objRetorno["Mensagem"]);
    }

    [Theory]
    [InlineData("NOME DO CLIENTE", "STRING", "JOAO DA SILVA")]
    [InlineData("CODIGO DE SEGURANCA", "INT", "123")]
    public void PerguntaDaBibliotecaVaiParaReqEARespostaVoltaDeResp(string sRotulo, string sTipoDado, string sResposta)
    {
        var frm = (winPrincipal)FormatterServices.GetUninitializedObject(typeof(winPrincipal));
        frm.objParametro = new Parametro { IsModoEscondido = true };
        TEFd.setGerenciadorSemTelas(frm);
        File.Delete(ArquivoReq);
        File.Delete(ArquivoResp);

        IntPtr pTexto = Marshal.AllocHGlobal(64);
        Marshal.Copy(new byte[64], 0, pTexto, 64);
        int iRetorno = -99;
        var biblioteca = new Thread(() => iRetorno = sTipoDado == "STRING"
            ? TEFd.CallBackPDVEntraString(new StringBuilder(sRotulo), pTexto, new StringBuilder("20"))
            : TEFd.CallBackPDVEntraCodigoSeguranca(new StringBuilder(sRotulo), pTexto, 3));
        biblioteca.Start();

        var procs = typeof(winPrincipal).GetMethod("Procs", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
        for (int i = 0; i < 500 && !(File.Exists(ArquivoReq) && File.ReadAllText(ArquivoReq).EndsWith("}")); i++)
            Thread.Sleep(10);
        JObject objPergunta = JObject.Parse(File.ReadAllText(ArquivoReq));
        Assert.Equal("Pergunta", (string)objPergunta["Tipo"]);
        Assert.Equal(sRotulo, (string)objPergunta["Mensagem"]);
        Assert.Equal(sTipoDado, (string)objPergunta["TipoDado"]);

        Directory.CreateDirectory(Path.GetDirectoryName(ArquivoResp));
        File.WriteAllText(ArquivoResp, sResposta);
        for (int i = 0; i < 500 && biblioteca.IsAlive; i++)
        {
            procs.Invoke(frm, null);
            Thread.Sleep(10);
        }

        Assert.False(biblioteca.IsAlive);
        Assert.Equal(0, iRetorno);
        Assert.Equal(sResposta, Marshal.PtrToStringAnsi(pTexto));
        Assert.False(File.Exists(ArquivoResp));
        Marshal.FreeHGlobal(pTexto);
    }
}
