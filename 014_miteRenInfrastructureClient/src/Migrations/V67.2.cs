using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    [DbContext(typeof(Persistence.App.PosDbContext)), Migration("20260429065148_V67")]
    public partial class V67 : Migration
    {
    }
}
