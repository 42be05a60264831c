/*
 * Entity Framework entity for a user row, loaded through BancoEntities. Scalar properties map
 * columns, and the virtual collections and references are navigation properties. AuthorizeUser
 * reads this class from session and follows PERMISSAO to USUARIO_MODULO to decide module access.
 * Most related tables appear twice, as X and X1, which is the pattern Entity Framework uses when a
 * table has two foreign keys to USUARIO; the mapping decides which key feeds which collection.
 */
using System;
using System.Collections.Generic;

namespace Welbevel.CMS.Models
{
    public class USUARIO
    {
        /// <summary>
        /// Every collection starts as an empty HashSet, so code can add related rows to a new user
        /// without null checks, and adding the same object twice keeps one copy.
        /// </summary>
        public USUARIO()
        {
            this.BANNER = new HashSet<BANNER>();
            this.BANNER1 = new HashSet<BANNER>();
            this.BLOG = new HashSet<BLOG>();
            this.BLOG1 = new HashSet<BLOG>();
            this.BLOG_CATEGORIA = new HashSet<BLOG_CATEGORIA>();
            this.BLOG_CATEGORIA1 = new HashSet<BLOG_CATEGORIA>();
            this.BLOG_IMAGEM = new HashSet<BLOG_IMAGEM>();
            this.CONFIG = new HashSet<CONFIG>();
            this.CONFIG1 = new HashSet<CONFIG>();
            this.COTACAO_GRAO = new HashSet<COTACAO_GRAO>();
            this.DUVIDAS_FREQUENTES = new HashSet<DUVIDAS_FREQUENTES>();
            this.DUVIDAS_FREQUENTES1 = new HashSet<DUVIDAS_FREQUENTES>();
            this.FAQ = new HashSet<FAQ>();
            this.FAQ1 = new HashSet<FAQ>();
            this.FORNECEDOR = new HashSet<FORNECEDOR>();
            this.FORNECEDOR1 = new HashSet<FORNECEDOR>();
            this.GALERIA = new HashSet<GALERIA>();
            this.GALERIA1 = new HashSet<GALERIA>();
            this.GALERIA_CATEGORIA = new HashSet<GALERIA_CATEGORIA>();
            this.GALERIA_CATEGORIA1 = new HashSet<GALERIA_CATEGORIA>();
            this.LINKS_UTEIS = new HashSet<LINKS_UTEIS>();
            this.LINKS_UTEIS1 = new HashSet<LINKS_UTEIS>();
            this.LOG = new HashSet<LOG>();
            this.PRODUTOS = new HashSet<PRODUTOS>();
            this.PRODUTOS1 = new HashSet<PRODUTOS>();
            this.PRODUTOS_CATEGORIA = new HashSet<PRODUTOS_CATEGORIA>();
            this.PRODUTOS_CATEGORIA1 = new HashSet<PRODUTOS_CATEGORIA>();
            this.ROOM = new HashSet<ROOM>();
            this.ROOM1 = new HashSet<ROOM>();
            this.ROOM_TIME = new HashSet<ROOM_TIME>();
            this.ROOM_TIME1 = new HashSet<ROOM_TIME>();
            this.SEARCH_RESULT = new HashSet<SEARCH_RESULT>();
            this.SEARCH_RESULT1 = new HashSet<SEARCH_RESULT>();
            this.SENSOR = new HashSet<SENSOR>();
            this.SENSOR1 = new HashSet<SENSOR>();
            this.USUARIO_LOG = new HashSet<USUARIO_LOG>();
            this.USUARIO1 = new HashSet<USUARIO>();
        }
    
        /// <summary>
        /// ID is the key that the other tables' user foreign keys, such as USUARIO_LOG.USUARIO_ID,
        /// refer to.
        /// </summary>
        public int ID { get; set; }
        public string NOME { get; set; }
        public string LOGIN { get; set; }
        public string SENHA { get; set; }
        public string RECUPERAR_SENHA { get; set; }
        public string EMAIL { get; set; }
        /// <summary>
        /// ATIVO is nullable while SITUACAO is not, so code reading ATIVO must handle null as well
        /// as true and false.
        /// </summary>
        public Nullable<bool> ATIVO { get; set; }
        public System.DateTime DATAINC { get; set; }
        /// <summary>
        /// Not nullable, so every user points at exactly one PERMISSAO, which AuthorizeUser reaches
        /// through the PERMISSAO navigation.
        /// </summary>
        public int PERMISSAO_ID { get; set; }
        public bool SITUACAO { get; set; }
        /// <summary>
        /// USERALT and DATAALT are nullable, while DATAINC always has a value, DateTime.MinValue if
        /// never assigned.
        /// </summary>
        public Nullable<int> USERALT { get; set; }
        public Nullable<System.DateTime> DATAALT { get; set; }
    
