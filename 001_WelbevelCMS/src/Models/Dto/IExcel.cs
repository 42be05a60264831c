/*
 * Defines a contract that returns a list of ExportToExcel items for an integer id.
 */
using System.Collections.Generic;
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public interface IExcel
    {
        List<ExportToExcel> ListarDados(int id);
    }
}
