/*
 * Registers the SkyWave worker with prefix sw. Its protocol check never matches and leaves the
 * identifier empty, and ProcessData ignores its input and returns 0.
 */
namespace IxmeTec
{
    public class SkyWave : Tworker
    {
        public SkyWave()
        {
            this.Name = "SkyWave";
            this.proto_pref = "sw";
        }

        public override bool checkProtocol(byte[] data, int len, out string _IMEI)
        {
            _IMEI = "";
            return false;
        }
                
        public override Tworker getNew()
        {
            return new SkyWave();
        }

        public override int ProcessData(byte[] data, int len)
        {
            return 0;
        }
    }
}
