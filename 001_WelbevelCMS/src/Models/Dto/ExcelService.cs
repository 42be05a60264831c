/*
 * Implements IExcel by forwarding ListarDados to the ExcelDao made in the constructor, so it
 * returns exactly what ExcelDao gives back.
 */
using System.Collections.Generic;
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class ExcelService : IExcel
    {
        //Instância 
        private ExcelDao excelDao;

        public ExcelService()
        {
            //Instância 
            excelDao = new ExcelDao();
        }

        public List<ExportToExcel> ListarDados(int id)
        {
            return excelDao.ListarDados(id);
        }

    }
}
