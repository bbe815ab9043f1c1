#!/usr/bin/python3
"""
servicos.py - REPLACEMENT (local stand-in) of the web services SyveTix calls, which cannot be
reached here. It is not the vendor's software and knows nothing of it beyond what SyveTix's own
C# callers send and parse. Everything it answers is computed from the requests it receives, from
its data file (servicos_dados.json, the companies it serves) and from the state it keeps.

It replaces, on 127.0.0.1:
  HTTP (default port 8765)
    /Servicos/<Metodo>          vendor API (MelnovoApi.urlApi + "Servicos/", Util.RetornaURLOnline())
    /transacao/pos?...          POS API, transaction list (MelnovoApi.urlApiPOS)
    /transacao/<id>             POS API, one transaction with its receipt
    /Api/VendasQrCode/<Metodo>  QR-code payment API (QrMelnovo.urlApi, winPrincipal.urlApi)
    /sistema/<arquivo>.zip      download server (Download.UrlEmail, the email.zip and clientM.zip
                                addresses of winPrincipal.PinPadETabelas.cs): zips built at start
    POST /pagar/<codigo>        not part of any API: the customer's bank approving a QR sale,
                                for testers and tests (SyveTix cannot pay its own sales)
  FTP (default port 2121, anonymous, read-only)
    /certificados/<Nome>.zip    certificate packages (MelnovoApi.urlFtp), from the state folder

GetContratoAtivo is the licence server: this replacement ALWAYS refuses it ("INATIVO").

Start:  python3 stubs/servicos.py [--porta-http 8765] [--porta-ftp 2121]
                                 [--estado stubs/dados_servicos] [--dados stubs/servicos_dados.json]
FTP needs Debian's python3-pyftpdlib (apt-get install -y python3-pyftpdlib); the rest is the
Python 3 standard library. SyveTix is pointed here by stubs/servicos.config placed beside it.
"""

import argparse
import base64
import datetime
import decimal
import io
import json
import logging
import os
import random
import sys
import threading
import unicodedata
import urllib.parse
import zipfile
from http.server import BaseHTTPRequestHandler, ThreadingHTTPServer

AQUI = os.path.dirname(os.path.abspath(__file__))

# The licence server's answer. Fixed on purpose: no data, setting or header changes it.
RECUSA_CONTRATO = "INATIVO"

# Status of stored card transactions (POS API); 2 is Status.CANCELADO in TrnPosTef.cs.
APROVADO, CANCELADO, NEGADO, PENDENTE, DESFEITO = 1, 2, 3, 4, 5
NOME_STATUS = {APROVADO: "APROVADO", CANCELADO: "CANCELADO", NEGADO: "NEGADO",
               PENDENTE: "PENDENTE", DESFEITO: "DESFEITO"}


# ---------------------------------------------------------------- helpers

def digitos(texto):
    return "".join(c for c in (texto or "") if c.isdigit())


def codigo(texto):
    """Codes compare as the program compares them: numbers by value ("0001" == "1")."""
    texto = (texto or "").strip()
    return str(int(texto)) if texto.isdigit() else texto.upper()


def inteiro(texto):
    texto = (texto or "").strip()
    return int(texto) if texto.isdigit() else 0


def valor_decimal(texto):
    """"10,00", "1.234,56" or "10.00" -> Decimal; None when it is not a value."""
    texto = (texto or "").strip()
    if "," in texto:
        texto = texto.replace(".", "").replace(",", ".")
    try:
        return decimal.Decimal(texto).quantize(decimal.Decimal("0.01"))
    except (decimal.InvalidOperation, ValueError):
        return None


def valor_br(valor):
    return "{:.2f}".format(valor).replace(".", ",")


def agora():
    return datetime.datetime.now().replace(microsecond=0)


def iso(momento):
    return momento.strftime("%Y-%m-%dT%H:%M:%S") if momento else None


def le_data(texto, fim=False):
    """Dates as the callers send them; a date without hour covers the whole day."""
    texto = (texto or "").strip()
    for formato in ("%Y-%m-%dT%H:%M:%S", "%Y-%m-%d %H:%M:%S", "%d/%m/%Y %H:%M:%S", "%Y%m%d%H%M%S"):
        try:
            return datetime.datetime.strptime(texto, formato)
        except ValueError:
            pass
    for formato in ("%Y-%m-%d", "%d/%m/%Y", "%Y%m%d"):
        try:
            dia = datetime.datetime.strptime(texto, formato)
            return dia.replace(hour=23, minute=59, second=59) if fim else dia
        except ValueError:
            pass
    return None


def le_hora(texto):
    for formato in ("%H:%M:%S", "%H:%M", "%H%M%S"):
        try:
            return datetime.datetime.strptime((texto or "").strip(), formato).time()
        except ValueError:
            pass
    return None


def ascii_maiusculo(texto):
    texto = unicodedata.normalize("NFKD", texto or "").encode("ascii", "ignore").decode("ascii")
    return texto.upper()


def crc16(texto):
    """CRC16-CCITT (polynomial 0x1021, start 0xFFFF), the checksum of a BR Code QR text."""
    crc = 0xFFFF
    for byte in texto.encode("utf-8"):
        crc ^= byte << 8
        for _ in range(8):
            crc = ((crc << 1) ^ 0x1021) if crc & 0x8000 else (crc << 1)
            crc &= 0xFFFF
    return "{:04X}".format(crc)


def campo_emv(ident, conteudo):
    return "{}{:02d}{}".format(ident, len(conteudo), conteudo)


