namespace SyveTix.Classes
{
    /// <summary>
    /// Cabeçalhos da consulta GetDadosCliente (ver winPrincipal.RetornaDadosEmpresa).
    /// ApiRequest envia cada propriedade pública como um cabeçalho HTTP.
    /// </summary>
    public class CabecalhoDadosCliente<T1, T2, T3>
    {
        public CabecalhoDadosCliente(T1 empresa, T2 codigoempresa, T3 tecnologia)
        {
            this.empresa = empresa;
            this.codigoempresa = codigoempresa;
            this.tecnologia = tecnologia;
        }

        /// <summary>
        /// empresa
        /// </summary>
        public T1 empresa { get; set; }
        /// <summary>
        /// codigoempresa
        /// </summary>
        public T2 codigoempresa { get; set; }
        /// <summary>
        /// tecnologia
        /// </summary>
        public T3 tecnologia { get; set; }
    }

    /// <summary>
    /// Cabeçalhos da consulta GetConfiguracaoInicialTef (ver winPrincipal.RetornaDadosEmpresa).
    /// ApiRequest envia cada propriedade pública como um cabeçalho HTTP.
    /// </summary>
    public class CabecalhoConfiguracaoInicialTef<T1, T2>
    {
        public CabecalhoConfiguracaoInicialTef(T1 empresa, T2 cnpj)
        {
            this.empresa = empresa;
            this.cnpj = cnpj;
        }

        /// <summary>
        /// empresa
        /// </summary>
        public T1 empresa { get; set; }
        /// <summary>
        /// cnpj
        /// </summary>
        public T2 cnpj { get; set; }
    }
}
