/*
 * Saves and loads a screen layout as XML: a list of type entries, each holding a control's
 * position, size, colours, text and visibility. Exportar writes the whole object with
 * XmlSerializer. Importar loads a file, takes the first element whose tag is the given screen
 * name, renames that tag to LayoutNovo so the serializer accepts it, and deserializes it. Both
 * methods report failure through their return value, false or null, instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

namespace SyveTix.Classes
{
    public class LayoutNovo
    {
        /// <summary>
        /// XmlSerializer writes this as an arrTipos element holding one "type" element per entry,
        /// which is the shape Importar expects back.
        /// </summary>
        public List<type> arrTipos { get; set; }

        public LayoutNovo()
        {
            arrTipos = new List<type>();
        }

        public bool Exportar(string caminho)
        {
            try
            {
                // FileMode.Create overwrites an existing file, so the export replaces it entirely.
                using (FileStream oStream = new FileStream(caminho, FileMode.Create))
                {
                    XmlSerializer oSerializer = new XmlSerializer(typeof(LayoutNovo));

                    oSerializer.Serialize(oStream, this);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static LayoutNovo Importar(string caminho, string sNomeTela)
        {
            try
            {
                var doc = new XmlDocument();
                // With no resolver, Load does not fetch external resources such as DTDs referenced
                // by the file.
                doc.XmlResolver = null;
                doc.Load(caminho);

                XmlNodeList elemList = doc.GetElementsByTagName(sNomeTela);

                if (elemList == null || elemList.Count == 0)
                    return null;

                var sExportTelas = elemList[0].OuterXml;
                // The serializer expects LayoutNovo as the root, so a text replace renames the
                // chosen element's tags; for example, <TelaVenda ...>...</TelaVenda> becomes
                // <LayoutNovo ...>...</LayoutNovo>.
                sExportTelas = sExportTelas.Replace("<" + sNomeTela, "<LayoutNovo").Replace("</" + sNomeTela + ">", "</LayoutNovo>");
                MemoryStream ms = new MemoryStream(Encoding.UTF8.GetBytes(sExportTelas));
                ms.Position = 0;

                XmlSerializer deserializer = new XmlSerializer(typeof(LayoutNovo));
                return ((LayoutNovo)deserializer.Deserialize(ms));

            }
            catch (Exception)
            {
                // Malformed XML, unreadable files and content that does not match the class all
                // give null, the same as a missing screen element.
                return null;
            }
        }
    }

    public class type
    {
        /// <summary>
        /// controle is written as the attribute "name", while the name property below becomes a
        /// child element &lt;name&gt;, so the two do not collide.
        /// </summary>
        [XmlAttribute("name")]
        public string controle { get; set; }
        public string name { get; set; }
        public string pathImage { get; set; }
        public bool Visible { get; set; }
        public string Text { get; set; }
        public int FontSize { get; set; }

        public int Top { get; set; }
        public int Left { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
        public string BackColor { get; set; }
        public string ForeColor { get; set; }
        public string TextAlign { get; set; }
    }
}
