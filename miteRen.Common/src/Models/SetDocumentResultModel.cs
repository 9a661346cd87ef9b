/*
 * Carries a success flag, an error message that starts empty, and documents limited to
 * DocumentHeadDto or its subtypes.
 */
using miteRen.Common.DTOs.Document;
using System.ComponentModel.DataAnnotations;

namespace miteRen.Common.Models
{
    public class SetDocumentResultModel<TEntity> where TEntity : DocumentHeadDto
    {    
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; } = string.Empty;
        public List<TEntity> Documents { get; set; } = [];
    }
}
