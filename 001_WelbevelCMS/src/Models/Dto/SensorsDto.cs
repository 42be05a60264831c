/*
 * Plain classes that Json.NET fills from the sensor API responses; GetDataApi deserializes
 * TimeSeriesDto and reads historic.values, and the other classes mirror further response shapes.
 * Nesting follows the JSON: a TimeSeriesDto holds one Timeseries and one Historic, and Historic
 * holds a list of Values. Meta is shared by SensorsDto, Brokerage, Broker and Items.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    [Serializable]
    public class SensorsDto
    {
        public string feedId { get; set; }
        public string metric { get; set; }
        public string hardwareId { get; set; }
        public Meta meta { get; set; }
        public string hardware { get; set; }
        public string technology { get; set; }
        public List<Brokerage> brokerage { get; set; }
        public List<Timeseries> timeseries { get; set; }
        public bool isRestricted { get; set; }
    }
    
    [Serializable]
    public class Brokerage
    {
        public string brokerageId { get; set; }
        public string sourceId { get; set; }
        public Meta meta { get; set; }
        public Broker broker { get; set; }
    }

    [Serializable]
    public class Broker
    {
        public string brokerId { get; set; }
        public string name { get; set; }
        public string active { get; set; }
        public Meta meta { get; set; }
    }

    [Serializable]
    public class Timeseries
    {
        public string timeseriesId { get; set; }
        public Storage storage { get; set; }
        public Latest latest { get; set; }
    }
    public class Storage
    {
        public string storageId { get; set; }
        public string name { get; set; }
        public string suffix { get; set; }
    }

    /// <summary>
    /// Latest keeps duration and value as strings, unlike Values, which uses decimals.
    /// </summary>
    public class Latest
    {
        public string time { get; set; }
        public string duration { get; set; }
        public string value { get; set; }
    }



    [Serializable]
    public class TimeSeriesDto
    {
        public Timeseries timeseries { get; set; }
        public Historic historic { get; set; }
    }


    [Serializable]
    public class Historic
    {
        public string startTime { get; set; }
        public string endTime { get; set; }
        public bool limited { get; set; }
        /// <summary>
        /// This stays null when the JSON has no values key.
        /// </summary>
        public List<Values> values { get; set; }
    }
    [Serializable]
    public class Values
    {
        /// <summary>
        /// Kept as text; GetDataApi turns it into a DateTime with DateTime.Parse.
        /// </summary>
        public string time { get; set; }
        /// <summary>
        /// Because these are decimals, deserialization throws if the JSON holds a value that cannot
        /// be read as a number.
        /// </summary>
        public decimal duration { get; set; }
        public decimal value { get; set; }
    }



    /// <summary>
    /// Wraps a list of Items, each an entityId and a name with its Meta.
    /// </summary>
    [Serializable]
    public class UrbanObservatoryDto
    {
        public List<Items> items { get; set; }
    }
    public class Items
    {
        public string entityId { get; set; }
        public string name { get; set; }
        public Meta meta { get; set; }
        
    }
    public class Meta
    {
        public string building { get; set; }
        public string roomZone { get; set; }
        public string roomNumber { get; set; }
        public string buildingFloor { get; set; }
        public string protocol { get; set; }
    }
}
