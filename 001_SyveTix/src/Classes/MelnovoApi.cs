/*
 * Client for a remote transaction service. Most methods build an anonymous parameter object
 * carrying the static token and send it through ApiRequest.RequestStatusCodeHeader to urlApi +
 * "Servicos/" with an operation name. The two POS queries instead build a URL under urlApiPOS,
 * send a Bearer header through ApiRequest.RequestUrl and turn the JSON reply into objects with
 * Util.FromJson. Endpoints come from app settings with literal fallbacks. Each method logs through
 * Util.AdicionaLog. Most methods turn exceptions into a sentinel return (false, an empty string or
 * "ERRO - " text) instead of rethrowing, but the two POS queries have no catch.
 */
using System;
using System.Net;

namespace SyveTix.Classes
{
    public class MelnovoApi
    {
        /// <summary>
        /// Sent in the body of every Servicos request; EnviarTransacao masks it before logging its
        /// payload.
        /// </summary>
        public static string strToken = "YOUR_API_TOKEN";
        /// <summary>
        /// AppSettings yields null for a missing key, so each ?? supplies the default only in that
        /// case.
        /// </summary>
        public static string urlApi = System.Configuration.ConfigurationManager.AppSettings["MelnovoApi.urlApi"] ?? "https://api.tefprovider.example/";

        /// <summary>
        /// Used only by the POS queries, as the Bearer value in the Authorization header.
        /// </summary>
        public static string TokenPOS = "YOUR_POS_API_TOKEN";
        public static string urlApiPOS = System.Configuration.ConfigurationManager.AppSettings["MelnovoApi.urlApiPOS"] ?? "https://webapi.tefprovider.example/transacao/";
        public static string urlFtp = System.Configuration.ConfigurationManager.AppSettings["MelnovoApi.urlFtp"] ?? "ftp://ftp.tefprovider.example/certificados/";

        public bool GetContratoAtivo()
        {
            return false;
        }

        /// <summary>
        /// The response is discarded: true means only that the request did not throw, not that the
        /// remote operation succeeded.
        /// </summary>
        public static bool ExecutarSegundoPlano(string sController, string sMetodo, string sCnpj = "", IdentificacaoSyveTix IdentSyveTix = null)
        {
            Util.AdicionaLog("Entrou - ExecutarSegundoPlano()", null, true);

            dynamic parametros = new
            {
                controller = sController,
                metodo = sMetodo,
                cnpj = sCnpj,
                token = strToken
            };

            try
            {
                ApiRequest.RequestStatusCodeHeader(urlApi + "Servicos/", parametros, "ExecutarSegundoPlano", false, "", IdentSyveTix);
                return true;
            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO - ExecutarSegundoPlano(): " + e.Message);
                Util.AdicionaLog("ERRO", e.StackTrace, true);
                return false;
            }
        }

        /// <summary>
        /// Every filter is passed through as given. The caller receives either the raw response or
        /// "ERRO - " followed by the exception message, so it must check that prefix.
        /// </summary>
        public static string GetTransacoes(string Cnpj, string DataInicio, string DataFim, string HoraInicio, string HoraFim, string Terminal, string NumeroPagina, string QtdePorPagina, string RetornaJson, string Nsu = "")
        {
            Util.AdicionaLog("Entrou - GetTransacoes()", null, true);

            dynamic parametros = new
            {
                token = strToken,
                cnpj = Cnpj,
                dataInicio = DataInicio,
                dataFim = DataFim,
                horaInicio = HoraInicio,
                horaFim = HoraFim,
                numPdv = Terminal,
                numeroPagina = NumeroPagina,
                qtdePorPagina = QtdePorPagina,
                retornaJson = RetornaJson,
                Nsu = Nsu
            };

            try
            {
                return ApiRequest.RequestStatusCodeHeader(urlApi + "Servicos/", parametros, "GetTransacoes");
            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO - GetTransacoes(): " + e.Message);
                Util.AdicionaLog("ERRO", e.StackTrace, true);
                return "ERRO - " + e.Message;
            }
        }

