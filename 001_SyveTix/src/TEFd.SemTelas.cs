/*
 * Connects a native payment library to a managed prompt handler. CarregaDLL loads the library by
 * name and, when screenless mode is on, gives it delegates for each CallBackPDV method. Each
 * callback copies the library's ASCII buffers into managed strings or scaled decimals and forwards
 * them to the handler held in oGerenciadorSemTelas. When the handler returns zero, the callback
 * writes the edited values back as NUL-terminated ASCII. setGerenciadorSemTelas must run before
 * CarregaDLL, because callbacks are registered only while bSemTelas is true; ColetaCpfCnpj,
 * ExibeDadosColeta and ExibeMsgTela each load the library, call TransacaoEspecial with a fixed
 * code and an in-out byte buffer, then unload unless bManterDLLCarregada is set.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using System.Dynamic;
using SyveTix.Classes;

namespace SyveTix
{
    public static partial class TEFd
    {     
        //CallBacks que chamam as instâncias das interfaces definidas
        public static int CallBackPDVEntraValor(System.Text.StringBuilder label, IntPtr valor, System.Text.StringBuilder valorMinimo, System.Text.StringBuilder valorMaximo)
        {
            // Amounts cross this boundary as digit strings in cents, read from the library's
            // buffer as 12 ASCII bytes, while the handler works in decimal currency units.
            byte[] bufferEntrada = new byte[12];
            string rotulo = label.ToString();
            // The limits are cent strings too, so 1000 becomes 10.00; zero is passed to
            // Util.ToDecimalDef as the default argument.
            decimal minimo = Util.ToDecimalDef(valorMinimo.ToString(), decimal.Zero) / 100.0m;
            decimal maximo = Util.ToDecimalDef(valorMaximo.ToString(), decimal.Zero) / 100.0m;
            Marshal.Copy(valor, bufferEntrada, 0, bufferEntrada.Length);
            // Example: a buffer holding 000000012345 yields 123.45.
            decimal valorAux = Util.ToDecimalDef(Encoding.ASCII.GetString(bufferEntrada), decimal.Zero) / 100.0m;
      

            // Removing both separators leaves only the digits, whichever characters the current
            // culture uses, so 123.45 gives 12345; its length (5) becomes the minimum width of the
            // value written back.
            string valorFormatado = valorAux.ToString("#,##0.00").Replace(".", "").Replace(",", "");

            // The handler may change valorAux through ref; any nonzero rc skips the write-back and
            // is returned to the library unchanged.
            int rc = oGerenciadorSemTelas.EntraValor(rotulo, ref valorAux, minimo, maximo);

            if (rc == 0)
            {
                // Example: if the handler returns 50.00, FormataValorDPOS(5, 50.00) gives 05000,
                // and a NUL is appended before copying; the d format only pads, so 1234.56 still
                // comes out as 123456.
                bufferEntrada = Encoding.ASCII.GetBytes((FormataValorDPOS(valorFormatado.Length, valorAux) + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, valor, bufferEntrada.Length);
            }

            return rc;
        }

        public static int CallBackPDVEntraValorEspecial(System.Text.StringBuilder label, IntPtr valor, System.Text.StringBuilder parametros)
        {
            byte[] bufferEntrada = new byte[12];
            string rotulo = label.ToString();
            string parametrosAux = parametros.ToString();
            // This follows the same flow as CallBackPDVEntraValor, except that the number of
            // decimal places comes from the parameter string instead of being fixed at two.
            Marshal.Copy(valor, bufferEntrada, 0, bufferEntrada.Length);
            string valorAux = Encoding.ASCII.GetString(bufferEntrada);

            // parametros holds 12 digits of minimum, 12 digits of maximum, then one digit of
            // decimal places at index 24; it must be at least 25 characters long or Substring
            // throws ArgumentOutOfRangeException.
            int quantidadeDecimais = Util.ToIntDef(parametrosAux.Substring(24, 1), 0);
            // Example: with 3 decimals, 000000001500 scales to 1.500.
            decimal minimo = Util.ToDecimalDef(parametrosAux.Substring(0, 12), decimal.Zero) / ((decimal)Math.Pow(10, quantidadeDecimais));
            decimal maximo = Util.ToDecimalDef(parametrosAux.Substring(12, 12), decimal.Zero) / ((decimal)Math.Pow(10, quantidadeDecimais));
            decimal dValor = Util.ToDecimalDef(valorAux, decimal.Zero) / ((decimal)Math.Pow(10, quantidadeDecimais));
            // The format gets one zero placeholder per decimal after the point, e.g. #,##0.000 for
            // 3; for 0 decimals PadLeft still yields a single 0, giving #,##0.0.
            string valorFormatado = dValor.ToString("#,##0." + "0".PadLeft(quantidadeDecimais, '0')).Replace(".", "").Replace(",", "");

            int rc = oGerenciadorSemTelas.EntraValorEspecial(rotulo, ref dValor, minimo, maximo, quantidadeDecimais);

            if (rc == 0)
            {
                // The value is scaled back by 10 to the number of decimals, as it was read, and
                // padded to the digit count of the incoming formatted value.
                bufferEntrada = Encoding.ASCII.GetBytes((string.Format("{0:d" + valorFormatado.Length + "}", (long)(dValor * (decimal)Math.Pow(10, quantidadeDecimais))) + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, valor, bufferEntrada.Length);
            }

            return rc;
        }

        public static int CallBackPDVComandos(System.Text.StringBuilder pDadosEntrada, IntPtr pRetorno)
        {
            // The 12-byte buffer is parsed as an unscaled decimal. The handler may change dValor
            // through ref, but nothing is copied back, so only its return code reaches the
            // library.
            byte[] bufferEntrada = new byte[12];

            string rotulo = pDadosEntrada.ToString();

            Marshal.Copy(pRetorno, bufferEntrada, 0, bufferEntrada.Length);
            decimal dValor = Util.ToDecimalDef(Encoding.ASCII.GetString(bufferEntrada), decimal.Zero);                        

            return oGerenciadorSemTelas.Comandos(rotulo, ref dValor);
        }

        public static int CallBackPDVEntraNumero(System.Text.StringBuilder label, IntPtr numero, System.Text.StringBuilder numeroMinimo, System.Text.StringBuilder numeroMaximo, int minimoDigitos, int maximoDigitos, int digitosExatos)
        {
            // The number is read as 13 ASCII bytes, so the handler's starting string includes
            // whatever trailing bytes, NULs included, sit in that span.
            byte[] bufferEntrada = new byte[13];
            string rotulo = label.ToString();

            // Minimum and maximum arrive as digit strings, with zero given to Util.ToIntDef as the
            // default argument; the digit-count limits are passed through unchanged.
            int minimo = Util.ToIntDef(numeroMinimo.ToString(), 0);
            int maximo = Util.ToIntDef(numeroMaximo.ToString(), 0);
            Marshal.Copy(numero, bufferEntrada, 0, bufferEntrada.Length);

            string numeroAux = Encoding.ASCII.GetString(bufferEntrada);

            int rc = oGerenciadorSemTelas.EntraNumero(rotulo, ref numeroAux, minimo, maximo, minimoDigitos, maximoDigitos, digitosExatos);

            if (rc == 0)
            {
                // On success the string plus one NUL is written, so numeroAux.Length + 1 bytes
                // reach the pointer.
                bufferEntrada = Encoding.ASCII.GetBytes((numeroAux + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, numero, bufferEntrada.Length);
            }

            return rc;
        }
        
        public static int CallBackPDVOperacaoCancelada()
        {
            // Lets the library read the handler's cancel state; the int result is passed straight
            // back.
            return oGerenciadorSemTelas.OperacaoCancelada();
        }
        
        public static void CallBackPDVSetaOperacaoCancelada(bool cancelada)
        {
            // Counterpart of CallBackPDVOperacaoCancelada: here the library sets the flag on the
            // handler instead of reading it.
            oGerenciadorSemTelas.SetaOperacaoCancelada(cancelada);
        }
        
        public static void CallBackPDVProcessaMensagens()
        {
            oGerenciadorSemTelas.ProcessaMensagens();
        }

        public static int CallBackPDVEntraString(System.Text.StringBuilder label, IntPtr pString, System.Text.StringBuilder tamanhoMaximo)
        {
            // The incoming contents of pString are not read; the handler starts from an empty
            // string and gets the maximum length as text.
            string rotulo = label.ToString();
            int maximo = Util.ToIntDef(tamanhoMaximo.ToString(), 0);
            string stringAux = "";

            int rc = oGerenciadorSemTelas.EntraString(rotulo, ref stringAux, maximo.ToString());

            if (rc == 0)
            {
                // The string's ASCII bytes are copied followed by a NUL, so no earlier contents
                // of the buffer are read as part of it.
                byte[] bufferEntrada = Encoding.ASCII.GetBytes((stringAux + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, pString, bufferEntrada.Length);
            }

            return rc;
        }

        public static int CallBackPDVConsultaAVS(IntPtr endereco, IntPtr numero, IntPtr apto, IntPtr bloco, IntPtr CEP, IntPtr bairro, IntPtr CPF)
        {
            // The handler starts with strings of NUL characters whose lengths match these buffer
            // sizes, e.g. 97 for the address and 12 for CPF; the library's current field contents
            // are not read.
            byte[] _enderecoByte = new byte[97];
            byte[] _numeroByte = new byte[17];
            byte[] _aptoByte = new byte[9];
            byte[] _blocoByte = new byte[33];
            byte[] _cepByte = new byte[9];
            byte[] _bairroByte = new byte[33];
            byte[] _cpfByte = new byte[12];

            String enderecoString = Encoding.ASCII.GetString(_enderecoByte);
            String numeroString = Encoding.ASCII.GetString(_numeroByte);
            String aptoString = Encoding.ASCII.GetString(_aptoByte);
            String blocoString = Encoding.ASCII.GetString(_blocoByte);
            String cepString = Encoding.ASCII.GetString(_cepByte);
            String bairroString = Encoding.ASCII.GetString(_bairroByte);
            String cpfString = Encoding.ASCII.GetString(_cpfByte);

            // All seven fields come back by ref, and on any nonzero rc none of them is written.
            int rc = oGerenciadorSemTelas.ConsultaAVS(ref enderecoString, ref numeroString, ref aptoString, ref blocoString, ref cepString, ref bairroString, ref cpfString);

            if (rc == 0)
            {
                // Each field is written as its ASCII text plus a NUL, so its byte count is its
                // string length plus one.
                _enderecoByte = Encoding.ASCII.GetBytes((enderecoString + '\0').ToCharArray());
                _numeroByte = Encoding.ASCII.GetBytes((numeroString + '\0').ToCharArray());
                _aptoByte = Encoding.ASCII.GetBytes((aptoString + '\0').ToCharArray());
                _blocoByte = Encoding.ASCII.GetBytes((blocoString + '\0').ToCharArray());
                _cepByte = Encoding.ASCII.GetBytes((cepString + '\0').ToCharArray());
                _bairroByte = Encoding.ASCII.GetBytes((bairroString + '\0').ToCharArray());
                _cpfByte = Encoding.ASCII.GetBytes((cpfString + '\0').ToCharArray());

                Marshal.Copy(_enderecoByte, 0, endereco, _enderecoByte.Length);
                Marshal.Copy(_numeroByte, 0, numero, _numeroByte.Length);
                Marshal.Copy(_aptoByte, 0, apto, _aptoByte.Length);
                Marshal.Copy(_blocoByte, 0, bloco, _blocoByte.Length);
                Marshal.Copy(_cepByte, 0, CEP, _cepByte.Length);
                Marshal.Copy(_bairroByte, 0, bairro, _bairroByte.Length);
                Marshal.Copy(_cpfByte, 0, CPF, _cpfByte.Length);
            }

            return rc;
        }

        public static int CallBackPDVMensagemAdicional(System.Text.StringBuilder mensagemAdicional)
        {
            return oGerenciadorSemTelas.MensagemAdicional(mensagemAdicional.ToString());
        }

        public static int CallBackPDVImagemAdicional(int indiceImagem)
        {
            return oGerenciadorSemTelas.ImagemAdicional(indiceImagem);
        }

        public static int CallBackPDVEntraCodigoBarras(System.Text.StringBuilder label, IntPtr campo)
        {
            // The handler starts from a string of 49 NUL characters; the library's current field
            // contents are not read.
            string rotulo = label.ToString();
            byte[] bufferEntrada = new byte[49];
            string stringAux = Encoding.ASCII.GetString(bufferEntrada);

            int rc = oGerenciadorSemTelas.EntraCodigoBarras(rotulo, ref stringAux);

            if (rc == 0)
            {
                // The code is written back followed by a NUL.
                bufferEntrada = Encoding.ASCII.GetBytes((stringAux + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, campo, bufferEntrada.Length);
            }

            return rc;
        }

        public static int CallBackPDVEntraCodigoBarrasLido(System.Text.StringBuilder label, IntPtr campo)
        {
            // This uses the same handler method, EntraCodigoBarras, and the same 49-character
            // starting string as CallBackPDVEntraCodigoBarras, so both library prompts reach the
            // handler the same way.
            string rotulo = label.ToString();
            byte[] bufferEntrada = new byte[49];
            string stringAux = Encoding.ASCII.GetString(bufferEntrada);

            int rc = oGerenciadorSemTelas.EntraCodigoBarras(rotulo, ref stringAux);

            if (rc == 0)
            {
                bufferEntrada = Encoding.ASCII.GetBytes((stringAux + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, campo, bufferEntrada.Length);
            }

            return rc;
        }

        public static void CallBackPDVMensagemAlerta(System.Text.StringBuilder mensagem)
        {
            oGerenciadorSemTelas.MensagemAlerta(mensagem.ToString());
        }

        public static int CallBackPDVPreviewComprovante(System.Text.StringBuilder comprovante)
        {
            // Always reports 0 to the library, whatever the handler does with the receipt text.
            oGerenciadorSemTelas.PreviewComprovante(comprovante.ToString());
            return 0;
        }

        public static int CallBackPDVSelecionaPlanos(int codigoRede, int codigoTransacao, int tipoFinanciamento, int maximoParcelas, IntPtr valorMinimoParcela, int maxDiasPreDatado, IntPtr numeroParcelas, IntPtr valorTransacao, IntPtr valorParcela, IntPtr valorEntrada, IntPtr data)
        {
            // The buffer sizes fix how many bytes are read from each pointer: 13 for amounts, 3
            // for the installment count and 11 for the date.
            byte[] bufferValorMinimoParcela = new byte[13];
            byte[] bufferNumeroParcelas = new byte[3];
            byte[] bufferValorTransacao = new byte[13];
            byte[] bufferValorParcela = new byte[13];
            byte[] bufferValorEntrada = new byte[13];
            byte[] bufferData = new byte[11];

            Marshal.Copy(valorMinimoParcela, bufferValorMinimoParcela, 0, bufferValorMinimoParcela.Length);
            Marshal.Copy(numeroParcelas, bufferNumeroParcelas, 0, bufferNumeroParcelas.Length);
            Marshal.Copy(valorTransacao, bufferValorTransacao, 0, bufferValorTransacao.Length);
            Marshal.Copy(valorParcela, bufferValorParcela, 0, bufferValorParcela.Length);
            Marshal.Copy(valorEntrada, bufferValorEntrada, 0, bufferValorEntrada.Length);
            Marshal.Copy(data, bufferData, 0, bufferData.Length);

            // Each amount is parsed from its ASCII buffer, with zero given as the default
            // argument.
            decimal valorMinimoParcelaAux = Util.ToDecimalDef(Encoding.ASCII.GetString(bufferValorMinimoParcela), decimal.Zero);
            valorMinimoParcelaAux = valorMinimoParcelaAux / 100.0m;
            // The installment count is an int parsed from 3 bytes.
            int numeroParcelasAux = Util.ToIntDef(Encoding.ASCII.GetString(bufferNumeroParcelas), 0);
            decimal valorTransacaoAux = Util.ToDecimalDef(Encoding.ASCII.GetString(bufferValorTransacao), decimal.Zero);
            valorTransacaoAux = valorTransacaoAux / 100.0m;
            decimal valorParcelaAux = Util.ToDecimalDef(Encoding.ASCII.GetString(bufferValorParcela), decimal.Zero);
            valorParcelaAux = valorParcelaAux / 100.0m;
            decimal valorEntradaAux = Util.ToDecimalDef(Encoding.ASCII.GetString(bufferValorEntrada), decimal.Zero);
            valorEntradaAux = valorEntradaAux / 100.0m;
            string dataAux = Encoding.ASCII.GetString(bufferData);

            // Only valorMinimoParcelaAux goes in by value; the count, the amounts and the date are
            // ref, so the handler can hand back the chosen plan.
            int rc = oGerenciadorSemTelas.SelecionaPlanos(codigoRede, codigoTransacao, tipoFinanciamento, maximoParcelas, valorMinimoParcelaAux, maxDiasPreDatado, ref numeroParcelasAux, ref valorTransacaoAux, ref valorParcelaAux, ref valorEntradaAux, ref dataAux);

            if (rc == 0)
            {
                // Amounts are written back as 12 zero-padded digits in cents (FormataValorDPOS)
                // plus a NUL, the form they were read in.
                bufferValorMinimoParcela = Encoding.ASCII.GetBytes((FormataValorDPOS(12, valorMinimoParcelaAux) + '\0').ToCharArray());
                // {0:d2} pads the count to two digits, so 3 becomes 03, which with the NUL fills
                // the 3-byte buffer exactly.
                bufferNumeroParcelas = Encoding.ASCII.GetBytes((String.Format("{0:d2}", numeroParcelasAux) + '\0').ToCharArray());
                bufferValorTransacao = Encoding.ASCII.GetBytes((FormataValorDPOS(12, valorTransacaoAux) + '\0').ToCharArray());
                bufferValorParcela = Encoding.ASCII.GetBytes((FormataValorDPOS(12, valorParcelaAux) + '\0').ToCharArray());
                bufferValorEntrada = Encoding.ASCII.GetBytes((FormataValorDPOS(12, valorEntradaAux) + '\0').ToCharArray());
                // The date text goes back as the handler left it, plus a NUL.
                bufferData = Encoding.ASCII.GetBytes((dataAux + '\0').ToCharArray());

                Marshal.Copy(bufferValorMinimoParcela, 0, valorMinimoParcela, bufferValorMinimoParcela.Length);
                Marshal.Copy(bufferNumeroParcelas, 0, numeroParcelas, bufferNumeroParcelas.Length);
                Marshal.Copy(bufferValorTransacao, 0, valorTransacao, bufferValorTransacao.Length);
                Marshal.Copy(bufferValorParcela, 0, valorParcela, bufferValorParcela.Length);
                Marshal.Copy(bufferValorEntrada, 0, valorEntrada, bufferValorEntrada.Length);
                Marshal.Copy(bufferData, 0, data, bufferData.Length);
            }

            return rc;
        }
        
        public static int CallBackPDVSelecionaPlanosEx(System.Text.StringBuilder solicitacao, IntPtr retorno)
        {
            string solicitacaoAux= solicitacao.ToString();
            byte[] bufferEntrada = new byte[solicitacaoAux.Length + 1];
            // The reply starts as NUL characters, one more than the request's length, and is
            // written back with a NUL only when rc is 0.
            string retornoAux = Encoding.ASCII.GetString(bufferEntrada);

            int rc = oGerenciadorSemTelas.SelecionaPlanosEx(solicitacaoAux, ref retornoAux);

            if (rc == 0)
            {
                bufferEntrada = Encoding.ASCII.GetBytes((retornoAux + '\0').ToCharArray());
                Marshal.Copy(bufferEntrada, 0, retorno, bufferEntrada.Length);
            }            

            return rc;
        }

        public static int CallBackPDVDadosHistorico(System.Text.StringBuilder parte1, int tamParte1, System.Text.StringBuilder parte2, int tamParte2)
        {
            string parte1s = parte1.ToString();
            string parte2s = parte2.ToString();            

            oGerenciadorSemTelas.DadosHistorico(parte1s, tamParte1, parte2s, tamParte2);
            // The return code is fixed at 0; both parts and their stated sizes are passed to the
            // handler unchanged.
            return 0;
        }

        public static bool getSemTelas()
        {
            return bSemTelas;
        }

        public static void setSemTelas(bool bSem)
        {
            // Screenless mode decides whether CarregaDLL registers the callbacks.
            bSemTelas = bSem;
        }

        public static bool getManterDLLCarregada()
        {
            return bManterDLLCarregada;
        }

        public static void setManterDLLCarregada(bool bManterDLL)
        {
            bManterDLLCarregada = bManterDLL;
        }

        public static string getNomeDLL()
        {
            return sNomeDLL;
        }

        public static void setGerenciadorSemTelas(IGerenciadorSemTelas oGerenciador)
        {
            // Storing the handler switches screenless mode on, so a later CarregaDLL registers
            // every callback against it; a CarregaDLL made before this call loads the library
            // without registering them.
            oGerenciadorSemTelas = oGerenciador;
            setSemTelas(true);
        }

        public static bool CarregaDLL()
        {
            // A zero handle means nothing is loaded. DescarregaDLL runs first, so Dispose runs
            // before a fresh LoadLibrary by name through the standard Windows DLL search.
            if (dllHandle == IntPtr.Zero)
            {
                DescarregaDLL();
                //A dll deve estar num caminho definido pelo Path
                dllHandle = LoadLibrary(sNomeDLL);
            }

            // If LoadLibrary failed, the handle is still zero and the method returns false without
            // registering anything.
            if (dllHandle == IntPtr.Zero)
            {
                return false;
            }
            Util.AdicionaLog("Carregou DLLs");

            // Registration repeats on every call, even when the library was already loaded; the
            // GCHandles of the previous registration are freed first, so they do not accumulate.
            if (getSemTelas())
            {
                Dispose();
                // Every registration follows the same steps. It looks up the Reg export and wraps
                // the managed method in its delegate type. It holds that delegate with a GCHandle
                // so it is not collected while native code keeps the function pointer, then passes
                // the handle's Target to the export.
                dllRegPDVDisplayTerminal = (_RegPDVDisplayTerminal)GetDelegateFromDLL("RegPDVDisplayTerminal", typeof(_RegPDVDisplayTerminal));
                cbDisplayTerminal = new _CallBackPDVDisplayTerminal(CallBackPDVDisplayTerminal);
                //pra passar um ponteiro pra call back no delegate tem que ter o handle atraves do GCHandle                
                gcHandleDisplayTerminal = GCHandle.Alloc(cbDisplayTerminal);
                dllRegPDVDisplayTerminal.Invoke((_CallBackPDVDisplayTerminal)gcHandleDisplayTerminal.Target);

                dllRegPDVDisplayErro = (_RegPDVDisplayErro)GetDelegateFromDLL("RegPDVDisplayErro", typeof(_RegPDVDisplayErro));
                gcHandleDisplayErro = GCHandle.Alloc(new _CallBackPDVDisplayErro(CallBackPDVDisplayErro));
                dllRegPDVDisplayErro.Invoke((_CallBackPDVDisplayErro)gcHandleDisplayErro.Target);

                dllRegPDVMensagem = (_RegPDVMensagem)GetDelegateFromDLL("RegPDVMensagem", typeof(_RegPDVMensagem));
                gcHandleMensagem = GCHandle.Alloc(new _CallBackPDVMensagem(CallBackPDVMensagem));
                dllRegPDVMensagem.Invoke((_CallBackPDVMensagem)gcHandleMensagem.Target);

                dllRegPDVSolicitaConfirmacao = (_RegPDVSolicitaConfirmacao)GetDelegateFromDLL("RegPDVSolicitaConfirmacao", typeof(_RegPDVSolicitaConfirmacao));
                gcHandleSolicitaConfirmacao = GCHandle.Alloc(new _CallBackPDVSolicitaConfirmacao(CallBackPDVSolicitaConfirmacao));
                dllRegPDVSolicitaConfirmacao.Invoke((_CallBackPDVSolicitaConfirmacao)gcHandleSolicitaConfirmacao.Target);

                dllRegPDVEntraCartao = (_RegPDVEntraCartao)GetDelegateFromDLL("RegPDVEntraCartao", typeof(_RegPDVEntraCartao));
                gcHandleEntraCartao = GCHandle.Alloc(new _CallBackEntraCartao(CallBackPDVEntraCartao));
                dllRegPDVEntraCartao.Invoke((_CallBackEntraCartao)gcHandleEntraCartao.Target);

                dllRegPDVEntraDataValidade = (_RegPDVEntraDataValidade)GetDelegateFromDLL("RegPDVEntraDataValidade", typeof(_RegPDVEntraDataValidade));
                gcHandleEntraDataValidade = GCHandle.Alloc(new _CallBackPDVEntraDataValidade(CallBackEntraDataValidade));
                dllRegPDVEntraDataValidade.Invoke((_CallBackPDVEntraDataValidade)gcHandleEntraDataValidade.Target);

                dllRegPDVEntraData = (_RegPDVEntraData)GetDelegateFromDLL("RegPDVEntraData", typeof(_RegPDVEntraData));
                gcHandleEntraData = GCHandle.Alloc(new _CallBackEntraData(CallBackEntraData));
                dllRegPDVEntraData.Invoke((_CallBackEntraData)gcHandleEntraData.Target);

                dllRegPDVEntraCodigoSeguranca = (_RegPDVEntraCodigoSeguranca)GetDelegateFromDLL("RegPDVEntraCodigoSeguranca", typeof(_RegPDVEntraCodigoSeguranca));
                gcHandleEntraCodigoSeguranca = GCHandle.Alloc(new _CallBackPDVEntraCodigoSeguranca(CallBackPDVEntraCodigoSeguranca));
                dllRegPDVEntraCodigoSeguranca.Invoke((_CallBackPDVEntraCodigoSeguranca)gcHandleEntraCodigoSeguranca.Target);

                dllRegPDVSelecionaOpcao = (_RegPDVSelecionaOpcao)GetDelegateFromDLL("RegPDVSelecionaOpcao", typeof(_RegPDVSelecionaOpcao));
                gcHandleSelecionaOpcao = GCHandle.Alloc(new _CallBackPDVSelecionaOpcao(CallBackPDVSelecionaOpcao));
                dllRegPDVSelecionaOpcao.Invoke((_CallBackPDVSelecionaOpcao)gcHandleSelecionaOpcao.Target);

                dllRegPDVEntraValor = (_RegPDVEntraValor)GetDelegateFromDLL("RegPDVEntraValor", typeof(_RegPDVEntraValor));
                gcHandleEntraValor = GCHandle.Alloc(new _CallBackPDVEntraValor(CallBackPDVEntraValor));
                dllRegPDVEntraValor.Invoke((_CallBackPDVEntraValor)gcHandleEntraValor.Target);

                dllRegPDVEntraValorEspecial = (_RegPDVEntraValorEspecial)GetDelegateFromDLL("RegPDVEntraValorEspecial", typeof(_RegPDVEntraValorEspecial));
                gcHandleEntraValorEspecial = GCHandle.Alloc(new _CallBackPDVEntraValorEspecial(CallBackPDVEntraValorEspecial));
                dllRegPDVEntraValorEspecial.Invoke((_CallBackPDVEntraValorEspecial)gcHandleEntraValorEspecial.Target);

                dllRegPDVEntraNumero = (_RegPDVEntraNumero)GetDelegateFromDLL("RegPDVEntraNumero", typeof(_RegPDVEntraNumero));
                // This registers whatever delegate the cbEntraNumero field holds at this point,
                // rather than a newly created one.
                gcHandleEntraNumero = GCHandle.Alloc(cbEntraNumero);
                dllRegPDVEntraNumero.Invoke((_CallBackPDVEntraNumero)gcHandleEntraNumero.Target);

                dllRegPDVSetaOperacaoCancelada = (_RegPDVSetaOperacaoCancelada)GetDelegateFromDLL("RegPDVSetaOperacaoCancelada", typeof(_RegPDVSetaOperacaoCancelada));
                gcHandleSetaOperacaoCancelada = GCHandle.Alloc(new _CallBackPDVSetaOperacaoCancelada(CallBackPDVSetaOperacaoCancelada));
                dllRegPDVSetaOperacaoCancelada.Invoke((_CallBackPDVSetaOperacaoCancelada)gcHandleSetaOperacaoCancelada.Target);

                dllRegPDVOperacaoCancelada = (_RegPDVOperacaoCancelada)GetDelegateFromDLL("RegPDVOperacaoCancelada", typeof(_RegPDVOperacaoCancelada));
                gcHandleOperacaoCancelada = GCHandle.Alloc(new _CallBackOperacaoCancelada(CallBackPDVOperacaoCancelada));
                dllRegPDVOperacaoCancelada.Invoke((_CallBackOperacaoCancelada)gcHandleOperacaoCancelada.Target);

                dllRegPDVProcessaMensagens = (_RegPDVProcessaMensagens)GetDelegateFromDLL("RegPDVProcessaMensagens", typeof(_RegPDVProcessaMensagens));
                gcHandleProcessaMensagem = GCHandle.Alloc(new _CallBackPDVProcessaMensagem(CallBackPDVProcessaMensagens));
                dllRegPDVProcessaMensagens.Invoke((_CallBackPDVProcessaMensagem)gcHandleProcessaMensagem.Target);

                dllRegPDVEntraString = (_RegPDVEntraString)GetDelegateFromDLL("RegPDVEntraString", typeof(_RegPDVEntraString));
                // cbEntraString keeps a second reference to this delegate in a field, as
                // cbDisplayTerminal does, alongside its GCHandle.
                cbEntraString = new _CallBackPDVEntraString(CallBackPDVEntraString);
                gcHandleEntraString = GCHandle.Alloc(cbEntraString);
                dllRegPDVEntraString.Invoke((_CallBackPDVEntraString)gcHandleEntraString.Target);

                dllRegPDVMensagemAdicional = (_RegPDVMensagemAdicional)GetDelegateFromDLL("RegPDVMensagemAdicional", typeof(_RegPDVMensagemAdicional));
                gcHandleMensagemAdicional = GCHandle.Alloc(new _CallBackPDVMensagemAdicional(CallBackPDVMensagemAdicional));
                dllRegPDVMensagemAdicional.Invoke((_CallBackPDVMensagemAdicional)gcHandleMensagemAdicional.Target);

                dllRegPDVMensagemAlerta = (_RegPDVMensagemAlerta)GetDelegateFromDLL("RegPDVMensagemAlerta", typeof(_RegPDVMensagemAlerta));
                gcHandleMensagemAlerta = GCHandle.Alloc(new _CallBackPDVMensagemAlerta(CallBackPDVMensagemAlerta));
                dllRegPDVMensagemAlerta.Invoke((_CallBackPDVMensagemAlerta)gcHandleMensagemAlerta.Target);

                dllRegPDVDadosHistorico = (_RegPDVDadosHistorico)GetDelegateFromDLL("RegPDVDadosHistorico", typeof(_RegPDVDadosHistorico));
                gcHandleDadosHistorico = GCHandle.Alloc(new _CallBackPDVDadosHistorico(CallBackPDVDadosHistorico));
                dllRegPDVDadosHistorico.Invoke((_CallBackPDVDadosHistorico)gcHandleDadosHistorico.Target);
            }
            // Reaching here returns true even when screenless mode is off and no callbacks were
            // registered.
            Util.AdicionaLog("Carregou Callbacks");

            return true;
        }

        public static bool DescarregaDLL()
        {
            try
            {
                // Dispose runs before FreeLibrary. The handle is zeroed afterwards so the next
                // CarregaDLL loads the library again; any exception is swallowed and reported as
                // false.
                Dispose();
                FreeLibrary(dllHandle);
                dllHandle = IntPtr.Zero;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static Object GetDelegateFromDLL(String pFunction, Type pType)
        {
            IntPtr ptr;

            // GetProcAddress returns IntPtr.Zero for an export name the library does not have.
            // Marshal.GetDelegateForFunctionPointer then throws ArgumentNullException, so such a
            // lookup surfaces here as an exception.
            ptr = GetProcAddress(dllHandle, pFunction);
            return Marshal.GetDelegateForFunctionPointer(ptr, pType);
        }

        public static string FormataValorDPOS(int iQuantDigitos, decimal dValor, bool blnEntraValorEspecial = false)
        {            
            // The d format sets a minimum digit count with leading zeros and never truncates.
            // Example: 123.45 at width 12 scales to 12345 and prints as 000000012345; the cast to
            // long drops any fraction left after scaling, so 1.239 gives 123.
            String sFormatoString = "{0:d" + iQuantDigitos + "}";
            string sValor = string.Empty;
            
            if (!blnEntraValorEspecial)
            {
                sValor = string.Format(sFormatoString, (long)(dValor * 100));
            }
            else
            {
                // In the special path the multiplier follows the width: 10 for 2, 100 for 3, 1000
                // for 4, 10000 for 5, and 100 for any other width.
                switch (iQuantDigitos)
                {
                    case 2:
                        sValor = string.Format(sFormatoString, (long)(dValor * 10));
                        break;

                    case 3:            
                        sValor = string.Format(sFormatoString, (long)(dValor * 100));
                        break;

                    case 4:
                        sValor = string.Format(sFormatoString, (long)(dValor * 1000));
                        break;

                    case 5:
                        sValor = string.Format(sFormatoString, (long)(dValor * 10000));
                        break;

                    default:
                        sValor = string.Format(sFormatoString, (long)(dValor * 100));
                        break;

                }                
            }
            return sValor;
        }

        public static string FormataSimNaoDPOS(bool bSim)
        {
            if (bSim == true)
            {
                return "S";
            }
            else
            {
                return "N";
            }
        }

        public static string FormataDataDPOS(DateTime dtData)
        {
            // In a custom format, / is replaced by the current culture's date separator, so the
            // output is not fixed to slashes on every system.
            return String.Format("{0:dd/MM/yy}", dtData);
        }

        public static string ColetaCpfCnpj()
        {
            // Returns null when the library cannot load, an empty string on a nonzero return or an
            // exception, and otherwise the buffer text from offset 6.
            string result = "";

            const string cPadesq = "11";
            const string cPadpad = "11";
            const string cblinha = "";
            const int cbtamanholinha = 32;
            const string cbmodo = "01";

            if (!CarregaDLL())
                return null;

            try
            {
                string cp1 = cPadesq.PadLeft(2, '0');
                string cp2 = cPadpad.PadLeft(2, '0');
                string filler1 = cblinha.PadRight(cbtamanholinha);

                // The request is three two-character codes followed by 32 spaces, 38 characters in
                // all, padded with spaces to 68 bytes; the same array carries the reply.
                string parametros = cp1 + cp2 + cbmodo + filler1;
                byte[] parametrosBytes = Encoding.ASCII.GetBytes((parametros.PadRight(68)).ToCharArray());

                dllTransacaoEspecial = (_TransacaoEspecial)GetDelegateFromDLL("TransacaoEspecial", typeof(_TransacaoEspecial));
                // The byte array goes to native code, which writes its reply into it; the leading
                // argument is a fixed transaction code.
                int ret = dllTransacaoEspecial(121, parametrosBytes);

                if (ret != 0)
                {
                    Util.AdicionaLog("ERRO NA TRANSAÇÃO PARA OBTER CPF");
                    if (!bManterDLLCarregada) DescarregaDLL();
                    return "";
                }

                // The first six characters are skipped, and the rest, up to 62 characters
                // including any padding, is returned without trimming.
                result = Encoding.ASCII.GetString(parametrosBytes).Substring(6);

                // The library is unloaded here and on the error returns, unless it is kept loaded.
                if (!bManterDLLCarregada)
                {
                    DescarregaDLL();
                }
                return result;
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO: " + ex.Message);
                if (!bManterDLLCarregada) DescarregaDLL();
                return "";
            }

        }

        public static bool ExibeDadosColeta(string strDados, bool bCnpj = false)
        {
            string dados = " Confirma o CPF? " + strDados;
            if (bCnpj)
                dados = " Confirma o CNPJ? " + strDados;

            if (!CarregaDLL())
                return false;
            try
            {
                // The text is padded to at least 32 bytes; longer text is sent in full, since
                // PadRight never truncates.
                byte[] parametrosBytes = Encoding.ASCII.GetBytes((dados.PadRight(32)).ToCharArray());
                dllTransacaoEspecial = (_TransacaoEspecial)GetDelegateFromDLL("TransacaoEspecial", typeof(_TransacaoEspecial));
                int ret = dllTransacaoEspecial(107, parametrosBytes);

                if (ret != 0)
                {
                    Util.AdicionaLog("ERRO AO EXIBIR DADOS COLETADOS");
                    if (!bManterDLLCarregada) DescarregaDLL();
                    return false;
                }

                // Only the first character of the reply buffer is examined: an O in either case
                // counts as confirmation, and anything else as refusal.
                string result = Encoding.ASCII.GetString(parametrosBytes).Substring(0, 1);

                // result is already a managed copy, so unloading here does not affect the check
                // below.
                if (!bManterDLLCarregada)
                {
                    DescarregaDLL();
                }

                if (result.ToUpper() == "O")
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO: " + ex.Message);
                if (!bManterDLLCarregada) DescarregaDLL();
                return false;
            }
        }

        /// <summary>
        /// Exibe mensagem na tela do PinPad
        /// </summary>
        /// <param name="strDados">Mensagem que será exibida na tela do pindpad (MAX 32 caracteres)</param>
        /// <returns></returns>
        public static bool ExibeMsgTela(string strDados)
        {
            Util.AdicionaLog("ExibeMsgTela: " + strDados);

            // A null message becomes empty so that PadRight does not throw.
            string dados = strDados ?? "";
            bool resultado = false;

            if (!CarregaDLL())
                return false;
            try
            {
                // The timeout field is the digit 1 right-aligned in six characters, that is, five
                // spaces and then 1.
                string timeout = "1".PadLeft(6);

                // A 32-character message plus the 6-character timeout gives 38 bytes; longer
                // messages are sent in full, since PadRight never truncates.
                byte[] parametrosBytes = Encoding.ASCII.GetBytes((dados.PadRight(32) + timeout).ToCharArray());
                dllTransacaoEspecial = (_TransacaoEspecial)GetDelegateFromDLL("TransacaoEspecial", typeof(_TransacaoEspecial));
                // Only a zero return marks success. Otherwise resultado stays false, and it is the
                // value both the normal path and the exception path return.
                if (dllTransacaoEspecial(106, parametrosBytes) == 0)
                {
                    Util.AdicionaLog("MENSAGEM EXIBIDA NO PINPAD");
                    resultado = true;
                }

                if (!bManterDLLCarregada)
                {
                    DescarregaDLL();
                }

                return resultado;
            }
            catch (Exception ex)
            {
                Util.AdicionaLog("ERRO: " + ex.Message);
                if (!bManterDLLCarregada) DescarregaDLL();
                return resultado;
            }
        }
    }
}
