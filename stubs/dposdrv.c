/* Stand-in for DPOSDRV.DLL, the payment (TEF) library that TEFd.cs loads by name: the exports that
 * SyveTix looks up, in the forms of TEFd's delegates. Not the real library: it reaches no network
 * and no pinpad. It asks through the callbacks registered by CarregaDLL, approves from what it is
 * given, and keeps its state in files of the current directory (the program's folder):
 *   dposdrv_nsu.txt       last control number given (counter kept across runs)
 *   dposdrv_ultima.txt    last approved transaction, one line in the extended-log layout below
 *   dposdrv_mensagem.txt  last message (line 1) and last error (line 2, empty after an approval)
 *   dposdrv_admin.txt     what the administrative calls did, one dated line each
 *   cupons/NNNNNN.PRN, cupons/ULTIMO.PRN   receipts;  Interno/NNNNNN.TXT   pending (not yet confirmed)  pinpad_tela.txt   what the pinpad showed
 * Return codes: 0 approved, 11 cancelled (winPrincipal reads 11 as OPERACAO CANCELADA), 10 not done. */
#include <ctype.h>
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <sys/utsname.h>
#include <time.h>
#include <unistd.h>

#define CANCELADA 11
#define NAO_REALIZADA 10
#define TENTA(x) do { int rc_ = (x); if (rc_) return rc_; } while (0)

/* Extended log (and dposdrv_ultima.txt), 90 columns: controle 0-5, cupom 6-11, estado 12
 * (P pendente, C confirmada, D desfeita), data ddMMyyyy 13-20, hora HHmmss 21-26, valor in cents
 * 27-38, parcelas 39-40, cartao masked 41-59, operacao 60-89. */
#define LAYOUT "%06ld%-6.6s%c%.8s%.6s%012lld%02d%-19.19s%-30.30s"

/* The callbacks, in the forms of TEFd.CadastroPDV.cs's _CallBack* delegates. */
typedef void (*cb_texto)(const char *);
typedef int (*cb_confirma)(const char *);
typedef int (*cb_campo)(const char *label, char *campo);
typedef int (*cb_opcao)(const char *label, const char *opcoes, int *opcao);
typedef int (*cb_valor)(const char *label, char *valor, const char *min, const char *max);
typedef int (*cb_numero)(const char *label, char *numero, const char *min, const char *max,
                         int minDigitos, int maxDigitos, int digitosExatos);
typedef int (*cb_string)(const char *label, char *texto, const char *tamanhoMaximo);
typedef int (*cb_cancelada)(void);
typedef void *cb_outro; /* registered, never called here */

#define REG(nome, tipo) static tipo cb##nome; void RegPDV##nome(tipo f) { cb##nome = f; }
REG(DisplayTerminal, cb_texto)
REG(DisplayErro, cb_texto)
REG(Mensagem, cb_texto)
REG(SolicitaConfirmacao, cb_confirma)
REG(EntraCartao, cb_campo)
REG(EntraDataValidade, cb_outro)
REG(EntraData, cb_outro)
REG(EntraCodigoSeguranca, cb_outro)
REG(SelecionaOpcao, cb_opcao)
REG(EntraValor, cb_valor)
REG(EntraValorEspecial, cb_outro)
REG(EntraNumero, cb_numero)
REG(SetaOperacaoCancelada, cb_outro)
REG(OperacaoCancelada, cb_cancelada)
REG(ProcessaMensagens, cb_outro)
REG(EntraString, cb_string)
REG(MensagemAdicional, cb_outro)
REG(MensagemAlerta, cb_outro)
REG(DadosHistorico, cb_outro)

typedef struct {
    const char *operacao;
    long long valor;           /* cents */
    int parcelas;
    char cupom[7];
    char digitos[20], cartao[20];
    char extra[3][64];         /* extra receipt lines */
} trn_t;

static void anexa(const char *arq, int comHora, const char *fmt, ...)
{
    FILE *f = fopen(arq, "a");
    if (!f) return;
    if (comHora) {
        char h[32]; time_t t = time(NULL);
        strftime(h, sizeof h, "%d/%m/%Y %H:%M:%S ", localtime(&t));
        fputs(h, f);
    }
    va_list a; va_start(a, fmt); vfprintf(f, fmt, a); va_end(a);
    fputc('\n', f);
    fclose(f);
}