        /// <summary>
        /// These are virtual so Entity Framework can override them in a proxy and load the rows on
        /// first access, which needs the loading context to still be open.
        /// </summary>
        public virtual ICollection<BANNER> BANNER { get; set; }
        public virtual ICollection<BANNER> BANNER1 { get; set; }
        public virtual ICollection<BLOG> BLOG { get; set; }
        public virtual ICollection<BLOG> BLOG1 { get; set; }
        public virtual ICollection<BLOG_CATEGORIA> BLOG_CATEGORIA { get; set; }
        public virtual ICollection<BLOG_CATEGORIA> BLOG_CATEGORIA1 { get; set; }
        public virtual ICollection<BLOG_IMAGEM> BLOG_IMAGEM { get; set; }
        public virtual ICollection<CONFIG> CONFIG { get; set; }
        public virtual ICollection<CONFIG> CONFIG1 { get; set; }
        public virtual ICollection<COTACAO_GRAO> COTACAO_GRAO { get; set; }
        public virtual ICollection<DUVIDAS_FREQUENTES> DUVIDAS_FREQUENTES { get; set; }
        public virtual ICollection<DUVIDAS_FREQUENTES> DUVIDAS_FREQUENTES1 { get; set; }
        public virtual ICollection<FAQ> FAQ { get; set; }
        public virtual ICollection<FAQ> FAQ1 { get; set; }
        public virtual ICollection<FORNECEDOR> FORNECEDOR { get; set; }
        public virtual ICollection<FORNECEDOR> FORNECEDOR1 { get; set; }
        public virtual ICollection<GALERIA> GALERIA { get; set; }
        public virtual ICollection<GALERIA> GALERIA1 { get; set; }
        public virtual ICollection<GALERIA_CATEGORIA> GALERIA_CATEGORIA { get; set; }
        public virtual ICollection<GALERIA_CATEGORIA> GALERIA_CATEGORIA1 { get; set; }
        public virtual ICollection<LINKS_UTEIS> LINKS_UTEIS { get; set; }
        public virtual ICollection<LINKS_UTEIS> LINKS_UTEIS1 { get; set; }
        public virtual ICollection<LOG> LOG { get; set; }
        /// <summary>
        /// The single permission group of this user; its USUARIO_MODULO rows carry the per-module
        /// PERMITIR flags.
        /// </summary>
        public virtual PERMISSAO PERMISSAO { get; set; }
        public virtual ICollection<PRODUTOS> PRODUTOS { get; set; }
        public virtual ICollection<PRODUTOS> PRODUTOS1 { get; set; }
        public virtual ICollection<PRODUTOS_CATEGORIA> PRODUTOS_CATEGORIA { get; set; }
        public virtual ICollection<PRODUTOS_CATEGORIA> PRODUTOS_CATEGORIA1 { get; set; }
        public virtual ICollection<ROOM> ROOM { get; set; }
        public virtual ICollection<ROOM> ROOM1 { get; set; }
        public virtual ICollection<ROOM_TIME> ROOM_TIME { get; set; }
        public virtual ICollection<ROOM_TIME> ROOM_TIME1 { get; set; }
        public virtual ICollection<SEARCH_RESULT> SEARCH_RESULT { get; set; }
        public virtual ICollection<SEARCH_RESULT> SEARCH_RESULT1 { get; set; }
        public virtual ICollection<SENSOR> SENSOR { get; set; }
        public virtual ICollection<SENSOR> SENSOR1 { get; set; }
        public virtual ICollection<USUARIO_LOG> USUARIO_LOG { get; set; }
        /// <summary>
        /// USUARIO1 and USUARIO2 are the two ends of a link from USUARIO to USUARIO: USUARIO2 is
        /// the one user this row refers to, and USUARIO1 holds the users that refer to this row.
        /// </summary>
        public virtual ICollection<USUARIO> USUARIO1 { get; set; }
        public virtual USUARIO USUARIO2 { get; set; }
    }
}
