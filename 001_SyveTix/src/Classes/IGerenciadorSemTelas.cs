namespace SyveTix.Classes
{
    public interface IGerenciadorSemTelas
    {
        void DisplayTerminal(string sMensagem);
        void DisplayErro(string sMensagem);
        void Mensagem(string sMensagem);
        void Beep();
        int SolicitaConfirmacao(string sMensagem);
        int EntraCartao(string sLabel, ref string sCartao);
        int EntraDataValidade(string sLabel, ref string sDataValidade);
        int EntraCodigoSeguranca(string sLabel, ref string sEntraCodigoSeguranca, int iTamanhoMax);
        int SelecionaOpcao(string sLabel, string sOpcoes, ref int iOpcaoSelecionada);
        int EntraValor(string sLabel, ref decimal dValor, decimal dValorMinimo, decimal dValorMaximo);
        int EntraValorEspecial(string sLabel, ref decimal dValor, decimal dValorMinimo, decimal dValorMaximo, int iCasasDecimaisEntraValor);
        int EntraNumero(string sLabel, ref string sNumero, int iNumeroMinimo, int iNumeroMaximo, int iMinDigitos, int iMaxDigitos, int iDigitosExatos);
        int OperacaoCancelada();
        int SetaOperacaoCancelada(bool bCancelada);
        void ProcessaMensagens();
        int EntraString(string sLabel, ref string sString, string sTamanhoMaximo);
        int ConsultaAVS(ref string sEndereco, ref string sNumero, ref string sApto, ref string sBloco, ref string sCEP, ref string sBairro, ref string sCPF);
        int MensagemAdicional(string sMensagemAdicional);
        int DadosHistorico(string sParte1, int iTamParte1, string sParte2, int iTamParte2);
        int ImagemAdicional(int iIndiceImagem);
        int EntraCodigoBarras(string sLabel, ref string sCampo);
        void MensagemAlerta(string sMensagemAlerta);
        void PreviewComprovante(string sComprovante);
        int SelecionaPlanos(int iCodigoRede, int iCodigoTransacao, int iTipoFinanciamento, int iMaximoParcelas, decimal dValorMinimoParcela, int iMaxDiasPreDatado, ref int iNumeroParcelas, ref decimal dValorTransacao, ref decimal dValorParcela, ref decimal dValorEntrada, ref string sData);
        int SelecionaPlanosEx(string sSolicitacao, ref string sRetorno);
        int Comandos(string sDados, ref decimal sRetorno);
    }
}
