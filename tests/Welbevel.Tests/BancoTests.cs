/*
 * Runs BancoEntities directly against the database: configuration lookups, insert and update of a
 * CONFIG row, a user's module permissions walked through navigation properties, and the stored
 * procedures PROC_SEARCH and PROC_LOG called through Database.SqlQuery. Each test opens its own
 * context. Checks of persisted values read through a fresh context so the value comes from the
 * database and not from the first context's tracked entity. Keys and messages carry a Guid so
 * repeated runs in the shared database do not collide.
 */
using System;
using System.Linq;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using Xunit;

namespace Welbevel.Tests
{
    /// <summary>
    /// BancoEntities on the MariaDB database loaded from banco.sql, through the EF provider stand-in.
    /// </summary>
    public class BancoTests
    {
        [Fact]
        public void ConfigLidaComoNosConstrutores()
        {
            var db = new BancoEntities();
            Assert.Equal("Welbevel", db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
            // A key with no active row gives null from FirstOrDefault rather than an exception.
            Assert.Null(db.CONFIG.Where(o => o.CHAVE == "chave-que-nao-existe" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault());
        }

        [Fact]
        public void InsertDevolveIdentidadeEUpdateGrava()
        {
            var db = new BancoEntities();
            var config = new CONFIG { CHAVE = "teste-" + Guid.NewGuid(), VALOR = "um", SITUACAO = true, DATAINC = DateTime.Now, USERINC = 1 };
            db.CONFIG.Add(config);
            db.SaveChanges();
            // The database assigns ID, and SaveChanges writes it back into the entity.
            Assert.True(config.ID > 0);

            config.VALOR = "dois";
            // No explicit update call is needed: the context tracks the entity and saves the
            // changed VALOR.
            db.SaveChanges();
            // A new context makes Find query the database instead of returning the tracked object.
            Assert.Equal("dois", new BancoEntities().CONFIG.Find(config.ID).VALOR);
        }

        [Fact]
        public void PermissaoLidaPelasNavegacoesComoAuthorizeUser()
        {
            var db = new BancoEntities();
            var admin = db.USUARIO.Where(o => o.LOGIN == "admin").FirstOrDefault();
            // The chain goes user, profile, module links, module; PERMITIR is compared with true
            // because it is nullable.
            Assert.Equal(true, admin.PERMISSAO.USUARIO_MODULO.Where(o => o.MODULO.VALOR == "modulolog").Select(o => o.PERMITIR).FirstOrDefault());

            var comum = db.PERMISSAO.Find(2);
            // Profile 2 has no link to modulolog, so the result is null, not false: a missing row
            // means no access.
            Assert.Null(comum.USUARIO_MODULO.Where(o => o.MODULO.VALOR == "modulolog").Select(o => o.PERMITIR).FirstOrDefault());
            Assert.Equal(true, comum.USUARIO_MODULO.Where(o => o.MODULO.VALOR == "modulo-my-request").Select(o => o.PERMITIR).FirstOrDefault());
        }

        [Fact]
        public void ProcSearchSoDevolveHorarioSensivelNoDiaNaHoraENasDatas()
        {
            var db = new BancoEntities();
            ROOM room;
            SENSOR sensor;
            Site.NovaSalaSensivel(out room, out sensor);

            // The arguments go through the {0}..{4} placeholders as query parameters; the helper
            // only counts matching rows.
            Func<int, string, string, int> busca = (semana, ini, fim) =>
                db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", room.ID, sensor.ID, semana, ini, fim).Count();

            // A Monday at 11:00-11:30 falls inside the 10:00-12:00 window, and Single requires
            // exactly one row.
            var linha = db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", room.ID, sensor.ID, 2, "2021-01-04 11:00:00", "2021-01-04 11:30:00").Single();
            // HoraIni is the window's start, not the start that was searched.
            Assert.Equal("10:00", linha.HoraIni);
            // Same Monday but 13:00-14:00, outside the window, so nothing matches.
            Assert.Equal(0, busca(2, "2021-01-04 13:00:00", "2021-01-04 14:00:00"));
            // Weekday 3 on a Tuesday: the room only has a weekday 2 row.
            Assert.Equal(0, busca(3, "2021-01-05 11:00:00", "2021-01-05 11:30:00"));
            // Weekday and hours match, but this Monday lies after the room's sensitive date range
            // ends.
            Assert.Equal(0, busca(2, "2021-02-01 11:00:00", "2021-02-01 11:30:00"));
        }

        [Fact]
        public void ProcLogDevolveOMaisNovoPrimeiro()
        {
            var db = new BancoEntities();
            // The marker picks this test's rows out of every log row the procedure returns.
            var marca = Guid.NewGuid().ToString();
            db.LOG.Add(new LOG { DATA = DateTime.Now.AddMinutes(-1), ACAO = "Info", MENSAGEM = "antigo " + marca });
            db.LOG.Add(new LOG { DATA = DateTime.Now, ACAO = "Info", MENSAGEM = "novo " + marca });
            db.SaveChanges();

            // SqlQuery results are enumerated, so the Where runs in memory over the procedure's
            // order.
            var mensagens = db.Database.SqlQuery<LOG>("CALL PROC_LOG()").Where(o => o.MENSAGEM != null && o.MENSAGEM.EndsWith(marca)).Select(o => o.MENSAGEM).ToList();
            // The newer message must come first, as ordered by the procedure.
            Assert.Equal(new[] { "novo " + marca, "antigo " + marca }, mensagens);
        }
    }
}
