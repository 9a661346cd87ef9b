/*
 * Two screen orientations: landscape and portrait.
 */
namespace miteRen.Presentation.Client.Enumerations;

public enum ScreenMode
{
	Landscape,
	Portrait,
}
