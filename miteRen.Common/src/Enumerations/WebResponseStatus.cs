/*
 * Reports the outcome of a web response; Success is an alias of Ok, so both hold value 1.
 */
namespace miteRen.Common.Enumerations;

public enum WebResponseStatus
{
    Error = 0,
    Ok = 1,
    Custom = 2,
    Success = Ok
}
