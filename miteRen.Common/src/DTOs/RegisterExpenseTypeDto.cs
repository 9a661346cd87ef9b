namespace miteRen.Common.DTOs
{
    /// <summary>
    /// Id and name pair for an expense type.
    /// </summary>
    public class RegisterExpenseTypeDto
    {
        public string Id { get; set; } = string.Empty;
        public string Name { get; set; } = string.Empty;
    }
}
