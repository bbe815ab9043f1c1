using System.Text;
using System.Threading;
using MPC_GP;
using Xunit;

public class MPC_GPTestes
{
    [Fact]
    public void ComandoEscritoNumLadoELidoInteiroNoOutro()
    {
        var servidor = new cMPC_GP();
        int iAberto = -1;
        var escuta = new Thread(() => iAberto = servidor.Open("5171"));
        escuta.Start();
        Thread.Sleep(300);
        var cliente = new cMPC_GP();
        Assert.Equal(0, cliente.Open("localhost", "5171"));
        escuta.Join();
        Assert.Equal(0, iAberto);

        StringBuilder sbLido;
        Assert.Equal(0, servidor.Read(out sbLido));
        Assert.Equal("", sbLido.ToString());

        Assert.Equal(21, cliente.Write(new StringBuilder("VENDA|CREDITO|1234,56")));
        int iLido;
        while ((iLido = servidor.Read(out sbLido)) == 0)
            Thread.Sleep(20);
        Assert.Equal(21, iLido);
        Assert.Equal("VENDA|CREDITO|1234,56", sbLido.ToString());

        Assert.Equal(0, cliente.Close());
        Assert.Equal(0, servidor.Close());
    }
}
