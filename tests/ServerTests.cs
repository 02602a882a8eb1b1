/*
 * Starts the server once on a background thread at a free loopback port, then posts
 * form-urlencoded requests to it as a caller would and reads back the JSON PrintResult. Post also
 * captures the console text written while each request ran, and Call adds the three connection
 * fields that printer functions need. Tests check the returned err, the message left in main.info
 * and the printed text. Counters are static in the printer library, so counter tests compare
 * values before and after their own calls instead of expecting fixed numbers.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using meraSerwer;
using Newtonsoft.Json;
using printReceipt;
using Xunit;

namespace meraSerwer.Tests
{
    /// <summary>
    /// Posts to the program's own server as a caller would. The printer stand-in keeps its
    /// counters for the whole run, so counters are compared before and after a test's own calls.
    /// </summary>
    public class ServerTests
    {
        private static readonly string address;
        private static readonly StringWriter console = new StringWriter();
        private static readonly HttpClient client = new HttpClient();
        // What the console got during the last request.
        private string printed;

        static ServerTests()
        {
            // Port 0 makes the OS choose a free port; the listener is stopped again so
            // HttpListener can bind that port.
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            address = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            // Synchronized because the server thread writes to this console while the test thread
            // reads it.
            System.Console.SetOut(TextWriter.Synchronized(console));
            server s = new server(address);
            // A background thread lets the process exit even though Run loops forever.
            new Thread(s.Run) { IsBackground = true }.Start();
        }

        private PrintResult Post(string path, params string[] fields)
        {
            List<KeyValuePair<string, string>> pairs = new List<KeyValuePair<string, string>>();
            // Fields come as name, value pairs; an odd count throws when reading the last value.
            for (int i = 0; i < fields.Length; i += 2)
            {
                pairs.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            }
            // Marks the console's length before the request so that only this request's output is
            // kept.
            int start = console.ToString().Length;
            HttpResponseMessage response = client.PostAsync(address + path, new FormUrlEncodedContent(pairs)).Result;
            // The server writes all its console output, including the result line, before it
            // answers. So when .Result returns, for example "printer: port 1 opened at speed 9600"
            // is already in the slice.
            printed = console.ToString().Substring(start);
            return JsonConvert.DeserializeObject<PrintResult>(response.Content.ReadAsStringAsync().Result);
        }

        private PrintResult Call(string function, params string[] fields)
        {
            // An empty path posts to the root, which Run hands to OtherFunction. For example,
            // Call("SetTime", "Hour", "13") posts Function=SetTime, PortNo=1, Speed=9600,
            // Timeout=5, Hour=13.
            return Post("", ["Function", function, "PortNo", "1", "Speed", "9600", "Timeout", "5", .. fields]);
        }

        [Fact]
        public void CommunicationInitOpensThePort()
        {
            Assert.Equal(0, Call("CommunicationInit").err);
            Assert.Contains("port 1 opened at speed 9600", printed);
            Assert.Equal("Function: CommunicationInit has been done successful", main.info);
        }

        [Fact]
        public void ReceiptNumberAndInvoiceNumberFollowThePrintouts()
        {
            int receipt = Call("ReceiptNumber").lastNoReceipt;
            int invoice = Call("InvoiceNumber").lastNoReceipt;
            // The test expects this one KP printout to raise both ReceiptNumber and InvoiceNumber
            // by exactly one.
            Call("KP", "noKP", "1", "textKP", "a", "valueKP", "1.00", "nameOfCashierKP", "Anna");
            Assert.Equal(receipt + 1, Call("ReceiptNumber").lastNoReceipt);
            Assert.Equal(invoice + 1, Call("InvoiceNumber").lastNoReceipt);
        }

        [Fact]
        public void DailyReportRaisesDailyReportNumber()
        {
            int before = Call("DailyReportNumber").lastNoDay;
            Assert.Equal(0, Call("DailyReport", "Unconditionally", "1").err);
            Assert.Equal(before + 1, Call("DailyReportNumber").lastNoDay);
        }

        [Theory]
        [InlineData("KP", "WPŁATA - ")]
        [InlineData("KW", "WYPŁATA - ")]
        public void CashSlipPrintsPolishText(string function, string label)
        {
            // The Polish letters must survive the Windows-1250 round trip, because the library
            // decodes each char back from a Windows-1250 byte before printing.
            PrintResult pr = Call(function, "no" + function, "7", "text" + function, "Zaliczka żółw",
                "value" + function, "10.00", "nameOfCashier" + function, "Anna");
            Assert.Equal(0, pr.err);
            Assert.Contains(function + "/7", printed);
            Assert.Contains(label + "Zaliczka żółw", printed);
        }

        /// <summary>
        /// The printer prints numbers without padding, so yy1 26, mm1 1, dd1 2 appear as "26-1-2".
        /// Only the minute is padded, so Minute 5 shows as "13:05".
        /// </summary>
        [Theory]
        [InlineData("monthly report, fiscal 1, 2026-11", "MonthlyReport", "Fiscal", "1", "Year", "2026", "Month", "11")]
        [InlineData("number report, fiscal 0, from 3 to 9", "NumberReport", "Fiscal", "0", "No1", "3", "No2", "9")]
        [InlineData("period report, fiscal 1, from 26-1-2 to 26-3-4", "PeriodReport", "Fiscal", "1", "yy1", "26", "mm1", "1", "dd1", "2", "yy2", "26", "mm2", "3", "dd2", "4")]
        [InlineData("locked articles report", "LockedArticlesReport")]
        [InlineData("time set to 13:05", "SetTime", "Hour", "13", "Minute", "5")]
        public void FunctionReachesThePrinter(string expected, string function, params string[] fields)
        {
            Assert.Equal(0, Call(function, fields).err);
            Assert.Contains(expected, printed);
        }

        [Fact]
        public void OpenDrawerUsesTheJsonConnection()
        {
            // FormUrlEncodedContent encodes the JSON text, and GetParam decodes it before
            // deserializing.
            PrintResult pr = Post("OpenDrawer", "Connection", "{\"comNo\":3,\"speed\":19200,\"timeout\":5}", "OpenDrawer", "{\"drawerNumber\":2}");
            Assert.Equal(0, pr.err);
            Assert.Contains("port 3 opened at speed 19200", printed);
            Assert.Contains("drawer 2 opens", printed);
        }

        [Theory]
        [InlineData("no parameter: PortNo", "Speed", "9600", "Timeout", "5")]
        [InlineData("no parameter: Speed", "PortNo", "1", "Timeout", "5")]
        [InlineData("no parameter: Timeout", "PortNo", "1", "Speed", "9600")]
        [InlineData("Incorect format of parameters: PortNo, Speed, Timeout", "PortNo", "1", "Speed", "fast", "Timeout", "5")]
        public void BadConnectionFieldsFail(string message, params string[] fields)
        {
            Assert.Equal(-1, Post("", ["Function", "ReceiptNumber", .. fields]).err);
            Assert.Equal(message, main.info);
            // Without "opened" in the output, the request failed before the port was opened.
            Assert.DoesNotContain("opened", printed);
        }

        [Theory]
        [InlineData("incorect value in parameter: Month", "MonthlyReport", "Fiscal", "1", "Year", "2026", "Month", "May")]
        [InlineData("the value of parameter: valueKW is empty", "KW", "noKW", "1", "textKW", "a", "valueKW", "", "nameOfCashierKW", "Jan")]
        [InlineData("incorect value in Function parameter", "Print")]
        public void BadFieldsFailBeforeThePortOpens(string message, string function, params string[] fields)
        {
            Assert.Equal(-1, Call(function, fields).err);
            Assert.Equal(message, main.info);
            Assert.DoesNotContain("opened", printed);
        }

        [Fact]
        public void PrinterErrorIsPassedThrough()
        {
            // Hour 25 is outside 0 to 23, so the library returns 1, and err carries that 1 rather
            // than -1.
            Assert.Equal(1, Call("SetTime", "Hour", "25", "Minute", "0").err);
        }

        [Fact]
        public void MalformedJsonFails()
        {
            // The Connection JSON is cut off after its first field, so deserializing it fails.
            Assert.Equal(-1, Post("OpenDrawer", "Connection", "{\"comNo\":3,", "OpenDrawer", "{\"drawerNumber\":2}").err);
            Assert.StartsWith("JSON DeserializationError", main.info);
            Assert.DoesNotContain("opened", printed);
        }
    }
}
