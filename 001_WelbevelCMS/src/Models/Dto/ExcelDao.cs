/*
 * ListarDados returns a new, empty list for any id, so an export built from it has no rows.
 */
using System.Collections.Generic;
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class ExcelDao
    {
        private BancoEntities db = new BancoEntities();

        public List<ExportToExcel> ListarDados(int id)
        {
            List<ExportToExcel> exportList = new List<ExportToExcel>();

            return exportList;
        }
    }
}
