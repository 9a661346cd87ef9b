/*
 * Creates the Logs table for LogDbContext in Up and drops it in Down.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace miteRen.Logger.Migrations
{
    /// <summary>
    /// Creates the Logs table.
    /// </summary>
    [DbContext(typeof(LogDbContext))]
    [Migration("20261213101633_V1")]
    public partial class V1 : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Every column is NOT NULL. Id is a TEXT key, and LogTime is stored as TEXT because
            // SQLite has no date column type.
            migrationBuilder.CreateTable(
                name: "Logs",
                columns: table => new
                {
                    Id = table.Column<string>(type: "TEXT", nullable: false),
                    LogType = table.Column<int>(type: "INTEGER", nullable: false),
                    LogTime = table.Column<DateTime>(type: "TEXT", nullable: false),
                    LogTitle = table.Column<string>(type: "TEXT", nullable: false),
                    ErrorCode = table.Column<int>(type: "INTEGER", nullable: false),
                    Value = table.Column<string>(type: "TEXT", nullable: false),
                    CallStack = table.Column<string>(type: "TEXT", nullable: false)
                },
                constraints: table =>
                {
                    // The string Id is the only key, so two entries with the same Id cannot both
                    // be stored.
                    table.PrimaryKey("PK_Logs", x => x.Id);
                });
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Dropping the table also removes every stored log row.
            migrationBuilder.DropTable(
                name: "Logs");
        }
    }
}
