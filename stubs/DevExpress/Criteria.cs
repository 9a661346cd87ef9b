// Stand-in for DevExpress.Data.Filtering (criteria language): parses and evaluates the expression
// subset that the reports and ESC/POS lines use. Not the vendor's code; written from the callers.
using System.ComponentModel;
using System.Globalization;
using System.Text;

namespace DevExpress.Data.Filtering.Exceptions
{
    public class CriteriaParserException(string message) : Exception(message);
}

namespace DevExpress.Data.Filtering
{
    using DevExpress.Data.Filtering.Exceptions;

    public enum FunctionCategory { String, Math, DateTime, Logical, All }

    public interface ICustomFunctionOperator
    {
        string Name { get; }
        object Evaluate(params object[] operands);
        Type ResultType(params Type[] operands);
    }

    public interface ICustomFunctionOperatorBrowsable : ICustomFunctionOperator
    {
        FunctionCategory Category { get; }
        string Description { get; }
        int MinOperandCount { get; }
        int MaxOperandCount { get; }
        bool IsValidOperandCount(int count);
        bool IsValidOperandType(int operandIndex, int operandCount, Type type);
    }

    public interface ICustomFunctionOperatorFormattable : ICustomFunctionOperator
    {
        string Format(Type providerType, params string[] operands);
    }

    /// <summary>A parsed expression: a literal, a [field path], an operator or a function call.</summary>
    public abstract class CriteriaOperator
    {
        private static readonly Dictionary<string, ICustomFunctionOperator> Custom = new(StringComparer.OrdinalIgnoreCase);

        public static void RegisterCustomFunction(ICustomFunctionOperator function) { lock (Custom) Custom[function.Name] = function; }
        public static bool UnregisterCustomFunction(string name) { lock (Custom) return Custom.Remove(name); }
        internal static ICustomFunctionOperator? GetCustomFunction(string name) { lock (Custom) return Custom.GetValueOrDefault(name); }

        /// <summary>
        /// The parameters are never read, and the parser has no case for ?, so a criteria with ?
        /// placeholders throws here. DevExpress puts the parameter values in place of the ? marks
        /// in order.
        /// </summary>
        public static CriteriaOperator Parse(string criteria, params object[] parameters)
        {
            // Empty or blank text gives a constant null operator here, and evaluating it yields
            // null. DevExpress's Parse returns null itself for empty text, with no operator to
            // evaluate.
            if (string.IsNullOrWhiteSpace(criteria)) return new Node.Const(null);
            return new Parser(criteria).ParseAll();
        }

        internal abstract object? Eval(Func<string, object?> field);
    }

    internal static class Node
    {
        internal const string TopLevelRows = "\0rows";
        internal sealed class Const(object? value) : CriteriaOperator { internal override object? Eval(Func<string, object?> f) => value; }
        internal sealed class Field(string path) : CriteriaOperator { internal override object? Eval(Func<string, object?> f) => f(path); }
        internal sealed class Unary(string op, CriteriaOperator a) : CriteriaOperator
        {
            internal override object? Eval(Func<string, object?> f)
            {
                var v = a.Eval(f);
                return op == "-" ? (v == null ? null : Ops.Arith("-", 0m, v)) : !Ops.Truth(v);
            }
        }
        internal sealed class Binary(string op, CriteriaOperator a, CriteriaOperator b) : CriteriaOperator
        {
            internal override object? Eval(Func<string, object?> f)
            {
                if (op == "and") return Ops.Truth(a.Eval(f)) && Ops.Truth(b.Eval(f));
                if (op == "or") return Ops.Truth(a.Eval(f)) || Ops.Truth(b.Eval(f));
                var x = a.Eval(f); var y = b.Eval(f);
                return op switch
                {
                    "=" => Ops.Compare(x, y) == 0,
                    "<>" => Ops.Compare(x, y) != 0,
                    "<" => x != null && y != null && Ops.Compare(x, y) < 0,
                    ">" => x != null && y != null && Ops.Compare(x, y) > 0,
                    "<=" => x != null && y != null && Ops.Compare(x, y) <= 0,
                    ">=" => x != null && y != null && Ops.Compare(x, y) >= 0,
                    _ => Ops.Arith(op, x, y)
                };
            }
        }
        internal sealed class Call(string name, List<CriteriaOperator> args) : CriteriaOperator
        {
            internal override object? Eval(Func<string, object?> f)
            {
                if (name.Equals("Iif", StringComparison.OrdinalIgnoreCase))
                {
                    int i = 0;
                    for (; i + 1 < args.Count; i += 2)
                        if (Ops.Truth(args[i].Eval(f))) return args[i + 1].Eval(f);
                    return i < args.Count ? args[i].Eval(f) : null;
                }
                // A top-level aggregate (Sum([X]) with no collection before it) runs over the rows the evaluator was handed.
                var v = name.ToLowerInvariant() is "sum" or "count" or "max" or "min" && f(TopLevelRows) is IEnumerable<Func<string, object?>> rows
                    ? [rows.Select(r => args.Count > 0 ? args[0].Eval(r) : null).ToList()]
                    : args.Select(a => a.Eval(f)).ToArray();
                var custom = GetCustomFunction(name);
                if (custom != null) return custom.Evaluate(v!);
                return Ops.Function(name, v);
            }
        }
    }

