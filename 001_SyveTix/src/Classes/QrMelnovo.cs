/*
 * Talks to a remote QR payment API. It registers the store and the cash register once per
 * installation, then creates, cancels, removes and queries QR sales. Every call sends an anonymous
 * object with the token and the identifiers to the same urlApi through
 * ApiRequest.RequestStatusCodeHeader, and only the operation name changes. The returned text is
 * treated as an error when it contains "[ERRO]", and otherwise as JSON for the typed results.
 * Configurar must succeed before sales, and it records each finished registration step in a marker
 * file in the application folder so the step is skipped on later runs.
 */
using SyveTix.Classes;
using SyveTix.Telas;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Linq;

namespace SyveTix.Classes
{
    public static class QrMelnovo
    {

        /// <summary>
        /// strToken and urlApi are shared mutable statics that every request reads. urlApi comes
        /// from the QrMelnovo.urlApi app setting, with a built-in fallback when the key is missing.
        /// </summary>
        public static string strToken = "YOUR_API_TOKEN";
        public static string urlApi = System.Configuration.ConfigurationManager.AppSettings["QrMelnovo.urlApi"] ?? "https://api.qrpayments.example/Api/VendasQrCode/";

        /// <summary>
        /// Registers the store and then the cash register, and returns "OK" or an "[ERRO]" message.
        /// A step runs only when its marker file is missing. When it succeeds, or the API reports
        /// that the record already exists, the marker is written so the step is skipped next time.
        /// </summary>
        public static string Configurar(enOperacao Carteira, string Horarios, string sCnpj, string sPdv, string CnpjMelnovoPay, bool isMelnovoPay, IdentificacaoSyveTix IdentSyveTix = null)
        {


            Util.AdicionaLog("ConfigurarMelnovo()", null, false);

            try
            {


                // The coordinates are fixed values sent with every store registration, whatever
                // the store.
                string Latitude = "-22.1276";
                string Longitude = "-51.3856";
                // LojaId is the digits of sCnpj. CaixaId and NomeCaixa combine the PDV with the
                // CNPJ text as given, so sPdv "2" and sCnpj "123" give CaixaId "2123" and
                // NomeCaixa "CAIXA 2 | 123".
                string LojaId = Util.SoNumeros(sCnpj);
                string NomeCaixa = "CAIXA " + sPdv + " | " + sCnpj;
                string CaixaId = sPdv + sCnpj;


                if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat"))
                {
                    
                    string retorno = "";
                    // isMelnovoPay changes only the Cnpj that is sent. LojaId is still derived
                    // from sCnpj in both branches.
                    if (isMelnovoPay)
                    {
                        retorno = CadastrarLoja(CnpjMelnovoPay, LojaId, Carteira.ToString(), Latitude, Longitude, Horarios, IdentSyveTix);
                    }
                    else
                    {
                        retorno = CadastrarLoja(sCnpj, LojaId, Carteira.ToString(), Latitude, Longitude, Horarios, IdentSyveTix);
                    }

                    Util.AdicionaLog("ConfigurarMelnovo() - RetornoCadastroLoja: " + retorno, null, false);

                    // An error text that reports the external id as already assigned still counts
                    // as done. Any other error is returned at once, so no marker is written and
                    // the register step never runs.
                    if (retorno.Contains("[ERRO]"))
                    {
                        if (!retorno.ToLower().Contains("external_id is already assigned to this user"))
                        {
                            return retorno;
                        }
                        else
                        {
                            //Grava que o QR Melnovo já foi inicializado
                            File.Create(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat").Dispose();
                            // File.Create and Dispose create the marker before the text is
                            // appended, although AppendAllText would also create a missing file,
                            // as the success branch relies on.
                            File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat",
                                string.Format("QR Melnovo Inicializado com Sucesso - {0}", DateTime.Now)
                                );
                        }
                    }
                    else
                    {
                        //Grava que o QR Melnovo já foi inicializado
                        File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedQRMelnovo.dat",
                            string.Format("QR Melnovo Inicializado com Sucesso - {0}", DateTime.Now)
                            );
                    }

                }



                // The register step runs only after the store step has either completed now or
                // been marked earlier, because every store error that is not the already-exists
                // case returns above.
                if (!File.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat"))
                {

                    string retorno = "";
                    if (isMelnovoPay)
                    {
                        Util.AdicionaLog("Cadastro de Caixa Melnovo Pay");
                        retorno = CadastrarCaixa(CnpjMelnovoPay, LojaId, Carteira.ToString(), NomeCaixa, CaixaId, IdentSyveTix);
                    }
                    else
                    {
                        Util.AdicionaLog("Cadastro de Caixa");
                        retorno = CadastrarCaixa(sCnpj, LojaId, Carteira.ToString(), NomeCaixa, CaixaId, IdentSyveTix);
                    }

                    Util.AdicionaLog("ConfigurarMelnovo() - RetornoCadastroCaixa: " + retorno, null, false);

                    if (retorno.Contains("[ERRO]"))
                    {
                        // The API reply saying a point of sale with this user and id exists is
                        // treated as a register that was already created.
                        if (!retorno.ToLower().Contains("point of sale with corresponding user and id exists"))
                        {
                            return retorno;
                        }
                        else
                        {
                            //Grava que o caixa já foi cadastrado
                            File.Create(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat").Dispose();
                            File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat",
                                string.Format("Caixa Cadastrado com Sucesso - {0}", DateTime.Now)
                                );
                        }
                    }
                    else
                    {
                        //Grava que o caixa já foi cadastrado
                        File.AppendAllText(AppDomain.CurrentDomain.BaseDirectory + "\\InitializedCxQRMelnovo.dat",
                            string.Format("Caixa Cadastrado com Sucesso - {0}", DateTime.Now)
                            );
                    }

                }

                // Reaching this point means both steps are done or marked, whether or not any
                // request was made on this call.
                return "OK";

            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("ConfigurarQrMelnovo - ERRO: " + e.StackTrace, null, true);
                return "[ERRO] " + e.Message;
            }


        }

