using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using dorvatra.shared;

namespace dorvatra.common {
    internal static class Diagnostics {

        private const string BuildCondfiguration =
#if DEBUG
            "DEBUG"
#else
            "RELEASE"
#endif
            ;

        private static Window mainWindow;

        public static void InitializeDiagnosticsSystem(Window mainWindow) => Diagnostics.mainWindow = mainWindow;

        [Obsolete("С этим кодом что-то не так!")]
        public static void ComptimeWarning() { }


        /// <summary>
        /// Запустить флоу создания отчета о восстановимой ошибке.
        /// </summary>
        /// <param name="exception">Исключение</param>
        /// <param name="message">Сообщение, которое должно быть отображено перед созданием отчета</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitiateReportProcedure_RecoverableError(Exception exception, string message) {
            DateTime stamp = DateTime.Now;

            StackTrace stackTrace = new StackTrace(2, true);

            var boxResilt = ShowMessageBox(message + "\n\nСоставить отчет об ошибке ?", "Ошибка", MessageBoxButton.YesNo, MessageBoxImage.Warning);
            if (boxResilt == MessageBoxResult.Yes) {
                bool success = TrySaveReport(exception, stamp, stackTrace);
                if (success) {
                    TellThatReportWasSaved(false);
                }
            }
        }

        /// <summary>
        /// Запустить флоу создания отчета о фатальной ошибке.
        /// </summary>
        /// <param name="exception">Исключение</param>
        public static void InitiateReportProcedure_FatalError(Exception exception) {
            DateTime stamp = DateTime.Now;
            if (AskIfShouldSaveReportBecauseOfUnhandledError()) {
                bool success = TrySaveReport(exception, stamp);
                if (success) {
                    TellThatReportWasSaved(true);
                }
            }
        }

        private static bool AskIfShouldSaveReportBecauseOfUnhandledError() {
            var boxResult =
                ShowMessageBox(
                    messageBoxText:
                    "Произошла ошибка, которая не была обработана программой."
                    + "\n\nСоставить отчет об ошибке?",
                    caption: "Необработанная ошибка",
                    button: MessageBoxButton.YesNo,
                    icon: MessageBoxImage.Error);
            return boxResult == MessageBoxResult.Yes;
        }
        

        private static void TellThatReportWasSaved(bool willProgramBeClosed) {
            ShowMessageBox(messageBoxText:
                "Отчет об ошибке был успешно сформирован и сохранен в файл."
                + "\n\nЧтобы разработчики смогли ознакомиться с отчетом, передайте им только что сохраненный файл любым удобным для вам способом."
                + "\n\n"
                + (willProgramBeClosed ? "После нажатия на \"ОК\", программа закроется." : "Нажмите \"ОК\", чтобы продолжить работу с программой."),
                caption: "Отчет об ошибке сформирован",
                button: MessageBoxButton.OK,
                icon: MessageBoxImage.Information);
        }

        private static bool TrySaveReport(Exception ex, DateTime timeAtWhichExceptionWasThrown, StackTrace trace = null) {
            /* Сейчас нам нужно узнать, как называть файл. */
            ShowMessageBox(
                messageBoxText:
                    "После нажатия на \"ОК\", вам будет нужно указать, куда именно следует сохранить файл с отчетом.\n\nВ отчете будет содержаться информация, которая поможет разработчикам исправить ошибку.\n\nНажмите \"ОК\", чтобы продолжить.",
                caption: "Формирование отчета об ошибке",
                button: MessageBoxButton.OK,
                icon: MessageBoxImage.Information);


            MessageBoxResult boxResult;
            do {
                try {
                    /* Если не получилось - попытаться еще раз. */
                    if (TrySaveReportCore(ex, timeAtWhichExceptionWasThrown, trace)) {
                        return true;
                    }
                } catch {/* ignored */}

                boxResult =
                        ShowMessageBox(
                            messageBoxText:
                                "Не удалось составить отчет.\n\nПопробовать еще раз?",
                            caption: "Не удалось составить отчет",
                            button: MessageBoxButton.YesNo,
                            icon: MessageBoxImage.Warning);
            } while (boxResult == MessageBoxResult.Yes);

            return false;
        }

