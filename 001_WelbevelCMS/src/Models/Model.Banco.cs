/*
 * Entity Framework DbContext for a Database First model, exposing one DbSet per entity class and a
 * wrapper for the PROC_LOG stored procedure. The base constructor looks up the BancoEntities entry
 * in configuration. Callers then query or change the sets and save through the context.
 */
namespace Welbevel.CMS.Models
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Core.Objects;
    
    public class BancoEntities : DbContext
    {
        public BancoEntities()
            : base("name=BancoEntities")
        {
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Throwing here stops Entity Framework from building a model from the classes by
            // convention, so the context works only when the connection string carries model
            // metadata.
            throw new UnintentionalCodeFirstException();
        }
    
        /// <summary>
        /// The sets are virtual so test doubles can override them. DbContext assigns them when the
        /// context is constructed.
        /// </summary>
        public virtual DbSet<AUDITORIA> AUDITORIA { get; set; }
        public virtual DbSet<BANNER> BANNER { get; set; }
        public virtual DbSet<BLOG> BLOG { get; set; }
        public virtual DbSet<BLOG_CATEGORIA> BLOG_CATEGORIA { get; set; }
        public virtual DbSet<BLOG_IMAGEM> BLOG_IMAGEM { get; set; }
        public virtual DbSet<CONFIG> CONFIG { get; set; }
        public virtual DbSet<CONTATO> CONTATO { get; set; }
        public virtual DbSet<COTACAO_GRAO> COTACAO_GRAO { get; set; }
        public virtual DbSet<COTACAO_GRAO_HISTORICO> COTACAO_GRAO_HISTORICO { get; set; }
        public virtual DbSet<DUVIDAS_FREQUENTES> DUVIDAS_FREQUENTES { get; set; }
        public virtual DbSet<ENVIO_EMAIL> ENVIO_EMAIL { get; set; }
        public virtual DbSet<FAQ> FAQ { get; set; }
        public virtual DbSet<FORNECEDOR> FORNECEDOR { get; set; }
        public virtual DbSet<GALERIA> GALERIA { get; set; }
        public virtual DbSet<GALERIA_CATEGORIA> GALERIA_CATEGORIA { get; set; }
        public virtual DbSet<LINKS_UTEIS> LINKS_UTEIS { get; set; }
        public virtual DbSet<LOG> LOG { get; set; }
        public virtual DbSet<MODULO> MODULO { get; set; }
        public virtual DbSet<MONITORAMENTO> MONITORAMENTO { get; set; }
        public virtual DbSet<PAGINA> PAGINA { get; set; }
        public virtual DbSet<PERMISSAO> PERMISSAO { get; set; }
        public virtual DbSet<POPUP> POPUP { get; set; }
        public virtual DbSet<PRODUTOS> PRODUTOS { get; set; }
        public virtual DbSet<PRODUTOS_CATEGORIA> PRODUTOS_CATEGORIA { get; set; }
        public virtual DbSet<ROOM> ROOM { get; set; }
        public virtual DbSet<ROOM_TIME> ROOM_TIME { get; set; }
        public virtual DbSet<SEARCH_RESULT> SEARCH_RESULT { get; set; }
        public virtual DbSet<SENSOR> SENSOR { get; set; }
        public virtual DbSet<USUARIO> USUARIO { get; set; }
        public virtual DbSet<USUARIO_LOG> USUARIO_LOG { get; set; }
        public virtual DbSet<USUARIO_MODULO> USUARIO_MODULO { get; set; }
    
        /// <summary>
        /// Runs PROC_LOG through the underlying ObjectContext and maps each row to PROC_LOG_Result.
        /// The ObjectResult is read from the database as it is enumerated, and it can be enumerated
        /// only once.
        /// </summary>
        public virtual ObjectResult<PROC_LOG_Result> PROC_LOG()
        {
            return ((IObjectContextAdapter)this).ObjectContext.ExecuteFunction<PROC_LOG_Result>("PROC_LOG");
        }
    }
}
