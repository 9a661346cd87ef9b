/*
 * Code-behind for a Blazor component that lists a legal person's advances in a Telerik grid and
 * serves as a data provider and validator for an enclosing form. Each time parameters are set, it
 * builds working copies of the advances, takes off amounts already claimed in UsedAdvances, and
 * re-points the current selection at those copies. The grid selection handler replaces the
 * selection. GetComponentData hands on one selected advance, and IsValid rejects a selection with
 * no money left.
 */
using AutoMapper;
using miteRen.Common.DTOs;
using miteRen.Common.Interfaces;
using GeneratedLocalization.miteRen.Common.Localization;
using GeneratedLocalization.miteRen.Infrastructure.Client;
using Microsoft.AspNetCore.Components;
using MediatR;
using miteRen.Common.UI.Services.Dialog.Model;
using miteRen.Core.Domain.Client.Enums;
using Telerik.Blazor.Components;
using Telerik.DataSource;
using Telerik.DataSource.Extensions;
using miteRen.Common.UI.Services.Dialog;

namespace miteRen.Presentation.Client.Shared.Components.LegalPerson
{
    public partial class LegalPersonAdvances : IComponentDataProvider, IComponentDataValidator
    {
        [Inject]
        private ISDialogService DialogService { get; set; }

        [Inject]
        private CommonLocalizer commonLoc { get; set; }


        [Inject]
        private ClientLocalizer loc { get; set; }


        [Inject]
        private IMapper Mapper { get; set; }

        [Inject]
        private IMediator Mediator { get; set; }

        [Parameter]
        public LegalPersonDto LegalPerson { get; set; } = new();


        [Parameter]
        public List<AdvanceDto> UsedAdvances { get; set; } = [];


        private bool IsOk { get; set; } = true;

        private AdvanceDto Advance { get; set; } = new();
        private List<AdvanceDto> Advances { get; set; } = [];

        private List<AdvanceDto> AdvanceList { get; set; } = [];


        private TelerikGrid<AdvanceDto> advanceGrid { get; set; }

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            if (LegalPerson != null)
            {
                // Building new DTOs keeps the subtraction below from changing the objects held by
                // LegalPerson, so the subtraction starts again from the original figures on every
                // parameter set.
                AdvanceList = LegalPerson.Advances.Select(s => new AdvanceDto
                {
                    AdvanceId = s.AdvanceId,
                    Available = s.Available,
                    ChangeStatus = s.ChangeStatus,
                    Date = s.Date,
                    InternalNumber = s.InternalNumber,
                    ItemCode = s.ItemCode,
                    IsWholesale = s.IsWholesale,
                    Recieved = s.Recieved,
                    Used = s.Used,
                    Year = s.Year,
                    Using = s.Using
                }).ToList();

                foreach (var advance in UsedAdvances)
                {
                    // An advance is identified by InternalNumber together with Year; UsedAdvances
                    // entries with no match are ignored.
                    var usedAdvance = AdvanceList.FirstOrDefault(f => f.InternalNumber.Equals(advance.InternalNumber) && f.Year == advance.Year);
                    if (usedAdvance != null)
                    {
                        // If Available is 100 and Using is 30, Available becomes 70 and Used rises
                        // by 30; repeated entries subtract again.
                        usedAdvance.Available = usedAdvance.Available - advance.Using;
                        usedAdvance.Used = usedAdvance.Used + advance.Using;
                    }
                }

                // Selected items are swapped for the freshly rebuilt copies so their Available
                // reflects the subtraction; items with no match stay as they were.
                Advances = Advances.Select(a => AdvanceList.FirstOrDefault(f => f.InternalNumber.Equals(a.InternalNumber) && f.Year == a.Year) ?? a).ToList();
                if (!Advances.Any() && AdvanceList.Any())
                {
                    Advances.Add(AdvanceList.First());
                }
            }
        }

        /// <summary>
        /// Only one selected advance is handed on: the first with money left, else the first selected.
        /// </summary>
        public async Task<object> GetComponentData()
        {
            return await Task.FromResult(Advances.FirstOrDefault(w => w.Available > 0) ?? Advances.FirstOrDefault());
        }

        public async Task<bool> IsValid()
        {
            // The component is re-rendered before the check.
            await InvokeAsync(StateHasChanged);

            // Fails if every selected advance has Available of zero or less, or if nothing is
            // selected.
            if (!Advances.Where(w => w.Available > 0).Any())
            {
                await DialogService.ShowMessageBox(loc.GetDialogsAdvanceUsedTitle(), loc.GetDialogsAdvanceUsedMessage(), yesText: "OK");
                return false;
            }

            return IsOk;
        }

        private void OnSelected(IEnumerable<AdvanceDto> dtos)
        {
            Advances = dtos.ToList();
        }
    }
}
