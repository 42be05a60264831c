/*
 * One LOG text entry for a user: USUARIO_ID is required, while DATAINC may be null.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class USUARIO_LOG
    {
        public int ID { get; set; }
        public string LOG { get; set; }
        public Nullable<System.DateTime> DATAINC { get; set; }
        public int USUARIO_ID { get; set; }
    
        public virtual USUARIO USUARIO { get; set; }
    }
}
