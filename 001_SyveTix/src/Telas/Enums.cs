namespace SyveTix.Telas {
    /// <summary>
    /// Lista de códigos para operação de Venda Rápida no TEF
    /// </summary>
    public enum enOperacao {

        /// <summary>Código para realizar venda à vista no TEF</summary>
        CreditoAvista = 0,

        /// <summary>Código para realizar venda à vista com opção parcelada no TEF</summary>
        Credito = 1,

        /// <summary>Código para realizar venda parcelada loja no TEF</summary>
        CreditoParceladoLoja = 2,

        /// <summary>Código para realizar venda parcelada administradora no TEF</summary>
        CreditoParceladoAdm = 3,

        /// <summary>Código para realizar venda débito à vista no TEF</summary>
        Debito = 4,

        /// <summary>Código para realizar cancelamento de venda débito/crédito no TEF</summary>
        Cancelamento = 5,

        /// <summary>Código para realizar a reimpressão de venda no TEF</summary>
        Reimpressao = 6,

        /// <summary>
        /// Código para realizar pagamento de conta. Por padrão, esse método tem forma de pagamento débito.
        /// <para>Orientando a transação a ter forma de pagamento crédito, o cliente rápido</para>
        /// irá reenviar o mesmo método com a propriedade da classe ClsVendaRapida, mudando a propriedade para crédito.
        /// </summary>
        PgtoContas = 7,

        /// <summary>Código para consultar CDC para pagamento de conta</summary>
        ConsultaCDC = 8,

        /// <summary>Código para realizar consulta de saldo crédito no cartão manual ou banda.</summary>
        ConsultaSaldoCredito = 9,
        
        /// <summary>Código para realizar consulta de saldo débito no cartão manual ou banda.</summary>
        ConsultaSaldoDebito = 10,

        /// <summary>Código para realizar venda crédito lojista frota</summary>
        Frota = 11,

        /// <summary>Código para listar as opções de frota no TEF</summary>
        ListarFrota = 12,
        
        /// <summary>Código para realizar consulta de saldo crédito do cartão. Retorna o saldo somente da administradora.</summary>
        ConsultaSaldoPrivate = 14,

        /// <summary>
        /// Código para realizar a pré autorização no cartão do cliente
        /// </summary>
        PreAutorizacao = 15,

        /// <summary>
        /// Código para confirmar a pré autorização do cartão do cliente
        /// </summary>
        ConfirmaPreAutorizacao = 16,

        /// <summary>
        /// Código para cancelar a pré autorização do cartão do cliente
        /// </summary>
        CancelaPreAutorizacao = 17,

        /// <summary>
        /// Código para realizar crédito voucher no TEF
        /// </summary>
        Voucher = 18,

        /// <summary>
        /// Código para realizar Venda Cartão Débito/Crédito no CDC
        /// </summary>
        CDC = 19,

        /// <summary>
        /// Código para realizar débito completo à vista
        /// </summary>
        DebitoAVista = 20,

        /// <summary>
        /// Código para realizar débito completo parcelado
        /// </summary>
        DebitoCompleto = 21,

        /// <summary>
        /// Código para realizar crédito completo
        /// </summary>
        CreditoCompleto = 22,

        /// <summary>
        /// Código para realizar crédito frota
        /// </summary>
        FrotaCompleto = 23,

        /// <summary>
        /// Código para realizar o cancelamento completo
        /// </summary>
        CancelarCompleto = 24,

        /// <summary>
        /// Código para realizar uma transação QrCode CIELO
        /// </summary>
        QrCode = 25,

        /// <summary>
        /// Código para realizar consulta de saldo crédito do cartão. Retorna o saldo de todas as administradoras.
        /// </summary>
        ConsultaSaldoGeral = 26,

        /// <summary>
        /// Código para realizar consulta de saldo crédito do cartão com base no CPF do cliente. Retorna o saldo da administradora do CPF informado.
        /// </summary>
        ConsultaSaldoCPF = 27,

        /// <summary>
        /// Código para realizar venda de cartao presente no TEF
        /// </summary>
        CartaoPresente = 40,

        /// <summary>
        /// Código para confirmar venda no TEF. Necessário realizar chamada de confirmar venda para todas vendas realizadas no TEF.
        /// </summary>
        ConfirmarVenda = 98,

        /// <summary>
        /// Código para cancelar venda no TEF. Necessário realizar chamada de confirmar venda para todas vendas realizadas no TEF.
        /// </summary>
        CancelarVenda = 99,

        /// <summary>
        /// Código para atualizar tabelas do SL TEF (Data-Stage) - Comando utilizado apenas por usuários SL TEF.
        /// <para>Pode ser enviado como condição de regra ou Thread</para>
        /// </summary>
        AtualizaTabelasSL = 108,

        /// <summary>
        /// Código para atualizar tabelas do TEF (GP TEF) - Comando utilizado apenas por usuários GP TEF.
        /// <para>Pode ser enviado como condição de regra ou Thread</para>
        /// </summary>
        AtualizaTabelas = 109,

        /// <summary>
        /// Código para Limpar tabelas do TEF (GP TEF) - Comando utilizado apenas por usuários GP TEF.
        /// <para>Pode ser enviado como condição de regra ou Thread</para>
        /// </summary>
        LimpezaDeTabelas = 110,

        /// <summary>
        /// Código para enviar dados para a administradora BRPremia
        /// </summary>
        FuncaoAdmBRPremia = 111,

        /// <summary>
        /// Código para baixar certificados para a pinpad InPlace3500
        /// </summary>
        BaixaCertificado = 998,
        
        /// <summary>
        /// Código para cadastrar um terminal do TEF, caso possua um terminal SL ou GP.
        /// </summary>
        CadastraPdv = 999,

        /// <summary>Código para realizar pré venda carteira digital</summary>
        CarteiraDigital = 50,

        /// <summary>Código para realizar pré venda pix</summary>
        PIX = 51,

        /// <summary>Código para realizar venda MercadoPago</summary>
        MercadoPago = 52,

        /// <summary>Código para realizar venda PicPay</summary>
        PicPay = 53,
        
        /// <summary>Código para realizar cancelamento pix ou carteira digital</summary>
        CancelarVendaCarteira = 54,
        
        /// <summary>Código para remover venda pix ou carteira digital</summary>
        RemoverVendaCarteira = 55,

        /// <summary>Código para consultar status venda carteira digital ou pix</summary>
        StatusVendaCarteira = 56,

        /// <summary>
        /// Código para cadastrar uma loja na carteira digital
        /// </summary>
        CadastrarLoja = 57,

        /// <summary>Código para cadastrar um caixa na carteira digital</summary>
        CadastrarCaixa = 58,

        /// <summary>
        /// Código para reimprimir venda carteira digital
        /// </summary>
        ReimpressaoCarteiraDigital = 59,

        /// <summary>
        /// Código para informar CPF no cupom fiscal
        /// </summary>
        InformaCPF = 200,

        /// <summary>
        /// Código para informar CNPJ no cupom fiscal
        /// </summary>
        InformaCNPJ = 201,

        /// <summary>
        /// Código para limpar textos da tela simulada
        /// </summary>
        LimparTela = 800,

        /// <summary>
        /// Retorna informações do pinpad
        /// </summary>
        InfoPinPad = 802,

        /// <summary>
        /// Envia informações na tela do pinpad
        /// </summary>
        PresencaPinPad = 803,

        /// <summary>
        /// Retorna informações da transação para envio de disponibilidade de desconto, ex: valor da VR, parcelamento, etc
        /// </summary>
        InfoPinPadTransacao = 804,

        /// <summary>
        /// Possibilita realizar o download de um comprovante de transação por email
        /// </summary>
        DownloadEmail = 805,

        /// <summary>
        /// Envia informações na tela do pinpad, com um envio de mensagem geral e outra mensagem após a transação
        /// </summary>
        PresencaPinPadTrn = 806,

        /// <summary>
        /// Retorna informações para envio de disponibilidade de descontos durante a transação, ex: valor da VR, parcelamento, etc
        /// </summary>
        InfoPinPadTrn = 807,

        /// <summary>
        /// Request para pegar as transações realizadas no TEF Cliente
        /// </summary>
        RelatorioTransacao = 300,

        /// <summary>
        /// Request para pegar o status de uma venda efetuada (Sucesso, Cancelada, etc)
        /// </summary>
        StatusTransacao = 700,

        /// <summary>
        /// Request para tratar a impressão ao realizar uma venda PosTEF
        /// </summary>
        ComprovanteVendaPosTEF = 400
    }

    /// <summary>
    /// Listas contendo tipos de operações que deverão retornar da aplicação
    /// </summary>
    public enum enRetornoAplicacao {
        
        /// <summary>
        /// Retorno referente a mensagens exibidas
        /// </summary>
        Mensagem = 1,

        /// <summary>
        /// Retorno referente a perguntas realizadas
        /// </summary>
        Pergunta = 2,

        /// <summary>
        /// Retorno referente a mensagem de erro abortar
        /// </summary>
        ErroAbortar = 3,

        /// <summary>
        /// Retorno referente a mensagens de menus
        /// </summary>
        Menu = 4,

        /// <summary>
        /// Retorno referente a solicitação de envio de comandos à aplicação
        /// </summary>
        Retorno = 5,

        /// <summary>
        /// Retorno referente a mensagens de erro de display
        /// </summary>
        ErroDisplay = 6
    }

    public enum enTipoMessageBox {
        Ok,
        Pergunta
    }
}
