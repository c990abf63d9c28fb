/*
 * Static helpers for string checks, hashing, Unix time, DES encryption, files and setting labels.
 * WriteConfigFile and ReadConfigFile form a pair: each entry is stored as one DES-encrypted Base64
 * line under DataBase.Key, and each non-empty line is decrypted on read, so both sides depend on
 * that key and on the shared fixed IV. The log helpers open a cluster's Master and Caves
 * server_log.txt files with shared access, so they can read while the files are still being
 * written. Two switch tables convert between Chinese setting labels and their config values in
 * both directions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;

namespace Common
{
    public static class Utils
    {
        /// <summary>
        /// Returns true only for a non-empty string made entirely of characters that char.IsDigit
        /// accepts, so a sign or a decimal point fails: "123" is true, while "-1", "1.0" and "" are
        /// false.
        /// </summary>
        public static bool IsNumber(string _string)
        {
            if (string.IsNullOrEmpty(_string))
            {
                return false;
            }
            foreach (char c in _string)
            {
                if (!char.IsDigit(c))
                {
                    return false;
                }
            }
            return true;
        }

        public static bool IsNumeric(string value)
        {
            // The lookahead requires a digit, either first or right after a single dot, so a lone
            // "." or "+" is rejected while ".5", "5." and "-3.25" match; a null value makes
            // Regex.IsMatch throw.
            return Regex.IsMatch(value, @"^[+-]?(?=[.]?\d)\d*[.]?\d*$");
        }

        public static bool IsInt(string value)
        {
            // Accepts an optional sign followed by one or more digits; there is no range check, so
            // an eleven-digit string passes even though it would not fit in an int.
            return Regex.IsMatch(value, @"^[+-]?\d+$");
        }

        public static bool IsUnsign(string value)
        {
            // Same pattern as IsNumeric without the sign, so "-1" fails while "0.5" and ".5" pass.
            return Regex.IsMatch(value, @"^(?=[.]?\d)\d*[.]?\d*$");
        }

        public static bool isTel(string strInput)
        {
            // The pattern is not anchored, so a match anywhere counts: "tel:010-12345678 ext" is
            // true, and so is any longer digit run that contains 3 digits, a hyphen and 8 digits,
            // or 4 digits, a hyphen and 7 digits.
            return Regex.IsMatch(strInput, @"\d{3}-\d{8}|\d{4}-\d{7}");
        }

        public static bool IsNullOrEmpty(string _string)
        {
            // True for null, "" and whitespace-only strings such as "  \t".
            if (string.IsNullOrEmpty(_string) || string.IsNullOrWhiteSpace(_string))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// A call whose argument has a static type other than string or object binds here, because
        /// the non-generic overloads win only on an exact match; for a value type, data == null is
        /// false, so a boxed int or DateTime always gives false.
        /// </summary>
        public static bool IsNullOrEmpty<T>(T data)
        {
            if (data == null)
            {
                return true;
            }
            if (data.GetType() == typeof(string))
            {
                // Strings count as empty once trimmed, matching the string overload.
                if (string.IsNullOrEmpty(data.ToString().Trim()))
                {
                    return true;
                }
            }
            // A database null (DBNull) counts as empty, so a cell read from a data row can be
            // tested directly.
            if (data.GetType() == typeof(DBNull))
            {
                return true;
            }
            return false;
        }

        public static bool IsNullOrEmpty(object data)
        {
            if (data == null)
            {
                return true;
            }
            // Same checks as the generic overload, for arguments typed as object.
            if (data.GetType() == typeof(string))
            {
                if (string.IsNullOrEmpty(data.ToString().Trim()))
                {
                    return true;
                }
            }
            if (data.GetType() == typeof(DBNull))
            {
                return true;
            }
            return false;
        }

        public static string GetMD5(string _string)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            // Hashes the UTF-8 bytes of the text, so the same text always gives the same digest; a
            // null input throws here.
            byte[] inputBytes = Encoding.UTF8.GetBytes(_string);
            byte[] hashBytes = md5.ComputeHash(inputBytes);
            StringBuilder sb = new StringBuilder();
            foreach (byte b in hashBytes)
            {
                // Each of the 16 hash bytes becomes two lowercase hex digits, giving a
                // 32-character result.
                sb.Append(b.ToString("x2"));
            }
            return sb.ToString();
        }

        public static DateTime UnixTimestampToDateTime(string timeStamp)
        {
            // Treats midnight on the epoch day as UTC and shifts it to local time, so the result
            // is a local DateTime.
            DateTime epoch = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Appending seven zeros multiplies the seconds by 10,000,000 ticks per second: "90"
            // becomes 900000000 ticks, which is 90 seconds; a fractional or non-numeric input
            // makes long.Parse throw.
            long ticks = long.Parse(timeStamp + "0000000");
            TimeSpan sinceEpoch = new TimeSpan(ticks);
            return epoch.Add(sinceEpoch);
        }

        public static int DateTimeToUnixTimestamp(DateTime time)
        {
            DateTime epoch = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            // Uses the same local epoch as UnixTimestampToDateTime, so the two convert back and
            // forth; the cast truncates fractional seconds toward zero.
            return (int)(time - epoch).TotalSeconds;
        }

        public static string DesEncrypt(string inputString, string encryptKey)
        {
            byte[] keyByte = null;
            byte[] ivByte = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90, 0xAB, 0xCD, 0xEF };
            try
            {
                // Short keys are padded with '0' up to 8 characters, and longer ones are cut to 8:
                // "abc" becomes "abc00000" and "secretkey1" becomes "secretke". Eight ASCII
                // characters make the 8-byte DES key.
                if (encryptKey.Length < 8)
                {
                    do { encryptKey = encryptKey + "0"; } while (encryptKey.Length < 8);
                }
                keyByte = System.Text.Encoding.UTF8.GetBytes(encryptKey.Substring(0, 8));
                System.Security.Cryptography.DESCryptoServiceProvider objDESCryptoProvider = new System.Security.Cryptography.DESCryptoServiceProvider();
                byte[] bytIn = System.Text.Encoding.UTF8.GetBytes(inputString);
                System.IO.MemoryStream objMemoryStream = new System.IO.MemoryStream();
                // Uses the provider's default mode and padding with the fixed IV; DesDecrypt uses
                // the same IV bytes and the same key rule, so it can reverse the result.
                System.Security.Cryptography.CryptoStream objCryptoStream = new System.Security.Cryptography.CryptoStream(objMemoryStream, objDESCryptoProvider.CreateEncryptor(keyByte, ivByte), System.Security.Cryptography.CryptoStreamMode.Write);
                objCryptoStream.Write(bytIn, 0, bytIn.Length);
                // FlushFinalBlock writes the padded last block; the memory stream is read only
                // after this, so the output is complete.
                objCryptoStream.FlushFinalBlock();
                return Convert.ToBase64String(objMemoryStream.ToArray());
            }
            catch
            {
                // Any failure, such as a null key or a key whose 8 characters encode to more than
                // 8 UTF-8 bytes, gives null rather than an exception.
                return null;
            }
        }

        public static string DesDecrypt(string inputString, string decryptKey)
        {
            byte[] keyByte = null;
            byte[] ivByte = new byte[] { 0x12, 0x34, 0x56, 0x78, 0x90,
                    0xAB, 0xCD, 0xEF };
            // This length read sits outside the try, so a null input throws instead of returning
            // null; the array is then replaced by the Base64-decoded bytes.
            byte[] bytIn = new byte[inputString.Length];
            try
            {
                if (decryptKey.Length < 8)
                {
                    do { decryptKey = decryptKey + "0"; } while (decryptKey.Length < 8);
                }
                keyByte = System.Text.Encoding.UTF8.GetBytes(decryptKey.Substring(0, 8));
                System.Security.Cryptography.DESCryptoServiceProvider objDESCryptoProvider = new System.Security.Cryptography.DESCryptoServiceProvider();
                // Text that is not valid Base64 throws FormatException here, and the catch turns
                // it into null.
                bytIn = Convert.FromBase64String(inputString);
                System.IO.MemoryStream objMemoryStream = new System.IO.MemoryStream();
                System.Security.Cryptography.CryptoStream objCryptoStream = new System.Security.Cryptography.CryptoStream(objMemoryStream, objDESCryptoProvider.CreateDecryptor(keyByte, ivByte), System.Security.Cryptography.CryptoStreamMode.Write);
                objCryptoStream.Write(bytIn, 0, bytIn.Length);
                // With the wrong key or IV, padding removal here usually fails and the result is
                // null.
                objCryptoStream.FlushFinalBlock();
                System.Text.Encoding objEncoding = new System.Text.UTF8Encoding();
                return objEncoding.GetString(objMemoryStream.ToArray());
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// 判断开始字符串(自动去除前后空格)
        /// </summary>
        /// <param name="text">需要判断的字符串</param>
        /// <param name="judgestr">用于判断的字符串</param>
        public static bool JudgeString(string text, string judgestr)
        {
            // Only text is trimmed; judgestr is compared exactly and case-sensitively, so an empty
            // judgestr always matches and a null argument throws.
            text = text.Trim();
            if (text.Length >= judgestr.Length)
            {
                if (text.Substring(0, judgestr.Length).Equals(judgestr))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 写入文件
        /// </summary>
        public static void WriteFile(string path, string content)
        {
            // FileMode.Create truncates an existing file, so the content replaces the old contents
            // rather than adding to them.
            FileStream fs = new FileStream(path, FileMode.Create);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(content);
            sw.Flush();
            // Closing the writer also closes the underlying stream; the later fs.Close() has no
            // further effect.
            sw.Close();
            fs.Close();
        }
        /// <summary>
        /// 写入配置文件
        /// </summary>
        public static void WriteConfigFile(string path, string content)
        {
            // The second argument opens the file for appending, so each call adds one line after
            // the existing entries.
            StreamWriter sw = new StreamWriter(path, true);
            // Base64 output has no line breaks, so each entry stays on one line; if encryption
            // fails, WriteLine(null) writes an empty line, which ReadConfigFile skips.
            sw.WriteLine(DesEncrypt(content, DataBase.Key));
            sw.Flush();
            sw.Close();
        }

        /// <summary>
        /// 读取配置文件
        /// </summary>
        public static List<string> ReadConfigFile(string path)
        {
            // The false argument turns off byte-order-mark detection, so the file is read with the
            // reader's default UTF-8 encoding.
            StreamReader sr = new StreamReader(path, false);
            string line;
            List<string> list = new List<string>();
            while ((line = sr.ReadLine()) != null)
            {
                // Only completely empty lines are skipped; a line that fails to decrypt still adds
                // a null entry, so the list keeps the file order with null placeholders.
                if (!"".Equals(line))
                {
                    list.Add(DesDecrypt(line, DataBase.Key));
                }
            }
            sr.Close();
            return list;
        }

        public static string GetUTF8(string unicodeString)
        {
            // Encoding to UTF-8 and back returns the same text for well-formed strings, while an
            // unpaired surrogate is replaced with U+FFFD.
            UTF8Encoding utf8 = new UTF8Encoding();
            Byte[] encodedBytes = utf8.GetBytes(unicodeString);
            return utf8.GetString(encodedBytes);
        }

        /// <summary>
        /// Shared by all callers and used only inside the lock below, so Random is never called
        /// from two threads at once.
        /// </summary>
        private static readonly Random random = new Random();

        private static readonly object   locker = new Object();
        private static Int32 sn = 0;  // serial number
        public static string GetUniqueNumber()
        {
            lock (locker)
            {
                // The counter runs 1 to 999 and then wraps to 0, so 1000 calls in a row give 1000
                // different three-digit suffixes.
                if (sn == 999)
                    sn = 0;
                else
                    ++sn;

                Int32 timestamp = DateTimeToUnixTimestamp(DateTime.Now);
                // The result joins the Unix seconds, the counter padded to three digits and a
                // random number from 100 to 998, which always has three digits: a 10-digit
                // timestamp gives 10 + 3 + 3 = 16 characters.
                return timestamp.ToString() +
                       sn.ToString().PadLeft(3, '0') +
                       random.Next(100, 999);
            }
        }

        /// <summary>
        /// 获取服务器启动状态
        /// </summary>
        public static string IsStartSuccess(string clusterPath, bool IsUsedCaves)
        {
            string line;
            // Stays "loading" until a marker line is found; because each matching line overwrites
            // the status, the last marker in the log decides the result.
            string status = "loading";
            if (!IsUsedCaves)
            {
                string masterPath = clusterPath + "\\Master\\server_log.txt";
                // FileShare.ReadWrite lets the file be read while the server still has it open for
                // writing; FileMode.Open throws if the log does not exist yet.
                FileStream fileStream = new FileStream(masterPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                StreamReader streamReader = new StreamReader(fileStream);
                while ((line = streamReader.ReadLine()) != null)
                {
                    // Without caves, only the Master log is checked: a log with "Validating
                    // portal" followed later by "Account Failed" gives "fail", and the reverse
                    // order gives "success".
                    if (line.Contains("Validating portal"))
                    {
                        status = "success";
                    }
                    if (line.Contains("Account Failed"))
                    {
                        status = "fail";
                    }
                }
                streamReader.Close();
            }
            else
            {
                string masterPath = clusterPath + "\\Master\\server_log.txt";
                string cavesPath = clusterPath + "\\Caves\\server_log.txt";

                string masterStatus = "loading";
                string cavesStatus = "loading";
                FileStream fileStream1 = new FileStream(masterPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                StreamReader streamReader1 = new StreamReader(fileStream1);
                while ((line = streamReader1.ReadLine()) != null)
                {
                    // With caves, each shard uses the "is now connected" marker for success and
                    // any of three failure phrases, again with the last match winning.
                    if (line.Contains("is now connected"))
                    {
                        masterStatus = "success";
                    }
                    if (line.Contains("Account Failed") || line.Contains("Server failed to start") || line.Contains("Shutting down"))
                    {
                        masterStatus = "fail";
                    }
                }
                streamReader1.Close();

                FileStream fileStream2 = new FileStream(cavesPath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
                StreamReader streamReader2 = new StreamReader(fileStream2);
                while ((line = streamReader2.ReadLine()) != null)
                {
                    if (line.Contains("is now connected"))
                    {
                        cavesStatus = "success";
                    }
                    if (line.Contains("Account Failed") || line.Contains("Server failed to start") || line.Contains("Shutting down"))
                    {
                        cavesStatus = "fail";
                    }
                }
                streamReader2.Close();
                // Success needs both shards to report success; the fail check runs afterwards, so
                // one failed shard gives "fail" even if the other succeeded, and any other mix
                // stays "loading".
                if (masterStatus.Equals("success") && cavesStatus.Equals("success"))
                {
                    status = "success";
                }
                if (masterStatus.Equals("fail") || cavesStatus.Equals("fail"))
                {
                    status = "fail";
                }
            }
            return status;
        }

        /// <summary>
        /// 获取服务器log
        /// </summary>
        public static List<string> GetServerLog(string clusterPath, string worldName, int startLine)
        {
            // The path is joined with backslashes, so worldName selects the shard folder, such as
            // Master or Caves.
            string filePath = clusterPath + "\\" + worldName + "\\server_log.txt";
            List<string> list = new List<string>();
            string line;
            int lineIndex = 0;
            FileStream fileStream = new FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite);
            StreamReader streamReader = new StreamReader(fileStream);
            while ((line = streamReader.ReadLine()) != null)
            {
                // startLine is a zero-based line index: 0 or a negative value returns the whole
                // log, and a value past the end returns an empty list. Passing the number of lines
                // already read returns only the lines added since then.
                if (lineIndex >= startLine)
                {
                    list.Add(line);
                }
                lineIndex++;
            }
            streamReader.Close();
            return list;
        }

        /// <summary>
        /// 获取等号右边的字符串
        /// </summary>
        public static string GetStringValue(string content, bool IsRemoveQuote)
        {
            int equalsCount = 0;
            string value = "";
            string unquoted = "";
            for (int i = 0; i < content.Length; i++)
            {
                // Every character after the first '=' is kept, including later '=' signs: "key =
                // a=b" gives " a=b", which is trimmed to "a=b". Text with no '=' gives "".
                if (equalsCount > 0)
                {
                    value += content[i];
                }
                if (content[i] == '=')
                {
                    equalsCount++;
                }
            }
            /**
             * 去除字符串前后的双引号和单引号
             */
            if (IsRemoveQuote)
            {
                unquoted = value.Trim();
                // Double quotes are removed first and single quotes second, so "\"'x'\"" becomes
                // x; a quote is removed only when it appears at both ends and the string has at
                // least two characters.
                if (unquoted.Length >= 2 && "\"".Equals(unquoted.Substring(0, 1)) && "\"".Equals(unquoted.Substring(unquoted.Length - 1, 1)))
                {
                    unquoted = unquoted.Substring(1, unquoted.Length - 2).Trim();
                }
                if (unquoted.Length >= 2 && "'".Equals(unquoted.Substring(0, 1)) && "'".Equals(unquoted.Substring(unquoted.Length - 1, 1)))
                {
                    return unquoted.Substring(1, unquoted.Length - 2).Trim();
                }
                return unquoted;
            }
            // Without quote removal, the value is only trimmed, so surrounding quotes remain.
            return value.Trim();
        }

        /// <summary>
        /// 获取项目的内部值
        /// </summary>
        public static string GetValueFromItem(string item)
        {
            // An unknown label returns null. Labels in parentheses are separate keys from the bare
            // ones, so "无" gives "never" while "(无)" gives "none".
            switch (item)
            {
                case "默认":
                    return "default";
                case "无":
                    return "never";
                case "较少":
                    return "rare";
                case "较多":
                    return "often";
                case "大量":
                    return "always";
                case "洞穴":
                    return "caves";
                case "黑夜":
                    return "darkness";
                case "额外":
                    return "plus";
                case "巨大":
                    return "huge";
                case "中":
                    return "medium";
                case "小":
                    return "small";
                case "长季节":
                    return "longseason";
                case "无季节":
                    return "noseason";
                case "短季节":
                    return "shortseason";
                case "很长季":
                    return "verylongseason";
                case "很短季":
                    return "veryshortseason";
                case "春秋":
                    return "autumnorspring";
                case "春季":
                    return "spring";
                case "夏季":
                    return "summer";
                case "冬季":
                    return "winter";
                case "夏冬":
                    return "winterorsummer";
                case "长白昼":
                    return "longday";
                case "长黄昏":
                    return "longdusk";
                case "长夜晚":
                    return "longnight";
                case "没白昼":
                    return "noday";
                case "没黄昏":
                    return "nodusk";
                case "没夜晚":
                    return "nonight";
                case "只白昼":
                    return "onlyday";
                case "只黄昏":
                    return "onlydusk";
                case "只夜晚":
                    return "onlynight";
                case "快":
                    return "fast";
                case "慢":
                    return "slow";
                case "很快":
                    return "veryfast";
                case "很慢":
                    return "veryslow";
                case "经典":
                    return "classic";
                case "高随机":
                    return "highly random";
                case "长":
                    return "long";
                case "(无)":
                    return "none";
                case "短":
                    return "short";
                case "(少)":
                    return "few";
                case "(较多)":
                    return "many";
                case "(大量)":
                    return "max";
                case "少岔路":
                    return "least";
                case "多岔路":
                    return "most";
                case "随机":
                    return "random";
                case "洞默认":
                    return "cave_default";
                case "交际":
                    return "social";
                case "合作":
                    return "cooperative";
                case "竞争":
                    return "competitive";
                case "疯狂":
                    return "madness";
                case "生存":
                    return "survival";
                case "荒野":
                    return "wilderness";
                case "无尽":
                    return "endless";
                default:
                    return null;
            }
        }

        /// <summary>
        /// 从值获取项目
        /// </summary>
        public static string GetItemFromValue(string value)
        {
            // This is the exact inverse of GetValueFromItem, with the same pairs, so converting a
            // label to its value and back gives the original label; an unknown value returns null.
            switch (value)
            {
                case "default":
                    return "默认";
                case "never":
                    return "无";
                case "rare":
                    return "较少";
                case "often":
                    return "较多";
                case "always":
                    return "大量";
                case "caves":
                    return "洞穴";
                case "darkness":
                    return "黑夜";
                case "plus":
                    return "额外";
                case "huge":
                    return "巨大";
                case "medium":
                    return "中";
                case "small":
                    return "小";
                case "longseason":
                    return "长季节";
                case "noseason":
                    return "无季节";
                case "shortseason":
                    return "短季节";
                case "verylongseason":
                    return "很长季";
                case "veryshortseason":
                    return "很短季";
                case "autumnorspring":
                    return "春秋";
                case "spring":
                    return "春季";
                case "summer":
                    return "夏季";
                case "winter":
                    return "冬季";
                case "winterorsummer":
                    return "夏冬";
                case "longday":
                    return "长白昼";
                case "longdusk":
                    return "长黄昏";
                case "longnight":
                    return "长夜晚";
                case "noday":
                    return "没白昼";
                case "nodusk":
                    return "没黄昏";
                case "nonight":
                    return "没夜晚";
                case "onlyday":
                    return "只白昼";
                case "onlydusk":
                    return "只黄昏";
                case "onlynight":
                    return "只夜晚";
                case "fast":
                    return "快";
                case "slow":
                    return "慢";
                case "veryfast":
                    return "很快";
                case "veryslow":
                    return "很慢";
                case "classic":
                    return "经典";
                case "highly random":
                    return "高随机";
                case "long":
                    return "长";
                case "none":
                    return "(无)";
                case "short":
                    return "短";
                case "few":
                    return "(少)";
                case "many":
                    return "(较多)";
                case "max":
                    return "(大量)";
                case "least":
                    return "少岔路";
                case "most":
                    return "多岔路";
                case "random":
                    return "随机";
                case "cave_default":
                    return "洞默认";
                case "social":
                    return "交际";
                case "cooperative":
                    return "合作";
                case "competitive":
                    return "竞争";
                case "madness":
                    return "疯狂";
                case "survival":
                    return "生存";
                case "wilderness":
                    return "荒野";
                case "endless":
                    return "无尽";
                default:
                    return null;
            }
        }
    }
}
