using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

// Sobe a substituta dos serviços web (stubs/servicos.py) num estado novo e põe stubs/servicos.config ao lado do programa.
public class ServicosWeb : IDisposable
{
    static readonly string sPasta = AppDomain.CurrentDomain.BaseDirectory;
    static readonly string sRaiz = Path.GetFullPath(Path.Combine(sPasta, "..", "..", "..", ".."));
    readonly Process processo;
    public readonly string PastaEstado = Path.Combine(Path.GetTempPath(), "servicos_" + Guid.NewGuid().ToString("N"));

    public ServicosWeb()
    {
        processo = Process.Start(new ProcessStartInfo("python3", $"\"{Path.Combine(sRaiz, "stubs", "servicos.py")}\" --estado \"{PastaEstado}\"") { UseShellExecute = false });
        for (int i = 0; i < 100; i++)
        {
            try { using (new TcpClient("127.0.0.1", 8765)) break; }
            catch (SocketException) { Thread.Sleep(100); }
        }
        File.Copy(Path.Combine(sRaiz, "stubs", "servicos.config"), Path.Combine(sPasta, "servicos.config"), true);
    }

    public string Pagar(string sCodigo)
    {
        using (var cliente = new WebClient())
            return cliente.UploadString("http://127.0.0.1:8765/pagar/" + sCodigo, "");
    }

    public void Dispose()
    {
        File.Delete(Path.Combine(sPasta, "servicos.config"));
        processo.Kill();
        processo.WaitForExit();
    }
}

public class ServicosTestes : IClassFixture<ServicosWeb>
{
    readonly ServicosWeb servicos;
    public ServicosTestes(ServicosWeb servicos) { this.servicos = servicos; }

    static string Parametros(int iOperacao, string sNsu = "0") => $"{iOperacao}¬12345678000195¬1¬123¬10,00¬{sNsu}¬20261218¬1¬001¬0001¬1¬0";

    [Fact]
    public void VendaComCartaoParaNaRecusaDoServidorDeLicenca()
    {
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(1), "1", "4111111111111111");
        Assert.Contains("Retorno ConsultaContratoAtivo(): INATIVO", sLog);
        Assert.Equal("ErroDisplay", (string)objRetorno["Tipo"]);
        Assert.Equal("CONTRATO INATIVO COM O FORNECEDOR.", (string)objRetorno["Mensagem"]);
        Assert.DoesNotContain("ExecutaOperacao()", sLog);
    }

    [Fact]
    public void VendaPixEntregaOQrCodeEOComprovanteDepoisDoPagamento()
    {
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(51), objMensagem =>
        {
            Match m = Regex.Match((string)objMensagem["Mensagem"], @"^NSU=(\d+)\|ORIGEM=PIX\|VALOR=10,00\|QRCODE=000201");
            if (m.Success)
                servicos.Pagar(m.Groups[1].Value);
        });
        Assert.Equal("Retorno", (string)objRetorno["Tipo"]);
        Assert.Contains("VENDA PIX", (string)objRetorno["Mensagem"]);
        Assert.Contains("VALOR TOTAL: R$ 10,00", (string)objRetorno["Mensagem"]);
        Assert.True(File.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ultimo_qrmelnovo.txt")));
    }
}
