// 替身: 非Windows系统上代替 WMI (System.Management) 的管理对象搜索器。
// 仅包含 LORMELIN.Microsoft 调用的成员; 查询时从本机 /proc 与 /sys 读取数据。
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// 管理对象搜索器: 支持 select * from 类名 [where (属性 Is Not NULL) AND (属性 &lt;&gt; '文本')]
    /// </summary>
    public class ManagementObjectSearcher
    {
        private static readonly Regex queryRegex = new Regex(@"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.+))?$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private static readonly Regex isNotNullRegex = new Regex(@"^(\w+)\s+is\s+not\s+null$", RegexOptions.IgnoreCase);

        private static readonly Regex notEqualRegex = new Regex(@"^(\w+)\s*<>\s*'([^']*)'$", RegexOptions.IgnoreCase);

        private readonly string query;

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="query">WQL查询</param>
        public ManagementObjectSearcher(string query)
        {
            this.query = query;
        }

        /// <summary>
        /// 执行查询
        /// </summary>
        /// <returns>符合条件的管理对象</returns>
        public IEnumerable<ManagementObject> Get()
        {
            // Unlike real WMI, this stub accepts only "select * from Class" with an optional where
            // clause. Its rows come from LocalMachine, not from WMI, and any other query throws
            // ManagementException.
            var match = queryRegex.Match(query ?? "");
            if (!match.Success) { throw new ManagementException("Invalid query: " + query); }
            var conditions = new List<Func<ManagementObject, bool>>();
            if (match.Groups[2].Success)
            {
                // All parentheses are stripped and the clause is split on "and", even inside
                // quoted text. Only IS NOT NULL and <> conditions are understood; the OR, = and
                // LIKE that WQL allows throw here.
                foreach (var text in Regex.Split(match.Groups[2].Value.Replace("(", "").Replace(")", ""), @"\s+and\s+", RegexOptions.IgnoreCase))
                {
                    conditions.Add(ParseCondition(text.Trim()));
                }
            }
            return LocalMachine.Get(match.Groups[1].Value).Where(mo => conditions.All(condition => condition(mo))).ToList();
        }

        private static Func<ManagementObject, bool> ParseCondition(string text)
        {
            var match = isNotNullRegex.Match(text);
            if (match.Success)
            {
                var name = match.Groups[1].Value;
                return mo => mo[name] != null;
            }
            match = notEqualRegex.Match(text);
            if (match.Success)
            {
                var name = match.Groups[1].Value;
                var value = match.Groups[2].Value;
                return mo => mo[name] != null && !string.Equals(mo[name].ToString(), value, StringComparison.OrdinalIgnoreCase);
            }
            throw new ManagementException("Invalid query condition: " + text);
        }
    }

    /// <summary>
    /// 管理对象
    /// </summary>
    public class ManagementObject
    {
        private readonly List<PropertyData> properties = new List<PropertyData>();

        internal ManagementObject(params (string name, object value)[] properties)
        {
            foreach (var (name, value) in properties)
            {
                this.properties.Add(new PropertyData(name, value));
            }
        }

        /// <summary>
        /// 属性列表
        /// </summary>
        public IEnumerable<PropertyData> Properties => properties;

        /// <summary>
        /// 属性值
        /// </summary>
        /// <param name="propertyName">属性名(不区分大小写)</param>
        /// <returns>属性值</returns>
        public object this[string propertyName] => GetPropertyValue(propertyName);

        /// <summary>
        /// 获取属性值
        /// </summary>
        /// <param name="propertyName">属性名(不区分大小写)</param>
        /// <returns>属性值; 无此属性时抛出异常</returns>
        public object GetPropertyValue(string propertyName)
        {
            var property = properties.FirstOrDefault(p => string.Equals(p.Name, propertyName, StringComparison.OrdinalIgnoreCase));
            if (property == null) { throw new ManagementException("Not found: " + propertyName); }
            return property.Value;
        }
    }

    /// <summary>
    /// 属性数据
    /// </summary>
    public class PropertyData
    {
        internal PropertyData(string name, object value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// 属性名
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// 属性值
        /// </summary>
        public object Value { get; }
    }

    /// <summary>
    /// 管理异常
    /// </summary>
    public class ManagementException : Exception
    {
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="message">信息</param>
        public ManagementException(string message) : base(message) { }
    }
}