static void mensagens(const char *msg, const char *erro)
{
    FILE *f = fopen("dposdrv_mensagem.txt", "w");
    if (f) { fprintf(f, "%s\n%s\n", msg, erro); fclose(f); }
}

/* line 1 (message) or line 2 (error) of dposdrv_mensagem.txt */
static void le_mensagem(int linha, char *s, size_t n)
{
    FILE *f = fopen("dposdrv_mensagem.txt", "r");
    s[0] = 0;
    if (!f) return;
    while (linha-- > 0 && fgets(s, (int)n, f)) ;
    if (linha >= 0) s[0] = 0;
    s[strcspn(s, "\r\n")] = 0;
    fclose(f);
}

static int le_ultima(char *l, size_t n)
{
    FILE *f = fopen("dposdrv_ultima.txt", "r");
    int ok = f && fgets(l, (int)n, f) && strlen(l) >= 90;
    if (f) fclose(f);
    if (ok) l[90] = 0;
    return ok;
}

/* n bytes of a fixed-width field, without the spaces and NULs around it */
static char *campo(const void *p, size_t n, char *s)
{
    memcpy(s, p, n); s[n] = 0;
    while (n && (s[n - 1] == ' ' || s[n - 1] == 0)) s[--n] = 0;
    return s + strspn(s, " ");
}

static const char *reais(long long c, char *s)
{
    sprintf(s, "%lld,%02lld", c / 100, c % 100);
    return s;
}

static void mostra(const char *msg)
{
    if (cbDisplayTerminal) cbDisplayTerminal(msg);
    else if (cbMensagem) cbMensagem(msg);
}

static int falha(int rc, const char *msg)
{
    if (cbDisplayErro) cbDisplayErro(msg);
    mensagens(msg, msg);
    return rc;
}

/* a callback answered nonzero, or the operator cancelled meanwhile */
static int cancelou(int rc)
{
    return rc != 0 || (cbOperacaoCancelada && cbOperacaoCancelada() != 0);
}

#define PRECISA(cb) do { if (!(cb)) return falha(NAO_REALIZADA, "ENTRADA INDISPONIVEL"); } while (0)
#define CANCELA() falha(CANCELADA, "OPERACAO CANCELADA")

static int inicia(trn_t *t, const char *operacao, const char *valor, const char *cupom, int exigeValor)
{
    char s[64], v[32];
    memset(t, 0, sizeof *t);
    t->operacao = operacao;
    t->valor = valor ? strtoll(valor, NULL, 10) : 0;
    t->parcelas = 1;
    size_t n = cupom ? strlen(cupom) : 0;
    snprintf(t->cupom, sizeof t->cupom, "%s", n ? cupom + (n > 6 ? n - 6 : 0) : "000000");
    if (valor) snprintf(s, sizeof s, "%s R$ %s", operacao, reais(t->valor, v));
    else snprintf(s, sizeof s, "%s", operacao);
    mostra(s);
    if (remove("dposdrv_tabelas_apagadas") == 0) {
        mostra("ATUALIZANDO TABELAS DO PINPAD");
        anexa("dposdrv_admin.txt", 1, "TABELAS DO PINPAD CARREGADAS");
    }
    if (exigeValor && t->valor <= 0) return falha(NAO_REALIZADA, "VALOR INVALIDO");
    return cancelou(0) ? CANCELA() : 0;
}

static int luhn(const char *d)
{
    int s = 0, n = (int)strlen(d);
    for (int i = 0; i < n; i++) {
        int x = d[n - 1 - i] - '0';
        if (i & 1) { x *= 2; if (x > 9) x -= 9; }
        s += x;
    }
    return s % 10 == 0;
}

static int pede_cartao(trn_t *t)
{
    char b[256] = {0};
    int n = 0;
    PRECISA(cbEntraCartao);
    if (cancelou(cbEntraCartao("DIGITE O NUMERO DO CARTAO", b))) return CANCELA();
    for (const char *p = b; *p; p++)
        if (isdigit((unsigned char)*p) && n < 19) t->digitos[n++] = *p;
        else if (*p != ' ') { n = 0; break; }
    t->digitos[n] = 0;
    if (n < 13 || !luhn(t->digitos)) return falha(NAO_REALIZADA, "CARTAO INVALIDO");
    snprintf(t->cartao, sizeof t->cartao, "%.6s%.*s%s", t->digitos, n - 10, "*********", t->digitos + n - 4);
    return 0;
}

