using System.Drawing;
using System.IO;
using System.Reflection;

namespace SyveTix
{
    internal static class Resource
    {
        public static Icon Icone
        {
            get
            {
                using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SyveTix.Recursos.Icone.ico"))
                {
                    return new Icon(stream);
                }
            }
        }
    }
}
