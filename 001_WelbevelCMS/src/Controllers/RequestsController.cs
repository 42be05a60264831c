/*
 * Handles requests for room sensor readings over a date range. The POST Index action asks the
 * PROC_SEARCH stored procedure about the range. If the procedure returns any row, the action
 * records a SEARCH_RESULT and shows a configured message; otherwise it fetches the readings from
 * an external sensor API and passes them to the view. Allow and Deny later settle a recorded
 * request, stamp who decided and when, add an unsent ENVIO_EMAIL row and write a log entry. One
 * BancoEntities context is shared by the constructor and every action, and it is released in
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using Welbevel.CMS.Helpers;
using Newtonsoft.Json;
using System.Net.Http;

namespace Welbevel.CMS.Controllers
{
    [AuthorizeUser(LoginPage = "~/home", Modulo = "modulo-request")]
    [AuditoriaAtribute]
    public class RequestsController : Controller
    {
        /// <summary>
        /// Created with the controller and shared by the constructor and all actions; Dispose
        /// releases it.
        /// </summary>
        private BancoEntities db = new BancoEntities();

        public RequestsController()
        {
            // Each setting is looked up by CHAVE, and FirstOrDefault leaves the ViewBag value null
            // when the key is absent. From the phone setting onward the SITUACAO filter is not
            // applied.
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();

            // A missing setting still yields "55", since concatenating null adds nothing.
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Keeps only letters and digits, so "55" plus "(11) 2345-6789" becomes "551123456789".
            // A match that runs past 1.5 seconds throws RegexMatchTimeoutException.
            ViewBag.Whatsapp = System.Text.RegularExpressions.Regex.Replace(whatsapp, "[^0-9a-zA-Z]+", "", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1.5));

            ViewBag.Telefone = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorFundoMenu = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }

        [HttpGet]
        public ActionResult Index()
        {
            // Lists every recorded request, highest ID first.
            List<SEARCH_RESULT> query = db.SEARCH_RESULT.OrderByDescending(o => o.ID).ToList();
            return View(query);
        }

        [HttpPost]
        [ValidateAntiForgeryToken, ValidateInput(false)]
        public ActionResult Index(FormCollection form)
        {
            // Convert.ToInt32 turns a missing field (null) into 0, so the lists below then
            // preselect no item.
            int roomId = Convert.ToInt32(form["ROOM"]);
            int sensorId = Convert.ToInt32(form["SENSOR"]);
            ViewBag.ListRoom = db.ROOM.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem { Text = x.TITULO, Value = x.ID.ToString(), Selected = (roomId == x.ID) ? true : false }).ToList();
            ViewBag.ListSensor = db.SENSOR.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem { Text = x.TITULO, Value = x.ID.ToString(), Selected = (sensorId == x.ID) ? true : false }).ToList();

            // Values 1 to 7 use the same day numbering that is passed to the stored procedure
            // below.
            List<SelectListItem> list = new List<SelectListItem>();
            list.Add(new SelectListItem { Value = "1", Text = "Sunday" });
            list.Add(new SelectListItem { Value = "2", Text = "Monday" });
            list.Add(new SelectListItem { Value = "3", Text = "Tuesday" });
            list.Add(new SelectListItem { Value = "4", Text = "Wednesday" });
            list.Add(new SelectListItem { Value = "5", Text = "Thursday" });
            list.Add(new SelectListItem { Value = "6", Text = "Friday" });
            list.Add(new SelectListItem { Value = "7", Text = "Saturday" });
            ViewBag.ListWeek = list;

            // Dates are expected as yyyy-MM-dd and times as HH:mm. For example, "14:30" splits
            // into hour 14 and minute 30, and seconds are fixed at 0. A missing field throws on
            // Split, and out-of-range parts make the DateTime constructor throw.
            string[] d1 = form["DATA_INI"].Split('-');
            string[] t1 = form["TIME_INI"].Split(':');
            string[] d2 = form["DATA_FIM"].Split('-');
            string[] t2 = form["TIME_FIM"].Split(':');

            DateTime di = new DateTime(Convert.ToInt32(d1[0]), Convert.ToInt32(d1[1]), Convert.ToInt32(d1[2]), Convert.ToInt32(t1[0]), Convert.ToInt32(t1[1]), 0);
            DateTime df = new DateTime(Convert.ToInt32(d2[0]), Convert.ToInt32(d2[1]), Convert.ToInt32(d2[2]), Convert.ToInt32(t2[0]), Convert.ToInt32(t2[1]), 0);

            // DayOfWeek counts Sunday as 0, so adding 1 turns a Saturday start into 7, the
            // ListWeek value for Saturday. Only the start date's weekday is sent. The placeholders
            // are passed as query parameters, and the two dates are passed as formatted strings.
            List<RoomTimeDto> result = db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", roomId, sensorId, Convert.ToInt32(di.DayOfWeek) + 1, di.ToString("yyyy-MM-dd HH:mm:ss"), df.ToString("yyyy-MM-dd HH:mm:ss")).ToList();

            // When any row comes back, no readings are fetched: the request is stored for a later
            // Allow or Deny, and the view gets only the configured message.
            if (result.Count() > 0)
            {
                SEARCH_RESULT search = new SEARCH_RESULT();
                search.ROOM_ID = roomId;
                search.SENSOR_ID = sensorId;
                search.DATA_HORA_INI = di;
                search.DATA_HORA_FIM = df;
                // The cast reads the logged-in user from session; if that entry is missing, this
                // line throws.
                search.USUARIO_ID = ((USUARIO)Session["USUARIO"]).ID;
                search.DATAINC = DateTime.Now;
                db.SEARCH_RESULT.Add(search);
                db.SaveChanges();

                ViewBag.Mensagem = db.CONFIG.Where(o => o.CHAVE == "message-sensibile-data" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
                return View();
            }

            // Looks up the room and sensor only on the path that calls the API; inactive or
            // missing rows end the request with an exception.
            ROOM room = db.ROOM.Where(x => x.SITUACAO && x.ATIVO && x.ID == roomId).FirstOrDefault();

            if (room == null)
            {
                throw new Exception("no exists room.");
            }

            SENSOR sensor = db.SENSOR.Where(x => x.SITUACAO && x.ATIVO && x.ID == sensorId).FirstOrDefault();

            if (sensor == null)
            {
                throw new Exception("no exists room.");
            }

            // With NUMERO "101" and ZONA "B", the path segment becomes "room-101-B"; with no zone
            // it is "room-101".
            string idRoom = room.NUMERO;

            if (!string.IsNullOrEmpty(room.ZONA))
            {
                idRoom = idRoom + "-" + room.ZONA;
            }

            // The base address comes from the linkApiSensor app setting, and sensor.VALOR picks
            // the series inside the room.
            string url = $"{System.Web.Configuration.WebConfigurationManager.AppSettings["linkApiSensor"]}/api/v2/sensors/timeseries/room-{idRoom}/{sensor.VALOR}/raw/historic?startTime={di.ToString("yyyy-MM-ddTHH:mm:ssZ")}&endTime={df.ToString("yyyy-MM-ddTHH:mm:ss")}";
            string response;
            using (HttpClient httpClient = new HttpClient())
            {
                // .Result blocks the request thread until the call completes. A non-success status
                // surfaces as an AggregateException wrapping an HttpRequestException.
                response = httpClient.GetStringAsync(url).Result;
            }

            // The readings are only mapped for display and are never added to the context or
            // saved.
            TimeSeriesDto dataSource = JsonConvert.DeserializeObject<TimeSeriesDto>(response);
            List<MONITORAMENTO> listData = new List<MONITORAMENTO>();

            if (dataSource != null && dataSource.historic.values.Count() > 0)
            {
                foreach (Values item in dataSource.historic.values)
                {
                    MONITORAMENTO model = new MONITORAMENTO();
                    model.DATA_HORA = DateTime.Parse(item.time);
                    model.ROOM_ID = room.ID;
                    model.SENSOR_ID = sensor.ID;
                    model.DURATION = item.duration;
                    model.VALOR = item.value;
                    listData.Add(model);
                }
            }

            ViewBag.Dados = listData;

            // Echoes the raw inputs back so the form shows the same range after posting.
            ViewBag.Data1 = form["DATA_INI"];
            ViewBag.Hora1 = form["TIME_INI"];
            ViewBag.Data2 = form["DATA_FIM"];
            ViewBag.Hora2 = form["TIME_FIM"];

            return View();
        }

        /// <summary>
        /// Approves a recorded request. An unknown id only sets an error message and redirects to
        /// the list.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Allow(int id)
        {
            try
            {
                var query = db.SEARCH_RESULT.Where(o => o.ID == id).FirstOrDefault();

                if (query != null)
                {
                    query.LIBERA_ACESSO = true;
                    query.DATA_LIBERACAO = DateTime.Now;
                    query.USER_LIBERACAO = ((USUARIO)Session["USUARIO"]).ID;
                    // The decision is saved before the email row is built, so a failure while
                    // adding the email leaves the approval already stored.
                    db.SaveChanges();
                    TempData["SUCESSO"] = "Item liberado com sucesso!";

                    ENVIO_EMAIL email = new ENVIO_EMAIL();
                    email.REMETENTE = "notificacao@mailer.example";
                    email.DESTINATARIO = query.USUARIO.EMAIL;
                    email.NOME = query.USUARIO.NOME;
                    email.TELEFONE = "";
                    email.ASSUNTO = "Query permission APPROVED";
                    email.MENSAGEM = "Teste";
                    email.DATAINCALT = DateTime.Now;
                    email.SITUACAO = true;
                    // The email row is stored as unsent and unanswered; this action does not send
                    // it.
                    email.ENVIADO = false;
                    email.RESPONDIDO = false;
                    db.ENVIO_EMAIL.Add(email);
                    db.SaveChanges();

                    Functions.SaveLogInfo($"{((USUARIO)Session["USUARIO"]).LOGIN}({((USUARIO)Session["USUARIO"]).ID}) ALLOW PERMISSION ({query.ID})");

                    return RedirectToAction("Index");
                }
                else
                {
                    TempData["ERRO"] = "Error";
                    return RedirectToAction("Index");
                }
            }
            catch
            {
                // Frame 0 of a trace built here is the current method, so the log names this
                // controller and the action.
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
                Functions.SaveLogError($"{((USUARIO)Session["USUARIO"]).LOGIN}({((USUARIO)Session["USUARIO"]).ID}) - {trace.GetFrame(0).GetMethod().ReflectedType.FullName} - {trace.GetFrame(0).GetMethod().Name}");
                // Renders the view named after the action instead of redirecting. This block reads
                // the session user again, so a missing session throws here as well.
                return View();
            }
        }

        /// <summary>
        /// Works like Allow, but stores LIBERA_ACESSO as false and uses the REVOKED subject. The
        /// save order, email row, log entry and error handling are the same.
        /// </summary>
        [HttpPost, ValidateAntiForgeryToken]
        public ActionResult Deny(int id)
        {
            try
            {
                var query = db.SEARCH_RESULT.Where(o => o.ID == id).FirstOrDefault();

                if (query != null)
                {
                    query.LIBERA_ACESSO = false;
                    query.DATA_LIBERACAO = DateTime.Now;
                    query.USER_LIBERACAO = ((USUARIO)Session["USUARIO"]).ID;
                    db.SaveChanges();
                    TempData["SUCESSO"] = "Item liberado com sucesso!";

                    ENVIO_EMAIL email = new ENVIO_EMAIL();
                    email.REMETENTE = "notificacao@mailer.example";
                    email.DESTINATARIO = query.USUARIO.EMAIL;
                    email.NOME = query.USUARIO.NOME;
                    email.TELEFONE = "";
                    email.ASSUNTO = "Query permission REVOKED";
                    email.MENSAGEM = "Teste";
                    email.DATAINCALT = DateTime.Now;
                    email.SITUACAO = true;
                    email.ENVIADO = false;
                    email.RESPONDIDO = false;
                    db.ENVIO_EMAIL.Add(email);
                    db.SaveChanges();

                    Functions.SaveLogInfo($"{((USUARIO)Session["USUARIO"]).LOGIN}({((USUARIO)Session["USUARIO"]).ID}) DENY PERMISSION ({query.ID})");

                    return RedirectToAction("Index");
                }
                else
                {
                    TempData["ERRO"] = "Error";
                    return RedirectToAction("Index");
                }
            }
            catch
            {
                System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace();
                Functions.SaveLogError($"{((USUARIO)Session["USUARIO"]).LOGIN}({((USUARIO)Session["USUARIO"]).ID}) - {trace.GetFrame(0).GetMethod().ReflectedType.FullName} - {trace.GetFrame(0).GetMethod().Name}");
                return View();
            }
        }

        /// <summary>
        /// Disposes the shared context before the base controller's own cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
