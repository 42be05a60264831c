/*
 * Plain entity for AUDITORIA rows: a string key, three text columns and a nullable DATA timestamp.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class AUDITORIA
    {
        public string AUDITORIA_ID { get; set; }
        public string USUARIO_ACESSO { get; set; }
        public string IP { get; set; }
        public string AREA_ACESSO { get; set; }
        public Nullable<System.DateTime> DATA { get; set; }
    }
}
