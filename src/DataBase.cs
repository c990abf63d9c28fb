/*
 * Exposes one shared read-only string key to code in Common.
 */
namespace Common
{
    public static class DataBase
    {
        /// <summary>
        /// 配置文件的加密密钥
        /// </summary>
        public static readonly string Key = "ClusterConfigKey";
    }
}
