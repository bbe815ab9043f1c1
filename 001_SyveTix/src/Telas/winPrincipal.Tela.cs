using SyveTix.Classes;
using Newtonsoft.Json;
using QRCoder;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows.Forms;

namespace SyveTix.Telas
{
    public partial class winPrincipal : Form, IGerenciadorSemTelas
    {
        public void ConfiguraDadosTela()
        {
            try
            {
                if (objParametro.IsModoEscondido)
                    return;

                var path = Path.GetPathRoot(Environment.SystemDirectory + Path.DirectorySeparatorChar);//PEGA O CAMINHO BASE DO WINDOWS. EX.: "C:\"
                var pathWindows32 = Path.Combine(path, @"Windows\System32");//CONCATENA O CAMINHO BASE DO WINDOWS COM 'Windows\System32' E RETORNA "C:\Windows\System32"
                var pathWindows64 = Path.Combine(path, @"Windows\SysWOW64");
                Util.AdicionaLog("Diretório windows: 32 e 64", blnMostraTelaLog: false);

                var arquivo32 = Path.Combine(pathWindows32, imgFundo);
                var arquivo64 = Path.Combine(pathWindows64, imgFundo);

                var arquivoFundoPersonalizado = Path.Combine(
                    Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).ToString()).ToString()
                    , @"Template\fundo.png");
                if (File.Exists(arquivo32))
                {
                    BackgroundImage = Image.FromFile(arquivo32);
                }
                else if (File.Exists(arquivo64))
                {
                    BackgroundImage = Image.FromFile(arquivo64);
                }
                else if (File.Exists(arquivoFundoPersonalizado))
                {
                    BackgroundImage = Image.FromFile(arquivoFundoPersonalizado);
                }
                else
                {
                    Util.AdicionaLog("Imagem de fundo não encontrada nos diretórios " + arquivo32 + ", " + arquivo64 + " e "
                        + arquivoFundoPersonalizado, blnMostraTelaLog: false);
                }

                btnOK.BackColor = Util.Layout.COR_BOTAO;
                btnOK.ForeColor = Util.Layout.COR_FONTE_BOTAO;
                btnCancelar.BackColor = Util.Layout.COR_BOTAO;
                btnCancelar.ForeColor = Util.Layout.COR_FONTE_BOTAO;
                btnDigitada.BackColor = Util.Layout.COR_BOTAO;
                btnDigitada.ForeColor = Util.Layout.COR_FONTE_BOTAO;
                bOcultarTela.BackColor = Util.Layout.COR_BOTAO;
                bOcultarTela.ForeColor = Util.Layout.COR_FONTE_BOTAO;
                if (
                    objParametro.Operacao != enOperacao.Credito &&
                    objParametro.Operacao != enOperacao.CreditoParceladoAdm &&
                    objParametro.Operacao != enOperacao.CreditoParceladoLoja &&
                    objParametro.Operacao != enOperacao.Cancelamento &&
                    objParametro.Operacao != enOperacao.CancelarCompleto &&
                    objParametro.Operacao != enOperacao.CancelarVenda &&
                    objParametro.Operacao != enOperacao.PgtoContas &&
                    objParametro.Operacao != enOperacao.ListarFrota)
                {
                    EscondeBotaoDigitada();
                }
                lbTituloTela.ForeColor = Util.Layout.COR_FONTE_CABECALHO;
                lbRodape.Text = Util.Layout.MENSAGEMRODAPE;
                lbRodape.ForeColor = Util.Layout.COR_FONTE_RODAPE;

                var objEmpresa = Util.Configuracoes.arrEmpresas.FirstOrDefault(p => p.CNPJ == objParametro.EmpresaSelecionada);

                lbEmpresa.Text = "";
                lbEmpresa.Text = Util.FormataCnpj(objEmpresa?.CNPJ.Trim()) + " | " + objEmpresa?.RAZAO?.Trim().ToUpper();