static int pede_opcao(const char *label, const char *opcoes, int *op)
{
    int n = 1;
    for (const char *p = opcoes; *p; p++) n += *p == '#';
    PRECISA(cbSelecionaOpcao);
    *op = 0;
    if (cancelou(cbSelecionaOpcao(label, opcoes, op))) return CANCELA();
    return *op < 1 || *op > n ? falha(NAO_REALIZADA, "OPCAO INVALIDA") : 0;
}

static int pede_numero(const char *label, long min, long max, int maxDig, const char *erro, long *v)
{
    char b[256] = {0}, smin[24], smax[24], *fim;
    PRECISA(cbEntraNumero);
    snprintf(smin, sizeof smin, "%ld", min);
    snprintf(smax, sizeof smax, "%ld", max);
    if (cancelou(cbEntraNumero(label, b, smin, smax, 1, maxDig, 0))) return CANCELA();
    *v = strtol(b, &fim, 10);
    return fim == b || *v < min || *v > max ? falha(NAO_REALIZADA, erro) : 0;
}

static int pede_valor(const char *label, long long *v)
{
    char b[64] = "000000000000";
    PRECISA(cbEntraValor);
    if (cancelou(cbEntraValor(label, b, "000000000001", "999999999999"))) return CANCELA();
    *v = strtoll(b, NULL, 10);
    return *v <= 0 ? falha(NAO_REALIZADA, "VALOR INVALIDO") : 0;
}

static int pede_confirmacao(const char *pergunta)
{
    PRECISA(cbSolicitaConfirmacao);
    return cancelou(cbSolicitaConfirmacao(pergunta)) ? CANCELA() : 0;
}

static int cupom_existe(long nsu)
{
    char arq[32];
    snprintf(arq, sizeof arq, "cupons/%06ld.PRN", nsu % 1000000);
    return access(arq, R_OK) == 0;
}

static int copia(const char *de, const char *para)
{
    char b[4096];
    size_t n;
    FILE *a = fopen(de, "rb"), *b2 = a ? fopen(para, "wb") : NULL;
    if (!b2) { if (a) fclose(a); return 0; }
    while ((n = fread(b, 1, sizeof b, a)) > 0) fwrite(b, 1, n, b2);
    fclose(a);
    return fclose(b2) == 0;
}

/* Approval: next control number into the caller's buffer (in the width it was seeded with), the
 * receipt into cupons/, the transaction into dposdrv_ultima.txt. */
static int aprova(trn_t *t, char *controle)
{
    long nsu = 0;
    char data[16], hora[16], d[16], h[16], v[32], cupom[4096], arq[32];
    FILE *f = fopen("dposdrv_nsu.txt", "r");
    if (f) { if (fscanf(f, "%ld", &nsu) != 1) nsu = 0; fclose(f); }
    nsu = (nsu < 0 ? 0 : nsu) % 999999 + 1;
    if (!(f = fopen("dposdrv_nsu.txt", "w"))) return falha(NAO_REALIZADA, "ERRO GRAVANDO NSU");
    fprintf(f, "%ld\n", nsu);
    fclose(f);

    time_t agora = time(NULL);
    struct tm *tm = localtime(&agora);
    strftime(data, sizeof data, "%d%m%Y", tm);
    strftime(hora, sizeof hora, "%H%M%S", tm);
    strftime(d, sizeof d, "%d/%m/%Y", tm);
    strftime(h, sizeof h, "%H:%M:%S", tm);

    int n = snprintf(cupom, sizeof cupom, "SYVETIX TEF (STAND-IN)\r\n%s\r\nVALOR: R$ %s\r\nPARCELAS: %02d\r\n",
                     t->operacao, reais(t->valor, v), t->parcelas);
    if (t->cartao[0]) n += snprintf(cupom + n, sizeof cupom - n, "CARTAO: %s\r\n", t->cartao);
    for (int i = 0; i < 3; i++)
        if (t->extra[i][0]) n += snprintf(cupom + n, sizeof cupom - n, "%s\r\n", t->extra[i]);
    snprintf(cupom + n, sizeof cupom - n, "DATA: %s HORA: %s\r\nCUPOM: %s\r\nCONTROLE: %06ld\r\nTRANSACAO APROVADA\r\n",
             d, h, t->cupom, nsu);
    mkdir("cupons", 0777);
    snprintf(arq, sizeof arq, "cupons/%06ld.PRN", nsu);
    if (!(f = fopen(arq, "w"))) return falha(NAO_REALIZADA, "ERRO GRAVANDO CUPOM");
    fputs(cupom, f);
    fclose(f);
    copia(arq, "cupons/ULTIMO.PRN");

    if ((f = fopen("dposdrv_ultima.txt", "w"))) {
        fprintf(f, LAYOUT "\n", nsu, t->cupom, 'P', data, hora, t->valor, t->parcelas, t->cartao, t->operacao);
        fclose(f);
    }
    /* pending until confirmed or undone: Interno/NNNNNN.TXT (the receipt), as ConfirmarVenda looks for */
    mkdir("Interno", 0777);
    snprintf(arq, sizeof arq, "Interno/%06ld.TXT", nsu);
    if ((f = fopen(arq, "w"))) { fputs(cupom, f); fclose(f); }
    size_t w = strlen(controle);
    snprintf(controle, (w < 6 ? 6 : w) + 1, "%0*ld", (int)(w < 6 ? 6 : w), nsu);
    mensagens("TRANSACAO APROVADA", "");
    mostra("TRANSACAO APROVADA");
    return 0;
}

