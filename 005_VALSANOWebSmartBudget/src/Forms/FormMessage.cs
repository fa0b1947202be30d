/*
 * Shows a wait window with a caption, a message and a marquee bar, which has no close box, stays
 * on top and lacks a taskbar button; the caller creates, shows and closes it, and may change the
 * text through Message from any thread.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace VALSANO.Web.SmartBudget.Forms
{
    /// <summary>
    /// Окно ожидания: сообщение о выполняемой работе и бегущий индикатор. Закрывается вызывающим
    /// кодом по окончании работы.
    /// </summary>
    public class FormMessage : Form
    {
        private Label messageLabel;
        private ProgressBar progressBar;

        /// <summary>
        /// Окно ожидания с заголовком caption и сообщением text
        /// </summary>
        public FormMessage(string caption, string text)
        {
            InitializeComponent();
            Text = caption;
            messageLabel.Text = text;
        }

        /// <summary>
        /// Сообщение о выполняемой работе
        /// </summary>
        public string Message
        {
            set
            {
                if (IsDisposed)
                    return;
                // A call from a worker thread is queued to the UI thread with BeginInvoke, so the
                // setter returns before the label changes.
                if (InvokeRequired)
                {
                    BeginInvoke(new Action<string>(SetMessage), value);
                    return;
                }
                SetMessage(value);
            }
        }

        private void SetMessage(string text)
        {
            // A queued update can run after the form was disposed, so the label is checked again
            // here.
            if (!messageLabel.IsDisposed)
                messageLabel.Text = text;
        }

        private void InitializeComponent()
        {
            messageLabel = new Label();
            progressBar = new ProgressBar();
            SuspendLayout();
            // 
            // messageLabel
            // 
            messageLabel.Location = new Point(12, 12);
            messageLabel.Name = "messageLabel";
            messageLabel.Size = new Size(316, 32);
            messageLabel.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // progressBar
            // 
            progressBar.Location = new Point(12, 50);
            progressBar.Name = "progressBar";
            progressBar.Size = new Size(316, 18);
            progressBar.Style = ProgressBarStyle.Marquee;
            // 
            // FormMessage
            // 
            ClientSize = new Size(340, 80);
            ControlBox = false;
            Controls.Add(messageLabel);
            Controls.Add(progressBar);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "FormMessage";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            TopMost = true;
            ResumeLayout(false);
        }
    }
}
