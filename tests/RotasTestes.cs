using Xunit;

// Cada grupo de códigos de operação chega à rotina que o atende (o log e a resposta em Req001.txt o mostram).
public class RotasTestes
{
    const string Cartao = "4111111111111111";

    static string Parametros(int iOperacao, string sNsu = "0") => $"{iOperacao}¬12345678000195¬1¬123¬10,00¬{sNsu}¬20261218¬1¬001¬0001¬1¬0";

    [Theory]
    [InlineData(1, "VendeCredito()", "CREDITO", new[] { "1", Cartao })]
    [InlineData(4, "ExecutaOperacao() - 4 ", "DEBITO", new[] { Cartao })]
    [InlineData(21, "VendeDebitoCompleto()", "DEBITO", new[] { "3", Cartao })]
    [InlineData(9, "ExecutaOperacao() - 9 ", "SALDO", new[] { Cartao })]
    [InlineData(11, "ExecutaOperacao() - 11 ", "FROTA", new[] { Cartao, "123", "45000" })]
    [InlineData(15, "ExecutaOperacao() - 15 ", "PRE-AUTORIZACAO", new[] { Cartao })]
    [InlineData(18, "VendeVoucher()", "VOUCHER", new[] { Cartao })]
    [InlineData(19, "ExecutaOperacao() - 19 ", "CREDIARIO", new[] { Cartao })]
    [InlineData(40, "ExecutaOperacao() - 40 ", "PRESENTE", new[] { Cartao })]
    [InlineData(111, "FuncoesAdministrativas()", "ADM TESTE DE COMUNICACAO", new[] { "1" })]
    public void TransacaoComCartaoChegaAoSeuHandlerEDevolveOComprovante(int iOperacao, string sHandler, string sNoComprovante, string[] arrRespostas)
    {
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(iOperacao), arrRespostas);
        Assert.Contains(sHandler, sLog);
        Assert.Equal("Retorno", (string)objRetorno["Tipo"]);
        Assert.Contains(sNoComprovante, (string)objRetorno["Mensagem"]);
        Assert.Contains("CAMPO122=", (string)objRetorno["Mensagem"]);
    }

    [Theory]
    [InlineData(25, "ExecutaOperacao() - 25 QrCode", "QR CODE", new[] { "1" })]
    [InlineData(200, "ExecutaOperacao() - 200 ", "12345678909", new[] { "12345678909", "1" })]
    [InlineData(800, "ExecutaOperacao() - 800 ", "SUCESSO", new string[0])]
    [InlineData(802, "ExecutaOperacao() - 802 ", "FABRICANTE=STAND-IN", new string[0])]
    [InlineData(803, "ExecutaOperacao() - 803 ", "PINPAD OK", new string[0])]
    [InlineData(109, "AtualizaTabelas", "SUCESSO", new string[0])]
    [InlineData(999, "CadastraPdv(False)", "PDV CADASTRADO", new string[0])]
    public void OperacaoSemCartaoChegaAoSeuHandler(int iOperacao, string sHandler, string sResultado, string[] arrRespostas)
    {
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(iOperacao), arrRespostas);
        Assert.Contains(sHandler, sLog);
        Assert.Equal("Retorno", (string)objRetorno["Tipo"]);
        Assert.Contains(sResultado, (string)objRetorno["Mensagem"]);
    }

    [Fact]
    public void VendaEDepoisReimpressaoECancelamentoDoNsu()
    {
        var (objVenda, _) = SyveTixTestes.ExecutaComoPdv(Parametros(0), Cartao);
        string sNsu = System.Text.RegularExpressions.Regex.Match((string)objVenda["Mensagem"], "CAMPO0133=(\\d+)").Groups[1].Value;
        Assert.NotEqual("", sNsu);

        var (objReimpressao, sLogReimpressao) = SyveTixTestes.ExecutaComoPdv(Parametros(6), "1");
        Assert.Contains("Reimpressao()", sLogReimpressao);
        Assert.Contains("CONTROLE: " + sNsu.PadLeft(6, '0'), (string)objReimpressao["Mensagem"]);

        var (objCancelamento, sLogCancelamento) = SyveTixTestes.ExecutaComoPdv(Parametros(5, sNsu), Cartao);
        Assert.Contains("CancelaTransacao() ----> Entrada: False", sLogCancelamento);
        Assert.Equal("Retorno", (string)objCancelamento["Tipo"]);
        Assert.Contains("CANCELAMENTO", (string)objCancelamento["Mensagem"]);
    }

    [Fact]
    public void CodigoDesconhecidoERecusadoComAMensagemDoPrograma()
    {
        var (objRetorno, sLog) = SyveTixTestes.ExecutaComoPdv(Parametros(7));
        Assert.Contains("Operação 7 sem rotina no programa", sLog);
        Assert.Equal("ErroAbortar", (string)objRetorno["Tipo"]);
        Assert.Equal("Parâmetro 'operação' inválido", (string)objRetorno["Mensagem"]);
    }
}
