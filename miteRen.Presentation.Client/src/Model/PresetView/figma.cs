using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Telerik.Blazor;


namespace miteRen.Presentation.Client.Model.PresetView
{
    #region [1. GridModel]
    /// <summary>
    /// Grid model.
    /// Omogućava definisanje i dohvatanje postavki kolona za tabelarni prikaz.
    /// </summary>
    public class GridModel<T>
    {
        #region [1.1. Public methods]
        /// <summary>
        /// Dohvata postavke jedne kolone na osnovu naziva polja.
        /// </summary>
        /// <param name="Field">Naziv polja (kolone) koje se traži.</param>
        /// <returns>
        /// Postavke kolone (<see cref="GridColumnSettingsModel"/>) ako je pronađena, 
        /// inače <c>null</c>.
        /// </returns>
        public virtual GridColumnSettingsModel? GetColumn(string Field)
        {
            // Matching is exact and case-sensitive, and a column whose Field is null never
            // matches. Because the search runs over the list sorted by Order, the lowest Order
            // wins when two columns share a Field.
            return GetColumns().FirstOrDefault(f => f.Field?.Equals(Field) ?? false);
        }
        /// <summary>
        /// Builds the column list from this model's own properties by reflection, sorted by Order
        /// for display.
        /// </summary>
        public virtual List<GridColumnSettingsModel> GetColumns()
        {
            List<GridColumnSettingsModel> column = new List<GridColumnSettingsModel>();
            // Every property returned here must hold a GridColumnSettingsModel, or the cast below
            // throws InvalidCastException. Adding a property of another type to a columns model
            // breaks every call to this method.
            List<PropertyInfo> properties = Common.Extensions.Extensions.GetAllProperties(this);

            // A property left null, for example a column the constructor never assigns, is skipped
            // rather than shown.
            column.AddRange(properties
                .Cast<PropertyInfo>()
                .Select(property => new
                {
                    property,
                    column = (GridColumnSettingsModel)property.GetValue(this)!
                })
                .Where(a => a.column != null)
                .Select(a => a.column)
            );

            // OrderBy is stable, so columns with equal Order keep their reflection order. Gaps in
            // Order, such as 0, 1, 4, 5, are allowed and only affect relative position.
            return column.OrderBy(f => f.Order).ToList();
        }
        /// <summary>
        /// Pairs each column with the row actions found for it. Unlike the parameterless overload,
        /// this list is not sorted by Order, so callers that need display order must sort it.
        /// </summary>
        public virtual List<(GridColumnSettingsModel, Dictionary<string, Func<object, Task>>)> GetColumns(Dictionary<string, Func<object, Task>> Actions)
        {
            List<(GridColumnSettingsModel, Dictionary<string, Func<object, Task>>)> column = new();
            // The same property rule applies here: each property must hold a
            // GridColumnSettingsModel, or the cast throws.
            List<PropertyInfo> properties = Common.Extensions.Extensions.GetAllProperties(this);
            foreach (PropertyInfo property in properties)
            {
                var a = (GridColumnSettingsModel)property.GetValue(this)!;
                if (a != null)
                {
                    // A new dictionary is created per column, so an empty dictionary means no
                    // action was registered for that column.
                    Dictionary<string, Func<object, Task>> actionDictionary = new();
                    // Actions are looked up by the column's Field, not by the property name. For
                    // the Quantity column the keys are "Quantity", "Quantity_Up" and
                    // "Quantity_Down". For the Item column the key is "Name". A null Field falls
                    // back to "", "_Up" and "_Down". Actions must not be null.
                    Actions.TryGetValue(a.Field ?? string.Empty, out Func<object, Task> action);
                    Actions.TryGetValue((a.Field ?? string.Empty) + "_Up", out Func<object, Task> up);
                    Actions.TryGetValue((a.Field ?? string.Empty) + "_Down", out Func<object, Task> down);
                    // The caller's keys are mapped to the fixed keys "action", "up" and "down",
                    // which are what the grid reads.
                    if (action != null) actionDictionary.Add("action", action);
                    if (up != null) actionDictionary.Add("up", up);
                    if (down != null) actionDictionary.Add("down", down);
                    column.Add((a, actionDictionary));
                }

            }
            return column;
        }
        /// <summary>
        /// Ažurira svojstvo (<see cref="PropertyInfo"/>) tako što postavlja
        /// novu vrednost za određenu kolonu.
        /// </summary>
        /// <param name="Column">Objekat koji sadrži nove postavke kolone.</param>
        public virtual void SetColumn(GridColumnSettingsModel Column)
        {
            foreach (var prop in Common.Extensions.Extensions.GetAllProperties(this))
            {
                var colValue = (GridColumnSettingsModel)prop.GetValue(this)!;
                if (colValue != null && (colValue.Field?.Equals(Column.Field) ?? false))
                {
                    prop.SetValue(this, Column);
                }
            }
        }
        /// <summary>
        /// Reads the cell value by looking up a public property named Column.Field on the row's
        /// runtime type. A null row, a null Field, or a name with no matching property yields null,
        /// so a mistyped Field shows an empty cell instead of failing.
        /// </summary>
        public virtual object? GetValue(T Object, GridColumnSettingsModel Column)
        {
            var prop = Object?.GetType().GetProperty(Column.Field ?? string.Empty);
            if (prop == null) return null;
            return prop.GetValue(Object);
        }
        #endregion

    }
    #endregion
    #region [2. GridColumnsModel]
    /// <summary>
    /// Osnovni model postavki grid-a.
    /// </summary>
    [Serializable]
    public class GridColumnsModel
    {
    }
    #endregion
    #region [3. InvoiceItemGridColumnsModel]
    /// <summary>
    /// Grid model kolona za prikaz stavki računa.
    /// Specifičan za potrebe prikaza stavki računa u tabelarnom prikazu.
    /// </summary>
    [Serializable]
    public class InvoiceItemGridColumnsModel : GridModel<miteRen.Presentation.Client.Model.Register.RegisterInvoiceItem>
    {
        #region [3.1. Definisanje kolona]
        /// <summary>
        /// Šifra artikla.
        /// </summary>
        public GridColumnSettingsModel ItemCode { get; set; }

