using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Newtonsoft.Json;

namespace SyveTix.Classes
{
    public static partial class Util
    {
        private static readonly object objLockLog = new object();

        public static dtoConfiguracao Configuracoes;
        public static dtoLayout Layout;

        // Arquivo de layout das telas (configuracoes_layout_tela.ocx), definido pela winPrincipal.
        public static string sCaminhoArqConfig;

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

        // O HttpClient do Mono só aceita valores de cabeçalho em ASCII: fora dele, cada caractere vai como %XX dos seus bytes UTF-8.
        public static string CabecalhoAscii(string sValor)
        {
            if (sValor == null || sValor.All(c => c < 128))
                return sValor;

            return string.Concat(sValor.Select(c => c < 128 ? c.ToString() : Uri.EscapeDataString(c.ToString())));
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

        // Sem largura, centraliza nas 40 colunas do comprovante.
        public static string CenterString(string sTexto, int iLargura = 40)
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

        // Lê configuracoes.json, ao lado do programa, em Util.Configuracoes.
        public static bool CarregaConfiguracoes()
        {
            try
            {
                Configuracoes = FromJson<dtoConfiguracao>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "configuracoes.json")));
                return Configuracoes != null;
            }
            catch (Exception ex)
            {
                AdicionaLog("Erro ao carregar configuracoes.json: " + ex.Message, ex.StackTrace, false);
                return false;
            }
        }

        // Lê layout.json, ao lado do programa, em Util.Layout (usado quando não há o arquivo de sCaminhoArqConfig).
        public static bool CarregaLayout()
        {
            try
            {
                Layout = FromJson<dtoLayout>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "layout.json")));
                return Layout != null;
            }
            catch (Exception ex)
            {
                AdicionaLog("Erro ao carregar layout.json: " + ex.Message, ex.StackTrace, false);
                return false;
            }
        }

        // Aplica a cada controle da árvore o que o layout traz para o seu nome.
        public static void PercorreControles(Control.ControlCollection controles, LayoutNovo layout)
        {
            foreach (Control controle in controles)
            {
                type tipo = layout.arrTipos.FirstOrDefault(p => p.name == controle.Name);
                if (tipo != null)
                {
                    controle.Visible = tipo.Visible;
                    controle.SetBounds(tipo.Left, tipo.Top, tipo.Width, tipo.Height);
                    if (tipo.Text != null)
                        controle.Text = tipo.Text;
                    if (tipo.FontSize > 0)
                        controle.Font = new Font(controle.Font.FontFamily, tipo.FontSize, controle.Font.Style);
                    if (!string.IsNullOrEmpty(tipo.BackColor))
                        controle.BackColor = ColorTranslator.FromHtml(tipo.BackColor);
                    if (!string.IsNullOrEmpty(tipo.ForeColor))
                        controle.ForeColor = ColorTranslator.FromHtml(tipo.ForeColor);
                    if (!string.IsNullOrEmpty(tipo.pathImage))
                        controle.BackgroundImage = Image.FromFile(Path.Combine(Path.GetDirectoryName(sCaminhoArqConfig), tipo.pathImage));

                    PropertyInfo propAlinhamento = controle.GetType().GetProperty("TextAlign");
                    if (propAlinhamento != null && !string.IsNullOrEmpty(tipo.TextAlign))
                        propAlinhamento.SetValue(controle, Enum.Parse(propAlinhamento.PropertyType, tipo.TextAlign));
                }
                PercorreControles(controle.Controls, layout);
            }
        }

        // "1.234,56" com as casas pedidas, como o campo de valor mostra.
        public static string DecimalToString(decimal dValor, int iCasasDecimais)
        {
            return dValor.ToString("N" + iCasasDecimais);
        }

        public static string FormataMoeda(decimal dValor)
        {
            return DecimalToString(dValor, 2);
        }

        // Só os dígitos do texto ("1.234,56" -> 123456), divididos por 10^iCasasDecimais.
        public static decimal getValorSemMascara(string sValor, int iCasasDecimais = 0)
        {
            return ToDecimalDef(SoNumeros(sValor), 0) / (decimal)Math.Pow(10, iCasasDecimais);
        }

        // "dd/MM/yyyy" e "HH:mm:ss" -> "yyyy-MM-ddTHH:mm:ss", para a consulta da API POS.
        public static string ConverteDataHora(string sData, string sHora)
        {
            return DateTime.ParseExact(sData + " " + sHora, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture).ToString("yyyy-MM-ddTHH:mm:ss");
        }

        // Menu do modo sem tela ("indice,texto" separados por "|"); o Indice já vem como "n,n".
        public static string ConverterTrnMenu(List<RelTransacaoPOS> lstTransacoes)
        {
            return string.Join("|", lstTransacoes.Select(p => p.Indice + "-" + p.Bandeira + " " + p.Parcela + "X " + p.DataHora + (p.Impresso ? " IMPRESSO" : "")));
        }

        public static string BytesToString(byte[] arrBytes)
        {
            return string.Concat(arrBytes.Select(b => b.ToString("x2")));
        }

        // Versão do arquivo ("" se não houver); com blnComNome, "Nome: versão" (como "SyveTix: 1.0.0.0").
        public static string GetFileVersion(string sArquivo, bool blnComNome = false)
        {
            try
            {
                string sVersao = FileVersionInfo.GetVersionInfo(sArquivo).FileVersion ?? "";
                return blnComNome ? Path.GetFileNameWithoutExtension(sArquivo) + ": " + sVersao : sVersao;
            }
            catch (Exception ex)
            {
                AdicionaLog("Erro ao obter a versão de " + sArquivo + ": " + ex.Message, null, false);
                return "";
            }
        }

        public static string GetVersaoAssembly()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }

        // Primeira placa de rede ativa, fora a de loopback, com endereço IPv4.
        private static NetworkInterface RetornaPlacaRede()
        {
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(p => p.OperationalStatus == OperationalStatus.Up
                && p.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && p.GetIPProperties().UnicastAddresses.Any(e => e.Address.AddressFamily == AddressFamily.InterNetwork));
        }

        // IPv4 da placa de rede ativa; "0.0.0.0" sem rede.
        public static string GetLocalIPAddress()
        {
            NetworkInterface placa = RetornaPlacaRede();
            if (placa == null)
                return IPAddress.Any.ToString();

            return placa.GetIPProperties().UnicastAddresses.First(e => e.Address.AddressFamily == AddressFamily.InterNetwork).Address.ToString();
        }

        // MAC da mesma placa ("02FC00000001"); "" sem rede.
        public static string GetEnderecoMAC()
        {
            NetworkInterface placa = RetornaPlacaRede();
            return placa == null ? "" : placa.GetPhysicalAddress().ToString();
        }

        // Pasta do Windows, onde fica o dpos.ini ("C:\Windows\"); sem Windows (Mono no Linux), a pasta do programa.
        public static string RetornaDiscoLocalWindows()
        {
            string sPasta = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            return string.IsNullOrEmpty(sPasta) ? AppDomain.CurrentDomain.BaseDirectory : sPasta + Path.DirectorySeparatorChar;
        }

        public static string RetornaURLOnline()
        {
            return MelnovoApi.urlApi + "Servicos/";
        }

        // CNPJ da adquirente pelo nome (em maiúsculas) que a API POS devolve; "" se não for conhecida.
        public static string RetornaCnpjAutorizadora(string sAdquirente)
        {
            switch (sAdquirente)
            {
                case "CIELO":
                    return "01027058000191";
                case "REDE":
                case "REDECARD":
                    return "01425787000104";
                case "GETNET":
                    return "10440482000154";
                case "STONE":
                    return "16501555000157";
                case "PAGSEGURO":
                    return "08561701000101";
                case "VERO":
                case "BANRISUL":
                    return "92934215000106";
                case "MERCADO PAGO":
                    return "10573521000191";
                default:
                    return "";
            }
        }

        // Apaga a identificação do PDV (InitializedSyveTix.dat e os *_infos.dat), que é refeita na próxima execução.
        public static void LimparDadosPdv()
        {
            try
            {
                string sPasta = AppDomain.CurrentDomain.BaseDirectory;
                foreach (string sArquivo in Directory.GetFiles(sPasta, "*_infos.dat").Concat(new[] { Path.Combine(sPasta, "InitializedSyveTix.dat") }))
                {
                    File.Delete(sArquivo);
                    AdicionaLog("Excluído: " + sArquivo, null, false);
                }
            }
            catch (Exception ex)
            {
                AdicionaLog("Erro ao limpar os dados do PDV: " + ex.Message, ex.StackTrace, false);
            }
        }

        // Troca, no arquivo, as linhas que começam com sInicio por sNovaLinha.
        public static void SubstituirLinha(string sArquivo, string sInicio, string sNovaLinha)
        {
            File.WriteAllLines(sArquivo, File.ReadAllLines(sArquivo).Select(l => l.StartsWith(sInicio) ? sNovaLinha : l).ToArray());
        }

        // Nomes das propriedades do objeto que estão nulas ou com texto vazio.
        public static List<string> ObterNomesDeVariaveisVaziasOuNulas(object obj)
        {
            return obj.GetType().GetProperties()
                .Where(p => p.GetValue(obj) == null || p.GetValue(obj) is string s && s.Length == 0)
                .Select(p => p.Name)
                .ToList();
        }
    }
}
