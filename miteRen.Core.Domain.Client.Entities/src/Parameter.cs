/*
 * Holds one named string setting, Name paired with Value, scoped by company, electronic device,
 * business premise and user ids, with an optional preset view mode.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Client.Entities
{
    public class Parameter : IEntityWithId<string>
    {
        public string Id { get; set; } = string.Empty;

        /// <summary>
        /// Parameter Key
        /// </summary>
        public string Name { get;  set; } = string.Empty;

        /// <summary>
        /// Parameter value
        /// </summary>
        public string Value { get;  set; } = string.Empty;
        
        public string CompanyId { get; set; } = string.Empty;
        public string ElectronicDeviceId { get; set; } = string.Empty;
        public string BuisnessPremiseId { get; set; } = string.Empty;
        public string UserId { get; set; } = string.Empty;

        /// <summary>
        /// Property initializers run before this body, so the empty-string Id is always replaced by
        /// GuidHelper.GetUUID().
        /// </summary>
        public Parameter()
        {
            Id =GuidHelper.GetUUID();
        }

        public  PresetViewMode? ViewMode { get; set; }

        /// <summary>
        /// Formats as "Name: Value"; for example, Name "Theme" and Value "Dark" give "Theme: Dark".
        /// </summary>
        public override string ToString()
        {
            return Name+": "+Value;
        }
    }
}