    internal static class Ops
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        internal static bool Truth(object? v) => v switch { null => false, bool b => b, string s => s.Length > 0, _ => IsNumber(v) && Convert.ToDecimal(v, Inv) != 0 };
        internal static bool IsNumber(object? v) => v is byte or sbyte or short or ushort or int or uint or long or ulong or float or double or decimal;

        internal static int Compare(object? x, object? y)
        {
            if (x == null || y == null) return x == null && y == null ? 0 : (x == null ? -1 : 1);
            if (x is Enum) x = Convert.ToInt64(x); if (y is Enum) y = Convert.ToInt64(y);
            if (IsNumber(x) && IsNumber(y)) return Convert.ToDecimal(x, Inv).CompareTo(Convert.ToDecimal(y, Inv));
            if (x is IComparable c && x.GetType() == y.GetType()) return c.CompareTo(y);
            return string.Compare(Convert.ToString(x, Inv), Convert.ToString(y, Inv), StringComparison.Ordinal);
        }

        internal static object? Arith(string op, object? x, object? y)
        {
            if (op == "+" && (x is string || y is string)) return Convert.ToString(x, Inv) + Convert.ToString(y, Inv);
            if (x == null || y == null) return null;
            if (x is DateTime dx && y is TimeSpan ts) return op == "-" ? dx - ts : dx + ts;
            if (x is DateTime d1 && y is DateTime d2 && op == "-") return d1 - d2;
            bool floating = x is double or float || y is double or float;
            if (floating)
            {
                double a = Convert.ToDouble(x, Inv), b = Convert.ToDouble(y, Inv);
                return op switch { "+" => a + b, "-" => a - b, "*" => a * b, "/" => a / b, "%" => a % b, _ => throw new CriteriaParserException("Operator " + op) };
            }
            decimal m = Convert.ToDecimal(x, Inv), n = Convert.ToDecimal(y, Inv);
            object r = op switch { "+" => m + n, "-" => m - n, "*" => m * n, "/" => m / n, "%" => m % n, _ => throw new CriteriaParserException("Operator " + op) };
            if (op == "/") return r;
            if (x is int && y is int) return Convert.ToInt32(r);
            if (x is int or long && y is int or long) return Convert.ToInt64(r);
            return r;
        }

        private static string S(object? v) => Convert.ToString(v, Inv) ?? "";
        private static int I(object? v) => Convert.ToInt32(v, Inv);

        private static IEnumerable<object?> Items(object?[] v) =>
            v.Length == 1 && v[0] is System.Collections.IEnumerable e && v[0] is not string ? e.Cast<object?>() : v;

