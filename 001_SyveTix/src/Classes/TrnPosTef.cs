/*
 * Turns a paged POS transaction listing, held in TransacoesPOS with its nested card, brand,
 * acquirer, service and status objects, into the lists the application displays. ConverteTrn
 * copies the paging data and every detail row into ListaTrnComprv, numbering rows from 1.
 * ConverteTrnSimples keeps only rows whose value equals a given amount and builds lighter
 * RelTransacaoPOS rows. VendaPosTef carries date, time, CNPJ and list filters plus paging for a
 * sales lookup. Resumo groups the per-status buckets, each a count and a decimal total.
 */
using System;
using System.Collections.Generic;

namespace SyveTix.Classes
{
    /// <summary>
    /// Holds only static converters and keeps no state, so both methods are called without creating
    /// an instance.
    /// </summary>
    public class TrnPosTef
    {
        /// <summary>
        /// TransacoesPOS para ListaTrnComprv
        /// </summary>
        /// <param name="transacoesPOS"></param>
        /// <returns></returns>
        public static ListaTrnComprv ConverteTrn(TransacoesPOS transacoesPOS)
        {
            // Paging fields are copied as received, with quantidadeDePaginas becoming
            // UltimaPagina. Nothing checks that paginaAtual lies within that count.
            ListaTrnComprv objListaTrnComprv = new ListaTrnComprv
            {
                PaginaAtual = transacoesPOS.paginaAtual,
                UltimaPagina = transacoesPOS.quantidadeDePaginas,
                QtdeRegistrosPorPagina = transacoesPOS.itensPorPagina,
                PaginaAnterior = transacoesPOS.paginaAnterior,
                PaginaProxima = transacoesPOS.paginaProxima,
                Transacoes = new List<ListaTransacaoDetalhe>()
            };

            // Row numbers restart at 1 on every call, so they count positions within the current
            // page, not across the whole result; the first row of page two is also "1".
            int indice = 1;

            // A null data list, or a null bandeira, adquirente, servico, cartao or status in any
            // row, throws NullReferenceException here. Nothing catches it, unlike in
            // ConverteTrnSimples.
            foreach (DetalheTransacaoPOS detalheTransacaoPOS in transacoesPOS.data)
            {
                // TransacaoCodResposta goes through Util.ConverteCodigoResposta instead of being
                // copied raw. IsImpresso is true exactly when dataComprovante has a value. Indice
                // is the running counter as text, for example "3" for the third row. Pagina is
                // never set here and stays null.
                objListaTrnComprv.Transacoes.Add(
                    new ListaTransacaoDetalhe
                    {
                        BandeiraNome = detalheTransacaoPOS.bandeira.nome,
                        RedeNome = detalheTransacaoPOS.adquirente.nome,
                        ServicoDescricao = detalheTransacaoPOS.servico.nome,
                        TransacaoCodigoAutorizacao = detalheTransacaoPOS.autorizacao,
                        TransacaoNSU = detalheTransacaoPOS.nsu,
                        TransacaoNsuHost = detalheTransacaoPOS.nsuHost,
                        TransacaoQtdParcelas = detalheTransacaoPOS.parcela,
                        TransacaoTerminal = detalheTransacaoPOS.pdv,
                        TransacaoValor = detalheTransacaoPOS.valor,
                        TransacaoNumeroConta = detalheTransacaoPOS.cartao.numero,
                        TransacaoCodResposta = Util.ConverteCodigoResposta(detalheTransacaoPOS.codigoResposta),
                        TransacaoDataHoraAdministradora = detalheTransacaoPOS.dataAdministradora,
                        TransacaoDataHoraEstabelecimento = detalheTransacaoPOS.dataEstabelecimento,
                        TransacaoValorTaxaServico = detalheTransacaoPOS.valorTaxa,
                        dataComprovante = detalheTransacaoPOS.dataComprovante,
                        Id = detalheTransacaoPOS.id,
                        Status = detalheTransacaoPOS.status.valor,
                        IsImpresso = detalheTransacaoPOS.dataComprovante != null,
                        Indice = string.Format( "{0}", indice )
                    }
                    );

                indice++;
            }

            // Rows come out in the same order as transacoesPOS.data.
            return objListaTrnComprv;
        }

