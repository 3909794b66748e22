/*
 * Manages a license stored on disk that turns feature permissions on and off. The constructor
 * builds the permission list and reads the processor ID and board serial through WMI to form a
 * machine identifier. It then loads the stored authorization code, followed by the first license
 * file that validates. CheckLic joins the license fields, the machine identifier, the active
 * permission mnemonics and a seeded pseudo-random suffix, and verifies the result against the
 * authorization code. The display properties depend on that check, while the permission flags are
 * set from a loaded file. WriteRqFile either writes a request file or uploads the request and
 * passes the reply to Commit, which validates and stores it.
 */
using System;
using System.Linq;
using System.Text;
using DBUtil;
using dorvatra.common;
using dorvatra.Properties;
using System.IO;
using System.Net;
using System.Management;
using System.Collections.ObjectModel;
using System.Windows;
using System.Text.RegularExpressions;
using System.Security.Cryptography;

namespace dorvatra.models
{
    public class LicenseInfo
    {
        /// <summary>
        /// Per-user folder ending in a backslash, so file names such as "RegInfo.key" can be
        /// appended directly.
        /// </summary>
        string LicPath;
        string AuthUrl;
        /// <summary>
        /// Authorization code checked by CheckLic; it is loaded from RegInfo.key, replaced by the
        /// server reply in WriteRqFile, and restored from the key file when Commit fails.
        /// </summary>
        string AuthCode;
        /// <summary>
        /// Processor ID followed by board serial, set once in the constructor and never read from
        /// license files.
        /// </summary>
        string SysId;
        /// <summary>
        /// Computed in the constructor; CheckLic and WriteRqFile recompute the same value from
        /// SysId instead of reading this field.
        /// </summary>
        string RandomPart;
        public string SerNum { get; set; }
        public string LicOwner { get; set; }
        public string Email { get; set; }
        public string Phone { get; set; }
        public DateTime Dt { get; set; }
        public DateTime Dt2 { get; set; }
        public ObservableCollection<Permission> PermList { get; set; } //список разрешений, используемых для ограничения функциональности лицензии
        /// <summary>
        /// Shows the expiry date only while the license fully validates, and an empty string
        /// otherwise, so an unverified file's date is never displayed.
        /// </summary>
        public string Dt2D {
            get
            {
                if (CheckLic(true))
                {
                    return Dt2.ToString( "dd.MM.yyyy");
                }
                else
                {
                    return "";
                }
            }
        }
        public string SerNumD
        {
            get
            {
                if (CheckLic(true))
                {
                    return SerNum;
                }
                else
                {
                    return "";
                }
            }
        }
        public string LicOwnerD
        {
            get
            {
                if (CheckLic(true))
                {
                    return LicOwner;
                }
                else
                {
                    return "";
                }
            }
        }

        public string AuthCodeR
        {
            get
            {
                return AuthCode;
            }
            set
            {
                // An empty string is ignored and leaves the current code in place.
                if (value != "")
                {
                    AuthCode = value;
                }
            }
        }

        public Visibility RegVis //Функция показывает/скрывает кнопку Регистрации
        {
            get
            {
                // Collapsed once the license is valid, so the registration button only appears
                // when CheckLic fails.
                if (CheckLic(true))
                {
                    return System.Windows.Visibility.Collapsed;
                }
                else
                {
                    return System.Windows.Visibility.Visible;
                }
            }
        }

