/*
 * Wraps a remote SOAP upload service so callers can store, fetch, delete and test files on it.
 * Each public method first gets the endpoint from GetServiceUrl, which reads UseUploadService and
 * UploadServiceUrl and throws unless the switch is "true" and the URL starts with "http". A new
 * proxy of the nested UploadService class is then built for that single call. The proxy sends the
 * request and unpacks the reply as an object array, where index 0 holds the payload and index 1,
 * for methods with an out parameter, holds an error flag byte. The public wrappers turn a nonzero
 * flag into an exception whose message comes from the payload.
 */
using System;
using System.Web;
using System.Text;
using System.Web.Services;
using System.Web.Configuration;

namespace VALSANO.Web.SmartBudget.Services
{
    /// <summary>
    /// Класс предоставляет методы для работы с сервисом выгрузки файлов
    /// </summary>
    public static class PrimaryRemoteService
    {
        /// <summary>
        /// Свойство возвращает true, если в конфиге главного сайта SmartBudget определен 
        /// ключ UseUploadService, в значении которого установлено true
        /// </summary>
        public static bool UseRemoteService
        {
            get
            {
                string useUploadService = Utils.GetWebConfigSettingValue("UseUploadService");
                // A missing or empty setting is logged and treated as disabled instead of
                // throwing, so callers simply get false.
                if (KSPrimary.Misc.IsStringEmpty(useUploadService))
                {
                    Logger.Error("Не задано значение настройки UseUploadService. Возвращаем false.");
                    return false;
                }
                else
                {
                    // The comparison ignores case, so "True" or "TRUE" enable the service, while
                    // any other text, such as "1" or "yes", gives false.
                    return useUploadService.Equals("true", StringComparison.InvariantCultureIgnoreCase);  
                }
            }
        }
        /// <summary>
        /// Метод возвращает URL веб сервиса из web.config главного сайта SmartBudget
        /// Метод гарантирует, что URL не пустой
        /// </summary>
        /// <returns></returns>
        private static string GetServiceUrl()
        {
            // Every public method goes through here, so a disabled service fails before the URL
            // setting is read or any request is sent.
            if (!UseRemoteService)
            {
                throw new Exception("Значение настройки UseUploadService запрещает использование удаленного сервиса.");
            }

            string url = Utils.GetWebConfigSettingValue("UploadServiceUrl");

            // The prefix check covers both http and https addresses; a relative path or an ftp
            // address throws here instead of failing later inside the proxy.
            if (KSPrimary.Misc.IsStringEmpty(url) ||
                !url.StartsWith("http", StringComparison.InvariantCultureIgnoreCase))
            {
                throw new Exception("Некорректное значение настройки UploadServiceUrl.");
            }

            return url;
        }

        #region Ссылка на класс прокси

        /// <summary>
        /// Класс UploadService генерируется на основе WSDL
        /// </summary>
        [WebServiceBinding(Namespace = "http://www.allabex.ru/")]
        class UploadService : System.Web.Services.Protocols.SoapHttpClientProtocol
        {
            public UploadService(string url)
            {
                // Setting Url in the constructor binds each proxy instance to the configured
                // endpoint for all its calls.
                this.Url = url;
            }
            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.allabex.ru/Test", RequestNamespace = "http://www.allabex.ru/", ResponseNamespace = "http://www.allabex.ru/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            public string Test()
            {
                // Test has no out parameter, so the reply holds only the return value, at index 0.
                object[] results = this.Invoke("Test", new object[0]);
                return ((string)(results[0]));
            }

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.allabex.ru/UploadFile", RequestNamespace = "http://www.allabex.ru/", ResponseNamespace = "http://www.allabex.ru/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            public string UploadFile(string fName, byte[] data, out byte err_flag)
            {
                object[] results = this.Invoke("UploadFile", new object[] {
                    fName,
                    data});
                // The reply lists the return value first and the out value second; a reply of
                // another type makes the casts throw InvalidCastException.
                err_flag = ((byte)(results[1]));
                return ((string)(results[0]));
            }

            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.allabex.ru/GetFile", RequestNamespace = "http://www.allabex.ru/", ResponseNamespace = "http://www.allabex.ru/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            public byte[] GetFile(string fName, out byte err_flag)
            {
                object[] results = this.Invoke("GetFile", new object[] {
                    fName});
                err_flag = ((byte)(results[1]));
                return ((byte[])(results[0]));
            }
            
            [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.allabex.ru/RemoveFile", RequestNamespace = "http://www.allabex.ru/", ResponseNamespace = "http://www.allabex.ru/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
            public string RemoveFile(string fName, out byte err_flag)
            {
                object[] results = this.Invoke("RemoveFile", new object[] {
                    fName});
                // This check turns a reply without the flag into a clear message instead of an
                // IndexOutOfRangeException.
                if (results.Length < 2)
                {
                    throw new Exception("Неверное число возвращенных параметров.");
                }
                err_flag = ((byte)(results[1]));
                return ((string)(results[0]));
            }
        }

        #endregion

        /// <summary>
        /// Метод загружает файл на удаленный сервер и возвращает его новое имя
        /// </summary>
        /// <param name="fName"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static string UploadFile(string fName, byte[] data)
        {
            // The URL is checked before the proxy exists, so a bad setting throws without network
            // traffic.
            UploadService proxy = new UploadService(GetServiceUrl());

            byte errFlag;
            string result = proxy.UploadFile(fName, data, out errFlag);

            // Any flag above zero counts as failure; in that case the returned string holds the
            // server's error text and becomes the exception message.
            if (errFlag > 0)
            {
                throw new Exception(result);
            }

            return result;
        }

        /// <summary>
        /// Метод вызывает тестовый метод удаленного сервиса
        /// </summary>
        /// <returns>Результат тестового метода удаленного сервиса</returns>
        public static string Test()
        {
            UploadService proxy = new UploadService(GetServiceUrl());
            return proxy.Test();
        }

        /// <summary>
        /// Метод получает файл, загруженый на удаленном сервере
        /// </summary>
        /// <param name="fName"></param>
        /// <returns></returns>
        public static byte[] GetFile(string fName)
        {
            UploadService proxy = new UploadService(GetServiceUrl());

            byte errFlag;
            byte[] result = proxy.GetFile(fName, out errFlag);

            if (errFlag > 0)
            {
                // On failure the byte payload carries the error message rather than file content,
                // so it is decoded as UTF-8 text for the exception.
                string err = Encoding.UTF8.GetString(result);
                throw new Exception(err);
            }
            return result;
        }

        /// <summary>
        /// Метод удаляет файл с удаленного сервера
        /// </summary>
        /// <param name="fName"></param>
        public static void RemoveFile(string fName)
        {
            byte errFlag;
            UploadService proxy = new UploadService(GetServiceUrl());

            string err = proxy.RemoveFile(fName, out errFlag);

            if (errFlag > 0)
            {
                // Unlike the other wrappers, this one prefixes the server's message with
                // "UploadService:" so the source of the failure is visible in the text.
                throw new Exception(string.Format("UploadService: {0}", err));
            }
        }
    }
}