        /// <summary>
        /// Converte Transação Simples para exibir na Impressoa o último recibo
        /// </summary>
        /// <param name="transacoesPOS"></param>
        /// <param name="ValorTrn"></param>
        /// <returns></returns>
        public static List<RelTransacaoPOS> ConverteTrnSimples(TransacoesPOS transacoesPOS, decimal ValorTrn)
        {
            // The list is created before the try, so a page with no matching rows returns an empty
            // list, while any exception returns null instead of a partial list.
            List<RelTransacaoPOS> lstRelTransacaoPOS = new List<RelTransacaoPOS>();

            try 
            {
                int indice = 1;

                foreach (DetalheTransacaoPOS detalheTransacaoPOS in transacoesPOS.data)
                {
                    // Decimal equality ignores trailing zeros, so 10.5m matches 10.50m but 10.49m
                    // does not; no tolerance is applied.
                    if (detalheTransacaoPOS.valor == ValorTrn)
                    {
                        // Indice repeats the counter twice, separated by a comma, so the second
                        // matching row gets "2,2". In the DataHora format, the slash and colon are
                        // culture-sensitive separators in .NET custom formats, so the current
                        // culture decides which characters appear. A missing establishment time
                        // leaves DataHora null.
                        lstRelTransacaoPOS.Add(
                            new RelTransacaoPOS
                            {
                                Bandeira = detalheTransacaoPOS.bandeira.nome,
                                Parcela = detalheTransacaoPOS.parcela.ToString(),
                                Valor = detalheTransacaoPOS.valor,
                                DataHora = detalheTransacaoPOS.dataEstabelecimento.HasValue ? detalheTransacaoPOS.dataEstabelecimento.Value.ToString( "dd/MM/yyyy HH:mm:ss" ) : null,
                                Impresso = detalheTransacaoPOS.dataComprovante != null,
                                Indice = string.Format( "{0},{1}", indice, indice )
                            }
                            );

                        // The counter advances only on matches, so numbering stays consecutive
                        // over the kept rows even when non-matching rows lie between them.
                        indice++;
                    }
                }
            }
            catch ( Exception ) { return null; }

            return lstRelTransacaoPOS;
        }
    }

    /// <summary>
    /// Dates and times are kept as preformatted strings, and each list filter starts empty. Paging
    /// defaults to the first page.
    /// </summary>
    public class VendaPosTef
    {
        /// <summary>
        /// Data Inicio PT-BR (dd/MM/yyyy)
        /// </summary>
        public string DataInicio { get; set; }
        /// <summary>
        /// Data Fim PT-BR (dd/MM/yyyy)
        /// </summary>
        public string DataFim { get; set; }
        /// <summary>
        /// Hora Inicio (HH:mm:ss)
        /// </summary>
        public string HoraInicio { get; set; }
        /// <summary>
        /// Hora Fim (HH:mm:ss)
        /// </summary>
        public string HoraFim { get; set; }
        /// <summary>
        /// CNPJ do estabelecimento
        /// </summary>
        public string Cnpj { get; set; }
        /// <summary>
        /// PDVs
        /// </summary>
        public List<string> Pdv { get; set; }
        /// <summary>
        /// Adquirente
        /// </summary>
        public List<string> Adquirente { get; set; }
        /// <summary>
        /// Bandeira
        /// </summary>
        public List<string> Bandeira { get; set; }
        /// <summary>
        /// Grupo Servico
        /// </summary>
        public List<string> Grupo { get; set; }
        /// <summary>
        /// Servico
        /// </summary>
        public List<string> Servico { get; set; }
        /// <summary>
        /// Autorizacao
        /// </summary>
        public List<string> Autorizacao { get; set; }
        /// <summary>
        /// Nsu
        /// </summary>
        public List<string> Nsu { get; set; }
        /// <summary>
        /// Status
        /// </summary>
        public List<string> Status { get; set; }
        /// <summary>
        /// Página
        /// </summary>
        public int Pagina { get; set; } = 1;
        /// <summary>
        /// Qtde Registros (Máximo de 100)
        /// </summary>
        public int QtdeRegistros { get; set; } = 100;
        /// <summary>
        /// Retorna informações do split primário (conciliador)
        /// </summary>
        public bool RetornaSplit { get; set; }
        /// <summary>
        /// Retorna informações do comprovante não fiscal
        /// </summary>
        public bool RetornaComprovante { get; set; }

