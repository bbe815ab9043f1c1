/*
 * Downloads a zip from a configured URL into the application directory, extracts it there, and
 * reports the outcome through marker files on disk. DownloadEmail starts an asynchronous WebClient
 * download and then waits until the completion handler creates either fimDownload.dat for success
 * or errDownload.dat for failure. It deletes whichever marker it finds, so the next call waits for
 * a fresh one. The two methods share these paths only by building them from the same base
 * directory, so any change to a name must be made in both. Progress events only write to the
 * console.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Net;

namespace SyveTix.Classes
{
    public static class Download
    {
        /// <summary>
        /// AppSettings returns null for a missing key, so the literal URL is used only when
        /// Download.UrlEmail is absent from the configuration.
        /// </summary>
        public static string UrlEmail = System.Configuration.ConfigurationManager.AppSettings["Download.UrlEmail"] ?? "https://downloads.tefprovider.example/sistema/email.zip";

        public static bool DownloadEmail()
        {
            //variaveis
            string Local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "email.zip");
            // These marker names must match the ones DownloadEmailConcluido creates, because they
            // are the only signal passed back to this method.
            string fim = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fimDownload.dat");
            string err = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errDownload.dat");
            

            try
            {
                var webclient = new WebClient();
                // Handlers are attached before the download starts so that no completion or
                // progress event is missed.
                webclient.DownloadFileCompleted += new AsyncCompletedEventHandler(DownloadEmailConcluido);
                webclient.DownloadProgressChanged += new DownloadProgressChangedEventHandler(DownloadProgresso);
                // DownloadFileAsync returns at once, and the result arrives in
                // DownloadEmailConcluido on another thread, which is why the polling loop below is
                // needed.
                webclient.DownloadFileAsync(new Uri(UrlEmail), Local);
                
            }
            catch (Exception ex)
            {
                // A failure to start, such as new Uri throwing on a malformed URL, returns false
                // without waiting for any marker.
                Util.AdicionaLog("Erro: " + ex.Message);
                return false;
            }
            
            // Checks the disk repeatedly. The only way out is one of the two markers appearing.
            while (File.Exists(fim) == false && File.Exists(err) == false)
            {
                Console.WriteLine("Baixando....");
            }

            // The error marker takes precedence: if it exists, the result is false whether or not
            // the success marker also exists.
            if (File.Exists(err))
            {
                Util.AdicionaLog("Erro no Download do Email.exe!!!", null);
                Util.AdicionaLog("Excluindo arquivo: errDownload.dat");
                File.Delete(err);
                return false;
            }
            else
            {
                // Removing the success marker keeps a later call from returning before its own
                // download has finished.
                if (File.Exists(fim))
                {
                    Util.AdicionaLog("Excluindo arquivo: fimDownload.dat");
                    File.Delete(fim);
                }
            }
            return true;
        }

        private static void DownloadEmailConcluido(Object sender, AsyncCompletedEventArgs e)
        {
            string Local = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "email.zip");
            string fim = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fimDownload.dat");
            string err = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "errDownload.dat");

            try
            {
                // A cancelled or failed transfer creates the error marker, so the waiting loop in
                // DownloadEmail ends with false.
                if (e.Cancelled || e.Error != null)
                {
                    Util.AdicionaLog(e.Cancelled ? "Download do Arquivo Cancelado!" : "Erro no Download do Arquivo!");
                    if (e.Error != null)
                    {
                        Util.AdicionaLog(e.Error.ToString());
                    }
                    File.Create(err).Close();
                    return;
                }

                if (File.Exists(Local))
                {
                    Util.AdicionaLog("Extrair " + Local);
                    Util.ExtractZip(Local, AppDomain.CurrentDomain.BaseDirectory);

                    File.Delete(Local);
                    Util.AdicionaLog("Email.exe baixado, arquivo zip excluido");

                    // The success marker is created last, after extraction and deletion of the
                    // zip, so DownloadEmail returns true only once the extracted files are in
                    // place.
                    File.Create(fim).Close();
                }
            }
            catch (Exception exc)
            {
                // Any exception during extraction or file handling also produces the error marker,
                // so the waiting loop still ends.
                Util.AdicionaLog("ERRO DOWNLOAD - " + exc.Message, exc.StackTrace, true);
                File.Create(err).Close();
            }
        }

        /// <summary>
        /// Writes a "[MSG]#" line for each progress event; for example, 42 percent gives
        /// "[MSG]#BAIXANDO ARQUIVOS, 42 % COMPLETO...". Exceptions from writing are caught and
        /// printed.
        /// </summary>
        public static void DownloadProgresso(object sender, DownloadProgressChangedEventArgs e)
        {

            try
            {
                string Msg = string.Format("BAIXANDO ARQUIVOS, {0} % COMPLETO...", e.ProgressPercentage);
                Console.WriteLine("[MSG]#" + Msg);
            }
            catch (IOException exc)
            {
                Console.WriteLine(exc.Message);
            }
            catch (Exception exc)
            {
                Console.WriteLine(exc.Message);
            }
        }
    }
}
