/*
 * Exchanges length-prefixed UTF-8 text messages over one TCP connection. cMPC_GP forwards every
 * call to its own cSocket, which either connects out or listens and accepts a single peer. Open
 * must succeed before Read, Write or Close, because those use the connection Open stores. Each
 * message is a 2-byte length in host byte order, followed by the UTF-8 bytes. Results are 0 or a
 * length on success, -1 when the connection is down and -2 after an exception, and each step is
 * logged to a text file opened by Open.
 */
using System;
using System.IO;
using System.Text;
using System.Net;
using System.Net.Sockets;

namespace MPC_GP
{
  //  Classe para chamadas dos clientes
  public class cMPC_GP
  {
    private cSocket Socket = new cSocket();

    public Int32 Open (string _IP, string _Port)   // Connect
    {
      // Int32.Parse runs before cSocket's try block, so a non-numeric port throws to the caller
      // instead of returning -2.
      return Socket.Connect(_IP, Int32.Parse(_Port));  
    }

    public Int32 Open (string _Port)               // Listen
    {
      return Socket.Listen(Int32.Parse(_Port));  
    }

    public Int32 Write (StringBuilder _Comando)
    {
      return Socket.Write(_Comando);
    }

    public Int32 Read (out StringBuilder _Comando)
    {
      return Socket.Read(out _Comando);  
    }

    public Int32 Close()
    {
      return Socket.Close(); 
    } 
  }

  //  Classe de implementação 
  public class cSocket
  {
    /// <summary>
    /// Set by Connect or Listen. Read, Write and Close all use it.
    /// </summary>
    private System.Net.Sockets.Socket Conexao;
    /// <summary>
    /// Null means logging is off, and LogWrite then returns without writing.
    /// </summary>
    private StreamWriter LOG;
    private const string CTE_VERSION = "Versao 2.00";

    // Construtor
    public cSocket() {}

    private void LogOpen (string _FName)
    {
      // The StreamWriter replaces any existing file of that name on each successful open.
      LOG = new StreamWriter(_FName);
      LogWrite(CTE_VERSION, true);
    }

    private void LogClose ()
    {
      if (LOG != null)
        LOG.Close();
      LOG = null;
    }

    public void LogWrite (string _Buffer, bool _Console = true)
    {
      if (LOG == null)
        return;
      LOG.WriteLine(String.Format("{0} {1}", DateTime.Now, _Buffer));
      LOG.Flush();
    }

    public Int32 Connect(string _IP, Int32 _Port)
    {
      try
      { 
        IPAddress lIPAddress;
        if (!IPAddress.TryParse(_IP, out lIPAddress))
        {
          IPHostEntry lIPHostEntry = Dns.GetHostEntry(_IP);
          // When a host name resolves to several addresses, the last one in the list is used.
          lIPAddress = lIPHostEntry.AddressList[lIPHostEntry.AddressList.Length - 1];
        }
        IPEndPoint ep = new IPEndPoint(lIPAddress, _Port);
        Conexao = new Socket(lIPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        LogOpen("LOG_MPC_CLIENT.txt");
        LogWrite("Conectando...");
        Conexao.Connect(ep);
        LogWrite("Conectado.");
        return(0);
      }
      catch (Exception ex)
      {
        // If the failure came before LogOpen, LOG is still null and nothing is logged.
        LogWrite("***** OPEN ERROR -> " + ex.ToString(), false);
        if (Conexao != null)
          Conexao.Close();
        LogClose();
        return(-2);
      }
    }

    public Int32 Listen (Int32 _Port)
    {
      Socket lSocket = null;
      try
      {
        IPHostEntry lIPHostEntry = Dns.GetHostEntry("localhost");
        IPAddress lIPAddress = lIPHostEntry.AddressList[lIPHostEntry.AddressList.Length - 1];
        IPEndPoint localEndPoint = new IPEndPoint(lIPAddress, _Port);
        lSocket = new Socket(lIPAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        lSocket.Bind(localEndPoint);
        lSocket.Listen(10);

        LogOpen("LOG_MPC_SERVER.txt");
        LogWrite("Aguardando conexão...");
        // Accept blocks until a peer connects. The listener is then closed, so only this one peer
        // is ever served.
        Conexao = lSocket.Accept();
        lSocket.Close();
        LogWrite("Conectado.");
        return(0);
      }
      catch (Exception ex)
      {
        LogWrite("***** OPEN ERROR -> " + ex.ToString(), false);
        if (lSocket != null)
          lSocket.Close();
        LogClose();
        return(-2);
      }
    }

    public Int32 Read(out StringBuilder _Comando)
    {

      // Extrai o tamanho da mensagem 
      _Comando = null;

      try
      {

        byte[] cabecalho = new byte[2];

        if(Conexao.Connected == false)
        {
          LogWrite("***** READ ERROR connection down", false);
          return(-1);
        }
      
        // With fewer than 2 bytes waiting there is no full header, so the method returns 0 with an
        // empty builder instead of blocking, and the caller must poll again.
        if(Conexao.Available < 2)
        {
          _Comando = new StringBuilder("");
          return(0);
        }
      
        Conexao.Receive(cabecalho, 2, SocketFlags.None);
      
        // For example, header bytes 05 00 on a little-endian host give len 5.
        Int32 len = BitConverter.ToUInt16(cabecalho, 0);

        byte[] data = new byte[len];
        Int32 total = 0;
        // Receive may return fewer bytes than asked, so the loop repeats until len bytes arrive. A
        // return of 0 means the peer closed.
        while (total < len)
        {
          Int32 n = Conexao.Receive(data, total, len - total, SocketFlags.None);
          if (n <= 0)
          {
            LogWrite("***** READ ERROR connection down", false);
            return(-1);
          }
          total += n;
        }
        string buffer = Encoding.UTF8.GetString(data, 0, len);
        _Comando = new StringBuilder(buffer);

        LogWrite("Recebido '" + _Comando.ToString() + "'");

        // The result is the payload's byte count, not its character count.
        return(len);
      }
      catch (Exception ex)
      {
        LogWrite("***** READ ERROR -> " + ex.ToString(), false);
        LogClose();
        return(-2);
      }
    }

    public Int32 Write(StringBuilder _Comando)
    {

      // Insere o tamanho dos dados no inicio do pacote 
      try
      {
        if(Conexao.Connected == false)
        {
          LogWrite("***** WRITE ERROR connection down", false);
          return(-1);
        }

        byte[] dados = Encoding.UTF8.GetBytes(_Comando.ToString());
        // The length is written in the same host byte order that Read decodes.
        byte[] len = BitConverter.GetBytes((Int16)dados.Length);
        Conexao.Send(len);
        Conexao.Send(dados);

        LogWrite("Enviado  '" + _Comando.ToString() + "'");

        // The result is the character count, which is lower than the bytes sent when the text has
        // multi-byte characters.
        return(_Comando.Length);
      }
      catch (Exception ex)
      {
        LogWrite("***** WRITE ERROR -> " + ex.ToString(), true);
        LogClose();
        return(-2);
      }
    }

    public Int32 Close()
    {
      try
      {
        // If Open never succeeded, Conexao is null, so this throws and the method returns -2.
        Conexao.Shutdown(SocketShutdown.Both);
        Conexao.Close();
        LogWrite("Close.");

        LogClose();
        return(0);
      }
      catch (Exception ex)
      {
        LogWrite("*** CLOSE ERROR -> " + ex.ToString(), false);
        LogClose();
        return(-2);
      }
    }
  }
}
