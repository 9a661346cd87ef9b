/*
 * Pairs a program name with its version, and ToString joins them for display.
 */
namespace miteRen.Common.DTOs;

public class BackendVersionDto
{
    public BackendVersionDto(string programName, string programVersion)
    {
        this.ProgramName = programName;
        this.ProgramVersion = programVersion;
    }
    public string ProgramName { get; set; }
    public string ProgramVersion { get; set; }
    /// <summary>
    /// Joins the two with one space; a null part is concatenated as empty, which leaves a lone
    /// leading or trailing space.
    /// </summary>
    public override string ToString()
    {
        return this.ProgramName + " " + this.ProgramVersion;
    }
}
