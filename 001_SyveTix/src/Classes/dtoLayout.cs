/*
 * Branding values for the interface: product name, footer message, support contacts and four
 * colours.
 */
using System.Drawing;

namespace SyveTix.Classes
{
    public class dtoLayout
    {
        public string NOMESOLUCAOTEF { get; set; }
        public string MENSAGEMRODAPE { get; set; }

        public Color COR_BOTAO { get; set; }
        public Color COR_FONTE_BOTAO { get; set; }
        public Color COR_FONTE_RODAPE { get; set; }
        public Color COR_FONTE_CABECALHO { get; set; }

        public string FONE_SUPORTE { get; set; }
        public string FONE_FINANCEIRO { get; set; }
        public string EMAIL_SUPORTE { get; set; }

        /// <summary>
        /// Text fields start empty and colours start with defaults: transparent buttons, black
        /// button text, and white footer and header text. This lets a new instance be used before
        /// it is filled in.
        /// </summary>
        public dtoLayout()
        {
            NOMESOLUCAOTEF = string.Empty;
            MENSAGEMRODAPE = string.Empty;
            
            COR_BOTAO = Color.Transparent;
            COR_FONTE_BOTAO = Color.Black;
            COR_FONTE_RODAPE = Color.White;
            COR_FONTE_CABECALHO = Color.White;

            FONE_SUPORTE = string.Empty;
            FONE_FINANCEIRO = string.Empty;
            EMAIL_SUPORTE = string.Empty;
        }
    }
}