/* ---- sales ---- */

static int venda_cartao(const char *operacao, const char *valor, const char *cupom, char *controle)
{
    trn_t t;
    TENTA(inicia(&t, operacao, valor, cupom, 1));
    TENTA(pede_cartao(&t));
    return aprova(&t, controle);
}

int TransacaoCartaoCredito(const char *valor, const char *cupom, char *controle)
{
    static const char *formas[] = {"CREDITO A VISTA", "CREDITO PARCELADO ADM", "CREDITO PARCELADO LOJA"};
    trn_t t;
    int op;
    long p;
    TENTA(inicia(&t, "CREDITO", valor, cupom, 1));
    TENTA(pede_opcao("FORMA DE PAGAMENTO", "(1,\"A VISTA\")#(2,\"PARCELADO ADM\")#(3,\"PARCELADO LOJA\")", &op));
    t.operacao = formas[op - 1];
    if (op > 1) {
        TENTA(pede_numero("NUMERO DE PARCELAS", 2, 99, 2, "PARCELAS INVALIDAS", &p));
        t.parcelas = (int)p;
    }
    TENTA(pede_cartao(&t));
    return aprova(&t, controle);
}

int TransacaoCartaoCreditoCompleta(const char *valor, const char *cupom, char *controle, const char *tipoOperacao,
                                   const char *numeroParcelas, const char *valorParcela, const char *valorTaxaServico,
                                   const char *permiteAlteracao, unsigned char *reservado)
{
    trn_t t;
    int p = numeroParcelas ? atoi(numeroParcelas) : 1;
    char v[32];
    (void)valorParcela; (void)permiteAlteracao; (void)reservado;
    TENTA(inicia(&t, p > 1 ? "CREDITO PARCELADO" : "CREDITO A VISTA", valor, cupom, 1));
    t.parcelas = p > 1 ? p : 1;
    snprintf(t.extra[0], sizeof t.extra[0], "TIPO: %.40s", tipoOperacao ? tipoOperacao : "");
    if (valorTaxaServico && strtoll(valorTaxaServico, NULL, 10) > 0)
        snprintf(t.extra[1], sizeof t.extra[1], "TAXA DE SERVICO: R$ %s", reais(strtoll(valorTaxaServico, NULL, 10), v));
    TENTA(pede_cartao(&t));
    return aprova(&t, controle);
}

int TransacaoCartaoDebito(const char *valor, const char *cupom, char *controle)
{
    return venda_cartao("DEBITO", valor, cupom, controle);
}

int TransacaoCartaoDebitoCompleta(const char *valor, const char *cupom, char *controle, const char *tipoOperacao,
                                  const char *numeroParcelas, const char *sequenciaParcela, const char *dataDebito,
                                  const char *valorParcela, const char *valorTaxaServico, const char *permiteAlteracao,
                                  unsigned char *reservado)
{
    trn_t t;
    int p = numeroParcelas ? atoi(numeroParcelas) : 1;
    (void)sequenciaParcela; (void)valorParcela; (void)valorTaxaServico; (void)permiteAlteracao; (void)reservado;
    TENTA(inicia(&t, p > 1 ? "DEBITO PARCELADO" : "DEBITO", valor, cupom, 1));
    t.parcelas = p > 1 ? p : 1;
    snprintf(t.extra[0], sizeof t.extra[0], "TIPO: %.40s", tipoOperacao ? tipoOperacao : "");
    snprintf(t.extra[1], sizeof t.extra[1], "DATA DO DEBITO: %.20s", dataDebito ? dataDebito : "");
    TENTA(pede_cartao(&t));
    return aprova(&t, controle);
}

