/*
 * Marks entities that carry a settable, nullable time of their last synchronization.
 */
namespace miteRen.Common.Interfaces;

public interface IEntityWithSyncInfo
{
    DateTime? LastSyncTime { get; set; }
}