        private static bool TrySaveReportCore(Exception ex, DateTime stamp, StackTrace trace) {
            if (!TryPickFileForReport(stamp, out string path)) {
                // Пользователь не выбрал файл.
                return false;
            }

            using (XorCipherFileStream fs = new XorCipherFileStream(path, FileMode.OpenOrCreate, "")) {
                fs.Write("dorvatra-error-report-v0");

                WriteKeyValue(fs, "Время возникновения ошибки",       FormatStampForFileContent(stamp));
                WriteKeyValue(fs, "Название проекта",                 GetProjectTitle());
                WriteKeyValue(fs, "Путь к exe-файлу",                 Assembly.GetEntryAssembly().Location);
                WriteKeyValue(fs, "MD5 exe-файла",                    ComputeCurrentExeMD5());
                WriteKeyValue(fs, "Версия сборки",                    Assembly.GetExecutingAssembly().GetName().Version.ToString());
                WriteKeyValue(fs, "Конфигурация сборки",              BuildCondfiguration);

                fs.Write('\n');
                WriteKeyValue(fs, ex.GetType().Name, ex.Message);

                fs.WriteLine(ex.StackTrace);
                /* Если нам был предоставлен отдельный стектрейс - выведем и его тоже. */
                if (trace != null) {
                    string secondTrace = trace.ToString();
                    fs.WriteLine(secondTrace);
                }
            }
            return true;
        }

#region Helper methods

        private static bool TryPickFileForReport(DateTime stamp, out string path) {
            var fd = new System.Windows.Forms.SaveFileDialog();

            fd.FileName = CreateDefaultFileNameForFileDialog(stamp);
            fd.Filter = "Файлы отчета об ошибке (*.geoerror)|*.geoerror|Все файлы (*.*)|*.*";

            if (fd.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                path = fd.FileName;
                return true;
            } else {
                path = null;
                return false;
            }
        }


        /// <summary>
        /// Сформировать имя файла по умолчанию, которое предоставляется пользователю.
        /// </summary>
        private static string CreateDefaultFileNameForFileDialog(DateTime stamp)
            => FormatStampForFileName(stamp) + ".geoerror";

        private static string FormatStampForFileName(DateTime stamp) {
            /* Must not contain any symbols that are not supported by Windows NTFS. */
            return stamp.ToString("yyyy-MM-dd-HH-mm-ss");
        }

        private static string FormatStampForFileContent(DateTime stamp) {
            return stamp.ToString("dd MMMM yyyy HH:mm:ss");
        }

        private static void WriteKeyValue(XorCipherFileStream fs, string key, string value) {
            fs.Write(key);
            fs.Write(':');
            fs.Write(' ');
            fs.Write(value);
            fs.Write('\n');
        }


        /// <summary>
        /// Получить, с точки зрения диагностической утилиты, название проекта.
        /// </summary>
        private static string GetProjectTitle() {
            string title = App.MainTitle;
            return title == null ? "< App.MainTitle == null >" : title;
        }



        private static string ComputeCurrentExeMD5() {
            using (var md5 = new MD5CryptoServiceProvider()) {
                using (FileStream fs = new FileStream(
                        path: Process.GetCurrentProcess().MainModule.FileName,
                        mode: FileMode.Open,
                        access: FileAccess.Read)) {
                    md5.ComputeHash(fs);
                }

                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < md5.Hash.Length; i++) {
                    sb.Append(md5.Hash[i].ToString("x2"));
                }

                return sb.ToString();
            }
        }
#endregion


        private static MessageBoxResult ShowMessageBox(string messageBoxText, string caption, MessageBoxButton button, MessageBoxImage icon) => MessageBox.Show(mainWindow, messageBoxText, caption, button, icon);

    }
}
