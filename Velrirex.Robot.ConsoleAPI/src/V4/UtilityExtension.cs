/*
 * Helpers for the upload code: JSON serialisation that drops null and default values, header
 * editing on HttpClient defaults and HttpContent, and a concurrent async Select. All four header
 * methods go through DoOperateHeader, which either appends values or replaces a header while
 * returning its previous values. SetHeaders and SetDefaultHeaders apply a whole map and sort names
 * into handled and unhandled. SetDefaultHeaders also returns a backup that can later be passed
 * back to it to restore the client's earlier defaults.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Velrirex.Robot.ConsoleAPI.V4
{
    /// <summary>
    /// 实用扩展类
    /// </summary>
    public static class Extension
    {
        /// <summary>
        /// Omits null members and members equal to their type default, so 0, false and null do not
        /// appear in the output.
        /// </summary>
        public static string SerializeObjectByIgnore(this object obj)
        {
            return JsonConvert.SerializeObject(obj, new JsonSerializerSettings()
            {
                NullValueHandling = NullValueHandling.Ignore,
                StringEscapeHandling = StringEscapeHandling.Default,
                DefaultValueHandling = DefaultValueHandling.Ignore
            });
        }
        #region 扩展方法
        /// <summary>
        /// Returns (true, previous values) when no exception occurs. Previous values are filled
        /// only when replacing a header that already existed. A null collection, a blank name or an
        /// exception gives (false, null), and success does not reflect whether
        /// TryAddWithoutValidation accepted a value.
        /// </summary>
        private static (bool, IEnumerable<string>) DoOperateHeader(HttpHeaders headers, string name, IEnumerable<string> values, bool isReplace)
        {
            if (headers == null)
            {
                return (false, null);
            }
            if (string.IsNullOrWhiteSpace(name))
            {
                return (false, null);
            }
            try
            {
                IEnumerable<string> previousValues = null;
                if (isReplace)
                {
                    // Replacing means removing every existing value before adding, so the header
                    // ends up holding only the new values.
                    if (headers.Contains(name))
                    {
                        previousValues = headers.GetValues(name);
                        headers.Remove(name);
                    }
                }
                if (values != null)
                {
                    foreach (var value in values)
                    {
                        // Blank values are skipped, so ["a", " ", "b"] adds a and b. With null
                        // values in replace mode, the header is simply removed.
                        if (!string.IsNullOrWhiteSpace(value))
                        {
                            _ = headers.TryAddWithoutValidation(name, value);
                        }
                    }
                }
                return (true, previousValues);
            }
            catch (Exception) { }
            return (false, null);
        }
        /// <summary>
        /// 添加默认的http请求头
        /// </summary>
        /// <param name="http"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static (bool, IEnumerable<string>) AddDefaultHeader(this HttpClient http, string name, IEnumerable<string> values)
        {
            return DoOperateHeader(http.DefaultRequestHeaders, name, values, false);
        }
        /// <summary>
        /// 设置默认的http请求头，与AddDefaultHeader不同，当存在请求头名称时，将覆盖其原有值
        /// </summary>
        /// <param name="http"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static (bool, IEnumerable<string>) SetDefaultHeader(this HttpClient http, string name, IEnumerable<string> values)
        {
            return DoOperateHeader(http.DefaultRequestHeaders, name, values, true);
        }
        /// <summary>
        /// 添加http请求头
        /// </summary>
        /// <param name="content"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static (bool, IEnumerable<string>) AddHeader(this HttpContent content, string name, IEnumerable<string> values)
        {
            return DoOperateHeader(content.Headers, name, values, false);
        }
        /// <summary>
        /// 设置http请求头，与AddHeader不同，当存在请求头名称时，将覆盖其原有值
        /// </summary>
        /// <param name="content"></param>
        /// <param name="name"></param>
        /// <param name="values"></param>
        /// <returns></returns>
        public static (bool, IEnumerable<string>) SetHeader(this HttpContent content, string name, IEnumerable<string> values)
        {
            return DoOperateHeader(content.Headers, name, values, true);
        }

        /// <summary>
        /// 批量设置http请求头
        /// </summary>
        /// <param name="http">http</param>
        /// <param name="headers">要设置的http默认请求头们</param>
        public static (Dictionary<string, IEnumerable<string>>, Dictionary<string, IEnumerable<string>>, Dictionary<string, IEnumerable<string>>) SetDefaultHeaders(this HttpClient http,
            Dictionary<string, IEnumerable<string>> headers)
        {
            // Null input gives three nulls, which a caller may later pass back here as a no-op
            // restore.
            if (headers == null)
            {
                return (null, null, null);
            }
            var setHeaders = new Dictionary<string, IEnumerable<string>>();
            var unhandleHeaders = new Dictionary<string, IEnumerable<string>>();
            var backupHeaders = new Dictionary<string, IEnumerable<string>>();
            foreach (var pair in headers)
            {
                // Replace mode, so each name ends up holding only the supplied values.
                var (exist, values) = http.SetDefaultHeader(pair.Key, pair.Value);
                if (exist)
                {
                    setHeaders.Add(pair.Key, pair.Value);
                    // The backup maps each name to its earlier values, or null when the header was
                    // absent. Passing the backup back here restores the old values or, for null,
                    // removes the header.
                    backupHeaders.Add(pair.Key, values);//备份实例中默认的请求头
                }
                else
                {
                    unhandleHeaders.Add(pair.Key, pair.Value);
                }
            }

            return (setHeaders, unhandleHeaders, backupHeaders);
        }

        /// <summary>
        /// 批量设置http请求头
        /// </summary>
        /// <param name="content">内容</param>
        /// <param name="headers">要设置的http请求头们</param>
        public static (Dictionary<string, IEnumerable<string>>, Dictionary<string, IEnumerable<string>>) SetHeaders(this HttpContent content, Dictionary<string, IEnumerable<string>> headers)
        {
            if (headers == null)
            {
                return (null, null);
            }
            var setHeaders = new Dictionary<string, IEnumerable<string>>();
            var unhandleHeaders = new Dictionary<string, IEnumerable<string>>();
            foreach (var pair in headers)
            {
                // Previous values are discarded, since content headers are not restored.
                var (exist, _) = content.SetHeader(pair.Key, pair.Value);
                if (exist)
                {
                    setHeaders.Add(pair.Key, pair.Value);
                }
                else
                {
                    unhandleHeaders.Add(pair.Key, pair.Value);
                }
            }

            return (setHeaders, unhandleHeaders);
        }
        #endregion
    }
    /// <summary>
    /// Linq扩展
    /// </summary>
    public static class LinqExtension
    {
        /// <summary>
        /// Every selector is invoked while the query is enumerated inside WhenAll, so all tasks
        /// start before any is awaited and run concurrently. Results come back in source order.
        /// </summary>
        public static async Task<TResult[]> SelectAsync<TSource, TResult>(
            this IEnumerable<TSource> source,
            Func<TSource, Task<TResult>> selector)
        {
            if (source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            if (selector == null)
            {
                throw new ArgumentNullException(nameof(selector));
            }
            // WhenAll waits for every task. If any fails, awaiting it rethrows the first
            // exception, and no results are returned.
            return await Task.WhenAll(from en in source select selector(en));
        }
    }
}
