using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Xunit;

// Operações com cartão como o PDV as roda (modo escondido, perguntas em Req001.txt, respostas em Resp001.txt).
public class CartaoTestes
{
    const string Cartao = "4111111111111111";
    static readonly string sPasta = AppDomain.CurrentDomain.BaseDirectory;

    static string Parametros(int iOperacao, string sParcelas = "1", string sValor = "10,00", string sNsu = "0") =>
        $"{iOperacao}¬12345678000195¬{sParcelas}¬456¬{sValor}¬{sNsu}¬20261218¬1¬001¬0001¬1¬0";

    static string Campo(JObject objRetorno, string sCampo) => Regex.Match((string)objRetorno["Mensagem"], sCampo + "=([^¬]*)").Groups[1].Value;

    [Fact]
    public void CreditoParceladoDevolveOsDadosEOComprovanteComValorEParcelas()
    {
        var (objRetorno, _) = SyveTixTestes.ExecutaComoPdv(Parametros(2, "3", "123,45"), Cartao);
        Assert.Equal("Retorno", (string)objRetorno["Tipo"]);
        Assert.Equal("456", Campo(objRetorno, "CAMPO0160"));
        Assert.Equal("123,45", Campo(objRetorno, "CAMPO0002"));
        Assert.Equal("3", Campo(objRetorno, "CAMPO0505"));
        string sNsu = Campo(objRetorno, "CAMPO0133");
        Assert.Equal(sNsu, File.ReadAllText(Path.Combine(sPasta, "ultimoControle.txt")));
        string sComprovante = Campo(objRetorno, "CAMPO122");
        Assert.Contains("CREDITO PARCELADO LOJA|VALOR: R$ 123,45|PARCELAS: 03|", sComprovante);
        Assert.Contains("CONTROLE: " + sNsu.PadLeft(6, '0'), sComprovante);
        Assert.Equal(sComprovante, string.Join("|", File.ReadAllLines(Path.Combine(sPasta, "cupons", sNsu.PadLeft(6, '0') + ".PRN"))));
    }

    [Fact]
    public void AbortarNaPerguntaDoCartaoTerminaComOErroENenhumComprovante()
    {
        int iComprovantes = Directory.Exists(Path.Combine(sPasta, "cupons")) ? Directory.GetFiles(Path.Combine(sPasta, "cupons")).Length : 0;
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(4), "ABORTAR");
        Assert.Equal("ErroAbortar", (string)objRetorno["Tipo"]);
        Assert.Equal("OPERACAO CANCELADA", (string)objRetorno["Mensagem"]);
        Assert.Contains("GeraRetornoErro() - OPERACAO CANCELADA", sLog);
        Assert.Equal(iComprovantes, Directory.Exists(Path.Combine(sPasta, "cupons")) ? Directory.GetFiles(Path.Combine(sPasta, "cupons")).Length : 0);
    }

    [Fact]
    public void CancelamentoSemNsuEValorPerguntaOsDoisEOsLevaABiblioteca()
    {
        var (objVenda, _) = SyveTixTestes.ExecutaComoPdv(Parametros(0, sValor: "33,00"), Cartao);
        string sNsu = Campo(objVenda, "CAMPO0133");

        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(5, "0", "0", "0"), sNsu, "33,00", Cartao);
        Assert.Equal("Retorno", (string)objRetorno["Tipo"]);
        Assert.Contains("CANCELAMENTO|VALOR: R$ 33,00|", Campo(objRetorno, "CAMPO122"));
        Assert.Contains("NSU ORIGINAL: " + sNsu.PadLeft(6, '0'), Campo(objRetorno, "CAMPO122"));
        Assert.StartsWith("CONTROLE=" + Campo(objRetorno, "CAMPO0133").PadLeft(6, '0') + ";", Campo(objRetorno, "LOGTRANSACAO"));
    }

    [Fact]
    public void SemConfirmacaoAutomaticaAVendaEConfirmadaPor98OuDesfeitaPor99()
    {
        string sCliMC = Path.Combine(sPasta, "CliMC.ini");
        string sOriginal = File.ReadAllText(sCliMC);
        File.WriteAllText(sCliMC, sOriginal.Replace("CONFIRMACAOAUTOMATICA=SIM", "CONFIRMACAOAUTOMATICA=NAO"));
        try
        {
            string sNsu = Campo(SyveTixTestes.ExecutaComoPdv(Parametros(0), Cartao).Retorno, "CAMPO0133");
            Assert.True(File.Exists(Path.Combine(sPasta, "Interno", sNsu.PadLeft(6, '0') + ".TXT")));
            var (objConfirmacao, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(98, sNsu: sNsu + "*"));
            Assert.Equal($"TRANSACAO NSU={sNsu} CONFIRMADA COM SUCESSO", (string)objConfirmacao["Mensagem"]);
            Assert.Contains("blnFinalizaTransacao: False", sLog);
            Assert.DoesNotContain("Finalizando Transação", sLog);
            Assert.False(File.Exists(Path.Combine(sPasta, "Interno", sNsu.PadLeft(6, '0') + ".TXT")));

            sNsu = Campo(SyveTixTestes.ExecutaComoPdv(Parametros(0), Cartao).Retorno, "CAMPO0133");
            var (objDesfazimento, _) = SyveTixTestes.ExecutaComoPdv(Parametros(99));
            Assert.Equal($"TRANSACAO NSU={sNsu} DESFEITA COM SUCESSO", (string)objDesfazimento["Mensagem"]);
            Assert.Equal("0", File.ReadAllText(Path.Combine(sPasta, "Desfazimento", sNsu + "_001.txt")));

            File.Delete(Path.Combine(sPasta, "ultimoControle.txt"));
            Assert.Equal("TRANSACAO NSU=77 HOUVE ERROS AO CONFIRMAR", (string)SyveTixTestes.ExecutaComoPdv(Parametros(98, sNsu: "77")).Retorno["Mensagem"]);
        }
        finally
        {
            File.WriteAllText(sCliMC, sOriginal);
        }
    }
}
