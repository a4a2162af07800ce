/*
 * Holds a single command string, strCmd, and nothing else.
 */
namespace JalreRia.ENTITIES
{
    public class PacketHeader
    {
        public string strCmd { get; set; }
    }
}
