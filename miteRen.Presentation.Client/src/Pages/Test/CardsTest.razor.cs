/*
 * Builds a fixed demo data set for a card-list page and exposes it to the Razor markup.
 * OnInitialized creates a five-line markup fragment, five TestModel cards, one action and five
 * priced items. It then wraps the cards in a CardListModel, sets fixed sizes and makes the
 * filtered set start equal to the full set. The two action callbacks accept the card's response
 * and complete without doing anything.
 */
using miteRen.Common.UI.Shared.Model.CardList;
using Microsoft.AspNetCore.Components;

namespace miteRen.Presentation.Client.Pages.Test;

public partial class CardsTest : ComponentBase
{
    /// <summary>
    /// Holds the fragment produced by AddContent; it stays null until OnInitialized assigns it.
    /// </summary>
    RenderFragment? fragment { get; set; }
    /// <summary>
    /// Returns a delegate rather than markup, so the five lines are written each time the fragment
    /// is rendered.
    /// </summary>
    RenderFragment AddContent() => builder =>
    {
        // The sequence numbers 1 to 5 are fixed constants, as the render tree diffing expects a
        // stable number for each call site.
        builder.AddMarkupContent(1, "Test content 1<br />");
        builder.AddMarkupContent(2, "Test content 2<br />");
        builder.AddMarkupContent(3, "Test content 3<br />");
        builder.AddMarkupContent(4, "Test content 4<br />");
        builder.AddMarkupContent(5, "Test content 5<br />");
    };

    /// <summary>
    /// Replaced in OnInitialized; the initial empty instance means the markup never sees a null
    /// model.
    /// </summary>
    private CardListModel<TestModel> cardModel = new();
    /// <summary>
    /// One list instance shared by every TestModel below, so adding to it changes the items of all
    /// five cards at once.
    /// </summary>
    private List<TestModelItem> items = new();

    protected override void OnInitialized()
    {
        fragment = AddContent();
        // Each card gets the same items reference while it is still empty; the items added further
        // down still show in every card because nothing is copied.
        List<TestModel> testCards = new List<TestModel>()
        {
            new TestModel()
            {
                Item = items
            },
            new TestModel()
            {
                Item = items
            },
            new TestModel()
            {
                Item = items
            },
            new TestModel()
            {
                Item = items
            },
            new TestModel()
            {
                Item = items
            },
        };

        // A single action with id "continue" is reused as both the header and the footer action of
        // every card.
        List<CardActionModel> headerActions = new List<CardActionModel>();
        headerActions.Add(new CardActionModel()
        {
            Id = "continue",
            Name = "Nadaljuj račun"
        });



        // The items must be added before cardModel is built, because the first card's Summary
        // reads items.Count and the price sum at that moment; adding them later would leave Count
        // 0 and Total 0.
        items.Add(new TestModelItem()
        {
            Name = "Test item 1",
            Price = 10.52M
        });

        items.Add(new TestModelItem()
        {
            Name = "Test item 2",
            Price = 11.52M
        });

        items.Add(new TestModelItem()
        {
            Name = "Test item 3",
            Price = 12.52M
        });

        items.Add(new TestModelItem()
        {
            Name = "Test item 4",
            Price = 13.52M
        });

        items.Add(new TestModelItem()
        {
            Name = "Test item 5",
            Price = 14.52M
        });


        cardModel = new CardListModel<TestModel>()
        {
            Items = new List<CardListItem<TestModel>>()
            {
                new CardListItem<TestModel>()
                {
                    // Only this card gets a Summary: Count is 5 and Total is 10.52 + 11.52 + 12.52
                    // + 13.52 + 14.52 = 62.60; with an empty list Total would fall back to 0.
                    HeaderTitle = "Title1",
                    HeaderActions = headerActions,
                    CardListItemObject = testCards.ElementAt(0),
                    Summary = new CardListSummary()
                    {
                        Count = items.Count,
                        Text = "Skupaj",
                        Total = items.Sum(s => s.Price).GetValueOrDefault(0)
                    },
                    FooterActions = headerActions
                   
                },
                new CardListItem<TestModel>()
                {
                    HeaderTitle = "Title2",
                    HeaderActions = headerActions,
                    CardListItemObject = testCards.ElementAt(1),
                    FooterActions = headerActions
                   
                },
                new CardListItem<TestModel>()
                {
                    HeaderTitle = "Title3",
                    HeaderActions = headerActions,
                    CardListItemObject = testCards.ElementAt(2),
                    FooterActions = headerActions
                   
                },
                new CardListItem<TestModel>()
                {
                    HeaderTitle = "Title4",
                    HeaderActions = headerActions,
                    CardListItemObject = testCards.ElementAt(3),
                    FooterActions = headerActions
                   
                },
                new CardListItem<TestModel>()
                {
                    HeaderTitle = "Title5",
                    HeaderActions = headerActions,
                    CardListItemObject = testCards.ElementAt(4),
                    FooterActions = headerActions
                  
                }
            },
            CardHeight = "200px",
            CardWidth = "200px",
            ContentHeight = "200px"
        };

        // The filtered set is given the same list as Items, so at start every card counts as
        // passing the filter.
        cardModel.ItemsFiltered = cardModel.Items;
    }

    /// <summary>
    /// Header and footer callbacks both return a finished task and ignore the response.
    /// </summary>
    Task OnHeaderActionClicked(CardActionResponseModel<TestModel> response)
    {
        return Task.CompletedTask;
    }

    Task OnFooterActionClicked(CardActionResponseModel<TestModel> response)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Card payload; its default empty list is replaced by the shared items list in OnInitialized.
    /// </summary>
    public class TestModel
    {
        public List<TestModelItem> Item { get; set; } = new();
    }

    public class TestModelItem
    {
        public string Name { get; set; } = string.Empty;
        /// <summary>
        /// Nullable, so the summary uses the nullable Sum overload, which skips null prices, and
        /// GetValueOrDefault turns the result into a plain decimal.
        /// </summary>
        public decimal? Price { get; set; }

    }
}
