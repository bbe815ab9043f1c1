using System;
using System.Runtime.InteropServices;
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
}
