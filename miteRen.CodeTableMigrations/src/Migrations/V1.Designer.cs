namespace miteRen.CodeTableMigrations.Migrations;

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

[DbContext(typeof(CodeTableDbContext))]
[Migration("20231004060201_V1")]
public partial class V1 : Migration
{
}