def texto_qr(chave, valor, nome, cidade, txid):
    """A QR text in the BR Code (EMV) layout: key, amount, receiver, city, txid and CRC."""
    texto = (campo_emv("00", "01") + campo_emv("01", "12")
             + campo_emv("26", campo_emv("00", "br.gov.bcb.pix") + campo_emv("01", chave))
             + campo_emv("52", "0000") + campo_emv("53", "986")
             + campo_emv("54", "{:.2f}".format(valor)) + campo_emv("58", "BR")
             + campo_emv("59", ascii_maiusculo(nome)[:25]) + campo_emv("60", ascii_maiusculo(cidade)[:15])
             + campo_emv("62", campo_emv("05", txid)) + "6304")
    return texto + crc16(texto)


# ---------------------------------------------------------------- state

class Estado:
    """Everything the replacement learns, in <estado>/estado.json (written after each change)."""

    def __init__(self, pasta):
        self.trava = threading.RLock()
        self.arquivo = os.path.join(pasta, "estado.json")
        self.d = {"pdvs": {}, "transacoes": [], "proximaTransacao": 1, "segundoPlano": [],
                  "qr": {"lojas": {}, "caixas": {}, "vendas": {}, "proximoCodigo": 1}}
        if os.path.exists(self.arquivo):
            with open(self.arquivo, encoding="utf-8") as f:
                self.d.update(json.load(f))

    def salvar(self):
        temporario = self.arquivo + ".tmp"
        with open(temporario, "w", encoding="utf-8") as f:
            json.dump(self.d, f, ensure_ascii=False, indent=1)
        os.replace(temporario, self.arquivo)


class Resposta:
    def __init__(self, corpo, status=200, tipo="text/plain; charset=utf-8"):
        if not isinstance(corpo, (str, bytes)):
            corpo, tipo = json.dumps(corpo, ensure_ascii=False), "application/json; charset=utf-8"
        self.corpo = corpo.encode("utf-8") if isinstance(corpo, str) else corpo
        self.status, self.tipo = status, tipo


def erro(mensagem, status=400):
    return Resposta("[ERRO]: " + mensagem, status)


# ---------------------------------------------------------------- the services

