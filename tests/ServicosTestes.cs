using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using SyveTix.Classes;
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

    // O cliente paga a próxima venda assim que o programa a cria, como faria o banco dele.
    public System.Threading.Tasks.Task PagarQuandoCriada()
    {
        int iCodigo = int.Parse(CriaVendaPendente()) + 1;
        return System.Threading.Tasks.Task.Run(() =>
        {
            for (int i = 0; i < 600; i++, Thread.Sleep(100))
            {
                using (var cliente = new WebClient())
                {
                    cliente.Headers.Add("Cnpj", "12345678000195");
                    cliente.Headers.Add("CodigoVenda", iCodigo.ToString());
                    try
                    {
                        if (!cliente.UploadString("http://127.0.0.1:8765/Api/VendasQrCode/GetInformacoesVendaQrCode", "").Contains("PENDENTE"))
                            continue;
                    }
                    catch (WebException)
                    {
                        continue;
                    }
                }
                Thread.Sleep(1000);
                Pagar(iCodigo.ToString());
                return;
            }
        });
    }

    public string CriaVendaPendente()
    {
        using (var cliente = new WebClient())
        {
            foreach (var par in new[] { "Cnpj=12345678000195", "Valor=10,00", "Integrador=PIX", "CaixaId=00112345678000195" })
                cliente.Headers.Add(par.Split('=')[0], par.Split('=')[1]);
            return Regex.Match(cliente.UploadString("http://127.0.0.1:8765/Api/VendasQrCode/SetVendaQrCode", ""), "\"Codigo\": (\\d+)").Groups[1].Value;
        }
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

    static string Campo(Newtonsoft.Json.Linq.JObject objRetorno, string sCampo) => Regex.Match((string)objRetorno["Mensagem"], sCampo + "=([^¬]*)").Groups[1].Value;

    static void ComCliMC(string sChave, string sValor, Action acao)
    {
        string sCliMC = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CliMC.ini");
        string sOriginal = File.ReadAllText(sCliMC);
        File.WriteAllText(sCliMC, Regex.Replace(sOriginal, sChave + "=.*", sChave + "=" + sValor));
        try { acao(); }
        finally { File.WriteAllText(sCliMC, sOriginal); }
    }

    [Theory]
    [InlineData(50, "1", "MERCADOPAGO", new[] { "2" })]
    [InlineData(53, "3", "PICPAY", new string[0])]
    public void VendaEmCarteiraComQrCodeNaJanelaOuNoPinpadTerminaNoPagamento(int iOperacao, string sExibirQrCode, string sCarteira, string[] arrRespostas)
    {
        ComCliMC("EXIBIRQRCODE", sExibirQrCode, () =>
        {
            var pagamento = servicos.PagarQuandoCriada();
            var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(iOperacao), arrRespostas);
            pagamento.Wait();
            Assert.Contains("winQrCode() - Exibir: " + sExibirQrCode, sLog);
            Assert.Contains("QR Melnovo - Opção Selecionada: " + sCarteira, sLog);
            Assert.Equal("Retorno", (string)objRetorno["Tipo"]);
            Assert.Contains("VENDA PIX", Campo(objRetorno, "CAMPO122"));
            if (sExibirQrCode == "3")
                Assert.Contains("QRCODE: 000201", File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "pinpad_tela.txt")));
        });
    }

    [Fact]
    public void SemOParametroDeExibicaoDoQrCodeAVendaEmCarteiraParaSemCriarACobranca()
    {
        ComCliMC("EXIBIRQRCODE", "", () =>
        {
            var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(53));
            Assert.Equal("ErroAbortar", (string)objRetorno["Tipo"]);
            Assert.DoesNotContain("QR Melnovo - Opção Selecionada", sLog);
        });
    }

    [Fact]
    public void CancelarAVendaPendenteRemoveANaApiETerminaComOAbort()
    {
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(51), objMensagem =>
        {
            if (((string)objMensagem["Mensagem"]).StartsWith("NSU="))
                File.WriteAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resp", "Resp001.txt"), "ABORTAR");
        });
        Assert.Equal("ErroAbortar", (string)objRetorno["Tipo"]);
        string sNsu = Regex.Match(sLog, "Retorno Venda - \\{\"Codigo\": (\\d+)").Groups[1].Value;
        Assert.Equal($"NSU={sNsu}|VALOR=10,00|STATUS=REMOVIDA", (string)SyveTixTestes.ExecutaComoPdv(Parametros(56, sNsu)).Retorno["Mensagem"]);
    }

    [Fact]
    public void StatusReimpressaoEstornoDaVendaAprovadaERemocaoDaPendente()
    {
        var (objVenda, _) = SyveTixTestes.ExecutaComoPdv(Parametros(51), objMensagem =>
        {
            Match m = Regex.Match((string)objMensagem["Mensagem"], @"^NSU=(\d+)\|");
            if (m.Success)
                servicos.Pagar(m.Groups[1].Value);
        });
        string sNsu = Campo(objVenda, "CAMPO0133");

        Assert.Equal($"NSU={sNsu}|VALOR=10,00|STATUS=APROVADO", (string)SyveTixTestes.ExecutaComoPdv(Parametros(56, sNsu)).Retorno["Mensagem"]);
        Assert.Contains("*** REIMPRESSÃO ***", Campo(SyveTixTestes.ExecutaComoPdv(Parametros(59, sNsu)).Retorno, "CAMPO122"));
        Assert.Contains("CANCELAMENTO PIX", Campo(SyveTixTestes.ExecutaComoPdv(Parametros(54, sNsu)).Retorno, "CAMPO122"));
        var (objSegundoEstorno, _) = SyveTixTestes.ExecutaComoPdv(Parametros(54, sNsu));
        Assert.Equal("ErroAbortar", (string)objSegundoEstorno["Tipo"]);
        Assert.Contains("não se encontra aprovada", (string)objSegundoEstorno["Mensagem"]);

        string sPendente = servicos.CriaVendaPendente();
        Assert.Equal($"NSU={sPendente}|VALOR=10,00|STATUS=REMOVIDA", (string)SyveTixTestes.ExecutaComoPdv(Parametros(55, sPendente)).Retorno["Mensagem"]);
    }

    static readonly string sPasta = AppDomain.CurrentDomain.BaseDirectory;

    static void ArmazenaTransacao(string sNsu, string sAutorizacao, string sValor = "10,00")
    {
        MelnovoApi.urlApi = "http://127.0.0.1:8765/";
        Assert.Equal("OK", MelnovoApi.EnviarTransacao(new TrnEnvio { Cnpj = "12345678000195", CodigoEmpresa = "0001", Pdv = "001", Nsu = sNsu, CodigoAutorizacao = sAutorizacao, Valor = sValor, Parcelas = "1", CodigoResposta = "00", DataHora = DateTime.Now.ToString() }));
    }

    static void ApagaInstalacao()
    {
        File.Delete(Path.Combine(sPasta, "InitializedSyveTix.dat"));
        File.Delete(Path.Combine(sPasta, DateTime.Now.ToString("ddMMyyyy") + "_infos.dat"));
    }

    [Fact]
    public void PrimeiraExecucaoDoDiaRegistraOPdvEUmPdvDeOutraMaquinaERecusado()
    {
        ApagaInstalacao();
        SyveTixTestes.ExecutaComoPdv(Parametros(56, "1"));
        string[] arrInstalacao = File.ReadAllLines(Path.Combine(sPasta, "InitializedSyveTix.dat"));
        Assert.Equal(Environment.MachineName, new Criptografia().Decrypt(arrInstalacao[3]));
        Assert.True(File.Exists(Path.Combine(sPasta, DateTime.Now.ToString("ddMMyyyy") + "_infos.dat")));
        SyveTixTestes.ExecutaComoPdv("56¬12345678000195¬1¬123¬10,00¬1¬20261218¬1¬001¬0001¬0¬0");
        arrInstalacao = File.ReadAllLines(Path.Combine(sPasta, "InitializedSyveTix.dat"));
        Assert.Equal("DESABILITADA A IDENTIFICACAO", new Criptografia().Decrypt(arrInstalacao[arrInstalacao.Length - 1]));

        using (var cliente = new WebClient())
        {
            foreach (var par in new[] { "cnpjemitente=12345678000195", "codigoempresa=0001", "codigofilial=0001", "pdv=002", "hostname=OUTRA-MAQUINA" })
                cliente.Headers.Add(par.Split('=')[0], par.Split('=')[1]);
            Assert.Equal("OK", cliente.UploadString("http://127.0.0.1:8765/Servicos/SetPDVMicro", ""));
        }
        ApagaInstalacao();
        var (objRetorno, _) = SyveTixTestes.ExecutaComoPdv("56¬12345678000195¬1¬123¬10,00¬1¬20261218¬1¬002¬0001¬1¬0");
        Assert.Equal("ErroDisplay", (string)objRetorno["Tipo"]);
        Assert.StartsWith("O PDV: \"002\", JA FOI INSTALADO EM OUTRO COMPUTADOR", (string)objRetorno["Mensagem"]);
        ApagaInstalacao();
    }

    [Fact]
    public void EmpresaSitefPassaAoClientMEBaixaSuaAtualizacao()
    {
        File.Delete(Path.Combine(sPasta, "ClientM.exe"));
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv("1¬98765432000198¬1¬123¬10,00¬0¬20261218¬1¬001¬0002¬1¬0");
        Assert.Contains("*** IDENTIFICOU QUE O CLIENTE É SITEF ***", sLog);
        Assert.True(File.Exists(Path.Combine(sPasta, "Req", "Iniciar.dat")));
        Assert.True(File.Exists(Path.Combine(sPasta, "ClientM.exe")));
        Assert.Equal("Atualizacao Concluida, Refaca a Transacao", (string)objRetorno["Mensagem"]);
    }

    [Fact]
    public void MudancaNoCliMCFicaNoLog()
    {
        SyveTixTestes.ExecutaComoPdv(Parametros(56, "1"));
        ComCliMC("MENSAGEMPADRAO", "OUTRA MENSAGEM", () =>
            Assert.Contains("HOUVE ALTERACAO NO ARQUIVO CliMC.ini", SyveTixTestes.ExecutaComoPdv(Parametros(56, "1")).Log));
    }

    [Fact]
    public void DownloadDoEmailSoQuandoFalta()
    {
        string sEmail = Path.Combine(sPasta, "Email.exe");
        File.Delete(sEmail);
        Assert.Equal("SUCESSO", (string)SyveTixTestes.ExecutaComoPdv(Parametros(805)).Retorno["Mensagem"]);
        DateTime dtBaixado = File.GetLastWriteTimeUtc(sEmail);
        Assert.Equal("SUCESSO", (string)SyveTixTestes.ExecutaComoPdv(Parametros(805)).Retorno["Mensagem"]);
        Assert.Equal(dtBaixado, File.GetLastWriteTimeUtc(sEmail));
    }

    [Fact]
    public void StatusDeTransacaoVemDasTransacoesGuardadasNaApi()
    {
        ArmazenaTransacao("701", "123456");
        var objLista = Newtonsoft.Json.Linq.JObject.Parse((string)SyveTixTestes.ExecutaComoPdv(Parametros(700, "701")).Retorno["Mensagem"]);
        Assert.Contains("701", objLista["Transacoes"].ToString());
        Assert.Contains("\"QtdeRegistrosPorPagina\": 1,", MelnovoApi.GetTransacoes("12345678000195", DateTime.Now.ToString("dd/MM/yyyy"), DateTime.Now.ToString("dd/MM/yyyy"), "00:00:00", "23:59:59", "001", "1", "1", "S"));
    }

    [Fact]
    public void ComprovanteDeVendaPosSegueOsFiltrosDoParamTransacoesEPedeAAutorizacaoQuandoFalta()
    {
        ArmazenaTransacao("401", "654321");
        string sConfig = Path.Combine(sPasta, "servicos.config");
        string sCompleto = File.ReadAllText(sConfig);
        File.WriteAllText(sConfig, "<appSettings><add key=\"MelnovoApi.urlApiPOS\" value=\"http://127.0.0.1:8765/transacao/\" /></appSettings>");
        string sParam = Path.Combine(sPasta, "ParamTransacoes.dat");
        string sData = DateTime.Now.ToString("dd/MM/yyyy");
        try
        {
            File.WriteAllText(sParam, $"DATAINICIO={sData}¬DATAFIM={sData}¬HORAINICIO=00:00:00¬HORAFIM=23:59:59¬PAGINA=1¬QTDEREGISTROS=10¬NSU=401¬AUTORIZACAO=654321");
            var (objRetorno, _) = SyveTixTestes.ExecutaComoPdv(Parametros(400));
            Assert.Contains("NSU: 401  AUT: 654321", (string)objRetorno["Mensagem"]);
            Assert.False(File.Exists(sParam));

            File.WriteAllText(sParam, $"DATAINICIO={sData}¬DATAFIM={sData}¬HORAINICIO=00:00:00¬HORAFIM=23:59:59¬PAGINA=1¬QTDEREGISTROS=10¬NSU=¬AUTORIZACAO=");
            Assert.Contains("NSU: 401  AUT: 654321", (string)SyveTixTestes.ExecutaComoPdv(Parametros(400), "654321").Retorno["Mensagem"]);

            ArmazenaTransacao("402", "654321");
            File.WriteAllText(sParam, $"DATAINICIO={sData}¬DATAFIM={sData}¬HORAINICIO=00:00:00¬HORAFIM=23:59:59¬PAGINA=1¬QTDEREGISTROS=10¬NSU=¬AUTORIZACAO=");
            var (objNenhuma, _) = SyveTixTestes.ExecutaComoPdv("400¬12345678000195¬1¬123¬99,99¬0¬20261218¬1¬001¬0001¬1¬0", "654321");
            Assert.Equal("NAO FORAM ENCONTRADAS TRANSACOES", (string)objNenhuma["Mensagem"]);

            ArmazenaTransacao("403", "112233", "1234,56");
            File.WriteAllText(sParam, $"DATAINICIO={sData}¬DATAFIM={sData}¬HORAINICIO=00:00:00¬HORAFIM=23:59:59¬PAGINA=1¬QTDEREGISTROS=10¬NSU=403¬AUTORIZACAO=112233");
            SyveTixTestes.Idioma = "C.UTF-8";
            Assert.Equal("1234.56", Campo(SyveTixTestes.ExecutaComoPdv(Parametros(400)).Retorno, "CAMPO0002"));
        }
        finally
        {
            SyveTixTestes.Idioma = "pt_BR.UTF-8";
            File.WriteAllText(sConfig, sCompleto);
        }
    }

    [Fact]
    public void CertificadosVpnVemDa998OuDoFtpEOsKeyFicamAoLadoDoPrograma()
    {
        const string sNome = "12345678000195_0001_0001_0001";
        string sKey = Path.Combine(sPasta, sNome + ".key");

        File.Delete(sKey);
        Assert.Equal("SUCESSO", (string)SyveTixTestes.ExecutaSyveTix($"998¬{sNome}¬MelnovoCard")["Mensagem"]);
        Assert.True(File.Exists(sKey));
        Assert.True(File.Exists(Path.Combine(sPasta, sNome + ".crt")));
        Assert.Equal("FALHA", (string)SyveTixTestes.ExecutaSyveTix("998¬99999999000199_0001_0001_0001¬MelnovoCard")["Mensagem"]);

        File.Delete(sKey);
        MelnovoApi.urlFtp = "ftp://127.0.0.1:2121/certificados/";
        var frm = (SyveTix.Telas.winPrincipal)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(SyveTix.Telas.winPrincipal));
        frm.objParametro = new Parametro { Nome = sNome };
        Assert.True((bool)typeof(SyveTix.Telas.winPrincipal).GetMethod("BaixarCertificadoFtpMelnovo", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(frm, null));
        Assert.True(File.Exists(sKey));
        File.Delete(sKey);
        File.Delete(Path.Combine(sPasta, sNome + ".crt"));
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

// Numa substituta nova: o primeiro cadastro da loja ainda não foi feito por outra venda.
public class CadastroCarteiraTestes : IClassFixture<ServicosWeb>
{
    public CadastroCarteiraTestes(ServicosWeb servicos) { }

    static string Parametros(int iOperacao) => $"{iOperacao}¬12345678000195¬1¬123¬10,00¬0¬20261218¬1¬001¬0001¬1¬0";

    [Fact]
    public void CadastroDeLojaEDeCaixaReconheceOJaFeitoERecusaOutraCarteiraNoCaixa()
    {
        string sPasta = AppDomain.CurrentDomain.BaseDirectory;
        File.Delete(Path.Combine(sPasta, "InitializedQRMelnovo.dat"));
        File.Delete(Path.Combine(sPasta, "InitializedCxQRMelnovo.dat"));

        Assert.Equal("OK", (string)SyveTixTestes.ExecutaComoPdv(Parametros(57), "2").Retorno["Mensagem"]);
        Assert.Equal("OK", (string)SyveTixTestes.ExecutaComoPdv(Parametros(57), "2").Retorno["Mensagem"]);
        Assert.True(File.Exists(Path.Combine(sPasta, "InitializedQRMelnovo.dat")));
        File.Delete(Path.Combine(sPasta, "InitializedQRMelnovo.dat"));
        Assert.Equal("Cadastre o Caixa", (string)SyveTixTestes.ExecutaComoPdv(Parametros(57), "2").Retorno["Mensagem"]);

        Assert.Equal("ERRO - A Carteira digital informada deve ser MERCADOPAGO", (string)SyveTixTestes.ExecutaComoPdv(Parametros(58), "1").Retorno["Mensagem"]);
        Assert.Equal("OK", (string)SyveTixTestes.ExecutaComoPdv(Parametros(58), "2").Retorno["Mensagem"]);
        Assert.Equal("OK", (string)SyveTixTestes.ExecutaComoPdv(Parametros(58), "2").Retorno["Mensagem"]);
        Assert.True(File.Exists(Path.Combine(sPasta, "InitializedCxQRMelnovo.dat")));
        File.Delete(Path.Combine(sPasta, "InitializedCxQRMelnovo.dat"));
        Assert.Equal("OK", (string)SyveTixTestes.ExecutaComoPdv(Parametros(58), "2").Retorno["Mensagem"]);
        Assert.False(File.Exists(Path.Combine(sPasta, "InitializedCxQRMelnovo.dat")));
    }

}
