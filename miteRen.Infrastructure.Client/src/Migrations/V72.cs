#nullable disable

using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace miteRen.Infrastructure.Client.Migrations;

[DbContext(typeof(miteRen.Infrastructure.Client.Persistence.App.PosDbContext))]
[Migration("20260715055746_V72")]
public partial class V72 : Migration
{
}
