/*
 * Plain data class holding a company's Id, Nome, Cnpj and Representante.
 */
namespace SyveTix.Classes
{
    public class InfoEmpresa
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public string Cnpj { get; set; }
        public Representante Representante { get; set; }
    }
}
