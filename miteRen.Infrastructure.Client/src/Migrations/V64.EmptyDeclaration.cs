using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    public partial class V64 : Migration
    {
    }
}
