using SyveTix.Classes;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Drawing.Text;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace SyveTix.Telas
{
	public partial class winPrincipal : Form, IGerenciadorSemTelas
	{
		private void CarregaArquivoCliMC()
		{
			Util.AdicionaLog("CAPTURANDO DADOS ARQUIVO CliMC.ini", null);

			string sConfigCliMC = Path.Combine(Directory.GetParent(Directory.GetParent(AppDomain.CurrentDomain.BaseDirectory).ToString()).ToString(), "CliMC.ini");
			objCliMC = new CliMC();
			if (!File.Exists(sConfigCliMC))
			{
				sConfigCliMC = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CliMC.ini");
				if (!File.Exists(sConfigCliMC))
				{
					Util.AdicionaLog($"ARQUIVO CliMC.ini NÃO LOCALIZADO", null);
					return;
				}
			}

			try
			{
				SHA256 hash = SHA256.Create();
				string sArquivoVerificacao = $"{AppDomain.CurrentDomain.BaseDirectory}check.dat";
				byte[] hashValue;
				using (FileStream fileStream = File.OpenRead(sConfigCliMC))
				{
					hashValue = hash.ComputeHash(fileStream);
				}
				string hashHex = Util.BytesToString(hashValue);
				string sConteudoCliMC = File.ReadAllText(sConfigCliMC);
				if (File.Exists(sArquivoVerificacao))
				{
					string[] verificacao = new Criptografia().Decrypt(File.ReadAllText(sArquivoVerificacao)).Split('¬');
					Util.AdicionaLog("Verificacao do CliMC.ini", null);
					if (verificacao.Length != 3)
					{
						Util.AdicionaLog("ATENCAO - Arquivo de verificacao do CliMC.ini está corrompido ou alterado", null);
					}
					else if (hashHex != verificacao[0])
					{
						Util.AdicionaLog("HOUVE ALTERACAO NO ARQUIVO CliMC.ini, ULTIMA VERSAO VERIFICADA EM " + verificacao[1], null);
						Util.AdicionaLog("CONTEUDO ANTERIOR:\n" + verificacao[2], null);
						Util.AdicionaLog("##############################", null);
						Util.AdicionaLog("CONTEUDO ATUAL:\n" + sConteudoCliMC, null);
						string sTextoEncrypt = new Criptografia().Encrypt($"{hashHex}¬{DateTime.Now}¬{sConteudoCliMC}");
						File.WriteAllText(sArquivoVerificacao, sTextoEncrypt);
					}
				}
				else
				{
					Util.AdicionaLog("HASH: " + hashHex, null);
					Util.AdicionaLog("Conteudo:\n " + sConteudoCliMC, null);
					string sTextoEncrypt = new Criptografia().Encrypt($"{hashHex}¬{DateTime.Now}¬{sConteudoCliMC}");
					File.WriteAllText(sArquivoVerificacao, sTextoEncrypt);
				}
			}
			catch (Exception ex)
			{
				Util.AdicionaLog($"Erro ao gerar hash do arquivo", null);
				Util.AdicionaLog(ex.Message, ex.StackTrace);
			}

			string[] conteudo = File.ReadAllText(sConfigCliMC).Replace(Environment.NewLine, "¬").Split('¬');

			foreach (var item in conteudo)
			{
				var linha = item.ToUpper().Split('=');
				if (linha.Length >= 2)
				{
					switch (linha[0])
					{
						case "HABILITAREDECTF":
							objCliMC.HabilitaRedeCTF = linha[1];
							break;

						case "HABILITAREDECONDUCTOR":
							objCliMC.HabilitaRedeConductor = linha[1];
							break;

						case "HABILITAREDETRICARD":
							objCliMC.HabilitaRedeTricard = linha[1];
							break;

						case "HABILITAREDESENFF":
							objCliMC.HabilitaRedeSenff = linha[1];
							break;

						case "HABILITAREDESTARFICHE":
							objCliMC.HabilitaRedeStarfiche = linha[1];
							break;

						case "PORTA":
							objCliMC.Porta = linha[1];
							break;
						case "MENSAGEMPADRAO":
							objCliMC.MensagemPadrao = linha[1];
							break;
						case "TRANSACOESADICIONAISHABILITADAS":
							objCliMC.TransacoesAdicionaisHabilitadas = linha[1];
							break;
						case "CONFIRMACAOAUTOMATICA":
							objCliMC.ConfirmacaoAutomatica = linha[1];
							break;
						case "EXIBIRQRCODE":
							objCliMC.ExibirQrCode = linha[1];
							break;
						case "NOMEIMPRESSORA":
							objCliMC.NomeImpressora = linha[1];
							break;
						case "TIMEOUTPINPAD":
							int iTimeout = 0;
							Int32.TryParse(linha[1], out iTimeout);
							objCliMC.TimeoutPinpad = iTimeout > 1 ? iTimeout : 8;
							break;
						case "INFOPINPAD":
							objCliMC.InfoPinpad = linha[1];
							break;
						default:
							break;
					}
				}
			}
			Util.AdicionaLog("FIM ARQUIVO CliMC.ini", null);
		}

		private bool ConsultaContratoAtivo(string sProduto, out string sMensagem, out bool blnErroNaConsulta, out string sResult)
		{
			Util.AdicionaLog($"ConsultaContratoAtivo() - Produto: {sProduto}", null);
			bool retorno = false;
			blnErroNaConsulta = false;
			sMensagem = string.Empty;
			sResult = string.Empty;
			Util.AdicionaLog("BUSCANDO URL CONTRATO ATIVO", null);
			string url = Util.RetornaURLOnline();
			Util.AdicionaLog("RETORNOU URL CONTRATO ATIVO", null);
			if (string.IsNullOrWhiteSpace(url))
			{
				Util.AdicionaLog("Sem Comunicação com a API", null);
				if (VerificaArquivoBloqueio())
				{
					blnErroNaConsulta = false;
					return true;
				}

				blnErroNaConsulta = true;
				return false;
			}

			var request = new
			{
				empresa = "EMPRESA_ID_PLACEHOLDER",
				cnpj = objParametro.EmpresaSelecionada,
				produto = sProduto
			};

			try
			{
				Util.AdicionaLog($"CONSULTANDO ContratoAtivo", null);
				var response = ApiRequest.RequestStatusCodeHeader(url, request, "GetContratoAtivo", false, "", IdentSyveTix);

				Util.AdicionaLog($"Retorno ConsultaContratoAtivo(): {response}", null);

				if (response.ToUpper().Equals("OK") || response.ToUpper().Equals("DUPLICADO"))
				{
					retorno = true;
					sMensagem = string.Empty;
				}
				else
				{
					retorno = false;
					sMensagem = $"Contrato {response} com o fornecedor.".ToUpper();
				}
				sResult = response;
				Util.AdicionaLog("RETORNOU GetContratoAtivo", null);
			}
			catch (Exception ex)
			{
				retorno = false;
				blnErroNaConsulta = true;
				Util.AdicionaLog($"Erro GetContratoAtivo: {ex.Message}", null);
			}

			return retorno;
		}
		private bool ValidarDadosEmpresa(out string sRetorno)
		{
			sRetorno = string.Empty;
			bool retorno;
			string sRetornoEmpresa = string.Empty;
			string sDadosEmitente = string.Empty;
			string sTipoTef = string.Empty;

			string sCaminhoArquivoSelecionarTef = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "tec.tef");

			bool isValido = true;

			//Qndo for limpar tela não precisa verificar produto
			if (objParametro.Operacao == enOperacao.LimparTela || objParametro.Operacao == enOperacao.ConfirmarVenda
				|| objParametro.Operacao == enOperacao.CancelarVenda || objParametro.Operacao == enOperacao.InfoPinPad
				|| objParametro.Operacao == enOperacao.PresencaPinPad || objParametro.Operacao == enOperacao.DownloadEmail)
			{
				return true;
			}

			try
			{
				string sConsulta = RetornaDadosEmpresa(out retorno);
				Util.AdicionaLog("Retorno dados empresa", null);
				Util.AdicionaLog($"sConsulta: {sConsulta}", null);
				if (sConsulta == "SEM COMUNICACAO")
					return true;

				string[] split = sConsulta.Split('|');
				if (split.Length > 0)
					sRetornoEmpresa = split[0];

				//Razao Social da empresa
				sRazao = sRetornoEmpresa;

				string[] emitente = null;
				for (int i = 1; i < (split.Length - 2); i++)
				{
					emitente = split[i].Split(';');
					sDadosEmitente = emitente[0];

					if (sDadosEmitente == "1" || sDadosEmitente == "11"
						 || sDadosEmitente == "33" || sDadosEmitente == "34"
						 || sDadosEmitente == "35")
					{
						break;
					}
				}

				if (split.Length < 3)
				{
					sRetorno = "Erro no formato dos dados retornado do cliente (configuracoes iniciais).";
					isValido = false;
				}

				if (emitente == null)
				{
					sRetorno = "Erro no formato dos dados retornado do cliente (configuracoes iniciais).";
					isValido = false;
				}
				else if (emitente.Length < 7)
				{
					sRetorno = "Erro no formato dos dados retornado do cliente (configuracoes iniciais).";
					isValido = false;
				}

				if (!isValido)
				{
					Util.AdicionaLog("VALIDAÇÃO NA API FALHOU - Erro no formato dos dados retornado do cliente (configuracoes iniciais).", null);
					return true;
				}

				sDadosEmitente = emitente[0];
				string sCodigoEmpresa = emitente[2];
				sTipoTef = emitente[6];

				if (sTipoTef.ToUpper() == "DTEF")
				{
					if (File.Exists(sCaminhoArquivoSelecionarTef))
					{
						Util.AdicionaLog($"Removendo o arquivo que indica a utilização do ClientM - Está configurado como D-TEF", null);
						File.Delete(sCaminhoArquivoSelecionarTef);
						sRetorno = "Atualizacao Necessaria, Refaca a Transacao";
						return false;
					}

					int iCodEmpresaSistema = 0;
					int iCodEmpresaBanco = 0;
					Int32.TryParse(objParametro.CodigoTefEmpresa, out iCodEmpresaSistema);
					Int32.TryParse(sCodigoEmpresa, out iCodEmpresaBanco);

					if (iCodEmpresaSistema > 0 && iCodEmpresaBanco > 0)
					{
						if (iCodEmpresaSistema != iCodEmpresaBanco)
						{
							Util.AdicionaLog("Código da Empresa Difere da Base do Fornecedor", null, false, true);
							sRetorno = $"Codigo da empresa {objParametro.CodigoTefEmpresa} difere da base de dados do fornecedor.";
							return false;
						}
					}
					else if (objParametro.CodigoTefEmpresa.ToUpper() != sCodigoEmpresa.ToUpper())
					{
						Util.AdicionaLog("Código da Empresa Difere da Base do Fornecedor", null, false, true);
						sRetorno = $"Codigo da empresa {objParametro.CodigoTefEmpresa} difere da base de dados do fornecedor.";
						return false;
					}	
					return true;
				}
				else if (sTipoTef.ToUpper() == "SITEF" || sTipoTef.ToUpper() == "AUTTAR")
				{
					try
					{
						Util.AdicionaLog("*** IDENTIFICOU QUE O CLIENTE É " + sTipoTef.ToUpper() + " ***", null);
						string arquivoIniciaClientM = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"Req\Iniciar.dat");
						var linhasArquivo = new List<string>
						{
							new Criptografia().Encrypt(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff")),
							new Criptografia().Encrypt(sTipoTef.ToUpper()),
							new Criptografia().Encrypt(sConsulta)
						};

						Util.AdicionaLog($"Caminho para criar tec.tef: {sCaminhoArquivoSelecionarTef}", null);
						//Cria no diretório e fecha o arquivo pois o sistema reabre e verifica com FileShare.Write
						if (!Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Req")))
						{
							Directory.CreateDirectory(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Req"));
						}
						File.Create(sCaminhoArquivoSelecionarTef).Close();
						File.AppendAllLines(sCaminhoArquivoSelecionarTef, linhasArquivo);
						Thread.Sleep(250);

						Util.AdicionaLog("Gravando Requisição de Transação Iniciar o ClientM", null);
						File.Delete(arquivoIniciaClientM);
						File.AppendAllText(arquivoIniciaClientM, ParametrosInicializacao, Encoding.Unicode);
						Util.AdicionaLog("Identificou que será utilizado o ClientM.exe", null);

						sRetorno = "Atualizacao Necessaria, Refaca a Transacao";
						return false;
					}
					catch (Exception ex)
					{
						Util.AdicionaLog($"Erro na troca de SyveTix para ClientM", null);
						Util.AdicionaLog(ex.Message, ex.StackTrace);
						sRetorno = $"Erro ao atualizar as configurações de TEF do Cliente";
						return false;
					}
				}
				else
				{
					Util.AdicionaLog("Tecnologia Incompatível com o Cadastro do Cliente", null, false, true);
					sRetorno = "Tecnologia TEF incompativel com o cadastro do cliente.";
					return false;
				}
			}
			catch (Exception ex1)
			{
				Util.AdicionaLog($"ERRO - ValidarDadosEmpresa() - {ex1.Message}", null);
				Util.AdicionaLog("ERRO - ValidarDadosEmpresa()", ex1.StackTrace, true);
				Util.AdicionaLog("Erro na Validação da Empresa", null, false, true);
				sRetorno = ex1.Message;
				return false;
			}
		}

		private bool? DadosInstalacaopdv(string DataInstalacao = null)
		{
			string DescTef = string.Empty;
			string CodigoEmpresaAPI = string.Empty;
			string VersaoDriverPinPad = string.Empty;
			string VersaoEmail = string.Empty;
			string IDPinpad = string.Empty;
			string CnpjLoja = string.Empty;
			string Pdv = string.Empty;
			string VersaoClient = string.Empty;

			string sURL = Util.RetornaURLOnline();
			if (string.IsNullOrEmpty(sURL))
			{
				Util.AdicionaLog("Não foi retornada uma URL online da API, é necessário verificar se houve instabilidade ou bloqueio no cliente.", null);
				return null;
			}

			try
			{
				VersaoClient = Util.GetVersaoAssembly();

				if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "DPOSDRV.dll"))
					VersaoDriverPinPad = Util.GetFileVersion(AppDomain.CurrentDomain.BaseDirectory + "DPOSDRV.dll");
				VersaoDriverPinPad = VersaoDriverPinPad.Replace(",", ".").Replace(" ","");

				if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "Email.exe"))
					VersaoEmail = Util.GetFileVersion(AppDomain.CurrentDomain.BaseDirectory + "Email.exe");
				VersaoEmail = VersaoEmail.Replace(",", ".").Replace(" ", "");

				if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + @"TefClientMC.dat"))
				{
					var file = new StreamReader(AppDomain.CurrentDomain.BaseDirectory + @"TefClientMC.dat");

					VersaoTefClientMc = file.ReadLine();
					file.Close();
				}


				if (objCliMC?.InfoPinpad.ToUpper() == "SIM")
				{
					try
					{
						TEFd.InformacaoPinPad(out IDPinpad);
						IDPinpad = IDPinpad.Replace("\r\n" + "\0\0\0", "");
					}
					catch (Exception)
					{
						Util.AdicionaLog("Nao foi possivel obter a identificacao do pinpad", null);
						IDPinpad = "";
					}
				}
				else
					IDPinpad = "DESABILITADA A IDENTIFICACAO";

				string sIPLocal = Util.GetLocalIPAddress();
				Util.GetEnderecoMAC();
				string sIPExterno = "0.0.0.0";
				string sResult = RetornaDadosEmpresa(out bool retorno);

				if (string.IsNullOrWhiteSpace(sResult) || sResult == "SEM COMUNICACAO" || sResult.ToLower().Contains("erro"))
				{
					Util.AdicionaLog("Não comunicou com a API, na próxima inicialização será feita nova tentativa", null);
					return null;
				}

				string[] split = sResult.Split('|');
				if (split.Length >= 3)
				{
					var cnpjemitente = split[1].Split(';');

					if (cnpjemitente.Length > 6)
					{
						DescTef = cnpjemitente[3];
					}
					else
					{
						Util.AdicionaLog("Erro no retorno dos dados sobre a solução TEF", null);
						return false;
					}

					//Empresa será validada na inicialização 
					CnpjLoja = objParametro.EmpresaSelecionada;
					CodigoEmpresaAPI = objParametro.CodigoTefEmpresa;
					Pdv = objParametro.Pdv;

					if (string.IsNullOrWhiteSpace(DataInstalacao))
						DataInstalacao = DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss");

					string sDadosMaquinas = $"Versao DLL TefClientMC: {VersaoTefClientMc} | Versao Email: {VersaoEmail} | Inicializacao: {DataInstalacao} | IP Micro: {sIPLocal} - IP Internet: {sIPExterno}";

					Util.AdicionaLog("Verificando se o PDV já foi instalado em outro PC", null);
					bool? sRetorno = Classes.MelnovoApi.VerificaPdvInstalado(CnpjLoja, CodigoEmpresaAPI, DescTef, Pdv, Environment.MachineName);
					if (sRetorno == true)
					{
						return false;
					}
					else if (sRetorno == null)
					{
						return null;
					}
					else if (string.IsNullOrWhiteSpace(Util.SoNumeros(CnpjLoja)))
					{
						Util.AdicionaLog("O CNPJ está vazio", null);
						return null;
					}
					else
					{
						var request = new
						{
							empresa = "EMPRESA_ID_PLACEHOLDER",
							codigoempresa = CodigoEmpresaAPI,
							codigofilial = DescTef,
							pdv = Pdv,
							cnpjemitente = CnpjLoja,
							ipaddress = sIPLocal,
							driverpinpad = VersaoDriverPinPad,
							versao = "SyveTix: " + VersaoClient,
							hostname = Environment.MachineName,
							mac = Util.GetEnderecoMAC(),
							idpinpad = IDPinpad == "" ? "NAO CONECTADO" : $"[{IDPinpad}]",
							observacao = sDadosMaquinas,
							usuarioapi = "Usuario_DLL",
							senhaapi = "SENHA_API_PLACEHOLDER"
						};

						var response = ApiRequest.RequestStatusCodeHeader(sURL, request, "SetPDVMicro", true, "", IdentSyveTix);
						if (response.ToUpper().Equals("OK"))
						{
							StreamWriter file = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "InitializedSyveTix.dat");
							file.WriteLine(new Criptografia().Encrypt(VersaoClient));
							file.WriteLine(new Criptografia().Encrypt(VersaoTefClientMc));
							file.WriteLine(new Criptografia().Encrypt(DataInstalacao));
							file.WriteLine(new Criptografia().Encrypt(Environment.MachineName));
							file.WriteLine(new Criptografia().Encrypt(VersaoEmail));
							file.WriteLine(new Criptografia().Encrypt(IDPinpad));
							file.Close();

							//Exclui Arqs antigos
							ExcluirArqInfoVerificacao();
							File.Create(AppDomain.CurrentDomain.BaseDirectory + $"{ DateTime.Now.ToString("ddMMyyyy")}_infos.dat").Close();
						}
						else
						{
							Util.AdicionaLog("Erro ao enviar os dados sobre a instalação, na próxima execução será feita nova tentativa", null);
							File.Delete(AppDomain.CurrentDomain.BaseDirectory + "InitializedSyveTix.dat");
						}
					}
				}
				else
				{
					Util.AdicionaLog("Erro no retorno dos dados do cliente", null);
					return false;
				}
			}
			catch (Exception ex)
			{
				Util.AdicionaLog($@"Erro ao Tentar enviar dados da instalação - {ex.Message}", ex.StackTrace);
				File.Delete(AppDomain.CurrentDomain.BaseDirectory + "InitializedSyveTix.dat");
				return null;
			}

			return true;
		}

		private void ExcluirArqInfoVerificacao()
		{
			try
			{
				string path = AppDomain.CurrentDomain.BaseDirectory;
				if (path == null)
					path = "";

				string parteDoNome = "_infos.dat";
				var arrArquivos = System.IO.Directory.GetFiles(path)
				  .Where(file => file.Contains(parteDoNome))
				  .ToArray();

				if (arrArquivos.Length != 0)
					foreach (var sArq in arrArquivos)
					{
						File.Delete(sArq);
						Util.AdicionaLog($"Arquivo {sArq} excluído com sucesso", null);
					}
			}
			catch (Exception ex)
			{
				Util.AdicionaLog($"ERRO - ExcluirArqInfoVerificacao: {ex.Message}", null);
			}
		}
		private bool EnviaDadosPdv(string sEmpresa, string sFilial, out string sMensagem)
		{
			if(!objParametro.IsModoEscondido)
			{
				sMensagem = "";
				return true;
			}
			bool retorno = false;
			sMensagem = string.Empty;

			string sURL = Util.RetornaURLOnline();
			if (string.IsNullOrEmpty(sURL)) return false;

			var sVersion = Util.GetFileVersion(AppDomain.CurrentDomain.BaseDirectory + "SyveTix.exe", true);
			var sVersaoDriver = "";
			if (File.Exists(AppDomain.CurrentDomain.BaseDirectory + "DPOSDRV.dll"))
				sVersaoDriver = Util.GetFileVersion(AppDomain.CurrentDomain.BaseDirectory + "DPOSDRV.dll");

			var request = new
			{
				empresa = "EMPRESA_ID_PLACEHOLDER",
				codigoempresa = sEmpresa,
				codigofilial = sFilial,
				pdv = objParametro.Pdv,
				cnpjemitente = objParametro.EmpresaSelecionada,
				ipaddress = Util.GetLocalIPAddress(),
				driverpinpad = sVersaoDriver,
				versao = sVersion,
				hostname = Environment.MachineName,
				mac = Util.GetEnderecoMAC(),
				idpinpad = ""
			};
			try
			{
				var response = ApiRequest.RequestStatusCodeHeader(sURL, request, "SetPDVMicro", true, "", IdentSyveTix);
				if (response.ToUpper().Equals("OK"))
				{
					retorno = true;
					sMensagem = string.Empty;
				}
				else
				{
					retorno = false;
					sMensagem = $"Contrato {response} com o fornecedor.".ToUpper();
				}
			}
			catch (Exception ex)
			{
				Util.AdicionaLog($"Erro SetPDVMicro: {ex.Message}", null);
			}
			return retorno;
		}

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.pnCorpo = new System.Windows.Forms.Panel();
			this.lbEmpresa = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtInfoValor = new System.Windows.Forms.TextBox();
			this.lbTituloTela = new System.Windows.Forms.Label();
			this.btnCancelar = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.lbRodape = new System.Windows.Forms.Label();
			this.txtValor = new System.Windows.Forms.TextBox();
			this.lbSegundosTransacao = new System.Windows.Forms.Label();
			this.lstMensagem = new System.Windows.Forms.ListBox();
			this.btnDigitada = new System.Windows.Forms.Button();
			this.lbTituloOpcao = new System.Windows.Forms.Label();
			this.bOcultarTela = new System.Windows.Forms.Button();
			this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
			this.tOcultar = new System.Windows.Forms.Timer(this.components);
			this.lOcultar = new System.Windows.Forms.Label();
			this.pnCorpo.SuspendLayout();
			this.SuspendLayout();
			//
			// lbTituloTela
			//
			this.lbTituloTela.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.lbTituloTela.Location = new System.Drawing.Point(12, 9);
			this.lbTituloTela.Name = "lbTituloTela";
			this.lbTituloTela.Size = new System.Drawing.Size(450, 28);
			this.lbTituloTela.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// bOcultarTela
			//
			this.bOcultarTela.Location = new System.Drawing.Point(468, 9);
			this.bOcultarTela.Name = "bOcultarTela";
			this.bOcultarTela.Size = new System.Drawing.Size(40, 28);
			this.bOcultarTela.Text = "_";
			this.toolTip1.SetToolTip(this.bOcultarTela, "Ocultar a tela por alguns segundos");
			this.bOcultarTela.Click += new System.EventHandler(this.bOcultarTela_Click);
			//
			// lbEmpresa
			//
			this.lbEmpresa.Font = new System.Drawing.Font("Arial", 9F);
			this.lbEmpresa.Location = new System.Drawing.Point(12, 40);
			this.lbEmpresa.Name = "lbEmpresa";
			this.lbEmpresa.Size = new System.Drawing.Size(496, 20);
			//
			// label1
			//
			this.label1.Font = new System.Drawing.Font("Arial", 12F, System.Drawing.FontStyle.Bold);
			this.label1.Location = new System.Drawing.Point(12, 66);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(120, 26);
			this.label1.Text = "VALOR R$";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			//
			// txtInfoValor
			//
			this.txtInfoValor.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.txtInfoValor.Location = new System.Drawing.Point(138, 64);
			this.txtInfoValor.Name = "txtInfoValor";
			this.txtInfoValor.ReadOnly = true;
			this.txtInfoValor.Size = new System.Drawing.Size(370, 29);
			this.txtInfoValor.TabStop = false;
			this.txtInfoValor.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			//
			// pnCorpo
			//
			this.pnCorpo.Controls.Add(this.lbTituloOpcao);
			this.pnCorpo.Controls.Add(this.lstMensagem);
			this.pnCorpo.Controls.Add(this.txtValor);
			this.pnCorpo.Controls.Add(this.lbSegundosTransacao);
			this.pnCorpo.Controls.Add(this.lOcultar);
			this.pnCorpo.Controls.Add(this.btnDigitada);
			this.pnCorpo.Controls.Add(this.btnCancelar);
			this.pnCorpo.Controls.Add(this.btnOK);
			this.pnCorpo.Location = new System.Drawing.Point(12, 100);
			this.pnCorpo.Name = "pnCorpo";
			this.pnCorpo.Size = new System.Drawing.Size(496, 290);
			//
			// lbTituloOpcao
			//
			this.lbTituloOpcao.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold);
			this.lbTituloOpcao.Location = new System.Drawing.Point(0, 0);
			this.lbTituloOpcao.Name = "lbTituloOpcao";
			this.lbTituloOpcao.Size = new System.Drawing.Size(496, 20);
			//
			// lstMensagem
			//
			this.lstMensagem.Font = new System.Drawing.Font("Arial", 12F);
			this.lstMensagem.ItemHeight = 18;
			this.lstMensagem.Location = new System.Drawing.Point(0, 22);
			this.lstMensagem.Name = "lstMensagem";
			this.lstMensagem.Size = new System.Drawing.Size(496, 148);
			this.lstMensagem.TabIndex = 0;
			this.lstMensagem.KeyDown += new System.Windows.Forms.KeyEventHandler(this.lstMensagem_KeyDown);
			this.lstMensagem.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.lstMensagem_KeyPress);
			this.lstMensagem.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.lstMensagem_MouseDoubleClick);
			//
			// txtValor
			//
			this.txtValor.Font = new System.Drawing.Font("Arial", 14F, System.Drawing.FontStyle.Bold);
			this.txtValor.Location = new System.Drawing.Point(0, 178);
			this.txtValor.Name = "txtValor";
			this.txtValor.Size = new System.Drawing.Size(496, 29);
			this.txtValor.TabIndex = 1;
			this.txtValor.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtValor_KeyPress);
			this.txtValor.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtValor_KeyDown);
			this.txtValor.TextChanged += new System.EventHandler(this.txtValor_TextChanged);
			//
			// lbSegundosTransacao
			//
			this.lbSegundosTransacao.Location = new System.Drawing.Point(0, 214);
			this.lbSegundosTransacao.Name = "lbSegundosTransacao";
			this.lbSegundosTransacao.Size = new System.Drawing.Size(240, 18);
			//
			// lOcultar
			//
			this.lOcultar.Location = new System.Drawing.Point(256, 214);
			this.lOcultar.Name = "lOcultar";
			this.lOcultar.Size = new System.Drawing.Size(240, 18);
			this.lOcultar.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			//
			// btnDigitada
			//
			this.btnDigitada.Location = new System.Drawing.Point(0, 240);
			this.btnDigitada.Name = "btnDigitada";
			this.btnDigitada.Size = new System.Drawing.Size(150, 40);
			this.btnDigitada.TabIndex = 4;
			this.btnDigitada.Text = "DIGITADA (F12)";
			this.btnDigitada.Click += new System.EventHandler(this.btnDigitada_Click);
			//
			// btnCancelar
			//
			this.btnCancelar.Location = new System.Drawing.Point(190, 240);
			this.btnCancelar.Name = "btnCancelar";
			this.btnCancelar.Size = new System.Drawing.Size(150, 40);
			this.btnCancelar.TabIndex = 3;
			this.btnCancelar.Text = "CANCELAR (ESC)";
			this.btnCancelar.Click += new System.EventHandler(this.btnCancelar_Click);
			//
			// btnOK
			//
			this.btnOK.Location = new System.Drawing.Point(346, 240);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(150, 40);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK (ENTER)";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			//
			// lbRodape
			//
			this.lbRodape.Font = new System.Drawing.Font("Arial", 8F);
			this.lbRodape.Location = new System.Drawing.Point(12, 396);
			this.lbRodape.Name = "lbRodape";
			this.lbRodape.Size = new System.Drawing.Size(496, 18);
			this.lbRodape.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// tOcultar
			//
			this.tOcultar.Interval = 5000;
			this.tOcultar.Tick += new System.EventHandler(this.tOcultar_Tick);
			//
			// winPrincipal
			//
			this.ClientSize = new System.Drawing.Size(520, 420);
			this.Controls.Add(this.lbTituloTela);
			this.Controls.Add(this.bOcultarTela);
			this.Controls.Add(this.lbEmpresa);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.txtInfoValor);
			this.Controls.Add(this.pnCorpo);
			this.Controls.Add(this.lbRodape);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.Name = "winPrincipal";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "SyveTix";
			this.Activated += new System.EventHandler(this.winPrincipal_Activated);
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.winPrincipal_FormClosing);
			this.Load += new System.EventHandler(this.winPrincipal_Load);
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.winPrincipal_KeyDown);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.winPrincipal_MouseDown);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.winPrincipal_MouseMove);
			this.pnCorpo.ResumeLayout(false);
			this.pnCorpo.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