class Servicos:
    def __init__(self, arquivo_dados, pasta_estado):
        with open(arquivo_dados, encoding="utf-8") as f:
            self.dados = json.load(f)
        os.makedirs(pasta_estado, exist_ok=True)
        self.estado = Estado(pasta_estado)
        self.pasta_ftp = os.path.join(pasta_estado, "ftp")
        self.pasta_certificados = os.path.join(self.pasta_ftp, "certificados")
        self.pasta_sistema = os.path.join(pasta_estado, "sistema")
        os.makedirs(self.pasta_certificados, exist_ok=True)
        os.makedirs(self.pasta_sistema, exist_ok=True)
        self.monta_downloads()

    # -- data file

    def empresa(self, cnpj):
        cnpj = digitos(cnpj)
        return next((e for e in self.dados["empresas"] if cnpj and digitos(e["cnpj"]) == cnpj), None)

    def nome_tabela(self, tabela, cod, prefixo):
        return self.dados.get(tabela, {}).get(codigo(cod)) or "{} {}".format(prefixo, cod).strip()

    # -- downloads (Download.UrlEmail, winPrincipal.PinPadETabelas.cs): placeholders, never binaries

    def monta_downloads(self):
        pacotes = {"email.zip": "Email.exe", "clientM.zip": "ClientM/ClientM.exe"}
        for pacote, programa in pacotes.items():
            texto = ("Placeholder for {} served by stubs/servicos.py, the local replacement of the "
                     "download server. It is a text file, not a program.\n").format(os.path.basename(programa))
            with zipfile.ZipFile(os.path.join(self.pasta_sistema, pacote), "w", zipfile.ZIP_DEFLATED) as z:
                z.writestr(programa, texto)

    def download(self, nome):
        caminho = os.path.join(self.pasta_sistema, os.path.basename(nome))
        if not os.path.isfile(caminho):
            return erro("arquivo nao encontrado", 404)
        with open(caminho, "rb") as f:
            return Resposta(f.read(), 200, "application/zip")

    # -- certificates (GetCertificado, FTP)

    def certificado(self, nome):
        """Zip of <Nome>.key and <Nome>.crt for Nome = <cnpj>_<filial>_<codigoTef>_<pdv>
        (CriaArquivoDpos); None when Nome names no PDV of a known company."""
        partes = (nome or "").split("_")
        if len(partes) != 4 or not all(p.isdigit() for p in partes):
            return None
        cnpj, filial, codigo_tef, pdv = partes
        empresa = self.empresa(cnpj)
        if (empresa is None or codigo(filial) != codigo(empresa["filial"])
                or codigo(codigo_tef) != codigo(empresa["codigoTef"])):
            return None
        caminho = os.path.join(self.pasta_certificados, nome + ".zip")
        with self.estado.trava:
            if not os.path.exists(caminho):
                texto = ("Placeholder VPN {{}} for PDV {} of {} ({}), made by stubs/servicos.py on {}. "
                         "Not a real key or certificate.\n").format(pdv, empresa["razaoSocial"], cnpj, iso(agora()))
                temporario = caminho + ".tmp"
                with zipfile.ZipFile(temporario, "w", zipfile.ZIP_DEFLATED) as z:
                    z.writestr(nome + ".key", texto.format("key"))
                    z.writestr(nome + ".crt", texto.format("certificate"))
                os.replace(temporario, caminho)
        with open(caminho, "rb") as f:
            return f.read()

    def certificado_ftp(self, caminho):
        """FTP asks for a file: build the package first when it names a known PDV."""
        pasta, arquivo = os.path.split(os.path.abspath(caminho))
        if pasta == os.path.abspath(self.pasta_certificados) and arquivo.lower().endswith(".zip"):
            self.certificado(arquivo[:-4])

    # -- vendor API: /Servicos/<Metodo>

    def servicos(self, metodo, h):
        tratadores = {
            "getconfiguracaoinicialtef": self.get_configuracao_inicial_tef,
            "getdadoscliente": self.get_dados_cliente,
            "setpdvmicro": self.set_pdv_micro,
            "getmicrodiferenteempresafilialpdv": self.get_micro_diferente,
            "getcontratoativo": self.get_contrato_ativo,
            "getparametrosespeciais": self.get_parametros_especiais,
            "settransacao": self.set_transacao,
            "gettransacoes": self.get_transacoes,
            "executarsegundoplano": self.executar_segundo_plano,
            "getcertificado": self.get_certificado,
        }
        tratador = tratadores.get(metodo.lower())
        return tratador(h) if tratador else erro("metodo desconhecido: " + metodo, 404)

    def get_configuracao_inicial_tef(self, h):
        """Headers empresa, cnpj. Answer, as CriaArquivoDpos, ValidarDadosEmpresa and
        DadosInstalacaopdv split it:
        razao social|produto;cnpj;codigo TEF;filial;porta;arquivo privado;tecnologia|...|nome fantasia|"""
        e = self.empresa(h.get("cnpj"))
        if e is None:
            return Resposta("ERRO - EMPRESA NAO ENCONTRADA", 404)
        linhas = [";".join([produto, digitos(e["cnpj"]), e["codigoTef"], e["filial"], e["porta"],
                            e["arquivoPrivado"], e["tecnologia"]]) for produto in e["produtos"]]
        return Resposta("|".join([e["razaoSocial"]] + linhas + [e["nomeFantasia"], ""]))

    def get_dados_cliente(self, h):
        """Headers empresa, codigoempresa (código TEF), tecnologia. Answer
        razao social|cnpj|codigo TEF|filial|tecnologia (RetornaDadosEmpresa takes field 1)."""
        cod, tecnologia = codigo(h.get("codigoempresa")), h.get("tecnologia").strip().upper()
        for e in self.dados["empresas"]:
            if codigo(e["codigoTef"]) == cod and (not tecnologia or e["tecnologia"].upper() == tecnologia):
                return Resposta("|".join([e["razaoSocial"], digitos(e["cnpj"]), e["codigoTef"],
                                          e["filial"], e["tecnologia"]]))
        return Resposta("ERRO - EMPRESA NAO ENCONTRADA", 404)

    @staticmethod
    def chave_pdv(cnpj, empresa, filial, pdv):
        return "|".join([digitos(cnpj), codigo(empresa), codigo(filial), codigo(pdv)])

    def set_pdv_micro(self, h):
        """Records which machine (hostname) uses PDV <pdv> of cnpjemitente/codigoempresa/codigofilial."""
        if self.empresa(h.get("cnpjemitente")) is None:
            return Resposta("NAO ENCONTRADO")
        if not h.get("pdv").strip() or not h.get("hostname").strip():
            return Resposta("DADOS INCOMPLETOS")
        chave = self.chave_pdv(h.get("cnpjemitente"), h.get("codigoempresa"), h.get("codigofilial"), h.get("pdv"))
        registro = {campo: h.get(campo) for campo in ("hostname", "ipaddress", "mac", "versao", "driverpinpad",
                                                     "idpinpad", "observacao")}
        registro["atualizadoEm"] = iso(agora())
        with self.estado.trava:
            self.estado.d["pdvs"][chave] = registro
            self.estado.salvar()
        return Resposta("OK")

    def get_micro_diferente(self, h):
        """S when the PDV is recorded for another machine than CodigoMicro, N otherwise."""
        chave = self.chave_pdv(h.get("cnpj"), h.get("CodigoEmpresa"), h.get("CodigoFilial"), h.get("CodigoPDV"))
        with self.estado.trava:
            registro = self.estado.d["pdvs"].get(chave)
        micro = h.get("CodigoMicro").strip().upper()
        return Resposta("S" if registro and registro["hostname"].strip().upper() != micro else "N")

    def get_contrato_ativo(self, h):
        """The licence server. Always refuses, whatever it is asked."""
        return Resposta(RECUSA_CONTRATO)

    def get_parametros_especiais(self, h):
        e = self.empresa(h.get("cnpj"))
        parametros = e.get("parametrosEspeciais", {}) if e else {}
        return Resposta("|".join("{}¬{}".format(k, v) for k, v in parametros.items()))

    def set_transacao(self, h):
        """Headers of MelnovoApi.EnviarTransacao. Stores the transaction, or updates the stored one
        with the same CNPJ, PDV and NSU; a cancellation (CodigoServico 3 or CodigoResposta 78)
        cancels the stored transaction with its NSU."""
        cnpj, nsu = digitos(h.get("Cnpj")), h.get("Nsu").strip()
        valor = valor_decimal(h.get("ValorTotal"))
        if not cnpj or not nsu:
            return erro("Cnpj e Nsu obrigatorios")
        if valor is None:
            return erro("ValorTotal invalido")
        resposta_cod = h.get("CodigoResposta").strip()
        cancelamento = h.get("CodigoServico").strip() == "3" or resposta_cod == "78"
        if cancelamento:
            status = CANCELADO
        elif resposta_cod in ("0", "00"):
            status = APROVADO
        elif resposta_cod == "99":
            status = DESFEITO
        elif not resposta_cod:
            status = PENDENTE
        else:
            status = NEGADO
        momento = le_data(h.get("DataHoraTransacaoPos")) or agora()
        e = self.empresa(cnpj)
        with self.estado.trava:
            transacoes = self.estado.d["transacoes"]
            if cancelamento:
                original = next((t for t in transacoes if t["cnpj"] == cnpj and codigo(t["nsu"]) == codigo(nsu)
                                 and t["status"] != CANCELADO), None)
                if original:
                    original["status"], original["dataCancelamento"] = CANCELADO, iso(momento)
                    self.estado.salvar()
                    return Resposta("OK")
            existente = next((t for t in transacoes if t["cnpj"] == cnpj and codigo(t["nsu"]) == codigo(nsu)
                              and codigo(t["pdv"]) == codigo(h.get("CodigoPdv"))), None)
            t = existente or {"id": self.estado.d["proximaTransacao"], "dataComprovante": None,
                              "dataServer": iso(agora())}
            t.update({
                "cnpj": cnpj,
                "razaoSocial": e["razaoSocial"] if e else h.get("RazaoSocial"),
                "nomeFantasia": e["nomeFantasia"] if e else h.get("NomeFantasia"),
                "tecnologia": h.get("Tecnologia"), "tecnologiaIdentificacao": h.get("TecnologiaIdentificacao"),
                "codigoEmpresa": h.get("CodigoEmpresa"), "codigoFilial": h.get("CodigoFilial"),
                "codigoEstabelecimento": h.get("CodigoEstabelecimento"),
                "dataMensagem": h.get("DataHoraTransacaoPos"), "dataHora": iso(momento),
                "valor": str(valor), "valorTaxa": str(valor_decimal(h.get("ValorTaxaPos")) or 0),
                "nsu": nsu, "nsuHost": h.get("NsuHost"), "autorizacao": h.get("CodigoAutorizacao"),
                "parcelas": inteiro(h.get("Parcelas")), "numeroCartao": h.get("NumeroCartao"),
                "pdv": h.get("CodigoPdv"), "codigoResposta": resposta_cod,
                "codigoRede": h.get("CodigoRede") or "99", "codigoBandeira": h.get("CodigoBandeira") or "99",
                "codigoServico": h.get("CodigoServico") or "99", "mensagemErro": h.get("MensagemErroPos"),
                "status": status,
            })
            if existente is None:
                transacoes.append(t)
                self.estado.d["proximaTransacao"] += 1
            self.estado.salvar()
        return Resposta("OK")

    def filtra_transacoes(self, cnpj, inicio=None, fim=None):
        with self.estado.trava:
            lista = [dict(t) for t in self.estado.d["transacoes"] if t["cnpj"] == digitos(cnpj)]
        for t in lista:
            t["momento"] = le_data(t["dataHora"])
        return sorted((t for t in lista if (inicio is None or t["momento"] >= inicio)
                       and (fim is None or t["momento"] <= fim)), key=lambda t: (t["momento"], t["id"]))

    @staticmethod
    def pagina(lista, numero, tamanho):
        total = len(lista)
        paginas = (total + tamanho - 1) // tamanho
        numero = max(1, numero)
        itens = lista[(numero - 1) * tamanho: numero * tamanho]
        primeiro = (numero - 1) * tamanho + 1 if itens else 0
        return itens, {"total": total, "paginas": paginas, "numero": numero, "primeiro": primeiro,
                       "ultimo": primeiro + len(itens) - 1 if itens else 0,
                       "anterior": numero > 1, "proxima": numero < paginas}

    def get_transacoes(self, h):
        """Headers token, cnpj, dataInicio, dataFim, horaInicio, horaFim, numPdv, numeroPagina,
        qtdePorPagina (empty: the server's page size of 50), retornaJson, Nsu. Answers the stored
        transactions as RelatorioTrnConsulta JSON (the program has no caller of it to say more)."""
        if not digitos(h.get("cnpj")):
            return erro("cnpj obrigatorio")
        inicio, fim = le_data(h.get("dataInicio")), le_data(h.get("dataFim"), fim=True)
        hora_inicio, hora_fim = le_hora(h.get("horaInicio")), le_hora(h.get("horaFim"))
        lista = [t for t in self.filtra_transacoes(h.get("cnpj"), inicio, fim)
                 if (hora_inicio is None or t["momento"].time() >= hora_inicio)
                 and (hora_fim is None or t["momento"].time() <= hora_fim)
                 and (not h.get("numPdv").strip() or codigo(t["pdv"]) == codigo(h.get("numPdv")))
                 and (not h.get("Nsu").strip() or codigo(t["nsu"]) == codigo(h.get("Nsu")))]
        tamanho = inteiro(h.get("qtdePorPagina")) or 50
        itens, p = self.pagina(lista, inteiro(h.get("numeroPagina")) or 1, tamanho)
        return Resposta({"PaginaAtual": p["numero"], "UltimaPagina": p["paginas"], "QtdeRegistrosPorPagina": tamanho,
                         "Transacoes": [self.transacao_consulta(t) for t in itens]})

    def transacao_consulta(self, t):
        return {
            "Origem": t["tecnologia"], "CodigoEmpresa": inteiro(t["codigoEmpresa"]),
            "RazaoSocial": t["razaoSocial"], "NomeFantasia": t["nomeFantasia"], "CNPJ": t["cnpj"],
            "RedeCodigo": inteiro(t["codigoRede"]), "RedeNome": self.nome_tabela("redes", t["codigoRede"], "REDE"),
            "BandeiraCodigo": inteiro(t["codigoBandeira"]),
            "BandeiraNome": self.nome_tabela("bandeiras", t["codigoBandeira"], "BANDEIRA"),
            "ServicoCodigo": inteiro(t["codigoServico"]),
            "ServicoDescricao": self.nome_tabela("servicos", t["codigoServico"], "SERVICO"),
            "GrupoServicoDescricao": self.nome_tabela("servicos", t["codigoServico"], "SERVICO"),
            "TransacaoCodigo": t["id"], "TransacaoDataMensagem": t["dataHora"], "TransacaoNSU": t["nsu"],
            "TransacaoCodigoEstabelecimento": t["codigoEstabelecimento"],
            "TransacaoDataHoraEstabelecimento": t["dataHora"], "TransacaoDataHoraAdministradora": t["dataHora"],
            "TransacaoDataHoraServer": t["dataServer"], "TransacaoValor": float(t["valor"]),
            "TransacaoValorTaxaServico": float(t["valorTaxa"]), "TransacaoNumeroConta": t["numeroCartao"],
            "TransacaoCodigoAutorizacao": t["autorizacao"], "TransacaoNsuHost": t["nsuHost"],
            "TransacaoStatusMensagem": NOME_STATUS[t["status"]], "TransacaoCodResposta": t["codigoResposta"],
            "TransacaoQtdParcelas": t["parcelas"], "TransacaoCodigoEmpresa": t["codigoEmpresa"],
            "TransacaoCodigoFilial": t["codigoFilial"], "TransacaoCodigoRede": t["codigoRede"],
            "TransacaoCodigoBandeira": t["codigoBandeira"], "TransacaoCodigoServico": inteiro(t["codigoServico"]),
            "TransacaoTerminal": t["pdv"], "TransacaoMensagemErro": t["mensagemErro"],
            "TransacaoTecnologiaSalvou": t["tecnologiaIdentificacao"],
        }

    def executar_segundo_plano(self, h):
        """Accepted and recorded (the last 100); there is no background work to do here."""
        with self.estado.trava:
            fila = self.estado.d["segundoPlano"]
            fila.append({"controller": h.get("controller"), "metodo": h.get("metodo"),
                         "cnpj": h.get("cnpj"), "em": iso(agora())})
            del fila[:-100]
            self.estado.salvar()
        return Resposta("OK")

    def get_certificado(self, h):
        """Headers Nome, Descricao. Answers the Base64 of the zip holding <Nome>.key."""
        pacote = self.certificado(h.get("Nome").strip())
        if pacote is None:
            return erro("certificado nao encontrado para " + h.get("Nome"), 404)
        return Resposta(base64.b64encode(pacote).decode("ascii"))

    # -- POS API: /transacao/pos and /transacao/<id>

    def detalhe_pos(self, t):
        servico = {"id": inteiro(t["codigoServico"]), "nome": self.nome_tabela("servicos", t["codigoServico"], "SERVICO")}
        return {
            "id": t["id"], "cnpj": t["cnpj"], "dataMensagem": t["dataMensagem"],
            "dataEstabelecimento": t["dataHora"], "dataAdministradora": t["dataHora"],
            "dataServer": t["dataServer"], "dataComprovante": t["dataComprovante"],
            "valor": float(t["valor"]), "valorTaxa": int(decimal.Decimal(t["valorTaxa"])),
            "parcela": t["parcelas"], "pdv": t["pdv"], "origem": t["tecnologia"],
            "cartao": {"numero": t["numeroCartao"], "vencimento": None},
            "formaPgto": 2 if t["parcelas"] > 1 else 1,
            "status": {"id": t["status"], "valor": NOME_STATUS[t["status"]]},
            "codigoResposta": t["codigoResposta"], "mensagem": t["mensagemErro"] or None,
            "nsu": t["nsu"], "nsuHost": t["nsuHost"], "pagamentoId": None, "autorizacao": t["autorizacao"],
            "codigoRefId": None, "isSplit": False, "isSplitPrimario": False, "isSplitHeader": None,
            "empresa": {"id": inteiro(t["codigoEmpresa"]), "nome": t["nomeFantasia"], "razao": t["razaoSocial"],
                        "cnpj": t["cnpj"]},
            "adquirente": {"id": inteiro(t["codigoRede"]), "nome": self.nome_tabela("redes", t["codigoRede"], "REDE")},
            "bandeira": {"id": inteiro(t["codigoBandeira"]),
                         "nome": self.nome_tabela("bandeiras", t["codigoBandeira"], "BANDEIRA")},
            "servico": servico, "grupoServico": dict(servico), "splits": [],
            "acoes": {"pendente": t["status"] == PENDENTE, "solicitadoAlteracaoStatus": False},
        }

    @staticmethod
    def autorizado(h):
        autorizacao = h.get("Authorization").strip()
        return autorizacao.lower().startswith("bearer ") and len(autorizacao) > 7

    def pos_lista(self, consulta, h):
        """GET pos?cnpj&DataInicial&DataFinal[&PaginaNumero][&QtdRegistro][&PDV][&Adquirente]
        [&Bandeira][&GrupoServico][&Status][&Autorizacao][&NSU] (lists repeat the parameter)."""
        if not self.autorizado(h):
            return erro("Authorization Bearer ausente", 401)
        q = {k.lower(): v for k, v in urllib.parse.parse_qs(consulta, keep_blank_values=True).items()}
        um = lambda nome: (q.get(nome) or [""])[0]
        inicio, fim = le_data(um("datainicial")), le_data(um("datafinal"), fim=True)
        if not digitos(um("cnpj")) or inicio is None or fim is None:
            return erro("cnpj, DataInicial e DataFinal obrigatorios (DataInicial=yyyy-MM-ddTHH:mm:ss)")
        filtros = {nome: {codigo(v) for v in q.get(nome, []) if v.strip()}
                   for nome in ("pdv", "adquirente", "bandeira", "gruposervico", "status", "autorizacao", "nsu")}

        def passa(nome, *valores):
            return not filtros[nome] or any(codigo(str(v)) in filtros[nome] for v in valores)

        lista = []
        for t in self.filtra_transacoes(um("cnpj"), inicio, fim):
            nome_status = NOME_STATUS[t["status"]]
            if (passa("pdv", t["pdv"])
                    and passa("adquirente", t["codigoRede"], self.nome_tabela("redes", t["codigoRede"], "REDE"))
                    and passa("bandeira", t["codigoBandeira"],
                              self.nome_tabela("bandeiras", t["codigoBandeira"], "BANDEIRA"))
                    and passa("gruposervico", t["codigoServico"],
                              self.nome_tabela("servicos", t["codigoServico"], "SERVICO"))
                    and passa("status", t["status"], nome_status, nome_status[:-1] + "A")
                    and passa("autorizacao", t["autorizacao"]) and passa("nsu", t["nsu"])):
                lista.append(t)
        tamanho = min(max(inteiro(um("qtdregistro")) or 100, 1), 100)
        itens, p = self.pagina(lista, inteiro(um("paginanumero")) or 1, tamanho)

        def resumo(*status):
            escolhidas = [t for t in lista if not status or t["status"] in status]
            return {"quantidade": len(escolhidas),
                    "valorTotal": float(sum(decimal.Decimal(t["valor"]) for t in escolhidas))}

        return Resposta({
            "resumo": {"todas": resumo(), "aprovadas": resumo(APROVADO), "pendentes": resumo(PENDENTE),
                       "negadas": resumo(NEGADO), "canceladas": resumo(CANCELADO), "desfeitas": resumo(DESFEITO)},
            "paginaAtual": p["numero"], "itensPorPagina": tamanho, "quantidadeDePaginas": p["paginas"],
            "quantidadeTotalDeItens": p["total"], "primeiroRegistro": p["primeiro"], "ultimoRegistro": p["ultimo"],
            "paginaAnterior": p["anterior"], "paginaProxima": p["proxima"],
            "data": [self.detalhe_pos(t) for t in itens],
        })

    def comprovante(self, t):
        d = self.detalhe_pos(t)
        numero = (t["numeroCartao"] or "").strip()
        cnpj = t["cnpj"]
        if len(cnpj) == 14:
            cnpj = "{}.{}.{}/{}-{}".format(cnpj[:2], cnpj[2:5], cnpj[5:8], cnpj[8:12], cnpj[12:])
        linhas = [t["razaoSocial"] or "", "CNPJ: " + cnpj,
                  "{}  {}".format(d["adquirente"]["nome"], d["bandeira"]["nome"]), d["servico"]["nome"],
                  "CARTAO: ************" + (numero[-4:] if numero else "0000"),
                  "VALOR: R$ {}  PARCELAS: {}".format(valor_br(decimal.Decimal(t["valor"])), max(t["parcelas"], 1)),
                  "NSU: {}  AUT: {}".format(t["nsu"], t["autorizacao"]),
                  "PDV: {}  {}".format(t["pdv"], le_data(t["dataHora"]).strftime("%d/%m/%Y %H:%M:%S"))]
        if t["status"] != APROVADO:
            linhas.append("TRANSACAO " + NOME_STATUS[t["status"]])
        return "\n".join(linhas)

    def pos_comprovante(self, ident, h):
        """GET <id>: TransacaoComprovantePOS; the first answer also records the receipt's date
        (dataComprovante), so later ones are reprints."""
        if not self.autorizado(h):
            return erro("Authorization Bearer ausente", 401)
        with self.estado.trava:
            t = next((t for t in self.estado.d["transacoes"] if str(t["id"]) == ident), None)
            if t is None:
                return erro("transacao nao encontrada", 404)
            resposta = dict(self.detalhe_pos(t), comprovante=self.comprovante(t))
            if t["dataComprovante"] is None:
                t["dataComprovante"] = iso(agora())
                self.estado.salvar()
        return Resposta(resposta)

    # -- QR API: /Api/VendasQrCode/<Metodo>

    def qr(self, metodo, h):
        tratadores = {
            "setempresaqrcode": self.set_empresa_qr,
            "setcaixaqrcode": self.set_caixa_qr,
            "setvendaqrcode": self.set_venda_qr,
            "getinformacoesvendaqrcode": self.get_informacoes_venda_qr,
            "setestornavendaqrcode": self.set_estorna_venda_qr,
            "setremovevendaqrcode": self.set_remove_venda_qr,
        }
        tratador = tratadores.get(metodo.lower())
        return tratador(h) if tratador else erro("metodo desconhecido: " + metodo, 404)

    def set_empresa_qr(self, h):
        """Headers strToken, Cnpj, LojaId, Integrador, Latitude, Longitude, Horarios."""
        cnpj, loja = digitos(h.get("Cnpj")), h.get("LojaId").strip()
        if not cnpj or not loja:
            return erro("Cnpj e LojaId obrigatorios")
        chave = cnpj + "|" + loja
        with self.estado.trava:
            lojas = self.estado.d["qr"]["lojas"]
            if chave in lojas:
                return erro("external_id is already assigned to this user")
            lojas[chave] = {"Cnpj": cnpj, "LojaId": loja, "Integrador": h.get("Integrador"),
                            "Latitude": h.get("Latitude"), "Longitude": h.get("Longitude"),
                            "Horarios": h.get("Horarios"), "DataCadastro": iso(agora())}
            self.estado.salvar()
            return Resposta(lojas[chave])

    def set_caixa_qr(self, h):
        """Headers strToken, Cnpj, LojaId, Integrador, NomeCaixa, CaixaId."""
        cnpj, caixa = digitos(h.get("Cnpj")), h.get("CaixaId").strip()
        if not cnpj or not caixa:
            return erro("Cnpj e CaixaId obrigatorios")
        chave = cnpj + "|" + caixa
        with self.estado.trava:
            caixas = self.estado.d["qr"]["caixas"]
            if chave in caixas:
                return erro("point of sale with corresponding user and id exists")
            caixas[chave] = {"Cnpj": cnpj, "LojaId": h.get("LojaId"), "Integrador": h.get("Integrador"),
                             "NomeCaixa": h.get("NomeCaixa"), "CaixaId": caixa, "DataCadastro": iso(agora())}
            self.estado.salvar()
            return Resposta(caixas[chave])

    @staticmethod
    def retorno_venda(v):
        return {"Codigo": v["Codigo"], "Status": v["Status"], "Valor": v["Valor"],
                "CodigoAutorizacao": v["CodigoAutorizacao"], "PagamentoId": v["PagamentoId"],
                "DataHora": v["DataHora"], "CnpjIntegrador": v["Cnpj"]}

    def venda(self, h):
        """The sale named by CodigoVenda, when it belongs to Cnpj (caller holds the lock)."""
        v = self.estado.d["qr"]["vendas"].get(codigo(h.get("CodigoVenda")))
        return v if v and v["Cnpj"] == digitos(h.get("Cnpj")) else None

    def set_venda_qr(self, h):
        """Headers strToken, Cnpj, [CnpjEc], Valor, Integrador, CaixaId, [TelCliente].
        Creates a PENDENTE sale; answers VendaQrCode (Codigo, Origem, Valor, qr_code)."""
        cnpj, valor = digitos(h.get("Cnpj")), valor_decimal(h.get("Valor"))
        if not cnpj:
            return erro("Cnpj obrigatorio")
        if valor is None or valor <= 0:
            return erro("Valor invalido: " + h.get("Valor"))
        integrador = h.get("Integrador").strip().upper() or "PIX"
        recebedor = self.empresa(h.get("CnpjEc")) or self.empresa(cnpj)
        with self.estado.trava:
            qr = self.estado.d["qr"]
            numero = qr["proximoCodigo"]
            qr["proximoCodigo"] += 1
            v = {"Codigo": numero, "Cnpj": cnpj, "CnpjEc": digitos(h.get("CnpjEc")), "Valor": valor_br(valor),
                 "Integrador": integrador, "CaixaId": h.get("CaixaId"), "TelCliente": h.get("TelCliente"),
                 "Status": "PENDENTE", "CodigoAutorizacao": "", "PagamentoId": "", "DataHora": "",
                 "CriadaEm": iso(agora()),
                 "qr_code": texto_qr(digitos(h.get("CnpjEc")) or cnpj, valor,
                                     recebedor["razaoSocial"] if recebedor else "RECEBEDOR " + cnpj,
                                     recebedor.get("cidade", "BRASIL") if recebedor else "BRASIL",
                                     "SYVETIX{:010d}".format(numero))}
            qr["vendas"][str(numero)] = v
            self.estado.salvar()
        return Resposta({"Codigo": numero, "Origem": integrador, "Valor": v["Valor"], "qr_code": v["qr_code"]})

    def get_informacoes_venda_qr(self, h):
        """Headers strToken, Cnpj, [CnpjEc], CodigoVenda, [Tentativas]: RetornoTransacaoQrCode."""
        with self.estado.trava:
            v = self.venda(h)
            return Resposta(self.retorno_venda(v)) if v else erro("venda nao encontrada", 404)

    def set_estorna_venda_qr(self, h):
        """Refunds an APROVADO sale (Status CANCELADA)."""
        with self.estado.trava:
            v = self.venda(h)
            if v is None:
                return erro("venda nao encontrada", 404)
            if v["Status"] != "APROVADO":
                return Resposta("Venda não se encontra aprovada (status {})".format(v["Status"]), 409)
            v["Status"], v["DataHora"] = "CANCELADA", agora().strftime("%d/%m/%Y %H:%M:%S")
            self.estado.salvar()
            return Resposta(self.retorno_venda(v))

    def set_remove_venda_qr(self, h):
        """Removes a PENDENTE sale (its status becomes REMOVIDA, "status: 86"); any other status
        answers "diferente de aguardando", with "status: 00" when the sale is approved."""
        with self.estado.trava:
            v = self.venda(h)
            if v is None:
                return erro("venda nao encontrada", 404)
            if v["Status"] != "PENDENTE":
                situacao = "00" if v["Status"] == "APROVADO" else v["Status"]
                return Resposta("Venda com status diferente de aguardando pagamento - status: " + situacao, 409)
            v["Status"], v["DataHora"] = "REMOVIDA", agora().strftime("%d/%m/%Y %H:%M:%S")
            self.estado.salvar()
            return Resposta("Venda {} removida - status: 86".format(v["Codigo"]))

    def pagar(self, numero):
        """POST /pagar/<codigo>: the customer's bank approves a PENDENTE sale."""
        with self.estado.trava:
            v = self.estado.d["qr"]["vendas"].get(codigo(numero))
            if v is None:
                return erro("venda nao encontrada", 404)
            if v["Status"] != "PENDENTE":
                return erro("venda {} com status {} nao pode ser paga".format(v["Codigo"], v["Status"]), 409)
            v.update({"Status": "APROVADO", "CodigoAutorizacao": "{:06d}".format(random.randrange(10 ** 6)),
                      "PagamentoId": str(random.randrange(10 ** 10, 10 ** 11)),
                      "DataHora": agora().strftime("%d/%m/%Y %H:%M:%S")})
            self.estado.salvar()
            return Resposta(self.retorno_venda(v))