        /// <summary>
        /// Naziv artikla.
        /// </summary>
        public GridColumnSettingsModel Item { get; set; }

        /// <summary>
        /// Serijski broj artikla.
        /// </summary>
        public GridColumnSettingsModel SerialNumber { get; set; }

        /// <summary>
        /// Šarža artikla.
        /// </summary>
        public GridColumnSettingsModel BatchNumber { get; set; }

        /// <summary>
        /// PDV stopa artikla.
        /// </summary>
        public GridColumnSettingsModel VAT { get; set; }

        /// <summary>
        /// Procenat popusta.
        /// </summary>
        public GridColumnSettingsModel Discount { get; set; }

        /// <summary>
        /// Količina artikla.
        /// </summary>
        public GridColumnSettingsModel Quantity { get; set; }

        /// <summary>
        /// Vrednost stavke računa.
        /// </summary>
        public GridColumnSettingsModel Value { get; set; }

        /// <summary>
        /// Jedinica mere artikla.
        /// </summary>
        public GridColumnSettingsModel Unit { get; set; }
        #endregion

        #region [3.2. Constructor - Podešavanje izgleda kolona]
        /// <summary>
        /// Inicijalizuje modele kolona za prikaz stavki računa.
        /// Podešava parametre tabele poput naslova, formata, poravnanja i širine.
        /// </summary>
        public InvoiceItemGridColumnsModel()
        {
            // Each Field must equal a property name on the row type, because GetValue and the
            // action lookup both use it. That is why Item uses "Name", VAT uses "VATRateString"
            // and Unit uses "MeasurementUnit" instead of the property names here. Order sets the
            // position of each column. BatchNumber has Order 8, so it appears after Unit (7), even
            // though it is declared before it.
            ItemCode = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 0, nameof(ItemCode), "Items.BarcodeOrID", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "hCenter");
            Item = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 1, "Name", "Invoices.Item", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemName", columnType: Common.Enumerations.ColumnType.Button);
            SerialNumber = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 2, nameof(SerialNumber), "Items.SerialNumber", textAlign: Telerik.Blazor.ColumnTextAlign.Left, className: "hRight", itemClassName: "hCenter", columnType: Common.Enumerations.ColumnType.Enter);
            VAT = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 3, "VATRateString", "Items.VATRate", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "hCenter");
            Discount = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 4, "DiscountPercent", "Invoices.Discount", "n2", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "iconBlueColor btnDiscount", columnType: Common.Enumerations.ColumnType.Percentage);
            // This runs after the constructor, so Right overrides the Left passed in the argument
            // list.
            Discount.TextAlign = Telerik.Blazor.ColumnTextAlign.Right;
            Quantity = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 5, nameof(Quantity), "Invoices.Quantity", "n2", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemQuantity", columnType: Common.Enumerations.ColumnType.AddRemove);
            Value = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 6, nameof(Value), "Invoices.Value", "n2", className: "hRight", itemClassName: "hRight", columnType: Common.Enumerations.ColumnType.Decimal);
            Unit = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 7, "MeasurementUnit", "Items.Unit", textAlign: Telerik.Blazor.ColumnTextAlign.Left);
            BatchNumber = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 8, nameof(BatchNumber), "Items.BatchNumber", textAlign: Telerik.Blazor.ColumnTextAlign.Left, className: "hRight", itemClassName: "hCenter", columnType: Common.Enumerations.ColumnType.Enter);

        }
        #endregion
    }
    #endregion

    #region [4. InvoiceItemGridSettingsModel]
    /// <summary>
    /// Grid kolone postavki za prikaz stavki računa.
    /// </summary>
    [Serializable]
    public class InvoiceItemGridSettingsModel : GridColumnsModel
    {
        /// <summary>
        /// Kolone za prikaz stavki računa.
        /// </summary>
        public InvoiceItemGridColumnsModel Columns { get; set; } = new InvoiceItemGridColumnsModel();
    }
    #endregion
    #region [5. DeliveryNoteItemGridColumnsModel]
    /// <summary>
    /// Grid model kolona za prikaz stavki otpremnice.
    /// Specifičan za potrebe prikaza stavki otpremnice u tabelarnom prikazu.
    /// </summary>
    [Serializable]
    public class DeliveryNoteItemGridColumnsModel : GridModel<miteRen.Presentation.Client.Model.Register.DeliveryNote.RegisterDeliveryNoteItem>
    {
        #region [5.1. Definisanje kolona]
        /// <summary>
        /// Šifra artikla.
        /// </summary>
        public GridColumnSettingsModel ItemCode { get; set; }

        /// <summary>
        /// Naziv artikla.
        /// </summary>
        public GridColumnSettingsModel Item { get; set; }

        /// <summary>
        /// Serijski broj artikla.
        /// </summary>
        public GridColumnSettingsModel SerialNumber { get; set; }

        /// <summary>
        /// PDV stopa artikla.
        /// </summary>
        public GridColumnSettingsModel VAT { get; set; }

        /// <summary>
        /// Procenat popusta.
        /// </summary>
        public GridColumnSettingsModel Discount { get; set; }

        /// <summary>
        /// Procenat popusta 2.
        /// </summary>
        public GridColumnSettingsModel Discount2 { get; set; }
        /// <summary>
        /// Procenat popusta 3.
        /// </summary>
        public GridColumnSettingsModel Discount3 { get; set; }

        /// <summary>
        /// Količina artikla.
        /// </summary>
        public GridColumnSettingsModel Quantity { get; set; }

        /// <summary>
        /// Vrednost stavke otpremnice.
        /// </summary>
        public GridColumnSettingsModel Value { get; set; }
        /// <summary>
        /// Vrednost stavke otpremnice bez PDV-a.
        /// </summary>
        public GridColumnSettingsModel ValueWithoutVAT { get; set; }

        /// <summary>
        /// Jedinica mere artikla.
        /// </summary>
        public GridColumnSettingsModel Unit { get; set; }
        #endregion

        #region [5.2. Constructor - Podešavanje izgleda kolona]
        /// <summary>
        /// Inicijalizuje modele kolona za prikaz stavki otpremnice.
        /// Podešava parametre tabele poput naslova, formata, poravnanja i širine.
        /// </summary>
        public DeliveryNoteItemGridColumnsModel()
        {
            // SerialNumber and VAT are not assigned in this constructor, so they stay null and
            // GetColumns leaves them out. This is also why Order 2 and 3 are unused.
            ItemCode = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 0, nameof(ItemCode), "Items.BarcodeOrID", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "hCenter");
            Item = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 1, "Name", "Items.Item", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemName", columnType: Common.Enumerations.ColumnType.Button);
            Discount = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 4, "DiscountPercent", "Items.Discount", "n2", itemClassName: "iconBlueColor btnDiscount", columnType: Common.Enumerations.ColumnType.Percentage);
            // This overrides the default alignment. It must stay after the constructor call to
            // take effect.
            Discount.TextAlign = Telerik.Blazor.ColumnTextAlign.Right;
            Discount2 = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 5, "DiscountPercent2", "Items.Discount2", "n2", itemClassName: "iconBlueColor btnDiscount", columnType: Common.Enumerations.ColumnType.Percentage);
            Discount2.TextAlign = Telerik.Blazor.ColumnTextAlign.Right;
            // The column is hidden by default but stays in the list, so a saved layout can turn it
            // on. The bool overload of the constructor would set the same thing.
            Discount2.Visible = false;
            Discount3 = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 6, "DiscountPercent3", "Items.Discount3", "n2", itemClassName: "iconBlueColor btnDiscount", columnType: Common.Enumerations.ColumnType.Percentage);
            Discount3.TextAlign = Telerik.Blazor.ColumnTextAlign.Right;
            Discount3.Visible = false;
            Quantity = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 7, nameof(Quantity), "Items.Quantity", "n2", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemQuantity", columnType: Common.Enumerations.ColumnType.AddRemove);
            // Value and ValueWithoutVAT use the same control type and classes. Only Field and
            // title differ.
            Value = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 8, nameof(Value), "Items.Value", "n2", className: "hRight", itemClassName: "hRight", columnType: Common.Enumerations.ColumnType.Decimal);
            ValueWithoutVAT = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 9, nameof(ValueWithoutVAT), "Items.ValueWithoutVAT", "n2", className: "hRight", itemClassName: "hRight", columnType: Common.Enumerations.ColumnType.Decimal);
            Unit = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 10, "MeasurementUnit", "Items.Unit", textAlign: Telerik.Blazor.ColumnTextAlign.Left);
        }
        #endregion
    }
    #endregion
    #region [6. DeliveryNoteItemGridSettingsModel]
    /// <summary>
    /// Grid model sa postavkama za prikaz stavki otpremnice.
    /// </summary>
    [Serializable]
    public class DeliveryNoteItemGridSettingsModel : GridColumnsModel
    {
        /// <summary>
        /// Kolone za prikaz stavki otpremnice.
        /// </summary>
        public DeliveryNoteItemGridColumnsModel Columns { get; set; } = new DeliveryNoteItemGridColumnsModel();
    }
    #endregion
    #region [7. GridColumnSettingsModel]
    /// <summary>
    /// Predstavlja postavke kolone u tabelarnom prikazu (grid-u).
    /// Sadrži informacije o vidljivosti, nazivu, formatu prikaza, širini i klasi kolone.
    /// </summary>
    [Serializable]
    public class GridColumnSettingsModel
    {
        #region [7.1. Definisanje atributa]
        /// <summary>
        /// Default vidljivost za presed prikaz
        /// </summary>
        [JsonIgnore]
        public Common.Enumerations.PresetViewMode DefaultVisibility { get; set; }
        /// <summary>
        /// Redosled prikazivanja kolone u tabeli.
        /// </summary>
        public int Order { get; set; } = 0;
        /// <summary>
        /// Indikator da li je kolona vidljiva u tabeli.
        /// </summary>
        public bool Visible { get; set; } = true;
        /// <summary>
        /// Naziv polja koje se prikazuje u koloni.
        /// </summary>
        [JsonIgnore]
        public string? Field { get; set; }
        /// <summary>
        /// Naslov prikazan u zaglavlju kolone.
        /// </summary>
        [JsonIgnore]
        public string? Title { get; set; }
        /// <summary>
        /// Format prikaza vrednosti u koloni (npr. "dd.MM.yyyy", "N2").
        /// </summary>
        [JsonIgnore]
        public string? DisplayFormat { get; set; }
        /// <summary>
        /// Poravnanje teksta u koloni (nullable).
        /// </summary>
        [JsonIgnore]
        public ColumnTextAlign? TextAlign { get; set; }
        /// <summary>
        /// Širina kolone u pikselima ili procentualnoj vrednosti.
        /// </summary>
        public string Width { get; set; }
        /// <summary>
        /// Maksimalna širina kolona u piskelima na mobilnim uredjajima
        /// </summary>
        [JsonIgnore]
        public decimal? MaxResizableWidth { get; set; }
        /// <summary>
        /// Klasa kolone
        /// </summary>
        [JsonIgnore]
        public string? Class { get; set; }
        /// <summary>
        /// Klasa iktonog elementa/dugmeta
        /// </summary>
        [JsonIgnore]
        public string? ItemClass { get; set; }
        /// <summary>
        /// Tip kolona 
        /// </summary>
        [JsonIgnore]
        public Common.Enumerations.ColumnType ColumnType { get; set; }

        /// <summary>
        /// The optional parameters are usually passed by name, as in the column models above.
        /// Passing a string as the fifth positional argument selects this overload, where it
        /// becomes the display format.
        /// </summary>
        public GridColumnSettingsModel(Common.Enumerations.PresetViewMode defaultVisibility, int order, string field, string title, string? displayFormat = null, ColumnTextAlign? textAlign = null, string? width = null, decimal? maxResizableWidth = null, string? className = null, string? itemClassName = null, Common.Enumerations.ColumnType columnType = Common.Enumerations.ColumnType.None)
        {
            DefaultVisibility = defaultVisibility;
            Order = order;
            Field = field;
            Title = title;
            DisplayFormat = displayFormat;
            TextAlign = textAlign;
            Width = width;
            MaxResizableWidth = maxResizableWidth;
            Class = className;
            ItemClass = itemClassName;
            ColumnType = columnType;
        }
        /// <summary>
        /// A bool fifth argument selects this overload. All other values are set by the main
        /// constructor first, and then visibility overrides the default of true.
        /// </summary>
        public GridColumnSettingsModel(Common.Enumerations.PresetViewMode defaultVisibility, int order, string field, string title, bool visibility, string? displayFormat = null, ColumnTextAlign? textAlign = null, string? width = null, decimal? maxResizableWidth = null, string? className = null, string? itemClassName = null, Common.Enumerations.ColumnType columnType = Common.Enumerations.ColumnType.None)
            : this(defaultVisibility, order, field, title, displayFormat, textAlign, width, maxResizableWidth, className, itemClassName, columnType)
        {
            Visible = visibility;
        }
        /// <summary>
        /// This constructor is used for deserialization. Field, Title and the other ignored members
        /// stay null, Order stays 0, and Visible stays true until they are set.
        /// </summary>
        public GridColumnSettingsModel() { }
        #endregion
        #region [7.2. Overrides]

        /// <summary>
        /// Returns the Field, or an empty string when Field is null.
        /// </summary>
        public override string ToString()
        {
            return Field ?? string.Empty;
        }

        #endregion
    }
    #endregion

    #region [16. IssuedDeliveryNotesGridColumnsModel]
    /// <summary>
    /// Grid model kolona za prikaz izdatih otpremnica.
    /// Specifičan za potrebe prikaza izdatih otpremnica u tabelarnom prikazu.
    /// </summary>
    [Serializable]
    public class IssuedDeliveryNotesGridColumnsModel : GridModel<Common.DTOs.Document.DeliveryNote.DeliveryNoteDto>
    {
        #region [16.1. Definisanje kolona]
        /// <summary>
        /// Broj izdatnice.
        /// </summary>
        public GridColumnSettingsModel InternalNumber { get; set; }
        /// <summary>
        /// Fiskalna godina izdatnice.
        /// </summary>
        public GridColumnSettingsModel Year { get; set; }
        /// <summary>
        /// Datum izdatnice.
        /// </summary>
        public GridColumnSettingsModel Date { get; set; }
        /// <summary>
        /// Ukupna vrednost izdatnice.
        /// </summary>
        public GridColumnSettingsModel Amount { get; set; }
        /// <summary>
        /// Ukupna vrednost izdatnice bez poreza.
        /// </summary>
        public GridColumnSettingsModel AmountWithoutVAT { get; set; }
        /// <summary>
        /// Kupac.
        /// </summary>
        public GridColumnSettingsModel LegalPerson { get; set; }
        /// <summary>
        /// Prodavnica.
        /// </summary>
        public GridColumnSettingsModel Shop { get; set; }
        /// <summary>
        /// Krajni datum valute.
        /// </summary>
        public GridColumnSettingsModel PaymentDueDate { get; set; }
        #endregion

        #region [16.2. Constructor - Podešavanje izgleda kolona]
        /// <summary>
        /// Inicijalizuje modele kolona za prikaz izdatih otpremnica.
        /// Podešava parametre tabele poput naslova, formata, poravnanja i širine.
        /// </summary>
        public IssuedDeliveryNotesGridColumnsModel()
        {
            // Every column here shares a maximum resizable width of 250.
            int maxResizableWidth = 250;
            // The nameof references on the DTO keep each Field in step with the property names, so
            // renaming a DTO property updates the Field at compile time.
            InternalNumber = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 0, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.DeliveryNoteBackendNumber), "DeliveryNotes.Issued.Number", maxResizableWidth: maxResizableWidth);
            Year = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 1, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.Year), "DeliveryNotes.Issued.Year", maxResizableWidth: maxResizableWidth);
            Date = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 2, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.DeliveryNoteDate), "DeliveryNotes.Issued.Date", displayFormat: "dd.MM.yyyy", maxResizableWidth: maxResizableWidth, columnType: Common.Enumerations.ColumnType.Date);
            Amount = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 3, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.TotalAmount), "DeliveryNotes.Issued.Amount", maxResizableWidth: maxResizableWidth, columnType: Common.Enumerations.ColumnType.Decimal);
            AmountWithoutVAT = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 4, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.TotalAmountWithoutVAT), "DeliveryNotes.Issued.AmountWithoutVAT", maxResizableWidth: maxResizableWidth, columnType: Common.Enumerations.ColumnType.Decimal);
            LegalPerson = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 5, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.CustomerName), "DeliveryNotes.Issued.Customer", maxResizableWidth: maxResizableWidth);
            // Passing "N2" as the fourth positional argument sets the display format for this
            // column.
            Shop = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 6, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.ShopName), "DeliveryNotes.Issued.Shop", "N2", textAlign: Telerik.Blazor.ColumnTextAlign.Right, maxResizableWidth: maxResizableWidth, itemClassName: nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.TotalPayment));
            PaymentDueDate = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 7, nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.PaymentDate), "DeliveryNotes.Issued.PaymentDueDate", "dd.MM.yyyy", textAlign: Telerik.Blazor.ColumnTextAlign.Right, maxResizableWidth: maxResizableWidth, itemClassName: nameof(Common.DTOs.Document.DeliveryNote.DeliveryNoteDto.TotalPayment), columnType: Common.Enumerations.ColumnType.Date);
        }
        #endregion
    }
    #endregion
    #region [17. IssuedDeliveryNotesGridSettingsModel]
    /// <summary>
    /// Grid model sa postavkama za prikaz izdatih otpremnici.
    /// </summary>
    [Serializable]
    public class IssuedDeliveryNotesGridSettingsModel : GridColumnsModel
    {
        /// <summary>
        /// Kolone za prikaz izdatih otpremnici.
        /// </summary>
        public IssuedDeliveryNotesGridColumnsModel Columns { get; set; } = new IssuedDeliveryNotesGridColumnsModel();
    }
    #endregion
    #region [18. IssuedDeliveryNoteItemsGridColumnsModel]
    /// <summary>
    /// Grid model kolona za prikaz stavki otpremnica.
    /// Specifičan za potrebe prikaza stavki otpremnica u tabelarnom prikazu.
    /// </summary>
    [Serializable]
    public class IssuedDeliveryNoteItemsGridColumnsModel : GridModel<miteRen.Presentation.Client.Model.Register.DeliveryNote.RegisterDeliveryNoteItem>
    {
        #region [18.1. Definisanje kolona]
        /// <summary>
        /// Šifra artikla.
        /// </summary>
        public GridColumnSettingsModel ItemCode { get; set; }

        /// <summary>
        /// Naziv artikla.
        /// </summary>
        public GridColumnSettingsModel Item { get; set; }

        /// <summary>
        /// Serijski broj artikla.
        /// </summary>
        public GridColumnSettingsModel SerialNumber { get; set; }

        /// <summary>
        /// PDV stopa artikla.
        /// </summary>
        public GridColumnSettingsModel VAT { get; set; }

        /// <summary>
        /// Procenat popusta.
        /// </summary>
        public GridColumnSettingsModel Discount { get; set; }

        /// <summary>
        /// Količina artikla.
        /// </summary>
        public GridColumnSettingsModel Quantity { get; set; }

        /// <summary>
        /// Vrednost stavke otpremnice.
        /// </summary>
        public GridColumnSettingsModel Value { get; set; }
        /// <summary>
        /// Vrednost stavke otpremnice bez PDV-a.
        /// </summary>
        public GridColumnSettingsModel ValueWithoutVAT { get; set; }

        /// <summary>
        /// Jedinica mere artikla.
        /// </summary>
        public GridColumnSettingsModel Unit { get; set; }
        #endregion

        #region [18.2. Constructor - Podešavanje izgleda kolona]
        /// <summary>
        /// Inicijalizuje modele kolona za prikaz stavki otpremnica.
        /// Podešava parametre tabele poput naslova, formata, poravnanja i širine.
        /// </summary>
        public IssuedDeliveryNoteItemsGridColumnsModel()
        {
            ItemCode = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Extended, 0, nameof(ItemCode), "Items.BarcodeOrID", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "hCenter");
            // Unlike the editable delivery note model, this Item column keeps the default column
            // type, and discount and quantity use label types. This makes the issued items
            // read-only, with no buttons.
            Item = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 1, "Name", "Items.Item", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemName");
            // The Left passed here is replaced by Right on the next line.
            Discount = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 4, "DiscountPercent", "Items.Discount", "n2", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "iconBlueColor btnDiscount", columnType: Common.Enumerations.ColumnType.Percentage);
            Discount.TextAlign = Telerik.Blazor.ColumnTextAlign.Right;
            Quantity = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 5, nameof(Quantity), "Items.Quantity", "n2", textAlign: Telerik.Blazor.ColumnTextAlign.Left, itemClassName: "btnItemQuantity", columnType: Common.Enumerations.ColumnType.Decimal);
            // Orders 2 and 3 are unused because SerialNumber and VAT are not assigned here and
            // stay null.
            Value = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 6, nameof(Value), "Items.Value", "n2", className: "hRight", itemClassName: "hRight", columnType: Common.Enumerations.ColumnType.Decimal);
            ValueWithoutVAT = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 7, nameof(ValueWithoutVAT), "Items.ValueWithoutVAT", "n2", className: "hRight", itemClassName: "hRight", columnType: Common.Enumerations.ColumnType.Decimal);
            Unit = new GridColumnSettingsModel(Common.Enumerations.PresetViewMode.Simple, 8, "MeasurementUnit", "Items.Unit", textAlign: Telerik.Blazor.ColumnTextAlign.Left);
        }
        #endregion
    }
    #endregion
    #region [19. IssuedDeliveryNotesItemsGridSettingsModel]
    /// <summary>
    /// Grid model sa postavkama za prikaz stavki izdatih otpremnice.
    /// </summary>
    [Serializable]
    public class IssuedDeliveryNotesItemsGridSettingsModel : GridColumnsModel
    {
        /// <summary>
        /// Kolone za prikaz stavki izdatih otpremnica.
        /// </summary>
        public IssuedDeliveryNoteItemsGridColumnsModel Columns { get; set; } = new IssuedDeliveryNoteItemsGridColumnsModel();
    }
    #endregion
}
