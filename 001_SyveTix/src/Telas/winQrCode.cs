using QRCoder;
using SyveTix.Classes;
using System;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SyveTix.Telas
{
    public class winQrCode : Form
    {
        public bool janelaAtiva;
        public bool blnBringToFront;
        public bool emiteComprovante;
        public bool retPinPad;
        public bool cancelado;
        public RetornoTransacaoQrCode RetornoStatus;
        public CancellationTokenSource tokenSource = new CancellationTokenSource();

        private VendaQrCode venda;
        private string cnpjEc;
        private string cnpjAutomacao;
        private string mensagemPadrao;
        private bool exibePinPad;
        private IdentificacaoSyveTix identSyveTix;

        public winQrCode(VendaQrCode venda, string cnpjEc, string cnpjAutomacao, string strToken, string exibirQrCode, string portaPinpad,
            string mensagemPadrao, string nomeImpressora, string razao, bool isMelnovoPay, IdentificacaoSyveTix identSyveTix, int timeoutPinpad)
        {
            Util.AdicionaLog("winQrCode() - Exibir: " + exibirQrCode, null, false);
            try
            {
                this.venda = venda;
                this.cnpjEc = cnpjEc;
                this.cnpjAutomacao = cnpjAutomacao;
                this.mensagemPadrao = mensagemPadrao;
                this.identSyveTix = identSyveTix;
                exibePinPad = exibirQrCode == "2" || exibirQrCode == "3";
                RetornoStatus = new RetornoTransacaoQrCode { Codigo = venda.Codigo, Status = "PENDENTE" };

                Bitmap imgQrCode;
                using (QRCodeGenerator gerador = new QRCodeGenerator())
                using (QRCodeData dados = gerador.CreateQrCode(venda.qr_code, QRCodeGenerator.ECCLevel.Q))
                using (QRCode qrCode = new QRCode(dados))
                {
                    imgQrCode = qrCode.GetGraphic(6);
                }
                InicializaComponentes(imgQrCode);

                if (exibePinPad)
                {
                    retPinPad = PinPad.AbrirPortaPinPad(portaPinpad) && PinPad.ExibirQrCodePinPad(venda.qr_code, timeoutPinpad, "R$ " + venda.Valor);
                }

                // Apenas no pinpad a janela não é exibida: acompanha a venda a partir daqui
                if (exibirQrCode == "3")
                {
                    AcompanhaVenda();
                }

                janelaAtiva = true;

                if (!string.IsNullOrWhiteSpace(nomeImpressora))
                {
                    new Impressao(razao, isMelnovoPay ? cnpjAutomacao : cnpjEc, venda.qr_code, imgQrCode, nomeImpressora, venda.Valor, isMelnovoPay).Imprimir();
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO - winQrCode: " + ex.Message, ex.StackTrace, false);
            }
        }

        private void InicializaComponentes(Bitmap imgQrCode)
        {
            PictureBox pbQrCode = new PictureBox();
            pbQrCode.Image = imgQrCode;
            pbQrCode.SizeMode = PictureBoxSizeMode.Zoom;
            pbQrCode.Dock = DockStyle.Fill;

            Label lbValor = new Label();
            lbValor.Text = "Valor: R$ " + venda.Valor;
            lbValor.Font = new Font(Font.FontFamily, 14, FontStyle.Bold);
            lbValor.TextAlign = ContentAlignment.MiddleCenter;
            lbValor.Dock = DockStyle.Top;
            lbValor.Height = 40;

            Button btCancelar = new Button();
            btCancelar.Text = "Cancelar";
            btCancelar.Dock = DockStyle.Bottom;
            btCancelar.Height = 40;
            btCancelar.Click += btCancelar_Click;

            Controls.Add(pbQrCode);
            Controls.Add(lbValor);
            Controls.Add(btCancelar);
            Text = "QR Code - " + venda.Origem;
            ClientSize = new Size(320, 400);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            ControlBox = false;
            Shown += winQrCode_Shown;
        }

        private void winQrCode_Shown(object sender, EventArgs e)
        {
            if (blnBringToFront)
            {
                TopMost = true;
                BringToFront();
            }
            AcompanhaVenda();
        }

        private void AcompanhaVenda()
        {
            CancellationToken token = tokenSource.Token;
            Task.Run(() =>
            {
                RetornoStatus = QrMelnovo.StatusVendaQrCode(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, identSyveTix);
                while (RetornoStatus.Status == "PENDENTE")
                {
                    if (token.WaitHandle.WaitOne(3000))
                    {
                        return;
                    }
                    RetornoStatus = QrMelnovo.StatusVendaQrCode(venda.Codigo.ToString(), cnpjEc, cnpjAutomacao, identSyveTix);
                }

                Util.AdicionaLog("winQrCode - Status: " + RetornoStatus.Status, null, false);
                emiteComprovante = RetornoStatus.Status == "APROVADO";
                if (exibePinPad)
                {
                    LimparTelaPinPad(mensagemPadrao);
                }
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action(Close));
                }
            }, token);
        }

        private void btCancelar_Click(object sender, EventArgs e)
        {
            Util.AdicionaLog("winQrCode - Cancelado pelo usuário", null, false);
            cancelado = true;
            if (exibePinPad)
            {
                LimparTelaPinPad(mensagemPadrao);
            }
            FecharJanela();
        }

        public void LimparTelaPinPad(string mensagem)
        {
            PinPad.LimparTela();
            PinPad.FecharPortaPinPad(mensagem);
        }

        public void FecharJanela()
        {
            tokenSource.Cancel();
            Close();
        }
    }
}