        /// <summary>
        /// Three-state result: "S" gives true, "N" gives false, and any other reply, for example an
        /// empty string, gives null. An exception gives false, the same as "N".
        /// </summary>
        public static bool? VerificaPdvInstalado(string sCnpj, string sNumeEmp, string sFilial, string sPdv, string sMicro)
        {
            Util.AdicionaLog("Entrou - VerificaPdv()", null, true);

            var resultado = string.Empty;

            dynamic parametros = new
            {
                token = strToken,
                cnpj = sCnpj,
                CodigoEmpresa = sNumeEmp,
                CodigoFilial = sFilial,
                CodigoPDV = sPdv,
                CodigoMicro = sMicro
            };

            try
            {
                resultado = ApiRequest.RequestStatusCodeHeader(urlApi + "Servicos/", parametros, "GetMicroDiferenteEmpresaFilialPDV");

                if (resultado == "N")
                    return false;
                else if (resultado == "S")
                    return true;
                else
                    return null;
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro ao verificar se PDV existe");
                Util.AdicionaLog(ex.Message, ex.StackTrace);
                return false;
            }
        }

        public static string GetParametrosEspeciais(string sCnpj)
        {
            Util.AdicionaLog("Entrou - GetParametrosEspeciais()", null, true);

            string resultado = string.Empty;

            dynamic parametros = new
            {
                token = strToken,
                cnpj = sCnpj
            };

            try
            {
                resultado = ApiRequest.RequestStatusCodeHeader(urlApi + "Servicos/", parametros, "GetParametrosEspeciais");
                Util.AdicionaLog("Retorno da Consulta: " + resultado);


                // A blank reply, a reply containing "[ERRO]" anywhere, and an exception all return
                // String.Empty, so callers cannot tell these cases apart.
                if (!String.IsNullOrWhiteSpace(resultado))
                {
                    if (!resultado.Contains("[ERRO]"))
                        return resultado;
                    else
                        return String.Empty;
                }

                return String.Empty;
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("Erro ao verificar ParametrosEspeciais");
                Util.AdicionaLog(ex.Message, ex.StackTrace);
                return String.Empty;
            }
        }

