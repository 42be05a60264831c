/*
 * Quartz job that loads every ENVIO_EMAIL row with ENVIADO false, sends each through
 * NotificacaoService.EnviaEmail, and marks the row sent when that returns true. A row whose send
 * returns false stays unsent and is tried again on the next firing.
 */
using Quartz;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Web;
using Welbevel.CMS.Helpers;
using Welbevel.CMS.Models;
using Welbevel.Notificacao.Service;

namespace Welbevel.CMS.Jobs
{

    public class EnviaEmailJob : IJob
    {
        /// <summary>
        /// This context is disposed in finally, so it lasts one run; Quartz's default job factory
        /// builds a new job instance for each firing.
        /// </summary>
        private BancoEntities db = new BancoEntities();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {

                List<ENVIO_EMAIL> emails = db.ENVIO_EMAIL.Where(o => o.ENVIADO == false).ToList();

                foreach (var e in emails)
                {
                    try
                    {
                        var notificacaoService = new NotificacaoService();

                        var resultado = notificacaoService.EnviaEmail(e.REMETENTE, e.DESTINATARIO, e.ASSUNTO, e.MENSAGEM);
                        if (resultado)
                        {
                            // The flag and time are saved per row right after its send, so an
                            // error on a later row cannot undo them and cause a resend.
                            e.ENVIADO = true;
                            e.DATA_ENVIO = DateTime.Now;
                            db.SaveChanges();
                        }
                    }
                    catch (Exception ex)
                    {
                        // A row that can't be sent (a malformed address, say) is logged and the
                        // run goes on with the next one.
                        Functions.SaveLogError(string.Format("EnviaEmailJob ENVIO_EMAIL {0} - {1}", e.ID, ex.Message));
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached when loading the rows fails; the run ends without sending anything.
                Functions.SaveLogError("EnviaEmailJob - " + ex.Message);
            }
            finally
            {
                db.Dispose();
            }


        }

    }
}
