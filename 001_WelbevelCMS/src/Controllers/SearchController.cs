/*
 * An ASP.NET MVC controller for searching sensor readings for a room and exporting them. The
 * constructor loads site settings from CONFIG into ViewBag for each request. POST Index counts
 * rows from the stored procedure PROC_SEARCH, split by calendar day. If any row comes back, access
 * is denied and the view gets hidden fields that Requests later saves as a SEARCH_RESULT.
 * Otherwise the readings are fetched from the external sensor API, shown, and stored in Session.
 * Export can only produce a file after a search in the same session stored a non-empty list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using System.Net.Http;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace Welbevel.CMS.Controllers
{
    [AuditoriaAtribute]
    [AuthorizeUser(LoginPage = "~/home", Modulo = "modulo-search-data")]
    public class SearchController : Controller
    {
        /// <summary>
        /// One context per controller instance, shared by every action and disposed in Dispose.
        /// </summary>
        BancoEntities db = new BancoEntities();
        /// <summary>
        /// A fresh empty list returned when the key is absent is not stored, so only assignment
        /// through the setter persists anything.
        /// </summary>
        private List<MONITORAMENTO> _listM
        {
            get { return (Session["MONITORAMENTO"] as List<MONITORAMENTO>) ?? new List<MONITORAMENTO>(); }
            set { Session["MONITORAMENTO"] = value; }
        }
        /// <summary>
        /// Runs on every request and issues one query per key; FirstOrDefault leaves a ViewBag
        /// entry null when its key is missing.
        /// </summary>
        public SearchController()
        {
            ViewBag.Empresa = db.CONFIG.Where(o => o.CHAVE == "nomeempresa" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DescriptionPage = db.CONFIG.Where(o => o.CHAVE == "description" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.DomainSite = db.CONFIG.Where(o => o.CHAVE == "dominio-site" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            // "55" is prepended before cleanup, so a missing value still yields "55", and "(11)
            // 98765-4321" becomes "5511987654321" after the regex strips every non-alphanumeric
            // character; the 1.5 s timeout raises RegexMatchTimeoutException if exceeded.
            string whatsapp = "55" + db.CONFIG.Where(o => o.CHAVE == "whatsapp" && o.SITUACAO).Select(o => o.VALOR).FirstOrDefault();
            ViewBag.Whatsapp = System.Text.RegularExpressions.Regex.Replace(whatsapp, "[^0-9a-zA-Z]+", "", System.Text.RegularExpressions.RegexOptions.None, TimeSpan.FromSeconds(1.5));
            // These keys are read without the SITUACAO filter used for the keys above.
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
            // TempData is read once here; a success message takes precedence over an error.
            if (TempData["SUCESSO"] != null)
                ViewData["SUCESSO"] = TempData["SUCESSO"];
            else if (TempData["ERRO"] != null)
                ViewData["ERRO"] = TempData["ERRO"];

            ViewBag.ListRoom = db.ROOM.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem()
            {
                Text = x.TITULO,
                Value = x.ID.ToString()
            }).ToList();
            ViewBag.ListSensor = db.SENSOR.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem()
            {
                Text = x.TITULO,
                Value = x.ID.ToString()
            }).ToList();
            // Values 1 to 7 start at Sunday, the same numbering POST Index computes from DayOfWeek
            // + 1.
            List<SelectListItem> ListWeek = new List<SelectListItem>();
            ListWeek.Add(new SelectListItem()
            {
                Value = "1",
                Text = "Sunday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "2",
                Text = "Monday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "3",
                Text = "Tuesday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "4",
                Text = "Wednesday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "5",
                Text = "Thursday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "6",
                Text = "Friday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "7",
                Text = "Saturday"
            });
            ViewBag.ListWeek = ListWeek;

            return View();
        }

        [HttpPost, ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Index(FormCollection form)
        {
            // Convert.ToInt32 returns 0 for a missing field and throws FormatException for
            // non-numeric text.
            var roomId = Convert.ToInt32(form["ROOM"]);
            var sensorId = Convert.ToInt32(form["SENSOR"]);

            // The lists are rebuilt because this action returns the view directly; Selected keeps
            // the posted choice.
            ViewBag.ListRoom = db.ROOM.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem()
            {
                Text = x.TITULO,
                Value = x.ID.ToString(),
                Selected = (roomId == x.ID ? true : false)
            }).ToList();
            ViewBag.ListSensor = db.SENSOR.Where(x => x.ATIVO && x.SITUACAO).Select(x => new SelectListItem()
            {
                Text = x.TITULO,
                Value = x.ID.ToString(),
                Selected = (sensorId == x.ID ? true : false)
            }).ToList();
            List<SelectListItem> ListWeek = new List<SelectListItem>();
            ListWeek.Add(new SelectListItem()
            {
                Value = "1",
                Text = "Sunday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "2",
                Text = "Monday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "3",
                Text = "Tuesday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "4",
                Text = "Wednesday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "5",
                Text = "Thursday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "6",
                Text = "Friday"
            });
            ListWeek.Add(new SelectListItem()
            {
                Value = "7",
                Text = "Saturday"
            });
            ViewBag.ListWeek = ListWeek;

            // Date fields are split as year-month-day on '-' and times as hour:minute on ':'; a
            // missing field makes Split throw NullReferenceException.
            var splitDataI = form["DATA_INI"].Split(new char[] { '-' });
            var splitTimeI = form["TIME_INI"].Split(new char[] { ':' });

            var splitDataF = form["DATA_FIM"].Split(new char[] { '-' });
            var splitTimeF = form["TIME_FIM"].Split(new char[] { ':' });

            // Seconds are fixed at 0; out-of-range parts throw ArgumentOutOfRangeException.
            DateTime dtIni = new DateTime(Convert.ToInt32(splitDataI[0]), Convert.ToInt32(splitDataI[1]), Convert.ToInt32(splitDataI[2]), Convert.ToInt32(splitTimeI[0]), Convert.ToInt32(splitTimeI[1]), 0);
            DateTime dtFim = new DateTime(Convert.ToInt32(splitDataF[0]), Convert.ToInt32(splitDataF[1]), Convert.ToInt32(splitDataF[2]), Convert.ToInt32(splitTimeF[0]), Convert.ToInt32(splitTimeF[1]), 0);


            // Row counts from every procedure call are summed here; any total above zero denies
            // access.
            var qnt = 0;
            var listResult = new List<RoomTimeDto>();
            // When start and end fall on the same day, a single call covers the exact range.
            if (dtIni.Date == dtFim.Date)
            {
                // DayOfWeek is 0 for Sunday, so adding 1 gives 1 to 7.
                var dayOfWeek = (Convert.ToInt32(dtIni.DayOfWeek) + 1);
                qnt = db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", roomId, sensorId, dayOfWeek, dtIni.ToString("yyyy-MM-dd HH:mm:ss"), dtFim.ToString("yyyy-MM-dd HH:mm:ss")).Count();
            }
            else
            {
                // Walks each calendar day up to the end date inclusive. For a three-day range it
                // makes three calls: start time to 23:59, then 00:00 to 23:59, then 00:00 to end
                // time. If the end date is before the start date, the loop never runs and qnt
                // stays 0.
                for (DateTime i = dtIni; i.Date <= dtFim.Date; i = i.AddDays(1))
                {
                    var dayOfWeek = (Convert.ToInt32(i.DayOfWeek) + 1);
                    if (i.Date == dtIni.Date)
                    {
                        DateTime dataI = new DateTime(dtIni.Year, dtIni.Month, dtIni.Day, dtIni.Hour, dtIni.Minute, 0);
                        DateTime dataF = new DateTime(i.Year, i.Month, i.Day, 23, 59, 0);
                        qnt += db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", roomId, sensorId, dayOfWeek, dataI.ToString("yyyy-MM-dd HH:mm:ss"), dataF.ToString("yyyy-MM-dd HH:mm:ss")).Count();
                    }

                    // Start and end dates differ in this branch, so exactly one of the three
                    // blocks runs per day.
                    if (i.Date == dtFim.Date)
                    {
                        DateTime dataI = new DateTime(i.Year, i.Month, i.Day, 0, 0, 0);
                        DateTime dataF = new DateTime(dtFim.Year, dtFim.Month, dtFim.Day, dtFim.Hour, dtFim.Minute, 0);
                        qnt += db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", roomId, sensorId, dayOfWeek, dataI.ToString("yyyy-MM-dd HH:mm:ss"), dataF.ToString("yyyy-MM-dd HH:mm:ss")).Count();
                    }

                    if (i.Date != dtIni.Date && i.Date != dtFim.Date)
                    {
                        DateTime dataI = new DateTime(i.Year, i.Month, i.Day, 0, 0, 0);
                        DateTime dataF = new DateTime(i.Year, i.Month, i.Day, 23, 59, 0);
                        qnt += db.Database.SqlQuery<RoomTimeDto>("CALL PROC_SEARCH({0}, {1}, {2}, {3}, {4})", roomId, sensorId, dayOfWeek, dataI.ToString("yyyy-MM-dd HH:mm:ss"), dataF.ToString("yyyy-MM-dd HH:mm:ss")).Count();
                    }
                }
            }

            // The hidden values let the view prefill the request form that posts to Requests.
            if (qnt > 0)
            {
                ViewBag.Access = "deny";
                ViewBag.HiddenRoomId = roomId;
                ViewBag.HiddenSensorId = sensorId;
                ViewBag.HiddenData1 = dtIni;
                ViewBag.HiddenData2 = dtFim;

                ViewBag.Data1 = form["DATA_INI"];
                ViewBag.Hora1 = form["TIME_INI"];
                ViewBag.Data2 = form["DATA_FIM"];
                ViewBag.Hora2 = form["TIME_FIM"];

                return View();
            }
            else
            {
                TimeSeriesDto data = null;
                // The room is looked up again with the active filters; an inactive or unknown id
                // throws instead of calling the API.
                var room = db.ROOM.Where(x => x.SITUACAO && x.ATIVO && x.ID == roomId).FirstOrDefault();
                if (room == null)
                    throw new Exception("no exists room.");

                var sensor = db.SENSOR.Where(x => x.SITUACAO && x.ATIVO && x.ID == sensorId).FirstOrDefault();
                if (sensor == null)
                    throw new Exception("no exists room.");

                // The API path segment is NUMERO, or NUMERO-ZONA when a zone exists; for example
                // "101" and "A" give "room-101-A".
                var Number = room.NUMERO;
                if (!string.IsNullOrEmpty(room.ZONA))
                {
                    Number += "-" + room.ZONA;
                }

                // The base address comes from the linkApiSensor app setting, and sensor.VALOR
                // selects the series.
                string URL = System.Web.Configuration.WebConfigurationManager.AppSettings["linkApiSensor"] + "/api/v2/sensors/timeseries/room-" + Number + "/" + sensor.VALOR + "/raw/historic?startTime=" + dtIni.ToString("yyyy-MM-ddTHH:mm:ssZ") + "&endTime=" + dtFim.ToString("yyyy-MM-ddTHH:mm:ss");
                string html;
                using (var httpClient = new HttpClient())
                {
                    // .Result blocks the request thread until the body arrives; a non-success
                    // status surfaces as an AggregateException.
                    html = httpClient.GetStringAsync(URL).Result;
                }

                // A JSON null deserializes to null, which the check below treats as no data.
                data = Newtonsoft.Json.JsonConvert.DeserializeObject<TimeSeriesDto>(html);

                var list = new List<MONITORAMENTO>();
                // Only data itself is null-checked; historic and values must be present in the
                // response.
                if (data != null && data.historic.values.Count() > 0)
                {
                    foreach (var d in data.historic.values)
                    {
                        MONITORAMENTO monitoramento = new MONITORAMENTO();
                        monitoramento.ROOM_ID = room.ID;
                        monitoramento.SENSOR_ID = sensor.ID;
                        // The time string is parsed with the current culture's rules.
                        monitoramento.DATA_HORA = DateTime.Parse(d.time);
                        monitoramento.DURATION = d.duration;
                        monitoramento.VALOR = d.value;
                        list.Add(monitoramento);
                    }
                }

                // Stored for Export. An empty result also replaces earlier results, so Export then
                // falls back to its view.
                _listM = list;

                ViewBag.Mensagem = null;
                ViewBag.Access = "allow";
                ViewBag.Dados = list;

                ViewBag.Data1 = form["DATA_INI"];
                ViewBag.Hora1 = form["TIME_INI"];
                ViewBag.Data2 = form["DATA_FIM"];
                ViewBag.Hora2 = form["TIME_FIM"];

                return View();
            }
        }

        [HttpPost, ValidateInput(false), ValidateAntiForgeryToken]
        public ActionResult Requests(FormCollection form)
        {
            var result = new SEARCH_RESULT();
            // These values come from the hidden fields set in the deny branch; Convert.ToDateTime
            // parses them with the current culture.
            result.ROOM_ID = Convert.ToInt32(form["HiddenRoomId"]);
            result.SENSOR_ID = Convert.ToInt32(form["HiddenSensorId"]);
            result.DATA_HORA_INI = Convert.ToDateTime(form["HiddenData1"]);
            result.DATA_HORA_FIM = Convert.ToDateTime(form["HiddenData2"]);
            result.MOTIVO = form["MOTIVE"];
            // Needs a USUARIO in Session; if it is missing, the cast yields null and .ID throws
            // NullReferenceException.
            result.USUARIO_ID = ((USUARIO)Session["USUARIO"]).ID;
            result.DATAINC = DateTime.Now;
            db.SEARCH_RESULT.Add(result);
            db.SaveChanges();

            // Redirects to GET Index, so the form starts empty again.
            return RedirectToAction("index");
        }

        [HttpGet]
        public ActionResult Export()
        {
            // Reads the list stored by the last allowed search in this session.
            if (_listM.Count() > 0)
            {
                GridView gv = new GridView();
                // Evaluated lazily during DataBind with two lookups per row; a room or sensor that
                // no longer exists makes .TITULO throw.
                var list = _listM.Select(d => new
                {
                    Room = db.ROOM.Where(x => x.ID == d.ROOM_ID).FirstOrDefault().TITULO,
                    Sensor = db.SENSOR.Where(x => x.ID == d.SENSOR_ID).FirstOrDefault().TITULO,
                    d.DURATION,
                    d.VALOR,
                    d.DATA_HORA
                });
                gv.DataSource = list;
                gv.DataBind();
                // The GridView's HTML table is written as the whole response under an .xls name so
                // spreadsheet programs open it. Response.End finishes the output, and the
                // EmptyResult only satisfies the return type.
                Response.ClearContent();
                Response.AddHeader("content-disposition", "attachment; filename=search-result-" + DateTime.Now.ToString("yyyy-MM-dd-hh-mm-ss") + ".xls");
                Response.ContentType = "application/excel";
                StringWriter sw = new StringWriter();
                HtmlTextWriter htw = new HtmlTextWriter(sw);
                gv.RenderControl(htw);
                Response.Write(sw.ToString());
                Response.End();
                return new EmptyResult();
            }
            // Reached when there is nothing stored to export.
            return View();
        }
        /// <summary>
        /// Releases the context created with this controller before the base class cleans up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            db.Dispose();
            base.Dispose(disposing);
        }
    }
}
