using System;

namespace JalreRia.ENTITIES
{
    /// <summary>
    /// One reading of a device: a count (IOT) or a temperature and humidity (TMP).
    /// </summary>
    public class PCOUNT
    {
        public string ip { get; set; }
        public string type { get; set; }
        public int cnt { get; set; }
        public double val_temp { get; set; }
        public double val_hum { get; set; }
        public DateTime rcvdt { get; set; }
    }
}
