/*
 * Exercises the static Utils helpers with xUnit, each test checking sample inputs against expected
 * outputs. Every test instance works in its own temporary directory, created by the field
 * initializer and removed in Dispose, so file-based tests never share files. WriteLog plants
 * server_log.txt files under the Cluster path, which the start-status and log-reading tests then
 * pass to Utils.
 */
using System;
using System.IO;
using Common;
using Xunit;

namespace Common.Tests
{
    public class UtilsTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets a fresh GUID-named directory.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;

        /// <summary>
        /// 集群目录, 放在 dir 里: 在 Linux 上 "\\" 拼成的日志文件名落在 dir 中
        /// </summary>
        private string Cluster
        {
            get { return Path.Combine(dir, "Cluster_1"); }
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        private void WriteLog(string worldName, params string[] lines)
        {
            // Where backslash is a separator, GetDirectoryName yields the world folder; elsewhere
            // it yields dir, so CreateDirectory succeeds either way. WriteAllLines replaces the
            // file, so each call leaves only the latest lines.
            string path = Cluster + "\\" + worldName + "\\server_log.txt";
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }

        [Fact]
        public void NumericText()
        {
            // IsNumber wants digits only and rejects empty text; IsNumeric allows a sign and at
            // most one decimal point; IsInt allows a leading plus; IsUnsign accepts decimals but
            // not a minus.
            Assert.True(Utils.IsNumber("123"));
            Assert.False(Utils.IsNumber("12a"));
            Assert.False(Utils.IsNumber(""));
            Assert.True(Utils.IsNumeric("-1.5"));
            Assert.False(Utils.IsNumeric("1.2.3"));
            Assert.True(Utils.IsInt("+42"));
            Assert.False(Utils.IsInt("4.2"));
            Assert.True(Utils.IsUnsign("4.2"));
            Assert.False(Utils.IsUnsign("-1"));
        }

        [Fact]
        public void PhoneNumber()
        {
            // Accepts a 3- or 4-digit area code, a hyphen and 7 or 8 digits; a bare 5-digit number
            // fails.
            Assert.True(Utils.isTel("010-12345678"));
            Assert.True(Utils.isTel("0755-1234567"));
            Assert.False(Utils.isTel("12345"));
        }

        [Fact]
        public void Empty()
        {
            // Whitespace-only text, null and DBNull.Value all count as empty; a non-string value
            // such as 5 does not.
            Assert.True(Utils.IsNullOrEmpty("  "));
            Assert.True(Utils.IsNullOrEmpty(null));
            Assert.True(Utils.IsNullOrEmpty(DBNull.Value));
            Assert.False(Utils.IsNullOrEmpty("a"));
            Assert.False(Utils.IsNullOrEmpty(5));
        }

        [Fact]
        public void Md5()
        {
            // Expects the digest as 32 lowercase hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Utils.GetMD5("abc"));
        }

        [Fact]
        public void UnixTime()
        {
            Assert.Equal(1700000000, Utils.DateTimeToUnixTimestamp(Utils.UnixTimestampToDateTime("1700000000")));
            // Timestamps 86400 and 0 must differ by exactly one day, so any base or zone the
            // conversion applies cancels out.
            Assert.Equal(TimeSpan.FromDays(1), Utils.UnixTimestampToDateTime("86400") - Utils.UnixTimestampToDateTime("0"));
        }

        [Fact]
        public void Des()
        {
            string secret = Utils.DesEncrypt("服务器 cluster_1", "key");
            Assert.Equal("服务器 cluster_1", Utils.DesDecrypt(secret, "key"));
            // A wrong key or non-Base64 input yields null instead of throwing.
            Assert.Null(Utils.DesDecrypt(secret, "otherkey"));
            Assert.Null(Utils.DesDecrypt("not base64!", "key"));
        }

        [Fact]
        public void JudgeString()
        {
            Assert.True(Utils.JudgeString("  ServerName=abc", "ServerName"));
            Assert.False(Utils.JudgeString("ClusterName=abc", "ServerName"));
            // Fails when the text is shorter than the name; leading whitespace before the name is
            // ignored.
            Assert.False(Utils.JudgeString("Server", "ServerName"));
        }

        [Fact]
        public void WriteFileReplacesContent()
        {
            string path = Path.Combine(dir, "a.txt");
            Utils.WriteFile(path, "long content");
            Assert.Equal("long content", File.ReadAllText(path));
            // The shorter second write must leave no tail of the first content.
            Utils.WriteFile(path, "short");
            Assert.Equal("short", File.ReadAllText(path));
        }

        [Fact]
        public void ConfigFile()
        {
            string path = Path.Combine(dir, "config.txt");
            Utils.WriteConfigFile(path, "cluster_name=我的世界");
            Utils.WriteConfigFile(path, "max_players=6");
            Assert.Equal(new[] { "cluster_name=我的世界", "max_players=6" }, Utils.ReadConfigFile(path));
            // Neither key name may appear in the raw file, so entries are not stored as plain
            // text, yet ReadConfigFile returns them in write order.
            string raw = File.ReadAllText(path);
            Assert.DoesNotContain("cluster_name", raw);
            Assert.DoesNotContain("max_players", raw);
        }

        [Fact]
        public void Utf8()
        {
            Assert.Equal("洞穴 caves", Utils.GetUTF8("洞穴 caves"));
        }

        [Fact]
        public void UniqueNumber()
        {
            // Captured before the calls so the timestamp check below has a lower bound.
            int now = Utils.DateTimeToUnixTimestamp(DateTime.Now);
            string first = Utils.GetUniqueNumber();
            string second = Utils.GetUniqueNumber();
            Assert.NotEqual(first, second);
            Assert.Matches(@"^\d{16}$", first);
            // The first 10 of the 16 digits must be a Unix time within 2 seconds of now.
            Assert.InRange(int.Parse(first.Substring(0, 10)), now, now + 2);
        }

        [Fact]
        public void StartStatus()
        {
            // With false only the Master log counts: the portal line gives success, the failure
            // line fail, anything else loading.
            WriteLog("Master", "[00:00:01]: Validating portal");
            Assert.Equal("success", Utils.IsStartSuccess(Cluster, false));
            WriteLog("Master", "[00:00:01]: Account Failed");
            Assert.Equal("fail", Utils.IsStartSuccess(Cluster, false));
            WriteLog("Master", "[00:00:01]: Starting up");
            Assert.Equal("loading", Utils.IsStartSuccess(Cluster, false));

            // With true, success needs each shard's log to report the other connected.
            WriteLog("Master", "Shard Caves is now connected");
            WriteLog("Caves", "Shard Master is now connected");
            Assert.Equal("success", Utils.IsStartSuccess(Cluster, true));
            // Master still reports Caves connected, but the Caves shutdown line alone turns the
            // result to fail.
            WriteLog("Caves", "Shutting down");
            Assert.Equal("fail", Utils.IsStartSuccess(Cluster, true));
            WriteLog("Caves", "Starting up");
            Assert.Equal("loading", Utils.IsStartSuccess(Cluster, true));
        }

        [Fact]
        public void ServerLog()
        {
            WriteLog("Caves", "1", "2", "3", "4", "5");
            // Five lines with 2 skip the first two, giving "3", "4", "5".
            Assert.Equal(new[] { "3", "4", "5" }, Utils.GetServerLog(Cluster, "Caves", 2));
            // A count past the end gives an empty result rather than an error.
            Assert.Empty(Utils.GetServerLog(Cluster, "Caves", 9));
        }

        [Fact]
        public void StringValue()
        {
            Assert.Equal("My World", Utils.GetStringValue("cluster_name = \"My World\"", true));
            Assert.Equal("My World", Utils.GetStringValue("cluster_name = 'My World'", true));
            // With false the text splits at the first "=" only and is trimmed, so "a = b=c" keeps
            // "b=c".
            Assert.Equal("b=c", Utils.GetStringValue("a = b=c", false));
        }

        [Fact]
        public void WorldSettingLabels()
        {
            Assert.Equal("verylongseason", Utils.GetValueFromItem("很长季"));
            Assert.Equal("highly random", Utils.GetValueFromItem("高随机"));
            Assert.Equal("many", Utils.GetValueFromItem("(较多)"));
            Assert.Equal("很长季", Utils.GetItemFromValue("verylongseason"));
            Assert.Equal("高随机", Utils.GetItemFromValue("highly random"));
            Assert.Equal("(较多)", Utils.GetItemFromValue("many"));
            // Labels and values outside the fixed mapping give null in both directions.
            Assert.Null(Utils.GetValueFromItem("未知"));
            Assert.Null(Utils.GetItemFromValue("unknown"));
        }
    }
}
