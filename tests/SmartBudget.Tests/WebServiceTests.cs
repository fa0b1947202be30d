using System;
using System.IO;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;
using Xunit;

namespace SmartBudget.Tests
{
    /// <summary>
    /// SOAP calls to the running web service KSSmartService (001_VALSANOWebSmartBudgetServices/start.sh starts it;
    /// port SMARTBUDGET_SERVICE_PORT, 8080 by default).
    /// </summary>
    public class WebServiceTests
    {
        private const string Ns = "http://www.allabex.ru/";

        /// <summary>
        /// Posts the SOAP 1.1 message and returns its result element (the only child of the response).
        /// </summary>
        private static XmlElement Call(string messageName, string parameters)
        {
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SERVICE_PORT") ?? "8080";
            var request = (HttpWebRequest)WebRequest.Create("http://127.0.0.1:" + port + "/KSSmartService.asmx");
            request.Method = "POST";
            request.ContentType = "text/xml; charset=utf-8";
            request.Headers.Add("SOAPAction", "\"" + Ns + messageName + "\"");
            byte[] body = Encoding.UTF8.GetBytes(
                "<?xml version=\"1.0\" encoding=\"utf-8\"?><soap:Envelope xmlns:soap=\"http://schemas.xmlsoap.org/soap/envelope/\"><soap:Body>"
                + "<" + messageName + " xmlns=\"" + Ns + "\">" + parameters + "</" + messageName + "></soap:Body></soap:Envelope>");
            using (Stream s = request.GetRequestStream())
                s.Write(body, 0, body.Length);

            var doc = new XmlDocument();
            using (WebResponse response = request.GetResponse())
            using (Stream s = response.GetResponseStream())
                doc.Load(s);
            XmlElement result = (XmlElement)doc.GetElementsByTagName(messageName + "Response", Ns)[0];
            return (XmlElement)result.FirstChild;
        }

        [Fact]
        public void GetVersionAnswersOverSoap()
        {
            Assert.Equal("3.0.0.26", Call("GV", "").InnerText);
        }

        /// <summary>
        /// Needs the SQL Server stand-in (stubs/SqlServer) on SMARTBUDGET_SQL_PORT (14330 by default): it refuses a
        /// wrong password with SQL Server's login error.
        /// </summary>
        [Fact]
        public void TestSqlConnectionAnswersLoginFailedForWrongPassword()
        {
            string port = Environment.GetEnvironmentVariable("SMARTBUDGET_SQL_PORT") ?? "14330";
            string cs = "Data Source=127.0.0.1," + port + ";Initial Catalog=smartbudget;User ID=smartbudget;Password=wrong-password;Connect Timeout=15";

            XmlElement result = Call("TSC", "<cS>" + SecurityElement.Escape(cs) + "</cS>");

            Assert.Equal("LOGIN FAILED", result["Rt", Ns].InnerText);
        }
    }
}
