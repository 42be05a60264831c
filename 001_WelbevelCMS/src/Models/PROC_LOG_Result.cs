/*
 * Row type returned by BancoEntities.PROC_LOG; it declares no properties.
 */
namespace Welbevel.CMS.Models
{
    public class PROC_LOG_Result
    {
    }
}
