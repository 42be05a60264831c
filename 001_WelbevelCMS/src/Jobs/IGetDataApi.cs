/*
 * Starts the default Quartz scheduler and schedules GetDataApi with the same every-30-seconds
 * cron; each call adds another job under a generated key.
 */
using Quartz;
using Quartz.Impl;
using System.Web;

namespace Welbevel.CMS.Jobs
{
    public class IGetDataApi
    {
        public static void Start()
        {
            IScheduler scheduler = StdSchedulerFactory.GetDefaultScheduler().Result;
            scheduler.Start().Wait();

            IJobDetail job = JobBuilder.Create<GetDataApi>().Build();

            ITrigger trigger = TriggerBuilder.Create().WithCronSchedule("0/30 * * * * ?").Build();

            scheduler.ScheduleJob(job, trigger).Wait();
        }

    }
}
