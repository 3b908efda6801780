/*
 * Turns .NET type names into readable short and full forms. Simplify first tries Type.GetType: for
 * a resolvable name it keeps the input as Full and builds Short with FriendlyName. Otherwise
 * StringSimplify parses the text itself, recursing into each bracketed generic argument and using
 * FindPairedChar to find where that argument ends. FriendlyName works from a loaded Type instead,
 * recursing over its generic arguments. Results come back as TypeName pairs.
 */
using System;
using System.Linq;
using System.Text;

namespace Velrirex.Robot.Common.Helpers
{
    public static class TypeHelper
    {
        public static TypeName Simplify(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                return null;
            }
            if (Type.GetType(name) != null)
            {
                return new TypeName { Full = name, Short = Type.GetType(name).FriendlyName() };
            }

            return StringSimplify(name);
        }

        /// <summary>
        /// Example: "Lib.Box`1[[Lib.Value, Lib]], Lib" loses ", Lib" and takes shortName "Lib.Box".
        /// It then extracts "[Lib.Value, Lib]" and recurses on "Lib.Value, Lib", which yields Value
        /// and Lib.Value. The result is Short "Box&lt;Value&gt;" and Full
        /// "Lib.Box&lt;Lib.Value&gt;".
        /// </summary>
        private static TypeName StringSimplify(string name)
        {
            string newName = name;
            int lastIndex = -1;

            // Strips trailing assembly parts such as ", Lib, Culture=neutral", but stops at a
            // comma whose tail holds ']', because that comma lies inside the generic arguments.
            while ((lastIndex = newName.LastIndexOf(",")) != -1 && !newName.Substring(lastIndex).Contains("]"))
            {
                newName = newName.Substring(0, lastIndex);
            }
           
            StringBuilder tail = new StringBuilder();
            // Array suffixes are peeled off before the bracket test so that "Value[]" is not read
            // as generic arguments; "Value[][]" keeps the tail "[][]".
            while (newName.EndsWith("[]"))
            {
                tail.Append("[]");
                newName = newName.Substring(0, newName.Length - 2);
            }
            string tailStr = tail.ToString();

            if (newName.Contains("[") && newName.Contains("]"))
            {
                // 处理类似"Outer`2+Queue`1[[Outer`2+Model`1[[Lib.Value, Lib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null]], Lib, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null]]"这样的名称
                string shortName = new string(newName.TakeWhile(p => p != '[').ToArray()).Split('`').First();
                int first = newName.IndexOf('[');
                int last = newName.LastIndexOf(']');
                string paramsString = newName.Substring(first + 1, last - first - 1);
                var paramsNameList = new System.Collections.Generic.List<TypeName>();
                // With several arguments, "[A, L],[B, L]" loses "[A, L]" first; the comma left
                // behind is skipped because IndexOf('[') finds the next argument.
                while (paramsString.Contains("]"))
                {
                    var paramFirst = paramsString.IndexOf('[');
                    var paramLast = FindPairedChar(paramsString, '[', ']');
                    var paramString = paramsString.Substring(paramFirst + 1, paramLast - paramFirst - 1);
                    paramsNameList.Add(StringSimplify(paramString));
                    paramsString = paramsString.Remove(paramFirst, paramLast - paramFirst + 1);
                }

                return new TypeName
                {
                    Short = shortName.Split('.').Last() + "<" + string.Join(",", paramsNameList.Select(p => p.Short)) + ">" + tailStr,
                    Full = shortName + "<" + string.Join(",", paramsNameList.Select(p => p.Full)) + ">" + tailStr
                };
            }

            // A generic name without arguments, such as "Lib.Box`1", becomes "Lib.Box<>".
            if (newName.Contains("`"))
            {
                newName = newName.Split('`').First() + "<>";
            }

            return new TypeName { Full = newName + tailStr, Short = newName.Split('.').Last() + tailStr };
        }

        /// <summary>
        /// Returns the index where the nesting depth falls back to zero, for example 5 for
        /// "[a[b]]", or -1 if it never does.
        /// </summary>
        private static int FindPairedChar(string str, char originChar, char targetChar)
        {
            int depth = 0;
            for (int i = 0; i < str.Length; i++)
            {
                if (str[i] == originChar)
                {
                    depth++;
                }
                else if (str[i] == targetChar)
                {
                    depth--;
                    if (depth == 0)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// For Dictionary&lt;string,int&gt;, the names "Dictionary`2", "String" and "Int32" yield
        /// "Dictionary&lt;String,Int32&gt;". With fullName, cutting at the backtick also drops the
        /// bracketed argument list that FullName carries.
        /// </summary>
        public static string FriendlyName(this Type type, bool fullName = false, bool omitGenericArguments = false)
        {
            string friendlyName = fullName ? type.FullName : type.Name;

            if (type.IsGenericType)
            {
                var iBacktick = friendlyName.IndexOf('`');
                if (iBacktick > 0)
                {
                    friendlyName = friendlyName.Substring(0, iBacktick);
                }

                if (omitGenericArguments)
                {
                    return friendlyName;
                }

                var genericArguments = type.GetGenericArguments();
                var sb = new StringBuilder(friendlyName);
                sb.Append("<");
                for (int i = 0; i < genericArguments.Length - 1; i++)
                {
                    sb.AppendFormat("{0},", genericArguments[i].FriendlyName(fullName, omitGenericArguments));
                }
                sb.AppendFormat("{0}>", genericArguments[genericArguments.Length - 1].FriendlyName(fullName, omitGenericArguments));
                friendlyName = sb.ToString();
            }
            return friendlyName;
        }
    }

    public class TypeName
    {
        public string? Short { get; set; }
        public string? Full { get; set; }
    }
}
