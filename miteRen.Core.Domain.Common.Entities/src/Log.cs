/*
 * Holds one log record, keyed by a string id. Every property except LogType has an initializer, so
 * a new instance needs no setup before use.
 */
using System;
using miteRen.Common.Enumerations;
using miteRen.Common.Interfaces;
using miteRen.Common.Utils;

namespace miteRen.Core.Domain.Common.Entities
{
  public class Log : IEntityWithId<string>
  {
    public LogType LogType { get; set; }
    public string Id { get; set; } = GuidHelper.GetUUID();
    /// <summary>
    /// Local time, taken when the object is constructed, not when it is saved.
    /// </summary>
    public DateTime LogTime { get; set; } = DateTime.Now;
    public string LogTitle { get; set; } = string.Empty;
    public int ErrorCode { get; set; } = 0;
    public string Value { get; set; } = string.Empty;
    public string CallStack { get; set; } = string.Empty;
  }
}
