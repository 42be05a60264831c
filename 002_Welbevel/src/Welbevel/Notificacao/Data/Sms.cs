/*
 * Data shapes for SMS. The request carries the number, text, template id, scheduling time and a
 * date range. The response adds a person name and a validation URL. The parameter class holds a
 * login and password. Request and response can also carry a DataSet, dsLote, for a batch.
 */
using System;
using System.Data;

namespace Welbevel.Notificacao.Data
{
    #region SMS - Request
    public class SmsRequest
    {
        public Int32 Codigo { get; set; }
        public String TokenIdentificador { get; set; }
        public Int32 IdTemplate { get; set; }
        public String Numero { get; set; }
        public String Mensagem { get; set; }
        public DateTime DataAgendamento { get; set; }
        /// <summary>
        /// DataInicio and DataFim bound a period; nothing here checks that the start comes before
        /// the end.
        /// </summary>
        public DateTime DataInicio { get; set; }
        public DateTime DataFim { get; set; }
        public DataSet dsLote { get; set; }
    }
    #endregion

    #region SMS - Response
    public class SmsResponse
    {
        public Int32 Codigo { get; set; }
        public String NomePessoa { get; set; }
        public String UrlValidacao { get; set; }
        public String TokenIdentificador { get; set; }
        public String Numero { get; set; }
        public String Mensagem { get; set; }
        public DateTime DataAgendamento { get; set; }
        public DateTime DataInicio { get; set; }
        public DateTime DataFim { get; set; }
        public DataSet dsLote { get; set; }
    }
    #endregion

    #region SMS - Param
    public class SmsParamRequest
    {
        public String Login { get; set; }
        public String Senha { get; set; }
    }
    #endregion
}
