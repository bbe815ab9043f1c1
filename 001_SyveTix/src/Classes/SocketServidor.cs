/*
 * Opens a TCP client connection to port 9595 on the local loopback address and exchanges UTF-8
 * text over it. IniciarServidor must run first, because it creates the socket that the other three
 * methods use; FecharConexao ends the session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SyveTix.Classes
{
    /// <summary>
    /// SocketServidor
    /// </summary>
    public class SocketServidor
    {
        public string MensagemServidor = "";

        IPEndPoint ipEnd_servidor;
        Socket sock_Servidor;
        Socket clienteSock;
        /// <summary>
        /// IniciarServidor
        /// </summary>
        public void IniciarServidor()
        {
            IPEndPoint ipEnd = new IPEndPoint(IPAddress.Parse("127.0.0.1"), 9595);
            clienteSock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.IP);

            try
            {
                clienteSock.Connect(ipEnd);
            }
            catch (SocketException se)
            {
                // A failed connect is only logged to the console, and the socket is closed. Later
                // send or receive calls then fail, not this method.
                Console.WriteLine("Problem connecting to host");
                Console.WriteLine(se.ToString());
                clienteSock.Close();
            }
        }

        /// <summary>
        /// CapturaMensagem
        /// </summary>
        /// <returns></returns>
        public string CapturaMensagem()
        {
            clienteSock.ReceiveBufferSize = 1024;
            Byte[] buffer = new Byte[1024];

            // Does a single blocking read of at most 1024 bytes. A longer message needs several
            // calls, and a return of 0 after the peer closes gives an empty string.
            int iRecebidos = clienteSock.Receive(buffer);

            return Encoding.UTF8.GetString(buffer, 0, iRecebidos);
        }

        /// <summary>
        /// EnviarMensagem
        /// </summary>
        /// <param name="sTexto"></param>
        public void EnviarMensagem(String sTexto)
        {
            Byte[] buffer = Encoding.UTF8.GetBytes(sTexto);
            clienteSock.Send(buffer);
        }

        /// <summary>
        /// FecharConexao
        /// </summary>
        public void FecharConexao()
        {
            clienteSock.Close();
        }
    }
}
