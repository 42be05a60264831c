/*
 * Declares an SMS service class that has only an empty constructor and holds no state.
 */
using System.Data.OleDb;
using Welbevel.Notificacao.Data;
using Welbevel.Notificacao.Util;
using System.Xml.Serialization;

namespace Peltanex.Notificacao.Service
{
    public class Sms
    {
        #region | CONSTRUTOR |
        public Sms()
        { 
        }
        #endregion
    }
}
