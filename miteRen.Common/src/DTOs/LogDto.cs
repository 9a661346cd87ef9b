/*
 * One log record; each new instance gets an identifier from GuidHelper.GetUUID and the local time
 * of creation, with empty text fields and error code zero.
 */
using miteRen.Common.Enumerations;
using miteRen.Common.Utils;

using System;

namespace miteRen.Common.DTOs
{
    [Serializable]
    public class LogDto
    {
        public string Id { get; set; } = GuidHelper.GetUUID();
        public LogType LogType { get; set; }
        public DateTime LogTime { get; set; } = DateTime.Now;
        public string LogTitle { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public int ErrorCode { get; set; } = 0;
        public string CallStack { get; set; } = string.Empty;
    }
}
