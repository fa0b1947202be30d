using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using VALSANO.Web.SmartBudget.KSBase;
using VALSANO.Web.SmartBudget.KSPrimary;

namespace VALSANO.Web.SmartBudget.Classes
{
    public static class PaymentScanner
    {
        /// <summary>
        /// Set only after ApiInit has been called, whatever its result, so a failed init is not
        /// retried until CloseLibrary.
        /// </summary>
        private static bool m_delegatesInitialized;

        /// <summary>
        /// Result of the last ApiInit call, returned by later load calls.
        /// </summary>
        private static long m_initResult;

        #region Делегаты

        //- инициализация библиотеки
        [UnmanagedFunctionPointer(CallingConvention.Cdecl,
            CharSet = CharSet.Ansi)]
        private delegate long ApiInitDelegate([MarshalAs(UnmanagedType.LPStr)] string path);

        private static ApiInitDelegate ApiInit;

        // другие функции
        [UnmanagedFunctionPointer(CallingConvention.Cdecl,
            SetLastError = false)]
        private delegate void HardwareBeepDelegate(int count);

        private static HardwareBeepDelegate HardwareBeep;

        //-версия библиотеки
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetVersionDelegate(int bufSize,
            StringBuilder buffer, ref int realCount);

        private static GetVersionDelegate GetVersion;

        //-строка описания ошибки
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate string GetErrorStrSDelegate(int errCode);

        private static GetErrorStrSDelegate GetErrorStrS;

        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetApiDataDelegate(int bufSize,
            StringBuilder buffer, ref int realCount);

        private static GetApiDataDelegate GetApiData;

        /// <summary>
        /// Получить данные в формате XML
        /// </summary>
        /// <param name="bufSize"></param>
        /// <param name="buffer"></param>
        /// <param name="realCount"></param>
        /// <returns>0 - успешно
        /// 1 - ошибка библиотеки
        /// 2 - аппаратная ошибка
        /// 8 - слишком маленький буфер
        /// 9 - слишком маленькая длина
        /// </returns>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate int GetXMLDataDelegate(int bufSize,
            StringBuilder buffer, ref int realCount);

        private static GetXMLDataDelegate GetXMLData;

        //-закрытие библиотеки
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void ApiDoneDelegate();

        private static ApiDoneDelegate ApiDone;
        #endregion Делегаты

        #region Инициализация

        /// <summary>
        /// Инициализация делегатов
        /// </summary>
        /// <param name="hLib">handle загруженной библиотеки</param>
        private static void InitDelegates(IntPtr hLib)
        {
            // - Контроль и управление
            ApiInit = GetDelegate<ApiInitDelegate>(hLib, "ApiInit");
            GetVersion = GetDelegate<GetVersionDelegate>(hLib, "GetVersion");
            GetErrorStrS =
                GetDelegate<GetErrorStrSDelegate>(hLib, "GetErrorStrS");

            // - Вспомогательные
            HardwareBeep =
                GetDelegate<HardwareBeepDelegate>(hLib, "HardwareBeep");

            // - Чтение данных
            GetApiData = GetDelegate<GetApiDataDelegate>(hLib, "GetApiData");
            GetXMLData = GetDelegate<GetXMLDataDelegate>(hLib, "GetXMLData");
            ApiDone = GetDelegate<ApiDoneDelegate>(hLib, "ApiDone");
        }

        /// <summary>
        /// Инициализация библиотеки
        /// </summary>
        /// <param name="path">полный путь файла библиотеки для загрузки</param>
        /// <returns>0 при успешном выполнении.
        /// Иначе - код ошибки</returns>
        public static long LoadScannerLibrary(string path)
        {
            if (!m_delegatesInitialized)
            {
                if (Misc.IsStringEmpty(path))
                {
                    // Without a path the DLL name is found by the normal DLL search order, and
                    // GetDirectoryName then returns an empty string.
                    path = "BPKnlApi.dll";
                }
                IntPtr hLib = ScanLib.LoadLibrary(path);
                if (hLib == IntPtr.Zero)
                {
                    // If the library fails to load, the delegates stay null and the flag stays
                    // unset, so a later call tries again.
                    throw new FileNotFoundException("No library", path);
                }
                InitDelegates(hLib);
                // The library's own directory is passed to ApiInit.
                long result = ApiInit(Path.GetDirectoryName(path));
                if (result == 0)
                {
                    // One beep means success and three beeps mean failure, as feedback on the
                    // device.
                    HardwareBeep(1);
                }
                else
                {
                    ClientLogger.Error(String.Format("Ошибка инициализации считывателя платежек. {0}", GetErrorStrS((int)result)));
                    HardwareBeep(3);
                }
                m_initResult = result;
                m_delegatesInitialized = true;
                return result;
            }
            // Later calls report the result of the first initialization.
            return m_initResult;
        }

