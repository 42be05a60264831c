/*
 * Plain holder of an Id, a Curso_Id, a Professor_Curso number and a Coordenador flag.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class CursoDto
    {
        public int Id { get; set; }
        public bool Coordenador { get; set; }
        public int Curso_Id { get; set; }
        public int Professor_Curso { get; set; }
    }
}
