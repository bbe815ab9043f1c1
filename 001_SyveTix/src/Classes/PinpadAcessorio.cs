using System.Runtime.InteropServices;

namespace SyveTix.Classes
{
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PinPadInfo
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string NumeroSerie;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string PartNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Modelo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string Fabricante;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string Memoria;
        public int SuportaContactless;
        public int DisplayLinhas;
        public int DisplayColunas;
        public int DisplayPixelLinhas;
        public int DisplayPixelColunas;
        public int SuportaPNG;
        public int SuportaJPG;
        public int SuportaGIF;
        public float VersaoSpec;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
    public struct PinPadInfo2
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string numeroSerie;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string partNumber;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string modelo;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)]
        public string fabricante;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string memoria;
        public int suportaContactless;
        public int displayLinhas;
        public int displayColunas;
        public int displayPixelLinhas;
        public int displayPixelColunas;
        public int suportaPNG;
        public int suportaJPG;
        public int suportaGIF;
        public float versaoSpec;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string versaoSO;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string versaoFabricante;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string versaoApp;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string versaoGeral;
    }

    /// <summary>
    /// Modo de operação usado ao fechar o acessorio
    /// </summary>
    public enum PinpadModoFechamento
    {
        Texto = 0,   // Executa a operação de texto em seguida
        Imagem = 1,  // Executa a operação de exibição de arquivo em seguida
        Vazio = 2    // Não executa nenhuma operação, fecha o acessorio
    }

    /// <summary>
    /// Modo de operação usado pelo Pinpad ao exibir uma mensagem em seu display.
    /// </summary>
    public enum PinpadModoMensagem
    {
        Curto = 0,  // A mensagem será exibida por até 3 segundos
        Longo = 1   // A mensagem será exibida indefinidamente.
    }

    /// <summary>
    /// Enumerador retornado pela DLL em todos os métodos exportados.
    /// </summary>
    public static class RetornoCodigo
    {
        public const int Ok = 0;
        public const int ErroParametro = -1;
        public const int ErroTimeout = -2;
        public const int ErroGeral = -3;
        public const int Cancelado = -4;
        public const int NaoEncontrado = -5;
    }
}
