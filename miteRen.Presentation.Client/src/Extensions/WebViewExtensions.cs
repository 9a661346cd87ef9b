/*
 * Opens the browser developer tools for a MAUI WebView by reaching the native view's CoreWebView2
 * through reflection. It returns false instead of throwing when any step is missing, and true only
 * after the call.
 */
using System.Reflection;
using Microsoft.Maui.Controls;

namespace miteRen.Presentation.Client.Extensions;

public static class WebViewExtensions
{
	public static bool TryOpenDevToolsWindow(this WebView webView)
	{
		if (webView?.Handler is null)
			return false;

		var nativeView = webView.Handler.PlatformView;
		if (nativeView is null)
			return false;

		var prop = nativeView.GetType().GetProperty("CoreWebView2", BindingFlags.Public | BindingFlags.Instance);
		if (prop is null)
			return false;

		var coreWebView2 = prop.GetValue(nativeView);
		if (coreWebView2 is null)
			return false;

		// Invoke passes no arguments, so only a parameterless method works here.
		var method = coreWebView2.GetType().GetMethod("OpenDevToolsWindow");
		if (method is null)
			return false;

		method.Invoke(coreWebView2, null);
		return true;
	}
}
