using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    // These migrations came without their Up and Down. The tables they changed are created in
    // their current shape by V0_MissingTables, V1, V25 and V58, so on a new database they have
    // nothing left to do; on an existing database they were applied long ago.

    public partial class V55
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V59
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V60
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V63
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V65
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V69
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V71
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }

    public partial class V72
    {
        protected override void Up(MigrationBuilder migrationBuilder) { }
    }
}