# ---------------------------------------------------------------- HTTP

class Cabecalhos:
    """Request headers by name, any case; "" when absent. http.server reads them as Latin-1:
    values that are UTF-8 bytes are decoded again, and %XX escapes (SyveTix sends characters
    outside ASCII so, Util.CabecalhoAscii) are undone."""

    def __init__(self, cabecalhos):
        self.cabecalhos = cabecalhos

    def get(self, nome):
        valor = self.cabecalhos.get(nome) or ""
        try:
            valor = valor.encode("latin-1").decode("utf-8")
        except (UnicodeEncodeError, UnicodeDecodeError):
            pass
        return urllib.parse.unquote(valor)


def manipulador(servicos):
    class Manipulador(BaseHTTPRequestHandler):
        server_version = "servicos-substitutos/1.0"

        def do_GET(self):
            self.trata("GET")

        def do_POST(self):
            self.trata("POST")

        def trata(self, verbo):
            tamanho = int(self.headers.get("Content-Length") or 0)
            if tamanho:
                self.rfile.read(tamanho)  # no caller sends a body (ApiRequest's sCorpo is always "")
            url = urllib.parse.urlsplit(self.path)
            partes = [urllib.parse.unquote(p) for p in url.path.split("/") if p]
            baixo = [p.lower() for p in partes]
            h = Cabecalhos(self.headers)
            try:
                if len(partes) == 2 and baixo[0] == "servicos":
                    resposta = servicos.servicos(partes[1], h)
                elif len(partes) == 3 and baixo[:2] == ["api", "vendasqrcode"]:
                    resposta = servicos.qr(partes[2], h)
                elif len(partes) == 2 and baixo == ["transacao", "pos"] and verbo == "GET":
                    resposta = servicos.pos_lista(url.query, h)
                elif len(partes) == 2 and baixo[0] == "transacao" and verbo == "GET":
                    resposta = servicos.pos_comprovante(partes[1], h)
                elif len(partes) == 2 and baixo[0] == "sistema" and verbo == "GET":
                    resposta = servicos.download(partes[1])
                elif len(partes) == 2 and baixo[0] == "pagar":
                    resposta = servicos.pagar(partes[1]) if verbo == "POST" else erro("use POST", 405)
                else:
                    resposta = erro("caminho desconhecido: " + url.path, 404)
            except Exception as e:  # answer the error instead of dropping the connection
                logging.exception("erro em %s", self.path)
                resposta = erro("{}: {}".format(type(e).__name__, e), 500)
            self.send_response(resposta.status)
            self.send_header("Content-Type", resposta.tipo)
            self.send_header("Content-Length", str(len(resposta.corpo)))
            self.end_headers()
            self.wfile.write(resposta.corpo)
            if resposta.tipo.startswith(("text/", "application/json")):
                resumo = resposta.corpo[:160].decode("utf-8", "replace")
            else:
                resumo = "<{} bytes>".format(len(resposta.corpo))
            logging.info("%s %s -> %d %s", verbo, self.path, resposta.status, resumo)

        def log_message(self, formato, *args):
            pass  # trata() logs each request with its answer

    return Manipulador


