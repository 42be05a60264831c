/*
 * Ties a RoomId and SensorId to a Semana number, with HoraIni and HoraFim kept as unparsed text.
 */
using System.Web;

namespace Welbevel.CMS.Models.Dto
{
    public class RoomTimeDto
    {
        public int Id { get; set; }
        public int RoomId { get; set; }
        public int SensorId { get; set; }
        public int Semana { get; set; }
        public string HoraIni { get; set; }
        public string HoraFim { get; set; }
    }
}
