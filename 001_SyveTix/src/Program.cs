using System;
using System.Windows.Forms;
using SyveTix.Telas;

namespace SyveTix
{
    static class Program
    {
        /// <summary>
        /// Recebe a string de parâmetros da aplicação chamadora (campos separados por '¬').
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            winPrincipal frmPrincipal = new winPrincipal(string.Join(" ", args));
            if (frmPrincipal.blnMatarExecucaoSemExibicao)
                return;

            if (frmPrincipal.objParametro.IsModoEscondido)
            {
                frmPrincipal.IniciaOperacao();
                Application.Run();
            }
            else
            {
                frmPrincipal.Shown += (sender, e) => frmPrincipal.IniciaOperacao();
                Application.Run(frmPrincipal);
            }
        }
    }
}
