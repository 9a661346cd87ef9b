/*
 * Gives the V70 Entity Framework Core migration a public parameterless constructor with an empty
 * body.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.Extensions.DependencyInjection;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    /// <inheritdoc />
    public partial class V70 : Migration
    {
        /// <summary>
        /// Runs only the implicit base Migration constructor, then does nothing further.
        /// </summary>
        public V70()
        {
        }
    }
}