int TransacaoCartaoVoucher(const char *valor, const char *cupom, char *controle)
{
    return venda_cartao("VOUCHER", valor, cupom, controle);
}

int TransacaoCartaoCrediario(const char *valor, const char *cupom, char *controle)
{
    return venda_cartao("CREDIARIO", valor, cupom, controle);
}

int TransacaoPagamentoCartaoPresente(const char *valor, const char *cupom, char *controle)
{
    return venda_cartao("CARTAO PRESENTE", valor, cupom, controle);
}

int TransacaoCartaoFrota(const char *valor, const char *cupom, char *controle)
{
    trn_t t;
    char m[256] = {0}, s[64];
    long km;
    TENTA(inicia(&t, "FROTA", valor, cupom, 1));
    TENTA(pede_cartao(&t));
    PRECISA(cbEntraString);
    if (cancelou(cbEntraString("MATRICULA", m, "20"))) return CANCELA();
    if (!*campo(m, 20, s)) return falha(NAO_REALIZADA, "MATRICULA INVALIDA");
    snprintf(t.extra[0], sizeof t.extra[0], "MATRICULA: %s", campo(m, 20, s));
    TENTA(pede_numero("HODOMETRO", 0, 9999999, 7, "HODOMETRO INVALIDO", &km));
    snprintf(t.extra[1], sizeof t.extra[1], "HODOMETRO: %ld", km);
    return aprova(&t, controle);
}

int TransacaoQRCode(const char *valor, const char *cupom, char *controle, unsigned char *reservado)
{
    trn_t t;
    (void)reservado;
    TENTA(inicia(&t, "QR CODE", valor, cupom, 1));
    anexa("pinpad_tela.txt", 0, "QRCODE: PAGAMENTO|CUPOM=%s|VALOR=%012lld", t.cupom, t.valor);
    mostra("QR CODE EXIBIDO NO PINPAD");
    TENTA(pede_confirmacao("PAGAMENTO DO QR CODE RECEBIDO?"));
    return aprova(&t, controle);
}

/* ---- queries, pre-authorization, cancellation ---- */

static int saldo(const char *cupom, char *controle, const char *tipoCartao)
{
    trn_t t;
    char v[32];
    TENTA(inicia(&t, "CONSULTA SALDO", NULL, cupom, 0));
    TENTA(pede_cartao(&t));
    /* the balance the stand-in reports: the card's last six digits, read as cents */
    long long s = strtoll(t.digitos + strlen(t.digitos) - 6, NULL, 10);
    snprintf(t.extra[0], sizeof t.extra[0], "SALDO DISPONIVEL: R$ %s", reais(s, v));
    if (tipoCartao) snprintf(t.extra[1], sizeof t.extra[1], "TIPO DE CARTAO: %.30s", tipoCartao);
    mostra(t.extra[0]);
    return aprova(&t, controle);
}

int TransacaoConsultaSaldo(const char *cupom, char *controle)
{
    return saldo(cupom, controle, NULL);
}

int TransacaoConsultaSaldoCompleta(const char *cupom, char *controle, const char *tipoCartao,
                                   const char *permiteAlteracao, unsigned char *reservado)
{
    (void)permiteAlteracao; (void)reservado;
    return saldo(cupom, controle, tipoCartao ? tipoCartao : "");
}

int TransacaoPreAutorizacao(char *controle)
{
    trn_t t;
    char s[64], v[32];
    TENTA(inicia(&t, "PRE-AUTORIZACAO", NULL, NULL, 0));
    TENTA(pede_valor("VALOR DA PRE-AUTORIZACAO", &t.valor));
    snprintf(s, sizeof s, "PRE-AUTORIZACAO R$ %s", reais(t.valor, v));
    mostra(s);
    TENTA(pede_cartao(&t));
    return aprova(&t, controle);
}

