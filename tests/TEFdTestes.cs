using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using SyveTix;
using SyveTix.Classes;
using Xunit;

public class TEFdTestes
{
    [Fact]
    public void FormataValorDPOSEscalaEmCentavosEPreencheComZeros()
    {
        Assert.Equal("000000012345", TEFd.FormataValorDPOS(12, 123.45m));
        Assert.Equal("123", TEFd.FormataValorDPOS(1, 1.239m));
        Assert.Equal("123456", TEFd.FormataValorDPOS(5, 1234.56m));
        Assert.Equal("0125", TEFd.FormataValorDPOS(4, 0.125m, true));
        Assert.Equal("12", TEFd.FormataValorDPOS(2, 1.25m, true));
    }

    [Fact]
    public void UtilConverteTextoComPadraoQuandoInvalido()
    {
        Assert.Equal(1234, Util.ToIntDef("0001234", 0));
        Assert.Equal(7, Util.ToIntDef("12a", 7));
        Assert.Equal(0m, Util.ToDecimalDef(null, 0m));
        Assert.Equal("12.345.678/0001-95", Util.FormataCnpj("12345678000195"));
        Assert.Equal("12345678000195", Util.SoNumeros("12.345.678/0001-95"));
    }

    // Gerenciador sem telas de teste: cada chamada vai para fResposta(método, argumentos), que pode mudar os ref.
    class Gerenciador : RealProxy
    {
        readonly Func<string, object[], int> fResposta;
        public Gerenciador(Func<string, object[], int> f) : base(typeof(IGerenciadorSemTelas)) { fResposta = f; }
        public override IMessage Invoke(IMessage msg)
        {
            var chamada = (IMethodCallMessage)msg;
            object[] args = chamada.Args;
            int rc = fResposta(chamada.MethodName, args);
            return new ReturnMessage(((MethodInfo)chamada.MethodBase).ReturnType == typeof(int) ? (object)rc : null, args, args.Length, chamada.LogicalCallContext, chamada);
        }
    }

    static void UsaGerenciador(Func<string, object[], int> f) => TEFd.setGerenciadorSemTelas((IGerenciadorSemTelas)new Gerenciador(f).GetTransparentProxy());

    static IntPtr Buffer(string sConteudo, int iTamanho = 64)
    {
        IntPtr p = Marshal.AllocHGlobal(iTamanho);
        byte[] b = new byte[iTamanho];
        Encoding.ASCII.GetBytes(sConteudo).CopyTo(b, 0);
        Marshal.Copy(b, 0, p, iTamanho);
        return p;
    }

    [Fact]
    public void EntraValorEspecialDevolveOValorNaEscalaDasCasasDecimais()
    {
        UsaGerenciador((m, a) => { a[1] = 7.5m; return 0; });
        IntPtr pValor = Buffer("000000012345");
        Assert.Equal(0, TEFd.CallBackPDVEntraValorEspecial(new StringBuilder("VALOR"), pValor, new StringBuilder("000000000001999999999999" + "2")));
        Assert.Equal("00750", Marshal.PtrToStringAnsi(pValor));
        Marshal.FreeHGlobal(pValor);
    }

    [Fact]
    public void EntraStringTerminaATextoMaisCurtoQueOAnterior()
    {
        UsaGerenciador((m, a) => { a[1] = "Ana"; return 0; });
        IntPtr pTexto = Buffer("JOAO DA SILVA");
        Assert.Equal(0, TEFd.CallBackPDVEntraString(new StringBuilder("NOME"), pTexto, new StringBuilder("20")));
        Assert.Equal("Ana", Marshal.PtrToStringAnsi(pTexto));
        Marshal.FreeHGlobal(pTexto);
    }

    [Fact]
    public void SelecionaPlanosMostraOsValoresEmReaisEDevolveEmCentavos()
    {
        object[] arrRecebidos = null;
        UsaGerenciador((m, a) => { arrRecebidos = (object[])a.Clone(); a[6] = 2; a[8] = 61.73m; return 0; });
        IntPtr[] arrBuffers = { Buffer("000000001000"), Buffer("03"), Buffer("000000012345"), Buffer("000000004115"), Buffer("000000000500"), Buffer("01/01/2027") };
        Assert.Equal(0, TEFd.CallBackPDVSelecionaPlanos(1, 2, 3, 12, arrBuffers[0], 30, arrBuffers[1], arrBuffers[2], arrBuffers[3], arrBuffers[4], arrBuffers[5]));
        Assert.Equal(new object[] { 10.00m, 3, 123.45m, 41.15m, 5.00m }, new[] { 4, 6, 7, 8, 9 }.Select(i => arrRecebidos[i]));
        Assert.Equal(new[] { "000000001000", "02", "000000012345", "000000006173", "000000000500" }, arrBuffers.Take(5).Select(p => Marshal.PtrToStringAnsi(p)));
        foreach (IntPtr p in arrBuffers)
            Marshal.FreeHGlobal(p);
    }

    [Fact]
    public void IdentificacaoDaAutomacaoVaiComNomeEVersaoEmCamposDeVinteCaracteres()
    {
        Assert.Equal(0, TEFd.IdentificacaoAutomacaoComercial("SyveTix", "1.0", ""));
        Assert.EndsWith("IDENTIFICACAO DA AUTOMACAO: " + "SyveTix".PadRight(20) + " " + "1.0".PadRight(20), File.ReadAllLines("dposdrv_admin.txt").Last());
    }

    [Fact]
    public void TransacaoEspecialLevaABibliotecaOsDadosDoChamador()
    {
        TEFd.dllTransacaoEspecial = null;
        string sDados = "OLA DO TESTE";
        Assert.Equal(0, TEFd.TransacaoEspecial(106, ref sDados));
        Assert.Equal("TEXTO: OLA DO TESTE", File.ReadAllLines("pinpad_tela.txt").Last());
    }
}
