using System.Text;
using IxmeTec;
using Xunit;

namespace Tests.IxmeTec.Decoders
{
    /// <summary>SkyWave is a registered placeholder: it matches nothing and consumes nothing.</summary>
    public class SkyWaveTests
    {
        [Fact]
        public void IsRegisteredAndMatchesAndDecodesNothing()
        {
            var h = new DecoderHost("SkyWave");
            Assert.IsType<SkyWave>(h.W);
            byte[] any = Encoding.ASCII.GetBytes("*GS02,865112022009726,gps:080100;A;N55.1;E37.1;0;0;311224#");
            Assert.False(h.W.checkProtocol(any, any.Length, out string id));
            Assert.Equal("", id);
            Assert.DoesNotContain(h.Registry.checkProtocols(any, any.Length), p => p.Proto == "SkyWave");
            h.Feed(any);
            Assert.Empty(h.Records);
            Assert.Empty(h.Answers);
        }
    }
}
