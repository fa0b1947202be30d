using System;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using VALSANO.Web.SmartBudget.KSBase;

namespace VALSANO.Web.SmartBudget.Classes
{
    /// <summary>
    /// ЭЦП документов и первичных документов сертификатом из хранилища "Личные" текущего пользователя.
    /// Подпись - PKCS#7 (CMS SignedData) в base64, отдельно от данных (detached), с сертификатом
    /// подписавшего. Подписывается текст документа, который дает сервис (SIGNGETTEXT), в кодировке
    /// windows-1251, или содержимое файла первичного документа.
    /// </summary>
    public class CryptoApi
    {
        #region Поля

        private const string FILE_URL = "file:///";

        /// <summary>
        /// Алгоритм хэширования, когда провайдер не задан или неизвестен: SHA-256
        /// </summary>
        private const string DEFAULT_DIGEST_OID = "2.16.840.1.101.3.4.2.1";

        #endregion

        /// <summary>
        /// Версия библиотеки подписывания
        /// </summary>
        public string GetVersion()
        {
            return typeof(SignedCms).Assembly.GetName().FullName;
        }

        /// <summary>
        /// Выбор сертификата пользователем из сертификатов хранилища с закрытым ключом.
        /// </summary>
        /// <param name="certId">Сертификат, выбранный сначала (отпечаток или имя субъекта)</param>
        /// <returns>Отпечаток выбранного сертификата, пусто - пользователь отказался</returns>
        public string SelCertificate(string certId)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                using (Form form = new Form())
                using (ListView list = new ListView())
                {
                    form.Text = "Выбор сертификата";
                    form.StartPosition = FormStartPosition.CenterParent;
                    form.MinimizeBox = false;
                    form.MaximizeBox = false;
                    form.ShowInTaskbar = false;
                    form.ClientSize = new Size(560, 260);

                    list.View = View.Details;
                    list.FullRowSelect = true;
                    list.MultiSelect = false;
                    list.HideSelection = false;
                    list.SetBounds(8, 8, 544, 210);
                    list.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                    list.Columns.Add("Кому выдан", 200);
                    list.Columns.Add("Кем выдан", 200);
                    list.Columns.Add("Действителен по", 120);
                    foreach (X509Certificate2 certificate in store.Certificates)
                    {
                        if (!certificate.HasPrivateKey)
                        {
                            continue;
                        }
                        ListViewItem item = list.Items.Add(certificate.GetNameInfo(X509NameType.SimpleName, false));
                        item.SubItems.Add(certificate.GetNameInfo(X509NameType.SimpleName, true));
                        item.SubItems.Add(certificate.NotAfter.ToShortDateString());
                        item.Tag = certificate.Thumbprint;
                        item.Selected = IsCertificate(certificate, certId);
                    }
                    if (list.Items.Count == 0)
                    {
                        MessageBox.Show("В хранилище пользователя нет сертификатов с закрытым ключом.", "Внимание",
                                        MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return "";
                    }
                    if (list.SelectedItems.Count == 0)
                    {
                        list.Items[0].Selected = true;
                    }

                    Button ok = new Button { Text = "Выбрать", DialogResult = DialogResult.OK };
                    ok.SetBounds(372, 226, 85, 25);
                    Button cancel = new Button { Text = "Отмена", DialogResult = DialogResult.Cancel };
                    cancel.SetBounds(467, 226, 85, 25);
                    ok.Anchor = cancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
                    list.DoubleClick += delegate { form.DialogResult = DialogResult.OK; };
                    form.Controls.AddRange(new Control[] { list, ok, cancel });
                    form.AcceptButton = ok;
                    form.CancelButton = cancel;

                    if (form.ShowDialog() != DialogResult.OK || list.SelectedItems.Count == 0)
                    {
                        return "";
                    }
                    return (string)list.SelectedItems[0].Tag;
                }
            }
            finally
            {
                store.Close();
            }
        }

        /// <summary>
        /// Подпись текста документа.
        /// </summary>
        /// <param name="document">Текст документа для подписания</param>
        /// <param name="certId">Сертификат: отпечаток или имя субъекта</param>
        /// <param name="provider">Крипто-провайдер: алгоритм хэширования (SHA256, SHA1 ...)</param>
        /// <returns>Подпись в base64, пусто - ошибка (в логе)</returns>
        public string GetSignature(string document, string certId, string provider)
        {
            return Sign(delegate { return Encoding.GetEncoding(1251).GetBytes(document); }, certId, provider);
        }

        /// <summary>
        /// Подпись файла.
        /// </summary>
        /// <param name="url">Файл: file:///путь</param>
        /// <param name="certId">Сертификат: отпечаток или имя субъекта</param>
        /// <returns>Подпись в base64, пусто - ошибка (в логе)</returns>
        public string CalculateURL(string url, string certId)
        {
            return Sign(delegate
                        {
                            string path = url.StartsWith(FILE_URL, StringComparison.OrdinalIgnoreCase) ? url.Substring(FILE_URL.Length) : url;
                            return File.ReadAllBytes(path);
                        }, certId, null);
        }

        #region Вспомогательные функции

        /// <summary>
        /// Подпись данных сертификатом пользователя: PKCS#7 без данных, в base64
        /// </summary>
        private static string Sign(Func<byte[]> getData, string certId, string provider)
        {
            try
            {
                X509Certificate2 certificate = FindCertificate(certId);
                SignedCms cms = new SignedCms(new ContentInfo(getData()), true);
                CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
                string digest = string.IsNullOrEmpty(provider) ? null : CryptoConfig.MapNameToOID(provider);
                signer.DigestAlgorithm = new Oid(digest ?? DEFAULT_DIGEST_OID);
                signer.IncludeOption = X509IncludeOption.EndCertOnly;
                cms.ComputeSignature(signer, true);
                return Convert.ToBase64String(cms.Encode());
            }
            catch (Exception ex)
            {
                ClientLogger.Error(string.Format("Ошибка формирования ЭЦП [{0}][{1}]", certId, provider), ex);
                return "";
            }
        }

        /// <summary>
        /// Сертификат с закрытым ключом из хранилища пользователя
        /// </summary>
        private static X509Certificate2 FindCertificate(string certId)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.HasPrivateKey && IsCertificate(certificate, certId))
                    {
                        return certificate;
                    }
                }
            }
            finally
            {
                store.Close();
            }
            throw new CryptographicException(string.Format("Сертификат '{0}' с закрытым ключом не найден в хранилище пользователя", certId));
        }

        /// <summary>
        /// Тот ли это сертификат: по отпечатку, имени субъекта или CN
        /// </summary>
        private static bool IsCertificate(X509Certificate2 certificate, string certId)
        {
            return string.Equals(certificate.Thumbprint, certId, StringComparison.OrdinalIgnoreCase)
                   || certificate.Subject == certId
                   || certificate.GetNameInfo(X509NameType.SimpleName, false) == certId;
        }

        #endregion
    }
}