        public bool IsLiqActive //Функция возвращает, активно ли разрешение PRM_LIQ
        {
            get
            {
                return CheckPermission("PRM_LIQ");
            }
        }
        public bool IsPileActive //Функция возвращает, активно ли разрешение PRM_PILE
        {
            get
            {
                return CheckPermission("PRM_PILE");
            }
        }
        public bool IsFndActive //Функция возвращает, активно ли разрешение "Фундамент"
        {
            get
            {
                return CheckPermission("PRM_FND");
            }
        }
        public bool IsSttlActive //Функция возвращает, активно ли разрешение "Осадка"
        {
            get
            {
                return CheckPermission("PRM_STTL");
            }
        }
        public bool IsFrozenActive //Функция возвращает, активно ли разрешение PRM_FROZEN
        {
            get
            {
                return CheckPermission("PRM_FROZEN");
            }
        }
        public bool Is3dActive //Функция возвращает, активно ли какое-либо разрешение 3D модулей
        {
            get
            {
                // True when either 3D permission is active.
                return Is3digmActive || Is3dgtmActive;
            }
        }
        public bool Is3digmActive //Функция возвращает, активно ли разрешение "3D-ИГМ"
        {
            get
            {
                return CheckPermission("PRM_3DIGM");
            }
        }
        public bool Is3dgtmActive //Функция возвращает, активно ли разрешение "3D-ГТМ"
        {
            get
            {
                return CheckPermission("PRM_3DGTM");
            }
        }
        public bool IsEqActive //Функция возвращает, активно ли разрешение "Ур-ия динамики"
        {
            get
            {
                return CheckPermission("PRM_EQ");
            }
        }

        //Функция открывает выбранный файл лицензии
        void OpenFile(string fn)
        {
            StreamReader f = new StreamReader(fn);
            string line = "";
            int linenum = 1;
            // The loop ends after ReadLine returns null at end of file.
            while (line != null)
            {
                line = f.ReadLine();
                if(linenum == 1 )
                {
                    SerNum = line;
                }
                if (linenum == 2)
                {
                    LicOwner = line;
                }
                if (linenum == 3)
                {
                    Email = line;
                }
                if (linenum == 4)
                {
                    Phone = line;
                }


                if (linenum == 6)
                {
                    DateTime dtTemp = DateTime.Now;
                    // When parsing fails, TryParseExact overwrites dtTemp with DateTime.MinValue,
                    // so the DateTime.Now default never survives.
                    DateTime.TryParseExact(line, "dd.MM.yyyy", null, System.Globalization.DateTimeStyles.None, out dtTemp);
                    Dt = dtTemp;
                }

                if (linenum == 7)
                {
                    DateTime dtTemp = DateTime.Now;
                    DateTime.TryParseExact(line, "dd.MM.yyyy", null, System.Globalization.DateTimeStyles.None, out dtTemp);
                    Dt2 = dtTemp;
                }
                if (linenum == 8)
                {
                    SetPerms(line); //Устанавливается список разрешений
                }
                linenum++;
            }
            f.Close();
        }
        //Функция открывает первый найденный файл лицензии в папке ApplicationData пользователя
        public void OpenOneFile()
        {
            
            // Loads files in the order Directory.GetFiles returns them and stops at the first one
            // that passes CheckLic with the expiry check. If none pass, the fields keep the values
            // of the last file opened.
            string[] files = Directory.GetFiles(LicPath, "*.lic");
            foreach (string file in files)
            {
                OpenFile(file);
                if (CheckLic())
                {
                    return;
                }
            }
        }
        //Функция открывает файл ключа (RegInfo.key), если он есть
        void OpenKeyFile()
        {
            // File.WriteAllLines in Commit adds a line break after the code, and Trim removes it
            // so the comparison in CheckLic sees the bare code.
            if (File.Exists(LicPath+"RegInfo.key"))
            {
                AuthCode = File.ReadAllText(LicPath + "RegInfo.key").Trim();
            }
            else
            {
                AuthCode = "";
            }
        }