        internal static object? Function(string name, object?[] v)
        {
            switch (name.ToLowerInvariant())
            {
                case "isnullorempty": return v[0] == null || S(v[0]).Length == 0;
                case "isnull": return v.Length == 1 ? v[0] == null : v[0] ?? v[1];
                case "substring": { var s = S(v[0]); int st = Math.Min(I(v[1]), s.Length); return v.Length > 2 ? s.Substring(st, Math.Min(I(v[2]), s.Length - st)) : s[st..]; }
                case "padleft": return S(v[0]).PadLeft(I(v[1]), v.Length > 2 ? S(v[2])[0] : ' ');
                case "padright": return S(v[0]).PadRight(I(v[1]), v.Length > 2 ? S(v[2])[0] : ' ');
                case "trim": return S(v[0]).Trim();
                case "upper": return S(v[0]).ToUpperInvariant();
                case "lower": return S(v[0]).ToLowerInvariant();
                case "len": return S(v[0]).Length;
                case "concat": return string.Concat(v.Select(S));
                case "replace": return S(v[0]).Replace(S(v[1]), S(v[2]));
                case "contains": return S(v[0]).Contains(S(v[1]));
                case "startswith": return S(v[0]).StartsWith(S(v[1]), StringComparison.Ordinal);
                case "endswith": return S(v[0]).EndsWith(S(v[1]), StringComparison.Ordinal);
                case "tostr": return S(v[0]);
                case "formatstring": return string.Format(System.Globalization.CultureInfo.CurrentCulture, S(v[0]), v.Skip(1).ToArray());
                case "todecimal": return v[0] == null ? null : Convert.ToDecimal(v[0] is string str ? decimal.Parse(str, Inv) : v[0], Inv);
                case "toint": return v[0] == null ? null : Convert.ToInt32(v[0], Inv);
                case "todouble": return v[0] == null ? null : Convert.ToDouble(v[0], Inv);
                case "abs": return v[0] switch { null => null, double d => Math.Abs(d), float f => Math.Abs(f), int i => Math.Abs(i), _ => Math.Abs(Convert.ToDecimal(v[0], Inv)) };
                case "round":
                    {
                        int digits = v.Length > 1 ? I(v[1]) : 0;
                        return v[0] switch { null => null, double d => Math.Round(d, digits, MidpointRounding.AwayFromZero), _ => Math.Round(Convert.ToDecimal(v[0], Inv), digits, MidpointRounding.AwayFromZero) };
                    }
                case "max": { var items = Items(v).Where(x => x != null).ToList(); return items.Count == 0 ? null : items.Aggregate((a, b) => Compare(a, b) >= 0 ? a : b); }
                case "min": { var items = Items(v).Where(x => x != null).ToList(); return items.Count == 0 ? null : items.Aggregate((a, b) => Compare(a, b) <= 0 ? a : b); }
                case "sum": return Items(v).Where(x => x != null).Aggregate((object?)0m, (a, b) => Arith("+", a, b));
                case "count": return Items(v).Count();
                case "now": return DateTime.Now;
                case "today": return DateTime.Today;
                default: throw new CriteriaParserException($"Unknown function '{name}'.");
            }
        }
    }

    internal sealed class Parser(string text)
    {
        private int _pos;

        public CriteriaOperator ParseAll()
        {
            var e = Or();
            Skip();
            if (_pos < text.Length) throw new CriteriaParserException($"Unexpected '{text[_pos]}' at {_pos} in: {text}");
            return e;
        }

        private void Skip() { while (_pos < text.Length && char.IsWhiteSpace(text[_pos])) _pos++; }

        private bool Eat(string token)
        {
            Skip();
            if (string.Compare(text, _pos, token, 0, token.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
            if (char.IsLetter(token[0]) && _pos + token.Length < text.Length && char.IsLetterOrDigit(text[_pos + token.Length])) return false;
            _pos += token.Length;
            return true;
        }

        private CriteriaOperator Or() { var l = And(); while (Eat("||") || Eat("or")) l = new Node.Binary("or", l, And()); return l; }
        private CriteriaOperator And() { var l = Not(); while (Eat("&&") || Eat("and")) l = new Node.Binary("and", l, Not()); return l; }
        private CriteriaOperator Not() => Eat("not") || (Peek('!') && !PeekAt(1, '=') && Eat("!")) ? new Node.Unary("not", Not()) : Comparison();

        private CriteriaOperator Comparison()
        {
            var l = Additive();
            // Only these symbol comparisons are parsed. The DevExpress forms Is Null, In (...),
            // Between(...) and Like are missing, so text such as "[X] Is Null" throws in ParseAll
            // at the leftover word.
            foreach (var (tok, op) in new[] { ("==", "="), ("!=", "<>"), ("<>", "<>"), ("<=", "<="), (">=", ">="), ("=", "="), ("<", "<"), (">", ">") })
                if (Eat(tok)) return new Node.Binary(op, l, Additive());
            return l;
        }

        private CriteriaOperator Additive()
        {
            var l = Multiplicative();
            while (true)
            {
                if (Eat("+")) l = new Node.Binary("+", l, Multiplicative());
                else if (Eat("-")) l = new Node.Binary("-", l, Multiplicative());
                else return l;
            }
        }

        private CriteriaOperator Multiplicative()
        {
            var l = UnaryMinus();
            while (true)
            {
                if (Eat("*")) l = new Node.Binary("*", l, UnaryMinus());
                else if (Eat("/")) l = new Node.Binary("/", l, UnaryMinus());
                else if (Eat("%")) l = new Node.Binary("%", l, UnaryMinus());
                else return l;
            }
        }

        private CriteriaOperator UnaryMinus() => Eat("-") ? new Node.Unary("-", UnaryMinus()) : Primary();

        private bool Peek(char c) { Skip(); return _pos < text.Length && text[_pos] == c; }
        private bool PeekAt(int offset, char c) => _pos + offset < text.Length && text[_pos + offset] == c;

        private CriteriaOperator Primary()
        {
            Skip();
            if (_pos >= text.Length) throw new CriteriaParserException("Unexpected end of expression: " + text);
            char c = text[_pos];
            if (c == '(') { _pos++; var e = Or(); if (!Eat(")")) throw new CriteriaParserException("Missing ')' in: " + text); return e; }
            if (c == '\'')
            {
                var sb = new StringBuilder();
                _pos++;
                while (true)
                {
                    if (_pos >= text.Length) throw new CriteriaParserException("Unterminated string in: " + text);
                    if (text[_pos] == '\'') { if (PeekAt(1, '\'')) { sb.Append('\''); _pos += 2; continue; } _pos++; break; }
                    sb.Append(text[_pos++]);
                }
                return new Node.Const(sb.ToString());
            }
            if (c == '[')
            {
                int end = text.IndexOf(']', _pos);
                if (end < 0) throw new CriteriaParserException("Missing ']' in: " + text);
                // A bracketed path ends at the first ]. The DevExpress collection form
                // [Items][condition].Sum([X]) is not parsed, and the text after the first ] makes
                // ParseAll throw.
                var path = text[(_pos + 1)..end];
                _pos = end + 1;
                return new Node.Field(path);
            }
            if (char.IsDigit(c) || c == '.')
            {
                int start = _pos;
                while (_pos < text.Length && (char.IsDigit(text[_pos]) || text[_pos] == '.')) _pos++;
                var num = text[start.._pos];
                if (_pos < text.Length && char.ToLowerInvariant(text[_pos]) is 'm') { _pos++; return new Node.Const(decimal.Parse(num, CultureInfo.InvariantCulture)); }
                // A literal with a point and no suffix becomes a decimal here. In DevExpress it is
                // a double, and only the m suffix makes a decimal, so sums that mix it with double
                // fields can give another type here.
                if (num.Contains('.')) return new Node.Const(decimal.Parse(num, CultureInfo.InvariantCulture));
                return new Node.Const(int.TryParse(num, out var i) ? i : (object)long.Parse(num, CultureInfo.InvariantCulture));
            }
            if (char.IsLetter(c) || c == '_')
            {
                int start = _pos;
                while (_pos < text.Length && (char.IsLetterOrDigit(text[_pos]) || text[_pos] == '_' || text[_pos] == '.')) _pos++;
                var name = text[start.._pos];
                if (name.Equals("true", StringComparison.OrdinalIgnoreCase)) return new Node.Const(true);
                if (name.Equals("false", StringComparison.OrdinalIgnoreCase)) return new Node.Const(false);
                if (name.Equals("null", StringComparison.OrdinalIgnoreCase)) return new Node.Const(null);
                if (!Eat("(")) return new Node.Field(name);
                var args = new List<CriteriaOperator>();
                if (!Eat(")"))
                {
                    do args.Add(Or()); while (Eat(","));
                    if (!Eat(")")) throw new CriteriaParserException($"Missing ')' after arguments of {name} in: {text}");
                }
                return new Node.Call(name, args);
            }
            // Literal forms that DevExpress writes with other delimiters, such as # around a date
            // or braces around a Guid, reach this line and throw.
            throw new CriteriaParserException($"Unexpected '{c}' at {_pos} in: {text}");
        }
    }
}

namespace DevExpress.Data.Filtering.Helpers
{
    /// <summary>
    /// Evaluates a criteria against an object. [A.B.C] walks the properties: the first step through
    /// the given descriptors, the rest by reflection; a null on the way gives null.
    /// </summary>
    public class ExpressionEvaluator
    {
        private readonly PropertyDescriptorCollection _properties;
        private readonly CriteriaOperator _criteria;

        public ExpressionEvaluator(PropertyDescriptorCollection properties, CriteriaOperator criteria)
        {
            _properties = properties;
            _criteria = criteria;
        }

        public ExpressionEvaluator(PropertyDescriptorCollection properties, string criteria) : this(properties, CriteriaOperator.Parse(criteria)) { }

        public object? Evaluate(object? theObject) => Evaluate(theObject, null);

        /// <summary>Evaluates against the object; top-level aggregates run over the rows (a footer's group) where given.</summary>
        internal object? Evaluate(object? theObject, IEnumerable<object?>? rows) => _criteria.Eval(path => path == Node.TopLevelRows
            ? rows?.Select(r => (Func<string, object?>)(p => Resolve(r, p))) : Resolve(theObject, path));

        private object? Resolve(object? obj, string path)
        {
            var parts = path.Split('.');
            object? current = obj;
            for (int i = 0; i < parts.Length && current != null; i++)
            {
                var pd = i == 0 ? _properties.Find(parts[0], true) : null;
                if (pd != null) { current = pd.GetValue(current); continue; }
                var prop = current.GetType().GetProperty(parts[i]);
                if (prop == null)
                    throw new DevExpress.Data.Filtering.Exceptions.CriteriaParserException($"Field '{path}' not found on {obj?.GetType().Name}.");
                current = prop.GetValue(current);
            }
            return current;
        }
    }
}
