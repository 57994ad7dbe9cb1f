/*
 * Narrows a RawData record to one nested part and optionally tests it against a simple condition.
 * DataFilter splits a composite key such as "users$42$profile" into a global key and a path, and
 * walks that path through nested dictionaries. It then uses FetchRequestPredicate to null out the
 * result when the condition fails. The predicate tokenizes a string like "level>=3" into key,
 * operator and value, and compares the stored value as text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DataLayer
{
    public class DataFilter
    {
        private string[] _compositeKeysArray;

        private string _compositeKey = string.Empty;

        private FetchRequestPredicate _predicate;

        private string _globalKey = string.Empty;


        public DataFilter(string compositeKey, string predicateString)
        {
            // Both arguments must be non-null; an empty string leaves the path or the predicate
            // unset.
            _compositeKey = compositeKey;
            if (!_compositeKey.Equals(string.Empty))
            {
                ParseCompositeKey(compositeKey, "$");
            }
            if (!predicateString.Equals(string.Empty))
            {
                _predicate = new FetchRequestPredicate(predicateString);
            }
        }

        public string GlobalKey
        {
            get { return _globalKey; }
        }

        public RawData FilterData(RawData wholeData)
        {
            if (wholeData == null)
            {
                return null;
            }
            var data = wholeData.OriginData;
            // The returned record shares the selected nested dictionary with wholeData; nothing is
            // copied.
            SelectDataForCompositeKey(ref data);
            if (_predicate != null)
            {
                // A failed match sets data to null, yet a RawData is still returned, with null
                // OriginData.
                ApplyPredicate(ref data);
            }
            return new RawData
            {
                ObjectId = _compositeKey,
                CreateAt = DateTime.Now,
                UpdateAt = DateTime.Now,
                HasBeenChanged = false,
                OriginData = data
            };
        }

        private void SelectDataForCompositeKey(ref Dictionary<string, object> data)
        {
            if (_compositeKeysArray == null)
            {
                return;
            }

            var len = _compositeKeysArray.Length;

            for (var i = 0; i < len; i++)
            {
                var key = _compositeKeysArray[i];
                // Every step must name an existing key that holds a Dictionary<string, object>;
                // otherwise the indexer throws KeyNotFoundException or the cast throws
                // InvalidCastException.
                data = (Dictionary<string, object>) data[key];
            }
        }

        private void ApplyPredicate(ref Dictionary<string, object> data)
        {
            if (!_predicate.Match(data))
            {
                data = null;
            }
        }

        private void ParseCompositeKey(string compositeKey, string separator)
        {
            // Without a $, the whole key is the global key and no path is walked.
            if (!compositeKey.Contains(separator))
            {
                _globalKey = compositeKey;
                return;
            }
            var pos = compositeKey.IndexOf(separator);
            // "users$42$profile" gives the global key "users" and the path ["42", "profile"];
            // "users$" would give a path with one empty segment.
            _globalKey = compositeKey.Substring(0, pos);

            compositeKey = compositeKey.Substring(pos + 1);
            _compositeKeysArray = compositeKey.Split(new[] {separator},
                StringSplitOptions.None);
        }
    }

    /// <summary>
    ///     FetchRequestPredicate
    /// </summary>
    public class FetchRequestPredicate
    {
        private readonly string[] operators = {"=", "&&", "||", "==", ">=", ">", "<", "<=", "!="};

        private char[] _opChars;

        private System.Func<IDictionary<string, object>, object> _predicateFunc;

        private string _parameterKey;

        private string _operator;

        private string _value;

        public FetchRequestPredicate(string predicateCondition)
        {
            // The distinct characters of all operators: = & | > < !.
            _opChars = operators.SelectMany(x => x.ToCharArray()).Distinct().ToArray();

            var parameters = Tokenize(predicateCondition).Cast<string>().ToArray();

            // Only the first three tokens are used, as key, operator and value; fewer than three
            // throws IndexOutOfRangeException.
            _parameterKey = parameters[0];
            _operator = parameters[1];
            _value = parameters[2];
        }

        public bool Match(Dictionary<string, object> data)
        {
            var dataValue = data[_parameterKey];
            // Both sides are compared as strings, so a stored 10 tested with "> 9" compares "10"
            // with "9" and is false; a missing key throws KeyNotFoundException.
            return Operator(_operator, dataValue.ToString(), _value);
        }

        private IEnumerable<string> Tokenize(string input)
        {
            var buffer = new StringBuilder();
            // Whitespace ends a token, and operator characters join only while they still form a
            // prefix of a known operator. For example, "level>=3" yields level, >=, 3.
            foreach (var c in input)
            {
                if (char.IsWhiteSpace(c))
                {
                    if (buffer.Length > 0)
                        yield return Flush(buffer);
                    continue;
                }
                if (IsOperatorChar(c))
                {
                    if (buffer.Length > 0)
                    {
                        if (!CanCombine(buffer, c))
                            yield return Flush(buffer);
                        else
                        {
                            buffer.Append(c);
                            continue;
                        }
                    }
                }
                else if (buffer.Length > 0 && IsOperatorChar(buffer[0]))
                    yield return Flush(buffer);
                buffer.Append(c);
            }
            if (buffer.Length != 0) yield return Flush(buffer);
        }

        private string Flush(StringBuilder buffer)
        {
            var str = buffer.ToString();
            buffer.Remove(0, buffer.Length);
            return str;
        }

        private bool IsOperatorChar(char newChar)
        {
            return Array.IndexOf(_opChars, newChar) >= 0;
        }

        private bool CanCombine(StringBuilder buffer, char c)
        {
            foreach (var op in operators)
            {
                // Only operators longer than the buffer can be extended by one more character.
                if (op.Length <= buffer.Length)
                {
                    continue;
                }
                var matching = true;

                for (var j = 0; j < buffer.Length; j++)
                {
                    if (op[j] != buffer[j])
                    {
                        matching = false;
                        break;
                    }
                }

                // True when the buffer plus c is a prefix of some operator; for example, ">" and
                // '=' form the start of ">=".
                if (matching && op[buffer.Length] == c)
                    return true;
            }
            return false;
        }

        public bool Operator<T>(string op, T left, T right)
            where T : IComparable<T>
        {
            // Both = and == test equality; any other operator, including && and ||, throws
            // ArgumentException.
            switch (op)
            {
                case "<":
                    return left.CompareTo(right) < 0;

                case ">":
                    return left.CompareTo(right) > 0;

                case "<=":
                    return left.CompareTo(right) <= 0;

                case ">=":
                    return left.CompareTo(right) >= 0;

                case "==":
                case "=":
                    return left.Equals(right);

                case "!=":
                    return !left.Equals(right);

                default:
                    throw new ArgumentException("Invalid comparison operator: {0}", op);
            }
        }
    }
}
