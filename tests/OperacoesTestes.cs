using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using SyveTix.Classes;
using Xunit;

// Pinpad, tabelas e CPF/CNPJ como o PDV os roda, com os stand-ins da biblioteca e do pinpad.
public class OperacoesTestes
{
    static readonly string sPasta = AppDomain.CurrentDomain.BaseDirectory;

    static string Parametros(int iOperacao) => $"{iOperacao}¬12345678000195¬1¬123¬10,00¬0¬20261218¬1¬001¬0001¬1¬0";

    static string Resultado(int iOperacao, params string[] arrRespostas) => (string)SyveTixTestes.ExecutaComoPdv(Parametros(iOperacao), arrRespostas).Retorno["Mensagem"];

    static void SemPinpad(Action acao)
    {
        File.WriteAllText(Path.Combine(sPasta, "pinpad_desconectado"), "");
        try { acao(); }
        finally { File.Delete(Path.Combine(sPasta, "pinpad_desconectado")); }
    }

    [Fact]
    public void IdentificacaoDoPinpadCortaOsCamposFixosEAtualizaAPortaDoDposlocal()
    {
        File.WriteAllText(Path.Combine(sPasta, "dposlocal.ini"), "[PINPAD]\nPorta=9\n");
        try
        {
            string sRetorno = Resultado(802);
            Assert.Matches(@"^FABRICANTE=STAND-IN\|VHARDWARE=\S+\|VFIRMWARE=DPOSDRV STAND-IN 1\|VESPEC=0100\|VAPLIC=STAND-IN 1.0\|NUMSERIE=SN[0-9A-F]{8}$", sRetorno);
            Assert.Contains("Porta=0", File.ReadAllText(Path.Combine(sPasta, "dposlocal.ini")));
        }
        finally
        {
            File.Delete(Path.Combine(sPasta, "dposlocal.ini"));
        }
    }

    [Fact]
    public void PresencaELimpezaDoPinpadComESemOAparelho()
    {
        Assert.Equal("PINPAD OK", Resultado(803));
        Assert.Equal("SUCESSO", Resultado(800));
        Assert.EndsWith("TEXTO: SYVETIX TEF", File.ReadAllText(Path.Combine(sPasta, "pinpad_tela.txt")).TrimEnd());
        SemPinpad(() => Assert.Equal("PINPAD NAO CONECTADO", Resultado(806)));
    }

    [Fact]
    public void AtualizacaoDeTabelasFalhaSemPinpadELimpezaApagaEDepoisVendeParaRecarregar()
    {
        Assert.Equal("SUCESSO", Resultado(109));
        SemPinpad(() => Assert.Equal("FALHA", Resultado(109)));

        var (_, sLog) = SyveTixTestes.ExecutaComoPdv($"110¬12345678000195¬1¬123¬10,00¬0¬20261218¬1¬001¬0001¬1¬0");
        Assert.Contains("Simulando uma Venda Credito para realizar a atualização de tabelas", sLog);
        Assert.Contains("VendeCredito()", sLog);
        string[] arrAdmin = File.ReadAllLines(Path.Combine(sPasta, "dposdrv_admin.txt"));
        Assert.EndsWith("APAGA TABELAS DO PINPAD, PORTA 01", arrAdmin[arrAdmin.Length - 2]);
        Assert.EndsWith("TABELAS DO PINPAD CARREGADAS", arrAdmin[arrAdmin.Length - 1]);
    }

    [Fact]
    public void CnpjDigitadoNoPinpadEMostradoDeVoltaEDevolvido()
    {
        Assert.Equal("12345678000195", Resultado(201, "12345678000195", "1"));
        Assert.Contains("Confirma o CNPJ? 12345678000195", File.ReadAllText(Path.Combine(sPasta, "pinpad_tela.txt")));
        Assert.Equal("", Resultado(201, "12345678000195", "2"));
    }

    [Fact]
    public void SocketServidorDevolveSoOTextoRecebido()
    {
        var escuta = new TcpListener(IPAddress.Loopback, 9595);
        escuta.Start();
        try
        {
            var servidor = new SocketServidor();
            servidor.IniciarServidor();
            using (var par = escuta.AcceptSocket())
            {
                par.Send(Encoding.UTF8.GetBytes("PINPAD OK"));
                Assert.Equal("PINPAD OK", servidor.CapturaMensagem());
            }
        }
        finally
        {
            escuta.Stop();
        }
    }
}