        /// <summary>
        /// Creates every list so callers can Add filter values directly without null checks.
        /// </summary>
        public VendaPosTef()
        {
            Pdv = new List<string>   ();
            Adquirente = new List<string> ();
            Bandeira = new List<string>();
            Grupo = new List<string>  ();
            Servico = new List<string>   ();
            Autorizacao = new List<string>();
            Nsu = new List<string>     ();
            Status = new List<string>   ();
        }
    }

    public class Acoes
    {
        public bool pendente { get; set; }
        public bool solicitadoAlteracaoStatus { get; set; }
    }

    public class Adquirente
    {
        public int id { get; set; }
        public string nome { get; set; }
    }

    public class Bandeira
    {
        public int id { get; set; }
        public string nome { get; set; }
    }

    public class Cartao
    {
        public string numero { get; set; }
        public object vencimento { get; set; }
    }

    public class Empresa
    {
        public int id { get; set; }
        public string nome { get; set; }
        public string razao { get; set; }
        public string cnpj { get; set; }
    }

    public class GrupoServico
    {
        public int id { get; set; }
        public string nome { get; set; }
    }

    /// <summary>
    /// Has the same shape as DetalheTransacaoPOS plus the comprovante text. Here mensagem and
    /// codigoRefId are object and splits is a List&lt;object&gt;, where the detail type uses
    /// string, string and object.
    /// </summary>
    public class TransacaoComprovantePOS
    {
        public string comprovante { get; set; }
        public int id { get; set; }
        public string cnpj { get; set; }
        public string dataMensagem { get; set; }
        public DateTime? dataEstabelecimento { get; set; }
        public DateTime? dataAdministradora { get; set; }
        public DateTime? dataServer { get; set; }
        public DateTime? dataComprovante { get; set; }
        public decimal  valor { get; set; }
        public int valorTaxa { get; set; }
        public int parcela { get; set; }
        public string pdv { get; set; }
        public string origem { get; set; }
        public Cartao cartao { get; set; }
        public int formaPgto { get; set; }
        public Status status { get; set; }
        public string codigoResposta { get; set; }
        public object mensagem { get; set; }
        public string nsu { get; set; }
        public string nsuHost { get; set; }
        public string pagamentoId { get; set; }
        public string autorizacao { get; set; }
        public object codigoRefId { get; set; }
        public bool isSplit { get; set; }
        public bool isSplitPrimario { get; set; }
        public object isSplitHeader { get; set; }
        public Empresa empresa { get; set; }
        public Adquirente adquirente { get; set; }
        public Bandeira bandeira { get; set; }
        public Servico servico { get; set; }
        public GrupoServico grupoServico { get; set; }
        public List<object> splits { get; set; }
        public Acoes acoes { get; set; }
    }

    public class Servico
    {
        public int id { get; set; }
        public string nome { get; set; }
    }

    public class Status
    {
        /// <summary>
        /// Declared as long while id is int, so comparing id with CANCELADO widens id to long.
        /// ConverteTrn copies only the text valor, not id.
        /// </summary>
        public const long CANCELADO = 2;

        public int id { get; set; }
        public string valor { get; set; }
    }

    public class Aprovadas
    {
        public int quantidade { get; set; }
        public decimal valorTotal { get; set; }
    }

    public class Canceladas
    {
        public int quantidade { get; set; }
        public decimal valorTotal { get; set; }
    }

    /// <summary>
    /// One transaction row of a page. Both converters read its nested objects directly, so
    /// ConverteTrn needs them all to be non-null.
    /// </summary>
    public class DetalheTransacaoPOS
    {
        public int id { get; set; }
        public string cnpj { get; set; }
        public string dataMensagem { get; set; }
        public DateTime? dataEstabelecimento { get; set; }
        public DateTime? dataAdministradora { get; set; }
        public DateTime? dataServer { get; set; }
        public DateTime? dataComprovante { get; set; }
        public decimal valor { get; set; }
        public int valorTaxa { get; set; }
        public int parcela { get; set; }
        public string pdv { get; set; }
        public string origem { get; set; }
        public Cartao cartao { get; set; }
        public int formaPgto { get; set; }
        public Status status { get; set; }
        public string codigoResposta { get; set; }
        public string mensagem { get; set; }
        public string nsu { get; set; }
        public string nsuHost { get; set; }
        public string pagamentoId { get; set; }
        public string autorizacao { get; set; }
        public string codigoRefId { get; set; }
        public bool isSplit { get; set; }
        public bool isSplitPrimario { get; set; }
        public object isSplitHeader { get; set; }
        public Empresa empresa { get; set; }
        public Adquirente adquirente { get; set; }
        public Bandeira bandeira { get; set; }
        public Servico servico { get; set; }
        public GrupoServico grupoServico { get; set; }
        public object splits { get; set; }
        public Acoes acoes { get; set; }
    }

