using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using MPC_GP;
using Xunit;

public class MPC_GPTestes
{
    // Um lado escuta na porta e o outro conecta a localhost; os dois Open devem dar 0.
    static (cMPC_GP Servidor, cMPC_GP Cliente) Conecta(string sPorta)
    {
        var servidor = new cMPC_GP();
        int iAberto = -1;
        var escuta = new Thread(() => iAberto = servidor.Open(sPorta));
        escuta.Start();
        Thread.Sleep(300);
        var cliente = new cMPC_GP();
        Assert.Equal(0, cliente.Open("localhost", sPorta));
        escuta.Join();
        Assert.Equal(0, iAberto);
        return (servidor, cliente);
    }

    [Fact]
    public void ComandoEscritoNumLadoELidoInteiroNoOutro()
    {
        var (servidor, cliente) = Conecta("5171");

        StringBuilder sbLido;
        Assert.Equal(0, servidor.Read(out sbLido));
        Assert.Equal("", sbLido.ToString());

        Assert.Equal(21, cliente.Write(new StringBuilder("VENDA|CREDITO|1234,56")));
        int iLido;
        while ((iLido = servidor.Read(out sbLido)) == 0)
            Thread.Sleep(20);
        Assert.Equal(21, iLido);
        Assert.Equal("VENDA|CREDITO|1234,56", sbLido.ToString());

        // Acentos vão em UTF-8 com o tamanho em bytes; chaves vão ao log sem erro
        foreach (string sTexto in new[] { "CARTÃO|Crédito|Ação", "{\"valor\":\"1,00\"}" })
        {
            Assert.True(cliente.Write(new StringBuilder(sTexto)) > 0);
            while ((iLido = servidor.Read(out sbLido)) == 0)
                Thread.Sleep(20);
            Assert.Equal(sTexto, sbLido.ToString());
        }

        Assert.Equal(0, cliente.Close());
        Assert.Equal(0, servidor.Close());
    }

    [Fact]
    public void EscutaDuasVezesNaMesmaPortaEConectaPorIP()
    {
        for (int i = 0; i < 2; i++)
        {
            var (servidor, cliente) = Conecta("5172");
            Assert.Equal(0, cliente.Close());
            Assert.Equal(0, servidor.Close());
        }

        // Um IP informado é usado como está (127.0.0.2 resolve para um só endereço)
        var ouvinte = new TcpListener(IPAddress.Parse("127.0.0.2"), 5173);
        ouvinte.Start();
        var clienteIP = new cMPC_GP();
        Assert.Equal(0, clienteIP.Open("127.0.0.2", "5173"));
        ouvinte.Stop();
        clienteIP.Close();
    }

    [Fact]
    public void CloseSemConexaoOuAposErroDeLeituraNaoLancaExcecao()
    {
        Assert.Equal(-2, new cMPC_GP().Close());
        var cliente = new cMPC_GP();
        Assert.Equal(-2, cliente.Open("127.0.0.1", "5174"));
        Assert.Equal(-2, cliente.Close());

        // O par anuncia 10 bytes, manda 5 e derruba a conexão (RST)
        var ouvinte = new TcpListener(IPAddress.Loopback, 5175);
        ouvinte.Start();
        cliente = new cMPC_GP();
        Assert.Equal(0, cliente.Open("127.0.0.1", "5175"));
        using (Socket par = ouvinte.AcceptSocket())
        {
            ouvinte.Stop();
            par.Send(new byte[] { 10, 0, 1, 2, 3, 4, 5 });
            Thread.Sleep(100);
            par.LingerState = new LingerOption(true, 0);
        }
        StringBuilder sbLido;
        Assert.Equal(-2, cliente.Read(out sbLido));
        Assert.Equal(-1, cliente.Read(out sbLido));
        cliente.Close();
    }
}