        /// <summary>
        /// Sends the store registration and returns the raw API text. An exception becomes a fixed
        /// "[ERRO]" text, which Configurar handles like any other error.
        /// </summary>
        public static string CadastrarLoja(string Cnpj, string LojaId, string Integrador, string Latitude, string Longitude, string Horarios, IdentificacaoSyveTix IdentSyveTix)
        {


            Util.AdicionaLog("QrMelnovoCadastrarLoja()", null, true);

            try
            {

                // The anonymous type takes its member names from the variables, so renaming a
                // parameter or local here changes the member names handed to ApiRequest.
                var JBody = new { strToken, Cnpj, LojaId, Integrador, Latitude, Longitude, Horarios };
                string sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "SetEmpresaQrCode", true, "", IdentSyveTix);

                Util.AdicionaLog("Retorno Cadastrar Loja - " + sRetorno, null, true);

                return sRetorno;


            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("QrMelnovoCadastrarLoja - ERRO: " + e.StackTrace, null, true);
                return "[ERRO] Ao cadastrar loja";
            }


        }

        /// <summary>
        /// Sends the cash register registration. It works like CadastrarLoja, including the fixed
        /// "[ERRO]" text on an exception.
        /// </summary>
        public static string CadastrarCaixa(
            string Cnpj, 
            string LojaId, 
            string Integrador, 
            string NomeCaixa, 
            string CaixaId, 
            IdentificacaoSyveTix IdentSyveTix)
        {


            Util.AdicionaLog("QrMelnovoCadastrarCaixa()", null, true);

            try
            {

                var JBody = new { strToken, Cnpj, LojaId, Integrador, NomeCaixa, CaixaId };
                string sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "SetCaixaQrCode", true, "", IdentSyveTix);

                Util.AdicionaLog("Retorno Cadastrar Caixa - " + sRetorno, null, true);

                return sRetorno;


            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("QrMelnovoCadastrarCaixa - ERRO: " + e.StackTrace, null, true);
                return "[ERRO] Ao cadastrar Caixa";
            }


        }



        /// <summary>
        /// Creates a QR sale for Valor and always returns an object. Failures are reported through
        /// its Erro property, which holds the API error text, the JSON conversion message or the
        /// exception message.
        /// </summary>
        public static VendaQrCode VendaQrCode(string Cnpj, string CnpjEc, string Valor, string Integrador, string CaixaId,  string TelCliente = "", IdentificacaoSyveTix IdentSyveTix = null)
        {


            Util.AdicionaLog("QrMelnovoVendaQrCode()", null, true);

            try
            {

                object JBody = null;

                //Se está habilitado o envio do CNPJ do Estabelecimento, utilizar 7 parametros no Body
                if (!String.IsNullOrWhiteSpace(CnpjEc))
                {
                    // TelCliente is sent only together with CnpjEc. Without CnpjEc the phone
                    // number is left out even when it is filled in.
                    JBody = new { strToken, Cnpj, CnpjEc, Valor, Integrador, CaixaId, TelCliente };
                }
                else //sem CnpjEc utiliza 5 parametros no Body
                {
                    JBody = new { strToken, Cnpj, Valor, Integrador, CaixaId };
                }

                string sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "SetVendaQrCode", true, "", IdentSyveTix);

                Util.AdicionaLog("Retorno Venda - " + sRetorno, null, true);

                if (sRetorno.Contains("[ERRO]"))
                {
                    // Only the exact prefix "[ERRO]:" is removed. Error text that uses "[ERRO]"
                    // without the colon keeps its marker in Erro.
                    return new VendaQrCode() { Erro = sRetorno.Replace("[ERRO]:", "") };
                }

                try
                {
                    return Util.ConverteJSonParaObject<VendaQrCode>(sRetorno);
                }
                catch (Exception emsg)
                {
                    Util.AdicionaLog("QrMelnovoVendaQrCode - Erro na Conversão de Json para objeto", null, false);

                    return new VendaQrCode() { Erro = emsg.Message };
                }



            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("QrMelnovoVendaQrCode - ERRO: " + e.StackTrace, null, true);
                return new VendaQrCode() { Erro = e.Message };
            }


        }

        /// <summary>
        /// Asks the API to reverse a sale and returns a RetornoTransacaoQrCode. Errors go into Erro
        /// in the same way as in VendaQrCode.
        /// </summary>
        public static RetornoTransacaoQrCode CancelaVendaQrCode(string CodigoVenda, string Cnpj, string CnpjEc, IdentificacaoSyveTix IdentSyveTix = null)
        {


            Util.AdicionaLog("QrMelnovoCancelaVendaQrCode()", null, true);

            try
            {
                object JBody = null;

                //Se está habilitado o envio do CNPJ do Estabelecimento, utilizar 4 parametros no Body
                if (!String.IsNullOrWhiteSpace(CnpjEc))
                {
                    JBody = new { strToken, Cnpj, CnpjEc, CodigoVenda };
                }
                else //Se está desabilitado o envio do CNPJ do Estabelecimento, utilizar 3 parametros no Body
                {
                    JBody = new { strToken, Cnpj, CodigoVenda };
                }



                string sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "SetEstornaVendaQrCode", true, "", IdentSyveTix);

                Util.AdicionaLog("Retorno Cancelamento - " + sRetorno, null, true);

                if (sRetorno.Contains("[ERRO]"))
                {
                    return new RetornoTransacaoQrCode() { Erro = sRetorno.Replace("[ERRO]:", "") };
                }

                // Some replies without the "[ERRO]" marker still mean the payment could not be
                // reversed. They are found by lower-case phrase matching and returned whole as
                // Erro instead of being parsed.
                if (sRetorno.ToLower().Contains("não se encontra aprovada") || sRetorno.ToLower().Contains("pagamento não"))
                {
                    return new RetornoTransacaoQrCode() { Erro = sRetorno };
                }


                try
                {
                    return Util.ConverteJSonParaObject<RetornoTransacaoQrCode>(sRetorno);
                }
                catch (Exception emsg)
                {
                    Util.AdicionaLog("QrMelnovoCancelaVendaQrCode - Erro na Conversão de Json para objeto", null, false);
                    Util.AdicionaLog("Erro - " + emsg.Message, null, true);
                    Util.AdicionaLog("Erro", emsg.StackTrace, true);

                    return new RetornoTransacaoQrCode() { Erro = emsg.Message };
                }



            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("QrMelnovoCancelaVendaQrCode - ERRO: " + e.StackTrace, null, true);
                return new RetornoTransacaoQrCode() { Erro = e.Message };
            }


        }

        /// <summary>
        /// Removes a sale and returns the raw API text. On an exception it returns a message
        /// without the "[ERRO]" marker, so callers that look for the marker will not treat that
        /// message as an error.
        /// </summary>
        public static string RemoveVendaQrCode(string CodigoVenda, string Cnpj, string CnpjEc, IdentificacaoSyveTix IdentSyveTix = null)
        {


            Util.AdicionaLog("QrMelnovoRemoveVendaQrCode()", null, true);

            try
            {

                object JBody = null;

                //Se está habilitado o envio do CNPJ do Estabelecimento, utilizar 4 parametros no Body
                if (!String.IsNullOrWhiteSpace(CnpjEc))
                {
                    JBody = new { strToken, Cnpj, CnpjEc, CodigoVenda };
                }
                else //Se está desabilitado o envio do CNPJ do Estabelecimento, utilizar 3 parametros no Body
                {
                    JBody = new { strToken, Cnpj, CodigoVenda };
                }

                string sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "SetRemoveVendaQrCode", true, "", IdentSyveTix);

                Util.AdicionaLog("Retorno Remove Venda - " + sRetorno, null, true);

                return sRetorno;


            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("QrMelnovoRemoveVendaQrCode - ERRO: " + e.StackTrace, null, true);
                return "Erro ao Remover Venda NSU " + CodigoVenda;
            }


        }

        /// <summary>
        /// Queries a sale's state through GetInformacoesVendaQrCode. When ForcaConsulta is true,
        /// which is the default, the body also carries Tentativas set to "1". Otherwise the body
        /// matches the cancel request.
        /// </summary>
        public static RetornoTransacaoQrCode StatusVendaQrCode(string CodigoVenda, 
            string Cnpj, 
            string CnpjEc, 
            IdentificacaoSyveTix IdentSyveTix = null, 
            bool ForcaConsulta = true)
        {

            Util.AdicionaLog("QrMelnovoStatusVendaQrCode()", null, true);

            try
            {


                var sRetorno = "";


                object JBody = null;
                if (ForcaConsulta)
                {

                    //Se está habilitado o envio do CNPJ do Estabelecimento, utilizar 5 parametros no Body
                    if (!String.IsNullOrWhiteSpace(CnpjEc))
                    {
                        JBody = new { strToken, Cnpj, CnpjEc, CodigoVenda, Tentativas = "1" };
                    }
                    else //Se está desabilitado o envio do CNPJ do Estabelecimento, utilizar 4 parametros no Body
                    {
                        JBody = new { strToken, Cnpj, CodigoVenda, Tentativas = "1" };
                    }


                    sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "GetInformacoesVendaQrCode", true, "", IdentSyveTix);


                }
                else
                {

                    //Se está habilitado o envio do CNPJ do Estabelecimento, utilizar 4 parametros no Body
                    if (!String.IsNullOrWhiteSpace(CnpjEc))
                    {
                        JBody = new { strToken, Cnpj, CnpjEc, CodigoVenda };
                    }
                    else //Se está desabilitado o envio do CNPJ do Estabelecimento, utilizar 3 parametros no Body
                    {
                        JBody = new { strToken, Cnpj, CodigoVenda };
                    }

                    sRetorno = ApiRequest.RequestStatusCodeHeader(urlApi, JBody, "GetInformacoesVendaQrCode", true, "", IdentSyveTix);
                }

                Util.AdicionaLog("Retorno Status Venda - " + sRetorno, null, true);

                // An "[ERRO]" reply is returned with the "[ERRO]:" prefix removed, in the same way
                // as in VendaQrCode.
                if (sRetorno.Contains("[ERRO]"))
                {
                    return new RetornoTransacaoQrCode() { Erro = sRetorno.Replace("[ERRO]:", "") };
                }

                //Converte Retorno em Json para Objeto
                try
                {
                    return Util.ConverteJSonParaObject<RetornoTransacaoQrCode>(sRetorno);
                }
                catch (Exception emsg)
                {
                    Util.AdicionaLog("QrMelnovoStatusVendaQrCode - Erro na Conversão de Json para objeto", null, false);

                    // The raw reply is kept in front of the conversion message so the text that
                    // failed to parse can be seen in Erro.
                    return new RetornoTransacaoQrCode() { Erro = sRetorno + "; " + emsg.Message };
                }



            }
            catch (Exception e)
            {
                Util.AdicionaLog("ERRO: " + e.Message, null, false);
                Util.AdicionaLog("QrMelnovoStatusVendaQrCode - ERRO: " + e.StackTrace, null, true);
                return new RetornoTransacaoQrCode() { Erro = e.Message };
            }


        }

    }
}
