/*
 * Four severity levels a toast can carry: info, success, warning and error.
 */
namespace miteRen.Presentation.Client.Enumerations;

public enum ToastSeverity
{
	Info,
	Success,
	Warning,
	Error,
}
