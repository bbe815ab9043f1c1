/*
 * Prints a one-page payment slip with a QR code on a named printer. The constructor stores the
 * slip data. Imprimir then creates a PrintDocument and prints, and its PrintPage handler builds
 * the text lines, shrinks the QR image to 230x230 and draws everything at fixed vertical
 * positions. All of those positions are pushed down by 10 units for each line the wrapped company
 * name takes. When the IsMelnovoPay flag is set, an extra note is drawn below the date.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using Brush = System.Drawing.Brush;
using Point = System.Drawing.Point;

namespace SyveTix.Classes
{
    class Impressao
    {
        private string NomeImpressora;
        private string Razao;
        private string Cnpj;
        private string QrCode;
        private string Valor;
        private Bitmap ImgQrCode;
        private bool IsMelnovoPay = false;

        public Impressao(string Razao, string Cnpj, string QrCode, Bitmap ImgQrCode, string NomeImpressora, string Valor, bool IsMelnovoPay = false)
        {
            this.Razao = Razao;
            this.Cnpj = Cnpj;
            this.QrCode = QrCode;
            this.ImgQrCode = ImgQrCode;
            this.NomeImpressora = NomeImpressora;
            this.Valor = Valor;
            this.IsMelnovoPay = IsMelnovoPay;
        }

        public void Imprimir()
        {
            using (var printDocument = new PrintDocument())
            {
                printDocument.PrintPage += new PrintPageEventHandler(printDocument_PrintPage);
                // The printer name must be set before Print; HasMorePages is never set in the
                // handler, so a single page is printed.
                printDocument.PrinterSettings.PrinterName = NomeImpressora;
                printDocument.Print();
            }
        }

        private void printDocument_PrintPage(object sender, PrintPageEventArgs e)
        {
            var doc = sender as PrintDocument;

            var cnpj = Util.CenterString(Util.FormataCnpj(Cnpj), 60);
            var linha1 = Util.CenterString("VALOR DA TRANSAÇÃO: R$ " + Valor, 60);
            var linha2 = Util.CenterString("Faça a leitura do QRCode", 60) + "\n" + Util.CenterString("para autorizar o pagamento", 60);

            var data = Util.CenterString(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss"), 60);
            var mpOuro = Util.CenterString("Obs.: Em seu extrato bancário constará", 60) + "\n" + Util.CenterString("Melnovo Pay", 60);

            // The resized copy is disposed at the end of this handler, while the original
            // ImgQrCode belongs to the caller and is left alone.
            var ImgQrCodeReduzida = ResizeBitmap(ImgQrCode, 230, 230);

            // The company name is wrapped at 30 characters, and each piece is centred in 50 and
            // ends with a newline, so the count gives the height of the title block.
            List<string> listTitulo = Util.WordWrap(Razao, 30);
            string multLinhasTitulo = string.Empty;
            int qtdLinhasRazao = 0;
            foreach (var linha in listTitulo)
            {
                multLinhasTitulo += Util.CenterString(linha, 50);
                multLinhasTitulo += '\n';
                qtdLinhasRazao += 1;
            }

            // Vertical shift for everything on the slip: for example, a name wrapped into 2 lines
            // moves every element down by 20 units, including the title itself.
            int Plus = 10 * qtdLinhasRazao;

            // If the sender is not a PrintDocument nothing is drawn, but the resized bitmap is
            // still disposed below.
            if (doc != null)
            {
                using (var fonteDefault = new Font("Arial", 9, FontStyle.Bold))
                {
                    using (var fonteCnpj = new Font("Arial", 8, FontStyle.Bold))
                    {
                        using (var brush = new SolidBrush(System.Drawing.Color.Black))
                        {
                            e.Graphics.DrawString(multLinhasTitulo, fonteDefault, brush, new Point(0, 10 + Plus));
                            e.Graphics.DrawString(cnpj, fonteCnpj, brush, new Point(0, 38 + Plus));
                            e.Graphics.DrawString(linha1, fonteCnpj, brush, new Point(0, 58 + Plus));
                            // The 230-unit-tall image placed at 82+Plus ends at 312+Plus, so the
                            // instruction text at 325+Plus sits just below it.
                            e.Graphics.DrawImage(ImgQrCodeReduzida, new Point(20, 82 + Plus));
                            e.Graphics.DrawString(linha2, fonteCnpj, brush, new Point(5, 325 + Plus));
                            e.Graphics.DrawString(data, fonteCnpj, brush, new Point(8, 365 + Plus));
                            // The statement note is drawn only when the IsMelnovoPay flag is set,
                            // below the timestamp at 365+Plus.
                            if (IsMelnovoPay)
                                e.Graphics.DrawString(mpOuro + "\n\n\t\t   ", fonteCnpj, brush, new Point(0, 385 + Plus));
                        }
                    }
                }
            }
            ImgQrCodeReduzida.Dispose();
        }
        /// <summary>
        /// Stretches the source to exactly width by height without keeping its aspect ratio; the
        /// caller owns the returned bitmap and must dispose it.
        /// </summary>
        public Bitmap ResizeBitmap(Bitmap bmp, int width, int height)
        {
            Bitmap result = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(result))
                g.DrawImage(bmp, 0, 0, width, height);
            return result;
        }

    }
}
