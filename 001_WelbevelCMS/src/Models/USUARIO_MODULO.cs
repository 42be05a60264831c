/*
 * Links a PERMISSAO to a MODULO with a nullable PERMITIR; AuthorizeUser denies access when
 * PERMITIR is null or false.
 */
using System;

namespace Welbevel.CMS.Models
{
    public class USUARIO_MODULO
    {
        public int ID { get; set; }
        public Nullable<bool> PERMITIR { get; set; }
        public int MODULO_ID { get; set; }
        public int PERMISSAO_ID { get; set; }
    
        public virtual MODULO MODULO { get; set; }
        public virtual PERMISSAO PERMISSAO { get; set; }
    }
}
