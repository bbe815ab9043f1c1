using System;
using System.Text;
using System.Threading;
using MPC_GP;

// Exemplo: um lado escuta na porta, o outro conecta em localhost, envia um comando e o primeiro o lê.
class Program
{
    static int Main(string[] args)
    {
        string sPorta = args.Length > 0 ? args[0] : "5150";
        cMPC_GP servidor = new cMPC_GP();
        int iAberto = -1;
        Thread escuta = new Thread(() => iAberto = servidor.Open(sPorta));
        escuta.Start();
        Thread.Sleep(500);

        cMPC_GP cliente = new cMPC_GP();
        if (cliente.Open("localhost", sPorta) != 0)
        {
            Console.WriteLine("Falha ao conectar em localhost:" + sPorta);
            return 1;
        }
        escuta.Join();
        if (iAberto != 0)
        {
            Console.WriteLine("Falha ao escutar na porta " + sPorta);
            return 1;
        }

        StringBuilder sbComando = new StringBuilder("VENDA|CREDITO|10,00");
        cliente.Write(sbComando);
        Console.WriteLine("Enviado: " + sbComando);

        StringBuilder sbRecebido;
        int iLido;
        while ((iLido = servidor.Read(out sbRecebido)) == 0)
            Thread.Sleep(50);
        Console.WriteLine("Recebido: " + sbRecebido);

        cliente.Close();
        servidor.Close();
        return iLido > 0 ? 0 : 1;
    }
}
