using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Infrastructure;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    [DbContext(typeof(PosDbContext))]
    [Migration("20261005092026_V73_Name2")]
    public partial class V73_Name2 : Migration
    {
    }
}
