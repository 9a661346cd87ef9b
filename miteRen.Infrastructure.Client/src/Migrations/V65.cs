#pragma warning disable CA1814 // Prefer jagged arrays over multidimensional

namespace miteRen.Infrastructure.Client.Migrations
{
    using miteRen.Infrastructure.Client.Persistence.App;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;


    /// <inheritdoc />
    [DbContext(typeof(PosDbContext))]
    [Migration("20260330064529_V65")]
    public partial class V65 : Migration
    {
    }
}
