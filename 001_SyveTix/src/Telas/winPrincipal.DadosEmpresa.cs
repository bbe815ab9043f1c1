/*
 * Builds the D-TEF configuration file that the payment client reads, after checking the store's
 * registration and contract. CriaArquivoDpos drives the work. It picks the server host from the
 * special parameters and asks RetornaDadosEmpresa for the store's initial TEF settings, falling
 * back to the encrypted conftefmc.txt cache when the query fails. It then checks the company code,
 * queries the contract, refreshes the encrypted BloqckedSystem.ocx status file, fetches VPN key
 * files when none exist, writes dposlocal.ini and copies it to the Windows path as dpos.ini.
 * VerificaArquivoBloqueio reads the status file back when the API address is unavailable, so an
 * offline start depends on the file an earlier online run left behind. The shared objParametro is
 * read throughout and is also written: EmpresaSelecionada may be filled from the API, and Nome and
 * Descricao are set before certificates are downloaded.
 */
using SyveTix.Classes;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace SyveTix.Telas
{
  public partial class winPrincipal : Form, IGerenciadorSemTelas
  {

    /// <summary>
    /// Returns true when the caller may proceed, and false with a message in sRetorno when it must
    /// stop; several early true returns leave sRetorno empty and write no ini. blnCriarDpos=false
    /// stops after validation, before VPN files and the ini are handled, and blnForcaConsulta
    /// forces the online query.
    /// </summary>
    public bool CriaArquivoDpos(out string sRetorno, bool blnCriarDpos = true, bool blnForcaConsulta = false)
    {
      Util.AdicionaLog("Entrou - CriaArquivoDpos", null, false, false);

      // Wallet and QR operations (PIX, PicPay, MercadoPago and the three wallet-sale actions) need
      // no D-TEF setup, so the method succeeds at once without touching files or the API.
      if (VerificaOperacaoQrMelnovo(objParametro.Operacao))
      {
        Util.AdicionaLog("Verifica se é QR Melnovo, se for não continua", null, true, false);
        sRetorno = "";
        return true;
      }

      // Loads LstParametrosEspeciais, which the host choice below reads, so it has to run before
      // the count check.
      VerificarParametrosEspeciais();

      sRetorno = string.Empty;
      string strCodigoLoja = string.Empty;
      string strCodigoEmp = string.Empty;
      string strPorta = string.Empty;
      string strArquivoPrivado = string.Empty;
      string strCodPDV = string.Empty;
      bool blnErroNaConsulta = false;
      string strLinkDtef = string.Empty;
      // No special parameters means the primary host; only the DTEFLINXIP05 parameter set to
      // "SIM", in any case, switches to the tef05 host.
      if (LstParametrosEspeciais.Count == 0)
      {
        Util.AdicionaLog("Não Foram Retornados Parâmetros Especiais", null, false, false);
        strLinkDtef = "tef01.dtef.example";//Principal
      }
      else
      {
        try
        {
          var parametroUtiliza = LstParametrosEspeciais.Where(x => x.Key == "DTEFLINXIP05").FirstOrDefault();
          Util.AdicionaLog("Parâmetro: " + parametroUtiliza.Key + ", Valor: " + parametroUtiliza.Value, null, false, false);
          if (parametroUtiliza.Value.ToUpper() == "SIM")
          {
            strLinkDtef = "tef05.dtef.example"; //Por enquanto temporário
            Util.AdicionaLog("Utilizando o link tef05", null, false, false);

          }
          else
          {
            strLinkDtef = "tef01.dtef.example";//Principal
          }
        }
        catch (Exception er)
        {
          // Any exception while reading the parameter falls back to the primary host rather than
          // failing the call.
          Util.AdicionaLog("Erro: " + er.Message, null, false, false);
          strLinkDtef = "tef01.dtef.example";//Principal
        }

      }
      // These three addresses become servers 2 to 4 in the ini and share the primary server's
      // port.
      string strBackupDtef = "tef02.dtef.example";
      string strBackupIp1 = "203.0.113.10"; //Backup do 02
      string strBackupIp2 = "203.0.113.11"; //Backup do 02

      Util.AdicionaLog("Endereço D-TEF Utilizado: " + strLinkDtef, null, false, false);

      // conftefmc.txt holds the last good initial settings in encrypted form, dpos.ini goes on the
      // drive path returned by Util.RetornaDiscoLocalWindows, dposlocal.ini is the copy in the app
      // folder, and BloqckedSystem.ocx holds the encrypted contract status.
      string strArquivoConfTef = AppDomain.CurrentDomain.BaseDirectory + "conftefmc.txt";
      string strDposWin = Util.RetornaDiscoLocalWindows() + "dpos.ini";
      string strDposApp = AppDomain.CurrentDomain.BaseDirectory + "dposlocal.ini";
      string strBloqueado = AppDomain.CurrentDomain.BaseDirectory + "BloqckedSystem.ocx";
      bool blnCriaAchouContratoPaiEmb = true;
      // A blank status file is removed, and so is one that fails to decrypt; a readable one is
      // left in place and only logged here.
      if (File.Exists(strBloqueado))
      {
        Util.AdicionaLog("Encontrou arquivo blk", null, false, false);
        string strTxtBlk = File.ReadAllText(strBloqueado);
        if (string.IsNullOrWhiteSpace(strTxtBlk))
        {
          Util.AdicionaLog("Arquivo blk vazio", null, false, false);
          try
          {
            File.Delete(strBloqueado);
          }
          catch (Exception er)
          {
            Util.AdicionaLog(er.Message, er.StackTrace, false, false);
          }
        }
        else
        {
          try
          {
            var objCript = new Classes.Criptografia();
            strTxtBlk = objCript.Decrypt(strTxtBlk);
            if (strTxtBlk.ToUpper().Equals("BLOQUEADO"))
            {
              Util.AdicionaLog("Cliente bloqueado", null, false, false);
            }
            else
            {
              Util.AdicionaLog("Será verificado se o Cliente não está bloqueado", null, false, false);
              blnCriaAchouContratoPaiEmb = true;
            }
          }
          catch (Exception er)
          {
            Util.AdicionaLog("Erro: " + er.Message, er.StackTrace, false, false);
            Util.AdicionaLog("Removendo arquivo blk", null, false, false);
            File.Delete(strBloqueado);
          }
        }

        Util.AdicionaLog("blk - " + strTxtBlk, null, true, false);
      }
      // This also forces the online query when the settings cache is missing, because the offline
      // branch below cannot run without it.
      if (blnCriaAchouContratoPaiEmb == false && !File.Exists(strBloqueado) || !File.Exists(strArquivoConfTef))
      {
        blnCriaAchouContratoPaiEmb = true;
      }

      if (blnCriaAchouContratoPaiEmb || blnForcaConsulta)
      {
        Util.AdicionaLog("Consultando dados empresa", null, false, false);
        string strRetorno = RetornaDadosEmpresa(out blnErroNaConsulta);
        // The cache is used only when the query failed and a cached file exists; its field order
        // is loja;empresa;porta;arquivo privado;PDV, which differs from the API record.
        if (File.Exists(strArquivoConfTef) && blnErroNaConsulta)
        {
          string txtTefFile = File.ReadAllText(strArquivoConfTef);
          Criptografia objCript = new Criptografia();
          txtTefFile = objCript.Decrypt(txtTefFile);
          // Five fields are expected, and the indexes throw if the decrypted text has fewer.
          string[] arrValoresTef = txtTefFile.Split(';');
          strCodigoLoja = arrValoresTef[0];
          strCodigoEmp = arrValoresTef[1];
          strPorta = arrValoresTef[2];
          strArquivoPrivado = arrValoresTef[3];
          strCodPDV = arrValoresTef[4];
        }
        else
        {
          if (string.IsNullOrEmpty(strRetorno) && !blnErroNaConsulta)
          {
            sRetorno = "Nao foi possivel obter os dados de inicializacao da API. Verifique a Internet.";
            Util.AdicionaLog("Nao foi possivel obter os dados de inicializacao da API. Verifique a Internet.", null, false, true);
          }
          Util.AdicionaLog("Retorno dados empresa", null, false, false);
          // RetornaDadosEmpresa returns this marker when the API address is missing but the status
          // file shows an unblocked contract checked within a day; the call then succeeds without
          // rebuilding any file.
          if (strRetorno == "SEM COMUNICACAO")
          {
            return true;
          }
          // The reply is split into '|' records. A reply with no '|' at all, including an empty
          // one, ends here with success and no message, while exactly two records count as a
          // format error.
          string[] arrRetorno = strRetorno.Split('|');
          if (arrRetorno.Length <= 1)
          {
            sRetorno = "";
            Util.AdicionaLog("Retorno de dados fora do formato esperado", null, false, false);
            return true;
          }
          if (arrRetorno.Length < 3)
          {
            sRetorno = "Erro no formato dos dados retornado do cliente (configuracoes iniciais).";
            Util.AdicionaLog("Erro no formato dos dados retornados do cliente (configurações iniciais)", null, false, true);
            return false;
          }
          string[] arrValores = null;
          // Records from index 1 up to Length-3 are scanned, so the first and the last two are
          // never read. The loop stops on the first record whose PDV code is 1, 11, 33, 34 or 35;
          // otherwise arrValores keeps the last record scanned. Example: 5 records give i = 1 and
          // 2 only.
          for (int i = 1; i < arrRetorno.Length - 2; i++)
          {
            arrValores = arrRetorno[i].Split(';');
            strCodPDV = arrValores[0];
            if (strCodPDV == "1" || strCodPDV == "11" || strCodPDV == "33" || strCodPDV == "34" || strCodPDV == "35")
            { break; }
          }
          // With exactly 3 records the loop body never runs, because i=1 is not below 1, and
          // arrValores stays null.
          if (arrValores == null)
          {
            sRetorno = "Erro no formato dos dados retornado do cliente (configuracoes iniciais).";
            Util.AdicionaLog("Erro no formato dos dados retornados do cliente (configurações iniciais)", null, false, true);
            return false;
          }

          if (arrValores.Length < 7)
          {
            sRetorno = "Erro no formato dos dados retornado do cliente (configuracoes iniciais).";
            Util.AdicionaLog("Erro no formato dos dados retornados do cliente (configurações iniciais)", null, false, true);
            return false;
          }

          // Record fields are [0] PDV code, [2] store code, [3] company code, [4] port, [5]
          // private file and [6] technology; field [1] is not used.
          strCodPDV = arrValores[0];
          strCodigoLoja = arrValores[2];
          strCodigoEmp = arrValores[3];
          strPorta = arrValores[4];
          strArquivoPrivado = arrValores[5];
          // Only the DTEF technology can be configured here; any other value, compared
          // case-insensitively, fails the call.
          if (arrValores[6].ToUpper() != "DTEF")
          {
            sRetorno = "Tecnologia TEF incompativel com o cadastro do cliente.";
            Util.AdicionaLog("Tecnologia TEF incompativel com o cadastro do cliente", null, false, true);
            return false;
          }

          // The fresh settings replace the cache in encrypted form, so a later failed query can
          // still use them.
          string strTxtTefFile = strCodigoLoja + ";" + strCodigoEmp + ";" + strPorta + ";" + strArquivoPrivado + ";" + strCodPDV;
          if (File.Exists(strArquivoConfTef))
          {
            File.Delete(strArquivoConfTef);
          }
          Criptografia objCript = new Criptografia();
          strTxtTefFile = objCript.Encrypt(strTxtTefFile);
          File.WriteAllText(strArquivoConfTef, strTxtTefFile);
        }
        // VALIDA EMPRESA SE OK CONTINUA O PROCESSAMENTO
        int intCodTef = 0;
        int intCodDb = 0;
        // When both codes parse as positive integers they are compared as numbers, so "0012"
        // matches "12". Otherwise, as with a non-numeric or zero code, the raw strings are
        // compared ignoring case.
        Int32.TryParse(objParametro.CodigoTefEmpresa, out intCodTef);
        Int32.TryParse(strCodigoLoja, out intCodDb);
        if (intCodTef > 0 && intCodDb > 0)
        {
          if (intCodTef != intCodDb)
          {
            sRetorno = "Codigo da empresa " + objParametro.CodigoTefEmpresa + " difere da base de dados do fornecedor.";
            Util.AdicionaLog(sRetorno, null, false, true);
            return false;
          }
        }
        else if (objParametro.CodigoTefEmpresa.ToUpper() != strCodigoLoja.ToUpper())
        {
          sRetorno = "Codigo da empresa " + objParametro.CodigoTefEmpresa + " difere da base de dados do fornecedor.";
          Util.AdicionaLog(sRetorno, null, false, true);
          return false;
        }
        Util.AdicionaLog("Validou codigo empresa", null, false, false);
        // CODIGO VALIDADO CONSULTA SITUACAO DE CONTRATO ATIVO E GERA ARQUIVO DE CONF PADRAO TEF
        Util.AdicionaLog("Consultando contrato ativo", null, false, false);
        blnErroNaConsulta = false;
        string strArqBlk = string.Empty;
        // ConsultaContratoAtivo also fills sRetorno with its message and strArqBlk with the status
        // to store.
        bool blnRetContratoAtivo = ConsultaContratoAtivo(strCodPDV, out sRetorno, out blnErroNaConsulta, out strArqBlk);
        try
        {
          // The old status file is removed before the new status is written, so a query that
          // returns no status leaves no stale file behind.
          if (File.Exists(strBloqueado))
          {
            File.Delete(strBloqueado);
          }
        }
        catch (Exception ex)
        {
          Util.AdicionaLog("DELETE " + ex.Message, null, false, false);
        }
        Util.AdicionaLog(strArqBlk + "1", null, false, false);
        if (!string.IsNullOrEmpty(strArqBlk))
        {
          try
          {
            // An "OK" status is stored with the current time on a second line, which
            // VerificaArquivoBloqueio later parses to enforce its one-day limit; any other status
            // is stored alone and so gets no age check.
            if (strArqBlk.ToUpper() == "OK")
            {
              var objCript = new Classes.Criptografia();
              strArqBlk = objCript.Encrypt(strArqBlk + "\n" + DateTime.Now.ToString());
            }
            else
            {
              var objCript = new Classes.Criptografia();
              strArqBlk = objCript.Encrypt(strArqBlk ?? "");
            }
            File.WriteAllText(strBloqueado, strArqBlk);
          }
          catch (Exception er)
          {
            Util.AdicionaLog("WRITE " + er.Message, null, false, false);
          }
        }
        Util.AdicionaLog(strArqBlk + "2", null, false, false);
        // A failed query does not block the transaction; only a successful query that reports an
        // inactive contract stops it, with ConsultaContratoAtivo's message left in sRetorno.
        if (!blnRetContratoAtivo && !blnErroNaConsulta)
        {
          return false;
        }
        Util.AdicionaLog("Consultou contrato", null, false, false);
      }
      else
      {
        // Without an online query the cached settings are the only source, so a missing cache
        // fails the call.
        if (File.Exists(strArquivoConfTef))
        {
          string txtTefFile = File.ReadAllText(strArquivoConfTef);
          Criptografia objCript = new Criptografia();
          txtTefFile = objCript.Decrypt(txtTefFile);
          string[] arrValoresTef = txtTefFile.Split(';');
          strCodigoLoja = arrValoresTef[0];
          strCodigoEmp = arrValoresTef[1];
          strPorta = arrValoresTef[2];
          strArquivoPrivado = arrValoresTef[3];
          strCodPDV = arrValoresTef[4];
        }
        else
        {
          sRetorno = "Nao foi possivel obter os dados de inicializacao da API.";
          Util.AdicionaLog(sRetorno, null, false, true);
          return false;
        }
      }

      // Callers that only need validation stop here, before certificates are fetched or any ini is
      // written.
      if (!blnCriarDpos)
      {
        return true;
      }

      Util.AdicionaLog("Verificando arquivos VPN", null, false, false);
      DirectoryInfo d = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
      // Any *.key file in the application folder counts as the VPN credentials; if there is none,
      // they must be downloaded.
      FileInfo[] Files = d.GetFiles("*.key");
      if (Files.Length == 0)
      {
        // Nome and Descricao are set on objParametro before the downloads. Example: company code
        // "7", store "12" and PDV "3" give EmpresaSelecionada + "_0007_0012_0003".
        objParametro.Nome = objParametro.EmpresaSelecionada + "_" + strCodigoEmp.PadLeft(4, '0') + "_" + strCodigoLoja.PadLeft(4, '0') + "_" + objParametro.Pdv.PadLeft(4, '0');
        objParametro.Descricao = "MelnovoCard";
        // The second download source is tried only when BaixarCertificados fails. After either one
        // succeeds the folder is scanned again, and if it still holds no key the ini gets empty
        // CERT and KEY entries.
        if (BaixarCertificados())
        {
          Files = d.GetFiles("*.key");
        }
        else
        if (BaixarCertificadoFtpMelnovo())
        {
          Files = d.GetFiles("*.key");
        }
        else
        {
          sRetorno = "Falha ao baixar os arquivos de VPN";
          Util.AdicionaLog(sRetorno, null, false, true);
          return false;
        }
      }
      string strDescArquivo = "";
      if (Files != null && Files.Length > 0)
      {
        // The base name is uppercased and stripped of its extension, so "loja.key" becomes "LOJA",
        // and the ini then points at LOJA.crt and LOJA.key in the application folder.
        strDescArquivo = Files[0].Name.ToUpper().Replace(Files[0].Extension.ToUpper(), "");
      }
      Util.AdicionaLog("Validou arquivos VPN", null, false, false);
      if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "arq64.zip"))
      {
        File.Delete(AppDomain.CurrentDomain.BaseDirectory + "arq64.zip");
      }
      // CRIA ARQUIVO
      StringBuilder sb = new StringBuilder();
      Util.AdicionaLog("Iniciou arquivos Tef (ini)", null, false, false);
      string strMensagemDisplay = "TEF";
      // The display message defaults to "TEF". It is replaced by the non-blank MensagemPadrao of
      // objCliSitef when ArquivoConfiguracao is 0, or of objCliMC when it is 1.
      if (objParametro.ArquivoConfiguracao == 0)
      {
        if (objCliSitef == null)
        {
          Util.AdicionaLog("CliSitef NULO", null, false, false);
        }
        else if (!string.IsNullOrWhiteSpace(objCliSitef.MensagemPadrao))
        {
          strMensagemDisplay = objCliSitef.MensagemPadrao;
        }
      }
      if (objParametro.ArquivoConfiguracao == 1)
      {
        if (objCliMC == null)
        {
          Util.AdicionaLog("CliMC NULO", null, false, false);
        }
        else if (!string.IsNullOrWhiteSpace(objCliMC.MensagemPadrao))
        {
          strMensagemDisplay = objCliMC.MensagemPadrao;
        }
      }
      Util.AdicionaLog("Iniciou Informações arquivo tef", null, false, false);
      Util.AdicionaLog("Criação do Arquivo TEF", null, false, true);

      // The Cupons and Interno folders are created before the ini refers to them.
      if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Cupons"))
      {
        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Cupons");
      }
      if (!Directory.Exists(AppDomain.CurrentDomain.BaseDirectory + "\\Interno"))
      {
        Directory.CreateDirectory(AppDomain.CurrentDomain.BaseDirectory + "\\Interno");
      }
      Util.AdicionaLog("Criou diretórios", null, false, false);
      sb.Append("[CONFIG]" + Environment.NewLine);
      sb.Append("DIRETORIOBASE=" + AppDomain.CurrentDomain.BaseDirectory + Environment.NewLine);
      sb.Append("NIVELDEBUG=10" + Environment.NewLine);
      sb.Append("DIRETORIOCUPONS=" + AppDomain.CurrentDomain.BaseDirectory + "Cupons" + Environment.NewLine);
      sb.Append("MENSAGEMDISPLAY=" + strMensagemDisplay + Environment.NewLine);
      sb.Append("[DIRETORIOS]" + Environment.NewLine);
      sb.Append("CUPONS=" + AppDomain.CurrentDomain.BaseDirectory + "Cupons" + Environment.NewLine);
      sb.Append("INTERNO=" + AppDomain.CurrentDomain.BaseDirectory + "Interno" + Environment.NewLine);
      sb.Append("[Comunicacao D-TEF]" + Environment.NewLine);
      // NUMEROSERVIDORES has to agree with the four server blocks that follow; each block uses SSL
      // and the same port from the store settings.
      sb.Append("NUMEROSERVIDORES=4" + Environment.NewLine);
      sb.Append("IPDTEF8=" + strLinkDtef + Environment.NewLine);
      sb.Append("PORTADTEF8=" + strPorta + Environment.NewLine);
      sb.Append("SSL=1" + Environment.NewLine);
      sb.Append("IPDTEF8S2=" + strBackupDtef + Environment.NewLine);
      sb.Append("PORTADTEF8S2=" + strPorta + Environment.NewLine);
      sb.Append("SSLS2=1" + Environment.NewLine);
      sb.Append("IPDTEF8S3=" + strBackupIp1 + Environment.NewLine);
      sb.Append("PORTADTEF8S3=" + strPorta + Environment.NewLine);
      sb.Append("SSLS3=1" + Environment.NewLine);
      sb.Append("IPDTEF8S4=" + strBackupIp2 + Environment.NewLine);
      sb.Append("PORTADTEF8S4=" + strPorta + Environment.NewLine);
      sb.Append("SSLS4=1" + Environment.NewLine);
      sb.Append("ENDERECO_WEBSERVICE=tef.dtef.example/certificados/Gerenciador_Certificado.cgi" + Environment.NewLine);
      // The configured port is written one lower, so "3" becomes Porta=2 with ProcurarPinpad=0. A
      // missing or non-numeric port writes Porta=0 with ProcurarPinpad=1, and with
      // ArquivoConfiguracao other than 0 or 1 both values stay 0.
      int intPortaPinpad = 0;
      int intTemPinpad = 0;
      if (objParametro.ArquivoConfiguracao == 0)
      {
        if (Int32.TryParse(objCliSitef?.Porta, out intPortaPinpad))
        {
          intPortaPinpad = intPortaPinpad - 1;
        }
        else
        {
          intTemPinpad = 1;
        }
        Util.AdicionaLog("Validou porta pinpad", null, false, false);
      }
      else
      if (objParametro.ArquivoConfiguracao == 1)
      {
        if (Int32.TryParse(objCliMC?.Porta, out intPortaPinpad))
        {
          intPortaPinpad = intPortaPinpad - 1;
          Util.AdicionaLog("Não mudou a porta do pinpad", null, false, false);
        }
        else
        { 
          intTemPinpad = 1;
        }
        Util.AdicionaLog("Validou porta pinpad", null, false, false);
        
      }
      sb.Append("[PIN]" + Environment.NewLine);
      sb.Append(string.Format("ProcurarPinpad={0}{1}", intTemPinpad, Environment.NewLine));
      sb.Append("Ativo=1" + Environment.NewLine);
      sb.Append(string.Format("Porta={0}{1}", intPortaPinpad, Environment.NewLine));
      sb.Append("TipoBiblioteca=0" + Environment.NewLine);
      sb.Append("[DPOSH]" + Environment.NewLine);
      sb.Append("ConfigOK=0" + Environment.NewLine);
      sb.Append("[Equipamento]" + Environment.NewLine);
      // The PDV number is zero-padded to three digits, so "7" becomes "007", while the store and
      // company codes are written as received.
      sb.Append("numero PDV=" + objParametro.Pdv.PadLeft(3, '0') + Environment.NewLine);
      sb.Append("numero Loja=" + strCodigoLoja + Environment.NewLine);
      sb.Append("numero Empresa=" + strCodigoEmp + Environment.NewLine);
      // para esse cnpj ou para a loja 167 envia um cnpj fixo
      if (objParametro.EmpresaSelecionada.Trim() == "60177876000130"
          ||
          strCodigoLoja == "167")
      {
        sb.Append("CNPJ=05625872000169" + Environment.NewLine);
      }
      else
      {
        sb.Append("CNPJ=" + objParametro.EmpresaSelecionada + Environment.NewLine);
      }
      Util.AdicionaLog("Validou empresa", null, false, false);
      sb.Append("MANTERLOGS=14" + Environment.NewLine);
      sb.Append("CABECATIVO=0" + Environment.NewLine);
      sb.Append("Numero Loja D-TEF5=" + strCodigoLoja + Environment.NewLine);
      sb.Append("[Acesso]" + Environment.NewLine);
      sb.Append("Master=DPOS" + Environment.NewLine);
      sb.Append("SISTEMA=0" + Environment.NewLine);
      sb.Append("[Diversos]" + Environment.NewLine);
      sb.Append("Nao Alterar Valor Transacao=1" + Environment.NewLine);
      sb.Append("Monitor Touch=0" + Environment.NewLine);
      sb.Append("Teclado Numerico=0" + Environment.NewLine);
      sb.Append("Loja e-commerce=0" + Environment.NewLine);
      sb.Append("AutoAtendimento=0" + Environment.NewLine);
      sb.Append("Impressora Padrao=0" + Environment.NewLine);
      sb.Append("[VERIFVERSAO TLS]" + Environment.NewLine);
      sb.Append("IPDTEF8=" + Environment.NewLine);
      sb.Append("PORTADTEF8=0" + Environment.NewLine);
      sb.Append("HABILITADO=0" + Environment.NewLine);
      sb.Append("[ULTIMA TRANSACAO]" + Environment.NewLine);
      sb.Append("[SSL]" + Environment.NewLine);
      // Without a key file the SSL entries are written empty.
      if (!string.IsNullOrEmpty(strDescArquivo))
      {
        sb.Append("CERT=" + AppDomain.CurrentDomain.BaseDirectory + strDescArquivo + ".crt" + Environment.NewLine);
        sb.Append("KEY=" + AppDomain.CurrentDomain.BaseDirectory + strDescArquivo + ".key" + Environment.NewLine);
      }
      else
      {
        sb.Append("CERT=" + Environment.NewLine);
        sb.Append("KEY=" + Environment.NewLine);
      }

      Util.AdicionaLog("Terminou arquivo TEF (INI - EM MEMORIA)", null, false, false);
      // Both existing copies are deleted before writing, because File.Copy below does not
      // overwrite an existing dpos.ini. Each failure is reported to the host application through
      // RetornaComunicacaoAplicacao and ends the call with false.
      try
      {
        if (File.Exists(strDposWin))
        {
          File.Delete(strDposWin);
          Util.AdicionaLog("Deletou o Arquivo na pasta windows", null, true, false);
        }
      }
      catch (Exception ex)
      {
        Util.AdicionaLog("Erro ao deletar arquivos dpos (WINDOWS) (SEM EXIBICAO): " + ex.Message, null, false, false);
        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao deletar arquivo dpos.ini da pasta Windows, verifique as permissoes");
        Util.AdicionaLog(sRetorno, null, false, true);
        RetornaComunicacaoAplicacao(sRetorno);
        return false;
      }
      try
      {
        if (File.Exists(strDposApp))
        {
          File.Delete(strDposApp);
        }
      }
      catch (Exception ex)
      {
        Util.AdicionaLog("Erro ao deletar arquivos dpos (APLICACAO) (SEM EXIBICAO): " + ex.Message, null, false, false);
        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao deletar arquivo dposlocal.ini da pasta Windows, verifique as permissoes");
        Util.AdicionaLog(sRetorno, null, false, true);
        RetornaComunicacaoAplicacao(sRetorno);
        return false;
      }
      try
      {
        // The app-folder copy is written first and then copied to the Windows path, so both files
        // hold the same text.
        File.WriteAllText(strDposApp, sb.ToString());
        Thread.Sleep(100);
        Util.AdicionaLog("Salvou arquivo TEF (ini)", null, false, false);
      }
      catch (Exception ex)
      {
        Util.AdicionaLog("Erro ao salvar arquivo ini na pasta " + strDposApp + ": " + ex.Message, null, false, false);
        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao salvar arquivo ini na pasta " + strDposApp + ", verifique as permissoes");
        RetornaComunicacaoAplicacao(sRetorno);
        return false;
      }
      try
      {
        File.Copy(strDposApp, strDposWin);
      }
      catch (Exception ex)
      {
        Util.AdicionaLog("Erro ao copiar arquivo " + strDposApp + " para " + strDposWin + " (SEM EXIBICAO): " + ex.Message, null, false, false);
        sRetorno = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.ErroAbortar, "Erro ao copiar arquivo " + strDposApp + " para " + strDposWin + ", verifique as permissoes");
        Util.AdicionaLog(sRetorno, null, false, true);
        RetornaComunicacaoAplicacao(sRetorno);
        return false;
      }
      return true;

    }

    /// <summary>
    /// Returns true for the six wallet and QR operations listed and false for any other operation.
    /// </summary>
    private bool VerificaOperacaoQrMelnovo(enOperacao op)
    {
      bool blnQrMelnovo = false;
      switch (op)
      {
        case enOperacao.PIX:
          blnQrMelnovo = true;
          break;

        case enOperacao.PicPay:
          blnQrMelnovo = true;
          break;

        case enOperacao.MercadoPago:
          blnQrMelnovo = true;
          break;

        case enOperacao.CancelarVendaCarteira:
          blnQrMelnovo = true;
          break;

        case enOperacao.RemoverVendaCarteira:
          blnQrMelnovo = true;
          break;

        case enOperacao.StatusVendaCarteira:
          blnQrMelnovo = true;
          break;

      }
      return blnQrMelnovo;
    }

    /// <summary>
    /// Tells the host application that the VPN download has started, clears any leftover arq64.zip
    /// and arq64.txt, then calls BaixarCertificado. A second message is sent only on success, and
    /// BaixarCertificado's result is passed through unchanged.
    /// </summary>
    public bool BaixarCertificados()
    {
      string strResult = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "BAIXANDO ARQUIVOS VPN");
      RetornaComunicacaoAplicacao(strResult);

      //Apaga arquivo se existir
      string strArqLocal = AppDomain.CurrentDomain.BaseDirectory + "arq64.zip";
      if (File.Exists(strArqLocal))
      {
        File.Delete(strArqLocal);
      }
      strArqLocal = AppDomain.CurrentDomain.BaseDirectory + "arq64.txt";
      if (File.Exists(strArqLocal))
      {
        File.Delete(strArqLocal);
      }
      Thread.Sleep(100);

      bool blnRetorno = BaixarCertificado();

      if (blnRetorno)
      {
        strResult = RetornaMensagemAplicacaoSemTela(enRetornoAplicacao.Mensagem, "VPN BAIXADA, INICIANDO TRANSACAO");
        RetornaComunicacaoAplicacao(strResult);
      }
      return blnRetorno;
    }

    /// <summary>
    /// Returns true only when the status file exists and decrypts, its first line is anything but
    /// "BLOQUEADO", and any timestamp on the second line is at most one day old. Any exception,
    /// including a missing file, returns false.
    /// </summary>
    private bool VerificaArquivoBloqueio()
    {
      bool blnCont = false;
      string strArqBlk = AppDomain.CurrentDomain.BaseDirectory + "BloqckedSystem.ocx";

      string strBloqueado = string.Empty;
      try
      {

        string txtBlk = File.ReadAllText(strArqBlk);
        var objCript = new Classes.Criptografia();
        txtBlk = objCript.Decrypt(txtBlk);
        string[] arrBlk = txtBlk.Split('\n');
        strBloqueado = arrBlk[0];
        if (arrBlk.Length > 1)
        {
          // The stamp must match "dd/MM/yyyy HH:mm:ss" exactly; otherwise ParseExact throws and
          // the catch returns false. Example: a stamp 25 hours old gives TotalDays of about 1.04
          // and returns false.
          DateTime time = DateTime.ParseExact(arrBlk[1], "dd/MM/yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
          //Tempo de tolerancia de 24 horas 
          if ((DateTime.Now - time).TotalDays > 1)
          {
            Util.AdicionaLog(string.Format("Ultima consulta de situação do contrato realizada em: {0}, verificar acesso a API", time), null, false, false);
            return false;
          }
        }
        if (strBloqueado.ToUpper().Equals("BLOQUEADO"))
        {
          blnCont = false;
          Util.AdicionaLog("Cliente bloqueado", null, false, false);
        }
        else
        {
          blnCont = true;
          Util.AdicionaLog("Cliente não bloqueado", null, false, false);
        }
      }
      catch (Exception ex)
      {
        Util.AdicionaLog(ex.Message ?? "", null, false, false);
        return false;
      }
      return blnCont;
    }

    /// <summary>
    /// Returns the raw '|' separated settings text from GetConfiguracaoInicialTef, "SEM
    /// COMUNICACAO" for an offline but unblocked client, or an empty string. blnErroNaConsulta is
    /// true when the API address is missing and the status file does not allow offline use, or when
    /// the request throws, and this lets CriaArquivoDpos fall back to the cache.
    /// </summary>
    private string RetornaDadosEmpresa(out bool blnErroNaConsulta)
    {
      Util.AdicionaLog("Entrou - RetornaDadosEmpresa()", null, false, false);
      blnErroNaConsulta = false;
      // Pinpad and screen utility operations and DownloadEmail need no store settings, so they get
      // an empty reply without any request.
      if (objParametro.Operacao == enOperacao.LimparTela || objParametro.Operacao == enOperacao.InfoPinPad || objParametro.Operacao == enOperacao.PresencaPinPad || objParametro.Operacao == enOperacao.DownloadEmail)
      {
        return "";
      }
      string baseUrl = Util.RetornaURLOnline();
      if (string.IsNullOrWhiteSpace(baseUrl))
      {
        Util.AdicionaLog("Sem Comunicação com a API", null, false, false);
        if (VerificaArquivoBloqueio())
        {
          blnErroNaConsulta = false;
          return "SEM COMUNICACAO";
        }
        else
        {
          blnErroNaConsulta = true;
          return "";
        } 
      }
      if (string.IsNullOrEmpty(baseUrl))
      {
        Util.AdicionaLog("Sem Comunicação com a API", null, false, false);
        blnErroNaConsulta = false;
        return "SEM COMUNICACAO";
      }
      try
      {
        // With no company identifier yet, it is first looked up from CodigoTefEmpresa through
        // GetDadosCliente and stored in objParametro.EmpresaSelecionada from the second '|' field
        // of the reply; a reply containing "ERRO", in any case, ends with an empty result.
        if (string.IsNullOrEmpty(objParametro.EmpresaSelecionada))
        {
          if (string.IsNullOrEmpty(objParametro.CodigoTefEmpresa))
          {
            blnErroNaConsulta = false;
            return "";
          }
          // BUSCA local do codigo instalacao de acordo com a loja.
          // SO PODE ENTRAR SE NAO HOUVER CNPJ BASE
          var client = new CabecalhoDadosCliente<string, string, string>("UrIfOuMWUCDn", objParametro.CodigoTefEmpresa, "DTEF");

          string strResult = ApiRequest.RequestStatusCodeHeader(baseUrl, client, "GetDadosCliente", false, "", IdentSyveTix);
          if (strResult.ToUpper().Contains("ERRO"))
          {
            blnErroNaConsulta = false;
            return "";
          }
          string[] arRetorno = strResult.Split('|');
          // A reply without '|' leaves EmpresaSelecionada unchanged, and the settings request
          // below still runs with it.
          if (arRetorno.Length > 1)
          {
            objParametro.EmpresaSelecionada = arRetorno[1];
          }
        }
        var client2 = new CabecalhoConfiguracaoInicialTef<string, string>("UrIfOuMWUCDn", objParametro.EmpresaSelecionada);
        return ApiRequest.RequestStatusCodeHeader(baseUrl, client2, "GetConfiguracaoInicialTef", false, "", IdentSyveTix);
      }
      catch (Exception)
      {
        // Any exception counts as a failed query and yields an empty string.
        blnErroNaConsulta = true;
      }
      return string.Empty;
    }

  }
}
