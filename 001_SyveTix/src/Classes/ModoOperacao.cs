namespace SyveTix.Classes
{
    /// <summary>
    /// Tipo de dado que a tela espera do operador
    /// </summary>
    public enum ModoOperacao
    {
        /// <summary>Nenhuma entrada de dados</summary>
        MODO_DEFAULT,

        /// <summary>Entrada de texto livre</summary>
        MODO_ENTRA_STRING,

        /// <summary>Entrada numérica</summary>
        MODO_ENTRA_NUMERO,

        /// <summary>Entrada de valor monetário</summary>
        MODO_ENTRA_VALOR,

        /// <summary>Entrada de valor monetário especial</summary>
        MODO_ENTRA_VALOR_ESPECIAL,

        /// <summary>Entrada de data</summary>
        MODO_ENTRA_DATA,

        /// <summary>Entrada de data de validade do cartão</summary>
        MODO_ENTRA_DATAVALIDADE,

        /// <summary>Entrada do número do cartão</summary>
        MODO_ENTRA_CARTAO,

        /// <summary>Entrada do código de segurança do cartão</summary>
        MODO_ENTRA_CODIGO_SEGURANCA
    }
}