        public LicenseInfo(string pAuthUrl)
        {
            AuthUrl = pAuthUrl;
            LicPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\JalrovanField\\";
            // The list has to exist before OpenOneFile runs, because SetPerms and GetPermListStr
            // iterate over it.
            PermList = new ObservableCollection<Permission>();
            //Заполняется перечень разрешений:
            string[] lst = { "PRM_MAIN", "PRM_LIQ","PRM_PILE","PRM_FND", "PRM_STTL","PRM_3DIGM","PRM_3DGTM", "PRM_EQ", "PRM_FROZEN" };
            foreach (string mnemo in lst)
            {
                // Every permission starts inactive. Only SetPerms, SetPermission and WriteRqFile
                // change the flags.
                PermList.Add(new Permission { Name = App.Dict.GetValue(mnemo).ToString(), Mnemo = mnemo, IsActive = false });
            }
            try
            {
                SYSTEM_Logging.TraceLog("Before CPUID");
                // SysId must be set before OpenOneFile, because CheckLic includes it in the signed
                // data. A failure here is logged and loading continues.
                SysId = GetCPUId() + GetMBId();
                SYSTEM_Logging.TraceLog("After CPUID");
                RandomPart = GetRandomPart(StringToInt(SysId));
                SYSTEM_Logging.TraceLog("After RandomPart");
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message.ToString());
            }
            // The key is loaded before the license files so that CheckLic inside OpenOneFile can
            // recognise a valid file.
            OpenKeyFile();
            OpenOneFile();
        }

        //Функция устанавливает список разрешений (pPerms) (перечисленных в строке с разделителями между ними)
        void SetPerms(string pPerms)
        {
            foreach (var prm in PermList)
            {
                // Uses a substring test, so any separator works. For "PRM_MAIN,PRM_EQ", only those
                // two flags become true and every other flag is cleared.
                prm.IsActive = pPerms.Contains(prm.Mnemo);
            }
        }

        //Функция проверяет наличие разрешения pMnemo, и, если оно активно - возвращает истину
        bool CheckPermission(string pMnemo)
        {
            bool isPermActive = false;
            // An unknown mnemonic counts as inactive and does not throw.
            var curPerm = PermList.FirstOrDefault(x => x.Mnemo == pMnemo);
            if (curPerm != null)
            {
                isPermActive = curPerm.IsActive;
            }
            return isPermActive;
        }

        //Функция устанавливает активность разрешения pMnemo в значение pIsActive
        void SetPermission(string pMnemo, bool pIsActive)
        {
            var curPerm = PermList.FirstOrDefault(x => x.Mnemo == pMnemo);
            if (curPerm != null)
            {
                curPerm.IsActive = pIsActive;
            }
        }

        public Visibility isMenuVisible
        {
            get
            {
                // Uses the default expiry check, so the menu is hidden once Dt2 has passed.
                if(CheckLic() )
                    return Visibility.Visible;
                else
                {
                    return Visibility.Collapsed;
                }
            }
        }