/* asks which pre-authorization (or sale) the operation refers to; its receipt must exist */
static int pede_original(trn_t *t, const char *label, long nsu)
{
    if (nsu <= 0) TENTA(pede_numero(label, 1, 999999, 6, "NSU INVALIDO", &nsu));
    if (!cupom_existe(nsu)) return falha(NAO_REALIZADA, "NSU NAO ENCONTRADO");
    snprintf(t->extra[0], sizeof t->extra[0], "NSU ORIGINAL: %06ld", nsu);
    return 0;
}

int TransacaoConfirmacaoPreAutorizacao(char *controle)
{
    trn_t t;
    TENTA(inicia(&t, "CONFIRMACAO PRE-AUTORIZACAO", NULL, NULL, 0));
    TENTA(pede_original(&t, "NUMERO DE CONTROLE DA PRE-AUTORIZACAO", 0));
    TENTA(pede_valor("VALOR DA CONFIRMACAO", &t.valor));
    return aprova(&t, controle);
}

/* TEFd.TransacaoCancelamentoPreAutorizacao looks this name up */
int TransacaoCancelamentoPreAutorizacaoPBM(char *controle)
{
    trn_t t;
    TENTA(inicia(&t, "CANCELAMENTO PRE-AUTORIZACAO", NULL, NULL, 0));
    TENTA(pede_original(&t, "NUMERO DE CONTROLE DA PRE-AUTORIZACAO", 0));
    return aprova(&t, controle);
}

/* the control buffer comes seeded with the original NSU as six digits and a trailing 0 */
int TransacaoCancelamentoPagamentoCompleta(const char *valor, const char *cupom, char *controle,
                                           const char *permiteAlteracao, unsigned char *reservado)
{
    trn_t t;
    char nsu[7] = {0};
    (void)permiteAlteracao; (void)reservado;
    strncpy(nsu, controle, 6);
    TENTA(inicia(&t, "CANCELAMENTO", valor, cupom, 1));
    TENTA(pede_original(&t, "NUMERO DE CONTROLE DA TRANSACAO ORIGINAL", atol(nsu)));
    TENTA(pede_cartao(&t));
    return aprova(&t, controle);
}

int TransacaoFuncoesAdministrativas(const char *valor, const char *cupom, char *controle, const char *reservado)
{
    static const char *funcoes[] = {"ADM TESTE DE COMUNICACAO", "ADM RELATORIO", "ADM ATUALIZA TABELAS"};
    trn_t t;
    int op;
    (void)reservado;
    TENTA(inicia(&t, "FUNCOES ADMINISTRATIVAS", NULL, cupom, 0));
    t.valor = valor ? strtoll(valor, NULL, 10) : 0;
    TENTA(pede_opcao("FUNCOES ADMINISTRATIVAS",
                     "(1,\"TESTE DE COMUNICACAO\")#(2,\"RELATORIO\")#(3,\"ATUALIZA TABELAS\")", &op));
    t.operacao = funcoes[op - 1];
    anexa("dposdrv_admin.txt", 1, "%s", t.operacao);
    return aprova(&t, controle);
}

int TransacaoReimpressaoCupom(void)
{
    char l[128], s[64], arq[32];
    int op;
    long nsu = 0;
    mostra("REIMPRESSAO");
    TENTA(pede_opcao("REIMPRESSAO", "(1,\"ULTIMA TRANSACAO\")#(2,\"OUTRA TRANSACAO\")", &op));
    if (op == 2) TENTA(pede_numero("NUMERO DE CONTROLE", 1, 999999, 6, "NSU INVALIDO", &nsu));
    else if (le_ultima(l, sizeof l)) nsu = atol(campo(l, 6, s));
    else return falha(NAO_REALIZADA, "NAO HA TRANSACAO");
    snprintf(arq, sizeof arq, "cupons/%06ld.PRN", nsu);
    if (!copia(arq, "cupons/ULTIMO.PRN")) return falha(NAO_REALIZADA, "NSU NAO ENCONTRADO");
    snprintf(s, sizeof s, "REIMPRESSAO NSU %06ld", nsu);
    anexa("dposdrv_admin.txt", 1, "%s", s);
    mensagens(s, "");
    mostra(s);
    return 0;
}

/* ---- confirmation of the last transaction, logs, messages ---- */

