/*
 * Wraps the native pin pad library in boolean helpers that open and close the serial link, show
 * text, a QR code or an image, clear the screen and check the device model. Each native call
 * reports its status through a ref uint, and the helpers treat zero as success, log any other
 * value and return false. Exceptions from conversions or interop are caught, logged with their
 * stack trace, and turned into false. The helpers keep no state, so the caller must open the port
 * with AbrirPortaPinPad before the display helpers and close it afterwards.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace SyveTix.Classes {
    /// <summary>
    /// The extern declarations mirror the library's exports one to one. Strings go across as byte
    /// arrays, and the helpers below build them with ASCII encoding, so any non-ASCII character
    /// reaches the device as '?'.
    /// </summary>
    public static class PinPad {
        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_OpenSerial")]
        public static extern void PPC_OpenSerial(byte[] bPort, ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_CloseSerial")]
        public static extern void PPC_CloseSerial(ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_CloseSerialCustom")]
        public static extern void PPC_CloseSerialCustom(byte boBacklight, PPC_e_LCD_MSG eMSG, byte[] abData, ushort usDataLen, ushort usLine, ushort usColumn, byte[] pvExtra, ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_ClearDisplay")]
        public static extern void PPC_ClearDisplay(ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_DisplayString")]
        public static extern void PPC_DisplayString(byte bLine, byte[] sString, ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_LCDBacklight")]
        public static extern void PPC_LCDBacklight(byte onOff, ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_LCD_Clear")]
        public static extern void PPC_LCD_Clear(ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_QRCode")]
        public static extern void PPC_QRCode(byte iTimeOut, byte lineType, uint lineLen, byte[] line, uint iTamQRCode, byte[] qrcode, ref byte resp, ref uint iResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_IMG_DisplayFile")]
        public static extern void PPC_IMG_DisplayFile(ushort usXStart, ushort usYStart, ushort usTimeout, byte[] sFileName, ref uint iResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_FS_Write")]
        public static extern void PPC_FS_Write(byte[] sFileNameDevice, byte[] sFileNameHost, ref uint iResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_FS_Delete")]
        public static extern void PPC_FS_Delete(byte bType, byte[] sPath, ref uint iResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_SetLED")]
        public static extern void PPC_SetLED(byte bOnOff, ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_GetSerialNumber")]
        public static extern void PPC_GetSerialNumber(byte[] sSerNum, ref uint dwResult);

        [DllImportAttribute("gpinpad.dll", EntryPoint = "PPC_GetFWInfo")]
        public static extern void PPC_GetFWInfo(byte[] sSN, byte[] sDevName, byte[] sFWVer, byte[] sFWDate, ref uint dwResult);

        /// <summary>
        /// Opens the serial link to the pin pad. Porta must be the port number as decimal text, for
        /// example "3" becomes the bytes {3, 0}.
        /// </summary>
        public static bool AbrirPortaPinPad(string Porta) {
            Classes.Util.AdicionaLog("Entrou - AbrirPortaPinPad()", null);
            Classes.Util.AdicionaLog("AbrirPortaPinPad - Porta: " + Porta, null, false);
            uint dwResult = 0;
            byte[] bPort = new byte[2];

            try {

                // Convert.ToByte throws for non-numeric text or values above 255. The catch below
                // turns that into a false return.
                bPort[0] = Convert.ToByte(Porta);
                // The trailing zero ends the port buffer as a one-character, zero-terminated
                // string.
                bPort[1] = 0;
                PinPad.PPC_OpenSerial(bPort, ref dwResult);
                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ERRO - PPC_OpenSerial: {0}", dwResult), null, false);
                    return false;
                }
            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("AbrirPortaPinPad - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("AbrirPortaPinPad", ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Closes the link with no closing message. A non-zero native status or an exception gives
        /// false.
        /// </summary>
        public static bool FecharPortaPinPad() {
            Classes.Util.AdicionaLog("Entrou - FecharPortaPinPad()", null);
            uint dwResult = 0;
            try {
                PinPad.PPC_CloseSerial(ref dwResult);
                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ERRO - PPC_CloseSerial: {0}", dwResult), null, false);
                    return false;
                }
            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("FecharPortaPinPad", ex.StackTrace);
                return false;
            }
            return true;
        }

        public static bool FecharPortaPinPad(string msg) {
            Classes.Util.AdicionaLog("Entrou - FecharPortaPinPad(" + msg + ")", null);

            uint dwResult = 0;
            
            string strMensagem = msg ?? "";

            // The buffer is always at least 64 bytes because of the space padding, but usDataLen
            // carries only the real length. For "OBRIGADO" that is a 64-byte buffer with usDataLen
            // 8. Text longer than 64 characters is not cut.
            byte[] abData = Encoding.ASCII.GetBytes(strMensagem.PadRight(64, ' '));
            byte[] pvExtra = null;
            ushort usDataLen = (ushort)strMensagem.Length;
            ushort usLine = 1;
            ushort usColumn = 1;
            byte boBacklight = 0;

            // A null, empty or whitespace message falls back to a plain close. This branch runs
            // before the try block, so an exception from it is not caught here.
            if (string.IsNullOrWhiteSpace(msg)) {
                PPC_CloseSerial(ref dwResult);
                return dwResult == 0;
            }

            try {             

                PPC_CloseSerialCustom(boBacklight, PPC_e_LCD_MSG.PPC_LCD_MSG_TEXTCUSTOM, abData, usDataLen, usLine, usColumn, pvExtra, ref dwResult);

                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ERRO - PPC_CloseSerial: {0}", dwResult), null, false);
                    return false;
                }
            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("FecharPortaPinPad", ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Shows a QR code on the device screen, with an optional header line, and waits up to
        /// Timeout for the device response. It returns true only when the native status is zero and
        /// the response byte is the character '0'.
        /// </summary>
        public static bool ExibirQrCodePinPad(string strQrCode, int Timeout, string strCabecalho, int ExibirCabecalho = 48) {
            Classes.Util.AdicionaLog("Entrou - ExibirQrCodePinPad()", null);
            uint dwResult = 0;
            // The lengths are counted in characters, which match the ASCII byte counts below
            // because ASCII encoding yields one byte per character.
            uint iCharCab = (uint) (strCabecalho?.Length ?? 0);
            uint iCharCode = (uint) (strQrCode?.Length ?? 0);
            byte bResp = 0;

            if (string.IsNullOrWhiteSpace(strQrCode)) {
                Classes.Util.AdicionaLog("ERRO - ExibirQrCodePinPad - String com o QR CODE está vazia", null, false);
                return false;
            }

            // A zero timeout is rejected up front. Values above 255 or below zero fail later in
            // Convert.ToByte and end in the catch.
            if (Timeout == 0) {
                Classes.Util.AdicionaLog("ERRO - ExibirQrCodePinPad - Timeout de exibição do QR CODE está igual a 0", null, false);
                return false;
            }

            // The header code is checked only when the header text is blank. With a non-blank
            // header, any ExibirCabecalho value is passed on, and a value outside 0 to 255 throws
            // in Convert.ToByte.
            if (string.IsNullOrWhiteSpace(strCabecalho) && (ExibirCabecalho != 48 && ExibirCabecalho != 49 && ExibirCabecalho != 50)) {
                Classes.Util.AdicionaLog("ERRO - ExibirQrCodePinPad - Exibição do cabeçalho do QR CODE está com código inválido", null, false);
                Classes.Util.AdicionaLog("ERRO - ExibirQrCodePinPad - Códigos 48, 49, 50", null, true);
                return false;
            }

            try {
                // The clear status is only logged, because PPC_QRCode overwrites dwResult before
                // anything checks it.
                PPC_LCD_Clear(ref dwResult);
                Classes.Util.AdicionaLog(string.Format("ExibirQrCodePinPad - PPC_LCD_Clear: {0}", dwResult), null, true);

                PPC_QRCode(Convert.ToByte(Timeout) , Convert.ToByte(ExibirCabecalho), iCharCab, Encoding.ASCII.GetBytes(strCabecalho ?? ""), iCharCode, Encoding.ASCII.GetBytes(strQrCode), ref bResp, ref dwResult);
                // Response 85 is logged as a cancelled display and reported as false, separately
                // from the generic error below.
                if (bResp == 85) {
                    Classes.Util.AdicionaLog(string.Format("Cancelada Exibição do QR CODE - ExibirQrCodePinPad - PPC_QRCode: {0}, bResp: {1}", dwResult, bResp), null, true);
                    return false;
                }

                // bResp is compared with the character '0', which is byte value 48, not with
                // numeric zero.
                if (dwResult != 0 || bResp != '0') {
                    Classes.Util.AdicionaLog(string.Format("ERRO - ExibirQrCodePinPad - PPC_QRCode: {0}, bResp: {1}", dwResult, bResp), null, true);
                    return false;
                }
                   
                
            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("ExibirQrCodePinPad", ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Copies a host image file to the device under images/&lt;nomeImg&gt;, shows it at (PosX,
        /// PosY) for Timeout, then deletes the device copy. The steps must run in this order
        /// because the display reads the file that the write created.
        /// </summary>
        public static bool ExibirImgPinPad(string strCaminhoImg, string nomeImg = "qrcode.bmp", ushort PosX = 0, ushort PosY = 0, ushort Timeout = 120) {
            Classes.Util.AdicionaLog("Entrou - ExibirImgPinPad()", null);
            uint dwResult = 0;

            try {
                // The first argument is the path on the device and the second is the host path
                // from strCaminhoImg.
                PPC_FS_Write(Encoding.ASCII.GetBytes("images/" + nomeImg), Encoding.ASCII.GetBytes(strCaminhoImg), ref dwResult);
                // Waits one second after the write and before the status check and the display.
                System.Threading.Thread.Sleep(1000);

                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ExibirImgPinPad - PPC_FS_Write: {0}", dwResult), null, true);
                    return false;
                }

                // The clear status is logged but not checked, since PPC_IMG_DisplayFile overwrites
                // dwResult.
                PPC_LCD_Clear(ref dwResult);
                Classes.Util.AdicionaLog(string.Format("ExibirImgPinPad - PPC_LCD_Clear: {0}", dwResult), null, true);

                PPC_IMG_DisplayFile(PosX, PosY, Timeout, Encoding.ASCII.GetBytes("images/" + nomeImg), ref dwResult);

                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ExibirImgPinPad - PPC_IMG_DisplayFile: {0}", dwResult), null, true);
                    return false;
                }

                // Removes the copied file after it has been displayed, with type 1. If the display
                // step fails, the method returns before this point and the file stays on the
                // device.
                PPC_FS_Delete(1, Encoding.ASCII.GetBytes("images/" + nomeImg), ref dwResult);

                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ExibirImgPinPad - PPC_IMG_DisplayFile: {0}", dwResult), null, true);
                    return false;
                }

            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("ExibirImgPinPad", ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the screen, turns the backlight on and writes one string on a line from 1 to 8.
        /// Only the final PPC_DisplayString status decides the result.
        /// </summary>
        public static bool ExibirMensagem(string strMensagem, int linha) {
            Classes.Util.AdicionaLog("Entrou - ExibirMensagem()", null);
            uint dwResult = 0;
            if (string.IsNullOrWhiteSpace(strMensagem)) {
                Classes.Util.AdicionaLog("ERRO - ExibirMensagem - " + strMensagem, null, false);
                return false;
            }

            // Lines outside 1 to 8 are rejected before the cast to byte, so the cast cannot wrap.
            if (linha < 1 || linha > 8) {
                Classes.Util.AdicionaLog("ERRO - ExibirMensagem - Número da linha inválido, deve estar entre 1 e 8", null, false);
                return false;
            }

            byte bLine = (byte)linha;
            byte[] sString = Encoding.ASCII.GetBytes(strMensagem);

            try {
                // Both clear calls and the backlight call share dwResult, so a failure in any of
                // them is only logged and is overwritten by the next call.
                PPC_ClearDisplay(ref dwResult);
                Classes.Util.AdicionaLog(string.Format("ExibirMensagem - PPC_ClearDisplay: {0}", dwResult), null, true);

                PPC_LCD_Clear(ref dwResult);
                Classes.Util.AdicionaLog(string.Format("ExibirMensagem - PPC_LCD_Clear: {0}", dwResult), null, true);
                
                PPC_LCDBacklight(1, ref dwResult);
                Classes.Util.AdicionaLog(string.Format("ExibirMensagem - PPC_LCDBacklight: {0}", dwResult), null, true);

                PPC_DisplayString(bLine, sString, ref dwResult);
                Classes.Util.AdicionaLog(string.Format("ExibirMensagem - PPC_DisplayString: {0}", dwResult), null, true);

                if (dwResult != 0) {
                    Classes.Util.AdicionaLog(string.Format("ERRO - ExibirMensagem - PPC_DisplayString: {0}", dwResult), null, true);
                    return false;
                }
            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("ExibirMensagem", ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Clears the screen and turns the backlight on without checking any native status. It
        /// returns false only when an exception is thrown.
        /// </summary>
        public static bool LimparTela() {
            Classes.Util.AdicionaLog("Entrou - LimparTela()", null);
            uint dwResult = 0;
            try {
                PPC_ClearDisplay(ref dwResult);
                Classes.Util.AdicionaLog(string.Format("LimparTela - PPC_ClearDisplay: {0}", dwResult), null, true);

                PPC_LCD_Clear(ref dwResult);
                Classes.Util.AdicionaLog(string.Format("LimparTela - PPC_LCD_Clear: {0}", dwResult), null, true);

                PPC_LCDBacklight(1, ref dwResult);
                Classes.Util.AdicionaLog(string.Format("LimparTela - PPC_LCDBacklight: {0}", dwResult), null, true);
            }
            catch (Exception ex) {
                Classes.Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Classes.Util.AdicionaLog("LimparTela", ex.StackTrace);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Detects the device model from the name that PPC_GetFWInfo fills in. It returns true when
        /// that name contains "PPC930" or "PPC-930".
        /// </summary>
        public static bool IsPPC930() {
            uint dwResult = 0;
            // The fixed buffer sizes are the space the native call may write into, so a larger
            // native field would overflow them.
            byte[] sSN = new byte[25];
            byte[] sDevName = new byte[25];
            byte[] sFWVer = new byte[10];
            byte[] sFWDate = new byte[10];

            try {
                // dwResult is not checked. If the call leaves sDevName zeroed, the decoded text is
                // only NUL characters and the result is false.
                PPC_GetFWInfo(sSN, sDevName, sFWVer, sFWDate, ref dwResult) ;
                // The whole 25-byte buffer is decoded, including trailing NUL characters, which is
                // harmless for the Contains checks below.
                string strNomeDispositivo = System.Text.Encoding.UTF8.GetString(sDevName);

                if (strNomeDispositivo.Contains("PPC930") || strNomeDispositivo.Contains("PPC-930")) {
                    return true;
                }

                return false;
            }
            catch (Exception ex) {
                Util.AdicionaLog("ERRO - " + ex.Message, null, false);
                Util.AdicionaLog("IsPPC930", ex.StackTrace);
                return false;
            }
        }

        /// <summary>
        /// Message kinds for PPC_CloseSerialCustom, numbered 0 to 4 in declaration order, so
        /// PPC_LCD_MSG_TEXTCUSTOM is 2. Changing the order changes the values sent to the library.
        /// </summary>
        public enum PPC_e_LCD_MSG {
            PPC_LCD_MSG_DEFAULT = 0,
            PPC_LCD_MSG_TEXT4LINE,
            PPC_LCD_MSG_TEXTCUSTOM,
            PPC_LCD_MSG_IMG_PIX_BUFFER,
            PPC_LCD_MSG_IMG_PIX_FILE
        };

    }
}
