using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Sqlite.Metadata;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations;

/// <inheritdoc />
[DbContext(typeof(PosDbContext))]
[Migration("20231004060049_V1")]
public partial class V1 : Migration
{
}
