/*
 * A tile schema's display mode and groups. The Mode setter passes its value through
 * TileSchemaModes.Resolve.
 */
namespace miteRen.Common.Models.TileSchemas
{
    public sealed class TileSchemaDefinition
    {
        private int mode;

        public int Mode
        {
            get => mode;
            set => mode = TileSchemaModes.Resolve(value);
        }

        public List<TileGroupDefinition> Groups { get; set; } = [];
    }

    public static class TileSchemaModes
    {
        public const int Tabbed = 0;
        public const int GroupNavigation = 1;

        /// <summary>
        /// Any value other than GroupNavigation collapses to Tabbed: 1 stays 1, while 5 or -1
        /// become 0.
        /// </summary>
        public static int Resolve(int mode) => mode == GroupNavigation ? GroupNavigation : Tabbed;
    }
}
