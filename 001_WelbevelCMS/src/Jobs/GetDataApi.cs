using Newtonsoft.Json;
using Quartz;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Net.Http;
using System.Web;
using Welbevel.CMS.Helpers;
using Welbevel.CMS.Models;
using Welbevel.CMS.Models.Dto;
using Welbevel.Notificacao.Service;

namespace Welbevel.CMS.Jobs
{
    /// <summary>
    /// Quartz job that copies historic readings for every active room and sensor pair into
    /// MONITORAMENTO. A run starts only after the previous one ends, so two runs never copy the
    /// same readings.
    /// </summary>
    [DisallowConcurrentExecution]
    public class GetDataApi : IJob
    {
        private BancoEntities db = new BancoEntities();

        public async Task Execute(IJobExecutionContext context)
        {
            try
            {
                // The run only adds readings, so Add and SaveChanges skip the scan for changes of
                // every reading the run has already saved, which slowed a run with each reading.
                db.Configuration.AutoDetectChangesEnabled = false;

                // Only rows where both SITUACAO and ATIVO are true are taken.
                var listRooms = db.ROOM.Where(x => x.SITUACAO && x.ATIVO).ToList();
                if (listRooms == null)
                    throw new Exception("no exists room.");

                var listSensors = db.SENSOR.Where(x => x.SITUACAO && x.ATIVO).ToList();
                if (listSensors == null)
                    throw new Exception("no exists room.");

                // One request is sent per room and sensor pair, so 5 rooms and 4 sensors make 20
                // calls per run.
                foreach (var r in listRooms)
                {
                    foreach (var s in listSensors)
                    {
                        try
                        {
                            // From just after the pair's last stored reading (from 2021-01-01 when
                            // it has none) up to now, so a run brings only the readings not yet
                            // copied.
                            DateTime inicio = db.MONITORAMENTO.Where(x => x.ROOM_ID == r.ID && x.SENSOR_ID == s.ID).OrderByDescending(x => x.DATA_HORA).Select(x => (DateTime?)x.DATA_HORA).FirstOrDefault()?.AddSeconds(1) ?? new DateTime(2021, 1, 1, 0, 0, 0);
                            string startTime = inicio.ToString("yyyy-MM-ddTHH:mm:ssZ");
                            string endTime = DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss");

                            // The room key is NUMERO, followed by "-ZONA" when a zone is set; for
                            // example 2.048 with zone A gives "2.048-A".
                            string room = r.NUMERO;
                            if(!string.IsNullOrEmpty(r.ZONA))
                                room += "-" + r.ZONA;

                            // The sensor's VALOR fills the metric segment of the path.
                            string url = System.Web.Configuration.WebConfigurationManager.AppSettings["linkApiSensor"] + "/api/v2/sensors/timeseries/room-" + room + "/" + s.VALOR + "/raw/historic?startTime=" + startTime + "&endTime=" + endTime;

                            // .Result blocks the job thread until the response arrives, and an HTTP
                            // failure ends this pair only.
                            String res;
                            using (HttpClient client = new HttpClient())
                            {
                                res = client.GetStringAsync(url).Result;
                            }

                            // If the JSON has no historic or values, the next line throws, and the run
                            // goes on with the next pair.
                            TimeSeriesDto objTimeSeries = JsonConvert.DeserializeObject<TimeSeriesDto>(res);
                            if (objTimeSeries != null && objTimeSeries.historic.values.Count() > 0)
                            {
                                foreach (var v in objTimeSeries.historic.values)
                                {
                                    var monitoramento = new MONITORAMENTO();
                                    monitoramento.DATA_HORA = DateTime.Parse(v.time);
                                    monitoramento.ROOM_ID = r.ID;
                                    monitoramento.SENSOR_ID = s.ID;
                                    monitoramento.DURATION = v.duration;
                                    monitoramento.VALOR = v.value;

                                    db.MONITORAMENTO.Add(monitoramento);
                                    // Each reading is saved on its own, so readings saved before a
                                    // failure stay in the database.
                                    db.SaveChanges();
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Functions.SaveLogError(string.Format("GetDataApi ROOM {0} SENSOR {1} - {2}", r.ID, s.ID, ex.Message));
                        }
                    }
                }


            }
            catch (Exception ex)
            {
                Functions.SaveLogError("GetDataApi - " + ex.Message);
            }
            finally
            {
                db.Dispose();
            }


        }

    }
}
