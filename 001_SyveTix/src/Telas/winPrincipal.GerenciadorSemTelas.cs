/*
 * Implements the no-screen manager callbacks that TEFd calls during a transaction to ask for
 * dates, codes, values, numbers, text and menu choices, along with a few pinpad and layout
 * helpers. Each prompt follows the same steps: it sets the shared `modo`, shows the label, sizes
 * the `txtValor` box and sends a question built by `RetornaMensagemAplicacaoSemTela` through
 * `RetornaComunicacaoAplicacao`. It then blocks in `Aguardar` until an answer or a cancellation
 * arrives. The answer is read from `txtValor` in visible mode, or from
 * `sRespEntraString`/`iRespEntraNumero`/`this.iOpcaoSelecionada` when
 * `objParametro.IsModoEscondido` is set. The shared `bOperacaoCancelada` flag is reset whenever a
 * prompt sees it, and `bTransacaoFitCard` carries state from earlier prompts into later menus and
 * value entries.
 */
using SyveTix.Classes;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Xml.XPath;
using System.Xml.Serialization;
using System.Drawing;
using System.Windows.Forms;
using System.Diagnostics;

namespace SyveTix.Telas
{
    public partial class winPrincipal : System.Windows.Forms.Form, IGerenciadorSemTelas
    {
        #region Metodos TEFd

        /// <summary>
        /// Returns -1 when the prompt is cancelled and 0 with the answer otherwise. The input mode
        /// depends only on the length of the incoming value: null or "12/25" gives the validity
        /// mode and a 5-character box, while any value longer than 5 characters gives the date mode
        /// and an 8-character box.
        /// </summary>
        public int EntraDataValidade(string sLabel, ref string sDataValidade)
        {
            Util.AdicionaLog("ENTROU EntraData LABEL " + sLabel + " | DataValidade " + sDataValidade, null, false);

            // A validade do cartão vem num campo de 5 ("MM/AA"), a data num de 9 ("dd/MM/aa"): a caixa de valor segue o campo recebido
            modo = (sDataValidade ?? "").Length <= 5 ? ModoOperacao.MODO_ENTRA_DATAVALIDADE : ModoOperacao.MODO_ENTRA_DATA;
            ExibeMensagem(sLabel);
            HabilitaDesabilitaEntradaDados(false);
            SetaValorControl(txtValor, modo == ModoOperacao.MODO_ENTRA_DATAVALIDADE ? 5 : 8, true);

            // The question is typed "DATE" so the calling application knows what kind of answer to
            // return in hidden mode.
            string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "DATE", 0, 0, 0, 0);
            RetornaComunicacaoAplicacao(sPerguntaEntra);

            // Blocks until the user or the application answers or cancels; every result read below
            // depends on this wait having ended.
            Aguardar(false, "EntraData");

            Util.AdicionaLog("RETORNO: " + sDataValidade, null, false);

            // The flag is cleared before returning so the next prompt in the same transaction does
            // not start out already cancelled.
            if (bOperacaoCancelada)
            {
                bOperacaoCancelada = false;
                return -1;
            }

            // In visible mode the typed text is the answer; in hidden mode the application's reply
            // stored in sRespEntraString is used instead.
            if (!objParametro.IsModoEscondido)
                sDataValidade = txtValor.Text;
            else
                sDataValidade = sRespEntraString;

            modo = ModoOperacao.MODO_DEFAULT;

            Util.AdicionaLog("SAIU EntraData", null, false);

            return 0;
        }

        /// <summary>
        /// Prompts for the card security code and returns -1 on cancel, otherwise 0 with the typed
        /// or received text.
        /// </summary>
        public int EntraCodigoSeguranca(string sLabel, ref string sEntraCodigoSeguranca, int iTamanhoMax)
        {
            Util.AdicionaLog(string.Format("ENTROU EntraCodigoSeguranca {0} | EntraCodigoSeguranca {1} | TamanhoMax {2}", sLabel, sEntraCodigoSeguranca, iTamanhoMax), null, false);

            modo = ModoOperacao.MODO_ENTRA_CODIGO_SEGURANCA;
            ExibeMensagem(sLabel);
            HabilitaDesabilitaEntradaDados(false);

            // A maximum of 0 sizes the box to 3 characters, while the question sent to the
            // application still carries the original 0; for example, 4 gives both a 4-character
            // box and a maximum of 4.
            int iValorSetaControl = (iTamanhoMax == 0 ? 3 : iTamanhoMax);

            SetaValorControl(txtValor, iValorSetaControl, true);

            string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "INT", 0, iTamanhoMax, 0, 0);
            RetornaComunicacaoAplicacao(sPerguntaEntra);

            Aguardar(false, "EntraCodigoSeguranca");
            if (bOperacaoCancelada)
            {
                bOperacaoCancelada = false;
                return -1;
            }

            if (!objParametro.IsModoEscondido)
                sEntraCodigoSeguranca = txtValor.Text;
            else
                sEntraCodigoSeguranca = sRespEntraString;

