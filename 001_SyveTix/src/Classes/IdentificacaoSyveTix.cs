namespace SyveTix.Classes
{
    public class IdentificacaoSyveTix
    {
        public string Versao { get; set; }
        public string Ip { get; set; }
        public string Cnpj { get; set; }
        public string NumeroEmpresa { get; set; }
        public string Host { get; set; }
        public string Pdv { get; set; }
        public bool IsDll { get; set; }
        public string InfoPinPad { get; set; }
    }
}
