namespace SyveTix.Classes
{
    // Respostas da API de QR Code (lidas do JSON por Util.ConverteJSonParaObject)
    public class VendaQrCode
    {
        public long Codigo { get; set; }
        public string Origem { get; set; }
        public string Valor { get; set; }
        public string qr_code { get; set; }
        public string Erro { get; set; }
    }

    public class RetornoTransacaoQrCode
    {
        public long Codigo { get; set; }
        public string Status { get; set; }
        public string Valor { get; set; }
        public string CodigoAutorizacao { get; set; }
        public string PagamentoId { get; set; }
        public string DataHora { get; set; }
        public string CnpjIntegrador { get; set; }
        public string Erro { get; set; }
    }
}