static int muda_estado(const char *controle, char novo, char proibido, const char *nome, const char *erro)
{
    char l[128], s[32];
    long pedido = controle ? atol(controle) : 0;
    int ok = le_ultima(l, sizeof l) && atol(campo(l, 6, s)) == pedido;
    if (!ok) { anexa("dposdrv_admin.txt", 1, "%s %06ld: NSU NAO ENCONTRADO", nome, pedido); return falha(NAO_REALIZADA, "NSU NAO ENCONTRADO"); }
    if (l[12] == proibido) { anexa("dposdrv_admin.txt", 1, "%s %06ld: %s", nome, pedido, erro); return falha(NAO_REALIZADA, erro); }
    l[12] = novo;
    snprintf(s, sizeof s, "Interno/%06ld.TXT", pedido);
    remove(s);
    FILE *f = fopen("dposdrv_ultima.txt", "w");
    if (f) { fprintf(f, "%s\n", l); fclose(f); }
    anexa("dposdrv_admin.txt", 1, "%s %06ld: %s", nome, pedido, novo == 'C' ? "CONFIRMADA" : "DESFEITA");
    mensagens(novo == 'C' ? "TRANSACAO CONFIRMADA" : "TRANSACAO DESFEITA", "");
    return 0;
}

int ConfirmaCartao(const char *controle)
{
    return muda_estado(controle, 'C', 'D', "CONFIRMA", "TRANSACAO DESFEITA");
}

int DesfazCartao(const char *controle)
{
    return muda_estado(controle, 'D', 'C', "DESFAZ", "TRANSACAO CONFIRMADA");
}

int FinalizaTransacao(void)
{
    anexa("dposdrv_admin.txt", 1, "FINALIZA TRANSACAO");
    return 0;
}

/* Called three times by TEFd with buffers it seeded: "LOGESTENDIDO" (257 bytes) gets the extended
 * log, "LOGADICIONAL" (4096) the receipt, anything else (256/257) the basic log. Nothing is written
 * when there is no last transaction; no NUL is added (the buffers are space-padded). */
void ObtemLogUltimaTransacao(unsigned char *log)
{
    char l[128], b[4096], s[8][40], v[32];
    if (!le_ultima(l, sizeof l)) return;
    if (!memcmp(log, "LOGESTENDIDO", 12)) {
        memcpy(log, l, 90);
    } else if (!memcmp(log, "LOGADICIONAL", 12)) {
        snprintf(b, 32, "cupons/%.6s.PRN", l);
        FILE *f = fopen(b, "rb");
        size_t n = f ? fread(b, 1, 4095, f) : 0;
        if (f) fclose(f);
        memcpy(log, b, n);
    } else {
        const char *e = l[12] == 'C' ? "CONFIRMADA" : l[12] == 'D' ? "DESFEITA" : "PENDENTE";
        int n = snprintf(b, 256, "CONTROLE=%s;CUPOM=%s;OPERACAO=%s;VALOR=%s;PARCELAS=%s;CARTAO=%s;"
                         "DATA=%.2s/%.2s/%.4s;HORA=%.2s:%.2s:%.2s;ESTADO=%s",
                         campo(l, 6, s[0]), campo(l + 6, 6, s[1]), campo(l + 60, 30, s[2]),
                         reais(strtoll(campo(l + 27, 12, s[3]), NULL, 10), v), campo(l + 39, 2, s[4]),
                         campo(l + 41, 19, s[5]), l + 13, l + 15, l + 17, l + 21, l + 23, l + 25, e);
        memcpy(log, b, n < 256 ? n : 255);
    }
}

int UltimaMensagemTEF(unsigned char *m)
{
    char s[256];
    le_mensagem(1, s, sizeof s);
    snprintf((char *)m, 21, "%s", s);
    return 0;
}

int ObtemUltimoErro(unsigned char *e)
{
    char s[256];
    le_mensagem(2, s, sizeof s);
    snprintf((char *)e, 256, "%s", s);
    return 0;
}

/* ---- special transactions (pinpad screen and CPF/CNPJ) ---- */

