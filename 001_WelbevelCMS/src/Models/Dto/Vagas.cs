/*
 * Flat data holder with column-style names; it has no navigation properties and no behavior.
 */
using System;

namespace Welbevel.CMS.Models.Dto
{
    public class Vagas
    {
        public int ID { get; set; }
        public string TITULO { get; set; }
        public System.DateTime DATAINCALT { get; set; }
        public bool ATIVO { get; set; }
        public bool SITUACAO { get; set; }
        public int USERINC { get; set; }
        public string SLUG { get; set; }
        public string CARGO { get; set; }
        public int QUANT_CANDIDATOS { get; set; }
        public string NIVEL_HIERARQUICO { get; set; }
        /// <summary>
        /// DATAFINAL, HABILITAR_CHATBOT and HABILITAR_PROVA are nullable, so null is a third state
        /// beside a date, or beside true and false.
        /// </summary>
        public Nullable<System.DateTime> DATAFINAL { get; set; }
        /// <summary>
        /// The salaries and NUMERO_POSICOES_ABERTAS are strings, so any arithmetic on them needs
        /// parsing first, unlike the int QUANT_CANDIDATOS.
        /// </summary>
        public string SALARIO_MINIMO { get; set; }
        public string SALARIO_MAXIMO { get; set; }
        public bool EXTERIOR { get; set; }
        public string UF { get; set; }
        public string Cidade { get; set; }
        public string LOCAL { get; set; }
        public string DESCRICAO_CARGO { get; set; }
        public string REQUISITOS { get; set; }
        public Nullable<bool> HABILITAR_CHATBOT { get; set; }
        public Nullable<bool> HABILITAR_PROVA { get; set; }
        public string NUMERO_POSICOES_ABERTAS { get; set; }
        public string VAGA_STATUS { get; set; }
        public string VAGA_STATUS_COR { get; set; }
        public string EMPRESA { get; set; }

    }
}
