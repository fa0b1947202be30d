// Stand-in for the KSCrypto COM component (class CDigSigClass) that signs files with a certificate of
// the user's certificate store. It works on .NET's cryptography as Mono runs it: the certificate comes
// from the current user's store "My" (with its private key), a signed file is a PKCS#7 (CMS
// SignedData) that holds the file's content and the signer's certificate, written beside the file as
// "<file>.p7s"; each further signature wraps the previous file and adds one more ".p7s". As with the
// COM object, a failed call throws COMException and GetLastError tells why.
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.Pkcs;
using System.Security.Cryptography.X509Certificates;

namespace KSCrypto
{
    /// <summary>
    /// Подписывание файлов ЭЦП (.p7s)
    /// </summary>
    public class CDigSigClass
    {
        #region Поля

        private const string SIGNED_EXTENSION = ".p7s";

        /// <summary>
        /// Алгоритм хэширования подписи: SHA-256
        /// </summary>
        private const string DIGEST_OID = "2.16.840.1.101.3.4.2.1";

        private string m_lastError = "";

        #endregion

        /// <summary>
        /// Сертификат пользователя по идентификатору: отпечаток, имя субъекта или CN.
        /// </summary>
        /// <returns>Отпечаток сертификата - его передают в SignFile</returns>
        public string SelectCertificate(string certId)
        {
            return Run(delegate { return FindCertificate(certId).Thumbprint; });
        }

        /// <summary>
        /// Подписывает файл: рядом пишется path.p7s с содержимым файла и подписью.
        /// </summary>
        /// <param name="path">Подписываемый файл</param>
        /// <param name="cert">Сертификат (результат SelectCertificate)</param>
        public void SignFile(string path, string cert)
        {
            Run(delegate
            {
                X509Certificate2 certificate = FindCertificate(cert);
                SignedCms cms = new SignedCms(new ContentInfo(File.ReadAllBytes(path)), false);
                CmsSigner signer = new CmsSigner(SubjectIdentifierType.IssuerAndSerialNumber, certificate);
                signer.DigestAlgorithm = new Oid(DIGEST_OID);
                signer.IncludeOption = X509IncludeOption.EndCertOnly;
                cms.ComputeSignature(signer, true);
                File.WriteAllBytes(path + SIGNED_EXTENSION, cms.Encode());
                return null;
            });
        }

        /// <summary>
        /// Проверяет подпись файла .p7s и снимает ее: содержимое пишется в файл без ".p7s", подписанный
        /// файл удаляется.
        /// </summary>
        /// <param name="path">Подписанный файл (.p7s)</param>
        /// <param name="level">0 - проверяется только подпись, иначе и сертификат подписавшего
        /// (срок действия, цепочка доверия, отзыв)</param>
        public void VerifyFile(string path, int level)
        {
            Run(delegate
            {
                if (!path.EndsWith(SIGNED_EXTENSION, StringComparison.OrdinalIgnoreCase))
                {
                    throw new CryptographicException(string.Format("Файл {0} не является подписанным файлом {1}", path, SIGNED_EXTENSION));
                }
                SignedCms cms = new SignedCms();
                cms.Decode(File.ReadAllBytes(path));
                cms.CheckSignature(level == 0);
                File.WriteAllBytes(path.Substring(0, path.Length - SIGNED_EXTENSION.Length), cms.ContentInfo.Content);
                File.Delete(path);
                return null;
            });
        }

        /// <summary>
        /// Текст ошибки последнего вызова (пусто - ошибки не было)
        /// </summary>
        public string GetLastError()
        {
            return m_lastError;
        }

        #region Вспомогательные функции

        /// <summary>
        /// Выполняет действие; ошибка запоминается и выдается как COMException
        /// </summary>
        private string Run(Func<string> action)
        {
            m_lastError = "";
            try
            {
                return action();
            }
            catch (Exception ex)
            {
                m_lastError = ex.Message;
                throw new COMException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Сертификат с закрытым ключом из хранилища "Личные" текущего пользователя
        /// </summary>
        private static X509Certificate2 FindCertificate(string certId)
        {
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadOnly);
            try
            {
                foreach (X509Certificate2 certificate in store.Certificates)
                {
                    if (certificate.HasPrivateKey
                        && (string.Equals(certificate.Thumbprint, certId, StringComparison.OrdinalIgnoreCase)
                            || certificate.Subject == certId
                            || certificate.GetNameInfo(X509NameType.SimpleName, false) == certId))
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

        #endregion
    }
}
