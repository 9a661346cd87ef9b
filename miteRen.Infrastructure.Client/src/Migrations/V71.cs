/*
 * Registers a partial migration class with EF Core for PosDbContext, which orders migrations by
 * the timestamp prefix of their ids.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Infrastructure.Client.Migrations;

#pragma warning disable CS0108, CS0114, CS9107, CS8618

[DbContext(typeof(PosDbContext))]
[Migration("20260619100000_V71")]
public partial class V71 : Migration
{
    /// <summary>
    /// EF Core creates migrations through a public parameterless constructor.
    /// </summary>
    public V71()
    {
    }
}

#pragma warning restore CS0108, CS0114, CS9107, CS8618
