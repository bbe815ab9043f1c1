using System.Drawing;
using System.Windows.Forms;

namespace SyveTix.Telas
{
    public class winMessageBox : Form
    {
        public winMessageBox(enTipoMessageBox tipo, string mensagem)
        {
            InicializaComponentes(tipo, mensagem);
        }

        private void InicializaComponentes(enTipoMessageBox tipo, string mensagem)
        {
            Label lbMensagem = new Label();
            lbMensagem.Text = mensagem;
            lbMensagem.Dock = DockStyle.Fill;
            lbMensagem.TextAlign = ContentAlignment.MiddleCenter;
            lbMensagem.Padding = new Padding(10);

            FlowLayoutPanel pnBotoes = new FlowLayoutPanel();
            pnBotoes.Dock = DockStyle.Bottom;
            pnBotoes.FlowDirection = FlowDirection.RightToLeft;
            pnBotoes.Height = 40;

            if (tipo == enTipoMessageBox.Pergunta)
            {
                Button btNao = CriaBotao("Não", DialogResult.No);
                Button btSim = CriaBotao("Sim", DialogResult.Yes);
                pnBotoes.Controls.Add(btNao);
                pnBotoes.Controls.Add(btSim);
                AcceptButton = btSim;
                CancelButton = btNao;
            }
            else
            {
                Button btOk = CriaBotao("OK", DialogResult.OK);
                pnBotoes.Controls.Add(btOk);
                AcceptButton = btOk;
                CancelButton = btOk;
            }

            Controls.Add(lbMensagem);
            Controls.Add(pnBotoes);
            Text = "SyveTix";
            ClientSize = new Size(400, 160);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MaximizeBox = false;
            MinimizeBox = false;
        }

        private Button CriaBotao(string texto, DialogResult resultado)
        {
            Button botao = new Button();
            botao.Text = texto;
            botao.DialogResult = resultado;
            return botao;
        }
    }
}