    public class Desfeitas
    {
        public int quantidade { get; set; }
        public decimal valorTotal { get; set; }
    }

    public class Negadas
    {
        public int quantidade { get; set; }
        public decimal valorTotal { get; set; }
    }

    public class Pendentes
    {
        public int quantidade { get; set; }
        public decimal valorTotal { get; set; }
    }

    public class Resumo
    {
        public Todas todas { get; set; }
        public Aprovadas aprovadas { get; set; }
        public Pendentes pendentes { get; set; }
        public Negadas negadas { get; set; }
        public Canceladas canceladas { get; set; }
        public Desfeitas desfeitas { get; set; }
    }

    /// <summary>
    /// ConverteTrn reads only paginaAtual, itensPorPagina, quantidadeDePaginas, the two
    /// neighbour-page flags and data. The resumo and the record counts are not used by these
    /// converters.
    /// </summary>
    public class TransacoesPOS
    {
        public Resumo resumo { get; set; }
        public int paginaAtual { get; set; }
        public int itensPorPagina { get; set; }
        public int quantidadeDePaginas { get; set; }
        public int quantidadeTotalDeItens { get; set; }
        public int primeiroRegistro { get; set; }
        public int ultimoRegistro { get; set; }
        public bool paginaAnterior { get; set; }
        public bool paginaProxima { get; set; }
        public List<DetalheTransacaoPOS> data { get; set; }
    }

    public class Todas
    {
        public int quantidade { get; set; }
        public decimal valorTotal { get; set; }
    }

    /// <summary>
    /// ListaTrnComprv
    /// </summary>
    public class ListaTrnComprv
    {
        /// <summary>
        /// PaginaAtual
        /// </summary>
        public int PaginaAtual { get; set; }
        /// <summary>
        /// UltimaPagina
        /// </summary>
        public int UltimaPagina { get; set; }
        /// <summary>
        /// QtdeRegistrosPorPagina
        /// </summary>
        public int QtdeRegistrosPorPagina { get; set; }
        /// <summary>
        /// TransacaoPaginaAnterior
        /// </summary>
        public bool PaginaAnterior { get; set; }
        /// <summary>
        /// TransacaoPaginaProxima
        /// </summary>
        public bool PaginaProxima { get; set; }
        /// <summary>
        /// Transacoes
        /// </summary>
        public List<ListaTransacaoDetalhe> Transacoes { get; set; }

    }

    /// <summary>
    /// ListaTransacaoDetalhe
    /// </summary>
    public class ListaTransacaoDetalhe : Transacao
    {
        /// <summary>
        /// ConverteTrn sets this to the row number as text, starting at "1" on each page.
        /// </summary>
        public string Indice { get; set; }
        public DateTime? dataComprovante { get; set; }
        /// <summary>
        /// Declared as long, so it takes the int id from DetalheTransacaoPOS without a cast.
        /// </summary>
        public long Id { get; set; }
        public string Status { get; set; }
        public string Pagina { get; set; }
        public bool     IsImpresso { get; set; }
    }

    public class RelTransacaoPOS
    {
        /// <summary>
        /// Indice
        /// </summary>
        public string Indice { get; set; }
        /// <summary>
        /// Bandeira
        /// </summary>
        public string Bandeira { get; set; }
        /// <summary>
        /// Valor
        /// </summary>
        public decimal Valor { get; set; }
        /// <summary>
        /// DataHora
        /// </summary>
        public string DataHora { get; set; }
        /// <summary>
        /// Parcela
        /// </summary>
        public string Parcela { get; set; }
        /// <summary>
        /// Impressa
        /// </summary>
        public bool Impresso { get; set; }
    }
}