        int StringToInt(string s)
        {
            // Adds the character codes, so the result ignores order. For example, "AB" and "BA"
            // both give 65 + 66 = 131.
            int ret = 0;
            for (int i = 0; i < s.Length; i++)
            {
                ret += s[i];
            }
            return ret;
        }
        //Функция выдает серийный номер процессора
        string GetCPUId()
        {
            
            string cpuInfo = "NOTAVAILABLE";
            try
            {
                ManagementObjectCollection moCollection = null;
                ManagementObjectSearcher mSearcher_Processor = new ManagementObjectSearcher("Select * From Win32_processor");
                moCollection = mSearcher_Processor.Get();
                // If WMI returns several processors, the last one's ID is kept. When there are no
                // rows or an exception occurs, the result is "NOTAVAILABLE".
                foreach (ManagementObject mo in moCollection)
                {
                    cpuInfo = mo["ProcessorID"].ToString();
                }
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message.ToString());
            }
            return cpuInfo;

        }

        //Функция выдает серийный номер системной платы
        string GetMBId()
        {
            string mbInfo = "NOTAVAILABLE";
            try
            {
                ManagementObjectSearcher mbs = new ManagementObjectSearcher("SELECT * FROM Win32_BaseBoard");
                ManagementObjectCollection mbsList = mbs.Get();

                foreach (ManagementObject mo in mbsList)
                {
                    mbInfo = (string)mo["SerialNumber"];
                }
            }
            catch (Exception e)
            {
                SYSTEM_Logging.ErrorLog(e.Message.ToString());
            }
            return mbInfo;
        }

        //Функция возвращает строку из 24 чисел псевдослучайного ряда, который основывается на переданном ей числе.
        //Функцию следует использовать синхронно для формирования запроса, и для подтверждения адекватности ответа!
        //Функция необходима, когда следует трудно подделать отсылаемую серверу лицензии информацию (т.е. при высоких требованиях к безопасности)
        string GetRandomPart(int idx)
        {
            var ret = "";
            // A fixed seed makes the sequence repeat for the same SysId. This lets CheckLic
            // rebuild exactly the suffix that WriteRqFile sent.
            Random rnd = new Random(546734589 + idx);
            Random rnd1 = new Random(rnd.Next());
            // Appends 24 non-negative integers with no separator, so the length of the string
            // varies with the values drawn.
            for (int i = 0; i < 24; i++)
            {
                ret += rnd1.Next().ToString();
            }
            return ret;
        }

        public bool CheckLic(bool pmustCheckDate=true)
        {
            bool ret =false;
            UTF8Encoding utf8 = new UTF8Encoding();
            // Three conditions must all hold: the code is non-empty, the signature verifies, and
            // the license has not expired unless pmustCheckDate is false. The concatenation order
            // must match the upload payload in WriteRqFile with the line breaks removed.
            if (
                (AuthCode != "")
                && dorvatra.common.CryptoUtils.VerifyData(utf8.GetBytes(
                       SerNum +
                       LicOwner +
                       Email +
                       Phone +
                       SysId +
                       Dt.ToString("dd.MM.yyyy") +
                       Dt2.ToString("dd.MM.yyyy") +
                       GetPermListStr() +
                       GetRandomPart(StringToInt(SysId))
                    ), AuthCode)
                && ((DateTime.Now < Dt2) || (!pmustCheckDate))
                )
            {
                ret = true;
            }
            return ret;
        }

        /// <summary>
        /// Produces the lowercase hex MD5 digest of the UTF-8 bytes, which is 32 characters for the
        /// 16 hash bytes.
        /// </summary>
        static string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }

        // Verify a hash against a string.
        static bool VerifyMd5Hash(MD5 md5Hash, string input, string hash)
        {
            // Hash the input.
            string hashOfInput = GetMd5Hash(md5Hash, input);

            // Create a StringComparer an compare the hashes.
            StringComparer comparer = StringComparer.OrdinalIgnoreCase;

            // The comparison ignores case, so an uppercase hex digest also matches.
            if (0 == comparer.Compare(hashOfInput, hash))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        //Функция формирует и возвращает строку списка разрешений
        public string GetPermListStr()
        {
            string PermListStr = "";
            // Mnemonics follow PermList order rather than file order, so the string is canonical.
            // For example, active PRM_MAIN and PRM_EQ give "PRM_MAIN,PRM_EQ", and no active flags
            // give "".
            foreach (var prm in PermList)
            {
                if (prm.IsActive)
                {
                    if (PermListStr == "")
                    {
                        PermListStr = prm.Mnemo;
                    }
                    else
                    {
                        PermListStr += "," + prm.Mnemo;
                    }
                }
            }
            return PermListStr;
        }

        public bool CheckFields()
        {
            // Reads the fields of the application-wide App.LicInfo instance rather than this
            // object, and treats null and empty the same way.
            if ( App.LicInfo.LicOwner == "" || App.LicInfo.Email == "" || App.LicInfo.Phone == "" ||
                  App.LicInfo.LicOwner == null || App.LicInfo.Email == null || App.LicInfo.Phone == null)
            {
                MessageBox.Show(App.Dict.GetValue("REG_REQFLDS").ToString() + "\n");
                return false;
            }
            return true;
        }

        public string UploadRequest(byte[] pData)
        {
            var address = AuthUrl;
            using (var wb = new WebClient())
            {
                wb.Headers.Add("Content-Type", "application/octet-stream");
                wb.Headers.Add("user-agent", "Jalrovan Field 1.0");
                // UploadData sends the bytes as a POST request. ASCII decoding turns bytes above
                // 127 into '?', and control and format characters are stripped before returning.
                var responce = wb.UploadData(address, pData);
                return Regex.Replace(Encoding.ASCII.GetString(responce), @"\p{C}+", string.Empty);
            }
        }
        public bool WriteRqFile(string fn, DateTime dt2, string NewSerNum)
        {
            // The main permission is always included in a request.
            if (!CheckPermission( "PRM_MAIN"))
            {
                SetPermission("PRM_MAIN", true);
            }
            // An empty file name selects online registration, which requests every permission.
            if (fn == "") //Если имя файла запроса - пустое
            {
                foreach(var prm in PermList)
                {
                    SetPermission(prm.Mnemo, true);
                }
            }
            SerNum = NewSerNum;
            // Only Dt is changed here. Dt2 is reloaded from the written file later in Commit.
            Dt = DateTime.Now;
            string[] lines = { SerNum,
                               LicOwner,
                               Email,
                               Phone,
                               SysId,
                               Dt.ToString("dd.MM.yyyy"),
                               dt2.ToString("dd.MM.yyyy"),
                               GetPermListStr()
            };
            // A local copy named after the serial is always written, so OpenOneFile can find it
            // during Commit.
            System.IO.File.WriteAllLines(LicPath + "RegInfo_" + SerNum + ".lic", lines);
            if (fn != "")
            {
                // In offline mode the request is copied to the chosen path and the method returns
                // without obtaining or checking a code.
                System.IO.File.WriteAllLines(fn, lines);
                MessageBox.Show(App.Dict.GetValue("REG_REQMADE").ToString() + "\n" + fn);
                return true;
            }
            else
            {
                UTF8Encoding myUTF8Encoding = new UTF8Encoding();
                // Matches the eight license lines with the random suffix appended, so the server
                // signs the same data CheckLic later rebuilds.
                var csvData = myUTF8Encoding.GetBytes(
                    SerNum + "\n" +
                    LicOwner + "\n" +
                    Email + "\n" +
                    Phone + "\n" +
                    SysId + "\n" +
                    Dt.ToString("dd.MM.yyyy") + "\n" +
                    dt2.ToString("dd.MM.yyyy") + "\n" +
                    GetPermListStr() + "\n" +
                    GetRandomPart(StringToInt(SysId))
                );
                // Leading and trailing '?' characters are trimmed, which removes the replacement
                // characters that ASCII decoding may have produced.
                AuthCode = UploadRequest(csvData).Trim(new Char[] { '?' }); 
                return Commit();
            }
        }
        //Функция Commit записывает (файл RegInfo.key) в локальную папку, и проверяет его корректность, и, по результатам, активирует лицензию
        public bool Commit()
        {
            // Reloading the license files first makes CheckLic verify the new code against the
            // fields as stored on disk, including the newly written file.
            OpenOneFile();
            if (CheckLic())
            {
                // The key file is only overwritten after the new code validates.
                System.IO.File.WriteAllLines(LicPath + "RegInfo.key", new string[] { AuthCode });
                MessageBox.Show(App.Dict.GetValue("REG_SUCCESS").ToString());
                return true;
            }
            var refmessage = "";
            try { 
                // The server reply is treated as Base64 UTF-8 text so its message can be shown. If
                // decoding throws, the message part is left empty.
                refmessage = "\n"+ System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(AuthCode)).TrimEnd(new Char[] { '\0' }); 
            }catch(Exception)
            {

            }
            // Restores the previously stored code and reloads the license files, so a rejected
            // code replaces neither the key file nor the active state. The new .lic file still
            // remains on disk.
            OpenKeyFile();
            OpenOneFile();
            MessageBox.Show(App.Dict.GetValue("REG_BADAUTH").ToString() + refmessage);
            return false;
        }
    }
}
