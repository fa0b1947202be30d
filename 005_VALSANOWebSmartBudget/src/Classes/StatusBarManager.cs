using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinStatusBar;
using VALSANO.Web.SmartBudget.KSCommon;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// Строка состояния формы: панели состояния (0), хода работы (1) и расчетного периода (2)
    /// </summary>
    public class StatusBarManager
    {
        /// <summary>
        /// Занята ли форма своей работой
        /// </summary>
        public delegate bool checkDelegate();

        #region Поля

        private const int STATUS_PANEL = 0;
        private const int PROGRESS_PANEL = 1;
        private const int PERIOD_PANEL = 2;

        private readonly UltraStatusBar m_statusBar;
        private readonly checkDelegate m_isBusy;
        private readonly Timer m_timer = new Timer();
        private bool m_showProgress;
        private bool m_animate;

        #endregion

        public StatusBarManager(UltraStatusBar statusBar)
            : this(statusBar, null)
        {
        }

        public StatusBarManager(UltraStatusBar statusBar, checkDelegate isBusy)
        {
            m_statusBar = statusBar;
            m_isBusy = isBusy;
            m_timer.Interval = 100;
            m_timer.Tick += TimerTick;
            m_statusBar.Disposed += delegate { m_timer.Dispose(); };
            ShowPeriod();
            ShowProgress = false;
        }

        #region Ход работы

        /// <summary>
        /// Показан ли ход работы (или форма занята своей работой)
        /// </summary>
        public bool ShowProgress
        {
            get { return m_showProgress || (m_isBusy != null && m_isBusy()); }
            set
            {
                m_showProgress = value;
                UltraStatusPanel progress = GetPanel(PROGRESS_PANEL);
                if (progress != null)
                {
                    progress.Visible = value;
                    progress.ProgressBarInfo.Value = 0;
                }
                m_timer.Enabled = value && m_animate;
                if (!value)
                {
                    SetStatusText("Готово");
                    ShowPeriod();
                }
            }
        }

        /// <summary>
        /// Начинает показ хода работы
        /// </summary>
        public void StartProgress(string text)
        {
            StartProgress(text, true, true);
        }

        /// <summary>
        /// Начинает показ хода работы
        /// </summary>
        /// <param name="text">что делается</param>
        /// <param name="showProgress">показать ход работы (иначе его показывает вызывающий)</param>
        public void StartProgress(string text, bool showProgress)
        {
            StartProgress(text, showProgress, true);
        }

        /// <summary>
        /// Начинает показ хода работы
        /// </summary>
        /// <param name="text">что делается</param>
        /// <param name="showProgress">показать ход работы (иначе его показывает вызывающий)</param>
        /// <param name="animate">двигать индикатор, пока работа идет</param>
        public void StartProgress(string text, bool showProgress, bool animate)
        {
            m_animate = animate;
            SetStatusText(text);
            UltraStatusPanel progress = GetPanel(PROGRESS_PANEL);
            if (progress != null)
                progress.ProgressBarInfo.Label = text;
            if (showProgress)
                ShowProgress = true;
            // Работу формы без показа хода (isBusy) таймер проверяет, пока она не закончится
            m_timer.Enabled = (m_showProgress && m_animate) || m_isBusy != null;
        }

        private void TimerTick(object sender, EventArgs e)
        {
            if (!m_showProgress)
            {
                if (m_isBusy == null || !m_isBusy())
                {
                    m_timer.Enabled = false;
                    SetStatusText("Готово");
                }
                return;
            }
            UltraStatusPanel progress = GetPanel(PROGRESS_PANEL);
            if (progress == null || !m_animate)
                return;
            int max = progress.ProgressBarInfo.Maximum > 0 ? progress.ProgressBarInfo.Maximum : 100;
            progress.ProgressBarInfo.Value = (progress.ProgressBarInfo.Value + Math.Max(1, max / 20)) % (max + 1);
        }

        #endregion

        #region Панели

        private void SetStatusText(string text)
        {
            UltraStatusPanel status = GetPanel(STATUS_PANEL);
            if (status != null)
                status.Text = text;
        }

        /// <summary>
        /// Расчетный период пользователя
        /// </summary>
        private void ShowPeriod()
        {
            UltraStatusPanel period = GetPanel(PERIOD_PANEL);
            if (period == null)
                return;
            DateManager dates = DateManager.GetDateManager();
            // Без входа в соединенном режиме период еще не загружен: берется из кэша
            if (dates.LoadResult == null)
                dates.GetData();
            period.Text = string.Format("{0:dd.MM.yyyy} ({1:dd.MM.yyyy} - {2:dd.MM.yyyy})", dates.Current, dates.Begin, dates.End);
        }

        private UltraStatusPanel GetPanel(int index)
        {
            try
            {
                return m_statusBar.Panels[index];
            }
            catch (ArgumentOutOfRangeException)
            {
                return null;
            }
        }

        #endregion
    }
}
