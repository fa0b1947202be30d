using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Settings
{
    /// <summary>
    /// Диалог выбора элемента, добавляемого в автомат операций: Yes - функция, No - условие,
    /// Cancel - отказ
    /// </summary>
    public partial class FormDocumentSettingsOperAsk : Form
    {
        /// <summary>
        /// Вопрос диалога
        /// </summary>
        public enum DialogAskMode
        {
            /// <summary>
            /// Что добавить к функции: функцию 'НЕ' или условие
            /// </summary>
            OperAsk
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="mode">Вопрос диалога</param>
        public FormDocumentSettingsOperAsk(DialogAskMode mode)
        {
            ClientLogger.Debug("Открытие диалога выбора элемента автомата");
            InitializeComponent();
            switch (mode)
            {
                case DialogAskMode.OperAsk:
                    questionLabel.Text = "Добавить функцию 'НЕ' или новое условие?";
                    yesButton.Text = "&Функцию";
                    noButton.Text = "&Условие";
                    break;
            }
        }
    }
}
