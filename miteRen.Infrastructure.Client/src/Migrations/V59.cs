using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20251103065400_V59")]
    public partial class V59 : Migration
    {
    }
}
