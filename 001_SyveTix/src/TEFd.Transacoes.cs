/*
 * Wraps each entry point of a native payment library that is loaded at run time. Every public
 * method follows the same steps: load the library with CarregaDLL, resolve the export by name into
 * a shared static delegate field, build fixed-width text buffers from the arguments, call the
 * delegate, read the control number back from its buffer only when the call returns 0, and unload
 * the library unless bManterDLLCarregada is set. The native return code goes straight back to the
 * caller, and 11 is returned when loading fails. ApagaTabelasPinPad also deletes local data files
 * before asking the library to clear the pin pad's tables.
 */
namespace SyveTix
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Text;
    using SyveTix.Classes;

    public static partial class TEFd
    {
        /// <summary>
        /// Returns true only when the native ApagaTabelasPinPad call returns 0; a load failure
        /// returns false before any file is touched.
        /// </summary>
        public static bool ApagaTabelasPinPad(string sPorta)
        {
            Util.AdicionaLog("Apaga Tabelas PinPad - Porta: " + sPorta, null, true, false);
            Util.AdicionaLog("Apaga Tabelas PinPad", null, true, false);
            bool bRetorno = false;
            // Runs before the load attempt, so it takes effect even when CarregaDLL fails and the
            // method returns early.
            setSemTelas(true);
            if (!CarregaDLL())
            {
                return bRetorno;
            }
            // Only the top level of the application's base directory is scanned; subfolders keep
            // their .dat and .old files.
            foreach (FileInfo info in GetFiles(AppDomain.CurrentDomain.BaseDirectory ?? "", new string[] { ".dat", ".old" }))
            {
                try
                {
                    // The match is a case-sensitive substring test on the full path, so any file
                    // whose path contains one of these names is kept; for example "precheck.dat"
                    // survives because its path contains "check.dat".
                    if (!info.FullName.Contains("InitializedSyveTix.dat") && !info.FullName.Contains("check.dat"))
                    {
                        // Clearing attributes first lets read-only or hidden files be deleted. A
                        // failure on one file is logged by the catch below and the loop moves on
                        // to the next file.
                        info.Attributes = FileAttributes.Normal;
                        File.Delete(info.FullName);
                        Util.AdicionaLog("Deletando: " + info.FullName, null, true, false);
                    }
                }
                catch (Exception exception)
                {
                    Util.AdicionaLog("ERRO:" + exception.Message, null, true, false);
                }
            }
            // The five fixed file paths are logged before the deletes below run, so the log lists
            // them even when some of them do not exist.
            Util.AdicionaLog(AppDomain.CurrentDomain.BaseDirectory + "syvetixados.ini", null, true, false);
            Util.AdicionaLog(AppDomain.CurrentDomain.BaseDirectory + "syvetixtef5.ini", null, true, false);
            Util.AdicionaLog(AppDomain.CurrentDomain.BaseDirectory + "dposlocal.ini", null, true, false);
            Util.AdicionaLog(AppDomain.CurrentDomain.BaseDirectory + "tabRedecarddump.txt", null, true, false);
            Util.AdicionaLog(AppDomain.CurrentDomain.BaseDirectory + "tabvisadump.txt", null, true, false);
            // File.Delete does not throw when a file is missing, but these deletes sit outside any
            // try block, so an IO error here, such as a locked file, propagates out before the pin
            // pad call is made.
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "syvetixados.ini");
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "syvetixtef5.ini");
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "dposlocal.ini");
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "tabRedecarddump.txt");
            File.Delete(AppDomain.CurrentDomain.BaseDirectory + "tabvisadump.txt");
            // The delegate is resolved again on every call because the library may have been
            // unloaded at the end of the previous call.
            dllApagaTabelasPinpad = (TEFd._ApagaTabelasPinPad)GetDelegateFromDLL("ApagaTabelasPinPad", typeof(TEFd._ApagaTabelasPinPad));
            // The port is left-padded with zeros to at least two characters, so "1" becomes "01"
            // and "10" stays "10"; longer strings are passed unchanged.
            StringBuilder sPortaDPOS = new StringBuilder(sPorta.PadLeft(2, '0'));
            Util.AdicionaLog(string.Format("*** Porta ***: {0}", sPortaDPOS), null, true, false);
            // The native return code decides the result: 0 gives true, any other value gives
            // false, and the code is logged after the unload step.
            int iRetorno = dllApagaTabelasPinpad(sPortaDPOS);
            if (iRetorno == 0)
            {
                bRetorno = true;
            }
            // When bManterDLLCarregada is true the library stays loaded for the next call;
            // otherwise it is released here on both the success and the failure path.
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            Util.AdicionaLog(string.Format("Retorno: {0}", iRetorno), null, true, false);
            return bRetorno;
        }

        /// <summary>
        /// Collects the files in one directory, excluding subdirectories, whose extension exactly
        /// matches one of the given extensions, in the order of the extensions. If an extension is
        /// listed twice, its files are added twice.
        /// </summary>
        private static List<FileInfo> GetFiles(string path, params string[] extensions)
        {
            List<FileInfo> lstArquivos = new List<FileInfo>();
            foreach (string ext in extensions)
            {
                // A pattern such as "*.dat" can also match longer extensions like ".datx" on
                // Windows, so the Where filter keeps only files whose Extension equals ext,
                // ignoring case.
                lstArquivos.AddRange(new DirectoryInfo(path).GetFiles("*" + ext).Where(delegate (FileInfo p) {
                    return p.Extension.Equals(ext, StringComparison.CurrentCultureIgnoreCase);
                }));
            }
            return lstArquivos;
        }

        /// <summary>
        /// Returns 11 if loading fails, otherwise the native code. The control number is 0 unless
        /// the call returned 0.
        /// </summary>
        public static int TransacaoCancelamentoCelular(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCancelamentoCelular = (TEFd._TransacaoCancelamentoCelular)GetDelegateFromDLL("TransacaoCancelamentoCelular", typeof(TEFd._TransacaoCancelamentoCelular));
            // Seven-character buffer that the native call may fill with the control number. It is
            // parsed only on success, so "0001234" gives 1234, and text that does not parse gives
            // the fallback 0.
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoCancelamentoCelular(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            // Unloading after the parse is harmless because the buffer is a managed StringBuilder
            // that keeps its contents.
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Like the other cancellations, but it also passes the transaction value, formatted by
        /// FormataValorDPOS with width 12 and false as the last argument.
        /// </summary>
        public static int TransacaoCancelamentoGarantiaCheque(decimal dValorTransacao, out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCancelamentoGarantiaCheque = (TEFd._TransacaoCancelamentoGarantiaCheque)GetDelegateFromDLL("TransacaoCancelamentoGarantiaCheque", typeof(TEFd._TransacaoCancelamentoGarantiaCheque));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoCancelamentoGarantiaCheque(sValorTransacaoDPOS, iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Takes no amount or receipt number; only the control-number buffer crosses into the
        /// library.
        /// </summary>
        public static int TransacaoCancelamentoPagamento(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCancelamentoPagamento = (TEFd._TransacaoCancelamentoPagamento)GetDelegateFromDLL("TransacaoCancelamentoPagamento", typeof(TEFd._TransacaoCancelamentoPagamento));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoCancelamentoPagamento(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Returns the native code unchanged; the control number is filled only when that code is
        /// 0.
        /// </summary>
        public static int EstornoPreAutorizacaoRedecard(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllEstornoPreAutorizacaoRedecard = (TEFd._EstornoPreAutorizacaoRedecard)GetDelegateFromDLL("EstornoPreAutorizacaoRedecard", typeof(TEFd._EstornoPreAutorizacaoRedecard));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllEstornoPreAutorizacaoRedecard(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Returns 11 if loading fails. On a 0 return the seven-digit buffer is parsed into
        /// iNumeroControle.
        /// </summary>
        public static int TransacaoConfirmacaoPreAutorizacao(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoConfirmacaoPreAutorizacao = (TEFd._TransacaoConfirmacaoPreAutorizacao)GetDelegateFromDLL("TransacaoConfirmacaoPreAutorizacao", typeof(TEFd._TransacaoConfirmacaoPreAutorizacao));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoConfirmacaoPreAutorizacao(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Calls the library export named TransacaoCancelamentoPreAutorizacaoPBM, not one named
        /// after this method.
        /// </summary>
        public static int TransacaoCancelamentoPreAutorizacao(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            // The buffer is seeded with iNumeroControle formatted as seven digits; since it was
            // just set to 0, this yields "0000000".
            StringBuilder iNumeroControleDPOS = new StringBuilder();
            iNumeroControleDPOS.AppendFormat("{0:D7}", iNumeroControle);
            dllTransacaoCancelamentoPreAutorizacaoPBM = (TEFd._TransacaoCancelamentoPreAutorizacaoPBM)GetDelegateFromDLL("TransacaoCancelamentoPreAutorizacaoPBM", typeof(TEFd._TransacaoCancelamentoPreAutorizacaoPBM));
            int iRetorno = dllTransacaoCancelamentoPreAutorizacaoPBM(iNumeroControleDPOS);
            // Here the library is unloaded before the parse. The order does not matter because the
            // buffer is managed memory.
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            return iRetorno;
        }

        /// <summary>
        /// Full payment cancellation. The receipt number, NSU, change permission and reserved text
        /// are all converted to fixed-width text before the single native call.
        /// </summary>
        public static int TransacaoCancelamentoPagamentoCompleta(decimal dValorTransacao, long iNumeroCupom, int iNsu, out int iNumeroControle, bool bPermiteAlteracao, string sReservado)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCancelamentoPagamentoCompleta = (TEFd._TransacaoCancelamentoPagamentoCompleta)GetDelegateFromDLL("TransacaoCancelamentoPagamentoCompleta", typeof(TEFd._TransacaoCancelamentoPagamentoCompleta));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            // The receipt number is padded to at least six digits (42 becomes "000042"); values
            // above 999999 produce more digits rather than being cut.
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            // The control buffer is seeded from the NSU as six digits plus a trailing "0", so NSU
            // 1234 gives "0012340". On success the buffer is read back as the new control number.
            StringBuilder iNumeroControleDPOS = new StringBuilder(string.Format("{0:d6}", iNsu) + "0");
            StringBuilder sPermiteAlteracaoDPOS = new StringBuilder(FormataSimNaoDPOS(bPermiteAlteracao));
            // The reserved text is left-aligned and padded with spaces to 158 characters; longer
            // text is not cut, null becomes 158 spaces, and ASCII encoding turns non-ASCII
            // characters into '?'.
            byte[] PtrReservado = Encoding.ASCII.GetBytes(string.Format("{0,-158}", sReservado).ToCharArray());
            int iRetorno = dllTransacaoCancelamentoPagamentoCompleta(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS, sPermiteAlteracaoDPOS, PtrReservado);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Installment query. The library is unloaded before the control number is parsed from the
        /// buffer.
        /// </summary>
        public static int TransacaoConsultaParcelas(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoConsultaParcelas = (TEFd._TransacaoConsultaParcelas)GetDelegateFromDLL("TransacaoConsultaParcelas", typeof(TEFd._TransacaoConsultaParcelas));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoConsultaParcelas(iNumeroControleDPOS);
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            return iRetorno;
        }

        /// <summary>
        /// Credit installment query; same load, call, parse and unload steps as the other
        /// single-buffer calls.
        /// </summary>
        public static int TransacaoConsultaParcelasCredito(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoConsultaParcelasCredito = (TEFd._TransacaoConsultaParcelasCredito)GetDelegateFromDLL("TransacaoConsultaParcelasCredito", typeof(TEFd._TransacaoConsultaParcelasCredito));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoConsultaParcelasCredito(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Mobile installment query; returns 11 on load failure, otherwise the native code.
        /// </summary>
        public static int TransacaoConsultaParcelasCelular(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoConsultaParcelasCelular = (TEFd._TransacaoConsultaParcelasCelular)GetDelegateFromDLL("TransacaoConsultaParcelasCelular", typeof(TEFd._TransacaoConsultaParcelasCelular));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoConsultaParcelasCelular(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Pre-authorization entry point whose control buffer starts eight characters long, one
        /// more than the other control buffers in this class.
        /// </summary>
        public static int TransacaoPreAutorizacao(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoPreAutorizacao = (TEFd._TransacaoPreAutorizacao)GetDelegateFromDLL("TransacaoPreAutorizacao", typeof(TEFd._TransacaoPreAutorizacao));
            StringBuilder iNumeroControleDPOS = new StringBuilder("00000000");
            int iRetorno = dllTransacaoPreAutorizacao(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Credit-card pre-authorization. The control number is parsed from the seven-digit buffer
        /// only on a 0 return.
        /// </summary>
        public static int TransacaoPreAutorizacaoCartaoCredito(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoPreAutorizacaoCartaoCredito = (TEFd._TransacaoPreAutorizacaoCartaoCredito)GetDelegateFromDLL("TransacaoPreAutorizacaoCartaoCredito", typeof(TEFd._TransacaoPreAutorizacaoCartaoCredito));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoPreAutorizacaoCartaoCredito(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Fleet-card pre-authorization; same steps as the credit variant, with a different export
        /// name.
        /// </summary>
        public static int TransacaoPreAutorizacaoCartaoFrota(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoPreAutorizacaoCartaoFrota = (TEFd._TransacaoPreAutorizacaoCartaoFrota)GetDelegateFromDLL("TransacaoPreAutorizacaoCartaoFrota", typeof(TEFd._TransacaoPreAutorizacaoCartaoFrota));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoPreAutorizacaoCartaoFrota(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Passes no arguments and returns the native code as is; there is no control number to
        /// read back.
        /// </summary>
        public static int TransacaoFuncaoEspecial()
        {
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoFuncaoEspecial = (TEFd._TransacaoFuncaoEspecial)GetDelegateFromDLL("TransacaoFuncaoEspecial", typeof(TEFd._TransacaoFuncaoEspecial));
            int iRetorno = dllTransacaoFuncaoEspecial();
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Statistics transaction; iNumeroControle stays 0 unless the library returns 0.
        /// </summary>
        public static int TransacaoEstatistica(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoEstatistica = (TEFd._TransacaoEstatistica)GetDelegateFromDLL("TransacaoEstatistica", typeof(TEFd._TransacaoEstatistica));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoEstatistica(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Sales summary transaction; it follows the same steps as TransacaoEstatistica.
        /// </summary>
        public static int TransacaoResumoVendas(out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoResumoVendas = (TEFd._TransacaoResumoVendas)GetDelegateFromDLL("TransacaoResumoVendas", typeof(TEFd._TransacaoResumoVendas));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoResumoVendas(iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// QR code payment. sReservado is sent to the library and, on success, replaced with the
        /// library's 158-byte reserved area.
        /// </summary>
        public static int TransacaoQRCode(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, ref string sReservado)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoQRCode = (TEFd._TransacaoQRCode)GetDelegateFromDLL("TransacaoQRCode", typeof(TEFd._TransacaoQRCode));
            StringBuilder sValorTransacao = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupom = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            // The byte array is the reserved area the native call receives. It is built from
            // sReservado padded to 158 characters, and anything the library writes into it is
            // visible here after the call.
            byte[] PtrReservado = Encoding.ASCII.GetBytes(string.Format("{0,-158}", sReservado).ToCharArray());
            int iRetorno = dllTransacaoQRCode(sValorTransacao, sNumeroCupom, iNumeroControleDPOS, PtrReservado);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
                // Every byte is decoded, so the returned string keeps trailing padding and has at
                // least 158 characters.
                sReservado = Encoding.ASCII.GetString(PtrReservado);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Credit card payment with amount and receipt number only. setSemTelas(true) runs first,
        /// even when loading then fails.
        /// </summary>
        public static int TransacaoCartaoCredito(decimal dValorTransacao, long iNumeroCupom, out int iNumeroControle)
        {
            setSemTelas(true);
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCartaoCredito = (TEFd._TransacaoCartaoCredito)GetDelegateFromDLL("TransacaoCartaoCredito", typeof(TEFd._TransacaoCartaoCredito));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            // This control buffer starts six characters long, where most others in this class use
            // seven. It is parsed the same way on success.
            StringBuilder iNumeroControleDPOS = new StringBuilder("000000");
            int iRetorno = dllTransacaoCartaoCredito(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS?.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Full credit transaction. Amounts use FormataValorDPOS width 12, the installment count
        /// uses two digits, and the reserved area round-trips through sReservado on success.
        /// </summary>
        public static int TransacaoCartaoCreditoCompleta(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, string sTipoOperacao, int iNumeroParcelas, decimal dValorParcela, decimal dValorTaxaServico, bool bPermiteAlteracao, ref string sReservado)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCartaoCreditoCompleta = (TEFd._TransacaoCartaoCreditoCompleta)GetDelegateFromDLL("TransacaoCartaoCreditoCompleta", typeof(TEFd._TransacaoCartaoCreditoCompleta));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            // sTipoOperacao is passed exactly as given, with no padding or width check.
            StringBuilder sTipoOperacaoDPOS = new StringBuilder(sTipoOperacao);
            // The installment count is padded to two digits (3 becomes "03"); counts of 100 or
            // more produce three digits.
            StringBuilder sNumeroParcelasDPOS = new StringBuilder(string.Format("{0:d2}", iNumeroParcelas));
            StringBuilder sValorParcelaDPOS = new StringBuilder(FormataValorDPOS(12, dValorParcela, false));
            StringBuilder sValorTaxaServicoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTaxaServico, false));
            StringBuilder sPermiteAlteracaoDPOS = new StringBuilder(FormataSimNaoDPOS(bPermiteAlteracao));
            byte[] PtrReservado = Encoding.ASCII.GetBytes(string.Format("{0,-158}", sReservado).ToCharArray());
            int iRetorno = dllTransacaoCartaoCreditoCompleta(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS, sTipoOperacaoDPOS, sNumeroParcelasDPOS, sValorParcelaDPOS, sValorTaxaServicoDPOS, sPermiteAlteracaoDPOS, PtrReservado);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
                // sReservado is replaced only on a 0 return; otherwise the caller's value is kept.
                sReservado = Encoding.ASCII.GetString(PtrReservado);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Debit payment with progress logging at each step, which helps locate where a call stops.
        /// </summary>
        public static int TransacaoCartaoDebito(decimal dValorTransacao, long iNumeroCupom, out int iNumeroControle)
        {
            iNumeroControle = 0;
            Util.AdicionaLog("Carregando", null, false, false);
            if (!CarregaDLL())
            {
                return 11;
            }
            Util.AdicionaLog("Chamando método DEBITO", null, false, false);
            // If the export cannot be resolved, the error is logged and rethrown with its original
            // stack. The unload step below is then skipped, so the library stays loaded.
            try
            {
                dllTransacaoCartaoDebito = (TEFd._TransacaoCartaoDebito)GetDelegateFromDLL("TransacaoCartaoDebito", typeof(TEFd._TransacaoCartaoDebito));
            }
            catch (Exception exception)
            {
                Util.AdicionaLog("Erro ao chamar metodo dll: " + exception.Message, null, false, false);
                throw;
            }
            Util.AdicionaLog("Carregou Metodo DLL", null, false, false);
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            Util.AdicionaLog("Carregou Parametros", null, false, false);
            int iRetorno = dllTransacaoCartaoDebito(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS);
            Util.AdicionaLog(string.Format("Retorno da Transacao: {0}", iRetorno), null, false, false);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS?.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Full debit transaction, adding the installment sequence and debit date to the fields of
        /// the credit version.
        /// </summary>
        public static int TransacaoCartaoDebitoCompleta(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, string sTipoOperacao, int iNumeroParcelas, int iSequenciaParcela, System.DateTime dtDataDebito, decimal dValorParcela, decimal dValorTaxaServico, bool bPermiteAlteracao, ref string sReservado)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCartaoDebitoCompleta = (TEFd._TransacaoCartaoDebitoCompleta)GetDelegateFromDLL("TransacaoCartaoDebitoCompleta", typeof(TEFd._TransacaoCartaoDebitoCompleta));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            StringBuilder sTipoOperacaoDPOS = new StringBuilder(sTipoOperacao);
            StringBuilder sNumeroParcelasDPOS = new StringBuilder(string.Format("{0:d2}", iNumeroParcelas));
            StringBuilder sValorParcelaDPOS = new StringBuilder(FormataValorDPOS(12, dValorParcela, false));
            StringBuilder sValorTaxaServicoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTaxaServico, false));
            StringBuilder sPermiteAlteracaoDPOS = new StringBuilder(FormataSimNaoDPOS(bPermiteAlteracao));
            // The reserved area here is padded to 148 characters, not the 158 used by the other
            // reserved fields.
            byte[] PtrReservado = Encoding.ASCII.GetBytes(string.Format("{0,-148}", sReservado).ToCharArray());
            // These two buffers are created last but passed to the native call in sixth and
            // seventh position, after the installment count.
            StringBuilder sSequenciaParcelaDPOS = new StringBuilder(string.Format("{0:d2}", iSequenciaParcela));
            StringBuilder sDataDebitoDPOS = new StringBuilder(FormataDataDPOS(dtDataDebito));
            // Argument order follows the native signature, not the order in which the buffers were
            // built above.
            int iRetorno = dllTransacaoCartaoDebitoCompleta(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS, sTipoOperacaoDPOS, sNumeroParcelasDPOS, sSequenciaParcelaDPOS, sDataDebitoDPOS, sValorParcelaDPOS, sValorTaxaServicoDPOS, sPermiteAlteracaoDPOS, PtrReservado);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
                sReservado = Encoding.ASCII.GetString(PtrReservado);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Parcele Mais installment sale. iCodigoTabela is sent as two digits, for example 5
        /// becomes "05".
        /// </summary>
        public static int TransacaoCartaoParceleMais(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, int iCodigoTabela)
        {
            if (!CarregaDLL())
            {
                // An out parameter must be set on every return path, so it is set here before the
                // early return.
                iNumeroControle = 0;
                return 11;
            }
            dllTransacaoCartaoParceleMais = (TEFd._TransacaoCartaoParceleMais)GetDelegateFromDLL("TransacaoCartaoParceleMais", typeof(TEFd._TransacaoCartaoParceleMais));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            StringBuilder sTabelaDPOS = new StringBuilder(string.Format("{0:d2}", iCodigoTabela));
            int iRetorno = dllTransacaoCartaoParceleMais(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS, sTabelaDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            else
            {
                // On a non-zero native code the control number is set to 0 explicitly.
                iNumeroControle = 0;
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// The full Parcele Mais call. It returns 11 if loading fails, otherwise the native code.
        /// </summary>
        public static int TransacaoCartaoParceleMaisCompleta(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, int iCodigoTabela, int iNumeroParcelas, decimal dValorParcela, int iVencimentoPrimeiraParcela, bool bPermiteAlteracao)
        {
            iNumeroControle = 0;
            // All buffers are built before CarregaDLL, so an exception while formatting is thrown
            // before the library is loaded.
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            StringBuilder sTabelaDPOS = new StringBuilder(string.Format("{0:d2}", iCodigoTabela));
            StringBuilder sNumeroParcelasDPOS = new StringBuilder(string.Format("{0:d2}", iNumeroParcelas));
            StringBuilder sValorParcelaDPOS = new StringBuilder(FormataValorDPOS(12, dValorParcela, false));
            // The first-installment due value is sent as two digits, for example 10 becomes "10"
            // and 7 becomes "07".
            StringBuilder sVencimentoPrimeiraParcelaDPOS = new StringBuilder(string.Format("{0:d2}", iVencimentoPrimeiraParcela));
            StringBuilder sPermiteAlteracaoDPOS = new StringBuilder(FormataSimNaoDPOS(bPermiteAlteracao));
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCartaoParceleMaisCompleta = (TEFd._TransacaoCartaoParceleMaisCompleta)GetDelegateFromDLL("TransacaoCartaoParceleMaisCompleta", typeof(TEFd._TransacaoCartaoParceleMaisCompleta));
            int iRetorno = dllTransacaoCartaoParceleMaisCompleta(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS, sTabelaDPOS, sNumeroParcelasDPOS, sValorParcelaDPOS, sVencimentoPrimeiraParcelaDPOS, sPermiteAlteracaoDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Voucher payment with amount and receipt number. The control number is filled only on a 0
        /// return.
        /// </summary>
        public static int TransacaoCartaoVoucher(decimal dValorTransacao, long iNumeroCupom, out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCartaoVoucher = (TEFd._TransacaoCartaoVoucher)GetDelegateFromDLL("TransacaoCartaoVoucher", typeof(TEFd._TransacaoCartaoVoucher));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoCartaoVoucher(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Cheque transaction. Count, period and grace values are each padded to their own fixed
        /// digit width before the call.
        /// </summary>
        public static int TransacaoCheque(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle, int iQuantidadeDeCheques, int iPeriodicidadeDeCheques, System.DateTime dtDataPrimeiroCheque, int iCarenciaPrimeiroCheque)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCheque = (TEFd._TransacaoCheque)GetDelegateFromDLL("TransacaoCheque", typeof(TEFd._TransacaoCheque));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            // Two digits for the cheque count (3 becomes "03"), six for the period (30 becomes
            // "000030"), and three for the grace value (5 becomes "005").
            StringBuilder sQtdeChequesDPOS = new StringBuilder(string.Format("{0:d2}", iQuantidadeDeCheques));
            StringBuilder sPeriodicidadeDPOS = new StringBuilder(string.Format("{0:d6}", iPeriodicidadeDeCheques));
            // The first-cheque date is converted to text by FormataDataDPOS, the same helper the
            // full debit call uses.
            StringBuilder sDataPrimeiroChequeDPOS = new StringBuilder(FormataDataDPOS(dtDataPrimeiroCheque));
            StringBuilder sCarenciaPrimeiroDPOS = new StringBuilder(string.Format("{0:d3}", iCarenciaPrimeiroCheque));
            int iRetorno = dllTransacaoCheque(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS, sQtdeChequesDPOS, sPeriodicidadeDPOS, sDataPrimeiroChequeDPOS, sCarenciaPrimeiroDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }

        /// <summary>
        /// Mobile top-up; same steps as the voucher payment, using the TransacaoCelular export.
        /// </summary>
        public static int TransacaoCelular(decimal dValorTransacao, int iNumeroCupom, out int iNumeroControle)
        {
            iNumeroControle = 0;
            if (!CarregaDLL())
            {
                return 11;
            }
            dllTransacaoCelular = (TEFd._TransacaoCelular)GetDelegateFromDLL("TransacaoCelular", typeof(TEFd._TransacaoCelular));
            StringBuilder sValorTransacaoDPOS = new StringBuilder(FormataValorDPOS(12, dValorTransacao, false));
            StringBuilder sNumeroCupomDPOS = new StringBuilder(string.Format("{0:d6}", iNumeroCupom));
            StringBuilder iNumeroControleDPOS = new StringBuilder("0000000");
            int iRetorno = dllTransacaoCelular(sValorTransacaoDPOS, sNumeroCupomDPOS, iNumeroControleDPOS);
            if (iRetorno == 0)
            {
                iNumeroControle = Util.ToIntDef(iNumeroControleDPOS.ToString(), 0);
            }
            if (!bManterDLLCarregada)
            {
                DescarregaDLL();
            }
            return iRetorno;
        }
    }
}
