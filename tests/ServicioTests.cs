/*
 * Runs tests against the live service through WCF channels over a basic HTTP binding; Cliente and
 * Url are also used by ReporteTests.
 */
using System;
using System.ServiceModel;
using ServicioPrueba;
using Xunit;

namespace ServicioPrueba.Tests
{
    /// <summary>
    /// Clientes WCF del servicio en marcha (./servicio.sh), como lo llaman sus usuarios.
    /// </summary>
    public class ServicioTests
    {
        internal static readonly string Url = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("PORT") ?? "8080") + "/Service1.svc";

        internal static IService1 Cliente()
        {
            // 16 * 1024 * 1024 allows replies up to 16777216 bytes, far above the binding's
            // default of 65536, so larger PDF reports are accepted.
            var binding = new BasicHttpBinding { MaxReceivedMessageSize = 16 * 1024 * 1024 };
            return new ChannelFactory<IService1>(binding, Url).CreateChannel();
        }

        [Fact]
        public void GetDataDevuelveElValor()
        {
            Assert.Equal("You entered: 5", Cliente().GetData(5));
        }

        [Fact]
        public void GetDataUsingDataContractAgregaSufijoSoloConBoolValue()
        {
            var con = Cliente().GetDataUsingDataContract(new CompositeType { BoolValue = true, StringValue = "Hola" });
            var sin = Cliente().GetDataUsingDataContract(new CompositeType { BoolValue = false, StringValue = "Hola" });
            Assert.Equal("HolaSuffix", con.StringValue);
            Assert.Equal("Hola", sin.StringValue);
        }

        [Fact]
        public void GetDataUsingDataContractRechazaNulo()
        {
            var falla = Assert.Throws<FaultException<ExceptionDetail>>(() => Cliente().GetDataUsingDataContract(null));
            // Detail.Type holds the full name of the exception type thrown on the server.
            Assert.Equal(typeof(ArgumentNullException).FullName, falla.Detail.Type);
        }
    }
}
