/* Stand-in for gpinpad.dll, the pinpad library that src/Classes/PinPad.cs imports (PPC_*), in the
 * forms PinPad.cs declares. Not the real library: there is no device. Every call answers 0 (PPC
 * success) and what the pinpad is asked to show (text, QR code, image file) is appended to
 * pinpad_tela.txt in the current directory. */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>

static void tela(const char *tipo, const unsigned char *s, size_t n)
{
    FILE *f = fopen("pinpad_tela.txt", "a");
    if (!f) return;
    if (s) fprintf(f, "%s: %.*s\n", tipo, (int)n, (const char *)s);
    else fprintf(f, "%s\n", tipo);
    fclose(f);
}

/* PinPad.cs passes some byte arrays with neither a length nor a NUL: take the printable run */
static size_t imprimivel(const unsigned char *s, size_t max)
{
    size_t n = 0;
    while (s && n < max && s[n] >= 0x20 && s[n] < 0x7f) n++;
    return n;
}

void PPC_OpenSerial(const unsigned char *porta, uint32_t *r) { (void)porta; *r = 0; }
void PPC_CloseSerial(uint32_t *r) { *r = 0; }
void PPC_LCDBacklight(uint8_t liga, uint32_t *r) { (void)liga; *r = 0; }
void PPC_SetLED(uint8_t liga, uint32_t *r) { (void)liga; *r = 0; }
void PPC_FS_Write(const unsigned char *noPinpad, const unsigned char *noHost, uint32_t *r) { (void)noPinpad; (void)noHost; *r = 0; }
void PPC_FS_Delete(uint8_t tipo, const unsigned char *caminho, uint32_t *r) { (void)tipo; (void)caminho; *r = 0; }

void PPC_ClearDisplay(uint32_t *r) { tela("LIMPA", NULL, 0); *r = 0; }
void PPC_LCD_Clear(uint32_t *r) { tela("LIMPA", NULL, 0); *r = 0; }

/* closes the port leaving usDataLen characters of abData on the screen */
void PPC_CloseSerialCustom(uint8_t backlight, int32_t tipoMsg, const unsigned char *dados, uint16_t tamanho,
                           uint16_t linha, uint16_t coluna, const void *extra, uint32_t *r)
{
    (void)backlight; (void)tipoMsg; (void)linha; (void)coluna; (void)extra;
    tela("TEXTO", dados, dados ? tamanho : 0);
    *r = 0;
}

/* a 16-character pinpad line, or two */
void PPC_DisplayString(uint8_t linha, const unsigned char *texto, uint32_t *r)
{
    (void)linha;
    tela("TEXTO", texto, imprimivel(texto, 32));
    *r = 0;
}

/* answers '0' (shown, not cancelled) in resp */
void PPC_QRCode(uint8_t timeout, uint8_t tipoLinha, uint32_t tamLinha, const unsigned char *linha,
                uint32_t tamQRCode, const unsigned char *qrcode, uint8_t *resp, uint32_t *r)
{
    (void)timeout; (void)tipoLinha;
    if (linha && tamLinha) tela("TEXTO", linha, tamLinha);
    tela("QRCODE", qrcode, qrcode ? tamQRCode : 0);
    *resp = '0';
    *r = 0;
}

void PPC_IMG_DisplayFile(uint16_t x, uint16_t y, uint16_t timeout, const unsigned char *arquivo, uint32_t *r)
{
    (void)x; (void)y; (void)timeout;
    tela("IMAGEM", arquivo, imprimivel(arquivo, 255));
    *r = 0;
}

/* serial number from the host name, as the DPOSDRV stand-in gives it */
static void serie(char *s, size_t n)
{
    char host[256] = "";
    unsigned h = 2166136261u;
    gethostname(host, sizeof host - 1);
    for (const char *p = host; *p; p++) h = (h ^ (unsigned char)*p) * 16777619u;
    snprintf(s, n, "SN%08X", h);
}

void PPC_GetSerialNumber(unsigned char *sn, uint32_t *r)
{
    serie((char *)sn, 11);
    *r = 0;
}

/* buffers of 25, 25, 10 and 10 bytes */
void PPC_GetFWInfo(unsigned char *sn, unsigned char *nome, unsigned char *versao, unsigned char *data, uint32_t *r)
{
    serie((char *)sn, 25);
    snprintf((char *)nome, 25, "PPC930 STAND-IN");
    snprintf((char *)versao, 10, "1.0");
    snprintf((char *)data, 10, "20250101");
    *r = 0;
}
