/*
 * Checks the site's e-mail queue from start to end: a row in ENVIO_EMAIL is picked up by the
 * background sender, delivered to the local SMTP server, and marked sent with a send date.
 * Recebido from Correio waits for the message at an address. The first test gets its queued row
 * from the Allow action on Requests. The second stops the SMTP server, checks that the row stays
 * unsent after a run of the job, starts the server again through welbevel.sh and expects delivery
 * then.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Welbevel.CMS.Models;
using Xunit;
using static Welbevel.Tests.Correio;

namespace Welbevel.Tests
{
    /// <summary>
    /// The site's e-mail queue (ENVIO_EMAIL), sent by EnviaEmailJob to the local SMTP server.
    /// </summary>
    public class FilaEmailTests
    {
        [Fact]
        public void LiberacaoEnviaAvisoAoRequerenteEMarcaEnviado()
        {
            var usuario = Site.NovoUsuario(2);
            ROOM sala;
            SENSOR sensor;
            Site.NovaSalaSensivel(out sala, out sensor);
            var db = new BancoEntities();
            // Inserted directly rather than through the search form; with no LIBERA_ACESSO it is
            // pending.
            var solicitacao = new SEARCH_RESULT { ROOM_ID = sala.ID, SENSOR_ID = sensor.ID, DATA_HORA_INI = new DateTime(2021, 1, 4, 10, 0, 0), DATA_HORA_FIM = new DateTime(2021, 1, 4, 11, 0, 0), USUARIO_ID = usuario.ID, DATAINC = DateTime.Now, MOTIVO = "Aviso" };
            db.SEARCH_RESULT.Add(solicitacao);
            db.SaveChanges();

            // Allowing the request queues the notice to the requester.
            Site.Admin().Post("/Requests", "/Requests/Allow/" + solicitacao.ID);

            Assert.Contains("Subject: Query permission APPROVED", Recebido(usuario.EMAIL, 40));
            // Each new user's address is unique, so Single finds only this notice.
            var envio = new BancoEntities().ENVIO_EMAIL.Single(o => o.DESTINATARIO == usuario.EMAIL);
            Assert.True(envio.ENVIADO);
            Assert.NotNull(envio.DATA_ENVIO);
        }

        [Fact]
        public void ComSmtpForaDoArEnvioFicaNaFilaESaiQuandoVolta()
        {
            string destino = Endereco();
            // Stops the SMTP server through the process id it wrote at start-up.
            Process.Start("kill", File.ReadAllText("/tmp/welbevel/smtp.pid").Trim()).WaitForExit();
            try
            {
                var db = new BancoEntities();
                db.ENVIO_EMAIL.Add(new ENVIO_EMAIL { REMETENTE = Remetente, DESTINATARIO = destino, NOME = "Fila", TELEFONE = "", ASSUNTO = "Na fila", MENSAGEM = "Teste", DATAINCALT = DateTime.Now, SITUACAO = true });
                db.SaveChanges();

                // EnviaEmailJob runs every 30 seconds.
                Thread.Sleep(32000);
                // With the server down, the job's run leaves the row unsent and still queued.
                Assert.False(new BancoEntities().ENVIO_EMAIL.Single(o => o.DESTINATARIO == destino).ENVIADO);
            }
            finally
            {
                // The repository root, five directories up from the test binaries.
                string raiz = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../..");
                // Restarts the mail server in finally so later tests can send even when this one
                // fails.
                Process.Start("bash", Path.Combine(raiz, "welbevel.sh") + " correio").WaitForExit();
            }

            // The same row goes out on a later run once the server is back.
            Assert.Contains("Subject: Na fila", Recebido(destino, 40));
            Assert.True(new BancoEntities().ENVIO_EMAIL.Single(o => o.DESTINATARIO == destino).ENVIADO);
        }
    }
}