            // Restores the input state and disables the buttons so the form is left idle for the
            // next callback.
            HabilitaDesabilitaEntradaDados(true);
            HabilitaDesabilitaBotoes(false);
            modo = ModoOperacao.MODO_DEFAULT;

            Util.AdicionaLog("SAIU EntraCodigoSeguranca", null, false);

            return 0;
        }

        /// <summary>
        /// The first matching rule below picks the option at once, without showing or sending the
        /// menu and without waiting. For example, a "MODO DE ENTRADA" menu offering "1-CARTÃO"
        /// yields 1, and a CreditoParceladoAdm operation yields 2. Only the final branch actually
        /// waits for a choice.
        /// </summary>
        public int SelecionaOpcao(string sLabel, string sOpcoes, ref int iOpcaoSelecionada)
        {
            Util.AdicionaLog(string.Format("ENTROU SelecionaOpcao - sLabel:{0}|sOpcoes-{1} | OpcaoSelecionada {2}", sLabel, sOpcoes, iOpcaoSelecionada), null, false);
            
            // The title is set before the option box is filled and is cleared again both on cancel
            // and on the normal exit.
            lbTituloOpcao.Text = sLabel;
            AjustaBoxOpcoes(sLabel, sOpcoes, true);

            // De acordo com a operacao seleciona uma opcao automatico
            if (sLabel.ToUpper().Equals("MODO DE ENTRADA") && (sOpcoes.ToUpper().Contains("1-CARTÃO") || sOpcoes.ToUpper().Contains("1-CARTAO")))
                iOpcaoSelecionada = 1;
            else if (objParametro.Operacao == enOperacao.CreditoParceladoAdm)
                iOpcaoSelecionada = 2;
            else if (objParametro.Operacao == enOperacao.CreditoParceladoLoja)
                iOpcaoSelecionada = 3;
            else if (objParametro.Operacao == default(enOperacao))
                iOpcaoSelecionada = 1;
            else if (objParametro.Operacao == enOperacao.DebitoAVista)
                iOpcaoSelecionada = 1;
            else if (objParametro.Operacao == enOperacao.CDC)
                iOpcaoSelecionada = 2;
            else
            {
                if (objParametro.IsModoEscondido)
                {
                    // Normalises the menu for the application by removing parentheses and quotes
                    // and turning "#" into "|": (1,"CARTAO")#(2,"DIGITADO") becomes
                    // 1,CARTAO|2,DIGITADO.
                    string sMenu = sOpcoes ?? "";
                    sMenu = sMenu.Replace("(", "").Replace("(", "");
                    sMenu = sMenu.Replace("(", "").Replace(")", "");
                    sMenu = sMenu.Replace("\"", "").Replace("(", "");
                    sMenu = sMenu.Replace("#", "|");

                    // Para os campos Abastecimento(Pista/Bomba/Bico), Produto ou Serviço Principial e Produto ou Serviço Secundário
                    // necessita deste tratamento no valor para funcionar no FitCard
                    if (bTransacaoFitCard || sLabel.ToUpper() == "TIPO ABASTECIMENTO" || sLabel.ToUpper() == "PRODUTO/SERVIÇO PRINCIPAL" || sLabel.ToUpper() == "PRODUTO/SERVIÇO SECUNDÁRIO")
                    {
                        // Renumbers the items from 1 after normalisation; the caller's own indices
                        // are dropped here.
                        sMenu = AjustarIndices(sMenu);
                    }

                    sMenu = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Menu, sLabel, sMenu, "", 0, 0, 0, 0);
                    RetornaComunicacaoAplicacao(sMenu);
                }

                Util.AdicionaLog("AGUARDANDO - OPCAO", null, false);
                /***** Verificar se exibe aviso *****/
                Util.AdicionaLog("Não Exibir tela perguntando se será a ultima transação", null, false);
                Util.AdicionaLog("Conteudo sOpcoes: " + sOpcoes, null, false);
                // A menu offering the last transaction, unless its label mentions reprinting, is
                // answered with option 2 without calling Aguardar.
                if ((sOpcoes.ToUpper().Contains("1-ULTIMA TRANSACAO") || sOpcoes.ToUpper().Contains("1-ÚLTIMA TRANSAÇÃO") || sOpcoes.ToUpper().Contains("ÚLTIMA TRANSAÇÃO")) && !sLabel.ToUpper().Contains("REIMPRESS"))
                {
                    Util.AdicionaLog("Entrou nas opções de cancelamento de transação", null, false);
                    this.iOpcaoSelecionada = 2;
                }
                else
                    Aguardar(false, "SelecionaOpcao");

                // A cancellation also clears the option title so the box does not keep the old
                // menu's heading.
                if (bOperacaoCancelada)
                {
                    bOperacaoCancelada = false;
                    lbTituloOpcao.Text = string.Empty;

                    Util.AdicionaLog("SELECIONAR OPCAO CANCELADA", null, false);

                    return -1;
                }

                // The chosen index comes from the form field that the click handlers or the
                // hidden-mode reply fill in while Aguardar is blocking.
                iOpcaoSelecionada = this.iOpcaoSelecionada;

                // Tests the raw option text, not the normalised one, so the FitCard flag is set
                // only when option 1 of a menu containing (1,"FITCARD") is picked. The flag then
                // affects later menus and EntraValorEspecial.
                if (sOpcoes.ToUpper().Contains("(1,\"FITCARD\")") && iOpcaoSelecionada == 1)
                    bTransacaoFitCard = true;
            }

            // Invoke runs the clear on the list box's UI thread; in hidden mode the list is left
            // as is.
            if (!objParametro.IsModoEscondido)
                lstMensagem.Invoke(new Action(() => lstMensagem.Items.Clear()));

            HabilitaDesabilitaBotoes(false);
            lbTituloOpcao.Text = string.Empty; //LIBERA TITULO OPCAO

            Util.AdicionaLog(string.Format("RETONO SelecionaOpcao: {0}",iOpcaoSelecionada),null,false);
            Util.AdicionaLog("SAIU SelecionaOpcao", null, false);

            return 0;
        }

        /// <summary>
        /// Gives each "index,text" item a sequential index starting at 1: "3,GASOLINA|7,ETANOL"
        /// becomes "1,GASOLINA|2,ETANOL". Only the text between the first and second comma is kept.
        /// </summary>
        private string AjustarIndices(string Menu)
        {
            Util.AdicionaLog("AjustarIndices", null, false);

            List<string> listaAjustada = new List<string>();
            try
            {
                // Divide o Menu em itens individuais
                string[] itens = Menu.Split('|');

                // Loop para ajustar os índices
                int novoIndice = 1;
                // An item without a comma makes partes[1] throw, and the catch below then returns
                // an empty menu instead of a partial one.
                foreach (var item in itens)
                {
                    // Divide cada item em índice e valor
                    string[] partes = item.Split(',');

                    // Adiciona o item ajustado na lista com o novo índice
                    listaAjustada.Add($"{novoIndice},{partes[1]}");

                    // Incrementa o índice para o próximo item
                    novoIndice++;
                }

                // Junta os itens novamente em uma string no formato desejado
                string resultadoAjustado = string.Join("|", listaAjustada);

                Util.AdicionaLog("Opcoes com Indice Ajustado: " + resultadoAjustado, null, false);
                Util.AdicionaLog("SAIU AjustarIndices", null, false);

                // Retorna o menu com os índices ajustados
                return resultadoAjustado;
            }
            catch (Exception ex)
            {
                // Any failure is logged and an empty string is returned, which the caller still
                // sends to the application as the menu.
                Util.AdicionaLog("ERRO - AjustarIndices - " + ex.Message, ex.StackTrace, false);
                return string.Empty;
            }
        }

        /// <summary>
        /// Prompts for a monetary value with two decimals and repeats the question until the value
        /// falls within the given minimum and maximum. It returns -1 only on cancel, and a negative
        /// incoming value is reset to 0 first.
        /// </summary>
        public int EntraValor(string sLabel, ref decimal dValor, decimal dValorMinimo, decimal dValorMaximo)
        {
            Util.AdicionaLog(string.Format("ENTROU EntraValor: sLabel-{0}|dValorMinimo-{1}|dValorMaximo-{2}", sLabel, dValorMinimo, dValorMaximo), null, false);

            if (dValor < 0)
                dValor = 0;

            //NA PRÉ AUTORIZAÇÃO O VALOR É O DA TRANSAÇÃO, SEM PERGUNTAR
            if (objParametro.Operacao == enOperacao.PreAutorizacao)
            {
                // Pre-authorisation returns the transaction value with no prompt, so neither the
                // mode nor the input state is touched.
                dValor = objParametro.Valor;
                return 0;
            }

            modo = ModoOperacao.MODO_ENTRA_VALOR;

            ExibeMensagem(sLabel);
            HabilitaDesabilitaEntradaDados(false);

            // The box is at least 4 characters wide, or as wide as the formatted maximum with two
            // decimals if that is longer.
            SetaValorControl(txtValor, Math.Max(Util.DecimalToString(dValorMaximo, 2).Length, 4), true);

            // Fixed at two decimals here, whereas EntraValorEspecial takes the number of decimals
            // from its caller.
            iNumeroCasasValor = 2;
            iCasasDecimaisValor = 2;

            // Each pass resends the question and waits again; leaving the loop requires either a
            // value within range or a cancellation.
            while (true)
            {
                string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "DECIMAL", 0, 0, dValorMinimo, dValorMaximo);
                RetornaComunicacaoAplicacao(sPerguntaEntra);

                Aguardar(false, "EntraValor");

                if (bOperacaoCancelada)
                {
                    bOperacaoCancelada = false;
                    return -1;
                }

                if (!objParametro.IsModoEscondido)
                    dValor = Util.getValorSemMascara((txtValor.Text));
                else
                    dValor = Util.getValorSemMascara(sRespEntraString);

                // The unmasked figure is taken as cents, so 1234 becomes 12.34; zero is left as
                // zero and then fails any positive minimum.
                if (dValor > 0)
                {
                    dValor = dValor / 100;
                }
                Util.AdicionaLog(string.Format("EntraValor RETORNO: {0}", dValor), null, false);

                // An out-of-range value only shows the limit and loops again, and the limits are
                // always printed with two decimals.
                if (dValor < dValorMinimo) ExibeMensagem(string.Format("VALOR MIN. DE {0:#,##0.00}", dValorMinimo));
                else if (dValor > dValorMaximo) ExibeMensagem(string.Format("VALOR MAX. DE {0:#,##0.00}", dValorMaximo));
                else break;
            }

            modo = ModoOperacao.MODO_DEFAULT;
            HabilitaDesabilitaEntradaDados(true);
            HabilitaDesabilitaBotoes(false);

            Util.AdicionaLog("Saiu EntraValor", null, false);

            return 0;
        }

        /// <summary>
        /// Works like EntraValor, but the caller sets the number of decimals and there is no
        /// pre-authorisation shortcut. Returns -1 on cancel and 0 once the value is within the
        /// limits.
        /// </summary>
        public int EntraValorEspecial(string sLabel, ref decimal dValor, decimal dValorMinimo, decimal dValorMaximo, int iCasasDecimaisEntraValor)
        {
            Util.AdicionaLog(string.Format("ENTROU EntraValorEspecial: sLabel-{0}|dValorMinimo-{1}|dValorMaximo-{2}|iCasasDecimaisEntraValor-{3}", sLabel, dValorMinimo, dValorMaximo, iCasasDecimaisEntraValor), null, false);

            if (dValor < 0)
                dValor = 0;

            modo = ModoOperacao.MODO_ENTRA_VALOR_ESPECIAL;

            ExibeMensagem(sLabel);
            HabilitaDesabilitaEntradaDados(false);
            // Both decimal fields follow the caller's count for the rest of this prompt.
            iNumeroCasasValor = iCasasDecimaisEntraValor;
            iCasasDecimaisValor = iCasasDecimaisEntraValor;

            // With the FitCard flag set, the box is sized from the maximum formatted with two
            // decimals, whatever count the caller asked for.
            if (bTransacaoFitCard)
                SetaValorControl(txtValor, Math.Max(Util.DecimalToString(dValorMaximo, 2).Length, 4), true);
            else
                SetaValorControl(txtValor, Math.Max(Util.DecimalToString(dValorMaximo, iCasasDecimaisEntraValor).Length, 4), true);

            while (true)
            {
                string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "DECIMAL", 0, 0, dValorMinimo, dValorMaximo, iCasasDecimaisEntraValor);
                RetornaComunicacaoAplicacao(sPerguntaEntra);

                // Blocks until the answer or a cancellation arrives; the loop below only ever
                // checks the value after this wait.
                Aguardar(false, "EntraValorEspecial");

                if (bOperacaoCancelada)
                {
                    bOperacaoCancelada = false;
                    return -1;
                }

                // The first reading is only used to test for a positive value; a positive value is
                // then read again using the caller's decimal count.
                if (!objParametro.IsModoEscondido)
                    dValor = Util.getValorSemMascara((txtValor.Text));
                else
                    dValor = Util.getValorSemMascara(sRespEntraString);
                Util.AdicionaLog(string.Format("dValor: {0}", dValor), null, false);

                // Necessita desta condição para trazer o valor correto da Entrada do Valor da Transação do
                // Abastecimento no FitCard, pois o Tamanho máximo digitado foi informado, segundo exemplo de Homologação
                // da transação Abastecimento
                if (dValor > 0)
                    if (!objParametro.IsModoEscondido)
                        dValor = Util.getValorSemMascara((txtValor.Text), iCasasDecimaisEntraValor);
                    else
                        dValor = Util.getValorSemMascara(sRespEntraString, iCasasDecimaisEntraValor);
                // The log format repeats "0" once per requested decimal, so 3 decimals gives
                // "#,##0.000".
                Util.AdicionaLog("EntraValorEspecial RETORNO: " + dValor.ToString("#,##0." + "0".PadLeft(iCasasDecimaisEntraValor, '0')), null, false);

                if (dValor < dValorMinimo) ExibeMensagem(string.Format("VALOR MIN. DE {0:#,##0.00}", dValorMinimo));
                else if (dValor > dValorMaximo) ExibeMensagem(string.Format("VALOR MAX. DE {0:#,##0.00}", dValorMaximo));
                else break;
            }

            modo = ModoOperacao.MODO_DEFAULT;
            HabilitaDesabilitaEntradaDados(true);
            HabilitaDesabilitaBotoes(false);

            Util.AdicionaLog("SAIU EntraValorEspecial", null, false);

            return 0;
        }

        /// <summary>
        /// Returns -1 only when the operation was cancelled and no value had been assigned;
        /// otherwise it returns 0. When a parcel count fails validation without a cancellation,
        /// sNumero keeps its incoming value.
        /// </summary>
        public int EntraNumero(string sLabel, ref string sNumero, int iNumeroMinimo, int iNumeroMaximo, int iMinDigitos, int iMaxDigitos, int iDigitosExatos)
        {
            // For credit operations, a label mentioning KILOMETRAGEM or KM turns on the FitCard
            // flag before anything is asked.
            if (objParametro.Operacao == enOperacao.Credito || objParametro.Operacao == default(enOperacao) || objParametro.Operacao == enOperacao.CreditoCompleto
                || objParametro.Operacao == enOperacao.CreditoParceladoAdm || objParametro.Operacao == enOperacao.CreditoParceladoLoja)
            {
                if (sLabel.ToUpper().Contains("KILOMETRAGEM") || sLabel.ToUpper().Contains("KM"))
                    bTransacaoFitCard = true;
            }

            Util.AdicionaLog(string.Format("ENTROU EntraNumero: sLabel-{0}|iNumeroMinimo-{1}|iNumeroMaximo-{2}|iMinDigitos-{3}|iMaxDigitos-{4}|iDigitosExatos-{5}", sLabel, iNumeroMinimo, iNumeroMaximo, iMinDigitos, iMaxDigitos, iDigitosExatos), null, false);

            bool bValorAtribuido = false;

            // For fleet operations in visible mode, a preset odometer reading answers the prompt
            // directly, skipping the display and the wait entirely.
            if (objParametro.Operacao == enOperacao.Frota && !objParametro.IsModoEscondido)
            {
                if ((sLabel.ToUpper() == "HODÔMETRO" || sLabel.ToUpper() == "HODOMETRO"))
                {
                    if (!string.IsNullOrWhiteSpace(objParametro.KM))
                    {
                        sNumero = objParametro.KM;
                        bValorAtribuido = true;
                    }
                }
            }

            if (!bValorAtribuido)
            {
                modo = ModoOperacao.MODO_ENTRA_NUMERO;

                ExibeMensagem(sLabel);
                HabilitaDesabilitaEntradaDados(false);

                SetaValorControl(txtValor, 0, true);

                // These two presets answer without waiting even though the label is already shown:
                // an NSU of 1234 becomes "001234", and a parcel count above 1 for credit or debit
                // is returned as text.
                if (objParametro.Operacao == enOperacao.Reimpressao && objParametro.Nsu > 0)
                    sNumero = objParametro.Nsu.ToString("000000");
                else if (objParametro.QuantidadeParcelas > 1 && (objParametro.Operacao == enOperacao.Credito
                    || objParametro.Operacao == enOperacao.CreditoParceladoAdm || objParametro.Operacao == enOperacao.CreditoParceladoLoja
                    || objParametro.Operacao == enOperacao.Debito))
                    sNumero = objParametro.QuantidadeParcelas.ToString();
                else
                {
                    // The question carries both the digit limits and the numeric range so the
                    // application can validate its answer in hidden mode.
                    string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "INT", iMinDigitos, iMaxDigitos, iNumeroMinimo, iNumeroMaximo);
                    RetornaComunicacaoAplicacao(sPerguntaEntra);

                    Util.AdicionaLog("***###***", null, false);
                    Aguardar(false, "EntraNumero");

                    if (!objParametro.IsModoEscondido)
                    {
                        // Parcel checks run only in visible mode, for credit operations whose
                        // label contains "PARCELA".
                        bool bVerificaParcelas = (objParametro.Operacao == enOperacao.Credito || objParametro.Operacao == enOperacao.CreditoParceladoAdm || objParametro.Operacao == enOperacao.CreditoParceladoLoja)
                            && sLabel.ToUpper().Contains("PARCELA");

                        if (bVerificaParcelas)
                        {
                            #region Verificação de Limite de Parcelas e Valor Minimo
                            //Campo txtValor contem a quantidade de parcelas digitada
                            int qtparcela = 0, parmax = 0;
                            decimal parmin = 0, valorparcela = 0;

                            // Unparsable text or settings parse as 0, and a zero setting means
                            // that limit is not applied.
                            Int32.TryParse(txtValor.Text, out qtparcela);
                            Int32.TryParse(Util.Configuracoes.QTDEPARCELAS, out parmax);
                            decimal.TryParse(Util.Configuracoes.PARCELAMIN, out parmin);

                            // Per-parcel value, for example 100.00 over 3 parcels gives 33.33;
                            // with a minimum of 50 that count is rejected with an alert.
                            if (qtparcela > 0)
                                valorparcela = (objParametro.Valor / qtparcela);
                   
                            Util.AdicionaLog(string.Format("Qtde Max de Parcelas: {0}, Valor Min da Parcela: {1}", parmax, parmin), null, false);
                            Util.AdicionaLog(string.Format("Qtde de Parcelas Informada: {0}, Valor da Parcela Calculado: {1}", qtparcela, valorparcela), null, false);

                            bool bParcelaValida = false;
                            bool bVerificaMinimoParcelas = false;

                            // With no limits configured, only the minimum count check below
                            // applies.
                            if ( (parmax == 0 && parmin == 0) )
                            {
                                Util.AdicionaLog("Sem limite de parcelas e valor minímo", null, true);
                                bVerificaMinimoParcelas = true;
                            }
                            else if (parmax > 0 && qtparcela > parmax)
                            {
                                if (!bOperacaoCancelada)
                                {
                                    MensagemAlerta("NUMERO MAXIMO DE PARCELAS: " + Util.Configuracoes.QTDEPARCELAS);
                                    bTeclaPressionada = true;
                                    bOperacaoCancelada = false;
                                }
                            }
                            else if (parmin == 0 && qtparcela > 1)
                            {
                                Util.AdicionaLog("Sem valor minímo", null, true);
                                bParcelaValida = true;
                            }
                            else if (qtparcela > 1 && valorparcela < parmin)
                            {
                                if (!bOperacaoCancelada)
                                {
                                    MensagemAlerta(string.Format("VALOR MIN. DA PARCELA {0:#,##0.00}", parmin));
                                    bTeclaPressionada = true;
                                    bOperacaoCancelada = false;
                                }
                            }
                            else
                                bVerificaMinimoParcelas = true;

                            if (bVerificaMinimoParcelas)
                            {
                                //Usuário selecionou ESCAPE ou deixou em branco a opção para inserir o valor da parcela
                                if (qtparcela <= 1)
                                {
                                    if (!bOperacaoCancelada)
                                    {
                                        if (qtparcela < 1) MensagemAlerta("NUMERO DE PARCELAS INVALIDO");
                                        if (qtparcela == 1) MensagemAlerta("NUMERO MINIMO DE PARCELAS INVALIDO");
                                        bTeclaPressionada = true;
                                        bOperacaoCancelada = false;
                                    }
                                }
                                else
                                    bParcelaValida = true;
                            }

                            if (bParcelaValida)
                            {
                                // Only a valid count is copied into sNumero; invalid counts fall
                                // through to the cancel check with sNumero unchanged.
                                Util.AdicionaLog("** ATRIBUIU VALOR: " + txtValor.Text, null, false);
                                sNumero = txtValor.Text;
                                bValorAtribuido = true;
                            }
                            #endregion
                        }
                        else if (!bOperacaoCancelada)
                        {
                            Util.AdicionaLog("## ATRIBUIU VALOR: "+txtValor.Text, null, false);
                            sNumero = txtValor.Text;
                            bValorAtribuido = true;
                        }
                    }
                    else
                        sNumero = iRespEntraNumero.ToString();
                }

                // The cancel check is made only when nothing was assigned, so an accepted value is
                // returned with 0.
                if (!bValorAtribuido)
                {
                    Util.AdicionaLog("EntraNumero RETORNO: " + sNumero, null, false);

                    if (bOperacaoCancelada)
                    {
                        bOperacaoCancelada = false;
                        return -1;
                    }
                }
            }

            modo = ModoOperacao.MODO_DEFAULT;
            HabilitaDesabilitaEntradaDados(true);
            HabilitaDesabilitaBotoes(false);

            Util.AdicionaLog("SAIU EntraNumero", null, false);

            return 0;
        }

        /// <summary>
        /// Lets TEFd poll for a cancellation: 1 while the shared flag is set, 0 otherwise.
        /// </summary>
        public int OperacaoCancelada()
        {
            if (bOperacaoCancelada)
                return 1;

            return 0;
        }

        /// <summary>
        /// Sets the shared flag; the prompt methods clear it again when they see it after waiting.
        /// </summary>
        public int SetaOperacaoCancelada(bool bCancelada)
        {
            bOperacaoCancelada = bCancelada;

            return 0;
        }

        /// <summary>
        /// Pumps the Windows message queue so the form keeps repainting and handling clicks while
        /// TEFd works.
        /// </summary>
        public void ProcessaMensagens()
        {
            Application.DoEvents();
        }

        /// <summary>
        /// Prompts for free text and returns it with a '\0' appended on both the preset and the
        /// typed paths. Returns -1 on cancel.
        /// </summary>
        public int EntraString(string sLabel, ref string sString, string sTamanhoMaximo)
        {
            Util.AdicionaLog("ENTROU EntraString - LABEL " + sLabel + " | STRING " + sString + " | TAMANHO MAXIMO " + sTamanhoMaximo, null, false);

            int iTamanhoMax = 0;
            if (!int.TryParse(sTamanhoMaximo, out iTamanhoMax))
                iTamanhoMax = 0;

            if (objParametro.Operacao == enOperacao.Frota && !objParametro.IsModoEscondido
                && sLabel.ToUpper() == "MATRICULA" && !string.IsNullOrWhiteSpace(objParametro.Matricula))
            {
                // For fleet operations in visible mode, a preset registration answers the
                // "MATRICULA" prompt without showing anything.
                sString = objParametro.Matricula + '\0';
            }
            else
            {
                iTamanhoMax = 0;

                modo = ModoOperacao.MODO_ENTRA_STRING;
                HabilitaDesabilitaEntradaDados(false);
                ExibeMensagem(sLabel);
                SetaValorControl(txtValor, iTamanhoMax, true);

                string sPerguntaEntra = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Pergunta, sLabel, "", "STRING", 0, iTamanhoMax, 0, 0);
                RetornaComunicacaoAplicacao(sPerguntaEntra);

                Aguardar(false, "EntraString");

                if (bOperacaoCancelada)
                {
                    bOperacaoCancelada = false;
                    return -1;
                }

                // The terminator is appended whether the text came from the box or from the
                // hidden-mode reply.
                if (!objParametro.IsModoEscondido)
                    sString = txtValor.Text + '\0';
                else
                    sString = sRespEntraString + '\0';
            }

            modo = ModoOperacao.MODO_DEFAULT;
            HabilitaDesabilitaEntradaDados(true);
            HabilitaDesabilitaBotoes(false);

            Util.AdicionaLog("RETORNO EntraString " + sString, null, false);
            Util.AdicionaLog("SAIU EntraString", null, false);

            return 0;
        }

        /// <summary>
        /// Reports success while leaving every address field as passed in.
        /// </summary>
        public int ConsultaAVS(ref string sEndereco, ref string sNumero, ref string sApto, ref string sBloco, ref string sCEP, ref string sBairro, ref string sCPF)
        {
            return 0;
        }

        public int MensagemAdicional(string sMensagemAdicional)
        {
            Util.AdicionaLog("MensagemAdicional não implementado. " + sMensagemAdicional, null, false);

            return 0;
        }

        /// <summary>
        /// Sends both parts joined by "-" to the application as a message; the length arguments are
        /// not used and there is no wait for an answer.
        /// </summary>
        public int DadosHistorico(string sParte1, int iTamParte1, string sParte2, int iTamParte2)
        {
            Util.AdicionaLog("Entrou DadosHistorico", null, false);

            string sExibir = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, sParte1 + "-" + sParte2, "", "", 0, 0, 0, 0);
            RetornaComunicacaoAplicacao(sExibir);

            return 0;
        }

        /// <summary>
        /// Creates an empty execSyveTix.txt in the base directory, replacing any existing file,
        /// closes it at once and pauses for 700 ms. A failure is only logged.
        /// </summary>
        private void ExecutouSyveTix()
        {
            string sCaminhoExec = AppDomain.CurrentDomain.BaseDirectory + "\\execSyveTix.txt";
            try
            {
                Util.AdicionaLog("Criação do Arquivo para informar execução do SyveTix", null, true);
                File.Create(sCaminhoExec).Close();
                Thread.Sleep(700);
            }
            catch (Exception ex)
            {
                Util.AdicionaLog(ex.Message ?? "", ex.StackTrace, false);
            }
        }

        public int ImagemAdicional(int iIndiceImagem)
        {
            return 0;
        }

        /// <summary>
        /// Both barcode entries always report -1 without prompting.
        /// </summary>
        public int EntraCodigoBarras(string sLabel, ref string sCampo)
        {
            return -1;
        }

        public int EntraCodigoBarrasLido(string sLabel, ref string sCampo)
        {
            return -1;
        }

        /// <summary>
        /// In hidden mode the alert is sent to the application and the method returns at once. In
        /// visible mode a modal OK box owned by this form blocks until it is closed.
        /// </summary>
        public void MensagemAlerta(string sMensagemAlerta)
        {
            Util.AdicionaLog("ENTROU MensagemAlerta", null, false);

            if (objParametro.IsModoEscondido)
            {
                string sMsgOperacao = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, sMensagemAlerta, "", "", 0, 0, 0, 0);
                RetornaComunicacaoAplicacao(sMsgOperacao);

                return;
            }

            winMessageBox frmMensagem = new winMessageBox(enTipoMessageBox.Ok, sMensagemAlerta);
            frmMensagem.ShowDialog(this);
        }

        public void PreviewComprovante(string sComprovante)
        {
            Util.AdicionaLog("PreviewComprovante não implementado.", null, false);
        }

        #region Parcelado emissor
        /// <summary>
        /// Issuer plan selection is not handled and always returns -1.
        /// </summary>
        public int SelecionaPlanos(int iCodigoRede, int iCodigoTransacao, int iTipoFinanciamento, int iMaximoParcelas, decimal dValorMinimoParcela, int iMaxDiasPreDatado, ref int iNumeroParcelas, ref decimal dValorTransacao, ref decimal dValorParcela, ref decimal dValorEntrada, ref string sData)
        {
            Util.AdicionaLog("SelecionaPlanos não implementado.", null, false);
            return -1;
        }
        #endregion Parcelado emissor

        public int SelecionaPlanosEx(string sSolicitacao, ref string sRetorno)
        {
            Util.AdicionaLog("SelecionaPlanosEx não implementado.", null, false);
            return -1;
        }
        
        public int Comandos(string sDados, ref decimal sRetorno)
        {
            return -1;
        }
        #endregion

        /// <summary>
        /// Applies the screen layout only in visible mode and only when the configuration file
        /// exists.
        /// </summary>
        public void AjustaLayout()
        {
            if (objParametro.IsModoEscondido)
                return;

            if (File.Exists(Util.sCaminhoArqConfig))
            {
                // Using the same colour for the background and the transparency key makes every
                // Azure area of the form see-through, leaving the background image as the visible
                // shape.
                this.BackColor = Color.Azure;
                this.TransparencyKey = Color.Azure;      
                string backgroundPath = string.Empty;    
                // Every case-insensitive occurrence of "DEBUG", or otherwise of "SYVETIX", is
                // removed from the base directory before Imagens\venda\tela_credito.png is
                // appended.
                if (AppDomain.CurrentDomain.BaseDirectory.ToUpper().Contains("DEBUG"))
                {                      
                    backgroundPath = Path.Combine(System.Text.RegularExpressions.Regex.Replace(AppDomain.CurrentDomain.BaseDirectory, "DEBUG", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase), "Imagens", "venda", "tela_credito.png");
                }
                else
                {
                    backgroundPath = Path.Combine(System.Text.RegularExpressions.Regex.Replace(AppDomain.CurrentDomain.BaseDirectory, "SYVETIX", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase), "Imagens", "venda", "tela_credito.png");
                }

                // Image.FromFile throws if the image is missing, so that file must exist whenever
                // the configuration file does.
                this.BackgroundImage = Image.FromFile(backgroundPath);

                LayoutNovo objLayout = SyveTix.Classes.LayoutNovo.Importar(Util.sCaminhoArqConfig, "WINPRINCIAL_DTEF");
                if (objLayout == null)
                {
                    winMessageBox frm = new winMessageBox(enTipoMessageBox.Ok, "Não foi possível carregar os parametros do sistema. Contate o suporte.");
                    frm.ShowDialog();
                    Environment.Exit(0); // como os outros erros de carga da tela no construtor: a janela ainda não foi aberta
                }

                // Applies the imported layout to the form's controls.
                Util.PercorreControles(Controls, objLayout);
            }
        }

        /// <summary>
        /// Shows a menu, waits, and returns the text of the selected list item, so an item must be
        /// selected when Aguardar returns.
        /// </summary>
        private string CriaMenuUsuario(string sOpcao, string sTitulo)
        {
            lbTituloOpcao.Text = sTitulo;
            AjustaBoxOpcoes(lbTituloOpcao.Text, sOpcao, false);

            Aguardar(false, "");

            return lstMensagem.SelectedItem.ToString();
        }

        /// <summary>
        /// A double-click acts as OK only when the list has items.
        /// </summary>
        private void lstMensagem_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (lstMensagem.Items.Count > 0)
                btnOK_Click(null, null);
        }

        private void winPrincipal_FormClosing(object sender, FormClosingEventArgs e)
        {
            Util.AdicionaLog("FECHANDO WINDOW", null, false);
        }
        
        /// <summary>
        /// 1 - Identificacao do PINPAD
        /// </summary>
        public int LeIdentificacaoPinpad(bool isTransacao = false)
        {
            // Registers this form with TEFd as the no-screen manager before querying the pinpad,
            // so any prompt raised during the query lands in the methods above.
            AtualizaPortaDposlocal();
            TEFd.setSemTelas(true);
            TEFd.setGerenciadorSemTelas(this);

            string campos = string.Empty;
            string fabricante = string.Empty;
            string VHardware = string.Empty;
            string NumSerie = string.Empty;
            string VEspec = string.Empty;
            string VAplic = string.Empty;
            string VFirmware = string.Empty;
            string mensagem = string.Empty;

            // The reply is read as a fixed-width record: maker at 0–19, hardware at 20–38,
            // firmware at 40–59, spec at 60–63, application at 64–79 and serial at 80–99. Any
            // non-blank reply shorter than 100 characters makes Substring throw.
            TEFd.InformacaoPinPad(out campos);

            if (!string.IsNullOrWhiteSpace(campos))
            {
                fabricante = campos.Substring(0, 20).TrimEnd();
                VHardware = campos.Substring(20, 19).TrimEnd();
                VFirmware = campos.Substring(40, 20).TrimEnd();
                VEspec = campos.Substring(60, 4).TrimEnd();
                VAplic = campos.Substring(64, 16).TrimEnd();
                NumSerie = campos.Substring(80, 20).TrimEnd().Replace("\r", "").Replace("\n", "");

                TEFd.ExibeMsgTela(objCliMC.MensagemPadrao);
                // Builds a single pipe-separated line of NAME=value pairs, which is sent to the
                // application as a Retorno message.
                mensagem = "FABRICANTE=" + fabricante + "|VHARDWARE=" + VHardware + "|VFIRMWARE=" + VFirmware + "|VESPEC=" + VEspec + "|VAPLIC=" + VAplic + "|NUMSERIE=" + NumSerie;
                mensagem = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Retorno, mensagem, "", "", 0, 0, 0, 0);
            }
            else
            {
                // An empty reply is reported as an abort error, yet the method still returns 0.
                mensagem = "NAO FOI POSSIVEL OBTER IDENTIFICACAO DO PINPAD, VERIFIQUE A CONEXAO DO DISPOSITIVO";
                mensagem = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, mensagem, "", "", 0, 0, 0, 0);
            }

            // The fixed request and response files numbered 001 are deleted before the reply is
            // sent.
            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt"))
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Req\\Req001.txt");

            if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Resp\\Resp001.txt"))
                File.Delete(AppDomain.CurrentDomain.BaseDirectory + "Resp\\Resp001.txt");

            RetornaComunicacaoAplicacao(mensagem);

            return 0;
        }
    }
}
