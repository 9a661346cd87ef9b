/*
 * Three button identifiers: tile list, table list and details.
 */
namespace miteRen.Presentation.Client.Model.Register;

public enum LayoutButtonType
{
	btnTileList,
	btnTableList,
	btnDetails,
}