# ---------------------------------------------------------------- FTP

def pyftpdlib_presente():
    try:
        from pyftpdlib.handlers import FTPHandler  # noqa: F401
        return True
    except Exception:
        return False


def inicia_ftp(servicos, porta):
    from pyftpdlib.authorizers import DummyAuthorizer
    from pyftpdlib.handlers import FTPHandler
    from pyftpdlib.servers import FTPServer

    autorizador = DummyAuthorizer()
    autorizador.add_anonymous(servicos.pasta_ftp, perm="elr")  # list and read only

    class Certificados(FTPHandler):
        authorizer = autorizador
        banner = "servicos.py: local replacement of the certificate FTP server"

        def ftp_RETR(self, arquivo):
            servicos.certificado_ftp(arquivo)
            return super().ftp_RETR(arquivo)

        def ftp_SIZE(self, caminho):
            servicos.certificado_ftp(caminho)
            return super().ftp_SIZE(caminho)

    servidor = FTPServer(("127.0.0.1", porta), Certificados)
    threading.Thread(target=servidor.serve_forever, name="ftp", daemon=True).start()
    return servidor


def main():
    argumentos = argparse.ArgumentParser(description=__doc__.split("\n\n")[0])
    argumentos.add_argument("--porta-http", type=int, default=8765)
    argumentos.add_argument("--porta-ftp", type=int, default=2121)
    argumentos.add_argument("--estado", default=os.path.join(AQUI, "dados_servicos"),
                            help="folder of the state it keeps (default stubs/dados_servicos)")
    argumentos.add_argument("--dados", default=os.path.join(AQUI, "servicos_dados.json"),
                            help="data file: companies served (default stubs/servicos_dados.json)")
    a = argumentos.parse_args()

    if not pyftpdlib_presente():
        # Debian's python3-pyftpdlib is installed for /usr/bin/python3; another python3 (pyenv,
        # a venv) first in PATH does not see it: run again under Debian's.
        debian = "/usr/bin/python3"
        if os.path.exists(debian) and os.path.realpath(sys.executable) != os.path.realpath(debian):
            os.execv(debian, [debian, os.path.abspath(__file__)] + sys.argv[1:])
        sys.exit("servicos.py: FTP needs pyftpdlib: apt-get install -y python3-pyftpdlib")

    logging.basicConfig(level=logging.INFO, format="%(asctime)s %(message)s", stream=sys.stderr)
    servicos = Servicos(a.dados, a.estado)
    inicia_ftp(servicos, a.porta_ftp)
    http = ThreadingHTTPServer(("127.0.0.1", a.porta_http), manipulador(servicos))
    logging.info("servicos.py: HTTP http://127.0.0.1:%d/  FTP ftp://127.0.0.1:%d/  estado %s",
                 a.porta_http, a.porta_ftp, os.path.abspath(a.estado))
    try:
        http.serve_forever()
    except KeyboardInterrupt:
        pass


if __name__ == "__main__":
    main()
