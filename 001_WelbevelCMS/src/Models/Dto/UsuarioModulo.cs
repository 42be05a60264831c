/*
 * Flat permission row: a Modulo name, ModuloId as text, and a Permitir flag.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class UsuarioModulo
    {
        public int Id { get; set; }
        public string Modulo { get; set; }      
        public string ModuloId { get; set; }
        public bool Permitir { get; set; }
    }
}
