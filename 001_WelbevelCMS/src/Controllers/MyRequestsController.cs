/*
 * Runs sensor-reading searches for the logged-in user by room, sensor and time range, lists that
 * user's saved searches, and exports the last readings as a spreadsheet. The POST Index first
 * calls a stored procedure. If it returns any row, the search is saved as a SEARCH_RESULT and only
 * a configured message is shown. Otherwise the readings are fetched from an external time-series
 * API. View(id) replays a saved search against the same API. Both fetch paths store the readings
 * in session, so Export only produces a file after one of them has run in the same session.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welbevel.CMS.Models;
using System.Net.Http;
using Welbevel.CMS.Models.Dto;
using Newtonsoft.Json;

namespace Welbevel.CMS.Controllers
{
    [AuditoriaAtribute, AuthorizeUser(LoginPage = "~/home", Modulo = "modulo-my-request")]
    public class MyRequestsController : Controller
    {
        /// <summary>
        /// Session-backed store of the most recent readings. The getter returns a new empty list
        /// when nothing is stored, so Export sees a count of zero instead of null; the setter
        /// replaces the whole list.
        /// </summary>
        private List<MONITORAMENTO> _listM
        {
            get { return (Session["MONITORAMENTO"] as List<MONITORAMENTO>) ?? new List<MONITORAMENTO>(); }
            set { Session["MONITORAMENTO"] = value; }
        }

        /// <summary>
        /// One context per controller instance, released in Dispose at the end of the request.
        /// </summary>
        private BancoEntities db = new BancoEntities();
        public MyRequestsController()
        {
            // Each ViewBag value is its own CONFIG query that takes the first row with the key, or
            // null if there is none. The first four lookups skip rows whose SITUACAO is false; the
            // later ones accept any row with the key.
            ViewBag.Empresa                    = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o=> o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage            = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite                 = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // The prefix is added before cleaning, so a missing key still yields the prefix alone,
            // because concatenating a null string adds nothing.
            string whatsapp                    = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // Removes every run of characters that are not letters or digits, so "55" + "(11)
            // 2345-6789" becomes "551123456789". If matching takes longer than 1.5 seconds, a
            // RegexMatchTimeoutException is thrown.
            ViewBag.Whatsapp                   = System.Text.RegularExpressions.Regex.Replace(whatsapp, @"[^0-9a-zA-Z]+", "",System.Text.RegularExpressions.RegexOptions.None,TimeSpan.FromSeconds(1.5));
            ViewBag.Telefone                   = db.CONFIG.Where(c => c.CHAVE == "telefone").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Endereco                   = db.CONFIG.Where(c => c.CHAVE == "site-endereco").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.HorarioAtendimento         = db.CONFIG.Where(c => c.CHAVE == "horario-atendimento").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral                 = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.EmailGeral                 = db.CONFIG.Where(c => c.CHAVE == "email-geral").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorFundoMenu               = db.CONFIG.Where(c => c.CHAVE == "corfundomenu").Select(o => o.VALOR).FirstOrDefault();
            ViewBag.CorPrincipal               = db.CONFIG.Where(c => c.CHAVE == "corprincipal").Select(o => o.VALOR).FirstOrDefault();
        }

        [HttpGet]
        public ActionResult Index()
        {
            // Assumes the session holds the USUARIO object. Its ID limits every list and lookup to
            // the current user.
            int userId = ((USUARIO)Session["USUARIO"]).ID;
            // Newest saved searches first, by descending ID.
            List<SEARCH_RESULT> listSearch = db.SEARCH_RESULT.Where(x=>x.USUARIO_ID == userId).OrderByDescending(o=>o.ID).ToList();
            return View(listSearch);
        }

        [HttpGet]
        public ActionResult View(int id)
        {
            int userId = ((USUARIO)Session["USUARIO"]).ID;
            // Matching on both the ID and the user means another user's saved search gives 404
            // rather than its data.
            var searchResult = db.SEARCH_RESULT.Where(o=>o.ID == id && o.USUARIO_ID == userId).FirstOrDefault();
            if (searchResult == null)
            {
                return HttpNotFound();
            }

            // Rebuilds the dropdowns with the saved room and sensor preselected, so the view can
            // show the search form filled in.
            ViewBag.ListRoom = db.ROOM.Where(x => x.ATIVO && x.SITUACAO)
                                   .Select(x => new SelectListItem
                                   {
                                       Text = x.TITULO,
                                       Value = x.ID.ToString(),
                                       Selected = ((searchResult.ROOM_ID == x.ID) ? true : false)
                                   }).ToList();
            ViewBag.ListSensor = db.SENSOR.Where(x => x.ATIVO && x.SITUACAO)
                                   .Select(x => new SelectListItem
                                   {
                                       Text = x.TITULO,
                                       Value = x.ID.ToString(),
                                       Selected = ((searchResult.SENSOR_ID == x.ID) ? true : false)
                                   }).ToList();
            // Values 1 to 7 start at Sunday, the same numbering as DayOfWeek + 1 passed to the
            // stored procedure in the POST action.
            var week = new List<SelectListItem>();
            week.Add(new SelectListItem() { Value = "1", Text = "Sunday" });
            week.Add(new SelectListItem() { Value = "2", Text = "Monday" });
            week.Add(new SelectListItem() { Value = "3", Text = "Tuesday" });
            week.Add(new SelectListItem() { Value = "4", Text = "Wednesday" });
            week.Add(new SelectListItem() { Value = "5", Text = "Thursday" });
            week.Add(new SelectListItem() { Value = "6", Text = "Friday" });
            week.Add(new SelectListItem() { Value = "7", Text = "Saturday" });

            ViewBag.ListWeek = week;

            DateTime datIni = searchResult.DATA_HORA_INI;
            DateTime datFim = searchResult.DATA_HORA_FIM;

            // The room must still be active. A saved search whose room or sensor has since been
            // deactivated throws instead of rendering.
            ROOM room = db.ROOM.Where(x => x.SITUACAO && x.ATIVO && x.ID == searchResult.ROOM_ID).FirstOrDefault();

            if (room == null)
            {
                throw new Exception("no exists room.");
            }

            SENSOR sensor = db.SENSOR.Where(x => x.SITUACAO && x.ATIVO && x.ID == searchResult.SENSOR_ID).FirstOrDefault();

            if (sensor == null)
            {
                throw new Exception("no exists sensor.");
            }

            // Builds the room segment of the API path: NUMERO "101" with ZONA "A" gives
            // "room-101-A", and an empty ZONA gives "room-101".
            string key = room.NUMERO;
            if (!string.IsNullOrEmpty(room.ZONA))
            {
                key += "-" + room.ZONA;
            }

            // The base URL comes from the linkApiSensor app setting and sensor.VALOR becomes a
            // path segment. Both times are written as stored, with no time-zone conversion, and
            // the T in the format is copied literally.
            var endpoint = $"{System.Web.Configuration.WebConfigurationManager.AppSettings["linkApiSensor"]}/api/v2/sensors/timeseries/room-{key}/{sensor.VALOR}/raw/historic?startTime={datIni.ToString("yyyy-MM-ddTHH:mm:ssZ")}&endTime={datFim.ToString("yyyy-MM-ddTHH:mm:ss")}";

            string result;
            using (HttpClient req = new HttpClient())
            {
                // Blocks the request thread until the response arrives. A non-success status makes
                // GetStringAsync fail, which surfaces through Result as an AggregateException.
                result = req.GetStringAsync(endpoint).Result;
            }
            TimeSeriesDto timeSeries = JsonConvert.DeserializeObject<TimeSeriesDto>(result);

            List<MONITORAMENTO> listMonitoramento = new List<MONITORAMENTO>();

            // Deserialization returns null for an empty or "null" body. Otherwise historic.values
            // is read directly, with no null check.
            if (timeSeries != null && timeSeries.historic.values.Count() > 0)
            {
                foreach (Values v in timeSeries.historic.values)
                {
                    MONITORAMENTO m = new MONITORAMENTO();
                    // DateTime.Parse reads the API time string using the server's current culture.
                    m.DATA_HORA = DateTime.Parse(v.time);
                    m.ROOM_ID = room.ID;
                    m.SENSOR_ID = sensor.ID;
                    m.DURATION = v.duration;
                    m.VALOR = v.value;
                    listMonitoramento.Add(m);
                }
            }
            // Overwrites the session list so a following Export uses exactly these readings.
            _listM = listMonitoramento;
            ViewBag.Mensagem = null;
            ViewBag.Access = "allow";
            ViewBag.Dados = listMonitoramento;
            return View();
        }

        [HttpPost,ValidateInput(false),ValidateAntiForgeryToken]
        public ActionResult Index(FormCollection form)
        {
            // Convert.ToInt32 turns a missing field into 0, which matches no room and leads to the
            // "no exists room" exception unless the procedure returns rows.
            int roomId = Convert.ToInt32(form["ROOM"]);
            int sensorId = Convert.ToInt32(form["SENSOR"]);
            ViewBag.ListRoom = db.ROOM.Where(x => x.ATIVO && x.SITUACAO)
                                      .Select(x => new SelectListItem
                                      {
                                          Text = x.TITULO,
                                          Value = x.ID.ToString(),
                                          Selected = ((roomId == x.ID) ? true : false)
                                      }).ToList();
            ViewBag.ListSensor = db.SENSOR.Where(x => x.ATIVO && x.SITUACAO)
                                      .Select(x => new SelectListItem
                                      {
                                          Text = x.TITULO,
                                          Value = x.ID.ToString(),
                                          Selected = ((sensorId == x.ID) ? true : false)
                                      }).ToList();

            var week = new List<SelectListItem>();
            week.Add(new SelectListItem() { Value = "1", Text = "Sunday" });
            week.Add(new SelectListItem() { Value = "2", Text = "Monday" });
            week.Add(new SelectListItem() { Value = "3", Text = "Tuesday" });
            week.Add(new SelectListItem() { Value = "4", Text = "Wednesday" });
            week.Add(new SelectListItem() { Value = "5", Text = "Thursday" });
            week.Add(new SelectListItem() { Value = "6", Text = "Friday" });
            week.Add(new SelectListItem() { Value = "7", Text = "Saturday" });

            ViewBag.ListWeek = week;

            // Expects dates as year-month-day with dashes and times as hour:minute. Seconds are
            // fixed at 0, and a missing field fails at Split.
            string[] sDatIni = form["DATA_INI"].Split('-');
            string[] sHorIni = form["TIME_INI"].Split(':');
            string[] sDatFim = form["DATA_FIM"].Split('-');
            string[] sHorFim = form["TIME_FIM"].Split(':');
            DateTime datIni = new DateTime(Convert.ToInt32(sDatIni[0]), Convert.ToInt32(sDatIni[1]), Convert.ToInt32(sDatIni[2]), Convert.ToInt32(sHorIni[0]), Convert.ToInt32(sHorIni[1]), 0);
            DateTime datFim = new DateTime(Convert.ToInt32(sDatFim[0]), Convert.ToInt32(sDatFim[1]), Convert.ToInt32(sDatFim[2]), Convert.ToInt32(sHorFim[0]), Convert.ToInt32(sHorFim[1]), 0);

            // The third argument is the start date's weekday as 1 (Sunday) to 7 (Saturday); a
            // Wednesday gives DayOfWeek 3 + 1 = 4. The numbered placeholders are sent as
            // parameters, with both bounds as formatted strings.
            var resultDb = db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", roomId, sensorId, Convert.ToInt32(datIni.DayOfWeek) + 1, datIni.ToString("yyyy-MM-dd HH:mm:ss"), datFim.ToString("yyyy-MM-dd HH:mm:ss")).ToList();
            // Any row from the procedure stops the search here. The request is recorded and a
            // message is shown instead of readings, and the session list is not updated, so Export
            // still returns the previous readings.
            if (resultDb.Count() > 0)
            {
                SEARCH_RESULT searchResult = new SEARCH_RESULT();
                searchResult.ROOM_ID = roomId;
                searchResult.SENSOR_ID = sensorId;
                searchResult.DATA_HORA_INI = datIni;
                searchResult.DATA_HORA_FIM = datFim;
                searchResult.USUARIO_ID = ((USUARIO)Session["USUARIO"]).ID;
                // DATAINC uses server local time.
                searchResult.DATAINC = DateTime.Now;
                db.SEARCH_RESULT.Add(searchResult);
                db.SaveChanges();

                // The message text comes from CONFIG and is null when the key is absent or
                // inactive.
                ViewBag.Mensagem = db.CONFIG.Where(o => o.CHAVE == "message-sensibile-data" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();

                return View();
            }

            // From here the flow matches View(id): validate the room and sensor, call the API and
            // map its values.
            ROOM room = db.ROOM.Where(x => x.SITUACAO && x.ATIVO && x.ID == roomId).FirstOrDefault();

            if (room == null)
            {
                throw new Exception("no exists room.");
            }

            SENSOR sensor = db.SENSOR.Where(x => x.SITUACAO && x.ATIVO && x.ID == sensorId).FirstOrDefault();

            if (sensor == null)
            {
                throw new Exception("no exists sensor.");
            }

            string key = room.NUMERO;
            if (!string.IsNullOrEmpty(room.ZONA))
            {
                key += "-" + room.ZONA;
            }

            var endpoint = $"{System.Web.Configuration.WebConfigurationManager.AppSettings["linkApiSensor"]}/api/v2/sensors/timeseries/room-{key}/{sensor.VALOR}/raw/historic?startTime={datIni.ToString("yyyy-MM-ddTHH:mm:ssZ")}&endTime={datFim.ToString("yyyy-MM-ddTHH:mm:ss")}";

            string result;
            using (HttpClient req = new HttpClient())
            {
                result = req.GetStringAsync(endpoint).Result;
            }
            TimeSeriesDto timeSeries = JsonConvert.DeserializeObject<TimeSeriesDto>(result);

            List<MONITORAMENTO> listMonitoramento = new List<MONITORAMENTO>();

            if (timeSeries != null && timeSeries.historic.values.Count() > 0)
            {
                foreach (Values v in timeSeries.historic.values)
                {
                    MONITORAMENTO m = new MONITORAMENTO();
                    m.DATA_HORA = DateTime.Parse(v.time);
                    m.ROOM_ID = room.ID;
                    m.SENSOR_ID = sensor.ID;
                    m.DURATION = v.duration;
                    m.VALOR = v.value;
                    listMonitoramento.Add(m);
                }
            }

            _listM = listMonitoramento;
            ViewBag.Dados = listMonitoramento;
            // Echoes the raw form inputs back so the view can refill the date and time fields.
            ViewBag.Data1 = form["DATA_INI"];
            ViewBag.Hora1 = form["TIME_INI"];
            ViewBag.Data2 = form["DATA_FIM"];
            ViewBag.Hora2 = form["TIME_FIM"];
            return View();
        }
        [HttpGet]
        public ActionResult Export()
        {
            // Without stored readings, the Export view is rendered instead of a file.
            if (_listM.Count() > 0)
            {
                var grid = new System.Web.UI.WebControls.GridView();
                var source = (from d in _listM
                              select new
                              {
                                  // Each exported row runs two database lookups by ID. These have
                                  // no active filter, so titles of deactivated rooms and sensors
                                  // still appear.
                                  Room = (from x in db.ROOM where x.ID == d.ROOM_ID select x).FirstOrDefault().TITULO, 
                                  Sensor = (from x in db.SENSOR where x.ID == d.SENSOR_ID select x).FirstOrDefault().TITULO,
                                  Duration = d.DURATION,
                                  Value = d.VALOR,
                                  DateTime = d.DATA_HORA
                              });

                // The GridView renders the rows as an HTML table. Spreadsheet programs open it
                // because of the .xls name and the content type.
                grid.DataSource = source;
                grid.DataBind();
                Response.ClearContent();
                // The file name uses a 12-hour "hh" hour without an AM/PM marker.
                Response.AddHeader("content-disposition", "attachment; filename=search-result-" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xls");
                Response.ContentType = "application/excel";
                System.IO.StringWriter streamWriter = new System.IO.StringWriter();
                System.Web.UI.HtmlTextWriter htmlcWriter = new System.Web.UI.HtmlTextWriter(streamWriter);
                grid.RenderControl(htmlcWriter);
                Response.Write(streamWriter.ToString());
                // Response.End stops the request by throwing ThreadAbortException, so the
                // following return is normally not reached.
                Response.End();
                return new EmptyResult();
            }
            else
            {
                return View();
            }
        }

        /// <summary>
        /// Disposes the context created with the controller before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
