/*
 * Calls the report operations of the running service over WCF and reads each returned PDF as text.
 * Each line of the one-page PDF is a parenthesized string literal: first the .rdlc file name, then
 * one "Name: values" line per parameter, then each DataSet1 row joined with " | ". The assertions
 * look for these lines. For barcode parameters, Decodifica downloads the image the URL names and
 * reads it back with ZXing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Net;
using System.ServiceModel;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Reporting.WebForms;
using Xunit;
using ZXing;

namespace ServicioPrueba.Tests
{
    /// <summary>
    /// Las operaciones de reporte por WCF. El PDF que escribe el stand-in de ReportViewer lleva
    /// en texto el layout, los parámetros y las filas de DataSet1.
    /// </summary>
    public class ReporteTests
    {
        /// <summary>
        /// Created once for the class, so every test shares this channel and needs the service
        /// already listening at ServicioTests.Url.
        /// </summary>
        private static readonly IService1 Servicio = ServicioTests.Cliente();
        private static readonly string Sitio = ServicioTests.Url.Replace("Service1.svc", "");
        /// <summary>
        /// Rows as the PDF text holds them: the cells "24 47 3421 4000001", "IMP" and
        /// "AAA010101AAA" are joined with " | " and wrapped in the literal's parentheses.
        /// </summary>
        private static readonly string[] FilasPedimento = { "(24 47 3421 4000001 | IMP | AAA010101AAA)", "(24 47 3421 4000002 | EXP | BBB020202BBB)" };
        private static readonly string[] FilasPartidas = { "(Tornillo | 100 | 25.00)", "(Tuerca | 50 | 10.00)" };

        /// <summary>
        /// Columns get no type, so every cell is a string and each object[] must list its values in
        /// column order.
        /// </summary>
        private static DataTable Tabla(string[] columnas, params object[][] filas)
        {
            var tabla = new DataTable("DataSet1");
            foreach (string columna in columnas)
            {
                tabla.Columns.Add(columna);
            }
            foreach (object[] fila in filas)
            {
                tabla.Rows.Add(fila);
            }
            return tabla;
        }

        private static DataTable Pedimentos()
        {
            return Tabla(new[] { "NumeroPedimento", "TipoOperacion", "RFC" }, new object[] { "24 47 3421 4000001", "IMP", "AAA010101AAA" }, new object[] { "24 47 3421 4000002", "EXP", "BBB020202BBB" });
        }

        private static DataTable Partidas()
        {
            return Tabla(new[] { "Descripcion", "Cantidad", "Importe" }, new object[] { "Tornillo", "100", "25.00" }, new object[] { "Tuerca", "50", "10.00" });
        }

        private static List<ReportParameter> Referencia()
        {
            return new List<ReportParameter> { new ReportParameter("Referencia", "REF-001") };
        }

        /// <summary>
        /// Code page 1252 is the single-byte encoding the PDF is written in, so each byte maps back
        /// to one character and literals match as plain substrings.
        /// </summary>
        private static string Texto(object pdf)
        {
            return Encoding.GetEncoding(1252).GetString((byte[])pdf);
        }

        private static string Llama(string operacion, params object[] argumentos)
        {
            // Looks the operation up by name so a Theory can pass it as data; the arguments must
            // follow the operation's declared order.
            return Texto(typeof(IService1).GetMethod(operacion).Invoke(Servicio, argumentos));
        }

        private static void AssertReporte(string texto, string layout, params string[] filas)
        {
            // A layout such as "ReportInvoice" must appear as the line "(ReportInvoice.rdlc)", and
            // every report here carries the Referencia parameter.
            Assert.StartsWith("%PDF-", texto);
            Assert.Contains("(" + layout + ".rdlc)", texto);
            Assert.Contains("(Referencia: REF-001)", texto);
            foreach (string fila in filas)
            {
                Assert.Contains(fila, texto);
            }
        }

        /// <summary>
        /// Descarga del host la imagen que nombra el parámetro y lee su código con ZXing.
        /// </summary>
        private static string Decodifica(string texto, string parametro, string archivo, BarcodeFormat formato)
        {
            // Captures the text after "parametro: " up to the first closing parenthesis, which
            // ends the literal; a missing parameter yields an empty string, which fails the URL
            // check.
            string url = Regex.Match(texto, "\\(" + parametro + ": ([^)]*)\\)").Groups[1].Value;
            Assert.Equal(Sitio + "Barcodes/" + archivo, url);
            using (var cliente = new WebClient())
            using (var imagen = new Bitmap(new MemoryStream(cliente.DownloadData(url))))
            {
                var lector = new BarcodeReader();
                lector.Options.PossibleFormats = new[] { formato };
                lector.Options.PureBarcode = true;
                // Decode returns null when it finds no code, so the caller's Assert.Equal fails on
                // null instead of this method throwing.
                return lector.Decode(imagen)?.Text;
            }
        }

        [Fact]
        public void ReporteEncomiendaLlevaSusParametros()
        {
            var parametros = Referencia();
            parametros.Add(new ReportParameter("RFC", "AAA010101AAA"));
            parametros.Add(new ReportParameter("Domicilio", "Av. Reforma 1, CDMX"));
            string texto = Texto(Servicio.ObtenReporteEncomienda(parametros));
            AssertReporte(texto, "CartaEncomienda");
            Assert.Contains("(RFC: AAA010101AAA)", texto);
            Assert.Contains("(Domicilio: Av. Reforma 1, CDMX)", texto);
        }

        [Fact]
        public void ReporteGenericoRindeElLayoutNombrado()
        {
            AssertReporte(Texto(Servicio.ObtenReporteGenerico(Partidas(), Referencia(), "ReportInvoice")), "ReportInvoice", FilasPartidas);
        }

        [Fact]
        public void ReporteGenericoRechazaNombreFueraDeReportesYAceptaTablaNula()
        {
            // The fault's ExceptionDetail carries the server's message, so the test can check the
            // rejection text.
            var falla = Assert.Throws<FaultException<ExceptionDetail>>(() => Servicio.ObtenReporteGenerico(null, new List<ReportParameter>(), "../Web"));
            Assert.StartsWith("Invalid report name.", falla.Detail.Message);
            // A null table still renders; the PDF then holds the layout name and Referencia but no
            // row lines.
            AssertReporte(Texto(Servicio.ObtenReporteGenerico(null, Referencia(), "CartaEncomienda")), "CartaEncomienda");
        }

        /// <summary>
        /// watermarkOriginal true y false añaden la URL de Original4 o de Copy6; null, ninguna.
        /// </summary>
        [Theory]
        [InlineData("ObtenReporteInvoice", "ReportInvoice")]
        [InlineData("ObtenReportePartidasCompleto", "ReportePartidasCompleto2")]
        public void ReporteConMarcaDeAgua(string operacion, string layout)
        {
            // A null watermarkOriginal must leave the WaterMark parameter out entirely.
            string sinMarca = Llama(operacion, Partidas(), Referencia(), null);
            AssertReporte(sinMarca, layout, FilasPartidas);
            Assert.DoesNotContain("WaterMark", sinMarca);
            Assert.Contains("(WaterMark: " + Sitio + "imagenes/Original4.png)", Llama(operacion, Partidas(), Referencia(), true));
            Assert.Contains("(WaterMark: " + Sitio + "imagenes/Copy6.png)", Llama(operacion, Partidas(), Referencia(), false));
        }

        [Fact]
        public void ReporteSimplificadoConSuCodigoPdf417()
        {
            // The trailing 7 names the image barcode_7.png, and false selects ReportPedimento
            // rather than its Candados layout.
            string texto = Texto(Servicio.ObtenReporteSimplificado(Pedimentos(), Referencia(), false, "3421-4000001", 7));
            AssertReporte(texto, "ReportPedimento", FilasPedimento);
            Assert.Equal("3421-4000001", Decodifica(texto, "BarcodeUrl", "barcode_7.png", BarcodeFormat.PDF_417));
            Assert.Contains("(ReportPedimentoCandados.rdlc)", Texto(Servicio.ObtenReporteSimplificado(Pedimentos(), Referencia(), true, "3421-4000001", 7)));
        }

        /// <summary>
        /// Los cuatro reportes con PDF417, Code 128 y QR; tieneCandados elige el layout Candados.
        /// </summary>
        [Theory]
        [InlineData("ObtenReporteSimplificado2", "ReportPedimento2", "ReportPedimentoCandados2")]
        [InlineData("ObtenReporteSimplificadoCompleto", "ReportePedimentoCompleto1", "ReportePedimentoCompletoCandados")]
        [InlineData("ObtenReporteRectificado", "ReportPedimentoRectificado", "ReportPedimentoRectificadoCandados")]
        [InlineData("ObtenReporteVentanilla", "ReportPedimento3", "ReportPedimentoCandados3")]
        public void ReporteConTresCodigos(string operacion, string layout, string layoutCandados)
        {
            // After tieneCandados come the PDF417 text, the Code 128 text, the QR text and 42,
            // which names barcode_42.png, barcode2_42.png and QRbarcode_42.png; the operation name
            // serves as PDF417 text so each case encodes something different.
            string texto = Llama(operacion, Pedimentos(), Referencia(), false, operacion, "4000001", "QR " + operacion, 42);
            AssertReporte(texto, layout, FilasPedimento);
            Assert.Equal(operacion, Decodifica(texto, "BarcodeUrl", "barcode_42.png", BarcodeFormat.PDF_417));
            Assert.Equal("4000001", Decodifica(texto, "Barcode128", "barcode2_42.png", BarcodeFormat.CODE_128));
            Assert.Equal("QR " + operacion, Decodifica(texto, "QRCode", "QRbarcode_42.png", BarcodeFormat.QR_CODE));
            Assert.Contains("(" + layoutCandados + ".rdlc)", Llama(operacion, Pedimentos(), Referencia(), true, operacion, "4000001", "QR", 42));
        }

        [Fact]
        public void ParametroRepetidoFallaAntesDeRenderizar()
        {
            var parametros = Referencia();
            parametros.Add(new ReportParameter("Referencia", "REF-002"));
            // LocalReport.SetParameters replaces an earlier parameter of the same name rather than
            // failing, so the expected "same key" message does not come from it.
            var falla = Assert.Throws<FaultException<ExceptionDetail>>(() => Servicio.ObtenReporteSimplificado2(Pedimentos(), parametros, false, "3421", "4000001", "QR", 43));
            Assert.Contains("same key", falla.Detail.Message);
        }
    }
}
