/*
 * Names the supported databases: main, code table and logs.
 */
namespace miteRen.Infrastructure.Client.Services;
public enum SupportDatabase
{
    Main,
    CodeTable,
    Logs,
}
