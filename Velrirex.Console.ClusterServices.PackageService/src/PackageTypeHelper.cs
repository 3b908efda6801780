/*
 * Turns a type name string into a short and a full display name. Simplify first tries
 * Type.GetType, and when that resolves it takes the short name from FriendlyName. Otherwise
 * StringSimplify parses the text by hand: it drops trailing assembly segments, peels off array
 * suffixes and recurses into bracketed generic arguments located with FindPairedChar. TrySimplify
 * wraps this and falls back to the raw input when parsing throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Velrirex.Console.ClusterServices.PackageService
{
    /// <summary>
    /// 流程包类型助手类
    /// 可对类型进行简化，得到简化后的类型全名及类型简称
    /// </summary>
    public static class TypeHelper
    {
        /// <summary>
        /// 如果获取不到参数全名才简化，否则直接返回
        /// 如果获不到类型全名和类型简称，两字段均为原始值
        /// </summary>
        /// <param name="name">参数类型的全名</param>
        public static TypeName TrySimplify(string name)
        {
            // Any exception thrown while simplifying, such as an out-of-range substring from a
            // malformed name, yields the input unchanged as both Full and Short.
            try
            {
                // A null, empty or whitespace name makes Simplify return null without throwing, so
                // the result here can be null and callers need a null check.
                return Simplify(name);
            }
            catch
            {
                return new TypeName { Full = name, Short = name };
            }
        }

        /// <summary>
        /// 简化类型全名
        /// </summary>
        public static TypeName Simplify(string name)
        {
            //尝试简化一次
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            // A resolvable name keeps the input as Full and takes Short from the loaded type, e.g.
            // "System.Int32" gives Short "Int32".
            if (Type.GetType(name) != null)
            {
                return new TypeName
                {
                    Full = name,
                    Short = Type.GetType(name).FriendlyName()
                };
            }

            return StringSimplify(name);
        }

        /// <summary>
        /// 用于类型互操作是的类型简化处理
        /// </summary>
        private static TypeName StringSimplify(string name)
        {
            // 对全名进行处理，去掉版本信息之后的内容
            var workName = name;
            // Removes trailing comma segments that contain no ']'. For example,
            // "Ns.List`1[[Ns.Foo, Asm]], Asm2" first loses ", Asm2". The loop then stops because
            // the next segment ", Asm]]" contains a ']', so commas inside generic brackets
            // survive.
            int index = -1;
            while ((index = workName.LastIndexOf(",")) != -1 && !workName.Substring(index).Contains("]"))
            {
                workName = workName.Substring(0, index);
            }

            // 找出数组标识后排除
            var arrayFlag = string.Empty;
            // Each trailing "[]" moves into arrayFlag, e.g. "Ns.Foo[][]" leaves workName "Ns.Foo"
            // and arrayFlag "[][]". Both results append arrayFlag again at the end.
            while (workName.EndsWith("[]"))
            {
                arrayFlag += "[]";
                workName = workName.Substring(0, workName.Length - 2);
            }

            // 找出泛型标识
            if (workName.Contains("[") && workName.Contains("]"))
            {
                // 泛型名称部分
                var nameParts = new string(workName.TakeWhile(p => p != '[').ToArray()).Split('`');
                // The text before the first '[' is split at the backtick to drop the arity, so
                // "Ns.List`1" gives "Ns.List".
                string nameString = nameParts.First();

                // 泛型参数部分
                var start = workName.IndexOf('[');
                var end = workName.LastIndexOf(']');
                var content = workName.Substring(start + 1, end - start - 1);
                var typeArguments = new List<TypeName>();
                // Each pass cuts out the first bracketed argument, simplifies it recursively
                // (which strips its own assembly part) and removes it from content. For "[A,
                // X],[B, Y]" the passes yield "A" and then "B", and the loop stops when only ","
                // with no ']' is left.
                while (content.Contains("]"))
                {
                    var itemStart = content.IndexOf('[');
                    // The pair search restarts at index zero of the shortened content, so a
                    // leading separator comma does not disturb it.
                    var itemEnd = FindPairedChar(content, '[', ']');
                    var arg = content.Substring(itemStart + 1, itemEnd - itemStart - 1);
                    typeArguments.Add(StringSimplify(arg));

                    content = content.Remove(itemStart, itemEnd - itemStart + 1);
                }

                // Short keeps only the last dotted part of the outer name but uses the arguments'
                // short names, so List`1 of Ns.Foo gives Short "List<Foo>" and Full
                // "Ns.List<Ns.Foo>". Any arrayFlag follows the '>'.
                return new TypeName
                {
                    Short = nameString.Split('.').Last() + "<" + string.Join(",", typeArguments.Select(p => p.Short)) + ">" + arrayFlag,
                    Full = nameString + "<" + string.Join(",", typeArguments.Select(p => p.Full)) + ">" + arrayFlag
                };
            }
            else if (workName.Contains("`"))
            {
                // A backtick without brackets is treated as an open generic, e.g. "Ns.List`1"
                // becomes "Ns.List<>" with Short "List<>".
                workName = workName.Split('`').First() + "<>";
            }

            // Non-generic case: Full is the stripped name and Short its last dotted part, e.g.
            // "Ns.Foo[]" gives "Ns.Foo[]" and "Foo[]".
            return new TypeName()
            {
                Full = workName + arrayFlag,
                Short = workName.Split('.').Last() + arrayFlag
            };
        }

        /// <summary>
        /// 寻找配对的另一个字符
        /// </summary>
        private static int FindPairedChar(string str, char originChar, char targetChar)
        {
            // Tracks nesting depth from the start of str and returns the index where a targetChar
            // brings the depth back to zero, e.g. "[a[b]]c" returns 5. It returns -1 when no such
            // point exists.
            int count = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == originChar)
                {
                    count += 1;
                }
                else if (str[i] == targetChar)
                {
                    count -= 1;
                    if (count == 0)
                    {
                        return i;
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// 获取类型的友好名称
        /// </summary>
        /// <param name="type"></param>
        /// <param name="fullName"></param>
        /// <param name="omitGenericArguments"></param>
        /// <returns></returns>
        ///[超链接] https://stackoverflow.com/a/19260264
        public static string FriendlyName(this System.Type type, bool fullName = false, bool omitGenericArguments = false)
        {
            // Starts from Name, or FullName when fullName is set. For generic types it cuts the
            // text at the backtick and, unless omitGenericArguments, appends the friendly names of
            // the generic arguments recursively, so a List of Int32 gives "List<Int32>".
            string name = fullName ? type.FullName : type.Name;

            if (type.IsGenericType)
            {
                int backtick = name.IndexOf('`');
                if (backtick > 0)
                {
                    name = name.Substring(0, backtick);
                }

                if (omitGenericArguments)
                {
                    return name;
                }

                Type[] typeArguments = type.GetGenericArguments();
                var sb = new System.Text.StringBuilder(name);
                sb.Append("<");
                int typeArgumentLength = typeArguments.Length;
                // Every argument but the last gets a trailing comma and the last one closes with
                // '>', giving "Dictionary<String,Int32>" with no stray separator.
                for (int i = 0; i < typeArgumentLength - 1; i++)
                {
                    Type typeParam = typeArguments[i];
                    sb.AppendFormat("{0},", FriendlyName(typeParam, fullName, omitGenericArguments));
                }
                sb.AppendFormat("{0}>", FriendlyName(typeArguments[typeArgumentLength - 1], fullName, omitGenericArguments));
                return sb.ToString();
            }
            else
            {
                return name;
            }
        }
    }

    /// <summary>
    /// Pair of display names built by TypeHelper: Short without namespaces, Full with them.
    /// </summary>
    public class TypeName
    {
        public string Short { get; set; }

        public string Full { get; set; }
    }
}
