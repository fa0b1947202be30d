using System;
using System.Collections.Specialized;
using System.Deployment.Application;
using System.Web;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.KSBase
{
    /// <summary>
	/// Параметры запуска приложения, получаемые при старте через диплойментовую ссылку.
	/// </summary>
	public static class StartupArguments
    {
        private const string USER_PARAM = "user";
        private const string DB_PARAM = "db";
        private const string SERVER_PARAM = "server";

        /// <summary>
		/// Были ли переданы параметры через диплойментовую ссылку.
		/// </summary>
		public static bool Specified { get; private set; }

        /// <summary>
		/// Имя пользователя, которое было передано через диплойментовую ссылку.
		/// </summary>
		public static string Username { get; private set; }

        /// <summary>
		/// Имя базы данных, которое было передано через диплойментовую ссылку.
		/// </summary>
		public static string Database { get; private set; }

        /// <summary>
		/// Имя сервера, которое было передано через диплойментовую ссылку.
		/// </summary>
		public static string Server { get; private set; }

        /// <summary>
		/// Загружает параметры запуска, которые были переданы через диплойментовую ссылку.
		/// </summary>
		public static void Load()
        {
            // Stays empty until the activation address is read, so the error log below can show an
            // empty address when the failure happens earlier.
            string activationUriString = "";
            try
            {
                // Only a network-deployed launch has an activation address; a local run or a
                // launch without one leaves every property unset and Specified false.
                if (!ApplicationDeployment.IsNetworkDeployed || ApplicationDeployment.CurrentDeployment.ActivationUri == null)
                    return;

                activationUriString = ApplicationDeployment.CurrentDeployment.ActivationUri.AbsoluteUri;
                ClientLogger.Debug(String.Format("Адрес активации {0} .", activationUriString));

                // With no query string there are no parameters to parse, so the properties keep
                // their previous values.
                if (Misc.IsStringEmpty(ApplicationDeployment.CurrentDeployment.ActivationUri.Query))
                    return;

                NameValueCollection collection = HttpUtility.ParseQueryString(ApplicationDeployment.CurrentDeployment.ActivationUri.Query);

                if (collection.Count == 0)
                    return;

                // Each parameter is taken only when non-empty, and any one of them is enough to
                // set Specified; the others may stay null.
                if (!Misc.IsStringEmpty(collection[USER_PARAM]))
                {
                    Username = collection[USER_PARAM];
                    Specified = true;
                }

                if (!Misc.IsStringEmpty(collection[DB_PARAM]))
                {
                    Database = collection[DB_PARAM];
                    Specified = true;
                }

                if (!Misc.IsStringEmpty(collection[SERVER_PARAM]))
                {
                    Server = collection[SERVER_PARAM];
                    Specified = true;
                }

            }
            catch (Exception ex)
            {
                // Any failure is only logged, so startup goes on with whatever values were set
                // before the exception.
                ClientLogger.Error(String.Format("Ошибка получения параметров запуска [ {0} ]. ", activationUriString), ex);
            }
        }
    }
}
