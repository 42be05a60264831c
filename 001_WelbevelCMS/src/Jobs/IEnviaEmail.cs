/*
 * Starts the default Quartz scheduler and schedules EnviaEmailJob at seconds 0 and 30 of each
 * minute; each call adds another job under a generated key.
 */
using Quartz;
using Quartz.Impl;
using System.Web;

namespace Welbevel.CMS.Jobs
{
    public class IEnviaEmail
    {
        public static void Start()
        {
            IScheduler scheduler = StdSchedulerFactory.GetDefaultScheduler().Result;
            scheduler.Start().Wait();

            IJobDetail job = JobBuilder.Create<EnviaEmailJob>().Build();

            ITrigger trigger = TriggerBuilder.Create().WithCronSchedule("0/30 * * * * ?").Build();

            scheduler.ScheduleJob(job, trigger).Wait();
        }

    }
}