                Util.AdicionaLog("Layout carregado.", blnMostraTelaLog: false);
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Ocorreu um erro ao carregar o layout. Erro: " + ex.Message, blnMostraTelaLog: false);
                Environment.Exit(0);
            }
        }

        public void AjustaBoxOpcoes(string sLabel, string sOpcoes, bool bRetirarPrimeiroEUltimoCaracter = true)
        {
            if (objParametro.IsModoEscondido)
                return;

            lstMensagem.Invoke(
                new Action(() =>
                {
                    lstMensagem.Items.Clear();
                    string[] arrOpcoes = sOpcoes.Split('#');
                    foreach (string item in arrOpcoes)
                    {
                        string strItem = item;
                        if (bRetirarPrimeiroEUltimoCaracter)
                            strItem = RetiraPrimeiroEUltimoCaracter(strItem);

                        string[] arrOpcao = strItem.Split(',');
                        if (sLabel.ToUpper() == "TIPO DE FINANCIAMENTO" || sLabel.ToUpper() == "PARCELAMENTO")
                        {
                            if (!string.IsNullOrWhiteSpace(Util.Configuracoes.OPCOESPARCELAMENTO))
                            {
                                if (Util.Configuracoes.OPCOESPARCELAMENTO != "3-TODAS")
                                {
                                    var strVerificar = RetiraPrimeiroEUltimoCaracter(arrOpcao[1]);
                                    switch (Util.Configuracoes.OPCOESPARCELAMENTO.Substring(0, 1))
                                    {
                                        case "1":
                                            if (strVerificar.ToUpper().Contains("3-FINANC. LOJA") || strVerificar.ToUpper().Contains("4-CREDIARIO FIN."))
                                            {
                                                continue;
                                            }
                                            else
                                                lstMensagem.Items.Add(strVerificar);

                                            break;
                                        case "2":
                                            if (strVerificar.ToUpper().Contains("2-FINANC. ADM") || strVerificar.ToUpper().Contains("4-CREDIARIO FIN."))
                                            {
                                                continue;
                                            }
                                            else
                                                lstMensagem.Items.Add(strVerificar);

                                            break;
                                        case "4":
                                            if (strVerificar.ToUpper().Contains("3-FINANC. LOJA") || strVerificar.ToUpper().Contains("2-FINANC. ADM") || strVerificar.ToUpper().Contains("4-CREDIARIO FIN."))
                                            {
                                                continue;
                                            }
                                            else
                                                lstMensagem.Items.Add(strVerificar);

                                            break;
                                        default:
                                            break;
                                    }
                                    continue;
                                }
                            }
                        }
                        if (bRetirarPrimeiroEUltimoCaracter)
                            lstMensagem.Items.Add(RetiraPrimeiroEUltimoCaracter(arrOpcao[1]));
                        else
                            lstMensagem.Items.Add(arrOpcao[1]);
                    }
                    lstMensagem.SelectedIndex = 0;
                    lstMensagem.Focus();
                }
            ));
        }

        private string RetiraPrimeiroEUltimoCaracter(string sTexto)
        {
            sTexto = sTexto.Remove(sTexto.Length - 1);
            sTexto = sTexto.Remove(0, 1);
            return sTexto;
        }

        private void ExibeMensagem(string strMensagem)
        {
            try
            {
                if (objParametro.IsModoEscondido)
                    return;

                if (String.IsNullOrEmpty(strMensagem))
                    return;

                if (strMensagem.ToUpper().Contains("T27-PDV") || strMensagem.ToUpper().Contains("T27 -PDV") || strMensagem.ToUpper().Contains("T27"))
                {
                    strMensagem = "T27-REFAÇA A TRANSAÇÃO";
                }

                if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "logextendido.txt"))
                {
                    Util.AdicionaLog("MENSAGEM LOG[ADICIONAL]: " + strMensagem, blnMostraTelaLog: false);
                }

                lstMensagem.Invoke(
                    new Action(() =>
                        {
                            lstMensagem.Items.Clear();
                            if (strMensagem.Length > 50)
                            {
                                lstMensagem.Items.Add(strMensagem.Substring(0, 50).ToUpper().
                                    Replace("D-TEF", "TEF").
                                    Replace("DTEF", "TEF").
                                    Replace("IMPRIMINDO...", ""));

                                lstMensagem.Items.Add(strMensagem.Substring(50, strMensagem.Length - 50).ToUpper().
                                    Replace("D-TEF", "TEF").
                                    Replace("DTEF", "TEF").
                                    Replace("IMPRIMINDO...", ""));
                            }
                            else
                            {
                                lstMensagem.Items.Add(strMensagem.ToUpper().
                                    Replace("D-TEF", "TEF").
                                    Replace("DTEF", "TEF").
                                    Replace("IMPRIMINDO...", ""));
                            }
                            if (strMensagem.ToUpper().Contains("ERRO CONECTAR SERVIDOR"))
                            {
                                lstMensagem.Items.Add("FAVOR VERIFICAR A CONEXAO COM A INTERNET");
                            }
                            lbSegundosTransacao.Visible = false;
                            txtValor.Text = "";
                        }
                    )
                );
                Application.DoEvents();
            }
            catch
            {
            }
        }

        private void SetaValorControl(TextBox txt, int MaxLength = 0, bool focus = false)
        {
            if (objParametro.IsModoEscondido)
                return;

            lstMensagem.Invoke(
                    new Action(() =>
                    {
                        if (MaxLength > 0)
                        {
                            txt.MaxLength = MaxLength;
                        }
                        else
                        {
                            txt.MaxLength = 100;
                        }
                        if (focus)
                        {
                            txt.Focus();
                        }
                    }
                )
            );


        }

        private void Aguardar(bool bQualquerTecla = false, string sLocal = "", bool bAguardarFora = false)
        {
            Util.AdicionaLog($"Entrou no Aguardar. bTeclaPressionada: {bTeclaPressionada}", blnMostraTelaLog: false);
            if (bQualquerTecla)
            {
                if (objParametro?.Operacao != enOperacao.Cancelamento)
                {
                    bAguardandoQualquerTecla = true;
                }
            }
            HabilitaDesabilitaBotoes(true);
            int cont = 0;
            if (!bAguardarFora)
            {
                bTeclaPressionada = false;
            }
            while (!bTeclaPressionada)
            {
                Thread.Sleep(10);
                Application.DoEvents();
                cont++;
                if (cont == 200)//DOIS SEGUNDOS
                {
                    Util.AdicionaLog($"PRESO AGUARDAR. Liberando...", blnMostraTelaLog: false);
                    cont = 0;
                }
            }
            bTeclaPressionada = false;

            if (bQualquerTecla)
            {
                bAguardandoQualquerTecla = false;
            }
            Util.AdicionaLog($"SAIU no Aguardar", blnMostraTelaLog: false);
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (!bTeclaPressionada)
            {
                var opt = lstMensagem.Text.Split('-');
                int opcao = 0;
                int.TryParse(opt[0], out opcao);
                if (objParametro.Operacao == enOperacao.Frota)
                {
                    if (lbTituloOpcao.Text.ToUpper().Equals("PRODUTO/SERVIÇO SECUNDÁRIO") || lbTituloOpcao.Text.ToUpper().Equals("PRODUTO/SERVICO SECUNDARIO"))
                    {
                        iOpcaoSelecionada = lstMensagem.SelectedIndex + 1;
                    }
                    else if (opcao > 0)
                    {
                        iOpcaoSelecionada = opcao;
                    }
                    else
                    {
                        iOpcaoSelecionada = lstMensagem.SelectedIndex + 1;
                    }
                }
                else if (opcao > 0)
                {
                    iOpcaoSelecionada = opcao;
                }
                else
                {
                    iOpcaoSelecionada = lstMensagem.SelectedIndex + 1;
                }
                bTeclaPressionada = true;
                bOperacaoCancelada = false;
            }
        }

        private void btnCancelar_Click(object sender, EventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    if (((Button)sender).Name.ToUpper() == "BTNCANCELAR")
                    {
                        Util.AdicionaLog("Pressionou o botão CANCELAR", blnMostraTelaLog: false);
                    }
                }
                else
                    Util.AdicionaLog("Pressionou o botão CANCELAR", blnMostraTelaLog: false);
            }
            catch
            {
                Util.AdicionaLog("ERRO FECHAR TELA", blnMostraTelaLog: false);
            }

            if (bAguardandoQualquerTecla)
            {
                bTeclaPressionada = true;
                return;
            }
            bOperacaoCancelada = true;
            bTeclaPressionada = true;
        }

        private void btnDigitada_Click(object sender, EventArgs e)
        {
            if (objParametro.IsModoEscondido)
            {
                btnCancelar_Click(null, null);
                return;
            }

            if (btnDigitada.Visible)
            {
                Util.AdicionaLog("Botão de venda DIGITADA pressionado ou F12.", blnMostraTelaLog: false);
                bDigitada = true;
                EscondeBotaoDigitada();
                btnCancelar_Click(null, null);
            }
        }

        private void lstMensagem_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    Util.AdicionaLog("PRESSIONOU ESC", blnMostraTelaLog: false);
                    btnCancelar_Click(null, null);
                    break;
                case Keys.Return: //ENTER
                    btnOK_Click(null, null);
                    break;
                case Keys.F12:
                    btnDigitada_Click(null, null);
                    break;
            }
        }

        private void lstMensagem_KeyPress(object sender, KeyPressEventArgs e)
        {
            int iOpcao = -1;
            if (lstMensagem.Items.Count == 0)
                return;

            var arrPrimeiroItem = lstMensagem.Items[0].ToString().Split('-');
            if (arrPrimeiroItem.Length < 2)
                return;

            int.TryParse(arrPrimeiroItem[0], out iOpcao);
            if (iOpcao <= 0)
                return;

            iOpcao = -1;
            int.TryParse(e.KeyChar.ToString(), out iOpcao);
            if (iOpcao <= 0)
                return;

            for (int i = 0; i < lstMensagem.Items.Count; i++)
            {
                var sNumeroItem = lstMensagem.Items[i].ToString().Split('-')[0];
                if (e.KeyChar.ToString() == sNumeroItem)
                {
                    lstMensagem.SelectedIndex = i;
                    btnOK_Click(null, null);
                    return;
                }
            }
        }

        private void winPrincipal_MouseDown(object sender, MouseEventArgs e)
        {
        }

        private void winPrincipal_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private void txtValor_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (!blnPodeExecutarKeyPress)
            {
                e.Handled = true;
                blnPodeExecutarKeyPress = true;
                return;
            }
            switch (modo)
            {
                case ModoOperacao.MODO_ENTRA_VALOR:
                case ModoOperacao.MODO_ENTRA_VALOR_ESPECIAL:
                    e.Handled = true;
                    bool blnDigitoValor = false;
                    bool blnApagaValor = false;

                    if (e.KeyChar == '.' || e.KeyChar == (char)8)
                        blnApagaValor = true;
                    else if (e.KeyChar >= '0' && e.KeyChar <= '9' && txtValor.Text.Length < txtValor.MaxLength)
                        blnDigitoValor = true;
                    else
                        break;

                    if (blnDigitoValor || blnApagaValor)
                    {
                        string sValor = Util.DecimalToString(Util.getValorSemMascara(txtValor.Text), 0);

                        if (sValor == "0")
                            sValor = "";

                        if (blnDigitoValor)
                            sValor += e.KeyChar.ToString();
                        else if (blnApagaValor && !String.IsNullOrEmpty(sValor))
                            sValor = sValor.Remove(sValor.Length - 1);

                        decimal decValor = Util.ToDecimalDef(sValor, 0) / (decimal)Math.Pow(10, iNumeroCasasValor);
                        txtValor.Text = decValor.ToString("#,##0." + "0".PadLeft(iNumeroCasasValor, '0'));
                        txtValor.SelectionStart = txtValor.Text.Length;
                    }

                    break;
                case ModoOperacao.MODO_ENTRA_CARTAO:
                case ModoOperacao.MODO_ENTRA_CODIGO_SEGURANCA:
                case ModoOperacao.MODO_ENTRA_NUMERO:
                    if (e.KeyChar == (char)8)
                        break;

                    int iVal = 0;
                    if (!int.TryParse(e.KeyChar.ToString(), out iVal))
                        e.Handled = true;
                    break;
                case ModoOperacao.MODO_ENTRA_DATAVALIDADE:
                case ModoOperacao.MODO_ENTRA_DATA:
                    e.Handled = true;
                    bool blnDigitoData = false;
                    bool blnApagaData = false;

                    if (e.KeyChar == '.' || e.KeyChar == (char)8)
                        blnApagaData = true;
                    else if (e.KeyChar >= '0' && e.KeyChar <= '9' && txtValor.Text.Length < txtValor.MaxLength)
                        blnDigitoData = true;
                    else
                        break;

                    if (blnDigitoData || blnApagaData)
                    {
                        string sData = txtValor.Text;

                        if (blnDigitoData)
                        {
                            sData += e.KeyChar.ToString();
                            if (sData.Length == 2 || (sData.Length == 5 && this.modo == ModoOperacao.MODO_ENTRA_DATA))
                                sData += "/";
                        }
                        else if (blnApagaData && !String.IsNullOrEmpty(sData))
                            sData = sData.Remove(sData.Length - 1);

                        txtValor.Text = sData;
                        txtValor.SelectionStart = txtValor.Text.Length;

                    }
                    break;
                default:
                    if (modo != ModoOperacao.MODO_ENTRA_STRING)
                        if (e.KeyChar != '.' && e.KeyChar != (char)8)
                            if (e.KeyChar < '0' || e.KeyChar > '9')
                                e.Handled = true;
                    break;
            }
        }

        private void txtValor_KeyDown(object sender, KeyEventArgs e)
            {
                if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Return || e.KeyCode == Keys.F8)
                {
                    e.Handled = true;
                    btnOK_Click(sender, e);
                    blnPodeExecutarKeyPress = false;
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    Util.AdicionaLog("PRESSIONOU ESC (txtValor_KeyPress)", blnMostraTelaLog: false);
                    e.Handled = true;
                    btnCancelar_Click(null, null);
                    blnPodeExecutarKeyPress = false;
                }
            }

        private void winPrincipal_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Escape:
                    Util.AdicionaLog("PRESSIONOU ESC (winPrincipal_KeyDown)", blnMostraTelaLog: false);
                    btnCancelar_Click(null, null);
                    break;
                case Keys.Return: //ENTER
                case Keys.F8:
                    btnOK_Click(null, null);
                    break;
                case Keys.F12:
                    btnDigitada_Click(null, null);
                    break;
            }
        }

        private void txtValor_TextChanged(object sender, EventArgs e)
        {

        }

        private void EscondeBotaoDigitada()
        {
            if (objParametro.IsModoEscondido)
                return;

            btnDigitada.Visible = false;
            if (!File.Exists(Util.sCaminhoArqConfig))
            {
                btnCancelar.Location = new System.Drawing.Point(btnOK.Left - btnCancelar.Width - 6, btnOK.Top);
            }
        }

        private void HabilitaDesabilitaEntradaDados(bool blnAcao)
        {
            if (objParametro.IsModoEscondido)
                return;

            txtValor.Invoke(
                    new Action(() =>
                    {
                        txtValor.ReadOnly = blnAcao;
                        if (blnAcao)
                        {
                            txtValor.Text = "";
                            lstMensagem.Focus();
                        }
                    }
                )
            );

        }

        private void HabilitaDesabilitaBotoes(bool blnAcao)
        {
            try
            {
                if (objParametro.IsModoEscondido)
                    return;

                btnOK.Invoke(
                    new Action(() =>
                    {
                        btnOK.Enabled = blnAcao;
                    }
                )
                );
            }
            catch
            { }
        }

        private bool CarregaParametros(string parametros)
        {
            int intOperacao = 0;
            long lngCupom = 0;
            decimal decValor = 0;
            int iQtdeParcelas = 0;
            int iNSU = 0;
            DateTime dtData = DateTime.MinValue;
            var arrParametros = parametros.Split('¬');
            Util.AdicionaLog("Parâmetros recebidos: " + string.Join(" ", arrParametros), blnMostraTelaLog: false);
            Util.AdicionaLog("Parametros Recebidos: " + string.Join(" ", arrParametros), blnMostraTelaLog: false, blnEscreverLogEmDisco: true);

            try
            {
                bool isModoEscondido = false;
                if (arrParametros.Length > 7)
                {
                    int.TryParse(arrParametros[7], out int modoEscondido);
                    isModoEscondido = modoEscondido > 0;
                }
                objParametro = new Parametro();
                objParametro.IsModoEscondido = isModoEscondido;

                if (!int.TryParse(arrParametros[0], out intOperacao) || intOperacao < 0)
                {
                    Util.AdicionaLog("Parâmetro 'operacao' inválido", blnMostraTelaLog: false, blnEscreverLogEmDisco: true);

                    if (isModoEscondido)
                    {
                        string resposta =
                        RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Parâmetro 'operação' inválido", String.Empty, String.Empty, 0, 0, 0, 0, 0);
                        RetornaComunicacaoAplicacao(resposta);

                        blnMatarExecucaoSemExibicao = true;
                        return false;
                    }
                    else
                    {
                        winMessageBox dlg = new winMessageBox(enTipoMessageBox.Ok, "Parâmetro 'operação' inválido");
                        dlg.ShowDialog();
                        return false;
                    }
                }

                if ((enOperacao)intOperacao == enOperacao.LimpezaDeTabelas)
                {
                    if (arrParametros.Length >= 12)
                    {
                        objParametro = new Parametro
                        {
                            Operacao = (enOperacao)intOperacao,
                            IsModoEscondido = isModoEscondido,
                            EmpresaSelecionada = arrParametros[1],
                            Pdv = arrParametros[8],
                            CodigoTefEmpresa = arrParametros[9],
                            ArquivoConfiguracao = Convert.ToInt32(arrParametros[10])
                        };
                        return true;
                    }
                    else if (arrParametros.Length == 7)
                    {
                        objParametro = new Parametro
                        {
                            Operacao = (enOperacao)intOperacao,
                            IsModoEscondido = isModoEscondido,
                            EmpresaSelecionada = arrParametros[1],
                            Pdv = "",
                            CodigoTefEmpresa = "",
                            Cupom = Convert.ToInt64(arrParametros[3]),
                            Data = DateTime.ParseExact(arrParametros[6], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None),
                            Nsu = string.IsNullOrEmpty(arrParametros[5]) ? 0 : Convert.ToInt32(arrParametros[5]),
                            QuantidadeParcelas = string.IsNullOrEmpty(arrParametros[2]) ? 0 : Convert.ToInt32(arrParametros[2])
                        };
                        return true;
                    }
                }

                if ((enOperacao)intOperacao == enOperacao.BaixaCertificado)
                {
                    objParametro = new Parametro
                    {
                        Operacao = (enOperacao)intOperacao,
                        Nome = arrParametros[1],
                        Descricao = arrParametros[2]
                    };
                    return true;
                }
                else if ((enOperacao)intOperacao is enOperacao.LimparTela or enOperacao.InfoPinPad or enOperacao.PresencaPinPad or enOperacao.InfoPinPadTransacao or enOperacao.DownloadEmail)
                {
                    objParametro = new Parametro
                    {
                        Operacao = (enOperacao)intOperacao,
                        Nome = arrParametros[0],
                        IsModoEscondido = true,
                        ArquivoConfiguracao = 1
                    };
                    return true;
                }
                else
                {
                    if (arrParametros[1].Length < 14 && !isModoEscondido)
                    {
                        winMessageBox dlg1 = new winMessageBox(enTipoMessageBox.Ok
                            , "Parâmetro 'empresaCnpj' inválido");
                        dlg1.ShowDialog();
                        return false;
                    }

                    var oOperacao = (enOperacao)intOperacao;

                    if (!int.TryParse(arrParametros[2], out iQtdeParcelas) || iQtdeParcelas <= 0)
                    {
                        Util.AdicionaLog("Parâmetro 'parcelas' inválido", blnMostraTelaLog: false, blnEscreverLogEmDisco: true);
                        if (isModoEscondido)
                        {
                            if (
                                oOperacao != enOperacao.Reimpressao
                                && oOperacao != enOperacao.Cancelamento
                                && oOperacao != enOperacao.CancelarCompleto)
                            {
                                string resposta =
                                    RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Parâmetro 'PARCELAS' inválido", String.Empty, String.Empty, 0, 0, 0, 0, 0);
                                RetornaComunicacaoAplicacao(resposta);

                                blnMatarExecucaoSemExibicao = true;
                                return false;
                            }
                        }
                        else
                        {
                            winMessageBox dlg = new winMessageBox(enTipoMessageBox.Ok, "Parâmetro 'parcelas' inválido");
                            dlg.ShowDialog();
                            return false;
                        }
                    }

                    long.TryParse(arrParametros[3], out lngCupom);

                    if ((oOperacao != enOperacao.CancelarVenda
                            && oOperacao != enOperacao.ConfirmarVenda
                            && oOperacao != enOperacao.CadastraPdv
                            && oOperacao != enOperacao.Reimpressao))
                    {
                        if (!decimal.TryParse(arrParametros[4], out decValor) || decValor <= 0)
                        {
                            Util.AdicionaLog("Parâmetro 'valor' inválido", blnMostraTelaLog: false, blnEscreverLogEmDisco: true);
                            if (isModoEscondido)
                            {
                                if (oOperacao != enOperacao.Cancelamento
                                    && oOperacao != enOperacao.CancelarCompleto)
                                {
                                    string resposta =
                                    RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Parâmetro 'VALOR' inválido", String.Empty, String.Empty, 0, 0, 0, 0, 0);
                                    RetornaComunicacaoAplicacao(resposta);

                                    blnMatarExecucaoSemExibicao = true;
                                    return false;
                                }
                            }
                            else
                            {
                                winMessageBox dlg = new winMessageBox(enTipoMessageBox.Ok, "Parâmetro 'valor' inválido");
                                dlg.ShowDialog();
                                return false;
                            }
                        }
                    }
                    if (arrParametros[5].Contains("*"))
                    {
                        Util.AdicionaLog("NSU recebido: " + arrParametros[5], blnMostraTelaLog: true);
                        string strNSU = arrParametros[5].Replace("*", "");
                        blnFinalizaTransacao = false;
                        int.TryParse(strNSU, out iNSU);
                        Util.AdicionaLog($"NSU saída: {iNSU}", blnMostraTelaLog: true);
                        Util.AdicionaLog($"blnFinalizaTransacao: {blnFinalizaTransacao}", blnMostraTelaLog: true);
                    }
                    else
                    {
                        int.TryParse(arrParametros[5], out iNSU);
                        blnFinalizaTransacao = true;
                        Util.AdicionaLog($"NSU saída: {iNSU}", blnMostraTelaLog: true);
                        Util.AdicionaLog($"blnFinalizaTransacao: {blnFinalizaTransacao}", blnMostraTelaLog: true);
                    }

                    if (oOperacao == enOperacao.Reimpressao || oOperacao == enOperacao.CancelarCompleto)
                    {
                        if (isModoEscondido)
                        {
                            if (!string.IsNullOrWhiteSpace(arrParametros[6]))
                            {
                                dtData = DateTime.ParseExact(arrParametros[6], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                            }
                        }
                        else
                        {
                            dtData = DateTime.ParseExact(arrParametros[6], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None);
                        }
                        if (dtData == DateTime.MinValue)
                        {
                            if (!isModoEscondido)
                            {
                                Util.AdicionaLog("Parâmetro 'data' inválido", blnMostraTelaLog: false, blnEscreverLogEmDisco: true);
                                MessageBox.Show("Parâmetro 'data' inválido");
                                return false;
                            }
                        }
                    }

                    string strPdv = String.Empty;
                    if (arrParametros.Length > 8)
                    {
                        strPdv = arrParametros[8];
                        if (string.IsNullOrWhiteSpace(strPdv))
                        {
                            strPdv = "001";
                        }
                    }

                    string strCodTefEmpresa = String.Empty;
                    if (arrParametros.Length > 9)
                    {
                        strCodTefEmpresa = arrParametros[9];
                    }

                    int iArquivoConfiguracao = -1;

                    int iModoFuncionamento = -1;

                    if (arrParametros.Length == 12)
                    {
                        int.TryParse(arrParametros[10], out iArquivoConfiguracao);
                        int.TryParse(arrParametros[11], out iModoFuncionamento);

                    }

                    string strKM = String.Empty;
                    string strPlaca = String.Empty;
                    string strMatricula = string.Empty;
                    int intQtdeItens = 0;
                    List<DadosProdutoFrota> arrItens = null;

                    if (arrParametros.Length > 12)
                    {
                        strKM = arrParametros[10];
                        strPlaca = arrParametros[11];
                        strMatricula = arrParametros[12];
                    }

                    decimal.TryParse(arrParametros[4], out decValor);

                    objParametro = new Parametro
                    {
                        Operacao = (enOperacao)intOperacao,
                        Cupom = lngCupom,
                        CupomOriginal = lngCupom,
                        Valor = decValor,
                        EmpresaSelecionada = arrParametros[1],
                        QuantidadeParcelas = iQtdeParcelas,
                        Nsu = iNSU,
                        Data = DateTime.ParseExact(arrParametros[6], "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None),
                        IsModoEscondido = isModoEscondido,
                        Pdv = strPdv,
                        CodigoTefEmpresa = strCodTefEmpresa,
                        KM = strKM,
                        Placa = strPlaca,
                        Matricula = strMatricula,
                        QtdeItens = intQtdeItens,
                        ArrItens = arrItens,
                        ArquivoConfiguracao = iArquivoConfiguracao,
                        ModoFuncionamento = iModoFuncionamento
                    };

                    if (objParametro.Cupom == 0)
                    {
                        //SE CUPOM ESTIVER ZERADO, CRIA O HASH COM DIA/MÊS/ANO/HORA/MINUTO/SEGUNDO
                        objParametro.Cupom = Convert.ToInt64(DateTime.Now.ToString("ddMMyyyyHHmmss"));
                    }

                    if (objParametro.Valor > 0)
                    {
                        if (objParametro.Valor.ToString("###0.00").Replace(".", ",") != arrParametros[4].Replace(".", ""))
                        {
                            objParametro.Valor = objParametro.Valor / 100;
                            if (objParametro.Valor.ToString("###0.00").Replace(".", ",") != arrParametros[4].Replace(".", ""))
                            {
                                throw new Exception("ERRO NA CONVERSAO DE VALORES");
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro ao Receber Parâmetros", blnMostraTelaLog: false, blnEscreverLogEmDisco: true);
                Util.AdicionaLog($"Ocorreu um erro ao receber os parâmetros. Erro {ex.Message}", blnMostraTelaLog: false);
                return false;
            }

            return true;
        }

        private void CarregaArquivoSitef()
        {
            Util.AdicionaLog("CAPTURANDO DADOS ARQUIVO CliSiTef.ini", blnMostraTelaLog: false);
            var caminho = Path.Combine(Directory.GetParent(
                    Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).ToString()).ToString()
                , @"CliSiTef.ini");
            objCliSitef = new CliSitef();
            if (!File.Exists(caminho))
            {
                caminho = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CliSiTef.ini");
                if (!File.Exists(caminho))
                {
                    Util.AdicionaLog("ARQUIVO CliSiTef.ini NÃO LOCALIZADO", blnMostraTelaLog: false);
                    return;
                }
            }

            var lstLinhas = File.ReadAllText(caminho).Replace(Environment.NewLine, "¬").Split('¬').ToList();
            foreach (var sLinha in lstLinhas)
            {
                var opt = sLinha.ToUpper().Split('=');
                if (opt.Length < 2)
                    continue;

                switch (opt[0])
                {
                    case "HABILITAREDECTF":
                        objCliSitef.HabilitaRedeCTF = opt[1];
                        continue;
                    case "HABILITAREDECONDUCTOR":
                        objCliSitef.HabilitaRedeConductor = opt[1];
                        continue;
                    case "HABILITAREDETRICARD":
                        objCliSitef.HabilitaRedeTricard = opt[1];
                        continue;
                    case "HABILITAREDESENFF":
                        objCliSitef.HabilitaRedeSenff = opt[1];
                        continue;
                    case "HABILITAREDESTARFICHE":
                        objCliSitef.HabilitaRedeStarfiche = opt[1];
                        continue;
                    case "PORTA":
                        objCliSitef.Porta = opt[1];
                        continue;
                    case "MENSAGEMPADRAO":
                        objCliSitef.MensagemPadrao = opt[1];
                        continue;
                    case "TRANSACOESADICIONAISHABILITADAS":
                        objCliSitef.TransacoesAdicionaisHabilitadas = opt[1];
                        continue;
                }
            }
            Util.AdicionaLog("FIM ARQUIVO CliSiTef.ini", blnMostraTelaLog: false);
        }


    }
}