int TransacaoEspecial(int codigo, unsigned char *d)
{
    char s[40], b[256] = {0}, *p;
    int n = 0, r;
    switch (codigo) {
    case 106: /* message (32) + timeout (6) */
        anexa("pinpad_tela.txt", 0, "TEXTO: %s", campo(d, 32, s));
        return 0;
    case 107: /* " Confirma o CPF? ..." (32); answers 'O' in the first byte when confirmed */
        p = campo(d, 32, s);
        anexa("pinpad_tela.txt", 0, "CONFIRMA: %s", p);
        PRECISA(cbSolicitaConfirmacao);
        r = cbSolicitaConfirmacao(p);
        if (r != 0 && r != 1) return CANCELA();
        d[0] = r == 0 ? 'O' : 'N';
        return 0;
    case 121: /* 3 two-digit codes, a 32-character line; the document comes back from offset 6 (68 bytes) */
        p = campo(d + 6, 32, s);
        if (!*p) p = "DIGITE O CPF/CNPJ";
        anexa("pinpad_tela.txt", 0, "ENTRADA: %s", p);
        PRECISA(cbEntraNumero);
        if (cancelou(cbEntraNumero(p, b, "0", "0", 11, 14, 0))) return CANCELA();
        for (p = b; *p; p++) /* digits, with the usual . - / allowed between them */
            if (isdigit((unsigned char)*p) && n < 14) s[n++] = *p;
            else if (!strchr(".-/ ", *p)) { n = 0; break; }
        if (n != 11 && n != 14) return falha(NAO_REALIZADA, "CPF/CNPJ INVALIDO");
        memcpy(d + 6, s, n);
        memset(d + 6 + n, ' ', 62 - n);
        mensagens("CPF/CNPJ COLETADO", "");
        return 0;
    default:
        return falha(NAO_REALIZADA, "CODIGO NAO SUPORTADO");
    }
}

/* ---- registration, identification, pinpad tables ---- */

int IdentificacaoAutomacaoComercial(const char *nome, const char *versao, const char *reservado)
{
    (void)reservado;
    if (!nome || !*nome) return falha(NAO_REALIZADA, "AUTOMACAO SEM NOME");
    anexa("dposdrv_admin.txt", 1, "IDENTIFICACAO DA AUTOMACAO: %s %s", nome, versao ? versao : "");
    return 0;
}

int CadastraPDV(void)
{
    anexa("dposdrv_admin.txt", 1, "CADASTRA PDV");
    return 0;
}

/* 100 characters: fabricante 0-19, hardware 20-38, firmware 40-59, especificacao 60-63,
 * aplicacao 64-79, numero de serie 80-99 (from the host name) */
/* the stand-in's pinpad is unplugged while a file pinpad_desconectado exists in the current directory */
static int sem_pinpad(void)
{
    FILE *f = fopen("pinpad_desconectado", "r");
    if (!f) return 0;
    fclose(f);
    return falha(NAO_REALIZADA, "PINPAD NAO CONECTADO");
}

int LeIdentificacaoPinPad(unsigned char *d)
{
    char host[256] = "", serie[24];
    if (sem_pinpad()) return NAO_REALIZADA;
    unsigned h = 2166136261u;
    struct utsname u;
    gethostname(host, sizeof host - 1);
    for (const char *p = host; *p; p++) h = (h ^ (unsigned char)*p) * 16777619u;
    snprintf(serie, sizeof serie, "SN%08X", h);
    if (uname(&u) != 0) strcpy(u.machine, "?");
    snprintf((char *)d, 101, "%-20.20s%-19.19s %-20.20s%-4.4s%-16.16s%-20.20s",
             "STAND-IN", u.machine, "DPOSDRV STAND-IN 1", "0100", "STAND-IN 1.0", serie);
    return 0;
}

int ProcuraPinPad(unsigned char *d)
{
    return LeIdentificacaoPinPad(d);
}

/* erased tables are loaded again at the start of the next transaction (inicia) */
int ApagaTabelasPinPad(const char *porta)
{
    if (sem_pinpad()) return NAO_REALIZADA;
    anexa("dposdrv_admin.txt", 1, "APAGA TABELAS DO PINPAD, PORTA %s", porta ? porta : "");
    anexa("dposdrv_tabelas_apagadas", 0, "%s", porta ? porta : "");
    return 0;
}

int ForcaAtualizacaoTabelasPinpad(void)
{
    if (sem_pinpad()) return NAO_REALIZADA;
    anexa("dposdrv_admin.txt", 1, "ATUALIZA TABELAS DO PINPAD");
    return 0;
}

/* TEFd passes a StringBuilder of the default capacity (16) */
int VersaoDPOS(char *v)
{
    snprintf(v, 16, "STAND-IN 1.0");
    return 0;
}
