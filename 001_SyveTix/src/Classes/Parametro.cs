using System;
using System.Collections.Generic;
using SyveTix.Telas;

namespace SyveTix.Classes
{
    /// <summary>
    /// Parâmetros recebidos pela linha de comando (ver winPrincipal.CarregaParametros)
    /// </summary>
    public class Parametro
    {
        /// <summary>
        /// Operacao
        /// </summary>
        public enOperacao Operacao { get; set; }
        /// <summary>
        /// IsModoEscondido
        /// </summary>
        public bool IsModoEscondido { get; set; }
        /// <summary>
        /// EmpresaSelecionada
        /// </summary>
        public string EmpresaSelecionada { get; set; }
        /// <summary>
        /// Pdv
        /// </summary>
        public string Pdv { get; set; }
        /// <summary>
        /// CodigoTefEmpresa
        /// </summary>
        public string CodigoTefEmpresa { get; set; }
        /// <summary>
        /// ArquivoConfiguracao
        /// </summary>
        public int ArquivoConfiguracao { get; set; }
        /// <summary>
        /// ModoFuncionamento
        /// </summary>
        public int ModoFuncionamento { get; set; }
        /// <summary>
        /// Cupom
        /// </summary>
        public long Cupom { get; set; }
        /// <summary>
        /// CupomOriginal
        /// </summary>
        public long CupomOriginal { get; set; }
        /// <summary>
        /// Data
        /// </summary>
        public DateTime Data { get; set; }
        /// <summary>
        /// Nsu
        /// </summary>
        public int Nsu { get; set; }
        /// <summary>
        /// QuantidadeParcelas
        /// </summary>
        public int QuantidadeParcelas { get; set; }
        /// <summary>
        /// Valor
        /// </summary>
        public decimal Valor { get; set; }
        /// <summary>
        /// Nome
        /// </summary>
        public string Nome { get; set; }
        /// <summary>
        /// Descricao
        /// </summary>
        public string Descricao { get; set; }
        /// <summary>
        /// KM
        /// </summary>
        public string KM { get; set; }
        /// <summary>
        /// Placa
        /// </summary>
        public string Placa { get; set; }
        /// <summary>
        /// Matricula
        /// </summary>
        public string Matricula { get; set; }
        /// <summary>
        /// QtdeItens
        /// </summary>
        public int QtdeItens { get; set; }
        /// <summary>
        /// ArrItens
        /// </summary>
        public List<DadosProdutoFrota> ArrItens { get; set; }
    }
}
