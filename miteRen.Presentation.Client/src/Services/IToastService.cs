/*
 * Contract for toast notifications. Show and the four severity shortcuts each return a Guid, the
 * same id type Close takes, and their configure callback defaults to null. OnChanged is a
 * parameterless event, and Toasts exposes the messages read-only.
 */
using System;
using System.Collections.Generic;
using miteRen.Presentation.Client.Enumerations;
using miteRen.Presentation.Client.Model.Toast;

namespace miteRen.Presentation.Client.Services;

public interface IToastService
{
	IReadOnlyList<ToastMessage> Toasts { get; }
	event Action OnChanged;

	Guid Show(string text, ToastSeverity severity, Action<ToastOptions> configure = null);
	Guid Info(string text, Action<ToastOptions> configure = null);
	Guid Success(string text, Action<ToastOptions> configure = null);
	Guid Warning(string text, Action<ToastOptions> configure = null);
	Guid Error(string text, Action<ToastOptions> configure = null);

	void Close(Guid id);
	void Clear();
}