        /// <summary>
        /// Maps a TrnEnvio onto the SetTransacao payload, filling defaults for missing fields.
        /// Returns the raw response, or an empty string when the reply is blank or any step throws.
        /// </summary>
        public static string EnviarTransacao(TrnEnvio ObjTransacao)
        {
            Util.AdicionaLog("EnviarTransacao - ObjEnviado: " + Util.ToJson(ObjTransacao));

            var resultado = string.Empty;
            var urlController = "SetTransacao";

            // This is the timestamp sent whenever DataHora does not parse.
            DateTime dtInicioConvertida = DateTime.Now;

            try
            {
                // DataHora must match yyyyMMddHHmmss exactly; anything else keeps the current time
                // set above.
                if (DateTime.TryParseExact(ObjTransacao.DataHora, "yyyyMMddHHmmss", null, System.Globalization.DateTimeStyles.AssumeLocal, out DateTime dataExtraida))
                {
                    TimeZoneInfo fusoHorarioBrasilia = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time");
                    // FindSystemTimeZoneById throws if this Windows zone id is not installed; the
                    // catch below then makes the method return an empty string.
                    dtInicioConvertida = TimeZoneInfo.ConvertTime(dataExtraida, fusoHorarioBrasilia);
                }

                string sDataHora = dtInicioConvertida.ToString("yyyy-MM-dd HH:mm:ss");

                // A parsed value equal to DateTime.MinValue is replaced by the current time.
                if (sDataHora == DateTime.MinValue.ToString("yyyy-MM-dd HH:mm:ss"))
                    sDataHora = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");

                string sNumeroParcelas = string.Empty;

                // "0" becomes "1", a blank value becomes "1", and any other value is sent as
                // given; for example, "3" stays "3".
                if (ObjTransacao.Parcelas == "0")
                    sNumeroParcelas = "1";
                else if (!string.IsNullOrWhiteSpace(ObjTransacao.Parcelas.ToString()))
                    sNumeroParcelas = ObjTransacao.Parcelas.ToString();
                else
                    sNumeroParcelas = "1";

                // The override runs after the rules above, so a service code of "3" always sends
                // "0" installments.
                if (ObjTransacao.CodigoServico == "3") //Tratamento para o Cancelamento (3)
                    sNumeroParcelas = "0";

                // One timestamp fills all five date fields. Nsu, NsuHost and CodigoAutorizacao
                // fall back to the current time as HHmmssfff, e.g. 15:30:00.123 gives "153000123".
                // Valor has its dot turned into a comma, so "12.50" is sent as "12,50".
                dynamic parametros = new
                {
                    token = strToken,
                    Cnpj = ObjTransacao.Cnpj,
                    RazaoSocial = "SEM RAZAO",
                    NomeFantasia = "SEM FANTASIA",
                    Tecnologia = ObjTransacao.Tecnologia == null ? "TEF" : ObjTransacao.Tecnologia,
                    TecnologiaIdentificacao = ObjTransacao.TecnologiaIdentificacao == null ? "DTEF2" : ObjTransacao.TecnologiaIdentificacao,
                    CodigoEmpresa = ObjTransacao.CodigoEmpresa,
                    CodigoFilial = string.IsNullOrWhiteSpace(ObjTransacao.CodigoFilial) ? "001" : ObjTransacao.CodigoFilial,
                    CodigoEstabelecimento = !string.IsNullOrWhiteSpace(ObjTransacao.CodigoEstabelecimento) ? ObjTransacao.CodigoEstabelecimento : ObjTransacao.Cnpj,
                    DataHoraTransacaoPos = sDataHora,
                    DataHoraGravacaoServidorDadosPos = sDataHora,
                    DataHoraRegistroMpay = sDataHora,
                    DataHoraAutorizacaoPos = sDataHora,
                    DataHoraConfirmacaoMpay = sDataHora,
                    ValorTotal = ObjTransacao.Valor.Replace('.', ','),
                    Nsu = !string.IsNullOrWhiteSpace(ObjTransacao.Nsu) ? ObjTransacao.Nsu : DateTime.Now.ToString("HHmmssfff"),
                    NsuHost = !string.IsNullOrWhiteSpace(ObjTransacao.NsuHost) ? ObjTransacao.NsuHost : DateTime.Now.ToString("HHmmssfff"),
                    CodigoAutorizacao = !string.IsNullOrWhiteSpace(ObjTransacao.CodigoAutorizacao) ? ObjTransacao.CodigoAutorizacao : DateTime.Now.ToString("HHmmssfff"),
                    ValorTaxaPos = "0,00",
                    Parcelas = sNumeroParcelas,
                    NumeroCartao = ObjTransacao.NumeroCartao,
                    CodigoPdv = ObjTransacao.Pdv,
                    CodigoResposta = ObjTransacao.CodigoResposta,
                    CodigoRede = string.IsNullOrWhiteSpace(ObjTransacao.CodigoRede) ? "99" : ObjTransacao.CodigoRede,
                    CodigoBandeira = string.IsNullOrWhiteSpace(ObjTransacao.CodigoBandeira) ? "99" : ObjTransacao.CodigoBandeira,
                    CodigoServico = string.IsNullOrWhiteSpace(ObjTransacao.CodigoServico) ? "99" : ObjTransacao.CodigoServico,
                    MensagemErroPos = ObjTransacao.MensagemErro
                };

                // The token is replaced by "TOKEN" before the payload is logged.
                Util.AdicionaLog("EnviarTransacao - Dados: " + Util.ToJson(parametros).Replace(strToken, "TOKEN"));
                resultado = ApiRequest.RequestStatusCodeHeader(urlApi + "Servicos/", parametros, urlController, true);
                Util.AdicionaLog("Resposta Requisicao: " + resultado);

                // A null or blank reply is normalised to string.Empty; any other reply is returned
                // unchanged.
                if (!String.IsNullOrWhiteSpace(resultado))
                {
                    Util.AdicionaLog("EnviarTransacao - Retorno: " + resultado);
                    return resultado;
                }
                else
                {
                    Util.AdicionaLog("EnviarTransacao - Retorno: " + resultado);
                    return string.Empty;
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("EnviarTransacao - Erro: " + ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds the query URL from the filter object and sends it; returns null when the reply
        /// contains "[ERRO]", otherwise the deserialized list. There is no catch here, so request
        /// errors reach the caller.
        /// </summary>
        public static TransacoesPOS GetTransacoesPos(VendaPosTef ObjDados, IdentificacaoSyveTix IdentSyveTix = null)
        {
            Util.AdicionaLog("GetTransacoesPos() - " + Util.ToJson(ObjDados));

            string urlRequest = urlApiPOS + "pos?cnpj=" + ObjDados.Cnpj + "&DataInicial=" + ObjDados.DataInicio + "&DataFinal=" + ObjDados.DataFim;

            // Page and page size are added only when they differ from 1 and 100. For example,
            // Pagina 2 with QtdeRegistros 100 adds only &PaginaNumero=2.
            if (ObjDados.Pagina != 1)
                urlRequest += string.Format("&PaginaNumero={0}", ObjDados.Pagina);

            if (ObjDados.QtdeRegistros != 100)
                urlRequest += string.Format("&QtdRegistro={0}", ObjDados.QtdeRegistros);

            // Each non-blank entry becomes a repeated parameter; for example, Pdv {"1", "", "2"}
            // adds &PDV=1&PDV=2. The loops below follow the same rule for their own parameter
            // names.
            foreach (var Pdv in ObjDados?.Pdv)
            {
                if (!string.IsNullOrWhiteSpace(Pdv))
                    urlRequest += "&PDV=" + Pdv;
            }

            foreach (var Adquirente in ObjDados?.Adquirente)
            {
                if (!string.IsNullOrWhiteSpace(Adquirente))
                    urlRequest += "&Adquirente=" + Adquirente;
            }

            foreach (var Bandeira in ObjDados?.Bandeira)
            {
                if (!string.IsNullOrWhiteSpace(Bandeira))
                    urlRequest += "&Bandeira=" + Bandeira;
            }

            foreach (var Grupo in ObjDados?.Grupo)
            {
                if (!string.IsNullOrWhiteSpace(Grupo))
                    urlRequest += "&GrupoServico=" + Grupo;
            }

            foreach (var Status in ObjDados?.Status)
            {
                if (!string.IsNullOrWhiteSpace(Status))
                    urlRequest += "&Status=" + Status;
            }

            foreach (var Autorizacao in ObjDados?.Autorizacao)
            {
                if (!string.IsNullOrWhiteSpace(Autorizacao))
                    urlRequest += "&Autorizacao=" + Autorizacao;
            }

            foreach (var Nsu in ObjDados?.Nsu)
            {
                if (!string.IsNullOrWhiteSpace(Nsu))
                    urlRequest += "&NSU=" + Nsu;
            }

            var authorization = new
            {
                Authorization = "Bearer " + TokenPOS
            };

            Util.AdicionaLog("Url requisição: " + urlRequest);

            var resultado = ApiRequest.RequestUrl(urlRequest, authorization, false, "", IdentSyveTix);

            Util.AdicionaLog("*******************************************************");
            Util.AdicionaLog(resultado ?? "");
            Util.AdicionaLog("*******************************************************");


            if (resultado.Contains("[ERRO]"))
            {
                Util.AdicionaLog("Retorno com erros: " + resultado);
                return null;
            }

            return Util.FromJson<TransacoesPOS>(resultado);
        }

        /// <summary>
        /// The transaction code is appended directly to urlApiPOS; for example, 123 requests
        /// urlApiPOS + "123". The "[ERRO]" check and JSON handling match GetTransacoesPos.
        /// </summary>
        public static TransacaoComprovantePOS GetTransacaoComprovante(long CodTransacao, IdentificacaoSyveTix IdentSyveTix = null)
        {
            Util.AdicionaLog(string.Format("GetTransacaoComprovante({0})", CodTransacao));

            string urlRequest = string.Format("{0}{1}", urlApiPOS, CodTransacao);

            var authorization = new
            {
                Authorization = "Bearer " + TokenPOS
            };

            Util.AdicionaLog("Url requisição: " + urlRequest);

            var resultado = ApiRequest.RequestUrl(urlRequest, authorization, false, "", IdentSyveTix);

            Util.AdicionaLog("*******************************************************");
            Util.AdicionaLog(resultado ?? "");
            Util.AdicionaLog("*******************************************************");


            if (resultado.Contains("[ERRO]"))
            {
                Util.AdicionaLog("Retorno com erros: " + resultado);
                return null;
            }

            return Util.FromJson<TransacaoComprovantePOS>(resultado);
        }
    }
}
