using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using miteRen.Infrastructure.Client.Persistence.App;

#nullable disable

namespace miteRen.Infrastructure.Client.Migrations
{
    partial class PosDbContextModelSnapshot : ModelSnapshot
    {
    }
}
