/*
 * Blazor test page that loads sample data once on initialization. It opens a context from the
 * injected factory and reads up to ten items, persons and item groups, plus all VAT items, into
 * lists for the page.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.EntityFrameworkCore;
using miteRen.Core.Domain.Client.Entities;
using miteRen.Infrastructure.Client.Persistence.App;

namespace miteRen.Presentation.Client.Pages.Test
{
    public partial class PosDbContextPageTest
    {
        [Inject]
        private IPosDbContextFactory dbFactory { get; set; }

        /// <summary>
        /// The lists start empty, so they are never null even when loading fails.
        /// </summary>
        private List<Item> items = new List<Item>();
        private List<ItemGroup> itemGroups = new List<ItemGroup>();
        private List<LegalPerson> persons = new List<LegalPerson>();
        private List<VatItem> vatItems = new List<VatItem>();

        protected override async Task OnInitializedAsync()
        {
            await LoadData();
        }

        protected async Task LoadData()
        {
            try
            {
                // The context is disposed when the method exits, but the loaded lists outlive it.
                using var dbContext = await dbFactory.CreateDbContextAsync();

                // Include eager-loads each item's group and VAT so they are filled in the returned
                // entities.
                items = dbContext.Items
                        .Include(j => j.ItemGroup)
                        .Include(j => j.ItemVat).Take(10).ToList();

                persons = dbContext.LegalPersons.Take(10).ToList();

                itemGroups = dbContext.ItemGroups.Take(10).ToList();

                vatItems = dbContext.VatItems.Include(i => i.VatRates).ToList();

            }
            catch (Exception e)
            {

            }
        }


    }
}
