using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace SyveTix.Classes
{
    public static partial class Util
    {
        private static readonly object objLockLog = new object();

        [DllImport("msvcrt", CallingConvention = CallingConvention.Cdecl)]
        private static extern int _fpreset();

        // Grava a mensagem (e o rastreamento de pilha, quando houver) no log diário ao lado do programa.
        public static void AdicionaLog(string sMensagem, string sStackTrace = null, bool blnMostraTelaLog = false, bool blnEscreverLogEmDisco = true, bool logaTXT = false)
        {
            string sLinha = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " - " + sMensagem + (string.IsNullOrEmpty(sStackTrace) ? "" : Environment.NewLine + sStackTrace);

            if (blnMostraTelaLog)
                Console.WriteLine(sLinha);

            if (!blnEscreverLogEmDisco && !logaTXT)
                return;

            try
            {
                string sPasta = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Log");
                lock (objLockLog)
                {
                    Directory.CreateDirectory(sPasta);
                    File.AppendAllText(Path.Combine(sPasta, "SyveTix_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), sLinha + Environment.NewLine);
                }
            }
            catch (Exception)
            {
            }
        }

        public static int ToIntDef(string sValor, int iPadrao)
        {
            int iRetorno;
            return int.TryParse(sValor, out iRetorno) ? iRetorno : iPadrao;
        }

        public static decimal ToDecimalDef(string sValor, decimal dPadrao)
        {
            decimal dRetorno;
            return decimal.TryParse(sValor, out dRetorno) ? dRetorno : dPadrao;
        }

        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(string sJson)
        {
            return JsonConvert.DeserializeObject<T>(sJson);
        }

        public static T ConverteJSonParaObject<T>(string sJson)
        {
            return FromJson<T>(sJson);
        }

        public static string SoNumeros(string sTexto)
        {
            return new string((sTexto ?? "").Where(char.IsDigit).ToArray());
        }

        public static string CenterString(string sTexto, int iLargura)
        {
            sTexto = sTexto ?? "";
            if (sTexto.Length >= iLargura)
                return sTexto;

            int iEsquerda = (iLargura - sTexto.Length) / 2;
            return sTexto.PadLeft(iEsquerda + sTexto.Length).PadRight(iLargura);
        }

        // Quebra o texto em linhas de até iLargura caracteres, sem partir palavras que caibam numa linha.
        public static List<string> WordWrap(string sTexto, int iLargura)
        {
            List<string> lstLinhas = new List<string>();
            string sLinha = "";

            foreach (string sPalavra in (sTexto ?? "").Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (sLinha.Length > 0 && sLinha.Length + 1 + sPalavra.Length > iLargura)
                {
                    lstLinhas.Add(sLinha);
                    sLinha = "";
                }
                sLinha = sLinha.Length == 0 ? sPalavra : sLinha + " " + sPalavra;
            }

            if (sLinha.Length > 0)
                lstLinhas.Add(sLinha);

            return lstLinhas;
        }

        public static string FormataCnpj(string sCnpj)
        {
            string sNumeros = SoNumeros(sCnpj);
            if (sNumeros.Length != 14)
                return sCnpj;

            return Convert.ToUInt64(sNumeros).ToString(@"00\.000\.000\/0000\-00");
        }

        public static void ExtractZip(string sArquivoZip, string sDestino)
        {
            using (ZipArchive zip = ZipFile.OpenRead(sArquivoZip))
            {
                foreach (ZipArchiveEntry entrada in zip.Entries)
                {
                    string sCaminho = Path.Combine(sDestino, entrada.FullName);
                    if (string.IsNullOrEmpty(entrada.Name))
                    {
                        Directory.CreateDirectory(sCaminho);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(sCaminho));
                    entrada.ExtractToFile(sCaminho, true);
                }
            }
        }

        // Código de resposta da API POS no formato de dois dígitos do TEF ("0" -> "00").
        public static string ConverteCodigoResposta(string sCodigo)
        {
            int iCodigo;
            if (int.TryParse(sCodigo, out iCodigo))
                return iCodigo.ToString("00");

            return sCodigo ?? "";
        }

        // Restaura a unidade de ponto flutuante depois das chamadas à biblioteca nativa.
        public static void ResetFloatingPoint()
        {
            try
            {
                _fpreset();
            }
            catch (DllNotFoundException)
            {
            }
            catch (EntryPointNotFoundException)
            {
            }
        }
    }
}