        private static T GetDelegate<T>(IntPtr hLib, string functionName)
        {
            // A missing export gives zero, and that throws.
            IntPtr ptr = ScanLib.GetProcAddress(hLib, functionName);
            object func = Marshal.GetDelegateForFunctionPointer(ptr, typeof(T));
            return (T)func;
        }

        /// <summary>
        /// Получение описания ошибки по коду
        /// </summary>
        /// <param name="errCode">код ошибки</param>
        /// <returns>Строка с описанием ошибки</returns>
        public static string GetErrorMessage(int errCode)
        {
            const int ERR_NO_LIB = -2;
            // Negative codes are treated locally so no library call is needed; -2 means the file
            // is missing.
            if (errCode < 0)
            {
                if (errCode == ERR_NO_LIB)
                {
                    return "Файл библиотеки не найден";
                }
                return "Ошибка инициализации библиотеки";
            }
            // Before initialization there is no library text, so an empty string is returned.
            if (GetErrorStrS == null)
            {
                return "";
            }
            return GetErrorStrS(errCode);
        }

        /// <summary>
        /// Получение версии библиотеки
        /// </summary>
        /// <param name="version">Строка, в которую помещается версия
        /// библиотеки, если функция завершилась без ошибок.</param>
        /// <returns>экспортируемые функции возвращают код ошибки или успешного
        /// завершения</returns>
        public static int GetLibVersion(ref string version)
        {
            if (GetVersion == null)
            {
                // -1 means the library is not loaded; it is not a library error code.
                return -1;
            }
            int bufSize = 512;
            var buffer = new StringBuilder(bufSize);
            int result;
            do
            {
                // bufSize is passed as the capacity and gets back the real length through the same
                // reference.
                result = GetVersion(bufSize, buffer, ref bufSize);
                // Code 9 means the buffer was too short, so the call is repeated with more room.
                if (result == 9)
                {
                    bufSize *= 2;
                    buffer = new StringBuilder(bufSize);
                }
            } while (result == 9);
            if (result == 0)
            {
                // realCount is taken as the length of the result within the buffer.
                version = buffer.ToString(0, bufSize);
            }
            return result;
        }

        /// <summary>
        /// Получение данных с ридера
        /// </summary>
        /// <param name="xmlData">Строка, в которую помещаются данные,
        /// полученные с ридера, если функция завершилась без ошибок.</param>
        /// <returns>экспортируемые функции возвращают код ошибки или успешного
        /// завершения</returns>
        public static int GetPaymentXMLData(ref string xmlData)
        {
            if (GetXMLData == null)
            {
                return -1;
            }
            // Starts small and grows on the retry loop to fit the document.
            int bufSize = 10;
            int result;
            var buffer = new StringBuilder(bufSize);
            bool cleanup = true;
            do
            {
                result = GetXMLData(bufSize, buffer, ref bufSize);
                // A zero length on the first success is treated as a document still in the reader;
                // GetApiData ejects it, and the read is forced to retry with the size reset to 1,
                // then doubled to 2.
                if (cleanup && result == 0 && bufSize == 0)
                {
                    // Убираем документ
                    GetApiData(0, buffer, ref bufSize);
                    result = 9;
                    bufSize = 1;
                    cleanup = false;
                }
                if (result == 9)
                {
                    // Example: a length of 10 reported with code 9 gives a new buffer of 20.
                    bufSize *= 2;
                    buffer = new StringBuilder(bufSize);
                }
            } while (result == 9);
            if (result == 0)
            {
                xmlData = buffer.ToString(0, bufSize);
            }
            return result;
        }

        /// <summary>
        /// Закрытие библиотеки
        /// </summary>
        /// <returns>false - библиотека не инициализирована.
        /// true - библиотека была закрыта.
        /// </returns>
        public static bool CloseLibrary()
        {
            // Returns false if the library was never loaded; the library itself is not freed, so a
            // later load reuses the same module.
            if (ApiDone != null)
            {
                ApiDone();
                m_delegatesInitialized = false;
                return true;
            }
            return false;
        }


        #endregion Инициализация
    }
}
