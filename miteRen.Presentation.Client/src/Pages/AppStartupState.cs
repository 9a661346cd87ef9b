/*
 * Startup states, from none through backend startup, device registration, data import and
 * registration repair.
 */
namespace miteRen.Presentation.Client.Pages;

public enum AppStartupState
{
	stNone,
	stBackendStartup,
	stRegisterDevice,
	stSelectRegisteredDevice,
	stImportBackendData,
	stRegistrationInProgress,
	stFixRegistration,
}
