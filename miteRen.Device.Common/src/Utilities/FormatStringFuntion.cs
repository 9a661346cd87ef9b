/*
 * Implements a DevExpress criteria function named FormatString that takes a mask and a value.
 * Register and Unregister add it to or remove it from CriteriaOperator's global function list.
 * Evaluate first runs ValidateOperands and returns an empty string if any check fails. It then
 * strips braces and an optional "0:" prefix from the mask and formats numeric and DateTime values
 * with sl-SI culture, while strings and bools pass through unchanged.
 */
namespace miteRen.Device.Common.Utilities;

using DevExpress.Data.Filtering;
using System;

/// <summary>
/// Expression function FormatString(mask, value) formats numbers and dates with sl-SI culture and
/// passes strings and bools through.
/// </summary>
public sealed class FormatStringFuntion : ICustomFunctionOperatorBrowsable, ICustomFunctionOperatorFormattable
{
    private const string name = "FormatString";

    public static void Register() =>
        CriteriaOperator.RegisterCustomFunction(new FormatStringFuntion());

    public static void Unregister() =>
        CriteriaOperator.UnregisterCustomFunction(name);

    public Type ResultType(params Type[] operands) => typeof(string);

    /// <summary>
    /// Types accepted for the value operand; any other type, such as long, makes Evaluate return an
    /// empty string.
    /// </summary>
    public static readonly HashSet<Type> ValidOperandTypes = new HashSet<Type>
    {
        typeof(int),
        typeof(uint),
        typeof(decimal),
        typeof(double),
        typeof(float),
        typeof(DateTime),
        typeof(string),
        typeof(bool),
    };

    public object Evaluate(params object[] operands)
    {
        if (!ValidateOperands(operands)) return "";

        Type inputData = operands[1].GetType();
        string mask = operands[0].ToString() ?? "";
        // A mask like "{0:N2}" becomes "0:N2" here and then "N2" below; "{0:HH:mm}" splits only at
        // the first colon, giving "HH:mm"; a bare mask like "dd.MM.yyyy" passes through unchanged.
        mask = mask.Trim('{', '}');

        if (mask.Contains("0:"))
        {
            mask = mask.Split(':', 2)[1];
        }

        string result = "";

        // Only one branch matches the runtime type, so result is set at most once, and each cast
        // unboxes to the exact type that branch has just checked.
        if (inputData == typeof(decimal) || inputData == typeof(float) || inputData == typeof(double) || inputData == typeof(int) || inputData == typeof(uint))
        {
            if (inputData == typeof(decimal))
            {
                result = ((decimal)operands[1]).ToString(mask, System.Globalization.CultureInfo.CreateSpecificCulture("sl-SI"));
            }

            if (inputData == typeof(double))
            {
                result = ((double)operands[1]).ToString(mask, System.Globalization.CultureInfo.CreateSpecificCulture("sl-SI"));
            }

            if (inputData == typeof(float))
            {
                result = ((float)operands[1]).ToString(mask, System.Globalization.CultureInfo.CreateSpecificCulture("sl-SI"));
            }

            if (inputData == typeof(uint))
            {
                result = ((uint)operands[1]).ToString(mask, System.Globalization.CultureInfo.CreateSpecificCulture("sl-SI"));
            }

            if (inputData == typeof(int))
            {
                result = ((int)operands[1]).ToString(mask, System.Globalization.CultureInfo.CreateSpecificCulture("sl-SI"));
            }

        }

        if (inputData == typeof(DateTime))
        {
            result = ((DateTime)operands[1]).ToString(mask, System.Globalization.CultureInfo.CreateSpecificCulture("sl-SI"));
        }

        if (inputData == typeof(string) || inputData == typeof(bool))
        {
            // Strings ignore the mask and are returned as they are; bools as "True" or "False".
            result = operands[1].ToString() ?? string.Empty;
        }

        return result;
    }
    public string Name => name;

    public FunctionCategory Category => FunctionCategory.String;

    public string Description
    {
        get
        {
            return "Format string";
        }
    }

    public bool IsValidOperandCount(int count) => count == 2;

    /// <summary>
    /// The index and count are ignored, so the same type set applies to both operands.
    /// </summary>
    public bool IsValidOperandType(int operandIndex, int operandCount, Type type) => ValidOperandTypes.Contains(type);

    public bool ValidateOperands(params object[] operands)
    {
        if (!IsValidOperandCount(operands.Length)) return false;

        if (operands[0] == null || operands[0].GetType() != typeof(string)) return false;

        if (operands[1] == null) return false;

        if (!IsValidOperandType(1, 2, operands[1].GetType())) return false;

        // Rejects an empty mask or a value whose text is empty, so an empty string value also
        // yields an empty result.
        if (string.IsNullOrEmpty(operands[1].ToString()) || string.IsNullOrEmpty(operands[0].ToString())) return false;

        return true;
    }


    #region ICustomFunctionOperatorBrowsable Members

    public int MaxOperandCount => 2;

    public int MinOperandCount => 2;

    #endregion

    public string Format(Type providerType, params string[] operands)
    {
        // Returns the second operand's text as it is, without applying the mask.
        return string.Format("{0}", operands[1]);
    }

}
