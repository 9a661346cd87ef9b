using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    [DbContext(typeof(PosDbContext))]
    [Migration("20260607084010_V68")]
    public partial class V68 : Migration
    {
    }
}
