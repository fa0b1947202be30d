using System;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.Forms;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget
{
    /// <summary>
    /// Запуск программы: вход (FormLogin), затем главная форма; после выхода из комплекса
    /// (ExitComplecs) - снова вход
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Главная форма закрыта для повторного входа
        /// </summary>
        public static bool RestartApp { get; set; }

        [STAThread]
        public static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            SmartClientSettings.Load();
            do
            {
                RestartApp = false;
                SmartClientSettings.Authorized = false;
                using (FormLogin login = new FormLogin())
                {
                    if (login.ShowDialog() != DialogResult.OK)
                        break;
                }
                Application.Run(new FormMain());
            } while (RestartApp);
        }
    }
}
